/*
 * Editing operations on an array of SingletonLoaderObjectBase entries that a subclass owns: the
 * subclass exposes the array through GetData and takes rebuilt lists back through SetData.
 * Unselect and SelectInverse change the selected flags in place. Insert and Delete build a new
 * list from those flags, and DoTask applies each entry's pending task where isWorking is set. The
 * three rebuilding operations replace the subclass array as a whole.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SingletonLoaderBase : ScriptableObject
{
	public SingletonLoaderObjectBase[] singletonLoaderObjectBases;

	protected abstract SingletonLoaderObjectBase[] GetData();
	protected abstract void SetData(System.Collections.ArrayList data);
	protected abstract void ClearValue(SingletonLoaderObjectBase obj);
	protected abstract SingletonLoaderObjectBase CreateNew();

	public void Unselect()
	{
		SingletonLoaderObjectBase[] data = GetData();
		foreach (SingletonLoaderObjectBase state in data)
			state.selected = false;
	}
	
	public void SelectInverse()
	{
		SingletonLoaderObjectBase[] data = GetData();
		for (int i = 0; i < data.Length; i++)
			data[i].selected = !data[i].selected;
	}
	
	/// <summary>
	/// A fresh entry from CreateNew goes in front of each selected entry, and the selected entries
	/// stay. For example, [A, B*, C] becomes [A, new, B*, C].
	/// </summary>
	public void Insert()
	{
		SingletonLoaderObjectBase[] data = GetData();
		
		if (data == null)
			return;

		ArrayList list = new ArrayList();

		for (int i = 0; i < data.Length; i++)
		{
			if (data[i].selected)
			{
				SingletonLoaderObjectBase newState =  CreateNew();
				list.Add(newState);
			}
			list.Add(data[i]);
		}

		SetData(list);
	}
	
	/// <summary>
	/// Unselected entries are kept in their order. For example, [A*, B, C*] becomes [B].
	/// </summary>
	public void Delete()
	{
		SingletonLoaderObjectBase[] data = GetData();

		if (data == null)
			return;
		
		ArrayList list = new ArrayList();
		
		for (int i = 0; i < data.Length; i++)
		{
			if (!data[i].selected)
				list.Add(data[i]);
		}
		
		SetData(list);
	}
	
	public void DoTask ()
	{
		SingletonLoaderObjectBase[] data = GetData();
		
		if (data == null)
			return;
		
		// A linked list is used so that nodes can be moved while the loop walks through them.
		LinkedList<SingletonLoaderObjectBase> list = new LinkedList<SingletonLoaderObjectBase> (data);
		
		for (LinkedListNode<SingletonLoaderObjectBase> node = list.First, next; node != null; node = next) {
			// Neighbours are taken before any move, so Up and Down shift an entry by one place
			// relative to its neighbours at that moment, and the loop goes on from the old next.
			next = node.Next;
			var previous = node.Previous;
			// Only entries flagged isWorking are acted on. Their task and flag are reset
			// afterwards even when no move was possible, such as Up on the first entry or Down on
			// the last.
			if (node.Value.isWorking) {
				if (node.Value.task == SingletonLoaderObjectBase.Task.Delete) {
					ClearValue(node.Value);
				} else if (node.Value.task == SingletonLoaderObjectBase.Task.Up) {
					if (previous != null) {
						list.Remove(node);
						// For example, in [A, B, C] with C marked Up, C goes before B, giving [A,
						// C, B].
						list.AddBefore(previous, node);
					}
				} else if (node.Value.task == SingletonLoaderObjectBase.Task.Down) {
					if (next != null) {
						list.Remove(node);
						// For example, in [A, B, C] with A marked Down, the result is [B, A, C].
						// The loop then visits B and reaches A again, but A's isWorking is already
						// false, so nothing more happens to it.
						list.AddAfter(next, node);
					}
				}
				node.Value.task = SingletonLoaderObjectBase.Task.None;
				node.Value.isWorking = false;
			}
		}
		
		ArrayList ordered = new ArrayList();
		
		foreach (SingletonLoaderObjectBase item in list) {
			ordered.Add(item);
		}
		
		SetData(ordered);
	}

}
