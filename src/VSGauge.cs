using UnityEngine;
using Master;

/// <summary>
/// Splits a fixed total width between two bars to show a ratio. Setting rate clamps it to 0–1 and
/// resizes both bars.
/// </summary>
public class VSGauge : MonoBehaviour {

    [SerializeField]
    private UISprite _leftBar;

    [SerializeField]
    private UISprite _rightBar;

    [SerializeField]
    private int _barFullPixel = 100;


    private float _rate;

    public float rate {
        get {
            return _rate;
        }

        set {
            _rate = Mathf.Clamp(value, 0f, 1f);

            UpdateView();
        }

    } // rate


    private void UpdateView() {
        // With _barFullPixel 100 and rate 0.337, the left width truncates to 33 and the right gets
        // 67, so both always sum to _barFullPixel.
        _leftBar.width = (int)(_barFullPixel * rate);
        _rightBar.width = _barFullPixel - _leftBar.width;
    } // UpdateView

} // VSGauge
