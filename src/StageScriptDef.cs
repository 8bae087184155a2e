//serialize
public class StageScriptDef
{
	/// <summary>
	/// Holds one script line's name, sprite, text and slot as plain public fields.
	/// </summary>
	public string name;
	public string spriteName;
	public string scriptText;
	public int spritePosIndex;
	
	public StageScriptDef()
	{
	}
	
}
