/*
 * Adds FindDeep, a recursive depth-first name search over a GameObject's descendants that returns
 * the first match.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	// 子孫から名前で検索（深さ優先、見つからなければnull）
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = true)
	{
		Transform parent = self.transform;
		for (int i = 0; i < parent.childCount; i++)
		{
			GameObject child = parent.GetChild(i).gameObject;
			// Skipping an inactive child also skips its whole subtree, because the recursion comes
			// after this check.
			if (!includeInactive && !child.activeSelf) continue;
			if (child.name == name) return child;
			GameObject found = child.FindDeep(name, includeInactive);
			if (found != null) return found;
		}
		return null;
	}
}
