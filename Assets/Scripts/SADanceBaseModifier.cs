using UnityEngine;

/// <summary>
/// Shows or hides the whole dancer: isHidden switches every renderer under it.
/// </summary>
public class SADanceBaseModifier : MonoBehaviour {
	private bool mIsHidden = false;

	public bool isHidden {
		get { return mIsHidden; }
		set {
			mIsHidden = value;
			foreach (var r in GetComponentsInChildren<Renderer> (true)) r.enabled = !value;
		}
	}
}
