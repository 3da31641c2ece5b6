/*
 * Loads one JSON text asset from Resources into a dictionary tree the first time the instance is
 * needed, then returns its top-level sections and the entries inside them. sharedInstance and
 * CreateInstance both create and load the single instance only once. Every accessor reads
 * mRootJson, so each one depends on Load having already run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class Resource00 {

  private static Resource00 mInstance;

  public IDictionary<string, object> mRootJson;

  public Resource00() {}
  
  public static Resource00 sharedInstance {
    get {
      if(mInstance == null) {
        CreateInstance();
      }
      return mInstance;
    }
  }
  
  public static Resource00 CreateInstance() {
    if(mInstance == null) {
      mInstance = new Resource00();
      mInstance.InitializeInstance();
    }
    return mInstance;
  }
  
  public void InitializeInstance() {
    Load();
  }
  
  // 読込処理
  private void Load() {
    //TextAssetでリソース読み込み
    TextAsset resourceJson = Resources.Load("Data/Resource00-Res") as TextAsset;
    // The result is cast with "as", so a JSON root that is not an object leaves mRootJson null.
    mRootJson = Json.Deserialize(resourceJson.text) as IDictionary<string,object>;
  }
  
  public IDictionary<string,object> resources(string key) {
    // Under the IDictionary contract, a key that is absent throws. A value that is not a JSON
    // object comes back as null.
    return mRootJson[key] as IDictionary<string,object>;
  }
  
  // 指定resourceの取得
  public IDictionary<string,object> getResourceDictionary(string resourceType, string key) {
    IDictionary<string,object> resources00 = resources (resourceType);
    
    // Only a missing or non-object section returns null here. The inner lookup below still needs
    // key to exist in that section.
    if (resources00 == null) return null;
    
    return resources00 [key] as IDictionary<string,object>;
  }
  
  
  /// <summary>
  /// These three shortcuts each read a fixed top-level section name.
  /// </summary>
  public IDictionary<string,object> characterResources() {
    return resources( "Character Resource" );
  }
  
  public IDictionary<string,object> danceResources() {
    return resources( "Dance Resource" );
  }
  
  public IDictionary<string,object> stageResources() {
    return resources( "Stage Resource" );
  }
}
