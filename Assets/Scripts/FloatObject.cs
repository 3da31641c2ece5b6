/*
 * Bobs a target vertically while the animator's layer 0 is in, or moving to, a state tagged
 * "Dance" or "BDance". Its phase advances by deltaTime times a random factor between min and max,
 * so with both at 1 it runs steadily.
 */
using UnityEngine;

public class FloatObject : MonoBehaviour {
	
	public float			frequency = 1.0f;
	public float			amp = 1.0f;
	public float			min = 1.0f;
	public float			max = 1.0f;
	public Transform		target;
	public float			limitY = 2.0f;
	public Animator			animator;
	public float			height;
	private float			time;
	private Vector3 		lastPosition;
	
	void Start()
	{
		lastPosition = target.localPosition;
	}
	
	void LateUpdate()
	{
		bool	isDancing = animator.GetCurrentAnimatorStateInfo(0).IsTag("Dance") || animator.GetCurrentAnimatorStateInfo(0).IsTag("BDance") || animator.GetNextAnimatorStateInfo(0).IsTag("Dance") || animator.GetNextAnimatorStateInfo(0).IsTag("BDance");
		
		if( isDancing==true )
		{
			Vector3	pos = target.localPosition;
			
			// The height is amp·sin(2π·frequency·time) + height, capped at limitY. With amp 1,
			// height 1.5 and limitY 2, the peak of 2.5 is clipped to 2.
			float			y = Mathf.Min( amp * Mathf.Sin( time * frequency * Mathf.PI * 2.0f ) + height , limitY );
			
			pos.y = y;
			
			// Moves only 10% of the way toward the new height each frame, which smooths the motion
			// and any jumps when dancing starts.
			target.localPosition = Vector3.Lerp( lastPosition , pos , 0.1f );
		}
		
		time += Time.deltaTime * Random.Range( min , max );
		
		// Updated every frame, even when not dancing, so the next blend starts from where the
		// target really is.
		lastPosition = target.localPosition;
	}
}
