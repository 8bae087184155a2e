/*
 * Makes a map object act as a shop entrance, taking its unlock level and item type from the
 * selected zone's unlockableShops entry at index. Tapping it opens the CharacterStatus shop panel
 * for that item type when unlocked. Otherwise it shows a one-button notice dialog while LevelMap
 * input is off.
 */
using UnityEngine;

public class LevelMapShop : MonoBehaviour {
	
	public int index;
	
	protected int requiredLevel;
	
	protected GameUnitType gameUnitType;
	public Dialog dialog;
	
	protected void Start () {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onTouchTapped;
		ZoneSetting.UnlockableShop shopSetting = SharedData.zoneSettings[SharedData.selectedZoneIndex].unlockableShops[index];
		requiredLevel = shopSetting.requiredLevel;
		gameUnitType = shopSetting.gameUnitType;
	}
	
	protected void OnDestroy () {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onTouchTapped;
	}
	
	public bool isUnlocked () {
		// A negative requiredLevel means the shop is always open; otherwise it opens once that
		// level of the selected zone is passed.
		if (requiredLevel < 0)
			return true;
		LevelStatus status = SharedData.currentPlayer.getLevelStatusList(SharedData.selectedZoneIndex)[requiredLevel];
		return status.isPassed;
	}
	
	protected void onTouchTapped (GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		// Every shop receives every tap, so each one compares the hit object's name with its own.
		if (targetHTO.name == name) {
			if (isUnlocked()) {
				CharacterStatus.targetPanelIndex = CharacterStatus.PanelMode_Manage;
				ScrollSelectPanel.targetTagType = ScrollSelectPanel.TagType.Shop;
				ScrollSelectPanel.targetGameUnitType = gameUnitType;
				NavigationController.sharedInstance.pushScene("CharacterStatus");
			} else {
				LevelMap.sharedInstance.setInputEnable(false);
				// Subscribed only while the notice is open; onDialogButtonTapped removes it again.
				dialog.onDialogButtonTapped += onDialogButtonTapped;
				string[] shopTypeNames = {"weapon", "armor", "accessory"};
				// The cast enum value picks the label, so 0 gives "weapon".
				dialog.showDialog("Shop", "Unlock this shop to get more " + shopTypeNames[(int)gameUnitType]);
				dialog.hideNoButton();
			}
		}
	}
	
	protected void onDialogButtonTapped (Dialog sender, int index) {
		dialog.onDialogButtonTapped -= onDialogButtonTapped;
		LevelMap.sharedInstance.setInputEnable(true);
	}
}
