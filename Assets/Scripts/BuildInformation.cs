/*
 * Reads the build version text from Resources, trimming surrounding whitespace.
 */
using UnityEngine;

public class BuildInformation
{
	// Resources/BuildInformation のバージョン文字列
	public static string Load()
	{
		TextAsset info = Resources.Load("BuildInformation") as TextAsset;
		return info.text.Trim();
	}
}
