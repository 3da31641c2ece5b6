/*
 * A ScriptableObject asset that holds a serialized array of object references and is loaded from
 * Resources the first time sharedInstance is read. It supplies the four data hooks that
 * SingletonLoaderBase's editing operations call, and it keeps the entries in
 * singletonLoaderObjects.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class SingletonLoaderObject : SingletonLoaderObjectBase {
	/// <summary>
	/// A Delete task in DoTask sets this to null through ClearValue and leaves the entry itself in
	/// the array.
	/// </summary>
	public UnityEngine.Object singleton;

	public SingletonLoaderObject() {
	}
}

public class SingletonLoader : SingletonLoaderBase
{
	public SingletonLoaderObject[] singletonLoaderObjects;
	private static SingletonLoader mSharedInstance;

	/// <summary>
	/// InitializeSingleton replaces this with a new empty table each time it runs. Nothing shown
	/// adds to it.
	/// </summary>
	public static Hashtable Managers;

	protected override SingletonLoaderObjectBase[] GetData() {
		return singletonLoaderObjects;
	}

	protected override void SetData(System.Collections.ArrayList data) {
		// The base class passes in lists built from this array or from CreateNew, so each element
		// is a SingletonLoaderObject.
		singletonLoaderObjects = (SingletonLoaderObject[])data.ToArray(typeof(SingletonLoaderObject));
	}

	protected override void ClearValue(SingletonLoaderObjectBase obj) {
		var _obj = obj as SingletonLoaderObject;
		if (_obj == null) return;
		_obj.singleton = null;
	}

	protected override SingletonLoaderObjectBase CreateNew() {
		return new SingletonLoaderObject();
	}

	public static SingletonLoader sharedInstance {
		get {
			if(mSharedInstance == null) {
				InitializeSingleton();
			}
			return mSharedInstance;
		}
	}


	public static void InitializeSingleton()
	{
		Managers = new Hashtable();
		// The "as" cast yields null if the asset is missing or of another type. In that case
		// sharedInstance returns null, and the next read tries to load again.
		mSharedInstance = Resources.Load("Singleton/SingletonLoader", typeof(SingletonLoader)) as SingletonLoader;
		if (mSharedInstance != null) {
			for(int i=0; i < mSharedInstance.singletonLoaderObjects.Length; i++) {
				UnityEngine.Object unused = mSharedInstance.singletonLoaderObjects[i].singleton;
			}
		}
	}
}
