/*
 * Each LateUpdate, copies world position, rotation and local scale from source onto this object.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour
{
	public Transform source;
	
	void Start ()
	{
		
	}
	
	void LateUpdate ()
	{
		transform.position = source.position;
		transform.rotation = source.rotation;
		transform.localScale = source.localScale;
	}
}
