/*
 * Shows one guild tournament ranking row with the ranker's icon, name, rank, points and first
 * reward. The nested Data class parses one server dictionary, filling only the fields whose keys
 * are present. It also queues item illustration paths for item rewards on the shared loader. Init
 * fills the row from a parsed Data, and tapping the ranker icon opens that user's profile scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GuildTournamentRankerPrefab : MonoBehaviour {
    
    [SerializeField]private CharacterIconBase rankerIcon;
    [SerializeField]private UILabel tournamentName;
    [SerializeField]private UILabel rankerName;
    [SerializeField]private UILabel rankerRank;
    [SerializeField]private UILabel rankerPoint;
    [SerializeField]private UITable rewardTable;
    [SerializeField]private MultiTypeIcon rewardIcon;
    [SerializeField]private UILabel rewardNum;
    private Data data;

	
    public class Data
    {
        public int sort;
        public string tournamentName;
        public long rankerUid;
        public string rankerName;
        public int rankerRank;
        public string rankerPointDetail;
        public List<BonusData.Item> rewards = new List<BonusData.Item>();
        public CharacterIconBase.Data rankerData;

        public Data(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            // Missing keys leave fields at their defaults (0, null or empty). Numeric values go
            // through int.Parse or long.Parse, which throw on text that is not numeric.
            rankerData = new CharacterIconBase.Data();
            object obj;
            //--------------------------------------------------

            if (data.TryGetValue("sort", out obj)){
                sort = int.Parse(obj.ToString());
            }


            if (data.TryGetValue("cid", out obj))rankerData.cid = obj.ToString();
            // The character attribute comes from master data looked up by mid, not from the
            // response.
            if (data.TryGetValue("mid", out obj)) {
                rankerData.mid = long.Parse(obj.ToString());
                MasterData.Character character       = MonoSingleton<DataManager>.instance.GetCharacter(rankerData.mid);
                rankerData.attr = character.attr;
            }
            if (data.TryGetValue("rare", out obj)) rankerData.rare = int.Parse(obj.ToString());
            if (data.TryGetValue("awake", out obj)) rankerData.awake = int.Parse(obj.ToString());

            string area = string.Empty;
            int count = 0;
            if (data.TryGetValue("area", out obj)) area = obj.ToString();
            if (data.TryGetValue("count", out obj)) count = int.Parse(obj.ToString());
            // tournamentName is always set; with no area or count keys it is formatted with an
            // empty area and a count of 0.
            tournamentName = Localization.Format("GLD_TNM_COUNT_FORMAT", area, count.ToString());

            if (data.TryGetValue("uid", out obj)) rankerUid = long.Parse(obj.ToString());
            if (data.TryGetValue("username", out obj)) rankerName = obj.ToString();
            if (data.TryGetValue("rank", out obj)) rankerRank = int.Parse(obj.ToString());

            int point = 0;
            string type = string.Empty;
            string unit = string.Empty;
            if (data.TryGetValue("type", out obj)) type = obj.ToString();
            if (data.TryGetValue("point", out obj)) point = int.Parse(obj.ToString());
            if (data.TryGetValue("unit", out obj)) unit = obj.ToString();
            // Example: type "Score", point 1200 and unit "pt" give "Score 1200pt"; with none of
            // these keys the result is " 0".
            rankerPointDetail = string.Format("{0} {1}{2}", type, point, unit);

            if (data.TryGetValue("bonus_list", out obj)){
                foreach (object bonusObj in obj as object[])
                {
                    rewards.Add(new BonusData.Item(loaders, bonusObj as IDictionary<string, object>));
                }
            }

            // Only ITEM rewards queue an illustration path keyed by the item's mid; other
            // categories add nothing here.
            foreach (var item in rewards.Where(r => r.category == BonusData.ITEMCATEGORY.ITEM))
            {
                loaders.loader.Add(string.Format("item_illust/{0}", item.mid));
            }

        }
	}

    
    public void Init(BonusData.Loaders loaders, Data data)
    {
        this.data = data;

        rankerIcon.Init(data.rankerData, loaders.iconAsset, null);
        // The handler reads this.data when it runs, so after a later Init on the same row it opens
        // the newest ranker's profile.
        rankerIcon.onClickCallback = (icon) =>
        {
            MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this.data.rankerUid.ToString());
        };

        // Only the first reward is displayed; the rewards list needs at least one entry.
        BonusData.Item reward = data.rewards[0];
        rewardIcon.Init(loaders, reward, false);
        rewardIcon.AddOnTapToShowDetail();
        rewardNum.text = Localization.Format("GLD_TNM_REWARD_FORMAT", reward.num);

        tournamentName.text = data.tournamentName;
        rankerName.text = data.rankerName;
        rankerRank.text = Localization.Format("CMN_RANK_UNIT_FORMAT", data.rankerRank);
        rankerPoint.text = data.rankerPointDetail;
    }

}
