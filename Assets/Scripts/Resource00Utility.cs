/*
 * Reads single fields of one character resource dictionary through JsonUtility. A text field comes
 * back null when it is missing or not a string, while the number fields go through Convert
 * instead.
 */
using System;
using System.Collections.Generic;

// "Character Resource" の各項目の取得
public static class Resource00Utility
{
	public static string GetPokemonOpenType(IDictionary<string, object> res)
	{
		return JsonUtility.Get<string>(res, "Open Type");
	}

	public static int GetPokemonProbabilityFirstOpen(IDictionary<string, object> res)
	{
		// Convert accepts any boxed numeric type, where Get<int> would need an exact int; a
		// missing key gives null, which Convert.ToInt32 turns into 0, and Convert.ToSingle does
		// the same for the scale.
		return Convert.ToInt32(JsonUtility.GetProperty(res, "Probability First Open"));
	}

	public static string GetPokemonModelName(IDictionary<string, object> res)
	{
		return JsonUtility.Get<string>(res, "Model Name");
	}

	public static float GetPokemonModelScale(IDictionary<string, object> res)
	{
		return Convert.ToSingle(JsonUtility.GetProperty(res, "Model Scale"));
	}

	public static string GetPokemonName(IDictionary<string, object> res)
	{
		return JsonUtility.Get<string>(res, "Pokemon Name");
	}

	public static string GetPokemonVoice(IDictionary<string, object> res)
	{
		return JsonUtility.Get<string>(res, "Voice");
	}

	public static string GetDaldedorVoice(IDictionary<string, object> res)
	{
		return JsonUtility.Get<string>(res, "Daldedor Voice");
	}
}
