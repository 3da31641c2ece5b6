/*
 * Wraps DialogManager.Instance as a lazily created singleton that also tracks whether one of its
 * dialogs is open. Every show method sets isActive before delegating. Each one first resets the
 * button labels to the defaults, so labels set through SetLabel are replaced on the next show. The
 * SetButton variants keep a custom close-button text. isActive is cleared only by DoColseDialog,
 * so callers must call it when a dialog finishes.
 */
using UnityEngine;
using System;

public class AppDialogManager
{
	static AppDialogManager	mInstance;
	
	int		dialogID;
	bool	isActive;

	#region Properties
	public static AppDialogManager sharedInstance
	{
		get
		{
			if( mInstance == null )  CreateInstance();
			return mInstance;
		}
	}

	public static AppDialogManager CreateInstance()
	{
		if( mInstance == null )
		{
			mInstance = new AppDialogManager();
			mInstance.InitializeInstance();
		}
		return mInstance;
	}
	
	public void	InitializeInstance()
	{
		SetDefalutButtonLabel();
		isActive = false;
	}

	public bool IsActive { get{ return isActive; } }
	#endregion

	public void DoColseDialog()
	{
		isActive = false;
	}

    public void SetDefalutButtonLabel()
    {
        DialogManager.Instance.SetLabel("はい", "いいえ", "閉じる");
    }

    public void SetLabel(string msgYes, string msgNo, string msgOk)
    {
        DialogManager.Instance.SetLabel(msgYes, msgNo, msgOk);
    }

    public int ShowSelectDialog(string msg, Action<bool> delgt)
    {
		SetDefalutButtonLabel();
		isActive = true;
        return DialogManager.Instance.ShowSelectDialog(msg, delgt);
    }

	public int ShowSelectDialog(string title, string msg, Action<bool> delgt)
    {
		SetDefalutButtonLabel();
		isActive = true;
        return DialogManager.Instance.ShowSelectDialog(title, msg, delgt);
    }

	public int ShowSubmitDialog(string msg, Action<bool> delgt)
	{
		SetDefalutButtonLabel();
		isActive = true;
		return DialogManager.Instance.ShowSubmitDialog(msg, delgt);
	}

	public int ShowSubmitDialog(string title, string msg, Action<bool> delgt)
    {
		SetDefalutButtonLabel();
		isActive = true;
        return DialogManager.Instance.ShowSubmitDialog(title, msg, delgt);
    }

	public int ShowSubmitDialogSetButton(string msg, string buttonText,Action<bool> delgt)
	{
		// Overrides only the third label; the yes and no labels stay at their defaults.
		DialogManager.Instance.SetLabel("はい", "いいえ", buttonText);
		isActive = true;
		return DialogManager.Instance.ShowSubmitDialog(msg, delgt);
	}
	
	public int ShowSubmitDialogSetButton(string title, string msg, string buttonText, Action<bool> delgt)
	{
		DialogManager.Instance.SetLabel("はい", "いいえ", buttonText);
		isActive = true;
		return DialogManager.Instance.ShowSubmitDialog(title, msg, delgt);
	}
}
