/// <summary>
/// Shows cell n of a w x h atlas on the target's material.
/// </summary>
public delegate void UpdateRigTextureDelegate(int w, int h, int n, ConvertRigTarget target);
