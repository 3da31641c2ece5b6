/*
 * Dictionary lookups for parsed JSON. A null dictionary or a missing key gives null, and Get gives
 * default(T) when the stored boxed type is not exactly T.
 */
using System.Collections.Generic;

public static class JsonUtility
{
	public static T Get<T>(IDictionary<string, object> dict, string key)
	{
		object value = GetProperty(dict, key);
		return (value is T) ? (T)value : default(T);
	}

	public static object GetProperty(IDictionary<string, object> dict, string key)
	{
		object value;
		if (dict == null || !dict.TryGetValue(key, out value)) return null;
		return value;
	}
}
