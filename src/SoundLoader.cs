/*
 * Downloads OGG sound clips for a character from the image domain, stores them by sound id, and
 * then runs the onLoad callbacks. The two public entry points differ only in the directory they
 * build: meeting sounds use the character id, and adventure sounds add a rank. Both hand the work
 * to the Load coroutine. GetAudioClip reads the stored clips and returns null for ids that have
 * not been loaded yet or that failed.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SoundLoader : MonoBehaviour
{
	// 読み込み完了時に呼ぶ関数
	[SerializeField]
	public List<EventDelegate> onLoad = new List<EventDelegate>();

	/// <summary>
	/// A later load with the same sound id overwrites the earlier clip, and entries are never
	/// removed here.
	/// </summary>
	private Dictionary<int, AudioClip> audioclip = new Dictionary<int, AudioClip>();

	/// <summary>
	/// ファイル名を更新時間で指定
	/// </summary>
	public class SoundFile
	{
		public int id;
		public string ver;

		public SoundFile(int _id, string _ver)
		{
			id = _id;
			ver = _ver;
		}
	}

	public void LoadMeetingSound(int charaID, List<SoundFile> snds, EventDelegate.Callback callback = null)
	{
		StartCoroutine(Load(snds, "static/sound/meeting/" + charaID + "/", callback));
	}

	public void LoadAdventureSound(int charaID, int rank, List<SoundFile> snds, EventDelegate.Callback callback = null)
	{
		// For example, charaID 5 with rank 2 builds the path "static/sound/adventure/5/2/".
		StartCoroutine(Load(snds, "static/sound/adventure/" + charaID + "/" + rank + "/", callback));
	}

	/// <summary>
	/// ロードしたサウンドファイルの取得
	/// </summary>
	/// <param name="id">サウンドID</param>
	public AudioClip GetAudioClip(int id)
	{
		if (audioclip.TryGetValue(id, out var ret))
		{
			return ret;
		}
		return null;
	}

	/// <summary>
	/// 読み込み
	/// </summary>
	private IEnumerator Load(List<SoundFile> snds, string path, EventDelegate.Callback callback)
	{
		// A non-null callback replaces every delegate already in onLoad; a null callback leaves
		// the existing list to run.
		if (callback != null)
		{
			onLoad.Clear();
			onLoad.Add(new EventDelegate(callback));
		}

		foreach (var snd in snds)
		{
			// サウンドファイル名
			string url =
				MonoSingleton<ProtocolManager>.instance.GetImageDomain()
				+ path
				+ snd.id
				+ ".ogg?ver="
				+ snd.ver;

			// For example, id 10 with ver "a" gives domain + path + "10.ogg?ver=a" before
			// filtering.
			url = CommonURL.Filter(url);

			using (WWW www = new WWW(url))
			{
				// Waits one frame at a time, so files are fetched one after another.
				while (!www.isDone && www.error == null)
				{
					yield return 0;
				}

				if (www.error == null)
				{
					AudioClip clip = www.GetAudioClip(false, false, AudioType.OGGVORBIS);
					if (clip)
					{
						audioclip[snd.id] = clip;
					}
				}
			}
		}
		// Runs even when some downloads failed, so listeners must check GetAudioClip for null.
		EventDelegate.Execute(onLoad);

		yield return null;
	}
}
