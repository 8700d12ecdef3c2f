/*
 * Runs the loading overlay. Show turns on the one item whose index equals the TYPE, tints the
 * overlay and can fade it in. Hide and OnTweenFinished switch it off, either at once or after a
 * fade-out. The REVOLVER type is a ring of panels that spins slowly on its own. The player can
 * drag it, and on release it coasts and slows before going back to the idle spin. The SPINE type
 * plays a list of animations that SetSpine supplied earlier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loading : MonoBehaviour
{
	public enum TYPE
	{
		ARROW,
		REVOLVER,
		CONNECT,
		SPINE
	}

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private UISprite overlay;

	[SerializeField]
	private GameObject[] items;

	[SerializeField]
	private UILabel label;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private TweenAlpha alpha;

	[SerializeField]
	private UISpriteAnimation connAnim;

	[SerializeField]
	private ConnectSplash connSplash;

	[SerializeField]
	private List<UIPanel> revolvers = new List<UIPanel>();

	[SerializeField]
	private Transform leftSide;

	[SerializeField]
	private Transform rightSide;

	[SerializeField]
	private int startOrder;

	[SerializeField]
	private UIPanel textPanel;

	[SerializeField]
	private UILabel msgLabel;

	[SerializeField]
	private SpineUtility spine;

	private List<string> spineAnims;

	/// <summary>
	/// Default dark overlay. transColor below is almost fully transparent and is used when Show is
	/// called with isTrans.
	/// </summary>
	private Color defColor = new Color(0f, 0f, 0f, 0.78f);

	private Color transColor = new Color(0f, 0f, 0f, 0.003f);

	/// <summary>
	/// A copy of revolvers that UpdateItem sorts for draw order, leaving the ring order in
	/// revolvers as it is.
	/// </summary>
	private List<UIPanel> panels = new List<UIPanel>();

	private bool updateAngle;

	[HideInInspector]
	public bool lastTrans;

	[HideInInspector]
	public TYPE lastType = TYPE.CONNECT;

	private Vector2 lastTouchPos = Vector2.zero;

	private float curAngle;

	private float lastAngle;

	private float prevAngle;

	private float revSpeed;

	private float scrollStartTime;

	private float scrollTime;

	private float curTime;

	private float prevTime;

	private static float PI2 = (float)Math.PI * 2f;

	/// <summary>
	/// Fastest coasting speed is three turns per second. SPEED_MIN, below, is the idle spin of a
	/// third of a turn per second.
	/// </summary>
	private static float SPEED_MAX = PI2 * 3f;

	private static float SPEED_MIN = PI2 / 3f;

	private void Awake()
	{
		foreach (GameObject gameObject in items)
		{
			gameObject.SetActive(false);
		}
		panels.Clear();
		foreach (UIPanel revolver in revolvers)
		{
			panels.Add(revolver);
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			// Pressing records the touch point and angle, the starting point for OnDrag, and
			// pauses the automatic spin.
			lastTouchPos = base.transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition));
			lastAngle = curAngle;
			prevAngle = curAngle;
			curTime = Time.time;
			updateAngle = false;
		}
		else
		{
			if (curTime > prevTime)
			{
				// The release speed comes from the last drag step, in radians per second, and is
				// clamped to plus or minus SPEED_MAX.
				revSpeed = (curAngle - prevAngle) / (curTime - prevTime);
			}
			else
			{
				revSpeed = 0f;
			}
			if (revSpeed > 0f)
			{
				revSpeed = Mathf.Min(revSpeed, SPEED_MAX);
			}
			else if (revSpeed < 0f)
			{
				revSpeed = 0f - Mathf.Min(0f - revSpeed, SPEED_MAX);
			}
			scrollStartTime = Time.time;
			// Coasting lasts one second for each turn per second of speed. For example, 4π rad/s
			// coasts for 2 seconds.
			scrollTime = Mathf.Abs(revSpeed / PI2);
			updateAngle = true;
		}
	}

	private void OnDrag(Vector2 delta)
	{
		Vector2 touchPos = base.transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition));
		prevTime = curTime;
		prevAngle = curAngle;
		curTime = Time.time;
		// 200 units of vertical drag turn the ring by π, half a turn, measured from the angle at
		// press time. Dragging up lowers the angle.
		curAngle = lastAngle - (float)Math.PI * (touchPos.y - lastTouchPos.y) / 200f;
		UpdateItem(curAngle);
	}

	public void ShowMessage(string msg)
	{
		textPanel.gameObject.SetActive(true);
		msgLabel.text = msg;
	}

	public void HideMessage()
	{
		textPanel.gameObject.SetActive(false);
	}

	public UILabel GetMessageLabel()
	{
		return msgLabel;
	}

	public void Show(bool isTrans = false, TYPE type = TYPE.CONNECT, float duration = 0f)
	{
		lastTrans = isTrans;
		lastType = type;
		updateAngle = false;
		panel.alpha = 1f;
		overlay.color = ((!isTrans) ? defColor : transColor);
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		for (int i = 0; i < items.Length; i++)
		{
			// Only the item whose index equals the TYPE stays active.
			if ((int)type == i)
			{
				if (!items[i].activeSelf)
				{
					items[i].SetActive(true);
				}
			}
			else if (items[i].activeSelf)
			{
				items[i].SetActive(false);
			}
		}
		if (type == TYPE.REVOLVER)
		{
			curAngle = 0f;
			updateAngle = true;
		}
		else if (type == TYPE.CONNECT)
		{
			connSplash.Play();
		}
		else if (type == TYPE.SPINE && spine.created)
		{
			// The first animation replaces whatever is playing, the middle ones are queued to play
			// once, and the last one loops. For example, [a, b, c] plays a and b once each, then
			// loops c.
			for (int j = 0; j < spineAnims.Count; j++)
			{
				if (j != 0)
				{
					if (spineAnims.Count > j + 1)
					{
						spine.AddAnimation(spineAnims[j], false, 0f);
					}
					else
					{
						spine.AddAnimation(spineAnims[j], true, 0f);
					}
				}
				else
				{
					spine.SetAnimation(spineAnims[j], false);
				}
			}
		}
		// With a positive duration, the overlay fades in from alpha 0. Otherwise the tween is
		// switched off and the overlay shows at once.
		if (duration > 0f)
		{
			alpha.from = 0f;
			alpha.to = 1f;
			alpha.duration = duration;
			alpha.ResetToBeginning();
			alpha.PlayForward();
		}
		else
		{
			alpha.enabled = false;
		}
	}

	public void Hide(float duration = 0f)
	{
		// A fade-out finishes in OnTweenFinished. An instant hide also resets the spine and
		// empties the animation list here.
		if (duration > 0f)
		{
			alpha.from = 1f;
			alpha.to = 0f;
			alpha.duration = duration;
			alpha.ResetToBeginning();
			alpha.PlayForward();
		}
		else
		{
			if (spine.created)
			{
				spine.Reset();
				spineAnims.Clear();
			}
			updateAngle = false;
			alpha.enabled = false;
			base.gameObject.SetActive(false);
			foreach (GameObject gameObject in items)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void OnTweenFinished()
	{
		alpha.enabled = false;
		// A target alpha of 0 marks the tween as a fade-out, so only then is the overlay switched
		// off.
		if (alpha.to == 0f)
		{
			base.gameObject.SetActive(false);
			updateAngle = false;
			foreach (GameObject gameObject in items)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public void SetSpine(SpineUtility.SpineAsset asset, List<string> anims)
	{
		spine.Create(asset, string.Empty);
		if (spine.created)
		{
			// High sorting order so the spine draws above the overlay's panels.
			spine.sortingOrder = 5001;
			spineAnims = anims;
		}
	}

	public bool isActive
	{
		get
		{
			return base.gameObject.activeSelf;
		}
	}

	public Color bgColor
	{
		set
		{
			overlay.color = value;
		}
	}

	public string loadLabel
	{
		set
		{
			label.text = value;
		}
	}

	public float loadValue
	{
		set
		{
			slider.value = value;
		}
	}

	private void Update()
	{
		if (updateAngle)
		{
			// While coasting, speed falls in a straight line from revSpeed to 0 over scrollTime.
			// After that, the idle spin takes over.
			if (scrollTime != 0f)
			{
				float elapsed = Time.time - scrollStartTime;
				if (elapsed < scrollTime)
				{
					float speed = Mathf.Lerp(revSpeed, 0f, elapsed / scrollTime);
					curAngle += Time.deltaTime * speed;
				}
				else
				{
					scrollTime = 0f;
				}
			}
			else
			{
				curAngle += Time.deltaTime * SPEED_MIN;
			}
			UpdateItem(curAngle);
		}
	}

	private void UpdateItem(float angle)
	{
		// Panels are spaced evenly around the ring, each offset by 2π/count.
		float step = PI2 / revolvers.Count;
		for (int i = 0; i < revolvers.Count; i++)
		{
			UIPanel revolver = revolvers[i];
			float sin = Mathf.Sin(angle);
			float cos = Mathf.Cos(angle);
			float y = sin * 100f;
			// The scale runs from 0.5 when cos is 1 to 1.0 when cos is -1, so panels with a
			// negative cosine look nearer.
			float scale = 0.75f + ((!(cos > 0f)) ? Mathf.Lerp(0f, 0.25f, -cos) : (-Mathf.Lerp(0f, 0.25f, cos)));
			revolver.transform.localPosition = new Vector3(0f, y, 0f);
			revolver.transform.localScale = new Vector3(scale, scale, 1f);
			angle += step;
		}
		// Sorting by ascending scale gives larger, nearer panels higher sorting orders. Scale gaps
		// under 0.01 truncate to 0 and count as equal.
		panels.Sort((UIPanel a, UIPanel b) => (int)((a.transform.localScale.x - b.transform.localScale.x) * 100f));
		for (int j = 0; j < panels.Count; j++)
		{
			panels[j].sortingOrder = startOrder + j;
		}
		// The two side pieces turn by the same angle, in degrees, in opposite directions.
		leftSide.localRotation = Quaternion.Euler(0f, 0f, 360f * angle / PI2);
		rightSide.localRotation = Quaternion.Euler(0f, 0f, (0f - (360f * angle)) / PI2);
	}
}
