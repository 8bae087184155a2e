/*
 * One line of stage dialogue: speaker name, a key into StageScriptDialog.spriteNames, a portrait
 * slot index (a negative value shows no portrait) and the message text.
 */
using UnityEngine;

public class StageScript
{
	public string characterName;
	public string spriteNameKey; //the key for StageScriptDialog.spriteNames
	public int spritePosIndex;
	public string message;

	public StageScript()
	{
	}
	public StageScript(string characterName, string spriteNameKey, int spritePosIndex, string message)
	{
		this.characterName=characterName;
		this.spriteNameKey=spriteNameKey;
		this.spritePosIndex=spritePosIndex;
		this.message=message;
	}
}
