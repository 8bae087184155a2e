/*
 * Debug buttons for the player save in slot 0. Create builds a Magic-career player, makes it
 * current and saves it; Load reads slot 0 and makes it current; Clear deletes slot 0.
 */
using UnityEngine;

public class Test2 : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public Test2 ()
	{
	}
	
	void OnGUI()
	{
		if(GUI.Button(new Rect(10, 10, 150, 100), "Create"))
		{
			Player player = new Player(CareerIndex.Magic);
			
			player.saveIndex = 0;
			SharedData.setCurrentPlayer(player);
			SharedData.savePlayer(player);
		}
		
		if(GUI.Button(new Rect(10, 150, 150, 100), "Load"))
		{
			Player player = SharedData.loadPlayer(0);
			
			player.saveIndex = 0;
			SharedData.setCurrentPlayer(player);
		}
		
		if(GUI.Button(new Rect(10, 300, 150, 100), "Clear"))
		{
			SharedData.deletePlayer(0);
		}
	}
}
