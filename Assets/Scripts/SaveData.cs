/*
 * Static access to saved settings, mostly read from the DebugSettings save data. The three private
 * getters return fixed defaults, and GetFirework returns true for every call.
 */
using System;
using System.Runtime.InteropServices; // 必要
using System.Text; // 必要

public static class SaveData {
	private static void GetArrayFromSaveData(string arrayForKey, ref IntPtr array, ref int size ){
	}
	private static int GetIntFromSaveData(string intForKey){
		return 0;
	}
	private static bool GetBoolFromSaveData(string boolForKey){
		return false;
	}

	// カメラで選択したキーを string で取得
	public static string GetStageKey(){
		return DebugSettings.sharedInstance.saveData.stageKey;
	}

	// カメラで選択したメインキャラクターキーを string で取得
	public static string GetCharacterMainKey(){
		return DebugSettings.sharedInstance.saveData.characterMainKey_;
	}

	// 撮影した写真からゲームの花火が発生するかどうかを判定するフラグ
	public static bool GetFirework(){
		return true;
	}

	// チュートリアルを行うか行わないか
	public static bool isIntroduction {
		get { return DebugSettings.sharedInstance.saveData.introduction; }
		set { DebugSettings.sharedInstance.saveData.introduction = value; }
	}
	/// <summary>
	/// Read-only here, unlike isIntroduction.
	/// </summary>
	public static bool isConfirmation {
		get { return DebugSettings.sharedInstance.saveData.confirmation; }
	}

	/// <summary>
	/// Indexing it by a Kind reads or writes that kind's flag in the shared save data array.
	/// </summary>
	public static DiscriptionTips isTips = new DiscriptionTips();
}
