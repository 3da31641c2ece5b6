/*
 * Serializable set of debug switches; Reset clears only dispInfo and skipGame, and leaves both
 * debug flags as they are.
 */
using System;

/// <summary>
/// デバッグ用変数
/// </summary>
[Serializable]
public class DebugData
{
    public bool isDebug;            //デバッグ用
    public bool isDebugMain;        //デバッグ用（ボタンを押したら次へ進める）
    public bool dispInfo;
    public bool skipGame;

    //リセット
    public void Reset()
    {
        dispInfo = false;
        skipGame = false;
    }
}
