// Stand-in for the UniWebView device plug-in: a web view that fetches its page over HTTP and that the host drives (messages, close requests).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewOrientation { Portrait, LandScape }

public struct UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop; left = aLeft; bottom = aBottom; right = aRight;
	}
}

// A message sent by the page as a URL: scheme://path?key=value&...
public class UniWebViewMessage
{
	public string rawMessage, scheme, path;
	public Dictionary<string, string> args = new Dictionary<string, string>();

	public UniWebViewMessage(string raw)
	{
		rawMessage = raw;
		int i = raw.IndexOf("://", StringComparison.Ordinal);
		scheme = i < 0 ? "" : raw.Substring(0, i);
		string rest = i < 0 ? raw : raw.Substring(i + 3);
		int q = rest.IndexOf('?');
		path = Uri.UnescapeDataString((q < 0 ? rest : rest.Substring(0, q)).TrimEnd('/'));
		if (q < 0) return;
		foreach (string pair in rest.Substring(q + 1).Split('&'))
		{
			if (pair.Length == 0) continue;
			int e = pair.IndexOf('=');
			string k = e < 0 ? pair : pair.Substring(0, e), v = e < 0 ? "" : pair.Substring(e + 1);
			args[Uri.UnescapeDataString(k)] = Uri.UnescapeDataString(v);
		}
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate void EvalJavaScriptFinishedDelegate(UniWebView webView, string result);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate UniWebViewEdgeInsets InsetsForScreenOreitationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event EvalJavaScriptFinishedDelegate OnEvalJavaScriptFinished;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event InsetsForScreenOreitationDelegate InsetsForScreenOreitation;

	// The view the host talks to: the one that loaded last and still exists.
	public static UniWebView current;

	public string url;
	public UniWebViewEdgeInsets insets;
	public bool isShowing;
	public string lastJavaScript;

	public void Load()
	{
		current = this;
		StartCoroutine(LoadPage(url));
	}

	IEnumerator LoadPage(string pageUrl)
	{
		WWW www = new WWW(pageUrl);
		yield return www;
		if (OnLoadComplete != null) OnLoadComplete(this, www.error == null, www.error);
	}

	public void Show()
	{
		if (InsetsForScreenOreitation != null)
			insets = InsetsForScreenOreitation(this, Screen.width > Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait);
		isShowing = true;
		Debug.Log("UniWebView: show " + url);
	}

	public void Hide()
	{
		isShowing = false;
	}

	// No script engine here: the script is recorded and the result is empty.
	public void EvaluatingJavaScript(string javaScript)
	{
		lastJavaScript = javaScript;
		if (OnEvalJavaScriptFinished != null) OnEvalJavaScriptFinished(this, "");
	}

	// Host: the page navigated to a URL of the message scheme (e.g. "uniwebview://close").
	public void ReceiveMessage(string rawUrl)
	{
		if (OnReceivedMessage != null) OnReceivedMessage(this, new UniWebViewMessage(rawUrl));
	}

	// Host: the user asked to close the view (back key); closes it unless a handler says no.
	public bool RequestClose()
	{
		bool close = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
		if (close)
		{
			Hide();
			Destroy(this);
		}
		return close;
	}

	void OnDestroy()
	{
		if (current == this) current = null;
	}
}
