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
		Vector3 brakeLeftFootPos09 = this.leftFoot.position;
		// Zeroing y pins the foot to ground level; x and z follow the marker.
		brakeLeftFootPos09.y = 0f;
		this.animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
		this.animator.SetIKPosition(AvatarIKGoal.LeftFoot, brakeLeftFootPos09);
		Vector3 brakeRightFootPos09 = this.rightFoot.position;
		brakeRightFootPos09.y = 0f;
		this.animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
		this.animator.SetIKPosition(AvatarIKGoal.RightFoot, brakeRightFootPos09);
	}
}
