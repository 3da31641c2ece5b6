/*
 * On start, resets the back button, finds the GameEndSystem object if none is assigned, and starts
 * it with score, seed and star cast to uint.
 */
using UnityEngine;

public class GameEndScene : SceneBase{
	public int score;
	public int seed;
	public int star;
	public GameEndSystem ges;
	
	void Start(){
		ResetBackButton();
		if( ges == null )
			ges = GameObject.Find("GameEndSystem").GetComponent<GameEndSystem>();
		
		ges.StartGameEndSystem((uint)score, (uint)seed, (uint)star);
	}
}
