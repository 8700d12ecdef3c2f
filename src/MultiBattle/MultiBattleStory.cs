/*
 * Runs an optional story scene before a multi battle. IsReady reads a BootParam from fparam and
 * returns true. OnActive either opens the Story scene with OnFinishedStory as its finish callback,
 * or without a BootParam calls OnFinishedStory at once. Both paths end in StartMultiBattle.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleStory : MultiBattlePanel
	{
		[SerializeField] private AssetBundleLoader loader;

		public class BootParam {
			public string scenarioName = string.Empty;
			public string scenarioTitle = string.Empty;

			public BootParam()
			{
			}

			public BootParam(string scenarioName, string scenarioTitle)
			{
				this.scenarioName = scenarioName;
				this.scenarioTitle = scenarioTitle;
			}
		}

		private MultiBattleStory.BootParam bootParam;

		public override bool IsReady()
		{
			// A non-BootParam fparam yields null, which skips the story.
			bootParam = fparam as BootParam;
			return true;
		}

		public override void OnLoadAsset()
		{
			OnShowReady();
		}

		public override void OnActive()
		{
			if (bootParam == null)
			{
				OnFinishedStory();
			}
			else
			{
				var param = new StoryData.BootParam();
				param.scenarioName = bootParam.scenarioName;
				param.onFinished = this.OnFinishedStory;
				// The area caption is left empty, and the scenario title is shown as the area
				// name.
				param.areaCaption = string.Empty;
				param.areaName = bootParam.scenarioTitle;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Story, param);
			}
		}

		private void OnFinishedStory()
		{
			if (bootParam != null)
			{
				// The Story scene is removed only when it was opened, which happens only with a
				// BootParam.
				MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Story);
			}

			StartMultiBattle(this);
		}

		public override void OnInActive()
		{
		}
	}
}
