/*
 * Runs the character screen: a status bar of the player's level, HP, money, cash and combat
 * attributes, plus tag buttons that switch between panels, plus a scripted inventory tutorial on
 * the first visit. Taps reach onHTOTapped, which routes tag buttons through selectTag and
 * displayPanel. setUIEnabled turns those controls and the tap subscription on or off together and
 * tells listeners through onUIEnabledChange. The tutorial is a bool enumerator advanced one step
 * per tap by onTutorialHTOTapped, while isTutorial blocks every re-enable so only the buttons it
 * turns on respond. previewGameUnit recolors the stats to show what equipping a unit would gain or
 * lose.
 */
using UnityEngine;

public class CharacterStatus : MonoBehaviour 
{
    public delegate void OnUIEnabledChange(bool isEnabled);
    public OnUIEnabledChange onUIEnabledChange;
	/// <summary>
	/// Set in Awake to the most recently woken instance.
	/// </summary>
	public static CharacterStatus sharedInstance;

    public Player player;

    public const int PanelMode_Status = 0;
    public const int PanelMode_Manage = 1;
    public const int PanelMode_Skill = 2;

    private int panelMode;
    public GameObject [] panels;

    public SpriteHTOButton[] tagButtons;

    public HTOButton backButton;
    public HTOButton getPointButton;

    public Dialog dialog;
	
    protected int currentTagIndex;
    public System.Collections.Generic.List<HTOButton> otherButtons;

    protected bool isUIEnabled = true;
	public GameObject tip;
	public Vector3[] tipPoss;
    protected bool isTutorial;
    /// <summary>
    /// Index into tipPoss of the shown tip; it starts at -1 so the first tip step moves it to 0.
    /// </summary>
    protected int tutorialState = -1;
    protected ScrollSelectPanel managePanel;
    protected System.Collections.IEnumerator tutorialSteps;
    protected HitTestObject tutorialHTO;

    public tk2dTextMesh levelText;
    public tk2dTextMesh hpText;
    public tk2dTextMesh moneyText;
    public tk2dTextMesh cashText;
    public tk2dTextMesh[] attrTexts;
    protected Color statusBarTextColor;

    /// <summary>
    /// Read once in Start to open a panel other than status; it is reset to -1 after use, and
    /// values of 0 or less leave the status panel showing.
    /// </summary>
    public static int targetPanelIndex = -1;

    protected void Awake(){
        sharedInstance = this;
        player = SharedData.currentPlayer;

        // Captured before previewGameUnit recolors anything, so it holds the neutral color that
        // zero differences return to.
        statusBarTextColor = attrTexts[0].color;
        GameDelegate.onTapPointReceived += onTapPointReceived;
    }

    protected void onTapPointReceived(){
        updateStatus();
    }
    protected void Start()
    {
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
        GetGPPanel.onFinish += onGetSCGPPanelFinish;
        GetGPPanel.onPurchased += onSCGPPurchased;
        SharedData.updateAvailableItem();

        // panelMode starts at 0, so only the status panel stays active.
        for (int i = 0; i < panels.Length; i++) {
            if (i != panelMode) {
                panels[i].SetActiveRecursively(false);
            }
        }
        if (targetPanelIndex > 0) {
            displayPanel(targetPanelIndex);
            targetPanelIndex = -1;
        } else {
            updateTagButton(0);
        }

        updateStatus();

        Utility.playMusic("selection", true);

        // The tutorial starts after the regular setup, so its setUIEnabled(false) overrides the
        // controls enabled above.
        if (!SharedData.currentPlayer.isInventoryTutorialCompleted) {
            startTutorial();
        }
    }

    protected void OnDestroy(){
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onTutorialHTOTapped;
        GameDelegate.onTapPointReceived -= onTapPointReceived;
        GetGPPanel.onPurchased -= onSCGPPurchased;
        GetGPPanel.onFinish -= onGetSCGPPanelFinish;
    }

    protected void onHTOTapped(HitTestObject targetHTO){
        switch (targetHTO.name) {
        case "status btn":
            selectTag(0);            
            break;
        // Tag names are offset by one from selectTag indices: "tag 0" selects 1 and "tag 1"
        // selects 2.
        case "tag 0":
            selectTag(1);
            break;
        case "tag 1":
            selectTag(2);
            break;
        case "back btn":
            SharedData.savePlayer(SharedData.currentPlayer);
            NavigationController.sharedInstance.popScene();
            break;
        case "get gp":
            // Controls stay off while the purchase panel is open; onGetSCGPPanelFinish turns them
            // back on.
            setUIEnabled(false);
            GetSCGPPanel.Show();
            break;
        }
    }
    public void selectTag(int index){
        switch (index) {
        case 0:
            displayPanel(PanelMode_Status);
            previewGameUnit(null);
            break;
        case 1:
            displayPanel(PanelMode_Manage);
            break;
        case 2:
            displayPanel(PanelMode_Manage);
            break;
        }
        updateTagButton(index);
    }

    public void displayPanel(int mode) {
        // Choosing the open panel again does nothing, so the tag highlight is left unchanged.
        if (panelMode == mode) {
            return;
        }
        panels[panelMode].SetActiveRecursively(false);
        panels[mode].SetActiveRecursively(true);
        // panelMode still holds the old mode here and is updated last, so this check can see where
        // the switch comes from. Switching to the skill panel clears the highlight with index -1.
        if (mode == PanelMode_Skill) {
            updateTagButton(-1);

        } else if (mode == PanelMode_Manage && panelMode == PanelMode_Status) {
            updateTagButton(1);
        }
        
        panelMode = mode;
    }

    public void updateTagButton(int index) {
        currentTagIndex = index;
        updateTagButton();
    }
    public void updateTagButton() {
        for (int i = 0;i < tagButtons.Length; i++) {
            // The current tag is drawn with the "6b" sprite and disabled so it can't be tapped
            // again; with index -1 every tag is enabled.
            if (i == currentTagIndex) {
                tagButtons[i].enabled = false;
                TK2DUtility.sharedInstance.changeSprite(tagButtons[i].sprite, "itemEP_ui_6b");
            } else {
                tagButtons[i].enabled = true;
                TK2DUtility.sharedInstance.changeSprite(tagButtons[i].sprite, "itemEP_ui_6");
            }
        }
    }
    public void setUIEnabled(bool isEnabled) {
        // While the tutorial runs, any request to enable is ignored, so only buttons that the
        // tutorial steps enable directly respond.
        if (isTutorial && isEnabled) {
            return;
        }

        isUIEnabled = isEnabled;
        getPointButton.enabled = isEnabled;

        // Removing before adding keeps repeated calls from stacking extra subscriptions of
        // onHTOTapped.
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onHTOTapped;

        if (isUIEnabled) {
            DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onHTOTapped;
            // Re-enabling goes through updateTagButton, so the current tag stays disabled.
            updateTagButton();
        } else {
            foreach (HTOButton button in tagButtons) {
                button.enabled = false;
            }
        }

        foreach (HTOButton button in otherButtons) {
            button.enabled = isUIEnabled;
        }
        // A manage panel that has gone no longer listens, so there may be no listener left.
        if (onUIEnabledChange != null) {
            onUIEnabledChange(isEnabled);
        }
    }
    
    protected void startTutorial() {
        isTutorial = true;
        Player player = SharedData.currentPlayer;
        // Takes the first weapon from the returned bag list, or else the weapon equipped in slot
        // 0, and adds it to availableGameUnits.
        System.Collections.Generic.List<GameUnit> weaponGameUnits = player.getInBagGameUnits(GameUnitType.Weapon);
        GameUnit prevWeapon = null;
        if (weaponGameUnits.Count > 0) {
            prevWeapon = weaponGameUnits[0];
            weaponGameUnits.Remove(prevWeapon);
        } else if (player.equipedGameUnits[0] != null) {
            prevWeapon = player.equipedGameUnits[0];
            player.equipedGameUnits[0] = null;
        }
        if (prevWeapon != null) {
            player.availableGameUnits.Add(prevWeapon);
        }
        
        managePanel = panels[PanelMode_Manage].GetComponent<ScrollSelectPanel>();
        // Regular tap handling is turned off; from here taps reach only onTutorialHTOTapped.
        setUIEnabled(false);
        DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onTutorialHTOTapped;

        tutorialSteps = getTutorialSteps().GetEnumerator();
        // The first step runs up to its first yield and shows the dialog before tutorialHTO is
        // read, so the still-null tapped object is never touched.
        nextTutorialState();
    }

    protected void onTutorialHTOTapped(HitTestObject btn) {
        tutorialHTO = btn;
        // Every tap advances the steps by one, whatever was tapped; a step waiting for a
        // particular name just yields false again.
        nextTutorialState();
    }

    /// <summary>
    /// Yielding false waits for the next tap; yielding true also advances the tip. The six true
    /// yields take tutorialState through 0 to 5 in order.
    /// </summary>
    protected System.Collections.Generic.IEnumerable<bool> getTutorialSteps(){
		dialog.showDialog("Tutorial", "Lets get a new weapon to whack enemies harder!");
		dialog.hideNoButton();
		
        yield return false;
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
		
		tagButtons[2].enabled = true;
        yield return true; //tip: tag2
		
		while (tutorialHTO.name != "tag 1") {
			yield return false;
		}
		displayPanel(PanelMode_Manage);
		// Highlights tag 2 and then disables every tag, so the player can only follow the manage
		// panel prompts.
		updateTagButton(2);
        foreach (HTOButton btn in tagButtons) {
            btn.enabled = false;
        }

		managePanel.selectTag("tag 1");
        setUIEnabled(false);

        yield return true; //tip: equi btn
		
		while (tutorialHTO.name != "manage btn 1") {
			yield return false;
		}
		
		Utility.playOneShot("button");
        managePanel.showBuyPanel();
		// The buy panel's no button is disabled, so the purchase can only be confirmed.
		managePanel.buyPanel.normalItemDialog.noButton.enabled = false;
        yield return true; //tip: buy yes
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
        // The next time this dialog is shown, onTutoDialogShow disables its no button.
        dialog.onDialogShow += onTutoDialogShow;
        
        yield return true;//tip: buy msg yes
		
		while (tutorialHTO.name != "dialog yes button") {
			yield return false;
		}
        backButton.enabled = true;
        yield return true;// back
		
		while (tutorialHTO.name != "back btn") {
			yield return false;
		}
        SharedData.currentPlayer.isInventoryTutorialCompleted = true;
        SharedData.savePlayer(SharedData.currentPlayer);
		// The tap is forwarded to the regular handler, which saves the player again and pops the
		// scene.
		onHTOTapped(tutorialHTO);
		yield return true;
	}
	
	protected void nextTutorialState(){
		// Once the steps are exhausted, further taps do nothing.
		if (!tutorialSteps.MoveNext()) {
			return;
		}
		if (!(bool)tutorialSteps.Current) {
			return;
		}
		tutorialState ++;
		
		// Example: the first true yield makes tutorialState 0 and places the tip at tipPoss[0]; a
		// state past the end of the array hides the tip.
		if (tutorialState >= 0 && tutorialState < tipPoss.Length) {
			tip.SetActiveRecursively(true);
			tip.transform.position = tipPoss[tutorialState];
		} else {
			tip.SetActiveRecursively(false);
		}
	}
	
    protected void onTutoDialogShow() {
        // Removes itself, so only the first showing after subscription is changed.
        dialog.onDialogShow -= onTutoDialogShow;
        dialog.noButton.enabled = false;
    }

    public void updateStatus() {
        levelText.text = player.levelName;
        levelText.Commit();

        hpText.text = "" + (int)player.getAttribute(AttributeIndex.HP);
        hpText.Commit();

        moneyText.text = "" + player.money;
        moneyText.Commit();

        cashText.text = "" + GlobalStatus.sharedInstance.cash;
        cashText.Commit();
        
		// Rewrites HP, damage and defense with zero difference and the neutral color; the lines
		// after it then replace the damage and defense texts with values not cast to int.
		previewGameUnit(null);

        attrTexts[0].text = "" + player.getAttribute(AttributeIndex.Damage);
        attrTexts[0].Commit();

        attrTexts[1].text = "" + player.getAttribute(AttributeIndex.Defense);
        attrTexts[1].Commit();
	}
    
    public void previewGameUnit(GameUnit gameUnit) {
        int hpPreview = 0;
        int damagePreview = 0;
        int defensePreview = 0;
		// Items never preview a change; any other unit is compared with whatever is equipped in
		// the slot for its type.
		if (gameUnit != null && gameUnit.definition.type != GameUnitType.Item) {
			GameUnit prevGameUnit = player.equipedGameUnits[player.findSlotForType(gameUnit.definition.type)];
			if (prevGameUnit != null) {
                hpPreview = (int)prevGameUnit.getAttribute().hp;
                damagePreview = (int)prevGameUnit.getAttribute().damage;
                defensePreview = (int)prevGameUnit.getAttribute().defense;
			}
            // The difference is candidate minus equipped, and an empty slot counts as zero.
            // Example: equipped damage 10 and candidate 14 give damagePreview 4, shown in green as
            // the player's damage plus 4.
            hpPreview = (int)gameUnit.getAttribute().hp - hpPreview;
            damagePreview = (int)gameUnit.getAttribute().damage - damagePreview;
            defensePreview = (int)gameUnit.getAttribute().defense - defensePreview;
			
		}

        // Zero shows the neutral color, a gain green and a loss red; the same rule applies to all
        // three stats.
        if (hpPreview == 0) {
            hpText.color = statusBarTextColor;
        } else if (hpPreview > 0) {
            hpText.color = Color.green;
        } else {
            hpText.color = Color.red;
        }
        hpText.text = "" + ((int)player.getAttribute(AttributeIndex.HP) + hpPreview);
        hpText.Commit();

        if (damagePreview == 0) {
            attrTexts[0].color = statusBarTextColor;
        } else if (damagePreview > 0) {
            attrTexts[0].color = Color.green;
        } else {
            attrTexts[0].color = Color.red;
        }
        attrTexts[0].text = "" + ((int)player.getAttribute(AttributeIndex.Damage) + damagePreview);
        attrTexts[0].Commit();

        if (defensePreview == 0) {
            attrTexts[1].color = statusBarTextColor;
        } else if (defensePreview > 0) {
            attrTexts[1].color = Color.green;
        } else {
            attrTexts[1].color = Color.red;
        }
        attrTexts[1].text = "" + ((int)player.getAttribute(AttributeIndex.Defense) + defensePreview);
        attrTexts[1].Commit();
    }

    /// <summary>
    /// Refreshes the status bar after a purchase event from GetGPPanel.
    /// </summary>
    protected void onSCGPPurchased() {
        updateStatus();
    }
    protected void onGetSCGPPanelFinish() {
        setUIEnabled(true);
    }
}
