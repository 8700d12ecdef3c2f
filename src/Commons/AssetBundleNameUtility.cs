/*
 * Builds asset bundle paths for event banners and backgrounds; a positive collabo id moves the
 * path under that collaboration's folder.
 */
using UnityEngine;

namespace Commons
{
	class AssetBundleNameUtility{

		internal static string GetEventSmallBanner(int eventId, int collaboId = 0){
			string folder = "event/banner/small/{1}";
			if (collaboId > 0) {
				folder = "collabo/{0}/banner/small/{1}";
			}
			// Both ids are always passed, and the plain pattern simply omits {0}; for example,
			// event 5 with collabo 3 gives "collabo/3/banner/small/5".
			return string.Format(folder,collaboId,eventId);
		}
		internal static string GetEventLargeBanner(int eventId,int collaboId = 0){
			string folder = "event/banner/large/{1}";
			if (collaboId > 0) {
				folder = "collabo/{0}/banner/large/{1}";
			}
			return string.Format(folder,collaboId,eventId);
		}

		internal static string GetBackGroundTexture(int bgid,int collaboId = 0){
			string folder = "common_bg/common_bg_{1}";
			if (collaboId > 0) {
				folder = "collabo/{0}/common_bg_{1}";
			}
			return string.Format(folder,collaboId,bgid);
		}
	}
}
