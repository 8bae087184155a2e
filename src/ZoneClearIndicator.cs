using UnityEngine;
using System.Collections;

public class ZoneClearIndicator : MonoBehaviour {
	public int zoneIndex; // indicates which zone the indicator is indicating(or current zone)
	public int requiredLevel; // level indexof current zone which have to clear
	
	public tk2dAnimatedSprite indicatingAnimatedSprite;
	public tk2dSprite indicatingSprite;
	public string clearSpriteName;
	
	public string sfxName;
	
	// for animate indicator
	protected LevelMap levelMap;
	
	/// <summary>
	/// The zone index is taken from SharedData in Awake, which replaces any value set in the
	/// inspector.
	/// </summary>
	protected void Awake () {
		zoneIndex = SharedData.selectedZoneIndex;	
	}

	protected void Start () {
		levelMap = gameObject.GetComponent<LevelMap>();
		
		ZoneStatus currentZone = SharedData.currentPlayer.zoneStatusList[zoneIndex];
		
		// For a zone that is already passed, the cleared sprite is shown without animation and
		// this component removes itself.
		if(currentZone.isPassed)
		{
			indicatingAnimatedSprite.gameObject.active = false;
			indicatingSprite.gameObject.active = true;
			TK2DUtility.sharedInstance.changeSprite(indicatingSprite, clearSpriteName);
			
			// do not animate this
			Destroy(this);
		}
		else
		{
			// The first clear of the required level marks the zone passed, unlocks the next one and
			// saves before the animation plays, so the clear is kept even if the animation is
			// interrupted.
			if(currentZone.levelStatusList[this.requiredLevel].isPassed)
			{
				levelMap.setInputEnable(false);
				
				currentZone.isPassed = true;
				
				// The next zone is unlocked, capped at the last zone, so clearing the final zone
				// leaves the index on itself.
				int zoneIndexMax = SharedData.currentPlayer.zoneStatusList.Count - 1;
				SharedData.currentPlayer.latestZoneIndex = Mathf.Min(zoneIndexMax, zoneIndex + 1);
				
				SharedData.savePlayer(SharedData.currentPlayer);

				StartCoroutine(zonePassAnimation());
			}
		}
		
		Utility.loadSFX(sfxName);
	}
	
	protected IEnumerator zonePassAnimation()
	{
		indicatingAnimatedSprite.gameObject.active = false;
		indicatingSprite.gameObject.active = true;
		
		yield return new WaitForSeconds(1);
		
		levelMap.focusOnLevel(requiredLevel);
		
		yield return new WaitForSeconds(1);
		
		Utility.playOneShot(sfxName);
		iTween.ShakePosition(indicatingSprite.gameObject, new Vector3(0.03f, 0.03f, 0), 3);
		
		yield return new WaitForSeconds(2);
		
		TK2DUtility.sharedInstance.changeSprite(indicatingSprite, clearSpriteName);
		
		yield return new WaitForSeconds(1);
		
		// open story scene
		StoryScene.prefabName = SharedData.getCharacterSetting(SharedData.currentPlayer.career).prefix
				+ SharedData.zoneSettings[zoneIndex].prefix
				+ "StoryEnd";
		StoryScene.onFinish += onStorySceneFinish;
		NavigationController.sharedInstance.goScene("StoryScene");
	}
	
	// do stuffs after zone passed
	protected void onStorySceneFinish()
	{
		StoryScene.onFinish -= onStorySceneFinish;
		NavigationController.sharedInstance.popScene();
	}
}
