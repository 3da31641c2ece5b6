/*
 * Serializable fade duration paired with a completion value.
 */
using UnityEngine;

[System.Serializable]
public class FadeParam
{
	public			FadeParam( float time_ , FadeCompletion completion_ )
	{
		time = time_;
		completion = completion_;
	}
	public float			time;
	public FadeCompletion	completion;
}
