/*
 * Serializable wrapper for an array of renderers.
 */
using UnityEngine;

[System.Serializable]
public class Renderers {
	public Renderer[]	renderers;
}
