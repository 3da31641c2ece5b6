/*
 * Mirrors the local rotation about the chosen axes in LateUpdate, after animation has set it for
 * the frame. An even number of chosen axes negates those quaternion components. An odd number
 * negates those Euler angles and rebuilds the rotation from them.
 */
using UnityEngine;

public class ReverseRotation : MonoBehaviour {
	public bool reverseAxisX;
	public bool reverseAxisY = true;
	public bool reverseAxisZ = true;

	// Use this for initialization
	void Start () {
		// Only logs the inverse of a fixed quaternion; it does not affect the transform.
		Quaternion q = new Quaternion(1,0,0,1);
		Debug.Log(Quaternion.Inverse(q));
	}

	void LateUpdate() {
		Quaternion q = transform.localRotation;

		int r = 0;
		if( reverseAxisX ) ++r;
		if( reverseAxisY ) ++r;
		if( reverseAxisZ ) ++r;

		// With the defaults (Y and Z), r is 2, so q.y and q.z are negated directly.
		if( (r & 1) == 0 )
		{
			// 反転が偶数の時は回転から反転させる
			if( reverseAxisX ) q.x = -q.x;
			if( reverseAxisY ) q.y = -q.y;
			if( reverseAxisZ ) q.z = -q.z;
		}
		else
		{
			Vector3 v = q.eulerAngles;
			if( reverseAxisX ) v.x = -v.x;
			if( reverseAxisY ) v.y = -v.y;
			if( reverseAxisZ ) v.z = -v.z;
			q = Quaternion.Euler(v);
		}
		transform.localRotation = q;
	}
}
