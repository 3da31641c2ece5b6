/*
 * Applies the Animator's root motion by hand. After OnReset, it snaps the transform back to the
 * position and rotation captured in Start.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour {
	public Vector3 position;
	public Quaternion rotation;
	public bool isResetPosition = false;
	Animator animator;

	// Use this for initialization
	void Start () {
		position = transform.position;
		rotation = transform.rotation;

		animator = GetComponent<Animator>();
	}

	void OnReset() {
		isResetPosition = true;
	}

	void OnAnimatorMove() {
		// 移動量
		transform.position += animator.deltaPosition;
		// 回転量
		transform.rotation *= animator.deltaRotation;

		// The reset comes after this frame's delta has been applied, so that motion is discarded.
		// The flag then clears, so each OnReset acts once.
		if( isResetPosition == false)
			return;

		isResetPosition = false;
		transform.position = position;
		transform.rotation = rotation;
	}
}
