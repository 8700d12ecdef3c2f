/*
 * Moves and animates one guild member's Spine character along the X axis with a state machine held
 * in spineState. Init loads the character, SetCoordX places it, and Update advances any movement
 * each frame. SetRandomMotion acts only while the state is NONE and picks the next action.
 * One-shot motions call OnSpineComplete, which chains aim into attack or spell and then returns to
 * NONE. A move switches to its matching END state on arrival, and Update turns APPEREND,
 * MOVELEFTEND and MOVERIGHTEND back into NONE with a looping wait. DISAPPEREND stays, and
 * IsDisappered reports it.
 */
using UnityEngine;
using System;
using Spine;

public class GuildCharacter : MonoBehaviour {

	[HideInInspector]
	public string userID;
	
	/// <summary>
	/// Start and home X positions, indexed by iNumber, which must be 0 to 4. Slot 0 starts and
	/// stays at the centre. Number 1 starts at 520 and settles at -220.
	/// </summary>
	private static readonly int[] a_iInitX = { 0, 520, -520, 520, -520 };
	private static readonly int[] a_iFixedX = { 0, -220,  220, -120, 120 };

    [SerializeField]
    SpineUtility creator;

    [SerializeField]
    bool isInRightSide;

    [SerializeField]
    UILabel nameLabel;

	private int iNumber;						// インデックス
	public int iMemberIndex;					// 人数インデックス
	private GuildCharaState spineState;

	// 座標
	private int iPosX;
	private int iPosXTarget;
	private int iPosXFixed;
	
	// 動作変化
	private bool bEnableChange;
	
	// 時間
	private float fElapsed;

	// spine アニメのステータス
	public enum GuildCharaState {
		NONE,
		APPER		,
		AIM			,			
		/// <summary>
		/// SetRandomMotion draws states from MIN up to NONCHANGEMAX, or up to MAX when changes are
		/// enabled. The aliases fix those bounds, so reordering members changes which actions can
		/// be picked.
		/// </summary>
		MIN			,
		ATTACK = MIN,
		ARIA		,
		MOVELEFT	,
		MOVERIGHT	,		
		NONCHANGEMAX = MOVERIGHT	,
		DISAPPER	,				
		MAX = DISAPPER	,		
		APPEREND	,
		AIMEND	,
		ATTACKEND	,		
		ARIAEND		,
		MOVELEFTEND	,
		MOVERIGHTEND,
		DISAPPEREND	,		
	}
	
	
	/**
	 * init, 初期化
	 **/
	public void Init(AssetBundleLoader loader, long mid, int number, int index, bool bChange, string uname, string uid) {
		// Resets the state to idle and the elapsed time. The character starts flipped according to
		// isInRightSide.
		this.nameLabel.text = uname;
		iNumber = number;
		iMemberIndex = index;
		bEnableChange = bChange;
		spineState = GuildCharaState.NONE;
		fElapsed = 0.0f;
		this.userID = uid;
		
		this.creator.SetAsset("char", mid, "motion");
		this.creator.LoadAsset(loader);
		this.creator.Create();
		this.creator.FlipX = isInRightSide;
		this.creator.defaultMix = 0.1f;
	}
	
	/**
	 * SetCoordX, X座標の初期化（登場から隊列移動の起動値にしておく)
	 **/
	public void SetCoordX() {
		// Reads iNumber, so it needs Init first. Both the target and the fixed home become the
		// formation slot.
		iPosX = a_iInitX[iNumber];	
		iPosXTarget = a_iFixedX[iNumber];
		iPosXFixed = a_iFixedX[iNumber];
	}
	
	/**
	 * SetCoordX, X座標の初期化（登場から隊列移動の起動値にしておく)
	 **/
	public void SetCoordX(int iCurrent, int iTarget, int iFixed) {
		iPosX = iCurrent;
		iPosXTarget = iTarget;
		iPosXFixed = iFixed;
	}	
	
	/**
	 * SetDispCoordX, X座標を表示する
	 **/
	public void SetDispCoordX() {
		Transform myTransform = this.gameObject.transform;
		// Only X changes; y and z keep their current values.
		myTransform.localPosition = new Vector3( iPosX, myTransform.localPosition.y, myTransform.localPosition.z);
	}
	
	/**
	 * MoveX, 移動（右）
	 **/
	public void MoveX(int iMove, GuildCharaState stateNext) {
		// Steps iMove toward the target and clamps so the character never overshoots. Turning
		// around flips the sprite and restarts the run motion. From 520 toward -220 at 10 per
		// frame, it arrives after 74 frames.
		if (iPosX < iPosXTarget) {
			if( creator.FlipX ) {
				creator.FlipX = false;
				SetMotion(CHRANIM.RUN, true);
			}	
			iPosX += iMove;
			if (iPosX > iPosXTarget) {
				iPosX = iPosXTarget;
			}
		} else if (iPosX > iPosXTarget) {
			if( creator.FlipX == false ) {
				creator.FlipX = true;
				SetMotion(CHRANIM.RUN, true);
			}	
			iPosX -= iMove;
			if (iPosX < iPosXTarget) {
				iPosX = iPosXTarget;
			}
		}
		// On arrival the state advances to stateNext, and the sprite is flipped exactly when the
		// target is positive.
		if (iPosX == iPosXTarget) {
			spineState = stateNext;
			var isx = ( iPosXTarget > 0 ? true : false );
			if( creator.FlipX != isx ) {
				creator.FlipX = isx;
				SetMotion(CHRANIM.RUN, true);
			}	
		}
		SetDispCoordX();
	}
	
	/**
	 * SetState
	 **/
	public void SetState(GuildCharaState state) {
		spineState = state;
	}
	
	/**
	 * IsDisappered
	 **/
	public bool IsDisappered() {
		if (spineState == GuildCharaState.DISAPPEREND) {
			return true;
		} 
		return false;
	}
	
	public bool IsWait() {
		if( spineState == GuildCharaState.NONE ) {
			return true;
		}
		return false;
	}

    public void SetMotion(CHRANIM anim, bool bLoop = false)
    {
        var track = creator.SetAnimation(anim, bLoop);
        // Only non-looping motions subscribe to completion, so looping run or wait motions never
        // change the state.
        if (track != null && bLoop == false)
        {
            track.Complete += OnSpineComplete;
        }
    }
	
	public void SetRandomMotion() {
		if (spineState != GuildCharaState.NONE) {
			return;
		}
		
		// Integer Random.Range excludes its upper bound, hence the +1. Without change enabled it
		// picks from ATTACK, ARIA, MOVELEFT and MOVERIGHT; with it enabled, DISAPPER can also be
		// chosen.
		int iMin = (int)GuildCharaState.MIN;
		int iMax = ((bEnableChange) ?(int)GuildCharaState.MAX + 1 :(int)GuildCharaState.NONCHANGEMAX + 1);
		spineState = (GuildCharaState)UnityEngine.Random.Range(iMin, iMax);
		
		switch (spineState) {
			// ATTACK and DISAPPER both start with the aim motion.
			case GuildCharaState.ATTACK:
			case GuildCharaState.DISAPPER:
				SetMotion(CHRANIM.AIM, false);
				break;
			case GuildCharaState.ARIA:
				SetMotion(CHRANIM.AIM, false);
				break;
			case GuildCharaState.MOVELEFT:
				// Wanders 50 units around home. If the character is already left of home, it turns
				// back and moves right instead. With home at -220 and position -240, the target
				// becomes -190 and the state becomes MOVERIGHT.
				iPosXTarget = iPosX - 50;
				if (iPosX < iPosXFixed) {					// 引き返す
					iPosXTarget = iPosX + 50;
					spineState = GuildCharaState.MOVERIGHT;
				}
				SetMotion(CHRANIM.RUN, true);
				break;
			case GuildCharaState.MOVERIGHT:
				iPosXTarget = iPosX + 50;
				if (iPosX > iPosXFixed) {					// 引き返す
					iPosXTarget = iPosX - 50;
					spineState = GuildCharaState.MOVELEFT;
				}
				SetMotion(CHRANIM.RUN, true);
				break;
			default:
				// アニメ続行
				spineState = GuildCharaState.NONE;
				SetMotion(CHRANIM.WAIT, true);
				break;
		}
	}

    /**
     * OnSpineComplete spineアニメがComplete
     **/
    public void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Compares the animation state's text with the aim names. A finished aim starts the
        // follow-up motion, and any other finished motion ends the action.
        var name = state.ToString();
        switch (spineState)
        {
            case GuildCharaState.ATTACK:
                {
                    if (name == "aim" || name == "INV_aim")
                    {
                        SetMotion(CHRANIM.ATTACK, false);
                    }
                    else
                    {
                        // 終了
                        SetMotion(CHRANIM.WAIT, false);
                        SetState(GuildCharaState.NONE);
                    }
                }
                break;
            case GuildCharaState.ARIA:
                {
                    if (name == "aim" || name == "INV_aim")
                    {
                        SetMotion(CHRANIM.ARIA, false);
                    }
                    else
                    {
                        // 終了
                        SetMotion(CHRANIM.WAIT, false);
                        SetState(GuildCharaState.NONE);
                    }
                }
                break;
            // In any other state, the end of a one-shot motion returns the character to idle.
            default:
                {
                    // アニメ終了
                    SetMotion(CHRANIM.WAIT, false);
                    SetState(GuildCharaState.NONE);
                }
                break;
        }
    }
	
	
	// UNITY MONOBシステム以下.

	/**
	 * Update
	 **/
	void Update() {
		// Elapsed time accumulates only while idle. States not listed below reset it, including
		// DISAPPEREND, which stays until the state is set from outside.
		float dt = Time.deltaTime;
		switch (spineState) {
			case GuildCharaState.NONE:
				fElapsed += dt;
				break;
			case GuildCharaState.APPER:			// 登場（右からinした直後の移動に使われる）
				MoveX(10, GuildCharaState.APPEREND);
				break;
			case GuildCharaState.MOVELEFT:
				MoveX(5, GuildCharaState.MOVELEFTEND);
				break;
			case GuildCharaState.MOVERIGHT:
				MoveX(5, GuildCharaState.MOVERIGHTEND);
				break;		
			case GuildCharaState.DISAPPER:		// 終了（隊列終了のINVスライド)
				MoveX(10, GuildCharaState.DISAPPEREND);
				break;
			case GuildCharaState.APPEREND:
				spineState = GuildCharaState.NONE;
				SetMotion(CHRANIM.WAIT, true);
				break;		
			case GuildCharaState.MOVELEFTEND:
			{
				spineState = GuildCharaState.NONE;
				SetMotion(CHRANIM.WAIT, true);
				break;
			}	
			case GuildCharaState.MOVERIGHTEND:
			{
				spineState = GuildCharaState.NONE;
				SetMotion(CHRANIM.WAIT, true);
			} break;
			default:
				fElapsed = 0;
				break;
		}
	}
}
