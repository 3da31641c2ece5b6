/*
 * Debug settings are stored as a ScriptableObject that sharedInstance loads once from Resources at
 * "_Settings/DebugSettings" and then caches in a static field. On that first load it removes
 * characters marked for deletion and builds lookup tables. Character keys map to names and to
 * dances, and stage keys map to names. It can also copy the main character key into player prefs.
 * Only the first access does this work, and later calls return the cached object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugSettings : ScriptableObject
{	
    public static DebugSettings debugSettings;
    public SaveDataForDebug		saveData;
    public ResourceDataForDebug resourceData;
    public Hashtable			characterNamesHash;
    public Hashtable			characterDancesHash;
    public Hashtable			stagesHash;

    /// <summary>
    /// Expects debugSettings to be loaded already. It replaces the characters array with the
    /// entries whose isDelete is false, so the tables built afterwards never see deleted entries.
    /// </summary>
    public static void DeleteCharacterDataForDebug()
    {
        List<characterDataForDebug>		list = new List<characterDataForDebug>();	
        foreach( var item in debugSettings.resourceData.characters )
        {
            if( item.isDelete == true ) continue;
            list.Add( item );
        }
        debugSettings.resourceData.characters = list.ToArray();
    }

    public static DebugSettings sharedInstance
    {
        get
        {
            if( debugSettings == null )
            {
                debugSettings = Resources.Load ("_Settings/DebugSettings", typeof(DebugSettings)) as DebugSettings;
                debugSettings.characterNamesHash = new Hashtable();
                debugSettings.characterDancesHash = new Hashtable();
                
                // Filtering runs before the tables are filled, because Hashtable.Add throws on a
                // repeated key and a deleted entry might share a key with a kept one.
                DeleteCharacterDataForDebug();
                
                foreach( var item in debugSettings.resourceData.characters )
                {
                    debugSettings.characterNamesHash.Add( item.key , item.name );
                    debugSettings.characterDancesHash.Add( item.key , item.dance );		
                }	
                
                debugSettings.stagesHash = new Hashtable();
                            
                foreach( var item in debugSettings.resourceData.stages )
                {
                    debugSettings.stagesHash.Add( item.key , item.name );		
                }			
                
                // With usePlayerPrefs set, the "Character Main Name" pref is overwritten on every
                // fresh load of the settings.
                if( debugSettings.saveData.usePlayerPrefs )
                {
                    PlayerPrefs.SetString("Character Main Name" , debugSettings.saveData.characterMainKey );
                }
            }
            return debugSettings;
        }
    }
}
