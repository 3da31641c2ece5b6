// Stand-in for Unity's asset-bundle sample code (AssetBundleManager): loads assets from bundles in the game's local cache.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

public static class AssetBundleManager
{
	static readonly Dictionary<string, AssetBundle> mLoaded = new Dictionary<string, AssetBundle>();

	public static AssetBundleLoadAssetOperation LoadAssetAsync(string bundleName, string assetName, Type type)
	{
		return new AssetBundleLoadAssetOperation(bundleName, assetName, type);
	}

	public static void UnloadAssetBundle(string bundleName)
	{
		AssetBundle bundle;
		if (!mLoaded.TryGetValue(bundleName, out bundle)) return;
		mLoaded.Remove(bundleName);
		if (bundle != null) bundle.Unload(false);
	}

	// The bundle stays loaded until UnloadAssetBundle; a missing cache file gives null.
	internal static AssetBundle GetBundle(string bundleName)
	{
		AssetBundle bundle;
		if (mLoaded.TryGetValue(bundleName, out bundle) && bundle != null) return bundle;
		string path = Path.Combine(Application.persistentDataPath, "AssetBundles", bundleName);
		bundle = File.Exists(path) ? AssetBundle.LoadFromFile(path) : null;
		if (bundle == null)
		{
			Debug.LogError("AssetBundleManager: bundle " + bundleName + " is not downloaded (" + path + ")");
			return null;
		}
		mLoaded[bundleName] = bundle;
		return bundle;
	}
}

// Runs as a coroutine: the first step loads the asset and the next one ends it.
public class AssetBundleLoadAssetOperation : IEnumerator
{
	readonly string mBundleName, mAssetName;
	readonly Type mType;
	Object mAsset;
	bool mDone;

	public AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type)
	{
		mBundleName = bundleName; mAssetName = assetName; mType = type;
	}

	public object Current { get { return null; } }

	public bool MoveNext()
	{
		if (mDone) return false;
		mDone = true;
		AssetBundle bundle = AssetBundleManager.GetBundle(mBundleName);
		if (bundle != null)
		{
			mAsset = bundle.LoadAsset(mAssetName, mType);
			if (mAsset == null) Debug.LogError("AssetBundleManager: no " + mAssetName + " in " + mBundleName);
		}
		return true;
	}

	public void Reset() { }

	public T GetAsset<T>() where T : Object
	{
		return mAsset as T;
	}
}
