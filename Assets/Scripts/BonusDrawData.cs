/*
 * Serializable defaults for a bonus draw: three rate values, center dancer names, paired left and
 * right side dancers, and dancers that appear alone.
 */
using System;
using UnityEngine;

[Serializable]
public class BonusBackDancer
{
	public BonusBackDancer(string l,string r)
	{
		left = l;
		right = r;
	}
	/// <summary>
	/// Index 0 returns left and any other index returns right, so 1, -1 and 5 all give right.
	/// </summary>
	public string this[int index] {
		get {
			return (index==0) ? left : right;
		}
	}
	public string left;	
	public string right;	
}

[Serializable]
public class BonusDrawData
{
	public float		level2Rate = 20;
	public float		level3Rate = 10;
	public float		specialRate = 5;
	
	public string[]		specialCenter = new string[3]{"Pikachu0000", "Harimaron0000", "Nyarth0000"};
	public BonusBackDancer[] specialSide = new BonusBackDancer[3]{ new BonusBackDancer("Gekogashira0000","Luchabull0000"), new BonusBackDancer("Gekogashira0000","Tairenar0000"), new BonusBackDancer("Sonans0000","Maaiika0000") };
	public string[]		onlyOneDancer = new string[]{"Hoopa0000", "ADPikachu0000"};
}
