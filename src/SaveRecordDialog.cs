/*
 * Shows one save-slot row: a player fills in the character icon, level name, zone name and delete
 * button, while null gives the empty-slot look with those hidden.
 */
using UnityEngine;

public class SaveRecordDialog : MonoBehaviour {
	
	public GameObject btn;
	public GameObject deleteBtn;
	public GameObject noSave;
	public GameObject corners;
	public tk2dSprite bg;
	public tk2dSprite icon;
	public tk2dTextMesh lv;
	public tk2dTextMesh zone;
		
	public void setup (Player player) {
		if (player != null)
		{
			noSave.active = false;
			TK2DUtility.sharedInstance.changeSprite(bg, "titlescreen_ui_e");
			corners.SetActiveRecursively(true);
			// Shown again, as an earlier empty-slot setup or the row it was cloned from may have
			// hidden them.
			icon.gameObject.active = true;
			lv.gameObject.active = true;
			zone.gameObject.active = true;
			TK2DUtility.sharedInstance.changeSprite(icon, player.getCharacterSetting().iconSpriteName);
			lv.text = player.levelName;
			lv.Commit();
			// The zone text comes from the zone the player was last in.
			zone.text = SharedData.getZoneName(player.latestZoneIndex);
			zone.Commit();
			deleteBtn.SetActiveRecursively(true);
		} else
		{
			// Hiding the delete button leaves no delete target on an empty slot.
			noSave.active = true;
			TK2DUtility.sharedInstance.changeSprite(bg, "titlescreen_ui_f");
			corners.SetActiveRecursively(false);
			icon.gameObject.active = false;
			lv.gameObject.active = false;
			zone.gameObject.active = false;
			deleteBtn.SetActiveRecursively(false);
		}
	}
}
