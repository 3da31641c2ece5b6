using UnityEngine;
using System.Collections;

/// <summary>
/// Drives a dancer's Animator. States are "C.", "L." or "R." (centre, left, right) plus the motion;
/// the controller moves Enter on to Idle, DanceEnd on to DanceEnd and BDanceEnd on to Leave.
/// </summary>
public class GameDancer : MonoBehaviour {
	public enum DanceKind { Dance0, Dance1, Dance2, }
	public enum BonusPoseKind { Wait1, Tap1, }
	public enum EvalueKind { Evalute0, Evalute1, }

	public Animator animator;
	public AudioClip enterSE;
	private SADanceBaseModifier mModifier;

	void Awake () {
		animator = GetComponent<Animator>();
		mModifier = GetComponent<SADanceBaseModifier>();
	}

	private void Play (string state, float normalizedTime = 0) {
		animator.Play (state, 0, normalizedTime);
	}

	private void Entry (string prefix) {
		mModifier.isHidden = false;
		if (enterSE != null) NGUITools.PlaySound (enterSE);
		Play (prefix + "Enter");
	}

	public void Enter () {
		Entry ("C.");
	}

	IEnumerator EnterLeft (float delay) {
		yield return new WaitForSeconds (delay);
		Entry ("L.");
	}

	IEnumerator EnterRight (float delay) {
		yield return new WaitForSeconds (delay);
		Entry ("R.");
	}

	public void Dance (DanceKind kind) {
		Play ("C." + kind);
	}

	public void DanceEnd () {
		Play ("C.DanceEnd");
	}

	public void Evalute (EvalueKind kind) {
		Play ("C." + kind);
	}

	/// <summary>
	/// In step, the three dancers start the pose together; otherwise each starts at a random phase.
	/// </summary>
	public void BonusPose (BonusPoseKind pose, string prefix, bool inStep) {
		Play (prefix + "BPose" + (int)pose, inStep ? 0 : Random.Range (0f, 1f));
	}

	/// <summary>
	/// Scale is the motion speed. During a bonus it eases toward the tapping rate's scale, by 4
	/// per second.
	/// </summary>
	public void SetScale (float scale, bool isBonus = false) {
		animator.speed = isBonus ? Mathf.MoveTowards (animator.speed, scale, 4 * Time.deltaTime) : scale;
	}

	public void LeaveLeft () {
		SetScale (1);
		Play ("L.BDanceEnd");
	}

	public void LeaveRight () {
		SetScale (1);
		Play ("R.BDanceEnd");
	}

	public void Hide () {
		mModifier.isHidden = true;
	}

	void Skip () {
		Play ("Idle");
	}

	public bool IsName (string name) {
		return animator.GetCurrentAnimatorStateInfo (0).IsName (name);
	}

	public bool IsTag (string tag) {
		return animator.GetCurrentAnimatorStateInfo (0).IsTag (tag);
	}

	public bool IsTransitionTo (string tag) {
		return animator.IsInTransition (0) && animator.GetNextAnimatorStateInfo (0).IsTag (tag);
	}

	public bool IsEnd () {
		return animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1;
	}
}
