// Stands in for the iOS native plug-in behind ResourceData (ResourceData.plist look-ups): answers from Resources "Data/Resource00-Res".
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class ResourceDataPlugin
{
	static IntPtr mBuffer;
	static TextAsset mAsset;
	static JsonDocument mDocument;

	// Parsed again only when Resources hands out another asset (after a reset or a new folder).
	static JsonElement Table(string table)
	{
		TextAsset asset = Resources.Load("Data/Resource00-Res") as TextAsset;
		if (!ReferenceEquals(asset, mAsset))
		{
			mAsset = asset;
			if (mDocument != null) mDocument.Dispose();
			mDocument = JsonDocument.Parse(asset.text);
		}
		return mDocument.RootElement.GetProperty(table);
	}

	static bool Find(string table, string key, string subKey, out JsonElement value)
	{
		value = default(JsonElement);
		JsonElement entry;
		return Table(table).TryGetProperty(key, out entry) && entry.TryGetProperty(subKey, out value);
	}

	public static string GetString(string table, string key, string subKey)
	{
		JsonElement value;
		if (!Find(table, key, subKey, out value)) return string.Empty;
		return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
	}

	public static int GetInt(string table, string key, string subKey)
	{
		JsonElement value;
		int result;
		return Find(table, key, subKey, out value) && value.TryGetInt32(out result) ? result : 0;
	}

	// subKey across the table's entries, each UTF-8 and zero-terminated
	public static void GetArray(string table, string subKey, ref IntPtr buffer, ref int bufferSize)
	{
		List<byte> bytes = new List<byte>();
		foreach (JsonProperty entry in Table(table).EnumerateObject())
		{
			JsonElement value;
			if (!entry.Value.TryGetProperty(subKey, out value)) continue;
			bytes.AddRange(Encoding.UTF8.GetBytes(value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText()));
			bytes.Add(0);
		}
		if (mBuffer != IntPtr.Zero) Marshal.FreeHGlobal(mBuffer);
		mBuffer = Marshal.AllocHGlobal(Math.Max(bytes.Count, 1));
		Marshal.Copy(bytes.ToArray(), 0, mBuffer, bytes.Count);
		buffer = mBuffer;
		bufferSize = bytes.Count;
	}
}
