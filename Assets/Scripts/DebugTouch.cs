/*
 * Logs the start of each first touch and follows a sideways shake of the device through the
 * accelerometer x value. The shake goes below -0.75, then above 0.75, then back within ±0.25. A
 * one-second timer starts at the first step, and if it runs out the phase resets to SwingInvalid.
 */
using UnityEngine;

public class DebugTouch : MonoBehaviour
{
	private enum AccPhase {   
		SwingInvalid,
		SwingLeft,
		SwingRight,
		SwingStop
	}
	private AccPhase	phase = AccPhase.SwingInvalid;
	private float		time = 0.0f;
	
	private static void mediaPickerDidCancel()
	{
	}
	
	void Start()
	{
		Debug.Log("DebugTouch Start");
	}
	
	void Update()
	{
		if( Input.touchCount > 0 )
		{
	        Touch	myFirstTouch = Input.touches[0];

       		if( myFirstTouch.phase == TouchPhase.Began )
			{
				Debug.Log("DebugTouch Update: touch phase began");
			}
   		}
		
		// The timer counts down before the phase check. A shake that starts at t=0 and has not
		// settled by t=1.0 starts over.
		if( time > 0.0f )
		{
			time -= Time.deltaTime;
			if( time <= 0.0f )
			{
				time = 0.0f;
				phase = AccPhase.SwingInvalid;
			}
		}
		
		if( Input.accelerationEventCount > 0 )
		{
			Vector3 accTmp = Input.acceleration;
			
			switch( phase )
			{
			case AccPhase.SwingInvalid:
				if( accTmp.x < -0.75f )
				{
					phase = AccPhase.SwingLeft;
					time = 1.0f;
				}
				break;
				
			case AccPhase.SwingLeft:
				if( accTmp.x > 0.75f )
				{
					phase = AccPhase.SwingRight;
				}
				break;
				
			case AccPhase.SwingRight:
				if( accTmp.x > -0.25f && accTmp.x < 0.25 )
				{
					phase = AccPhase.SwingStop;
				}			
				break;
				
			// Reaching SwingStop triggers nothing here, and the next frame with acceleration
			// events returns to SwingInvalid.
			case AccPhase.SwingStop:
				phase = AccPhase.SwingInvalid;
				break;
			}
		}
	}
}
