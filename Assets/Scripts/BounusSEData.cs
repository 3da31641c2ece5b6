/*
 * Serializable holder for three bonus-related sound clips.
 */
using System;
using UnityEngine;

[Serializable]
public class BounusSEData {
	public AudioClip	comboFull;
	public AudioClip	bonusStart;
	public AudioClip	audienceHum;
}
