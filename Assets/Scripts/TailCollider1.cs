using UnityEngine;

/// <summary>
/// Sphere that TailBone pushes the tail out of.
/// </summary>
public class TailCollider1 : MonoBehaviour {
	public float radius = 0.05f;

	public float lossyRadius {
		get { return radius * transform.lossyScale.x; }
	}
}
