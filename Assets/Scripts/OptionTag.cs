using UnityEngine;

/// <summary>
/// Lane number (0 red, 1 yellow, 2 blue) and bonus level of a note or lane button. A lane
/// button's tap is handed to GameController.OnClick with this tag.
/// </summary>
public class OptionTag : MonoBehaviour {
	public new int tag = 0;
	[HideInInspector]
	public GameBonusLevel bonusLevel = GameBonusLevel.Normal;

	void OnClick () {
		GameController.sharedInstance.OnClick (this);
	}
}
