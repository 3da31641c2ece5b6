using UnityEngine;

/// <summary>
/// A lane's note prefab and the lane object that its notes are anchored to.
/// </summary>
[System.Serializable]
public class NoteObject {
	public GameObject	prefab;
	public Transform	anchor;
}
