/*
 * App-wide static settings: a debug flag, the bundle identifier, the keystore path and passwords,
 * a key chain user ID, a resources path for push notification settings, and an app data URL.
 */
using UnityEngine;

public class AppDefine	
{	
	public static bool		isDebug				= true;
	public static string	bundleID			= "com.example.dancegame";
	public static string	keystorePath		= "release.keystore";
	public static string	keystorePass		= "KEYSTORE_PASSWORD";
	public static string	keyaliasPass		= "KEYALIAS_PASSWORD";
	public static string	keyChainUserID		= "KCUID";
	public static string	NCMBSettingsPath	= "Prefabs/PushNotification/NCMB_Product";
	public static string	urlAppDataJson		= "https://appdata.example/documents";
}
