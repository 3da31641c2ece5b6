/*
 * Each IK pass, pins both feet to the world plane y = 0 at full weight, keeping the horizontal
 * positions of the assigned foot transforms.
 */
using UnityEngine;

public class FootIKController : MonoBehaviour
{
	public Transform leftFoot;
	public Transform rightFoot;
	private Animator animator;

	public FootIKController()
	{
	}

	private void Awake()
	{
		this.animator = this.GetComponent<Animator>();
	}

	/// <summary>
	/// Unity calls this only for Animator layers with IK Pass enabled.
	/// </summary>
	private void OnAnimatorIK(int Layer)
	{
		Debug.Log(this.transform.position.y);
		Vector3 leftFootPos = this.leftFoot.position;
		// Only height is zeroed, so a foot at (1, 0.3, 2) targets (1, 0, 2).
		leftFootPos.y = 0f;
		this.animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
		this.animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootPos);
		Vector3 rightFootPos = this.rightFoot.position;
		rightFootPos.y = 0f;
		this.animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
		this.animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootPos);
	}
}
