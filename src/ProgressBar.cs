/*
 * Sizes a UI bar to Value times FullWidth by moving its right edge, and stretches an optional
 * dents overlay so that NumDents dents span the full width. Both setters redraw, but Value redraws
 * only when it changes.
 */
using UnityEngine;

public class ProgressBar: MonoBehaviour
{
    public Transform DentsTransform = null;
    public float FullWidth = 100;
    
    private float _numDents = 5;
    private float _value = -1;

    public float NumDents {
        get {
            return _numDents;
        }
        set {
            _numDents = value;
            UpdateVisual();
        }
    }

    public float Value {
        get {
            return _value;
        }
        set {
            if (_value != value) {
                _value = value;
                UpdateVisual();
            }
        }
    }


    public void UpdateVisual() {
        float width = FullWidth * _value;
        
        Vector2 offsetMax = (transform as RectTransform).offsetMax;
        offsetMax.x = (transform as RectTransform).offsetMin.x + width;
        (transform as RectTransform).offsetMax = offsetMax;
        
        if (DentsTransform != null) {
            // One dent is taken as 64 units wide: FullWidth 100 with 5 dents gives scale 100 / 320
            // = 0.3125.
            float scale = FullWidth / (64 * _numDents);
            DentsTransform.localScale = new Vector3(scale, 1, 1);
            offsetMax = (DentsTransform as RectTransform).offsetMax;
            // Dividing by scale keeps the overlay's scaled width equal to FullWidth.
            offsetMax.x = (DentsTransform as RectTransform).offsetMin.x + FullWidth / scale;
            (DentsTransform as RectTransform).offsetMax = offsetMax;
        }
    }

	void Start () {
	}
	
	void Update () {
	}
}
