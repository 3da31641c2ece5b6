/*
 * Serializable timing windows for judging, from widest (outOfRange) to narrowest (excellent).
 */
using UnityEngine;

[System.Serializable]
public class EvaluteTable {
	public float	outOfRange = 200;
	public float	goodOfRange = 100;
	public float	veryGoodOfRange = 50;
	public float	excellentOfRange = 25;
}
