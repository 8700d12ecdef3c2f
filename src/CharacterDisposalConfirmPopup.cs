/*
 * Builds a confirmation popup that lists the characters, skill books or accessories about to be
 * sold, and reports the sale through a callback once the user confirms. One of the two Show
 * overloads fills the icon grid and records which kind of item is listed. Init then grows the
 * background sprite for extra grid rows, sets the localized texts and shows the popup with its
 * mask. When any listed item has rarity 30 or more, the Yes button stays guarded until the user
 * ticks a check mark. OnPressYes builds id/num entries and a price total for sellChar or sellAccs,
 * and ResetAllObject then undoes the resizing so the next Show starts from the original layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterDisposalConfirmPopup : MonoBehaviour {

    /// <summary>
    /// Callback signatures: each list entry is a dictionary with string "id" and "num" values, and
    /// the int is the summed sale price computed in OnPressYes.
    /// </summary>
    public delegate void ToCharCallback(List<IDictionary<string, object>> cids, int getGran);
    public delegate void ToAccsCallback(List<IDictionary<string, object>> eids, int getGran);

    public ToCharCallback sellChar;
    public ToAccsCallback sellAccs;

    [SerializeField] GameObject mask;
    [SerializeField] UILabel label;
    [SerializeField] UILabel attentionLabel;
    [SerializeField] UIGrid iconGrid;
    [SerializeField] GameObject yesBtnClickGuard;
    [SerializeField] GameObject rareCheckButton;
    [SerializeField] GameObject userCheckMark;
    [SerializeField] GameObject yesButton;
    [SerializeField] GameObject noButton;

    [SerializeField] GameObject charBase;
    [SerializeField] GameObject accsBase;
    [SerializeField] GameObject resultPopup;
    [SerializeField] UILabel resultText;


    const int base_grid_line = 1;
    /// <summary>
    /// Rarity at or above this value makes the popup demand the extra user check before Yes takes
    /// effect.
    /// </summary>
    const int rareJudge = 30;
    /// <summary>
    /// Extra height added to the background sprite by Init; ResetAllObject subtracts it again and
    /// treats a nonzero value as a pending resize.
    /// </summary>
    float plus_height = 0;
    float move_x;
    float move_y;
    float move_z;
    bool isChar = false;
    bool isBook = false;
    bool _rareCheck = false;
    bool _userCheck = false;
    List<CharacterIcon.Data> charList = null;
    List<CompositionData.Accessory> accsList = null;

    /// <summary>
    /// Setting this shows or hides the rare warning and its check button, then sets userCheckFlg to
    /// the opposite, so a rare listing starts unconfirmed and a plain one starts confirmed.
    /// </summary>
    bool rareCheckFlg
    {
        get { return _rareCheck; }
        set
        {
            _rareCheck = value;
            rareCheckButton.SetActive(_rareCheck);
            attentionLabel.gameObject.SetActive(_rareCheck);
            userCheckFlg = !_rareCheck;
        }
    }

    /// <summary>
    /// True means Yes is allowed: the click guard over the Yes button is hidden and the check mark
    /// is shown.
    /// </summary>
    bool userCheckFlg
    {
        get { return _userCheck; }
        set
        {
            _userCheck = value;
            yesBtnClickGuard.SetActive(!_userCheck);
            userCheckMark.SetActive(_userCheck);
        }
    }

    /// <summary>
    /// Character and skill book variant; when book is true, entries that are
    /// CompositionData.SkillBook show their selected count on the icon as "x" followed by the
    /// number.
    /// </summary>
    public void Show(List<CharacterIcon.Data> src, CharacterIconAsset iconAsset, bool book)
    {
        isChar = true;
        charList = src;
        isBook = book;

        // Reset first so that only a rare item in this list turns the warning on; with an empty
        // list nothing is built and Init is skipped, so the popup is not shown.
        rareCheckFlg = false;
        if (0 < src.Count)
        {
            NGUITools.DestroyChildren(iconGrid.transform);
            foreach (CharacterIcon.Data data in src)
            {
                SellIcon icon = NGUITools.AddChild(iconGrid.gameObject, charBase).GetComponent<SellIcon>();
                icon.enbableCollider = false;
                // Icons are built from copies with lock, selection and disable cleared, so the
                // preview shows none of those states.
                CharacterIconBase.Data tmpD = new CharacterIconBase.Data(data);
                tmpD.flock = 0;
                tmpD.select = 0;
                tmpD.disable = false;
                icon.Init(tmpD, iconAsset, null);

                if (isBook)
                {
                    CompositionData.SkillBook skillBookData = data as CompositionData.SkillBook;
                    if (skillBookData != null)
                    {
                        icon.countLabel.gameObject.SetActive(true);
                        icon.countLabel.text = string.Format("x{0}", skillBookData.select);
                    }
                }

                if (tmpD.rare >= rareJudge)
                {
                    rareCheckFlg = true;
                }
            }

            Init();
        }
    }

    /// <summary>
    /// Accessory variant of Show; it follows the same flow without the book count, and clears
    /// isChar so that Init and OnPressYes use the accessory text and callback.
    /// </summary>
    public void Show(List<CompositionData.Accessory> src, AccessoryIconAsset iconAsset)
    {
        isChar = false;
        accsList = src;

        rareCheckFlg = false;
        if (0 < src.Count)
        {
            NGUITools.DestroyChildren(iconGrid.transform);
            foreach (CompositionData.Accessory data in src)
            {
                AccessoryIconBase icon = NGUITools.AddChild(iconGrid.gameObject, accsBase).GetComponent<AccessoryIconBase>();
                icon.enableCollider = false;
                AccessoryIconBase.Data tmpD = new AccessoryIconBase.Data(data);
                tmpD.flock = 0;
                tmpD.select = 0;
                tmpD.disable = false;
                icon.Init(tmpD, iconAsset, null);

                if (tmpD.rare >= rareJudge)
                {
                    rareCheckFlg = true;
                }
            }

            Init();
        }
    }

    void Init()
    {
        // Counts rows beyond the first: for example, 7 icons with maxPerLine 5 give ceil(1.4) - 1
        // = 1 extra row, so the sprite grows by one cellHeight and the contents shift by half of
        // it.
        int countLine = Mathf.CeilToInt((float)iconGrid.GetChildList().Count / (float)iconGrid.maxPerLine) - base_grid_line;
        if (0 < countLine)
        {
            plus_height = iconGrid.cellHeight * countLine;
            UISprite sprite = GetComponent<UISprite>();
            sprite.height += (int)plus_height;
            move_y = plus_height / 2;
            MoveAllPosition(move_x, move_y, move_z);
        }

        string targetName = Localization.Get(isChar ? (isBook ? "CMN_SKILL_BOOK" : "CMN_CHARACTER") : "CMN_ACCESSORY");
        label.text = Localization.Format("CHR_DETAIL_SALE_FORMAT", targetName, System.Environment.NewLine);

        attentionLabel.text = Localization.Format("CHR_DETAIL_SALE_RARE_FORMAT", (isBook ? "A" : "R"), targetName, System.Environment.NewLine);

        iconGrid.Reposition();
        gameObject.SetActive(true);
        mask.gameObject.SetActive(true);
    }

    public void OnPressUserOK()
    {
        // Only reachable in the rare case, since the check button is hidden otherwise.
        userCheckFlg = !userCheckFlg;
    }



    public void OnPressYes()
    {
        int granTotal = 0;
        // Does nothing until userCheckFlg is true, which the guard object also blocks visually.
        if (userCheckFlg)
        {
            gameObject.SetActive(false);
            mask.gameObject.SetActive(false);

            if (isChar)
            {
                if (0 < charList.Count)
                {
                    List<IDictionary<string, object>> cids = new List<IDictionary<string, object>>();
                    // Skill books are sent by skillid with their selected count as num; characters
                    // are sent one entry per cid with num "1", and each adds its price once.
                    foreach (CharacterIcon.Data d in charList)
                    {
                        if (isBook)
                        {
                            cids.Add(new Dictionary<string, object>()
                            {
                                {"id", d.skillid.ToString()},
                                {"num", d.select.ToString()},
                            });

                            // 金額は1種類の本を売る時の金額×数
                            granTotal += d.price * d.select;
                        }
                        else
                        {
                            cids.Add(new Dictionary<string, object>()
                            {
                                {"id", d.cid},
                                {"num", "1"},
                            });
                            granTotal += d.price;
                        }
                    }

                    if (sellChar != null)
                    {
                        sellChar(cids, granTotal);
                    }
                }
            }
            else
            {
                // Accessories are sent one entry per eid with num "1", and their prices are
                // summed.
                if (0 < accsList.Count)
                {
                    List<IDictionary<string, object>> eids = new List<IDictionary<string, object>>();
                    foreach (CompositionData.Accessory d in accsList)
                    {
                        eids.Add(new Dictionary<string, object>() {
                        {"id", d.eid},
                        {"num", "1"},
                        });
                        granTotal += d.price;
                    }

                    if (sellAccs != null)
                    {
                        sellAccs(eids, granTotal);
                    }
                }
            }



            gameObject.SetActive(false);
            mask.gameObject.SetActive(false);

            // Restores the sprite height and the positions that Init changed.
            ResetAllObject();
        }
    }
	/// <summary>
	/// Shows the result popup with the localized name of the sold kind followed by the sold text;
	/// the parameters pick the name and are independent of the fields with the same names.
	/// </summary>
	public void OnClickResult(bool isChar, bool isBook = false)
	{
        string targetName = Localization.Get(isChar ? (isBook ? "CMN_SKILL_BOOK" : "CMN_CHARACTER") : "CMN_ACCESSORY");
		resultText.text = targetName + Localization.Get("CHR_DETAIL_SOLD");
		resultPopup.SetActive (true);
	}

	/// <summary>
	/// Hides the given popup object and the mask, and undoes any layout growth.
	/// </summary>
	public void OnPressPopupClose(GameObject obj)
	{
		obj.SetActive (false);
		mask.gameObject.SetActive (false);
		
		ResetAllObject();
	}

    public void MovePosition(Transform t, float x, float y, float z)
    {
        Vector3 pos = t.localPosition;
        pos.x += x; pos.y += y; pos.z += z;
        t.localPosition = pos;
    }

    /// <summary>
    /// The texts, rare check button and grid move by y, while the Yes and No buttons move by -y, so
    /// a positive y spreads the content and the buttons apart.
    /// </summary>
    public void MoveAllPosition(float x, float y, float z)
    {
        MovePosition(label.transform, x, y, z);
        MovePosition(attentionLabel.transform, x, y, z);
        MovePosition(rareCheckButton.transform, x, y, z);
        MovePosition(iconGrid.transform, x, y, z);
        MovePosition(yesButton.transform, x, -y, z);
        MovePosition(noButton.transform, x, -y, z);
    }

    public void ResetAllObject()
	{
		// The guard makes the reset run once per growth; a second call finds plus_height at 0 and
		// does nothing.
		if (0 < plus_height)
		{
			UISprite sprite = GetComponent<UISprite>();
			sprite.height -= (int)plus_height;

			plus_height = 0;

			MoveAllPosition(move_x, -move_y, move_z);
			move_y = 0;
		}
	}

}
