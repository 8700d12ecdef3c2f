using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The top of the guild home, where the first members walk in as characters. AddAsset queues their
/// Spine bundles before the home's load; OnLoadAsset makes them once everything is loaded.
/// </summary>
public class GuildHomeTop : MonoBehaviour
{
	/// <summary>
	/// GuildCharacter has places for the numbers 0 to 4.
	/// </summary>
	private const int CHARA_MAX = 5;

	[SerializeField]
	private GameObject charaRoot;

	[SerializeField]
	private GameObject charaPrefab;

	private List<GuildData.GuildMember> ShownMembers(GuildData.GuildHomeData homeData)
	{
		return homeData.guildMembers.Where(m => m.mid != 0).Take(CHARA_MAX).ToList();
	}

	public void AddAsset(BonusData.Loaders loaders, GuildData.GuildHomeData homeData)
	{
		foreach (GuildData.GuildMember member in ShownMembers(homeData))
		{
			loaders.loader.Add("char/" + member.mid);
		}
	}

	public void OnLoadAsset(BonusData.Loaders loaders, GuildData.GuildHomeData homeData)
	{
		NGUITools.DestroyChildren(charaRoot.transform);
		List<GuildData.GuildMember> members = ShownMembers(homeData);
		for (int i = 0; i < members.Count; i++)
		{
			GuildCharacter chara = NGUITools.AddChild(charaRoot, charaPrefab).GetComponent<GuildCharacter>();
			chara.Init(loaders.loader, members[i].mid, i, i, true, members[i].name, members[i].uid);
			chara.SetCoordX();
			chara.SetDispCoordX();
			chara.SetState(GuildCharacter.GuildCharaState.APPER);
		}
	}
}
