/*
 * Runs an inventory and shop screen: it lists the player's game units from the bag or the shop,
 * filtered by one unit type, in pages of four inside a scroll bar, and shows a highlight, a
 * description area and action buttons (Sell, Equip, Unequip, Buy) for the selected unit. Taps
 * arrive through DefaultUIGestureRecognizer.onHTOTapped into onUITapped, which routes each tap by
 * the prefix of the hit-test object's name. The setters of tagType, selectedGameUnitType and
 * selectedGameUnit trigger redraws in a chain: a type change rebuilds the list, and a unit change
 * redraws the highlight, the description, the buttons and the owner's preview. Other code can
 * preset the view through the static target fields, which OnEnable applies and then clears.
 * Equipping a unit of type Item enters a temporary slot-picking mode, whose extra hit-test objects
 * and icons stay in place until cancelSelectGameUnitSlot removes them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollSelectPanel : MonoBehaviour {
	public enum TagType {
		Bag,
		Shop,
		None
	}
	
	public enum SelectionType {
		GameUnit,
		Skill,
		None
	}
	

	
	/// <summary>
	/// Starts as None, so the first assignment of Bag passes the setter's equality guard and builds
	/// the scroll list.
	/// </summary>
	private TagType _tagType = TagType.None;
	private GameUnitType _selectedGameUnitType = GameUnitType.None;
	
	protected CharacterStatus owner;
	protected Player player;
	
	public Dialog dialog;
	
	/// <summary>
	/// Set at the end of Start. OnEnable returns early while this is false, because Unity calls
	/// OnEnable before Start on first activation, when owner and player are still unassigned.
	/// </summary>
	protected bool isInited;
	

	private bool isQuitting;
	
	/// <summary>
	/// Holds the last value passed to setUIEnabled.
	/// </summary>
	private bool isUIEnabled = true;
	
	//connection with scroll bar
	public ScrollBar scrollBar;
	
	// if there is no element in the scroll. display "none" on scroll frame
	public GameObject emptyLabel;
	
	// preview window
	public tk2dSprite itemIcon;
	public tk2dSprite priceIcon;
	public tk2dSprite[] attributeIcons;
	public tk2dTextMesh[] attributes;
	
	
	public tk2dTextMesh itemName;
	public tk2dTextMesh description;
	public tk2dTextMesh price;
	
	/// <summary>
	/// Holds every TagType value in declaration order (Bag, Shop, None). This lets the number in a
	/// "tag N" button name index it directly: "tag 1" gives Shop.
	/// </summary>
	static public List<TagType> tagTypes = new List<TagType>((TagType[])System.Enum.GetValues(typeof(TagType)));
	
	/// <summary>
	/// These static target fields are set from outside before the panel is enabled. OnEnable
	/// applies each one that is not None and resets it, so each request takes effect once.
	/// </summary>
	static public TagType targetTagType = TagType.None;
	static public GameUnitType targetGameUnitType = GameUnitType.None;
	
	/// <summary>
	/// selectionPositions, selectionSpriteNames and selectionShowParitcle are parallel arrays
	/// indexed by the mode passed to showSelectionIn. Mode 0 is an equipment slot: sprite at the
	/// origin, with the particle. Mode 1 is a scroll item: sprite 0.1 lower, without the particle.
	/// </summary>
	static public Vector3[] selectionPositions = new Vector3[] {
		new Vector3(0, 0, 0.01f), 
		new Vector3(0, -0.1f, 0.01f)
	};
	static public string[] selectionSpriteNames = new string[] {"itemEP_icon_0a", "itemEP_ui_17"};
	static public bool[] selectionShowParitcle = new bool[] {true, false};
	
	/// <summary>
	/// Not initialised, so it starts as GameUnit, the first enum member. updateScrollBar therefore
	/// lists units before any equipment tap sets it.
	/// </summary>
	private SelectionType _selectionType;
	
	private GameUnit _selectedGameUnit;

	public BuyPanel buyPanel;
	
	/// <summary>
	/// Keeps the just-bought unit across the "Equip now?" dialog, because selectedGameUnit is
	/// cleared right after the purchase.
	/// </summary>
	protected GameUnit broughtItem;
	
	//for select game unit slot
	public GameObject selectGameUnitSlotIcon;
	/// <summary>
	/// This field and the two lists below are non-null only between askForGameUnitSlot and
	/// cancelSelectGameUnitSlot.
	/// </summary>
	protected HitTestObject cancelSelectGameUnitSlotBtn;
	protected List<HitTestObject> selectGameUnitSlotBtns;
	protected List<GameObject> selectGameUnitSlotIcons;
	
	public List<HTOButton> otherButtons;
	
	public GameObject[] btns;
	public tk2dTextMesh[] btnTexts;
	public List<HTOButton> gameUnitTypeButtons;
	/// <summary>
	/// Indexed by the typeIndex of each significant attribute entry in updateDialog, so that index
	/// must be 0, 1 or 2.
	/// </summary>
	static public string[] gameUnitTypeIconSpriteName = new string[] {"itemEP_ui_29", "itemEP_ui_3", "itemEP_ui_4"};
	
	
	
	/// <summary>
	/// Caches the owner and the player, subscribes to taps, scroll moves and UI-enable changes, and
	/// draws the equipment slots. The scroll list itself is built later by the tagType and
	/// selectedGameUnitType setters.
	/// </summary>
	protected void Start() {
		owner = CharacterStatus.sharedInstance;
		
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onUITapped;
		
		scrollBar.addGestureRecognizer("ScrollSelectPanel_Scroll");
		scrollBar.didScrollBarMove += didScrollBarMove;
		
		player = SharedData.currentPlayer;
		
		dialog.transform.position = new Vector3(0, 0, -1);
		
		// Needs player, which is assigned just above.
		updateEquipment();
		
		// Reading selectIcon creates the sprite on first use. Hiding it at once keeps it off
		// screen until there is a selection.
		selectIcon.gameObject.SetActiveRecursively(false);
		
		owner.onUIEnabledChange += setUIEnabled;
		
		isInited = true;
	}
	protected void OnApplicationQuit() {
		isQuitting = true;
	}
	
	protected void OnEnable() {
		
		if(!isInited)
			return;
		// The pending unit type is applied before the tag, so the tag setter's rebuild already
		// uses it. owner.selectTag gets the tag index plus one: Bag gives 1, which matches the
		// selectTag(1) call for Bag in selectEquipmentItem.
		if(targetGameUnitType != GameUnitType.None) {
			selectedGameUnitType = targetGameUnitType;
			targetGameUnitType = GameUnitType.None;
		}
		if(targetTagType != TagType.None) {
			tagType = targetTagType;
			owner.selectTag((int)targetTagType + 1);
			targetTagType = TagType.None;
		}
		
		// On the first open these defaults choose Bag and Weapon. Each setter rebuilds the list
		// only if its value actually changes.
		if(tagType == TagType.None)
			tagType = TagType.Bag;
		if(selectedGameUnitType == GameUnitType.None)
			selectedGameUnitType = GameUnitType.Weapon;

		updateDialog();
		
		updateDialogButton();
	}

	protected void OnDisable() {
		if(isQuitting) return;
	}
		
	/// <summary>
	/// Removes both tap handlers. In C#, removing a delegate that was never added does nothing, so
	/// this runs safely whether or not slot picking is active.
	/// </summary>
	protected void OnDestroy() {
	
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onUITapped;
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onSelectGameUnitSlotUITapped;
		if(owner != null) {
			owner.onUIEnabledChange -= setUIEnabled;
		}
	}
	
	/// <summary>
	/// Each select method returns true when the name matched, which stops the chain. Equipment-slot
	/// and tag taps are handled even while this panel's GameObject is inactive. All checks after
	/// the active test need the panel to be visible.
	/// </summary>
	private void onUITapped(HitTestObject targetHTO) {
		if(selectEquipmentItem(targetHTO.name)) return;
		
		if(selectTag(targetHTO.name)) return;
		
		if(!gameObject.active) return;
		
		if(selectTypeButton(targetHTO.name)) return;
		
		if(selectScrollItem(targetHTO.name)) return;
		
		if(selectManageButton(targetHTO.name)) return;
		
		switch(targetHTO.name) {
			// Pages by one frame width only when the scroll is idle, so taps during an animation
			// do not add up. The left arrow moves the content right, which shows the previous
			// page.
			case "scroll arrow left":
				if(scrollBar.getScrollState() == ScrollBar.ScrollState_None)
					scrollBar.setTargetScrollPosAnimated(scrollBar.localContentPos() + Vector3.right * scrollBar.frame.width, true);
				break;
			case "scroll arrow right":
				if(scrollBar.getScrollState() == ScrollBar.ScrollState_None)
					scrollBar.setTargetScrollPosAnimated(scrollBar.localContentPos() + Vector3.left * scrollBar.frame.width, true);
				break;
			case "test":
				player.money = 99999;
				break;
		}
	}
	
	
	
	/// <summary>
	/// Ignores an equal value. Otherwise it makes sure a unit type is chosen and rebuilds the list.
	/// It does not change selectedGameUnit; callers pick one afterwards.
	/// </summary>
	private TagType tagType {
		get {return _tagType;}
		set {
			if(_tagType == value) return;
			_tagType = value;
			
			if(selectedGameUnitType == GameUnitType.None) selectedGameUnitType = GameUnitType.Weapon;
			updateScrollBar();
		}
	}
	
	/// <summary>
	/// Expects names of the form "tag N". Substring(4) skips "tag ", and N indexes tagTypes. A
	/// suffix that is not a number makes Int32.Parse throw. After the switch, the first listed unit
	/// is selected, or null when the list is empty.
	/// </summary>
	public bool selectTag(string btnName) {
		if(!btnName.StartsWith("tag")) return false;
			
		int tagIndex = System.Int32.Parse(btnName.Substring(4));
		tagType = tagTypes[tagIndex];
		
		selectedGameUnit = (displayingGameUnitList.Count == 0) ? null : displayingGameUnitList[0];
		
		
		return true;
	}
		
	/// <summary>
	/// Leaving GameUnit also clears the unit type, which rebuilds the list through that setter.
	/// </summary>
	private SelectionType selectionType {
		get {return _selectionType;}
		set { 
			if(_selectionType == value) return;
			_selectionType = value;
			if(_selectionType != SelectionType.GameUnit) {
				selectedGameUnitType = GameUnitType.None;
			}
		}
	}
	
	private GameUnitType selectedGameUnitType {
		get {return _selectedGameUnitType;}
		set {
			// The order matters: updateScrollBar must rebuild displayingGameUnitList for the new
			// type before a unit of the old type is replaced by the first entry of the new list.
			if(_selectedGameUnitType == value) return;
			_selectedGameUnitType = value;
			updateScrollBar();
			updateGameUnitTypeButton();
			if(selectedGameUnit != null && selectedGameUnit.definition.type != _selectedGameUnitType) {
				if(displayingGameUnitList.Count == 0) selectedGameUnit = null;
				else selectedGameUnit = displayingGameUnitList[0];
			}
		}
	}
	
	/// <summary>
	/// Writes _selectedGameUnitType through the backing field, so selecting a unit of another type
	/// here neither rebuilds the list nor updates the type buttons. updateSelection also refreshes
	/// the action buttons.
	/// </summary>
	private GameUnit selectedGameUnit {
		get {return _selectedGameUnit;}
		set {
			if(_selectedGameUnit == value) return;
			_selectedGameUnit = value;
			if(_selectedGameUnit != null) {
				_selectedGameUnitType = _selectedGameUnit.definition.type;
			}
			updateSelection();
			updateDialog();
			owner.previewGameUnit(_selectedGameUnit);
		}
	}
	
	
	
	//=================================================
	// Scroll
	//
	//=================================================
	
	private bool selectScrollItem(string btnName) {
		// Names come from updateScrollBar as "scroll item N". Substring(12) skips "scroll item ",
		// and N indexes displayingGameUnitList. That list and the buttons are built in the same
		// order.
		if(!btnName.StartsWith("scroll item")) return false;
		
		
		int itemIndex = System.Int32.Parse(btnName.Substring(12));
		
		selectedGameUnit = displayingGameUnitList[itemIndex];
		
		return true;
	}
	
	
	
	
	//=================================================
	// Equip
	//
	//=================================================
	
	private bool selectEquipmentItem(string btnName) {
		int slotIndex = -1;
		if(btnName.StartsWith("equip weapon")) {
			selectionType = SelectionType.GameUnit;
			selectedGameUnitType = GameUnitType.Weapon;
			slotIndex = 0;
		}
		else if(btnName.StartsWith("equip armor")) {
			selectionType = SelectionType.GameUnit;
			selectedGameUnitType = GameUnitType.Armor;
			slotIndex = 1;
		}
		else if(btnName.StartsWith("equip item")) {
			selectionType = SelectionType.GameUnit;
			selectedGameUnitType = GameUnitType.Item;
			slotIndex = int.Parse(btnName.Substring(11)) + 2;
		}
		else
			return false;
		
		
		switch(selectionType) {
			case SelectionType.GameUnit:
				selectedGameUnit = player.equipedGameUnits[slotIndex];
				break;
		}
		
		// Switches the owner to manage mode on the Bag tag, then assigns the slot's unit again,
		// because the type and tag setters above may have replaced the selection with the first
		// listed unit. If nothing changed, the repeat assignment stops at the equality guard.
		if(selectionType != SelectionType.None) {
			owner.displayPanel(CharacterStatus.PanelMode_Manage);
			owner.selectTag(1);
			tagType = TagType.Bag;
			selectedGameUnit = player.equipedGameUnits[slotIndex];
		
			// The views are refreshed explicitly when this panel's object is not active.
			if(!gameObject.active) {
				updateDialog();
				updateScrollBar();
				updateSelection();
				updateDialogButton();
			}
		}
		
		return true;
	}
	/// <summary>
	/// "type button N": Substring(12) skips "type button ", and N indexes
	/// GameUnitDef.gameUnitTypes. The first unit of the new list is then selected, or null when the
	/// list is empty.
	/// </summary>
	protected bool selectTypeButton(string btnName) {
		if(btnName.StartsWith("type button")) {
			int typeIndex = System.Int32.Parse(btnName.Substring(12));
			
			selectedGameUnitType = GameUnitDef.gameUnitTypes[typeIndex];
			selectedGameUnit = (displayingGameUnitList.Count == 0) ? null : displayingGameUnitList[0];
			return true;
		}
	
		return false;
	}
	
	/// <summary>
	/// "manage btn N": Substring(11) skips "manage btn ". The action depends on the label text that
	/// updateDialogButton wrote, so the strings in the switch must match those labels exactly.
	/// selectedGameUnit is read before the switch, so a selection must exist; updateDialogButton
	/// hides both buttons when there is none.
	/// </summary>
	private bool selectManageButton(string btnName) {
		if(!btnName.StartsWith("manage btn")) return false;
		
		int btnIndex = System.Int32.Parse(btnName.Substring(11));
		
		int sellPrice = getSellPrice();
		
		bool selectedGameUnitPremium = selectedGameUnit.definition.premium;
		switch(btnTexts[btnIndex].text) {
		case "Upgrade":
			break;
		case "Sell":
			// The sale happens only in onSellDialogTapped, which also removes this subscription.
			dialog.showDialog("Sell", "Sell this item for " + sellPrice + (selectedGameUnitPremium?" gold pieces?":" stone coins?"));
			dialog.onDialogButtonTapped += onSellDialogTapped;
			break;
		case "Unequip":
			switch(selectionType) {
			case SelectionType.GameUnit:
				unequipCurrentItem();
				break;
			}
			// After unequipping, the unit is listed again, so the list and the highlight are
			// rebuilt.
			updateUIAfterGUChange();
			break;
		case "Equip":
			equipCurrentItem();
			break;
		case "Buy":
			showBuyPanel();
			Utility.playOneShot("button");
			break;
		}
		return true;
	}
	
	/// <summary>
	/// Returns 30% of the definition price, truncated: a price of 250 gives 75, and a price of 5
	/// gives 1 (from 1.5).
	/// </summary>
	public int getSellPrice() {
		return (int)(selectedGameUnit.definition.price * 0.3f);
	}
	
	public void onSellDialogTapped(Dialog sender, int index) {
		// Unsubscribes first, so one dialog tap can trigger at most one sale. Index 1 is the
		// confirming button.
		dialog.onDialogButtonTapped -= onSellDialogTapped;
		if(index == 1) {
			int sellPrice = getSellPrice();
			
			player.sellGameUnit(selectedGameUnit, sellPrice);
			updateUIAfterGUChange();
			owner.updateStatus();
		}
	}
	
	
	/// <summary>
	/// Disables the owner's UI while the buy panel is open. onBuyPanelDismiss or the follow-up
	/// equip dialog enables it again.
	/// </summary>
	public void showBuyPanel() {
		buyPanel.show(player, selectedGameUnit);
		buyPanel.onDismiss += onBuyPanelDismiss;
		
		owner.setUIEnabled(false);
	}
	
	/// <summary>
	/// Result 1 means a purchase: the player is saved, the UI is refreshed, and the player is
	/// offered to equip the unit if their level allows it. Result 2 opens GetSCGPPanel. Any other
	/// result enables the UI again.
	/// </summary>
	public void onBuyPanelDismiss(int result) {
		buyPanel.onDismiss -= onBuyPanelDismiss;
		
		bool isEquippable = false;
		if(result == 1) {
			player.buyGameUnit(selectedGameUnit);
			
			SharedData.savePlayer(player);
			owner.updateStatus();
			
			// The bought unit is kept in broughtItem, and the selection is cleared before
			// updateUIAfterGUChange rebuilds the list.
			broughtItem = selectedGameUnit;
			selectedGameUnit = null;
			updateUIAfterGUChange();
			
			// Uses the same level rule that updateDialogButton uses for the Equip button.
			if(player.level >= broughtItem.definition.getRequiredLevel())isEquippable = true ;
			
			if(isEquippable) {
				dialog.showDialog(string.Empty, "Equip now?");
				// The UI stays disabled until onAskEquipDialogTapped runs.
				dialog.onDialogButtonTapped += onAskEquipDialogTapped;
			}else{
				owner.setUIEnabled(true);
			}
		} else if(result == 2) {
			GetSCGPPanel.Show();
			
		} else {
			owner.setUIEnabled(true);
		}
		
		
	}
	
	/// <summary>
	/// Index 1 confirms: the bought unit is selected again and equipped. A unit of type Item starts
	/// slot picking instead. The UI is enabled in either case.
	/// </summary>
	protected void onAskEquipDialogTapped(Dialog sender, int index) {
		if(index == 1) {
			selectedGameUnit = broughtItem;
			equipCurrentItem();
		}
		dialog.onDialogButtonTapped -= onAskEquipDialogTapped;
		owner.setUIEnabled(true);
	}
	
	protected void unequipCurrentItem() {
		player.unequipGameUnit(selectedGameUnit);
		owner.updateStatus();
		// Previews the same unit again so the owner's display shows it as unequipped.
		owner.previewGameUnit(selectedGameUnit);
		Utility.playOneShot("unequip");
	}
	
	/// <summary>
	/// A unit of type Item needs the player to choose a slot, so it goes to askForGameUnitSlot. Any
	/// other unit is equipped directly, and the status, list and highlight are refreshed.
	/// </summary>
	protected void equipCurrentItem() {
		switch(selectionType) {
			case SelectionType.GameUnit:
				if(selectedGameUnitType == GameUnitType.Item) askForGameUnitSlot(GameUnitType.Item);
				else {
					player.equipGameUnit(selectedGameUnit);
					owner.updateStatus();
					updateUIAfterGUChange();
					Utility.playOneShot("equip");
				}
				break;
		}
	}
	
	/// <summary>
	/// Adds an HTOAll hit-test object named "cancelSelectGameUnitSlot" so that any tap outside a
	/// slot cancels. For each slot whose Player.slotTypes entry matches the type, it adds a circle
	/// of radius 0.15 over the equipment icon, named "GUS" plus the slot index, and a marker icon
	/// moved 0.2 along -z. onUITapped stays subscribed, so each tap during this mode also reaches
	/// it.
	/// </summary>
	protected void askForGameUnitSlot(GameUnitType type) {
		cancelSelectGameUnitSlotBtn = new HTOAll();
		cancelSelectGameUnitSlotBtn.name = "cancelSelectGameUnitSlot";
		DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(cancelSelectGameUnitSlotBtn);
			
		selectGameUnitSlotBtns = new List<HitTestObject>();
		selectGameUnitSlotIcons = new List<GameObject>();
		for(int i = 0;i < Player.slotTypes.Length;i++) {
			if(Player.slotTypes[i] == type) {
				Transform targetPos = equipmentPanel.itemIcons[i].transform;
				HitTestObject targetHTO = new HTO3DCircle(targetPos, Vector3.zero, 0.15f);
				targetHTO.name = "GUS" + i;
				DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(targetHTO);
				selectGameUnitSlotBtns.Add(targetHTO);
				//mount selection indication
				GameObject iconInstanace = (GameObject)Object.Instantiate(selectGameUnitSlotIcon);
				iconInstanace.transform.position = targetPos.position + Vector3.back * 0.2f; 
				selectGameUnitSlotIcons.Add(iconInstanace);
				
			}
		}
			
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onSelectGameUnitSlotUITapped;
	}
	
	protected void onSelectGameUnitSlotUITapped(HitTestObject targetHTO) {
		// Substring(3) strips "GUS", leaving the slot index that player.equipGameUnit uses. The
		// mode is closed before the list is redrawn.
		if(targetHTO.name.StartsWith("GUS")) {
			int slotIndex = int.Parse(targetHTO.name.Substring(3));
			player.equipGameUnit(selectedGameUnit, slotIndex);
			owner.updateStatus();
			cancelSelectGameUnitSlot();
			Utility.playOneShot("equip");
			updateUIAfterGUChange();
		}else{
			switch(targetHTO.name) {
				case "cancelSelectGameUnitSlot":
					cancelSelectGameUnitSlot();
					// Cancelling outside the Bag tag also clears the selection.
					if(tagType != TagType.Bag)
						selectedGameUnit = null;
					break;
			}
		}
		
	}
	
	/// <summary>
	/// Ends slot-picking mode by removing the handler and the hit-test objects and destroying the
	/// markers. The lists are null afterwards, so it must run only once for each
	/// askForGameUnitSlot.
	/// </summary>
	protected void cancelSelectGameUnitSlot() {
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onSelectGameUnitSlotUITapped;
			
		DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(cancelSelectGameUnitSlotBtn);
		cancelSelectGameUnitSlotBtn = null;
		foreach(HitTestObject targetHTO in selectGameUnitSlotBtns) {
			DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(targetHTO);
		}
		selectGameUnitSlotBtns = null;
			
		foreach(GameObject iconInstance in selectGameUnitSlotIcons) {
			Destroy(iconInstance);
		}
		selectGameUnitSlotIcons = null;
	}
	
	
	/// <summary>
	/// updateScrollBar jumps back to page one, so the scroll position is saved first and restored
	/// without animation. The button enables are then recomputed for that restored position.
	/// </summary>
	protected void updateUIAfterGUChange() {
		Vector3 scrollPos = scrollBar.localContentPos();
		updateEquipment();
		// call updateScrollBar before updateSelection to make sure index of
		// displayingGameUnitList has been correctly updated.
		updateScrollBar();
		
		updateSelection();
		scrollBar.setTargetScrollPosAnimated(scrollPos, false);
		
		updateScrollBarButtonEnable();
	}
	
	#region Warning Diaglog
	private void warningDialogButtonTapped(Dialog sender, int index) {
		owner.setUIEnabled(true);
	}
	#endregion
	
	#region UI Enable
	
	/// <summary>
	/// Always removes onUITapped before adding it again, so enabling twice never subscribes twice.
	/// On enable, updateGameUnitTypeButton disables only the current type's button, and
	/// updateScrollBarButtonEnable enables only the visible items.
	/// </summary>
	public void  setUIEnabled (bool isEnabled) {
		isUIEnabled = isEnabled;
		
		DefaultUIGestureRecognizer.sharedInstance.onHTOTapped -= onUITapped;
		if(isUIEnabled) {
			DefaultUIGestureRecognizer.sharedInstance.onHTOTapped += onUITapped;
			scrollBar.enabled = true;
			updateGameUnitTypeButton();
			updateScrollBarButtonEnable();
		} else {
			scrollBar.enabled = false;
			foreach(HTOButton targetButton in gameUnitTypeButtons) {
				if(targetButton.enabled) {
					//eliminate the change of color
					tk2dSprite sp = targetButton.GetComponent<tk2dSprite>();
					int spriteId = sp.spriteId;
					targetButton.enabled = false;
					sp.spriteId = spriteId;
					sp.Build();
				}
			}
			
			//stop item buttons
			if(scrollBarButtons != null)
			foreach(HTOButton targetButton in scrollBarButtons) {
				targetButton.enabled = false;
			}
		}
		
		
		foreach(HTOButton targetButton in otherButtons) {
			targetButton.enabled = isUIEnabled;
		}
	}

	/// <summary>
	/// Button 0 only ever shows Sell, for a premium unit in the bag. Button 1 shows Unequip for an
	/// equipped unit, Equip for a bag unit when the player's level is at least the required level,
	/// or Buy for a shop unit.
	/// </summary>
	private void updateDialogButton() {
		if(selectedGameUnit == null) {
			btns[0].active = false;
			btnTexts[0].gameObject.active = false;
			
			btns[1].active = false;
			btnTexts[1].gameObject.active = false;
		}
		else if(player.equipedGameUnits.Contains(selectedGameUnit)) 
		{
			btns[0].active = false;
			btnTexts[0].gameObject.active = false;
			
			btns[1].active = true;
			btnTexts[1].gameObject.active = true;
			btnTexts[1].text = "Unequip";
			btnTexts[1].Commit();
		}
		else if(player.getInBagGameUnits(selectedGameUnit.definition.type).Contains(selectedGameUnit)) 
		{
			if (selectedGameUnit.definition.premium) {
				btns[0].active = true;
				btnTexts[0].gameObject.active = true;
				btnTexts[0].text = "Sell";
				btnTexts[0].Commit();
			}
			else {
				btns[0].active = false;
				btnTexts[0].gameObject.active = false;
			}
			
			if(player.level >= selectedGameUnit.definition.getRequiredLevel()){
				btns[1].active = true;
				btnTexts[1].gameObject.active = true;
				btnTexts[1].text = "Equip";
				btnTexts[1].Commit();
			}else{
				btns[1].active = false;
				btnTexts[1].gameObject.active = false;
			}

				
		}
		else if(player.availableGameUnits.Contains(selectedGameUnit))
		{
			btns[0].active = false;
			btnTexts[0].gameObject.active = false;
			
			btns[1].active = true;
			btnTexts[1].gameObject.active = true;
			btnTexts[1].text = "Buy";
			btnTexts[1].Commit();
			
		}
		else {
			// The unit is in none of the player's collections, so both buttons keep their previous
			// state.
			Debug.Log("Unknow game unit location");
		}
 
	}
	#endregion
	
	#region Selection Display
	/// <summary>
	/// An equipped unit is highlighted on its equipment slot (mode 0). Otherwise it is highlighted
	/// on its scroll button (mode 1), which depends on scrollBarButtons being in the same order as
	/// displayingGameUnitList. If the unit is in neither, the highlight stays where it was.
	/// </summary>
	private void updateSelection() {
		if(selectedGameUnit == null) 
		{
			hideSelection();
		} 
		else 
		{
			int targetPos = -1;
			switch(selectionType) {
			case SelectionType.GameUnit:
				if((targetPos = player.equipedGameUnits.IndexOf(selectedGameUnit)) >= 0)
					showSelectionIn(equipmentPanel.itemIcons[targetPos].transform, 0);
				else if((targetPos = displayingGameUnitList.IndexOf(selectedGameUnit)) >= 0)
					showSelectionIn(scrollBarButtons[targetPos].transform, 1);
				break;
			case SelectionType.Skill:
				break;
			}
		}
		updateDialogButton();
	}
	
	protected void updateGameUnitTypeButton() {
		// The current type's button is disabled so it cannot be tapped again. For None the index
		// is -1, which enables every button.
		int curTypeIndex = GameUnitDef.gameUnitTypes.IndexOf(selectedGameUnitType);
		for(int i = 0;i < gameUnitTypeButtons.Count;i++) {
			bool isCurrentType = i == curTypeIndex;
			gameUnitTypeButtons[i].enabled = !isCurrentType;
		}
	}
	
	private tk2dSprite _selectIcon;
	/// <summary>
	/// The sprite is created once and then reused. showSelectionIn moves it between parents.
	/// </summary>
	private tk2dSprite selectIcon {
		get {
			if (_selectIcon == null) {
				_selectIcon = TK2DUtility.sharedInstance.createSprite("SceneSpriteCollection3", "itemEP_icon_0a");
			}
			return _selectIcon;
		}
	}
	
	private GameObject _selectionParticle;
	
	/// <summary>
	/// The particle object is created once from LocalResources on first access.
	/// </summary>
	private GameObject selectionParticle {
		get {
			if(_selectionParticle == null) {
				_selectionParticle = (GameObject)Instantiate(LocalResources.sharedInstance.load("VFX_UI_itempage_a"));
			}
			return _selectionParticle;
			
		}
	}
	
	
	private void hideSelection() {
		selectIcon.gameObject.SetActiveRecursively(false);
		selectionParticle.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Parents the shared icon, and the particle if the mode uses it, under the target, so they
	/// move with that transform, for example when a scroll page moves.
	/// </summary>
	private void showSelectionIn(Transform tarTran, int modeIndex) {
		TK2DUtility.sharedInstance.changeSprite(selectIcon, selectionSpriteNames[modeIndex]);
		selectIcon.gameObject.SetActiveRecursively(true);
		selectIcon.transform.parent = tarTran;
		selectIcon.transform.localPosition = selectionPositions[modeIndex];
		selectIcon.transform.localScale = Vector3.one;
		if(selectionShowParitcle[modeIndex]) {
			selectionParticle.gameObject.SetActiveRecursively(true);
			selectionParticle.transform.parent = tarTran;
			selectionParticle.transform.localPosition = new Vector3(0, 0, -0.01f);
			selectionParticle.transform.localScale = Vector3.one;
		} else {
			selectionParticle.gameObject.SetActiveRecursively(false);
		}
	}
	
	#endregion
	
	#region Scroll
	
	List<GameUnit> displayingGameUnitList;
	private List<HTOButton> scrollBarButtons;
	
	/// <summary>
	/// Clears the old items and rebuilds the list for the current tag. Bag shows the bag's units of
	/// the selected type, premium first and then by price from high to low. Shop shows the
	/// available units of that type, non-premium first and then by price from low to high. Items
	/// are laid out four to a page, one frame width per page.
	/// </summary>
	private void updateScrollBar() {
	
		Rect targetFrame = scrollBar.frame;
		float displayCenter = targetFrame.width / 2;
		float posBetweenItems = 0.18f;
		float itemY = 0.092f;
		int maxItemPerRow = 4;
		
		Utility.removeAllChild(scrollBar.content.transform);
	
		List<tk2dSprite> itemList = new List<tk2dSprite>();
		
		switch(tagType) {
			case TagType.Bag:
				switch(selectionType) {
					case SelectionType.GameUnit:
					{
					
						displayingGameUnitList = player.getInBagGameUnits(selectedGameUnitType);
						displayingGameUnitList.Sort((GameUnit a, GameUnit b) => {
							if(a.definition.premium && !b.definition.premium) {
								return -1;
							} else if (!a.definition.premium && b.definition.premium) {
								return 1;
							} else {
								return Comparer<int>.Default.Compare(b.definition.price, a.definition.price);
							}
						});
						foreach(GameUnit item in displayingGameUnitList) {
							tk2dSprite itemSprite = item.getIconSprite();
							itemList.Add(itemSprite);
						}
					}
						break;
					case SelectionType.Skill:
						break;
				}
				break;
			case TagType.Shop:
				displayingGameUnitList = new List<GameUnit>();
				foreach(GameUnit item in player.availableGameUnits) {
					if(item.definition.type == selectedGameUnitType) displayingGameUnitList.Add(item);
				}
				displayingGameUnitList.Sort((GameUnit a, GameUnit b) => {
					if(a.definition.premium && !b.definition.premium) {
						return 1;
					} else if (!a.definition.premium && b.definition.premium) {
						return -1;
					} else {
						return Comparer<int>.Default.Compare(a.definition.price, b.definition.price);
					}
				});
				foreach(GameUnit item in displayingGameUnitList) {
					tk2dSprite itemSprite = item.getIconSprite();
					itemList.Add(itemSprite);
				}
				break;
		}
		
		// Centers the four columns: with a spacing of 0.18 the first column sits 0.27 left of
		// center, and the columns are at -0.27, -0.09, +0.09 and +0.27.
		float firstItemX = displayCenter - (maxItemPerRow - 1) / 2.0f * posBetweenItems;
		//scroll size
		int pageCount = (itemList.Count - 1) / maxItemPerRow + 1;
		
		scrollBar.contentSize = new Vector2(pageCount * targetFrame.width, targetFrame.height);
		
		scrollBarButtons = new List<HTOButton>();
		
		for(int i = 0;i < itemList.Count;i++) {
			tk2dSprite itemSprite = itemList[i];
			int page = i / maxItemPerRow;
			int column = i % maxItemPerRow;
			// Each page is shifted by one frame width.
			Vector3 itemPos = new Vector3(page * targetFrame.width + firstItemX + posBetweenItems * column, itemY, 0);
			itemSprite.name = "scroll item " + i;
			itemSprite.transform.parent = scrollBar.content.transform;
			itemSprite.transform.localPosition = itemPos;
			itemSprite.transform.localScale = new Vector3(0.65f, 0.65f, 1);
			
			HTOButton targetButton = itemSprite.gameObject.AddComponent<HTOButton>();
			targetButton.setParams(HTOButton.HTOType.Rectangle, 0.17f, 0.17f);
			scrollBarButtons.Add(targetButton);
		}
		
		Vector3 emptyLabelPos = emptyLabel.transform.localPosition;
		// Sets the empty label's z to -0.1 when there are no items and to 0.1 otherwise, instead
		// of deactivating it.
		emptyLabelPos.z =itemList.Count == 0 ? -0.1f : 0.1f;
		emptyLabel.transform.localPosition = emptyLabelPos;
		
		// Resets to the first page without animation. updateUIAfterGUChange restores the earlier
		// position afterwards.
		scrollBar.setTargetScrollPosAnimated(Vector3.zero, false);
		
		updateScrollBarButtonEnable();
		
	}
	
	protected void didScrollBarMove (ScrollBar sender) {
		updateScrollBarButtonEnable();
	}
	
	/// <summary>
	/// A button is tappable only if its world position lies inside the scroll bar's global frame,
	/// so items on other pages stay disabled. Rect.Contains checks only x and y.
	/// </summary>
	protected void updateScrollBarButtonEnable () {
		if(scrollBarButtons == null) return;
		
		Rect posFrame = scrollBar.getGlobalFrame();
		
		foreach(HTOButton targetButton in scrollBarButtons) {
			targetButton.enabled = posFrame.Contains(targetButton.transform.position);
		}
	}
	
	#endregion
	
	#region Dialog Display
	// update description
	private void updateDialog() {
		if(selectedGameUnit == null) {
			itemName.gameObject.active = false;
			description.gameObject.active = false;
			foreach(tk2dSprite icon in attributeIcons) {
				icon.gameObject.active = false;
			}
			foreach(tk2dTextMesh attributeText in attributes) {
				attributeText.gameObject.active = false;
			}
			itemIcon.gameObject.active = false;
			priceIcon.gameObject.active = false;
			price.gameObject.active = false;
		} else {
			switch(selectionType) {
				case SelectionType.GameUnit:
					string levelStr = string.Empty;
					int requiredLevel = selectedGameUnit.definition.getRequiredLevel();
					if(requiredLevel > 0) 
						levelStr = "LV " + selectedGameUnit.definition.requiredLevel;
					
					tk2dTextMesh target;
					
					target = itemName;
					target.gameObject.active = true;
					target.text = selectedGameUnit.definition.name + " " + levelStr;
					target.color = requiredLevel > player.level ? Color.red : Color.white;
					target.Commit();
					
					target = description;
					target.gameObject.active = true;
					target.text = selectedGameUnit.definition.description;
					target.Commit();
					
					List<GameAttributeTypeEntry> significantTypeEntries = selectedGameUnit.getSignificantTypeEntries();
					for(int i = 0; i < attributes.Length; i++) {
						if(i >= significantTypeEntries.Count) {
							attributeIcons[i].gameObject.active = false;
							attributes[i].gameObject.active = false;
						} else {
							attributeIcons[i].gameObject.active = true;
							attributes[i].gameObject.active = true;
							TK2DUtility.sharedInstance.changeSprite(attributeIcons[i], 
								gameUnitTypeIconSpriteName[significantTypeEntries[i].typeIndex]);
							target = attributes[i];
							target.text = string.Empty + significantTypeEntries[i].entry;
							target.Commit();
						}
					}
					
					priceIcon.gameObject.active = true;
					if(selectedGameUnit.definition.premium) {
						TK2DUtility.sharedInstance.changeSprite(priceIcon, "gen_ui_17");
						target = price;
						target.gameObject.active = true;
						if(player.equipedGameUnits.Contains(selectedGameUnit) 
							|| player.getInBagGameUnits(selectedGameUnit.definition.type).Contains(selectedGameUnit)) {
							target.text = string.Empty + getSellPrice();
						}
						else if(player.availableGameUnits.Contains(selectedGameUnit)) {
							target.text = string.Empty + selectedGameUnit.definition.price;
						} else {
							target.gameObject.active = false;
							Debug.Log("Unknow game unit location");
						}
						target.Commit();
					} else {
						TK2DUtility.sharedInstance.changeSprite(priceIcon, "gen_ui_11");

						target = price;
						target.gameObject.active = true;
						if(player.equipedGameUnits.Contains(selectedGameUnit) 
							|| player.getInBagGameUnits(selectedGameUnit.definition.type).Contains(selectedGameUnit)) {
							priceIcon.gameObject.active = false;
							target.gameObject.active = false;
						}
						else if(player.availableGameUnits.Contains(selectedGameUnit)) {
							target.text = string.Empty + selectedGameUnit.definition.price;
						} else {
							target.gameObject.active = false;
							Debug.Log("Unknow game unit location");
						}
						target.Commit();
					}
					itemIcon.gameObject.active = true;
					TK2DUtility.sharedInstance.changeSprite(itemIcon, selectedGameUnit.getSpriteCollectionName(), selectedGameUnit.definition.iconSpriteName);
					break;
				case SelectionType.Skill:
					break;
			}
		}
	}
	#endregion
	
	#region Equipment
	
	/// <summary>
	/// Remembers the units drawn last time, so updateEquipment changes only the sprites of slots
	/// whose unit changed.
	/// </summary>
	List<GameUnit> displayingEquipedGameUnit = new List<GameUnit>();
	
	public EquipmentPanel equipmentPanel;
	
	/// <summary>
	/// Hides empty slots on every call, redraws only the changed slots, and then replaces the
	/// remembered list. equipmentPanel.itemIcons and player.equipedGameUnits must each have at
	/// least Player.slotCount entries.
	/// </summary>
	private void updateEquipment() {
		tk2dSprite[] sprites = equipmentPanel.itemIcons;
		
		for(int i = 0; i < Player.slotCount; i++) {
			GameUnit targetGameUnit = player.equipedGameUnits[i];
			if(targetGameUnit == null) {
				sprites[i].gameObject.SetActiveRecursively(false);
				continue;
			}
			if(displayingEquipedGameUnit.Count > i 
				&& displayingEquipedGameUnit[i] ==  targetGameUnit) continue;
			
			sprites[i].gameObject.SetActiveRecursively(true);
			TK2DUtility.sharedInstance.changeSprite(sprites[i], targetGameUnit.getSpriteCollectionName(), targetGameUnit.definition.iconSpriteName);
		}
		displayingEquipedGameUnit.Clear();
		displayingEquipedGameUnit.AddRange(player.equipedGameUnits);
		
	}
	#endregion
}
