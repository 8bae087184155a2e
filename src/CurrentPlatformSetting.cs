using UnityEngine;

/// <summary>
/// Store and offer wall settings of this build. The ids are placeholders, not real keys.
/// </summary>
public class CurrentPlatformSetting
{
	public static Platform getCurrentPlatform()
	{
		if(Application.platform == RuntimePlatform.Android)
			return Platform.AndroidGoogle;
		
		return Platform.iOS;
	}
	
	public static string tapjoyID = "00000000-0000-0000-0000-000000000000";
	public static string tapjoySKey = "PLACEHOLDER_SECRET_KEY";
	
	/// <summary>
	/// Pay-per-action ids reported at player levels 2, 5 and 8.
	/// </summary>
	public static string[] tapjoyPlayPerActionIDs = new string[] {
		"00000000-0000-0000-0000-000000000001",
		"00000000-0000-0000-0000-000000000002",
		"00000000-0000-0000-0000-000000000003",
	};
	
	/// <summary>
	/// Indexed by the productId values of the GetGPPanel prefabs: 0-2 gold piece packs, 3-5 money packs.
	/// </summary>
	public static string[] productIds = new string[] {
		"com.example.tapgame.gp.small",
		"com.example.tapgame.gp.medium",
		"com.example.tapgame.gp.large",
		"com.example.tapgame.money.small",
		"com.example.tapgame.money.medium",
		"com.example.tapgame.money.large",
	};
}
