/*
 * While the Animator's base layer is in a dance-tagged state, eases the color-gain material's
 * _Gain toward 1. Otherwise it tracks the material's current value, so the easing starts from
 * wherever the rig left it.
 */
using UnityEngine;

public class ColorGainController : MonoBehaviour
{
	private Animator animator = null;
	private Material material = null;
	private float gain = 1;

	void Start()
	{
		animator = GetComponent<Animator>();
		
		ConvertRig rig = GetComponent<ConvertRig>();
		ConvertRigTarget target = rig.targetColorGain;
		if(target != null)
		{
			material = target.renderer.materials[target.index];
		}
	}

	void LateUpdate()
	{
		if(animator == null || material == null){ return; }
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		if(!state.IsTag("Dance") && !state.IsTag("BDance"))
		{
			gain = material.GetFloat("_Gain");
			return;
		}
		
		// Moves a quarter of the remaining gap each frame: 0.2 becomes 0.4, then 0.55.
		gain = Mathf.Lerp(gain, 1, 0.25F);
		material.SetFloat("_Gain", gain);
	}
}
