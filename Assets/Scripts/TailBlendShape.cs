/*
 * Drives one blend shape weight from how far target has sunk below the ground height. Each frame,
 * the depth times ratio, clamped to 0–100, is eased toward with the interpolation factor. The
 * component disables itself when no renderer is set.
 */
using UnityEngine;

public class TailBlendShape : MonoBehaviour
{
	public Transform target;
	public int index;
	public float ground;
	public SkinnedMeshRenderer meshRenderer;
	public float ratio = 1.0f;  // バランス調整
	public float interpolation = 0.5f;
	
	private float weight = 0f;

	void Start()
	{
		if (meshRenderer == null)
			enabled = false;
	}

	void Update()
	{
		float w = 0f;
		if (target.position.y < ground)
			w = Mathf.Clamp((ground - target.position.y) * ratio, 0f, 100f);
		weight = Mathf.Lerp(weight, w, interpolation);

		meshRenderer.SetBlendShapeWeight(index, weight);
	}
}
