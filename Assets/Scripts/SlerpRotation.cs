/*
 * Makes a chain of bones follow the local rotations of a parallel reference chain. Each frame it
 * pulls every bone part of the way toward the matching reference bone, then part of the way back
 * toward the pose recorded in Start.
 */
using UnityEngine;

public class SlerpRotation : MonoBehaviour
{
	// モデルごとに存在するボーンの数とキャラクターの動きに合わせて適時調整してください。
	public int level = 3;

	// 最終的な追従度。大きくすると動きすぎます。
	public float blend1 = 0.2f;

	// より細かい動きをつけます。
	public float blend2 = 0.5f;

	// 初期位置
	private Quaternion[] original;

	// 追従したいオブジェクト。
	public Transform reference;

	void Start()
	{
		// When the chain is shorter than level, the remaining slots stay at their default value.
		original = new Quaternion[level];
		var me = transform;
		for (int i=0; i<level; ++i) {
			original[i] = me.localRotation;
			if (me.childCount == 0)
				break; // 途中の階層にもボーンがあるケースもアリ
			me = me.GetChild(0);
		}
	}

	void Update () {
		var me = transform;
		var you = reference.transform;
		for (int i=0; i<level; ++i) {
			// With blend1 0.2, the bone moves 20% of the way toward the reference. With blend2
			// 0.5, it then moves halfway back toward its original pose. Repeated every frame, this
			// settles the bone between the two poses.
			me.localRotation = 
				Quaternion.Slerp(   me.localRotation
				           , you.localRotation
				           , blend1);
			me.localRotation = 
				Quaternion.Slerp(   me.localRotation
				           , original[i]
				           , blend2);

			// The walk follows only child 0 at each step and stops at whichever chain ends first.
			// It therefore never goes deeper than Start did on this chain, so original[i] always
			// holds a recorded pose.
			if (me.childCount == 0 || you.childCount == 0)
				break;

			me = me.GetChild(0);
			you = you.GetChild(0);
		}
	}
}
