/*
 * During a dance-tagged Animator state, each LateUpdate eases the target bone back toward the
 * local rotation captured at Start. The blend weight ramps by speed per second up to maxWeight.
 */
using UnityEngine;

public class CloseJaw : MonoBehaviour
{	
	public Transform target;
	public float speed = 1;
	public Animator animator;
	public float maxWeight = 0.9F;
	
	private Quaternion defaultRotation;
	private float weight = 0;

	void Start()
	{
		defaultRotation = target.localRotation;
	}

	void LateUpdate()
	{
		bool isDancing = !animator.IsInTransition(0) ? animator.GetCurrentAnimatorStateInfo(0).IsTag("Dance") || animator.GetCurrentAnimatorStateInfo(0).IsTag("BDance") : false;
		if(!isDancing)
		{
			// Resetting the weight makes every new dance start its blend from zero.
			weight = 0;
			return;
		}
		
		target.localRotation = Quaternion.Slerp(target.localRotation, defaultRotation, weight);
		weight = Mathf.Clamp(weight + speed * Time.deltaTime, 0, maxWeight);
	}
}
