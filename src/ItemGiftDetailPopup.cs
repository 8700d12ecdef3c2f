/*
 * Shows one giftable item and lets the player choose how many to send, then hands off to a
 * recipient-selection popup. Pressing plus or minus sets a direction and start time. While the
 * button is held, Update gives SetCount a step each frame whose speed rises along the curve up to
 * maxspeed, and releasing the button stops it. The float number collects fractional steps, and
 * itemCount is its truncated value shown on screen. When the selection popup reports "ok", this
 * popup closes and passes the result on through onSendDone.
 */
using UnityEngine;

/// <summary>
/// アイテム ギフト情報詳細 -- ポップアップが開いた時に表示
/// </summary>
public class ItemGiftDetailPopup : MonoBehaviour {

	public delegate void OnSendDone(System.Object obj);

	//--inspector
	[SerializeField] private UITexture itemIllust = null;
	[SerializeField] private UILabel nameLabel = null;
	[SerializeField] private UILabel descLabel = null;
	[SerializeField] private Commons.LongTap useButton = null;
	[SerializeField] private UILabel countLabel = null;
	[SerializeField] private UILabel numLabel = null;

	[SerializeField] private float	duration	= 0;
	[SerializeField] private float	maxspeed	= 100;
	/// <summary>
	/// Maps the fraction of duration held so far to a 0..1 speed factor. The default eases in and
	/// out, so the count creeps at first and runs at maxspeed units per second once duration has
	/// passed.
	/// </summary>
	[SerializeField] private AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	//--inspector
	[SerializeField] private ItemSelectUserPopup selectPopup = null;
	[SerializeField] private ItemMessagePopup messagePopup = null;

	//--data
	public OnSendDone onSendDone = null;

	//--work
	private ItemListData.Loaders loaders;
	private ItemListData.Item data;
	private int itemCount = 0;
    private int direction = 0;
	private float number;
    private float startTime;
	
	//--method
	public void Show(ItemListData.Loaders loaders, ItemListData.Item data)
	{
		this.loaders = loaders;
		this.data = data;

		selectPopup.gameObject.SetActive (false);
		messagePopup.gameObject.SetActive (false);
		
		gameObject.SetActive (true);
		
		itemCount = 0;
		number = 0;
		direction = 0;

		itemIllust.mainTexture = loaders.loader.LoadObject("item_illust/" + data.mid, "N.png") as Texture2D;
		nameLabel.text = data.name;
		descLabel.text = data.desc;
		numLabel.text = Localization.Format ("ITEM_HAVE_FORMAT", data.num);

		// Keeps the division in Update defined: a zero duration becomes one second.
		if(duration == 0) {
			duration = 1;
		}

		// From zero, a step of one sets the count to 1, or to 0 when the player holds none, and
		// that also decides whether the use button is enabled.
		SetCount (1);
	}

    private void SetCount(float delta)
    {
        if (delta > 0) {
            number += delta;
            if (number > data.num) {
                number = data.num;
            }
        }
        else if (delta < 0) {
            number += delta;
            if (number < 0) {
                number = 0;
            }
        }

		itemCount = (int)number;
        //--処理

        countLabel.text = itemCount.ToString();

        bool canUse = itemCount > 0;
        if(useButton.isEnabled != canUse) {
            useButton.isEnabled = canUse;
        }
    }

    // Update is called once per frame
    void Update () {
        if (direction != 0) {
            var pct = Mathf.Clamp01 ((Time.time - startTime) / duration);
            var speed = Mathf.Lerp (0, maxspeed, curve.Evaluate(pct));

            SetCount (speed * Time.deltaTime * direction);
        }
	}

    //--event
    public void OnDownPlus()
    {
        startTime = Time.time;

        direction = 1;
        // Resyncs the float to the shown count and drops any fraction left from the last hold
        // before the immediate one-step change.
        number = itemCount;
        SetCount(direction);
    }

    public void OnUpPlus()
    {
        direction = 0;
    }

    public void OnDownMinus()
    {
        startTime = Time.time;

        direction = -1;
        number = itemCount;
        SetCount(direction);
    }

    public void OnUpMinus()
    {
        direction = 0;
    }


    public void OnClickCancel()
    {
        gameObject.SetActive(false);
    }

    public void OnClickUse()
    {
        if(itemCount > 0) {
            //ユーザ選択ポップアップへ
            selectPopup.onSendDone = OnItemSendDone;
            selectPopup.Show (data, itemCount);
        }
    }

    
    private void OnItemSendDone(System.Object result)
    {
        if (result.ToString() == "ok")
        {
            //完了
            OnClickCancel();

            if (onSendDone != null) {
                onSendDone.Invoke(result);
            }
        }
    }
}
