using UnityEngine;

/// <summary>
/// The quest detail scene, opened over the quest list with a BootParam.
/// </summary>
public class QuestDetail : MonoBehaviour
{
	public delegate void OnExecute();

	public class BootParam
	{
		public QuestData.Quest quest;
		public OnExecute onShow;        // 詳細を開いた時
		public OnExecute onHide;        // 詳細を閉じた時
		public bool isInGame;           // クエスト中から開いた

		public BootParam(QuestData.Quest quest, OnExecute onShow, OnExecute onHide, bool isInGame)
		{
			this.quest = quest;
			this.onShow = onShow;
			this.onHide = onHide;
			this.isInGame = isInGame;
		}
	}
}
