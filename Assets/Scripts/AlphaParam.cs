/*
 * Serializable pair giving an alpha value at a point in time.
 */
using UnityEngine;

[System.Serializable]
public class AlphaParam
{
	public float time;
	public float alpha;
}
