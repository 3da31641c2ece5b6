/*
 * Keeps each hand of the humanoid Animator from dropping below the world height given by
 * thickness: a hand at or under that height is pinned there with full-weight IK, and one above it
 * is left to the animation.
 */
using UnityEngine;

public class HandIKController : MonoBehaviour
{
    public float thickness;
    
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void OnAnimatorIK(int layerIndex)
    {
        Vector3 leftHandPos = animator.GetBoneTransform(HumanBodyBones.LeftHand).position;

        // World-space Y is compared, so thickness is a floor height above y = 0; e.g. thickness
        // 0.05 and hand y 0.02 give a target y of 0.05, with x and z kept.
        if (leftHandPos.y <= thickness)
        {
            leftHandPos.y = thickness;
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1.0f);
            animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandPos);
        }
        else
        {
            animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0.0f);
        }

        Vector3 rightHandPos = animator.GetBoneTransform(HumanBodyBones.RightHand).position;

        if (rightHandPos.y <= thickness)
        {
            rightHandPos.y = thickness;
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1.0f);
            animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandPos);
        }
        else
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0.0f);
        }
    }
}
