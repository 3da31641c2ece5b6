/*
 * Lets number and letter keys switch the Animator on the first active object tagged "Dancer" to
 * named states. Start builds the state-to-name lookup and plays the default state. Each LateUpdate
 * first replaces a missing or inactive animator, then replays the state for the first key released
 * that frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatorTester : MonoBehaviour
{

	/// <summary>
	/// Numeric values double as indexes into keyList, so each key's position decides which state it
	/// plays.
	/// </summary>
	public enum State
	{
		Other = 0,
		Enter = 1,
		Dance0,
		Dance1,
		Dance2,
		BPose0,
		BPose1,
		DanceEnd,
		Evalute0,
		Evalute1,
		LEnter = 10,
		LBPose0,
		LBPose1,
		LBDanceEnd,
		REnter = 14,
		RBPose0,
		RBPose1,
		RBDanceEnd
	}



	public Dictionary<State, string> animationDict;



	public Animator animator;

	public KeyValuePair<State,string>[] animationData = {
		new KeyValuePair<State, string> (State.Enter, "C.Enter"),
		new KeyValuePair<State, string> (State.Dance0, "C.Dance0"),
		new KeyValuePair<State, string> (State.Dance1, "C.Dance1"),
		new KeyValuePair<State, string> (State.Dance2, "C.Dance2"),
		new KeyValuePair<State, string> (State.BPose0, "C.BPose0"),
		new KeyValuePair<State, string> (State.BPose1, "C.BPose1"),
		new KeyValuePair<State, string> (State.DanceEnd, "C.DanceEnd"),
		new KeyValuePair<State, string> (State.Evalute0, "C.Evalute0"),
		new KeyValuePair<State, string> (State.Evalute1, "C.Evalute1"),
		new KeyValuePair<State, string> (State.LEnter, "L.Enter"),
		new KeyValuePair<State, string> (State.LBPose0, "L.BPose0"),
		new KeyValuePair<State, string> (State.LBPose1, "L.BPose1"),
		new KeyValuePair<State, string> (State.LBDanceEnd, "L.BDanceEnd"),
		new KeyValuePair<State, string> (State.REnter, "R.Enter"),
		new KeyValuePair<State, string> (State.RBPose0, "R.BPose0"),
		new KeyValuePair<State, string> (State.RBPose1, "R.BPose1"),
		new KeyValuePair<State, string> (State.RBDanceEnd, "R.BDanceEnd")
	};

	/// <summary>
	/// Position i is cast to State, e.g. Alpha1 at 1 plays Enter and Q at 11 plays LBPose0; None at
	/// 0 leaves Other unbound.
	/// </summary>
	KeyCode[] keyList = new KeyCode[]{
		KeyCode.None,
		KeyCode.Alpha1,
		KeyCode.Alpha2,
		KeyCode.Alpha3,
		KeyCode.Alpha4,
		KeyCode.Alpha5,
		KeyCode.Alpha6,
		KeyCode.Alpha7,
		KeyCode.Alpha8,
		KeyCode.Alpha9,
		KeyCode.Alpha0,
		KeyCode.Q,
		KeyCode.W,
		KeyCode.E,
		KeyCode.R,
		KeyCode.T,
		KeyCode.Y,
		KeyCode.U
	};


	public State defaltState = State.Enter;

	void Start ()
	{
		animationDict = new Dictionary<State, string> ();
		foreach (var data in animationData) {
			// Dictionary.Add throws on a repeated State, so each entry in animationData needs a
			// distinct key.
			animationDict.Add (data.Key, data.Value);
		}
		ResetMotion (defaltState);
	}


	/// <summary>
	/// Sends OnReset to the animator's object, then plays the mapped name on layer 0 from
	/// normalized time 0; a State with no entry throws KeyNotFoundException.
	/// </summary>
	void ResetMotion (State state)
	{
		if (animator == null)
			return;
		
		animator.SendMessage ("OnReset");
		var str = animationDict [state];
		animator.Play (str, 0, 0.0f);
	}

	void LateUpdate ()
	{
		// A newly found animator is reset to defaltState; with no active Dancer, input is skipped
		// this frame.
		if (animator == null || !animator.gameObject.activeSelf) {
			animator = null;
			GameObject[] avatars = GameObject.FindGameObjectsWithTag ("Dancer");
			foreach (GameObject avatar in avatars) {
				if (avatar.activeSelf) {
					animator = avatar.GetComponent<Animator> ();
					break;
				}
			}
			if (animator == null)
				return;
			ResetMotion (defaltState);
		}

		for (int i = 0; i < keyList.Length; i++) {
			if (keyList [i] == KeyCode.None)
				continue;
			// The break applies only the first released key, in keyList order.
			if (Input.GetKeyUp (keyList [i])) {
				ResetMotion ((State)i);
				break;
			}
		}
	}



}
