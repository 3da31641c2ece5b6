/*
 * Serializable pair of audience sound clips plus an end-of-game scene reference.
 */
using System;
using UnityEngine;

[Serializable]
public class EvaluteData {
	public AudioClip		audienceHum0;
	public AudioClip		audienceHum1;
	
	public GameEndScene		gameEndScene;
}
