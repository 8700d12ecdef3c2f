/*
 * Panel for picking an area. IsReady picks the event or normal areas by battle mode and queues one
 * banner bundle for each. It starts the load and returns false. OnLoadAsset stores each banner
 * texture on its area and calls OnShowReady. OnActive then fills a recycled scroll list, and
 * choosing an area stores it and moves to type selection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleAreaSelect : MultiBattlePanel
	{
		[SerializeField] private AssetBundleLoader	loader;
		[SerializeField] private UIScrollView scrollView;

		[SerializeField] private GameObject			itemPrefab;

		[SerializeField] private UISlider			slider;

		private List<AreaData> contents = new List<AreaData>();

		private static Dictionary<string,int> aas;

		/// <summary>
		/// Returns false so the panel waits; it becomes ready only when the load finishes and
		/// OnLoadAsset calls OnShowReady.
		/// </summary>
		public override bool IsReady()
		{
			this.contents.Clear();

			if(battleMode == BATTLEMODE.EVENT)
			{
                foreach (AreaData ad in battleData.events)
                    contents.Add(ad);
            }
			else
            {
                foreach (AreaData ad in battleData.normals)
                    contents.Add(ad);
            }

            loader.Clear();

			// This loading indicator stays up until OnActive hides it.
			MonoSingleton<SceneManager>.instance.ShowLoading(true,Loading.TYPE.CONNECT,0);

            foreach (AreaData ad in contents)
            {
                loader.Add("multibattle/banner/" + ad.areaid);
            }

            EventDelegate.Set(loader.onLoad, OnLoadAsset);
            loader.Load(true);

            return false;
		}
		
		public override void OnLoadAsset()
		{
			foreach(AreaData ad in contents)
				ad.tex = loader.LoadObject("multibattle/banner/"+ad.areaid,"L") as Texture2D;
			
			this.OnShowReady();
		}
		
		public override void OnActive()
		{
			MonoSingleton<SceneManager>.instance.HideLoading(0f);

			UIScrollContent contents = this.scrollView.GetComponent<UIScrollContent>();
			contents.ResetAll();

            scrollView.restrictWithinPanel = true;

			contents.onInitializeItem = OnInitializeItem;
			contents.minIndex = 0;
			// An empty list gives maxIndex -1.
			contents.maxIndex = this.contents.Count-1;

			// At most 16 item objects are created, and the scroll content reuses them through
			// onInitializeItem. For example, 40 areas still use 16 objects.
			for(int i=0, c=Mathf.Min(this.contents.Count,16); i<c; i++)
			{
				GameObject go = NGUITools.AddChild(this.scrollView.gameObject,this.itemPrefab);
				MultiBattleAreaItem item = go.GetComponent<MultiBattleAreaItem>();
				item.onClick = this.OnClickItem;
				this.OnInitializeItem(go,0,i);
			}
			
			contents.SortBasedOnScrollMovement();
			this.scrollView.ResetPosition();

			this.slider.value = 0;
		}

		public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
		{
			obj.GetComponent<MultiBattleAreaItem>().data = this.contents[realIdx];
		}
		
		private void OnClickItem(MultiBattleAreaItem item)
		{
			if(item.data != null)
			{
				this.areaData = item.data;
				// Stores the chosen area before the switch, so the next panel can read it.
				this.SetContent(MultiBattlePanel.CONTENT.TYPESELECT,null);		
			}
		}

		public void OnPressButton(GameObject go)
		{		
			switch(go.name)
			{
			// Only the "return" button is handled; it goes back to mode selection.
			case "return":
				this.SetContent(MultiBattlePanel.CONTENT.MODESELECT,null);				
				break;
			}
		}

		/// <summary>
		/// Clears the list and the pooled items, so the next IsReady rebuilds them from the battle
		/// data.
		/// </summary>
		public override void OnInActive()
		{
			this.scrollView.GetComponent<UIScrollContent>().ResetAll();
			this.contents.Clear();
		}
	}
}
