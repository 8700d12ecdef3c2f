/*
 * Shows the received-presents history as a recycled list. OnReceiveHistory appends parsed items,
 * and ClearAll resets both the list and the scroll content. OnLoadHistoryAsset creates at most
 * numCacheItem rows and fills them through OnInitializeItem, which the scroll content also calls
 * by index. OnReady sorts the rows and resets the scroll.
 */
using BonusData;
using ProtocolService;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PresentHistory : MonoBehaviour
{
    public Present parent;

    [SerializeField] private UIScrollView scrollView = default;
    [SerializeField] private GameObject itemPrefab = default;
    [SerializeField] private UITable itemTable = default;
    /// <summary>
    /// Upper bound on row objects created, however long the history is.
    /// </summary>
    [SerializeField] private int numCacheItem = 12;

    private List<PresentData.Item> histories = new List<PresentData.Item>();

    public TweenPosition Tween { get { return GetComponent<TweenPosition>(); } }

    public void ClearAll()
    {
        var content = scrollView.GetComponent<UIScrollContent>();
        content.ResetAll();
        // Appending in OnReceiveHistory keeps earlier pages unless this has run first.
        this.histories.Clear();
    }

    public void OnReceiveHistory(ProtocolServiceBase service)
    {
        var loaders = parent.GetLoaders();
        {
            var param = service.responseObject.param;
            object obj;

            if (param.TryGetValue("histories", out obj))
            {
                foreach (object iter in obj as object[])
                {
                    this.histories.Add(new PresentData.Item(loaders, iter as IDictionary<string, object>));
                }
            }
        }
    }

    public void OnLoadHistoryAsset()
    {
        var content = scrollView.GetComponent<UIScrollContent>();
        content.onInitializeItem = OnInitializeItem;
        content.minIndex = 0;
        // Fixed from the count at this call, so histories must already hold the data. With no
        // histories maxIndex is -1 and no row is made.
        content.maxIndex = histories.Count - 1;

        // For example, 30 histories with numCacheItem 12 create 12 rows for indices 0 to 11. With
        // 5 histories, only 5 rows are created.
        int cacheNum = Math.Min(histories.Count, numCacheItem);
        for (int i = 0; i < cacheNum; ++i)
        {
            var obj = NGUITools.AddChild(scrollView.gameObject, this.itemPrefab);
            OnInitializeItem(obj, 0, i);
        }
    }

    public void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
    {
        // realIdx must lie within histories; it indexes the list directly.
        var data = this.histories[realIdx];
        var item = obj.GetComponent<PresentItem>();
        if (item != null)
        {
            item.Init(parent.GetLoaders(), PresentItem.MODE.HISTORY, data, false);
        }
    }

    public void OnReady()
    {
        var content = scrollView.GetComponent<UIScrollContent>();
        content.SortBasedOnScrollMovement();
        scrollView.ResetPosition();
    }

    public void OnClickCancel()
    {
        var sceneId = GetComponent<SceneRoot>().sceneId;
        MonoSingleton<SceneManager>.instance.RemoveScene(sceneId);
    }
}
