/// <summary>
/// How far the battle menu is unlocked: the home/ reply's "lockstatus".
/// </summary>
public enum LockStatus
{
	LOCK = 0,			// locked
	IN_PROGRESS = 1,	// unlocking: "needwins" more wins open it
	UNLOCK = 2,			// open
}
