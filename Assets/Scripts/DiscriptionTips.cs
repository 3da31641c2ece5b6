/// <summary>
/// Exposes a flag for each tip kind, read from and written to the save data's discriptionTips array
/// at the index (int)Kind. Kinds whose labels entry is null always read false, and writes to them
/// are ignored.
/// </summary>
public class DiscriptionTips {
	public enum Kind
	{
		kDiscriptionAny = 0,
		kDiscriptionShake,
		kDiscriptionSwipe,
		kDiscriptionLongPressOutside,
		kDiscriptionLongPressInside,
		kDiscriptionUnlockCharacter,
		kDiscriptionConfirmation
	};
	public enum Trasition
	{
		kOpacity = 0,
		kTranlateToRight,
		kTranlateToLeft
	};
	/// <summary>
	/// Looked up by (int)Kind, so index 0 (Any) and index 6 (Confirmation) are null and are never
	/// stored.
	/// </summary>
	static private string[] labels = { null, "done_tips_shake_key", "done_tips_swipe_key", "done_tips_longpressoutside_key", "done_tips_longpressinside_key", "done_tips_triple_key", null, null, null};

	public bool this[DiscriptionTips.Kind kind] {
		get {
			if(labels[(int)kind] == null)	return false;
			return DebugSettings.sharedInstance.saveData.discriptionTips[(int)kind];
		}
		set {
			if(labels[(int)kind] == null)	return;
			DebugSettings.sharedInstance.saveData.discriptionTips[(int)kind] = value;
		}
	}
}
