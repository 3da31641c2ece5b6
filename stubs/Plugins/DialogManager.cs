// Stand-in for the native dialog plug-in (DialogManager): yes/no and OK dialogs that the host answers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogManager : MonoBehaviour
{
	public class Dialog
	{
		public int id;
		public string title, message;
		public string[] buttons;
		public Action<bool> callback;
	}

	static DialogManager mInstance;

	string mYes = "Yes", mNo = "No", mClose = "Close";
	int mLastId;

	// Open dialogs, the newest last; it is the one the host answers.
	public readonly List<Dialog> open = new List<Dialog>();

	public static DialogManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("DialogManager");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<DialogManager>();
			}
			return mInstance;
		}
	}

	public Dialog current { get { return open.Count > 0 ? open[open.Count - 1] : null; } }

	public void SetLabel(string yes, string no, string close)
	{
		mYes = yes; mNo = no; mClose = close;
	}

	public int ShowSelectDialog(string msg, Action<bool> callback) { return Show("", msg, new[] { mYes, mNo }, callback); }

	public int ShowSelectDialog(string title, string msg, Action<bool> callback) { return Show(title, msg, new[] { mYes, mNo }, callback); }

	public int ShowSubmitDialog(string msg, Action<bool> callback) { return Show("", msg, new[] { mClose }, callback); }

	public int ShowSubmitDialog(string title, string msg, Action<bool> callback) { return Show(title, msg, new[] { mClose }, callback); }

	int Show(string title, string msg, string[] buttons, Action<bool> callback)
	{
		Dialog d = new Dialog { id = ++mLastId, title = title, message = msg, buttons = buttons, callback = callback };
		open.Add(d);
		Debug.Log("DialogManager: dialog " + d.id + " [" + title + "] " + msg + " (" + string.Join("/", buttons) + ")");
		return d.id;
	}

	// Host: presses a button of the newest dialog (true: yes or the OK/close button; false: no) and calls it back.
	public bool Answer(bool yes)
	{
		Dialog d = current;
		if (d == null) return false;
		open.Remove(d);
		Debug.Log("DialogManager: dialog " + d.id + " answered " + yes);
		if (d.callback != null) d.callback(yes);
		return true;
	}
}
