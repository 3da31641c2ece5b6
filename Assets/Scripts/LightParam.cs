/*
 * Serializable light setting with a time, a brightness and an index that defaults to 0.
 */
using UnityEngine;

[System.Serializable]
public class LightParam
{
	public			LightParam( float time_ , float brightness_ , int index_=0)
	{
		index = index_;
		time = time_;
		brightness = brightness_;
	}
	public int	index;
	public float time;
	public float brightness;
}
