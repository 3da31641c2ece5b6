/*
 * Each read of newFileName makes a new capture name. It bumps a counter kept in player prefs under
 * "CapturedTicks" and formats it as CF plus eight lowercase hex digits, so a stored 25 yields
 * "CF0000001a.png". It records the full path in currentAbsolutePath and returns just the name on
 * iOS and Android or the full path elsewhere. CheckAndInitialize deletes earlier captures but
 * leaves the counter alone, so names keep rising.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
///	スクリーンショット保存用フォルダの場所とファイル名の管理
/// </summary>
public static class CapturedInfo {

	public const string capturedFormat = "CF{0:x8}.png";

	public static string currentAbsolutePath;

	public static string newFileName {
		get {
			long id = PlayerPrefsX.GetLong("CapturedTicks");
			PlayerPrefsX.SetLong("CapturedTicks", ++id);
			var fileName = string.Format(capturedFormat, id);
			currentAbsolutePath = Path.Combine(folder, fileName);

			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) {
				return fileName;
			} else {
				return currentAbsolutePath;
			}
		}
	}

	public static string folder {
		get {
			switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
					return Application.persistentDataPath;
			case RuntimePlatform.Android:
				return Application.persistentDataPath;
			case RuntimePlatform.PS3:
			case RuntimePlatform.XBOX360:
			default:
				return Application.persistentDataPath;
			}
		}
	}

	static CapturedInfo() {
	}

	public static void CheckAndInitialize() {
	
		var folder = CapturedInfo.folder;

		// Only top-level .png files whose names begin with "CF" are deleted, which matches the
		// capture name format.
		var files = Directory.GetFiles (folder, "*.png", SearchOption.TopDirectoryOnly);
		foreach (var fin in files) {
			if (Path.GetFileName (fin).StartsWith ("CF")) {
				File.Delete (fin);
				Debug.Log ("Delete:" + fin);
			}
		}
	}
}
