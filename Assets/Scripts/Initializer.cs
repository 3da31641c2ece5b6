/*
 * Creates the persistent managers listed by SingletonLoader: it instantiates each prefab, keeps it
 * across scene loads and records it in SingletonLoader.Managers by name.
 */
using UnityEngine;

public static class Initializer
{
	// 常駐マネージャーの生成（起動中に一度だけ。破棄されていれば作り直す）
	public static void Initialize()
	{
		if (SingletonLoader.Managers != null)
		{
			foreach (Object manager in SingletonLoader.Managers.Values)
			{
				// A single live manager is enough to skip the whole setup; only when every
				// recorded entry has been destroyed, and so compares equal to null, does the setup
				// run again.
				if (manager != null) return;
			}
		}
		SingletonLoader.InitializeSingleton();
		SingletonLoader loader = SingletonLoader.sharedInstance;
		if (loader == null) return;
		foreach (SingletonLoaderObject item in loader.singletonLoaderObjects)
		{
			GameObject manager = Object.Instantiate(item.singleton) as GameObject;
			manager.name = item.singleton.name;
			Object.DontDestroyOnLoad(manager);
			SingletonLoader.Managers[manager.name] = manager;
		}
	}
}
