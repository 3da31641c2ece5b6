/// <summary>
/// The signature of a callback that receives the UnityEngine.Object that raised it, named for fade
/// completion.
/// </summary>
public delegate void FadeCompletion(UnityEngine.Object sender);
