/*
 * Shows the header of a running or finished battle. Reload fills in depth, enemy count, guild
 * names, the split of the point bar and animated point totals. Update counts the remaining time
 * down locally, but only when Reload received less than two minutes.
 */
using UnityEngine;
using ProtocolService;

namespace LinkField
{
	public class LinkFieldHeader : MonoBehaviour
	{
		[SerializeField] GameObject inSessionGroup;
		[SerializeField] GameObject finishedGroup;
		[SerializeField] UILabel depthLabel;
		[SerializeField] UILabel enemyNumLabel;
		[SerializeField] UILabel timeLimitLabel;
		[SerializeField] UILabel myGuildNameLabel;
		[SerializeField] UILabel vsGuildNameLabel;
		[SerializeField] UISprite myGuildPtBar;
		[SerializeField] UISprite vsGuildPtBar;
		[SerializeField] TweenProgressText myGuildPtLabel;
		[SerializeField] TweenProgressText vsGuildPtLabel;
		
		const int pointBarFullPixel = 574;

		int oldMyGuildPt, oldVsGuildPt;
		double timeLimit;

		private void Update()
		{
			if (timeLimit <= 0)
			{
				return;
			}

			timeLimit -= Time.deltaTime;
			timeLimitLabel.text = Utility.ConvertToTextFromSecond(timeLimit > 0 ? timeLimit : 0d);
		}


        internal void Reload(LinkFieldData data)
        {
            inSessionGroup.SetActive(data.rCode != LinkFieldData.RESPONSE_CODE.FINISHED);
            finishedGroup.SetActive(data.rCode == LinkFieldData.RESPONSE_CODE.FINISHED);
            depthLabel.text = data.status.nowField.ToString();
            enemyNumLabel.text = string.Format("{0}/{1}", data.status.numEnemy, data.status.maxEnemy);
            timeLimitLabel.text = data.status.timeLimit;
            // Only a remaining time under 120 seconds is counted down by Update. Otherwise
            // timeLimit is 0, Update returns early, and the label keeps the text sent by the
            // server.
            timeLimit = data.status.remainTime < 120 ? data.status.remainTime : 0;
            if (data.myGuild != null) myGuildNameLabel.text = data.myGuild.name;
            if (data.vsGuild != null) vsGuildNameLabel.text = data.vsGuild.name;
            // Bar split: a rate of 0.25 gives (int)(574 * 0.25) = 143 px for my guild and 431 px
            // for the opponent, so the two widths always add up to 574.
            myGuildPtBar.width = (int)(pointBarFullPixel * data.status.myGuildBarRate);
            vsGuildPtBar.width = pointBarFullPixel - myGuildPtBar.width;
            oldMyGuildPt = UpdateGuildPoint(myGuildPtLabel, oldMyGuildPt, data.status.myPoint);
            oldVsGuildPt = UpdateGuildPoint(vsGuildPtLabel, oldVsGuildPt, data.status.vsPoint);
        }

        /// <summary>
        /// Tweens the label from the last shown value to the new one, and returns the new value for
        /// the caller to store. The stored values start at 0, so the first Reload counts up from
        /// zero.
        /// </summary>
        private int UpdateGuildPoint(TweenProgressText ptLabel, int oldPt, int newPt)
        {
            if (oldPt == newPt)
            {
                ptLabel.from = ptLabel.to = newPt;
            }
            else
            {
                ptLabel.from = oldPt;
                ptLabel.to = newPt;
            }

            ptLabel.ResetToBeginning();
            ptLabel.PlayForward();

            return newPt;
        }
	}
}
