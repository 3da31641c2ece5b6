/*
 * Static lookups for game resources. String arrays come from the native resource tables, in
 * buffers of zero-terminated strings. Character keys, dance names, display names and stage scene
 * names come from the DebugSettings tables. The stage orientation flag is read as an int from the
 * stage table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices; // 必要
using System.Text; // 必要

public static class ResourceData {
	/// <summary>
	/// Native hooks, answered by the device plug-in from the resource tables.
	/// </summary>
	private static void GetArrayFromCharacterResouces(string arrayForKey, ref IntPtr buffer, ref int bufferSize){
		ResourceDataPlugin.GetArray("Character Resource", arrayForKey, ref buffer, ref bufferSize);
	}
	private static void GetArrayFromStageResouces(string arrayForKey, ref IntPtr buffer, ref int bufferSize){
		ResourceDataPlugin.GetArray("Stage Resource", arrayForKey, ref buffer, ref bufferSize);
	}
	private static string GetFromCharacterResources(string characterKey, string subKey){
		return ResourceDataPlugin.GetString("Character Resource", characterKey, subKey);
	}
	private static string GetFromDanceResources(string danceKey, string subKey){
		return ResourceDataPlugin.GetString("Dance Resource", danceKey, subKey);
	}
	private static string GetFromStageResources(string stageKey, string subKey){
		return ResourceDataPlugin.GetString("Stage Resource", stageKey, subKey);
	}
	private static int GetIntFromStageResources(string stageKey, string subKey){
		return ResourceDataPlugin.GetInt("Stage Resource", stageKey, subKey);
	}

	/// <summary>
	/// Copies bufferSize bytes out of native memory and splits them at each zero byte, decoding
	/// each piece as UTF-8. Example: "a\0bc\0" with size 5 gives ["a", "bc"]. Bytes after the last
	/// zero are dropped, so "a\0b" gives ["a"]. A size of zero or less returns null.
	/// </summary>
	private static string[] GetResourceData(IntPtr buffer, int bufferSize){
		if( bufferSize <= 0 ) return null;
		byte[] bytes = new byte[bufferSize];
		// The buffer pointer must point to at least bufferSize readable bytes, because
		// Marshal.Copy reads exactly that many.
		Marshal.Copy( buffer, bytes, 0, bufferSize );
		List<string> values = new List<string>();
		int prev = 0;
		for( int i = 0; i < bufferSize; i++ )
		{
			if( bytes[i] == 0 )
			{
				string s = Encoding.UTF8.GetString( bytes, prev, i - prev );
				values.Add( s );
				prev = i + 1;
			}
		}

		return values.ToArray();
	}

	// character の ResourceData.plist のある場所のデータを string [] で取得
	public static string[] GetCharacterResourceData(string arrayForKey){
		// 配列をポインタで受け取る
		IntPtr array = new IntPtr();
		// ポインタのサイズ
		int size = 0;
		// character の ResourceData.plist のある場所から指定キーでデータ取得
		GetArrayFromCharacterResouces( arrayForKey, ref array, ref size );
		// 配列のポインタを変換して strig [] で返す
		return GetResourceData(array,size);
	}

	// stage の ResourceData.plist のある場所のデータを string [] で取得
	public static string[] GetStageResourceData(string arrayForKey){
		// 配列をポインタで受け取る
		IntPtr array = new IntPtr();
		// ポインタのサイズ
		int size = 0;
		// stage の ResourceData.plist のある場所から指定キーでデータ取得
		GetArrayFromStageResouces( arrayForKey, ref array, ref size );
		// 配列のポインタを変換して strig [] で返す
		return GetResourceData(array,size);
	}

	// キャラクターのキー一覧を string [] で返す
	public static string[] GetCharacterKeys(){
		// リストを生成
		List<string> keys = new List<string>();
		// keys に runtimedata のキーを順に格納していく
		foreach( characterDataForDebug data in DebugSettings.sharedInstance.resourceData.characters )
		{
			// Keys follow the order of the characters list, so they line up by index with
			// GetCharacterDanceNames.
			keys.Add( data.key );
		}
		// リストを配列に変換して返す
		return keys.ToArray();
	}

	// キャラクターの dance 名一覧を string [] で返す
	public static string[] GetCharacterDanceNames(){
		// リストを生成
		List<string> names = new List<string>();
		// runtimedata のダンス名を順に格納していく
		foreach( characterDataForDebug data in DebugSettings.sharedInstance.resourceData.characters )
		{
			// Dance names are in the same character order as GetCharacterKeys, so index i of each
			// refers to the same character.
			names.Add( data.dance );
		}
		// リストを配列に変換して返す
		return names.ToArray();
	}

	// キャラクターのキーを渡して名前を返す
	public static string GetCharacterName(string key){
		// The `as string` cast yields null when the stored value is not a string.
		return DebugSettings.sharedInstance.characterNamesHash[ key ] as string;
	}

	// キャラクターのキーを渡してダンス名を返す
	public static string GetCharacterDanceName(string key){
		return DebugSettings.sharedInstance.characterDancesHash[ key ] as string;
	}

	// ステージのキーを渡してステージ名を返す
	public static string GetStageSceneName(string key){
		return DebugSettings.sharedInstance.stagesHash[ key ] as string;
	}

	// 指定のステージキーが向き合い設定かどうかを返す
	public static bool IsFaceToFace(string key) {
		// Returns true for every key; the key is not consulted.
		return true;
	}

	// ステージ撮影時に端末の向きを確認するかどうかを返す
	public static bool IsStageOrientation(string key){
		// Any nonzero value of IsUseOrientation for the stage counts as true.
		int resu = GetIntFromStageResources( key, "IsUseOrientation" );
		return resu == 0 ? false : true;
	}
}
