using UnityEngine;

/// <summary>
/// Points per rating, plus the bonus base.
/// </summary>
[System.Serializable]
public class ScoreTable {
	public float	good = 50;
	public float	veryGood = 100;
	public float 	excellent = 120;
	public float	bonusBase = 100; //drfault bonus
	/// <summary>
	/// Multipliers listed in order from 1x to 10x.
	/// </summary>
	public float[]	multipliers = new float[]{1, 1.5f, 2.50f, 5f, 10f}; //X1, X1.5, X2.5, X5, X10
}
