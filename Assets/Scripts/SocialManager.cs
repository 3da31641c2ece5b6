/*
 * A lazily created single instance that passes the share text, link and image address straight to
 * SocialConnector.Share. Its initialization step does nothing.
 */
using UnityEngine;
using MiniJSON;

public class SocialManager {

	private static SocialManager mInstance;

  public SocialManager() {}
  
  public static SocialManager sharedInstance {
    get {
      if(mInstance == null) {
        CreateInstance();
      }
      return mInstance;
    }
  }
  
  public static SocialManager CreateInstance() {
    if(mInstance == null) {
      mInstance = new SocialManager();
      mInstance.InitializeInstance();
    }
    return mInstance;
  }
  
  public void InitializeInstance() {
  }

  public void Share(string text, string url, string textureUrl) {
    SocialConnector.Share(text, url, textureUrl);
  }
}
