using System;
using UnityEngine;

/// <summary>
/// Bonus note prefab, launch interval in seconds, and a rate range within 0 to 100.
/// </summary>
[System.Serializable]
public class BounusData {
	public GameObject		prefabBonusNote;
	public float			interval = 0.5f;		//how often should a bonus note launch to screen
	[MinMaxValueAttribute(0f, 100f)]
	public MinMaxValue 		rate = new MinMaxValue(45, 70);
	public Material[] 		materials;
}
