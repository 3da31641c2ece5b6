/*
 * Serializable inspector data for audience and percussion displays. AudienceData pairs a side
 * sprite and a center sprite with their name lists and a rate range defaulting to 15–20.
 * PercussionData holds left, center and right sprites, name groups, sound players and clip arrays.
 */
using System;
using UnityEngine;

[System.Serializable]	
public class AudienceData {
	public UISprite		side;
	public string[]		sideNames;
	
	public UISprite		center;
	public string[]		centerGroupANames;
	public string[]		centerGroupBNames;
	public string[]		centerGroupCNames;
	
	/// <summary>
	/// The attribute limits the rate range to 0–100.
	/// </summary>
	[MinMaxValueAttribute(0f, 100f)]
	public MinMaxValue	rate = new MinMaxValue(15, 20);
}

[System.Serializable]
public class PercussionData {
	public UISprite	left;
	public UISprite center;
	public UISprite right;
	
	public string[]	groupL;
	public string[]	groupC;
	public string[]	groupR;
	
	public UIPlaySound	soundL;
	public UIPlaySound soundC;
	public UIPlaySound soundR;
	
	public AudioClip[]	clipL;
	public AudioClip[]	clipC;
	public AudioClip[]	clipR;
}
