/*
 * Lets the player pick a career from a scrolling row of character sprites, then creates and saves
 * a new player and starts its story. initCharacterSprites takes a focused look from sprite 0 and
 * an unfocused look from sprite 1, then places one sprite and one snap point per career. Each
 * scroll movement calls didScrollBarMove, which blends every sprite between those two looks by its
 * distance from the scroll position. It then lets updateInfo make the nearest career the target.
 * Arrow taps scroll to a neighbouring snap point, and the ok tap acts on whichever career
 * updateInfo last chose.
 */
using System.Collections.Generic;
using UnityEngine;

public class CareerSelection : MonoBehaviour 
{
    /// <summary>
    /// Besides its reset to None during setup, this is set only in updateInfo, so it follows the
    /// nearest snap point rather than the last career requested.
    /// </summary>
    private CareerIndex targetCareer;
	
	public List<tk2dSprite> characterSprites;
	public ScrollBar scrollBar;
	public tk2dTextMesh characterName;
    public tk2dTextMesh characterDescription;

    /// <summary>
    /// World x of sprite 1, used as the spacing between careers; the snap points and the blend
    /// distance are derived from it.
    /// </summary>
    private float diffX;
    private float initY;
    private float finalY;
    private float initZ;
    private float finalZ;
    private Vector3 initScale;
    private Vector3 finalScale;
    private Color initColor;
    private Color finalColor;
    private float spriteFocusAnimationDiffX;

    public HTOButton okButton;
    public tk2dTextMesh okButtonText;

	private void Start ()
    {
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onUITapped;	
		
		initCharacterSprites();
        Utility.playMusic("selection", true);

        // Layout and targetCareer already exist after initCharacterSprites, so this only scrolls
        // to Hammer without animation.
        setSelectedCharaterAnimated(CareerIndex.Hammer, false);
	}
	
	private void Update(){
	
	}

    private void onUITapped(HitTestObject targetHTO)
    {
		switch (targetHTO.name) {
			case "arrow left":
                moveSelectedCharaterAnimated(-1, true);
				break;
			case "arrow right":
                moveSelectedCharaterAnimated(1, true);
				break;
        case "ok btn":
            // A locked career keeps its button, labelled "Locked", and the tap is ignored here.
            if (GlobalStatus.isCareerLocked(targetCareer)) {
                return;
            }
            Player player = new Player(targetCareer);
            SharedData.setCurrentPlayer(player);
            player.saveIndex = SharedData.currentSaveIndex;
            SharedData.savePlayer(player);
            GlobalStatus.sharedInstance.latestSaveIndex = SharedData.currentSaveIndex;
            GlobalStatus.Save();

			SharedData.selectedZoneIndex = 0;
            SharedData.selectedLevelIndex = 0; //start from first stage

            StoryScene.prefabName = SharedData.getCharacterSetting(player.career).prefix + "Story";
            // StoryScene.onFinish is static, so the handler removes itself when it runs.
            StoryScene.onFinish += onStorySceneFinish;
			NavigationController.sharedInstance.goScene("StoryScene");
			break;
		case "back btn":
			NavigationController.sharedInstance.popScene();
			break;
		}
	}
	
	protected void onStorySceneFinish(){	
		StoryScene.onFinish -= onStorySceneFinish;
		
		//push zone world map and the level directly
		NavigationController.sharedInstance.pushSceneName("WorldMap");
		NavigationController.sharedInstance.pushSceneName(SharedData.getZoneSceneName());
		
		NavigationController.sharedInstance.goScene(SharedData.getLevelSceneName());
	}
	
	private void initCharacterSprites(){
		// Sprite 0 supplies the focused y, z, scale and color, and sprite 1 the unfocused ones;
		// the y values are stored relative to the scroll content.
		diffX = characterSprites[1].transform.position.x;
		initY = characterSprites[1].transform.position.y - scrollBar.content.position.y;
        finalY = characterSprites[0].transform.position.y - scrollBar.content.position.y;
        initZ = characterSprites[1].transform.position.z;
        finalZ = characterSprites[0].transform.position.z;
        initScale = characterSprites[1].scale;
        finalScale = characterSprites[0].scale;
        initColor = characterSprites[1].color;
        finalColor = characterSprites[0].color;
		List<CareerIndex> careerIndexes = Player.careerIndexes;
		// The content is one frame wide plus one spacing per extra career. Example: 4 careers and
		// diffX 100 give width frame.width + 300 and snap points at x 0, -100, -200, -300.
		scrollBar.contentSize = new Vector2(scrollBar.frame.width + (careerIndexes.Count - 1) * diffX, scrollBar.frame.height);
		scrollBar.snapPoints = new List<Vector3>();
		for (int i = 0;i < careerIndexes.Count;i++) {
			scrollBar.snapPoints.Add(new Vector3(i * -diffX, 0, 0));
		}
		scrollBar.snapDistantThreshold = diffX * 2;
		scrollBar.snapSpeedThreshold = 0.5f;
		scrollBar.didScrollBarMove += didScrollBarMove;
		

		for (int i = 0;i < careerIndexes.Count; i++) {
			CareerIndex careerIndex = careerIndexes[i];
			CharacterSetting.CharacterSettingProperty setting = SharedData.getCharacterSetting(careerIndex);
			tk2dSprite sprite;
			// Careers beyond the prepared sprites get clones of sprite 1, so characterSprites
			// holds a sprite for every career, in career order.
			if (i >= characterSprites.Count) {

				sprite = (tk2dSprite)Instantiate(characterSprites[1]);
				characterSprites.Add(sprite);
			} else {
                sprite = characterSprites[i];
			}
            sprite.transform.parent = scrollBar.content;
            TK2DUtility.sharedInstance.changeSprite(sprite, setting.spriteName);
			sprite.transform.localPosition = scrollBar.toLocalPos(new Vector3(i * diffX, 0, 0));
		}
		
        // Reset so updateInfo cannot return early, which makes it fill in the name, description
        // and button text the first time.
        targetCareer = CareerIndex.None;
        updateInfo();
        spriteFocusAnimationDiffX = diffX * 2;
		// Applies the focus blend once before any scrolling happens.
		didScrollBarMove(scrollBar);
	}
	
    private void didScrollBarMove(ScrollBar scrollBar){ 
        Vector3 localContentPos = scrollBar.localContentPos();
        // Fractional index of the career under the view. Example: diffX 100 and content x -150
        // give focusRatio 1.5. Sprite 1 then gets ratio 0.5*100/200 = 0.25, mostly the focused
        // look. Sprite 3 gets 0.75, and sprite 4 gets 1.25, so it falls back to the plain
        // unfocused look.
        float focusRatio = -localContentPos.x / diffX;
        List<CareerIndex> careerIndexes = Player.careerIndexes;
        for (int i = 0; i < careerIndexes.Count; i++) {
            float ratio = Mathf.Abs(focusRatio - i) * diffX / spriteFocusAnimationDiffX;
            if (ratio <= 1) {
                characterSprites[i].scale = Vector3.Lerp(finalScale, initScale, ratio);
                characterSprites[i].color = Color.Lerp(finalColor, initColor, ratio);
                Vector3 localPos = characterSprites[i].transform.localPosition;
                localPos.y = Mathf.Lerp(finalY, initY, ratio);
                localPos.z = Mathf.Lerp(finalZ, initZ, ratio);
                characterSprites[i].transform.localPosition = localPos;
            } else {
                characterSprites[i].scale = initScale;
                characterSprites[i].color = initColor;

                Vector3 localPos = characterSprites[i].transform.localPosition;
                localPos.y = initY;
                localPos.z = initZ;
                characterSprites[i].transform.localPosition = localPos;
            }
        }
        updateInfo();
    }
	
	private void moveSelectedCharaterAnimated(int relativeIndex, bool animated){
		List<CareerIndex> careerIndexes = Player.careerIndexes;
		// Mathf.Repeat wraps around the list. Example: 4 careers, current index 0 and
		// relativeIndex -1 give Repeat(-1, 4) = 3, the last career.
		CareerIndex index = careerIndexes[(int)Mathf.Repeat(careerIndexes.IndexOf(targetCareer) + relativeIndex, careerIndexes.Count)];
		setSelectedCharaterAnimated(index, animated);
	}
	
	private void setSelectedCharaterAnimated(CareerIndex index, bool animated){
		// Asking for the current career does nothing. Otherwise the bar scrolls to that career's
		// snap point, and targetCareer follows later through updateInfo.
		if (targetCareer == index) {
			return;			
		}
		scrollBar.setTargetScrollPosAnimated(scrollBar.snapPoints[Player.careerIndexes.IndexOf(index)], animated);
    }
	private void updateInfo(){
		// The nearest snap point index doubles as the career index, because the snap points were
		// added in career list order.
		CareerIndex index = Player.careerIndexes[scrollBar.findNearestSnapPointIndex()];
		if (targetCareer == index) {
            return;
        }
        targetCareer = index;
		CharacterSetting.CharacterSettingProperty setting = SharedData.getCharacterSetting(targetCareer);
        
		characterName.text = setting.name;
		characterName.Commit();
		// The description is wrapped by TextUtils.WordWrap with a width argument of 40.
		characterDescription.text = TextUtils.WordWrap(setting.description, 40);
		characterDescription.Commit();
        // Locked careers only change the label; the ok tap handler is what refuses them.
        if (GlobalStatus.isCareerLocked(targetCareer)) {
            okButtonText.text = "Locked";
            okButtonText.Commit();
        } else {
            okButton.enabled = true;
            okButtonText.text = "Choose";
            okButtonText.Commit();
        }
	}
}
