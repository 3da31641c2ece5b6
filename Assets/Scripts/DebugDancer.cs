/*
 * Moves this object across the x/z plane while arrow keys are held. The step is deltaMove per
 * frame, not scaled by time.
 */
using UnityEngine;

public class DebugDancer : MonoBehaviour
{
	public float deltaMove = 0.1f;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		Vector3 v = transform.position;
		
		if(Input.GetKey(KeyCode.UpArrow)){v.z += deltaMove; }
		if(Input.GetKey(KeyCode.DownArrow)){ v.z -= deltaMove; }
		if(Input.GetKey(KeyCode.RightArrow)){ v.x += deltaMove; }
		if(Input.GetKey(KeyCode.LeftArrow)){ v.x -= deltaMove; }
		
		transform.position = v;
	}
}
