/*
 * Draws a centred column of buttons, one per scene name; clicking a button loads that scene.
 */
using UnityEngine;

public class DebugGUI : MonoBehaviour
{
	public string[] SceneList;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	void OnGUI ()
	{
		if(SceneList == null){ return; }
		float w = Screen.width / 3.0f;
		float h = Screen.height / 10.0f;
		float x = w;
		// Each button is a third of the screen wide and fills 70% of a slot a tenth of the screen
		// high. The whole block is centred vertically.
		float y = (Screen.height - h * SceneList.Length) / 2 + h * 0.15f;
		Rect rect = new Rect(x, y, w, h * 0.7f);
		foreach(string name in SceneList)
		{
			if(GUI.Button(rect, name))
			{
				Application.LoadLevel(name);
			}
			rect.y += h;
		}
	}
}
