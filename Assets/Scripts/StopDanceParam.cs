using UnityEngine;

/// <summary>
/// Serializable, so Unity can save instances and show them as editable fields in the inspector.
/// </summary>
[System.Serializable]
public class StopDanceParam
{
    public float amplitude;
    public float frequency;
    public int iterator;
    public float step;

    /// <summary>
    /// Copies each argument into its matching field unchanged, without checking range or sign.
    /// </summary>
    public StopDanceParam(float amplitude_, float frequency_, int iterator_, float step_)
    {
        amplitude = amplitude_;
        frequency = frequency_;
        iterator = iterator_;
        step = step_;
    }
}
