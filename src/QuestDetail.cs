using UnityEngine;

/// <summary>
/// The quest detail scene, opened over the quest list with a BootParam: the detail popup shows the
/// quest chosen, and closing it gives the list back.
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

	[SerializeField] private AssetBundleLoader loader;
	[SerializeField] private ImageLoader imageLoader;
	[SerializeField] private PopupEventQuestDetail popup;

	private BootParam bootParam;

	void OnStartScene(object param)
	{
		bootParam = param as BootParam;
		if (bootParam.onShow != null)
		{
			bootParam.onShow();
		}

		QuestData.DetailData detail = new QuestData.DetailData();
		detail.questData = bootParam.quest;
		popup.Show(new QuestData.Loaders(loader), imageLoader, detail);
	}

	public void OnClickClose()
	{
		MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.QuestDetail);
		if (bootParam.onHide != null)
		{
			bootParam.onHide();
		}
	}
}
