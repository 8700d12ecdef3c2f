/*
 * Lists the skill books from a composition result in a scrolling view, ability books first and
 * then skill books. Show stores the parent and callback, builds icon data for each book, queues
 * its icon for loading and starts the loader. When the load completes, OnLoadAsset activates the
 * panel and creates at most ten rows, which UIScrollContent reuses through OnInitializeItem.
 * OnPressOk raises onFinish and Hide deactivates the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositionSkillBookConfirm : MonoBehaviour {
    public delegate void OnSkillBookCallback();
    public OnSkillBookCallback  onFinish;

    [SerializeField]
    private AssetBundleLoader   loader;
    [SerializeField]
    private UIScrollView        scrollView;
    [SerializeField]
    private UISlider            slider;

    [SerializeField]
    private GameObject          itemPrefab;

    private CompositionResult       parent;
    private CharacterIconAsset      charAsset;


    private List<CompositionData.SkillBookInfo>     itemData = new List<CompositionData.SkillBookInfo>();

    void Awake()
    {
        scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
    }

    public void Show(CompositionResult parent, OnSkillBookCallback callback)
    {
        this.parent = parent;
        onFinish    = callback;

        if(charAsset == null)
        {
            // Created once and reused by later Show calls on the same loader.
            charAsset = new CharacterIconAsset(loader);
        }

        // Cleared before new icon requests are queued, and itemData is reset, so a repeated Show
        // does not keep the previous result's books.
        loader.Clear();

        itemData.Clear();

        foreach(CompositionData.SkillBookInfo d in parent.exeData.ability_books)
        {
            d.iconData = new CharacterIconBase.Data(){ mid = d.mid, attr = d.master.attr, rare = d.master.rare};
            charAsset.AddLoadMasterId(d.mid);
            itemData.Add(d);
        }

        foreach(CompositionData.SkillBookInfo d in parent.exeData.skill_books)
        {
            d.iconData = new CharacterIconBase.Data(){ mid = d.mid, attr = d.master.attr, rare = d.master.rare};
            charAsset.AddLoadMasterId(d.mid);
            itemData.Add(d);
        }

        // Set replaces any earlier handler on onLoad, so repeated Show calls trigger OnLoadAsset
        // once per load.
        EventDelegate.Set(loader.onLoad, OnLoadAsset);
        loader.Load(true);
    }

    public void OnLoadAsset()
    {
        gameObject.SetActive(true);

        UIScrollContent content = scrollView.GetComponent<UIScrollContent>();
        content.ResetAll();
        content.onInitializeItem = OnInitializeItem;

        content.minIndex = 0;
        // With no books, maxIndex is 0 and the loop below creates no rows.
        content.maxIndex = itemData.Count > 0 ? (itemData.Count - 1) : 0;

        // Only up to ten row objects exist. With 25 books, ten rows are created and reused for
        // indices 0 to 24 as the view scrolls.
        for(int i = 0, max = System.Math.Min(itemData.Count, 10);i < max;++i)
        {
            GameObject itemObj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
            CompositionSkillBookItem item = itemObj.GetComponent<CompositionSkillBookItem>();
            item.asset = charAsset;

            OnInitializeItem(itemObj, 0, i);
        }

        content.SortBasedOnScrollMovement();
        scrollView.ResetPosition();

        slider.value = 0;
    }

    public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
    {
        CompositionSkillBookItem item = obj.GetComponent<CompositionSkillBookItem>();
        // realIndex must lie within itemData; it is the list position, not the row object's
        // position.
        item.data = itemData[realIndex];
    }

    public void OnPressOk()
    {
        if(onFinish != null)
        {
            onFinish();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
