/*
 * A TailCollider1 that TailBone treats as a sphere for the tip to stay inside, drawn in blue when
 * selected.
 */
using UnityEngine;

public class TailCollider2 : TailCollider1 {
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, lossyRadius);
	}
	
}
