/*
 * Drives the zone selection map: a scroll bar snaps between zone positions, the selected zone's
 * name is shown, and the go button opens that zone's scene. Awake trims the positions to the
 * passed zones plus the next one, wires scroll and tap callbacks and creates a dialog. Start plays
 * music and after 0.75 seconds scrolls to the player's latest zone. The selection (zoneIndex) and
 * the highlighted sprite (selectedZoneSpriteIndex) are tracked apart. The highlight follows
 * snapping and focus, while the selection follows movement and stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldMap : MonoBehaviour {
	/// <summary>
	/// Zones with an index above this open a "Coming soon" dialog instead of a scene.
	/// </summary>
	public const int maxZoneIndex = 0;
	public const float zoneSpriteAnimationDuration = 0.5f;

	public List<float> zonePositions;
	public ScrollBar mapScrollBar;
	public SpriteHTOButton goButton;
	public tk2dSprite charIcon;
	public GameObject tip;

	/// <summary>
	/// Added as a hit test object while the dialog is up, and removed when it is dismissed,
	/// alongside turning scroll input off and on.
	/// </summary>
	protected HitTestObject separatingHTO = new HTOAll();
	protected Dialog dialog;

	public tk2dSprite map;
	public tk2dSprite[] zoneSprites;
	public tk2dTextMesh zoneName;

	/// <summary>
	/// -1 means no zone sprite is highlighted.
	/// </summary>
	private int selectedZoneSpriteIndex = -1;
	private List<Vector3> zoneSpritesPositions = new List<Vector3>();

	// Use this for initialization
	protected void Awake() {
		int passedZoneCount = 0;
		// Counts the leading run of passed zones and stops at the first unpassed one; the last
		// zone is never checked. For example, with zones 0 and 1 passed and zone 2 not,
		// passedZoneCount is 2 and 3 positions are kept.
		for (int i=0; i<SharedData.zoneCount-1; i++) {
			if (SharedData.currentPlayer.zoneStatusList[i].isPassed) {
				passedZoneCount = i+1;
			} else {
				break;
			}
		}
		// zonePositions must hold at least passedZoneCount + 1 entries, or GetRange throws.
		zonePositions = zonePositions.GetRange(0,passedZoneCount+1);		

		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onGUITapped;
		
		for (int i=0; i<zonePositions.Count; i++) {
			mapScrollBar.snapPoints.Add(new Vector3(zonePositions[i], 0, 0));
		}
		mapScrollBar.didScrollBarStopMoving += didMapStopMoving;
		mapScrollBar.onScrollBarSnappingTo += onMapSnappingTo;
		mapScrollBar.didScrollBarMove += didMapMove;
		mapScrollBar.onScrollStart += onMapScrollStart;
		
		Player currentPlayer = SharedData.currentPlayer;
		TK2DUtility.sharedInstance.changeSprite(charIcon, currentPlayer.getCharacterSetting().iconSpriteName);

		dialog = Dialog.create();
		dialog.transform.position = new Vector3 (0,0, -3);

		initZoneSpriteAnimation();
		// The tip is destroyed once the first level of zone 0 has been passed.
		if (tip != null && currentPlayer.getLevelStatusList(0)[0].isPassed) {
			Destroy(tip);
		}
	}

	protected void Start() {
		Utility.playMusic("selection", true);
		StartCoroutine(delayStart());
	}

	private IEnumerator delayStart() {
		yield return new WaitForSeconds (0.75f);
		loadSceneAnimation();
	}

	private void loadSceneAnimation() {
		int latestZoneIndex = SharedData.currentPlayer.latestZoneIndex;
		didZoneSelected(latestZoneIndex);
		playZoneSpriteAnimation(latestZoneIndex);

		// latestZoneIndex must fall within the trimmed zonePositions.
		float targetPos = zonePositions[latestZoneIndex];
		// First sets a position 0.9 past the target with false, then the target with true, so the
		// map reaches the latest zone from that offset.
		mapScrollBar.setTargetScrollPosAnimated(new Vector3(targetPos+0.9f,0,0), false);
		mapScrollBar.setTargetScrollPosAnimated(new Vector3(targetPos,0,0), true);
	}

	protected void setUIEnabled(bool isEnabled) {
		if (isEnabled) {
			DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(separatingHTO);
			mapScrollBar.setInputEnabled(true);
		} else {
			DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(separatingHTO);
			mapScrollBar.setInputEnabled(false);
		}
	}
	
	private void onGUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos) {
		switch (targetHTO.name) {
		case "arrow left":
			// zoneIndex can be -1 between snap points; focusZone clamps, so left from -1 asks for
			// -2 and lands on 0.
			focusZone(zoneIndex-1);
			break;
		case "arrow right":
			focusZone(zoneIndex+1);
			break;
		case "back btn":
			NavigationController.sharedInstance.popScene();
			break;
		case "char btn":
			NavigationController.sharedInstance.pushScene("CharacterStatus");
			break;
		case "go button":
			// Zones past maxZoneIndex show the locked dialog with input turned off; zoneIndex -1
			// does nothing.
			if (zoneIndex > maxZoneIndex) {
				setUIEnabled(false);
				dialog.showDialog("Locked", "Coming soon!");
				dialog.hideNoButton();
				dialog.onDialogButtonTapped += onMessageDialogButtonTapped;
			} else if (zoneIndex >= 0) {
				SharedData.selectedZoneIndex = zoneIndex;
				NavigationController.sharedInstance.pushScene(SharedData.getZoneSceneName());
			}
			break;
		}

	}

	protected void onMessageDialogButtonTapped(Dialog sender, int index) {
		setUIEnabled (true);
	}
		
	protected void focusZone(int index) {
		// Clamps to the unlocked range and returns when that zone is already selected, so taps at
		// either end do nothing; zoneIndex itself changes only when the map moves or stops.
		index = Mathf.Clamp(index, 0, zonePositions.Count-1);
		if (index == zoneIndex) {
			return;
		}
		hideZoneSpriteAnimation();
		mapScrollBar.setTargetScrollPosAnimated(new Vector3(zonePositions[index], 0, 0), true);
		playZoneSpriteAnimation(index);
	}

	void didMapStopMoving(ScrollBar sender) {
		int newZoneIndex = -1;
		for (int i=0; i<zonePositions.Count; i++) {
			// Matches only a position exactly equal to a zone position; otherwise -1 is passed on,
			// which clears the label and disables go.
			if (mapScrollBar.content.localPosition.x == zonePositions[i]) {
				newZoneIndex = i;
				break;
			}
		}
		didZoneSelected(newZoneIndex);
	}

	void onMapSnappingTo (ScrollBar sender, int index) {
		playZoneSpriteAnimation(index);
	}

	void didMapMove(ScrollBar sender) {
		// While scrolling, the label tracks the nearest snap point.
		didZoneSelected(mapScrollBar.findNearestSnapPointIndex());
	}

	void onMapScrollStart() {
		hideZoneSpriteAnimation();
	}

	void initZoneSpriteAnimation() {
		// Records each sprite's resting local position so highlights can start from it and return
		// to it.
		foreach(tk2dSprite zoneSprite in zoneSprites) {
			zoneSpritesPositions.Add(zoneSprite.transform.localPosition);
		}
	}

	void playZoneSpriteAnimation(int index) {
		// Skips a zone that is already highlighted and any zone without a sprite.
		if (selectedZoneSpriteIndex == index) {
			return;
		}
		if (index >= zoneSprites.Length) {
			return;
		}

		// Dims the map to 0.3 grey while a zone is highlighted; hideZoneSpriteAnimation fades it
		// back to white.
		SpriteColorAnimationPlayer.create(map, zoneSpriteAnimationDuration, new Color(0.3f,0.3f,0.3f,1));

		selectedZoneSpriteIndex = index;
		zoneSprites[index].color = new Color(1,1,1,0);
		SpriteColorAnimationPlayer.create(zoneSprites[index], zoneSpriteAnimationDuration, new Color(1,1,1,1));
		// Resets to the resting position before moving up 0.05, so repeated highlights do not
		// drift upward.
		zoneSprites[index].transform.localPosition = zoneSpritesPositions[index];
		iTween.MoveBy(zoneSprites[index].gameObject, new Vector3(0, 0.05f,0), zoneSpriteAnimationDuration);
	}

	void hideZoneSpriteAnimation() {
		if (selectedZoneSpriteIndex < 0) {
			return;
		}

		SpriteColorAnimationPlayer.create(map, zoneSpriteAnimationDuration, new Color(1,1,1,1));

		int orgSelectedIndex = selectedZoneSpriteIndex;
		SpriteColorAnimationPlayer.create(zoneSprites[orgSelectedIndex], zoneSpriteAnimationDuration, new Color(1,1,1,0));
		iTween.MoveTo(zoneSprites[orgSelectedIndex].gameObject, iTween.Hash("position", zoneSpritesPositions[orgSelectedIndex],
																	"time", zoneSpriteAnimationDuration,
																	"islocal", true));
		// Cleared right away, so a new highlight can start while this fade-out is still running.
		selectedZoneSpriteIndex = -1;
	}

	/// <summary>
	/// -1 means no zone is selected; didZoneSelected returns early on an unchanged index.
	/// </summary>
	private int zoneIndex = -1;
	void didZoneSelected(int index) {
		if (zoneIndex == index) {
			return;
		}

		zoneIndex = index;

		string labelText = string.Empty;
		if (index < 0) {
			labelText = string.Empty;
			goButton.enabled = false;
		} else {
			labelText = SharedData.getZoneName(index);
			// Zone 0 is always open; any other zone needs the previous one passed, so index 2
			// requires zoneStatusList[1].isPassed.
			goButton.enabled = index==0 || SharedData.currentPlayer.zoneStatusList[index-1].isPassed;
		}

		zoneName.text = labelText;
		zoneName.Commit();
	}
}
