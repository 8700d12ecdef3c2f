/*
 * One condition row in the enemy detail popup, showing the text and its progress as count/max,
 * such as 2/5.
 */
using UnityEngine;


internal class ShareEventEnemyDetailConditionItem : MonoBehaviour {

	[SerializeField] private UILabel conditionLabel;
	[SerializeField] private UILabel countLabel;


	internal void Init (ShareEvent.EnemyCondInfo enemyCondInfo){
		conditionLabel.text = enemyCondInfo.info;
		countLabel.text = string.Format ("{0}/{1}", enemyCondInfo.count, enemyCondInfo.count_max);
	}
}
