/*
 * Editor state for one list entry: a selection flag, plus a Task that SingletonLoaderBase.DoTask
 * applies while isWorking is set.
 */
using System;
using UnityEngine;

[Serializable]
public class SingletonLoaderObjectBase 
{
	public bool selected;
	public bool isWorking;
	public Task task;
	
	public enum Task {
		None,
		Delete,
		Up,
		Down
	}
}
