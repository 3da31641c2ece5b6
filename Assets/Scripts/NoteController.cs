using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves a note down its lane. position is its height above the lane anchor (QueueScore anchors
/// it 500 above) and offsetPosition that of the hit line, so a tap grades |position - offsetPosition|.
/// </summary>
public class NoteController : MonoBehaviour {
	public float speed = 500;
	public float position = 500;
	public float offsetPosition = 0;
	[HideInInspector]
	public LinkedList<NoteController> list;

	void Update () {
		float d = speed * Time.deltaTime;
		position -= d;
		transform.localPosition -= new Vector3 (0, d, 0);
		// Past the line by more than outOfRange, the note counts as a miss.
		if (offsetPosition - position > GameController.sharedInstance.evaluteTable.outOfRange) {
			GameController.sharedInstance.DestroySelf (GetComponent<OptionTag> ());
			DestroyNote ();
		}
	}

	void DestroyNote () {
		if (list != null) list.Remove (this);
		Destroy (gameObject);
	}
}
