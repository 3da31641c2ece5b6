/*
 * Holds sound name strings, each the lowercase form of its field name. The first group covers
 * game, landing, appearance, system and background music sounds. The second group holds plain
 * character names. The fields are static but neither const nor readonly, so an assignment at run
 * time changes the value every later reader sees. Renaming a value here changes the string that
 * callers look up, so it must still match whatever sound it refers to.
 */
using UnityEngine;

public class SoundDefine	
{	
	/// <summary>
	/// Sound effect and background music names, such as game, landing, appearance and system cues.
	/// </summary>
	public static string	GAME_BONUS_01			= "game_bonus_01";
	public static string	GAME_FULL_01			= "game_full_01";
	public static string	GAME_GAYA_01			= "game_gaya_01";
	public static string	GAME_GAYA_02			= "game_gaya_02";
	public static string	GAME_GAYA_03			= "game_gaya_03";
	public static string	GEKOGASHIRA_LAND01		= "gekogashira_land01";
	public static string	HARIMARON_LAND01		= "harimaron_land01";
	public static string	HOOPA_LAND01			= "hoopa_land01";
	public static string	HOOPA_ODEMASHI01		= "hoopa_odemashi01";
	public static string	HOOPA_ODEMASHI01_TUTORIAL= "hoopa_odemashi01_tutorial";
	public static string	LUCHABULL_LAND01		= "luchabull_land01";
	public static string	MAAIIKA_LAND01			= "maaiika_land01";
	public static string	NYARTH_LAND01			= "nyarth_land01";
	public static string	ODEMASHI_EFFECT			= "odemashi_effect";
	public static string	ODEMASHI_JINGLE_01		= "odemashi_jingle_01";
	public static string	ODEMASHI_LAND_01		= "odemashi_land_01";
	public static string	PIKACHU_LAND01			= "pikachu_land01";
	public static string	SONANS_LAND01			= "sonans_land01";
	public static string	SYS_CANCEL_01			= "sys_cancel_01";
	public static string	SYS_DECIDE_01			= "sys_decide_01";
	public static string	SYS_SELECT_01			= "sys_select_01";
	public static string	SYS_START_01			= "sys_start_01";
	public static string	TAIRENAR_LAND01			= "tairenar_land01";
	public static string	YANCHAM_LAND01			= "yancham_land01";
	public static string	BGM_01					= "bgm_01";
	
	/// <summary>
	/// Plain character names without a sound suffix.
	/// </summary>
	public static string	GEKOGASHIRA				= "gekogashira";
	public static string	HARIMARON				= "harimaron";
	public static string	HOOPA					= "hoopa";
	public static string	LUCHABULL				= "luchabull";
	public static string	MAAIIKA					= "maaiika";
	public static string	NYARTH					= "nyarth";
	public static string	PIKACHU					= "pikachu";
	public static string	SONANS					= "sonans";
	public static string	TAIRENAR				= "tairenar";
	public static string	YANCHAM					= "yancham";
}
