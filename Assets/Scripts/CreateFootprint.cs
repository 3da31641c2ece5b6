/*
 * Leaves footprint prefabs under both feet of a humanoid Animator, which Start must fetch before
 * Update runs. Each frame, each foot is checked on its own and its last print position is stored
 * separately.
 */
using UnityEngine;

public class CreateFootprint : MonoBehaviour {

	public GameObject footprint;
	Animator animator;
	bool isSecond = false;

	Vector3 lastLeftPosition = Vector3.zero;
	Vector3 lastRightPosition = Vector3.zero;

	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>(); 
	}
	
	// Update is called once per frame
	void Update () {

		// 左足処理
		Transform leftFoot = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
		// Squared distance 0.05 means about 0.22 units, so a new print needs the foot below height
		// 0.1 and that far from its last print. The first frame prints both feet unconditionally.
		if ((isSecond == false) || (((lastLeftPosition - leftFoot.position).sqrMagnitude > 0.05f)&&(leftFoot.position.y < 0.1f))) {
			lastLeftPosition = leftFoot.position;
			// The stored print sits at height 0.01, so later distance checks also count the foot's
			// height.
			lastLeftPosition.y = 0.01f;

			// The X rotation of 90 lays the print flat, keeping only the foot's yaw.
			Quaternion footprintLeftRot = Quaternion.Euler (90.0f, leftFoot.rotation.eulerAngles.y , 0.0f);
			Instantiate (footprint, lastLeftPosition, footprintLeftRot);
		}

		// 右足処理
		Transform rightFoot = animator.GetBoneTransform(HumanBodyBones.RightFoot);
		if ((isSecond == false) || (((lastRightPosition - rightFoot.position).sqrMagnitude > 0.05f) && (rightFoot.position.y < 0.1f))) {
			lastRightPosition = rightFoot.position;
			lastRightPosition.y = 0.01f;

			Quaternion footprintRightRot = Quaternion.Euler (90.0f, rightFoot.rotation.eulerAngles.y, 0.0f);
			Instantiate (footprint, lastRightPosition, footprintRightRot);
		}

		// After the first frame, prints always need the distance and height checks.
		isSecond = true;
	}
}
