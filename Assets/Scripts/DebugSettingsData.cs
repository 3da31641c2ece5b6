/*
 * Holds serializable debug settings and lookup tables that can be edited in the inspector.
 * SaveDataForDebug keeps flags and selected keys, and its main character key can come from
 * PlayerPrefs instead. ResourceDataForDebug lists character entries, each with a key, display name
 * and dance name, plus stage entries with a key and name.
 */
using UnityEngine;

[System.Serializable]
public class SaveDataForDebug{
	public bool usePlayerPrefs = false;
	public bool introduction = false;
	public bool confirmation = false;
	public string stageKey = "EqualizerW0000";
	/// <summary>
	/// The default matches the key of the first character entry below.
	/// </summary>
	public string characterMainKey = "Imakuni0000";
	/// <summary>
	/// One flag per tip, six by default.
	/// </summary>
	public bool[] discriptionTips = new bool[6];

    /// <summary>
    /// When usePlayerPrefs is set, returns the stored value, which is an empty string if the key
    /// was never saved. Otherwise it returns the serialized field.
    /// </summary>
    public string characterMainKey_
    {
        get{
            if(usePlayerPrefs){ return PlayerPrefs.GetString("Character Main Name"); }
            else{ return characterMainKey; }
        }
    }
}

[System.Serializable]
public class characterDataForDebug{
	public string key;
	public string name;
	public string dance;
	public bool isDelete = false;

	public characterDataForDebug(string key_, string name_, string dance_)
	{
		key = key_;
		name = name_;
		dance = dance_;
	}
}
[System.Serializable]
public class stageDataForDebug{
	public string key;
	public string name;
	
	public stageDataForDebug(string key_, string name_)
	{
		key = key_;
		name = name_;
	}
}
[System.Serializable]
public class ResourceDataForDebug{
	/// <summary>
	/// Each entry pairs a key with a display name and a dance name. Several characters share the
	/// same dance.
	/// </summary>
	public characterDataForDebug[] characters = new characterDataForDebug[]{
		new characterDataForDebug("Imakuni0000", "Imakuni", "d001_house01"), // 0
		new characterDataForDebug("Frog0000", "Frog", "d001_house01"), // 1
		new characterDataForDebug("Beetle0000", "Beetle", "d002_breakin01"), // 2
		new characterDataForDebug("Alpaca0000", "Alpaca", "d003_contemporary01"), // 3
		new characterDataForDebug("Crab0000", "Crab", "d001_house01"), // 4
		new characterDataForDebug("Compass0000", "Compass", "d004_contemporary02"), // 5
		new characterDataForDebug("Parakeet0000", "Parakeet", "d005_modernballet01"), // 6
		new characterDataForDebug("KonnyakuL0000", "KonnyakuL", "d006_classicballet01"), // 7
		new characterDataForDebug("Mimela0000", "Mimela", "d007_soul01"), // 8
		new characterDataForDebug("Banana_NonPeeled0000", "Banana_NonPeeled", "d008_ota01"), // 9
		new characterDataForDebug("Banana_Peeled0000", "Banana_Peeled", "d009_idol01"), // 10
		new characterDataForDebug("Imakuni_Heart0000", "Imakuni_Heart", "d010_awa01"), // 11
		new characterDataForDebug("Imakuni_Fat0000", "Imakuni_Fat", "d011_jazz01"), // 12
		new characterDataForDebug("Bulldog0000", "Bulldog", "d012_hiphop01") // 13
	};

	/// <summary>
	/// The first stage key matches SaveDataForDebug's default stageKey.
	/// </summary>
	public stageDataForDebug[] stages = new stageDataForDebug[]{
		new stageDataForDebug("EqualizerW0000", "equalizerW"),
		new stageDataForDebug("AR0000", "AR"),
		new stageDataForDebug("Live0000", "Live")
	};
}
