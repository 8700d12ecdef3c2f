/*
 * Builds a scrollable list of guild search results from raw response data and sends taps on a row
 * to a detail popup. Show converts each entry to a GuildData.SearchList, hooks OnLoadAsset to the
 * parent's loader and starts the load. When loading finishes, OnLoadAsset rebuilds the grid rows,
 * or opens a not-found dialog whose OK button closes the popup when there are no entries. The
 * parent, back object and searchData set in Show are used by every later call, so Show must run
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
/// <summary>
///    téÉíBÉFÉâÉq[1][2][3]Ç≈égópÇ∑ÇÈÉNÉâÉXÇ≈Ç∑. 
/// </summary>
public class GuildPopupSearchList : GuildPopup
{
    [SerializeField]protected UIScrollView		scrollView;
    [SerializeField]protected UIGrid			grid;
    [SerializeField]protected GuildPopupDetail	popupDetail;
    [SerializeField]protected GuildMessageDialog msgDialog;
    //--------------------------------------------------
    protected GuildEntry			parent;
	protected GameObject			back;
    protected List<GuildData.SearchList> searchData;

    /// <summary>
    /// Binds row realIdx to its entry and attaches, through the LongTap tap event, a handler that
    /// calls OnClickPopupDetail with this row's component; wrapIdx is ignored.
    /// </summary>
    public void OnInitializeItem (GameObject obj, int wrapIdx, int realIdx) {
        GuildData.SearchList Data = searchData[realIdx];
        GuildSearchList guildComponent = obj.GetComponent<GuildSearchList>();
        guildComponent.Init(parent.loaders, Data);
        EventDelegate onPopupDetail = new EventDelegate(this, "OnClickPopupDetail");
        onPopupDetail.parameters[0].obj = guildComponent;
        guildComponent.GetComponent<Commons.LongTap>().onTap.Add(onPopupDetail);
    }

    public TweenPosition TweenPosition{
		get{ return this.gameObject.GetComponent<TweenPosition>(); }
	}

	public void Show( object data , GuildEntry parent, GameObject back=null){
        this.parent = parent;
		this.back = back;
        this.searchData = new List<GuildData.SearchList>();
        //--------------------------------------------------
        foreach (object obj in (data as object[]))
        {
            this.searchData.Add(new GuildData.SearchList(parent.loaders, obj as IDictionary<string, object>));
        }
        // EventDelegate.Set replaces any earlier onLoad handlers, so repeated Show calls do not
        // stack OnLoadAsset callbacks.
        EventDelegate.Set(parent.loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
        parent.loader.Load();
    }

    public virtual void OnLoadAsset () {
        // Clears rows left from an earlier load before adding one child per entry, so the grid
        // matches searchData.
        NGUITools.DestroyChildren(grid.transform);
        int guildCount = this.searchData.Count;
        for (int i = 0; i < guildCount; i++)
        {
            GameObject child = NGUITools.AddChild(grid.gameObject, parent.guildPrefab);
            this.OnInitializeItem(child, 0, i);
        }
        if (guildCount > 0)
        {
            grid.Reposition();
            scrollView.ResetPosition();
        }
        else
        {
            EventDelegate onOkEvent = new EventDelegate(this, "OnClickDialogOk");
            this.msgDialog.onOkBtn.Clear();
            this.msgDialog.onOkBtn.Add(onOkEvent);
            this.msgDialog.Init(Localization.Get("GLD_FIND_GUILD"), Localization.Get("GLD_NOT_FOUND"));
            this.msgDialog.gameObject.SetActive(true);
        }
    }

    public void OnClickDialogOk()
    {
        this.msgDialog.gameObject.SetActive(false);
        this.OnClickCancel();
    }

    public void OnClickCancel(){
        // The count is reported to the parent only when the runtime type name, compared as a
        // string, is exactly GuildPopupScoutList.
        if (this.GetType().ToString() == "GuildPopupScoutList") {
            int guildCount = this.searchData.Count;
            parent.UpdateScoutCount(guildCount);
        }
        gameObject.SetActive(false);
        this.msgDialog.gameObject.SetActive(false);
        // back is optional: with one, closing re-enables it; without one, the parent closes the
        // popup.
        if(back){
            back.SetActive(true);
		}else{
            parent.ClosePopup();
		}
	}

    public void OnClickPopupDetail (GuildSearchList guild) {
        // Hides this list while the detail is open and passes this popup to the detail.
        this.gameObject.SetActive(false);
        popupDetail.Show(guild._data, parent, this, true);
    }

    /// <summary>
    /// Removes only the first entry whose guildId matches, and a missing id leaves the list
    /// unchanged. Only searchData changes here; the existing rows stay until OnLoadAsset runs
    /// again.
    /// </summary>
    public void RemoveGuildData (string guildId) {
        int removeIndex = -1;
        for (int i = 0; i < this.searchData.Count; i++)
        {
            if (guildId == this.searchData[i].guildId)
            {
                removeIndex = i;
                break;
            }
        }
        if (removeIndex >= 0)
        {
            this.searchData.Remove(this.searchData[removeIndex]);
        }
    }
}
