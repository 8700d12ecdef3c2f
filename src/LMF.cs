/// <summary>
/// The namespace that GuildHomeChatRoom and GuildProfileMasterInfo import. Nothing that
/// GuildHomeChatRoom uses lives in it, so it is declared here without members.
/// </summary>
namespace LMF
{
}
