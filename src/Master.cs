/// <summary>
/// Namespace of the master-data helpers that some scripts import; the master records themselves
/// are in MasterData.
/// </summary>
namespace Master
{
}
