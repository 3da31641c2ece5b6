/*
 * A plain class singleton, created on first access to sharedInstance, whose four calls each format
 * their arguments into one Debug.Log line prefixed GA.
 */
using UnityEngine;

// アナリティクス送信（この環境ではログ出力のみ）
public class GAManager
{
	private static GAManager mInstance;

	public static GAManager sharedInstance
	{
		get
		{
			if (mInstance == null) mInstance = new GAManager();
			return mInstance;
		}
	}

	public void StartGA()
	{
		Debug.Log("GA Start");
	}

	public void ChangeScene(string scene)
	{
		Debug.Log("GA Scene " + scene);
	}

	/// <summary>
	/// With only a category passed, the defaults give a line such as GA Event Title,,0.
	/// </summary>
	public void EventButton(string category, string action = "", int value = 0)
	{
		Debug.Log("GA Event " + category + "," + action + "," + value);
	}

	public void EventParam(string name)
	{
		Debug.Log("GA Param " + name);
	}
}
