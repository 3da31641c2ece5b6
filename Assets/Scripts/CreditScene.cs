/*
 * Scene component whose Start and Update are empty, so it adds nothing beyond SceneBase.
 */
using UnityEngine;

public class CreditScene : SceneBase{
	void Start(){
	}
	
	void Update(){
	}
}
