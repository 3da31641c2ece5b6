// Stand-in for PlayerPrefsX: int arrays and longs kept as PlayerPrefs strings.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
	// A missing key gives an empty array.
	public static int[] GetIntArray(string key)
	{
		string s = PlayerPrefs.GetString(key);
		if (string.IsNullOrEmpty(s)) return new int[0];
		return Array.ConvertAll(s.Split(','), x => int.Parse(x, CultureInfo.InvariantCulture));
	}

	public static void SetIntArray(string key, int[] values)
	{
		PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, x => x.ToString(CultureInfo.InvariantCulture))));
	}

	// A missing key gives 0.
	public static long GetLong(string key)
	{
		long value;
		return long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public static void SetLong(string key, long value)
	{
		PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}
}
