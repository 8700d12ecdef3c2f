/*
 * Lets a slot icon be dragged onto another DragDropIcon, swapping the param payload the two hold
 * and animating each into the other's place. On press it records a home position, shifts the
 * visible icon by hoveroffset and shows the shadow. While dragging it follows the touch and puts
 * whichever other icon is under the cursor into its hover look. On release it either swaps with
 * that icon or slides back home. Move starts a TweenPosition whose finish callback, OnFinished,
 * restores the look and depth and clears the moving flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドラッグアンドドロップできるアイコン
/// </summary>
public class DragDropIcon : UIDragDropItem
{
	[SerializeField]
	private GameObject icon;//実際に表示するアイコン

	[SerializeField]
	private GameObject mask;//切符などの可変サイズのオブジェクトで表示をサイズに依存させたい場合に使用

	[SerializeField]
	private float duration = 0.2f;//移動にかかる時間（秒）

	[SerializeField]
	public List<EventDelegate> onMove = new List<EventDelegate>();


	/// <summary>
	/// シャドウ
	/// </summary>
	[SerializeField]
	private UISprite shadow;


	/// <summary>
	/// panel
	/// </summary>
	private UIPanel panel;
	private int baseDepth;//基礎depth
	private Vector3 basePos;//ドラッグ前の位置、あとで元の位置に戻すために使う


	private Vector3 offset = Vector3.zero;//タッチ位置とオブジェクトの位置のずれ
	/// <summary>
	/// Shared by every instance; set on the icon child while pressed, hovered or moving, and reset
	/// to zero when the icon returns to rest.
	/// </summary>
	private static Vector3 hoveroffset = new Vector3(-4f, 4f, 0f);//symbol等が隠れないよう形だけが見えるように少しずれた状態も用意しておく


	/// <summary>
	/// Set by OnDragDropStart and Move, cleared only in OnFinished; a release while it is false
	/// snaps straight back to basePos.
	/// </summary>
	private bool moveing = false;//移動中かどうかのフラグ
	/// <summary>
	/// The other icon currently in hover state, kept so it can be reverted with HoverOut when the
	/// cursor leaves or moves to a different icon.
	/// </summary>
	private DragDropIcon hoverIcon;//一時的に避けておく位置を指定するのに使う


	/// <summary>
	/// この状態で置かれている情報
	/// </summary>
	[HideInInspector]
	public object param;


	/// <summary>
	/// 現在のタッチ位置
	/// </summary>
	private Vector3 touchpositon
	{
		get { return UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition); }
	}


	private TweenPosition _tween;
	/// <summary>
	/// Found or added on first use, and cached, so OnFinished is registered only once; it starts
	/// disabled so nothing plays until Move.
	/// </summary>
	private TweenPosition tween
	{
		get
		{
			if (_tween == null)
			{
				_tween = gameObject.GetComponent<TweenPosition>();
				if (_tween == null)
				{
					_tween = gameObject.AddComponent<TweenPosition>();

				}
				EventDelegate.Add(_tween.onFinished, new EventDelegate.Callback(OnFinished));
				_tween.enabled = false;
			}
			return _tween;
		}
	}



	private void Awake()
	{
		base.Awake();
		panel = GetComponent<UIPanel>();
		baseDepth = panel.depth;
	}


	/// <summary>
	/// ホバー開始時に形を見えやすくする
	/// </summary>
	public void HoverIn()
	{
		icon.transform.localPosition = hoveroffset;
		shadow.gameObject.SetActive(true);
		mask.gameObject.SetActive(true);
	}

	/// <summary>
	/// ホバー終了時に元に戻す
	/// </summary>
	public void HoverOut()
	{
		icon.transform.localPosition = Vector3.zero;
		shadow.gameObject.SetActive(false);
		mask.gameObject.SetActive(false);
	}


	/// <summary>
	/// 押した時（離した時）にちょっと持ち上がったりする装飾
	/// </summary>
	/// <param name="isPressed"></param>
	protected override void OnPress(bool isPressed)
	{
		if (!interactable) return;

		if (isPressed)
		{
			hoverIcon = null;
			moveing = false;
			// If a tween is still running, its destination becomes home rather than the mid-flight
			// position, so a release without dragging lands where the icon was heading.
			basePos = tween.enabled ? tween.to : transform.localPosition;
			tween.enabled = false;

			panel.depth = baseDepth;//基礎depthに戻す

			//クリックされた際は動きやすいようにアイコンの部分だけ形がはっきり見えるように表示部分をずらす
			icon.transform.localPosition = hoveroffset;
			shadow.gameObject.SetActive(true);
			mask.gameObject.SetActive(false);

			//タッチ間のズレを無くす
			Vector3 pos = transform.parent.InverseTransformPoint(touchpositon);
			// Example: icon at (100,0) and touch at (110,5) give offset (-10,-5); a later touch at
			// (200,50) places the icon at (190,45), so the grab point stays under the finger.
			offset = transform.localPosition - pos;
			transform.localPosition = pos + offset;
		}
		else if(!moveing)
		{
			//ドラッグしなかったら元の配置へ
			transform.localPosition = basePos;

			//表示部分も元に戻す
			icon.transform.localPosition = Vector3.zero;
			shadow.gameObject.SetActive(false);
			mask.gameObject.SetActive(false);
		}

		base.OnPress(isPressed);
	}


	/// <summary>
	/// ドラッグ開始時
	/// </summary>
	protected override void OnDragDropStart()
	{
		moveing = true;
		// Two above the base depth, so the dragged icon draws above the drop target, which
		// OnDragDropRelease raises by only one.
		panel.depth = baseDepth + 2;//他のオブジェクトの手前に表示するように手前に
		base.OnDragDropStart();
	}


	/// <summary>
	/// ドラッグ中にカーソルの動きに合わせて形を動かす
	/// </summary>
	/// <param name="delta"></param>
	protected override void OnDrag(Vector2 delta)
	{
		if (!interactable) return;

		//直前にホバーしているアイコンがあれば外す
		DragDropIcon dradDropIcon = null;

		GameObject hObj = UICamera.hoveredObject;
		if(hObj != null)
		{
			dradDropIcon = hObj.GetComponent<DragDropIcon>();
		}

		if (dradDropIcon != null)
		{
			// Changing state only when the hovered icon changes stops HoverIn being repeated every
			// drag event; the dragged icon itself is skipped.
			if (dradDropIcon != hoverIcon && dradDropIcon != this)
			{
				dradDropIcon.HoverIn();
				if (hoverIcon != null)
				{
					hoverIcon.HoverOut();
				}

				hoverIcon = dradDropIcon;
			}
		}
		else
		{
			if(hoverIcon != null)
			{
				hoverIcon.HoverOut();
			}
			hoverIcon = null;
		}

		//オブジェクトをカーソルの位置に合わせて動かす
		transform.localPosition = transform.parent.InverseTransformPoint(touchpositon) + offset;
	}


	/// <summary>
	/// ドロップされた
	/// </summary>
	/// <param name="surface">ドロップされた相手</param>
	protected override void OnDragDropRelease(GameObject surface)
	{
		//ドロップ先のアイコンを取得する
		DragDropIcon dropIcon = null;
		if (surface != null)
		{
			dropIcon = surface.GetComponent<DragDropIcon>();
		}

		//もし受け取る場所がアイコン以外だったら元の場所に戻す
		if (dropIcon != null)
		{
			//自身と受け取り先の配置された中に情報を入れ替える
			object op = param;
			// The payloads are swapped before onMove runs, so both icons' handlers already see
			// their new params.
			param = dropIcon.param;
			dropIcon.param = op;

			EventDelegate.Execute(onMove);
			EventDelegate.Execute(dropIcon.onMove);
			
			//受け取り先を自分の奥、他のオブジェクトの手前に表示する
			dropIcon.panel.depth = baseDepth+1;
			// The dragged icon slides from where it was dropped to the target's spot, while the
			// target slides to the dragged icon's recorded home.
			Move(transform.localPosition, dropIcon.transform.localPosition);
			dropIcon.Move(dropIcon.transform.localPosition, basePos);

		}
		else
		{
			Move(transform.localPosition, basePos);
		}

		// The hover reference is dropped without calling HoverOut, because Move already set the
		// target's look and OnFinished restores it.
		hoverIcon = null;
		base.OnDragDropRelease(surface);
	}


	/// <summary>
	/// 移動処理（アニメスタート）
	/// </summary>
	/// <param name="from">移動前</param>
	/// <param name="to">移動後</param>
	public void Move(Vector3 from,Vector3 to)
	{
		icon.transform.localPosition = hoveroffset;
		shadow.gameObject.SetActive(true);
		mask.gameObject.SetActive(false);
		moveing = true;
		tween.from = from;
		tween.to = to;
		tween.duration = duration;
		// Rewinding first makes the tween start again from `from`, even if it has already played.
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	/// <summary>
	/// 移動が完了した
	/// </summary>
	private void OnFinished()
	{
		//もとに戻す
		icon.transform.localPosition = Vector3.zero;
		shadow.gameObject.SetActive(false);
		mask.gameObject.SetActive(false);
		panel.depth = baseDepth;
		moveing = false;
	}
}
