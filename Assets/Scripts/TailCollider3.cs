using UnityEngine;

/// <summary>
/// A sphere moved by offset in the collider's own rotation, for hands.
/// </summary>
public class TailCollider3 : TailCollider1 {
	public Vector3 offset;
}
