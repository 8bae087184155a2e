/*
 * Runs the title screen and save-slot selection. Start builds one SaveRecordDialog row per save
 * slot, loads each slot's player into players in slot order, and hides the menu; delayStart then
 * reveals the title animations and after that the tap-to-start prompt. Taps are routed by
 * hit-object name: while the save panel is shown they pick, delete or close slots, and otherwise
 * they drive the title buttons. Most title buttons play a particle burst and wait 0.4 s before
 * acting, with the buttons disabled meanwhile. loadSave makes the chosen player current and builds
 * the scene stack for where that player left off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaveLoadScene : MonoBehaviour {
	/// <summary>
	/// One entry per slot, so slot i is players[i]; the code treats a null entry as an empty slot.
	/// </summary>
	protected List<Player> players = new List<Player>();

	public Transform saveRecordPanel;
	protected Dialog dialog;
	public Dialog settingPanelDialog;
	public List<SaveRecordDialog> saveRecordDialogs;
	
	public Animation titleAnimation0;
	public Animation titleAnimation1;
	public GameObject tapToStart;
	public HTOButton tapToStartButton,
			startButton,
			continueButton,
			settingButton,
			tapjoyButton;
	public ParticleEmitter buttonParticle;
	
	public GameObject gpPanel;
	public tk2dTextMesh gp;
	
	public GameObject separateButton;
	/// <summary>
	/// Slot waiting for delete confirmation.
	/// </summary>
	int selectedRecord;
	
	protected void Start() {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
		dialog = Dialog.create();
		dialog.transform.position = new Vector3(0, 0, -2);
		for (int i = 0; i < SharedData.saveRecordCount; i ++) {
			SaveRecordDialog saveRecord;
			if (i >= saveRecordDialogs.Count) {
				// Rows beyond those placed in the scene are cloned from the first row and parented
				// to the panel.
				saveRecord = (SaveRecordDialog)Instantiate(saveRecordDialogs[0]);
				saveRecord.transform.parent = saveRecordPanel;
				saveRecordDialogs.Add(saveRecord);
			} else {
				saveRecord = saveRecordDialogs[i];
			}
			// Rows stack downward from row 0 at a fixed spacing, so row 2 sits 1.2411956 units
			// below it.
			saveRecord.transform.position = saveRecordDialogs[0].transform.position - new Vector3(0, 0.6205978f * i, 0);
			// These names carry the slot index that onSaveRecordTapped and onDeleteRecordTapped
			// parse back out.
			saveRecord.btn.name = "srd" + i;
			saveRecord.btn.GetComponent<HTOButton>().updateHTO();
			saveRecord.deleteBtn.name = "del" + i;
			saveRecord.deleteBtn.GetComponent<HTOButton>().updateHTO();
			Player player = SharedData.loadPlayer(i);
			saveRecord.setup(player);
			players.Add(player);
		}
		// Title buttons stay hidden until "tap to start" is tapped.
		setShowSaveRecordPanel(false);
		settingPanelDialog.onDialogButtonTapped += onSettingButtonTapped;
		titleAnimation0.gameObject.active = false;
		titleAnimation1.gameObject.active = false;
		tapjoyButton.gameObject.SetActiveRecursively(false);
		startButton.gameObject.SetActiveRecursively(false);
		continueButton.gameObject.SetActiveRecursively(false);
		settingButton.gameObject.SetActiveRecursively(false);
		gpPanel.gameObject.SetActiveRecursively(false);
		GameDelegate.onTapPointReceived += onTapPointReceived;
		GetGPPanel.onPurchased += onGPPurchased;
		GetGPPanel.onFinish += onGetGPPanelFinish;
		updateGP();
		Utility.playMusic("bgm", true);
		StartCoroutine(delayStart());
		// --- test version ---
		if (!Debug.isDebugBuild)
			Destroy(GameObject.Find("test"));
		
		// initialize MoPub
		MoPubController.createBanner(new Vector2(0, 0));
	}
	
	protected IEnumerator delayStart () {
		// Title animations start after 1 s, and the tap-to-start prompt appears 1.5 s after that.
		yield return new WaitForSeconds(1);
		titleAnimation0.gameObject.active = true;
		titleAnimation1.gameObject.active = true;
		titleAnimation0.Play();
		titleAnimation1.Play();
		yield return new WaitForSeconds(1.5f);
		tapToStart.SetActiveRecursively(true);
	}
	
	protected void OnDestroy () {
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
		GameDelegate.onTapPointReceived -= onTapPointReceived;
		GetGPPanel.onPurchased -= onGPPurchased;
		GetGPPanel.onFinish -= onGetGPPanelFinish;
	}
	
	protected void onUITapped (GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		// While the save panel is active, only slot, delete and back taps are handled.
		if (saveRecordPanel.gameObject.active)
		{
			if (onSaveRecordTapped(targetHTO.name))
				return;
			if (onDeleteRecordTapped(targetHTO.name))
				return;
			
			switch (targetHTO.name) {
			case "back":
				setShowSaveRecordPanel(false);
				break;
			}
		} else {
			// Starts out assuming the tap needs the UI disabled; cases that don't need it clear
			// the flag.
			bool didDelay = true;
			switch (targetHTO.name) {
			case "tap to start":
				tapToStart.SetActiveRecursively(false);
				// Continue is shown only when a latest save index is recorded; -1 means none.
				if (GlobalStatus.sharedInstance.latestSaveIndex >= 0)
					continueButton.gameObject.SetActiveRecursively(true);
				tapjoyButton.gameObject.SetActiveRecursively(true);
				startButton.gameObject.SetActiveRecursively(true);
				settingButton.gameObject.SetActiveRecursively(true);
				gpPanel.gameObject.SetActiveRecursively(true);
				didDelay = false;
				break;
			case "start":
				StartCoroutine(delayUITapped(startButton));
				break;
			case "continue":
				StartCoroutine(delayUITapped(continueButton));
				break;
			case "setting":
				// The UI stays disabled until the settings dialog's button calls
				// onSettingButtonTapped.
				settingPanelDialog.showDialog(null, null);
				settingPanelDialog.hideNoButton();
				break;
			case "get gp":
				StartCoroutine(delayUITapped(tapjoyButton));
				break;
			case "test":
				SharedData.testPlayer();
				NavigationController.sharedInstance.pushScene("WorldMap");
				break;
			default:
				didDelay = false;
				break;
			}
			if (didDelay)
				setUIEnabled(false);
		}
	}
	
	protected IEnumerator delayGetPP () { // test
		yield return new WaitForSeconds(3);
		GameDelegate.sharedInstance.onTapjoySuccessGetPoint(100);
	}
	
	protected void setUIEnabled (bool isEnabled) {
		// Only debug builds keep the "test" object, because Start destroys it otherwise.
		if (Debug.isDebugBuild)
			GameObject.Find("test").GetComponent<HTOButton>().enabled = isEnabled;
		tapToStartButton.enabled = isEnabled;
		startButton.enabled = isEnabled;
		continueButton.enabled = isEnabled;
		settingButton.enabled = isEnabled;
		tapjoyButton.enabled = isEnabled;
	}
	
	protected IEnumerator delayUITapped (HTOButton button) {
		Vector3 pos = button.transform.position;
		// The emitter keeps its own depth and takes only the button's x and y.
		pos.z = buttonParticle.transform.position.z;
		buttonParticle.transform.position = pos;
		buttonParticle.Emit();
		yield return new WaitForSeconds(.4f);
		// Matches on the button objects' names, so the tapjoy button has to be named "get gp" for
		// this case to run.
		switch (button.name) {
		case "start":
			MoPubController.destroyBanner();
			setShowSaveRecordPanel(true);
			break;
		case "continue":
			MoPubController.destroyBanner();
			loadSave(GlobalStatus.sharedInstance.latestSaveIndex);
			break;
		case "get gp":
			// Keeps the buttons disabled until onGetGPPanelFinish re-enables them.
			setUIEnabled(false);
			GetGPPanel.Show();
			break;
		}
	}
	
	protected void loadSave (int index) {
		Player player = players[index];
		// Recorded and saved first, so Continue reopens this slot next time.
		GlobalStatus.sharedInstance.latestSaveIndex = index;
		GlobalStatus.Save();
		player.saveIndex = index;
		player.init();
		SharedData.setCurrentPlayer(player);
		
		SharedData.selectedZoneIndex = player.latestZoneIndex;
		// The calls from here build the navigation stack in order: this scene, then WorldMap, then
		// the zone scene in two of the branches.
		NavigationController.sharedInstance.pushSceneName("SaveLoadScene");
		
		NavigationController.sharedInstance.pushSceneName("WorldMap");
	
		// Until level 0 of zone 0 is passed, the player goes straight into that level; next comes
		// the inventory tutorial; a player in a later zone gets popScene; otherwise the zone 0
		// scene opens.
		if (!player.getLevelStatusList(0)[0].isPassed) {
			SharedData.selectedLevelIndex = 0;
			NavigationController.sharedInstance.pushSceneName(SharedData.getZoneSceneName());
			NavigationController.sharedInstance.goScene(SharedData.getLevelSceneName());
		} else if (!player.isInventoryTutorialCompleted) {
			NavigationController.sharedInstance.pushSceneName(SharedData.getZoneSceneName());
			NavigationController.sharedInstance.goScene("CharacterStatus");
		} else if (SharedData.selectedZoneIndex > 0) {
			NavigationController.sharedInstance.popScene();
		} else
			NavigationController.sharedInstance.goScene(SharedData.getZoneSceneName());
	}
	
	protected void setShowSaveRecordPanel (bool isShow) {
		saveRecordPanel.gameObject.SetActiveRecursively(isShow);
		if (isShow)
		{
			// Rows are refreshed from players each time the panel opens, so deleted slots show as
			// empty.
			bool isAnySave = false;
			for (int i = 0; i < saveRecordDialogs.Count; i ++)
			{
				SaveRecordDialog saveRecord = saveRecordDialogs[i];
				saveRecord.setup(players[i]);
				if (players[i] != null) isAnySave = true;
			}
			// With no saves at all, the panel is skipped and slot 0 goes straight to career
			// selection.
			if (!isAnySave) {
				saveRecordPanel.gameObject.SetActiveRecursively(false);
				SharedData.currentSaveIndex = 0;
				NavigationController.sharedInstance.pushScene("careerSelection");
			}
		}
		// Title buttons are off while the panel is shown and back on when it hides.
		setUIEnabled(!isShow);
	}
	
	protected bool onSaveRecordTapped (string btnName) {
		if (!btnName.StartsWith("srd"))
			return false;
		// "srd0" -> 0, "srd2" -> 2
		int index = int.Parse(btnName.Substring(3));
		// An empty slot starts a new career in that slot, and a filled one is loaded.
		if (players[index] == null) {
			SharedData.currentSaveIndex = index;
			NavigationController.sharedInstance.pushScene("careerSelection");
		} else
		{
			loadSave(index);
		}
		
		System.GC.Collect();
		return true;
	}
	
	protected bool onDeleteRecordTapped (string btnName) {
		if (!btnName.StartsWith("del"))
			return false;
		int index = int.Parse(btnName.Substring(3));
		selectedRecord = index;
		// Stays active until the confirm dialog's answer reaches onDeleteDialog.
		separateButton.active = true;
		dialog.onDialogButtonTapped += onDeleteDialog;
		dialog.showDialog("Confirm", "Are you sure to delete?");
		return true;
	}
	
	protected void onDeleteDialog (Dialog sender, int index) {
		// Index 1 confirms the delete; any other answer keeps the save.
		if (index == 1)
		{
			// Deleting the latest save resets latestSaveIndex to -1 and hides Continue, which
			// matches the check in the "tap to start" case.
			if (GlobalStatus.sharedInstance.latestSaveIndex == selectedRecord) {
				GlobalStatus.sharedInstance.latestSaveIndex = -1;
				GlobalStatus.Save();
				continueButton.gameObject.SetActiveRecursively(false);
			}
			// The list entry, the stored player and the row are all cleared, so the slot reads as
			// empty everywhere.
			players[selectedRecord] = null;
			SharedData.deletePlayer(selectedRecord);
			saveRecordDialogs[selectedRecord].setup(null);
		}
		separateButton.active = false;
	}
	
	protected void onSettingButtonTapped (Dialog sender, int index) {
		setUIEnabled(true);
	}
	
	protected void updateGP () {
		gp.text = "" + GlobalStatus.sharedInstance.cash;
		gp.Commit();
	}
	
	protected void onTapPointReceived () {
		updateGP();
	}
	
	protected void onGPPurchased () {
		updateGP();
	}
	
	protected void onGetGPPanelFinish () {
		setUIEnabled(true);
	}
}
