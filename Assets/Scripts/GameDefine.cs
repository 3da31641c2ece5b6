/*
 * Upper limits for score and nuts, as mutable static uints.
 */
using UnityEngine;

public class GameDefine	
{	
	public static uint SCORE_MAX 			= 9999999;
	public static uint NUTS_MAX				= 99999;
}
