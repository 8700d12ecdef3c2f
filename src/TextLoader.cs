/*
 * Fetches text files from a directory under "static/" and keeps each file's bytes and text as a
 * TextAssetEx keyed by file name, then runs the onLoad callbacks. LoadTextFiles clears earlier
 * results before starting the coroutine, and LoadObject returns null for any name that is not yet
 * stored or whose download failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// テキストファイルを保持するコンポーネント
/// </summary>
public class TextLoader : MonoBehaviour
{
	// Basic認証のログイン
	[SerializeField]
	private Commons.BasicAuthorization authorizePopup;

	// 読み込み完了時に呼ぶ関数
	[SerializeField]
	public List<EventDelegate> onLoad = new List<EventDelegate>();

	// 読み込んだファイル
	public Dictionary<string, TextAssetEx> textFiles = new Dictionary<string, TextAssetEx>();

	/// <summary>
	/// テキストファイルを読みこむ
	/// </summary>
	/// <param name="path">ディレクトリ</param>
	/// <param name="texts">ファイル名リスト</param>
	/// <param name="callback">読み込み完了時に呼ぶ関数</param>
	public void LoadTextFiles(string path, List<string> texts, EventDelegate.Callback callback = null)
	{
		// Clearing happens at once, so LoadObject returns null until the coroutine stores each
		// file.
		textFiles.Clear();
		StartCoroutine(Load("static/" + path, texts, callback));
	}

	/// <summary>
	/// テキストファイルを取得
	/// </summary>
	/// <param name="name">ファイル名</param>
	/// <returns>テキストファイル</returns>
	public TextAssetEx LoadObject(string name)
	{
		if (textFiles.TryGetValue(name, out var ret))
		{
			return ret;
		}
		return null;
	}

	/// <summary>
	/// 読み込む
	/// </summary>
	private IEnumerator Load(string path, List<string> files, EventDelegate.Callback callback)
	{
		if (callback != null)
		{
			onLoad.Clear();
			// A non-null callback replaces all existing onLoad delegates; a null callback keeps
			// them.
			onLoad.Add(new EventDelegate(callback));
		}
		foreach (var file in files)
		{
			string url = MonoSingleton<ProtocolManager>.instance.GetImageDomain() +
				path + file + "?ver=" + DateTime.Now.ToBinary();


			using (WWW www = new WWW(url))
			{
				while (!www.isDone && www.error == null)
				{
					yield return 0;
				}

				if (www.error == null)
				{
					// 成功
					TextAssetEx text = TextAssetEx.Create(file);
					text.bytes = www.bytes;
					text.text = www.text;
					textFiles[file] = text;
				}
				else
				{
					// On a failed request the Basic authorization pass phrase is reset, and
					// loading continues with the next file.
					authorizePopup.ResetPassPhrase();
				}
			}
		}

		// onLoadイベント実行
		EventDelegate.Execute(onLoad);

		yield return null;
	}
}
