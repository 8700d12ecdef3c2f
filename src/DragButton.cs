/*
 * Tracks a press and drag on a widget and reports each change to the onDrag delegates. Awake
 * captures the widget's world corners and centre once. OnPress records where the touch began, and
 * OnDrag updates the current point, tests whether it lies inside the captured rectangle and runs
 * onDrag. Enabling or disabling the component clears the touch state and turns the sibling
 * UIButton and UIButtonScale on or off with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragButton : MonoBehaviour
{
    [HideInInspector]
    public bool pressed;
    [HideInInspector]
    public bool hittest;
    /// <summary>
    /// Captured once in Awake and never read again from the widget. The hit test uses corners[0] as
    /// the lower-left and corners[2] as the upper-right bound.
    /// </summary>
    Vector3[] corners;

    /// <summary>
    /// Converts the stored world points to this transform's local space each time they are read.
    /// </summary>
    [HideInInspector] public Vector2 localLastTouch { get { return transform.InverseTransformPoint(worldLastTouch); } }
    [HideInInspector] public Vector2 localCurrent { get { return transform.InverseTransformPoint(worldCurrent); } }

    
    [SerializeField]
    public List<EventDelegate> onDrag = new List<EventDelegate>();
    [HideInInspector]
    public Vector2 worldLastTouch = Vector2.zero;
    [HideInInspector]
    public Vector2 worldCurrent = Vector2.zero;
    [HideInInspector]
    public Vector3 worldCenter = Vector3.zero;
    [HideInInspector]
    public Vector3 localCenter = Vector3.zero;


    void Awake()
    {
        UIWidget w = GetComponent<UIWidget>();
        corners = w.worldCorners;
        worldCenter = w.worldCenter;
        localCenter = w.localCenter;
        Clear();
    }

    void Clear()
    {
        pressed = false;
        hittest = false;
        worldLastTouch = Vector2.zero;
        worldCurrent = Vector2.zero;
    }

    void OnEnable()
    {
        Clear();
        UIButton btn = GetComponent<UIButton>();
        if (btn != null)
        {
            btn.enabled = true;
            btn.isEnabled = true;
        }
        UIButtonScale scale = GetComponent<UIButtonScale>();
        if (scale != null)
        {
            scale.enabled = true;
        }
    }

    void OnDisable()
    {
        Clear();
        UIButton btn = GetComponent<UIButton>();
        if (btn != null)
        {
            btn.isEnabled = false;
            btn.enabled = false;
        }
        UIButtonScale scale = GetComponent<UIButtonScale>();
        if (scale != null)
        {
            scale.enabled = false;
        }
    }

    void OnPress(bool isDown)
    {
        // Input arriving while the component is disabled leaves the stored state untouched.
        if (!enabled)
            return;
        pressed = isDown;
        if( pressed )
        {
            worldLastTouch = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
        }
        // Passing a zero delta to OnDrag means presses and releases also update hittest and notify
        // listeners. On release, pressed is already false when listeners run.
        OnDrag(Vector2.zero);
    }
    
    void OnDrag(Vector2 delta)
    {
        if (!enabled)
            return;
        worldCurrent = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
        // The comparisons are strict, so a touch exactly on an edge counts as outside.
        hittest = (worldCurrent.x > corners[0].x && worldCurrent.x < corners[2].x &&
                           worldCurrent.y > corners[0].y && worldCurrent.y < corners[2].y);
        EventDelegate.Execute(onDrag);
    }
 }
