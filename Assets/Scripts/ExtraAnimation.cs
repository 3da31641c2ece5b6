/*
 * In LateUpdate each destination takes its source's world position, so it picks up the source's
 * animated position for that frame.
 */
using UnityEngine;

[System.Serializable]
public class ExtraAnimationData{
	public Transform	source;
	public Transform	destination;
}

public class ExtraAnimation : MonoBehaviour {
	public ExtraAnimationData[] extraAnimationData;
	public float valueFormCurve;
	void LateUpdate () {
		foreach(ExtraAnimationData d in extraAnimationData){
			d.destination.position = d.source.position;
		}
	}
}
