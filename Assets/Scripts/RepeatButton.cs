/*
 * While the button is held, counts frames and sends OnClick to this object every interval + 1
 * frames. With the default of 25, the 26th counted frame fires and the count resets.
 */
using UnityEngine;

public class RepeatButton : MonoBehaviour {
    public int interval = 25;
    private int n = 0;
    bool mIsPressed = false;
    float mNextClick = 0f;
    float extra = 0.25f;

    void OnPress(bool isPressed)
    {
        mIsPressed = isPressed;
        mNextClick = Time.realtimeSinceStartup + extra;
    }

	void Update () {
        // mNextClick moves 0.25 s ahead on each counted frame, so counting continues only while
        // frames arrive less than that apart.
        if (mIsPressed && Time.realtimeSinceStartup < mNextClick)
        {
            mNextClick = Time.realtimeSinceStartup + extra;
            ++n;
            if (n > interval)
            {
                SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                n = 0;
            }
        }
    }
}
