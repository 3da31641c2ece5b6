/*
 * Scales a UI widget by how close its world x position is to zero. Near the centre it grows and
 * draws on top; elsewhere it sits at a fixed 0.6 scale and a lower depth. A click toggles the
 * effect off and on.
 */
using UnityEngine;

public class CharScaleTween : MonoBehaviour
{
    private UIWidget uiWidget;
    private bool clicked_flag;

	void Start ()
    {
	    transform.localScale = new Vector3(0.6f,0.6f,0.6f);
        transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
        uiWidget = GetComponent<UIWidget>();
	}
	
	void Update ()
    {
        // While toggled off by onClicked, the widget keeps whatever scale, position and depth it
        // last had.
        if (clicked_flag) { return; }
        float value = Mathf.Abs(transform.position.x);
        // At x = 0.25, s is 0.75. At x = ±0.4, s is 0.6, which matches the outer scale, so the
        // size does not jump at the edge of the band.
        float s = 1.0f - value / 1.0f;
        if (transform.position.x < 0.4f && transform.position.x > -0.4f)
        {
            transform.localScale = new Vector3(s, s, 1);
            transform.localPosition = new Vector3(transform.localPosition.x, 0.0f * value, transform.localPosition.z);
            uiWidget.depth = 10;
        }
        else
        { 
            transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            transform.localPosition = new Vector3(transform.localPosition.x, 0.0f, transform.localPosition.z);
            uiWidget.depth = 2;
        }
	}

    public void onClicked()
    {
        clicked_flag = !clicked_flag;
    }
}
