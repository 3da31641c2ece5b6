using UnityEngine;

[System.Serializable]
public class MinMaxValue {
	public float	min;
	public float	max;

	public MinMaxValue(float min_, float max_) {
		min = min_;
		max = max_;
	}
}

/// <summary>
/// Limits of a MinMaxValue field for the Inspector's range slider.
/// </summary>
public class MinMaxValueAttribute : PropertyAttribute {
	public float	min;
	public float	max;

	public MinMaxValueAttribute(float min_, float max_) {
		min = min_;
		max = max_;
	}
}
