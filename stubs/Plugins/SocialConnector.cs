// Stand-in for the SocialConnector device plug-in: Share records and logs what it was handed.
using System.Collections.Generic;
using UnityEngine;

public static class SocialConnector
{
	public static readonly List<string[]> shared = new List<string[]>();

	// Each entry: text, url, image path.
	public static void Share(string text, string url, string imagePath)
	{
		shared.Add(new[] { text, url, imagePath });
		Debug.Log("SocialConnector.Share: " + text + " | " + url + " | " + imagePath);
	}
}
