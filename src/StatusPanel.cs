/*
 * Shows the current player's character name, wrapped description, image, level and experience.
 * Start caches the experience bar's full width and fills the panel. OnEnable refreshes it every
 * later time the panel is shown.
 */
using UnityEngine;

public class StatusPanel : MonoBehaviour {
	protected CharacterStatus owner;
	protected Player player;
	
	bool isStarted = false;
	
	public tk2dTextMesh nameText;
	public tk2dTextMesh descText;
	public tk2dSprite charImage;
	public tk2dTextMesh levelText;
	public tk2dTextMesh expText;
	public tk2dSprite expBar;
	
	/// <summary>
	/// The bar's design-time x scale, taken as the width for full experience.
	/// </summary>
	float expBarScaleXMax;
	
	protected void Start () {
		isStarted = true;
		owner = CharacterStatus.sharedInstance;
		player = SharedData.currentPlayer;
		initUI();
		OnEnable();
	}

	protected void OnEnable () {
		if (!isStarted)
			return;
		updateUI();
	}
	
	void initUI () {
		expBarScaleXMax = expBar.scale.x;
	}
	
	void updateUI () {
		nameText.text = player.getCharacterSetting().name;
		nameText.Commit();
		descText.text = TextUtils.WordWrap(player.getCharacterSetting().description, 40);
		descText.Commit();
		TK2DUtility.sharedInstance.changeSprite(charImage, player.getCharacterSetting().statusSpriteName);
		levelText.text = player.levelName;
		levelText.Commit();
		// At max level the bar is full and the text shows ---/---.
		if (player.level == player.getCharacterSetting().getMaxLevel()) {
			expText.text = "---/---";
			expText.Commit();
			expBar.scale = new Vector3(expBarScaleXMax, expBar.scale.y, expBar.scale.z);
		} else {
			expText.text = player.exp + "/" + player.expRequirement;
			expText.Commit();
			// The float cast avoids integer division; with 30 of 120 exp and a full scale of 2,
			// the bar gets a scale of 0.5.
			expBar.scale = new Vector3(expBarScaleXMax * (float)player.exp / player.expRequirement, expBar.scale.y, expBar.scale.z);
		}
	}
}
