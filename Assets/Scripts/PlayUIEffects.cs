using UnityEngine;

/// <summary>
/// Plays every tween of a button effect, on this object and its children, as one.
/// </summary>
public class PlayUIEffects : MonoBehaviour {
	private UITweener[] mTweeners;

	private UITweener[] tweeners {
		get {
			if (mTweeners == null) mTweeners = GetComponentsInChildren<UITweener> (true);
			return mTweeners;
		}
	}

	public void ResetToBeginning () {
		foreach (var t in tweeners) t.ResetToBeginning ();
	}

	public void PlayForward () {
		foreach (var t in tweeners) t.PlayForward ();
	}
}
