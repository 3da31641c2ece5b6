using UnityEngine;

/// <summary>
/// Marks a UITweener field that stands for every tweener of its object in the Inspector.
/// </summary>
public class MultiTweenersAttribute : PropertyAttribute {
}

/// <summary>
/// Marks a UIPlaySoundDelay array edited as one list in the Inspector.
/// </summary>
public class MultiPlaySoundsAttribute : PropertyAttribute {
}
