using UnityEngine;

/// <summary>
/// A character banner of the select scroll view; key is the character key.
/// </summary>
public class SelectCell : MonoBehaviour {
	public string key;
}
