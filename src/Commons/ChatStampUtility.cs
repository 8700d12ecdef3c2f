/*
 * Resolves [stamp:id] text tokens to stamp master data and NGUI sprites, loading each atlas prefab
 * once through an asset bundle loader and caching it per instance. The constructor registers atlas
 * bundles with the loader, either the given ids or every distinct atlas in the chat stamp master
 * data. Static helpers keep a most-recently-used stamp list. It is read lazily from PlayerPrefs as
 * comma-separated ids, written back on every use, and used to order stamps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

using MasterData;
namespace Commons {
	internal class ChatStampUtility {
		private const string latest_stamps_key = "latest_stamps";
		private const string assetNameFormat = "chat/stamp/{0}";
		private AssetBundleLoader loader;
		Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

		internal ChatStampUtility(AssetBundleLoader loader, IEnumerable<int> atlases = null) {
			this.loader = loader;
			if(atlases != null) {
				foreach(var aid in atlases) {
					this.loader.Add(string.Format(assetNameFormat, aid));
				}
			}
			else {
				DataManager dataMng = MonoSingleton<DataManager>.instance;
				List<ChatStamp> stamps = dataMng.GetAllChatStamp();
				foreach(var aid in stamps.Select(cs => cs.atlas).Distinct()) {
					this.loader.Add(string.Format(assetNameFormat, aid));
				}
			}
		}

		private static List<long> usedStampList = null;
		internal static long GetValidStampMid(string rawText) {
			// The token must be exactly [stamp:digits]. \d* also admits [stamp:], whose empty
			// number fails TryParse and returns 0, so 0 always means no stamp.
			if(!Regex.IsMatch(rawText, @"^\[stamp:\d*\]$")) { return 0; }
			long mid = 0;
			// An id too large for long fails parsing. A parsed id counts only if master data has
			// that stamp.
			if(long.TryParse(
				rawText
					.Replace("[stamp:", string.Empty)
					.Replace("]", string.Empty),
				out mid)
			) {
				return MonoSingleton<DataManager>.instance.GetChatStamp(mid) != null
					? mid
					: 0;
			}
			return 0;
		}

		internal static int GetStampHeight(string rawText) {
			var mid = GetValidStampMid(rawText);
			if(mid == 0) {
				return 0;
			}
			// The id was already validated, so this lookup finds a stamp; non-stamp text returns 0
			// above.
			return MonoSingleton<DataManager>.instance.GetChatStamp(mid).height;
		}

		/// <summary>
		/// テキストがスタンプの場合、スタンプのスプライトを設定する
		/// </summary>
		/// <param name="rawText">判定するテキスト</param>
		/// <param name="sprite">設定先のスプライト</param>
		/// <returns>設定できた場合はtrue、該当しない場合はfalse</returns>
		internal bool TryToSetStampSprite(string rawText, UISprite sprite) {
			var mid = GetValidStampMid(rawText);
			if(mid == 0) {
				InitializeSprite(sprite);
				return false;
			}
			int atlas = MonoSingleton<DataManager>.instance.GetChatStamp(mid).atlas;
			// An atlas id of 0 or less has no sprite, so the sprite is reset and false returned.
			if(atlas > 0) {
				UIAtlas uiAtals = null;
				if(this.atlasCache.ContainsKey(atlas)) {
					uiAtals = this.atlasCache[atlas];
				}
				else {
					var prefabName = "ChatStamp" + atlas + ".prefab";
					// For example, atlas 3 loads prefab ChatStamp3.prefab from bundle
					// chat/stamp/3.
					var atlasObj = this.loader.LoadObject(string.Format(assetNameFormat, atlas), prefabName) as GameObject;
					// A failed load is not cached, so a later call tries again.
					if(atlasObj == null) {
						InitializeSprite(sprite);
						return false;
					}
					uiAtals = atlasObj.GetComponent<UIAtlas>();

					this.atlasCache.Add(atlas, uiAtals);
				}
				sprite.atlas = uiAtals;
				// Within its atlas, each sprite is named by the stamp id.
				sprite.spriteName = mid.ToString();
				sprite.MakePixelPerfect();
				return true;
			}
			InitializeSprite(sprite);
			return false;
		}

		private void InitializeSprite(UISprite sprite) {
			sprite.atlas = null;
			sprite.spriteName = string.Empty;
			// Cleared sprites shrink to 2 by 2 instead of keeping the previous stamp's size.
			sprite.width = sprite.height = 2;
		}

		internal static void SetLastUsedStampId(long usedStampId) {
			if(usedStampList == null) {
				var savedStampPrefs = PlayerPrefs.GetString(latest_stamps_key, string.Empty);
				// An entry that is not a number makes long.Parse throw here.
				usedStampList = savedStampPrefs.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).Select(s => { return long.Parse(s); }).ToList();
			}
			// Removing before inserting keeps each id once, newest first: list 5,2,9 and a use of
			// 9 gives 9,5,2.
			usedStampList.RemoveAll(id => id == usedStampId);
			usedStampList.Insert(0, usedStampId);
			PlayerPrefs.SetString(latest_stamps_key, string.Join(",", usedStampList.Select(id => id.ToString()).ToArray()));
		}

		internal static IEnumerable<long> GetStampIdsOrderByDescendingUsedTime(IEnumerable<long> useableIds) {
			if(usedStampList == null) {
				var savedStampPrefs = PlayerPrefs.GetString(latest_stamps_key, string.Empty);
				usedStampList = savedStampPrefs.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).Select(s => { return long.Parse(s); }).ToList();
			}
			// Usable ids that were used come first in recency order, then the unused ones
			// ascending: used 7,3 and usable 1,3,5 give 3,1,5. The result is lazy and reflects
			// usedStampList when enumerated.
			return usedStampList.Intersect(useableIds).Concat(useableIds.Except(usedStampList).OrderBy(id => id));
		}
	}
}
