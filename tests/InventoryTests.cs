/*
 * Builds the CharacterStatus scene by hand and checks its shop, equipping, selling and inventory
 * tutorial through taps. LoadedPlayer saves and reloads a player in slot 0 and installs
 * Host.sceneBuilder, so that each load of "CharacterStatus" runs Build. Build creates the dialogs,
 * buy panel, equipment panel, manage panel, status panel and the CharacterStatus root, wires them
 * together and stores them in static fields. Open navigates to the scene and waits for it. Tests
 * then tap objects by name or reference, read committed text and sprite names for what the screen
 * shows, and reload slot 0 for what was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class InventoryTests
{
	/// <summary>
	/// Set by Build on every load of the scene, so they refer to the latest scene only after Open.
	/// </summary>
	static CharacterStatus status;
	static ScrollSelectPanel manage;
	static Dialog dialog;
	static BuyPanel buy;
	static EquipmentPanel equipment;
	static StatusPanel sheet;
	/// <summary>
	/// Tutorial tip positions handed to status.tipPoss; the tutorial test expects the tip to move
	/// through them in this order.
	/// </summary>
	static Vector3[] tips = { new Vector3(0.1f, 0.8f, 0), new Vector3(0.3f, -0.5f, 0), new Vector3(0, -0.1f, 0), new Vector3(0, -0.2f, 0), new Vector3(0.5f, 0.8f, 0) };

	// A Kaeden who passed level 0, saved in slot 0 and loaded as the title loads one, zone 0 selected.
	static Player LoadedPlayer(int money, bool tutorialDone, Action<Player> setup = null)
	{
		Play.Reset();
		Play.Boot();
		Player saved = new Player(CareerIndex.Hammer);
		saved.saveIndex = 0;
		saved.money = money;
		saved.isInventoryTutorialCompleted = tutorialDone;
		saved.zoneStatusList[0].levelStatusList[0].isPassed = true;
		if (setup != null) {
			setup(saved);
		}
		SharedData.setCurrentPlayer(saved);
		SharedData.savePlayer(saved);
		Player player = SharedData.loadPlayer(0);
		player.saveIndex = 0;
		player.init();
		SharedData.setCurrentPlayer(player);
		SharedData.selectedZoneIndex = 0;
		// Runs on each level load: every scene gets a camera, and only CharacterStatus is built.
		Host.sceneBuilder = level => {
			Play.MakeCamera();
			if (level == "CharacterStatus") {
				Build();
			}
		};
		return player;
	}

	static GameUnit Unit(int id) { return GameUnitConstant.sharedInstance.getGameUnitDef(id).createNewUnit(); }
	/// <summary>
	/// The unit goes into the bag list whose index is its definition type cast to int.
	/// </summary>
	static GameUnit InBag(Player p, int id) { GameUnit u = Unit(id); p.inBagGameUnitLists[(int)u.definition.type].Add(u); return u; }

	/// <summary>
	/// push puts CharacterStatus on top of the navigation stack; goScene loads it without pushing,
	/// so back returns to whatever was pushed before. Either way it waits up to 20 seconds for the
	/// scene to load with touch dispatch on, then runs one more second.
	/// </summary>
	static void Open(bool push)
	{
		if (push) {
			NavigationController.sharedInstance.pushScene("CharacterStatus");
		} else {
			NavigationController.sharedInstance.goScene("CharacterStatus");
		}
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "CharacterStatus" && TouchEventDispacher.sharedInstance.isDispaching, 20));
		Host.Run(1);
	}

	static void Tap(GameObject go) { Play.Tap(go); Host.Run(1); }
	static void Tap(string name) { Tap(GameObject.Find(name)); }
	/// <summary>
	/// Scroll entries are found by their child name, "scroll item " plus the index.
	/// </summary>
	static void TapItem(int i) { Tap(manage.scrollBar.content.Find("scroll item " + i).gameObject); }
	/// <summary>
	/// committedText is what the text mesh last committed, so it reflects what is displayed.
	/// </summary>
	static string Shown(tk2dTextMesh t) { return t.committedText; }
	/// <summary>
	/// Order: level, HP, money, cash, then the two attribute texts, matching the six-string arrays
	/// in the tests.
	/// </summary>
	static IEnumerable<string> Bar() { return new[] { status.levelText, status.hpText, status.moneyText, status.cashText, status.attrTexts[0], status.attrTexts[1] }.Select(Shown); }
	static string SpriteName(tk2dSprite s) { return s.collection.spriteNames[s.spriteId]; }
	/// <summary>
	/// Sprite names of the scroll content's children, in child order.
	/// </summary>
	static List<string> Listed() { return manage.scrollBar.content.Cast<Transform>().Select(t => SpriteName(t.GetComponent<tk2dSprite>())).ToList(); }

	static GameObject Child(string name, Transform parent, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Adds a button of type T on a new child with a rectangular hit area set from 0.2 and 0.12.
	/// </summary>
	static T Button<T>(string name, float x, float y, Transform parent = null) where T : HTOButton
	{
		T b = Child(name, parent, x, y).AddComponent<T>();
		b.setParams(HTOButton.HTOType.Rectangle, 0.2f, 0.12f);
		return b;
	}

	static tk2dTextMesh Text(Transform parent) { return Child("text", parent).AddComponent<tk2dTextMesh>(); }
	static tk2dTextMesh[] Texts(Transform parent, int n) { return Enumerable.Range(0, n).Select(i => Text(parent)).ToArray(); }

	/// <summary>
	/// Each buy dialog gets one message text, read by the tests as otherMessages[0], and one extra
	/// button.
	/// </summary>
	static Dialog BuyDialog(Transform parent)
	{
		Dialog d = Dialog.create();
		d.transform.parent = parent;
		d.otherMessages = Texts(d.transform, 1);
		d.otherButtons = new HTOButton[] { Button<HTOButton>("get cash btn", 0, -0.45f, d.transform) };
		return d;
	}

	// The scene's objects: dialogs and panels first, ScrollSelectPanel before CharacterStatus.
	static void Build()
	{
		// All panels share this dialog; the tests read its message for the equip and sell prompts.
		dialog = Dialog.create();
		buy = new GameObject("buy panel").AddComponent<BuyPanel>();
		buy.normalItemDialog = BuyDialog(buy.transform);
		buy.premiumItemDialog = BuyDialog(buy.transform);
		buy.messageDialog = BuyDialog(buy.transform);

		equipment = new GameObject("equipment").AddComponent<EquipmentPanel>();
		string[] slots = { "equip weapon", "equip armor", "equip item 0", "equip item 1" };
		// One slot button per equipment slot, each with an icon child; the icon index matches the
		// equipedGameUnits index (0 weapon, 3 second item).
		equipment.itemIcons = slots.Select((n, i) => Play.Sprite(Child("icon", Button<HTOButton>(n, 0.3f * i - 0.5f, 0.6f).transform))).ToArray();

		GameObject panel = new GameObject("manage panel");
		Transform pt = panel.transform;
		manage = panel.AddComponent<ScrollSelectPanel>();
		manage.dialog = dialog;
		manage.buyPanel = buy;
		manage.equipmentPanel = equipment;
		manage.scrollBar = Child("scroll", pt, -0.36f, 0).AddComponent<ScrollBar>();
		// Initialises the scroll bar with a 0.72 by 0.184 rect, a zero vector and 1.
		manage.scrollBar.init(new Rect(0, 0, 0.72f, 0.184f), Vector2.zero, 1);
		manage.emptyLabel = Child("none", pt);
		manage.itemIcon = Play.Sprite(Child("item icon", pt));
		manage.priceIcon = Play.Sprite(Child("price icon", pt));
		manage.attributeIcons = new[] { Play.Sprite(Child("a", pt)), Play.Sprite(Child("b", pt)), Play.Sprite(Child("c", pt)) };
		manage.attributes = Texts(pt, 3);
		manage.itemName = Text(pt);
		manage.description = Text(pt);
		manage.price = Text(pt);
		manage.selectGameUnitSlotIcon = new GameObject("slot mark");
		manage.otherButtons = new List<HTOButton> { Button<HTOButton>("scroll arrow left", -0.5f, 0.09f, pt), Button<HTOButton>("scroll arrow right", 0.5f, 0.09f, pt) };
		// btns[1] carries Buy, Equip or Unequip, btns[0] carries Sell; btnTexts holds their labels
		// in the same order.
		manage.btns = new[] { Button<HTOButton>("manage btn 0", -0.3f, -0.6f, pt).gameObject, Button<HTOButton>("manage btn 1", 0.3f, -0.6f, pt).gameObject };
		manage.btnTexts = Texts(pt, 2);
		// Three type buttons; the tests tap "type button 2" to list items.
		manage.gameUnitTypeButtons = Enumerable.Range(0, 3).Select(i => Play.Sprite(Button<HTOButton>("type button " + i, 0.3f * i - 0.3f, 0.3f, pt).gameObject).GetComponent<HTOButton>()).ToList();

		GameObject statusPanel = new GameObject("status panel");
		Transform st = statusPanel.transform;
		sheet = statusPanel.AddComponent<StatusPanel>();
		sheet.nameText = Text(st);
		sheet.descText = Text(st);
		sheet.levelText = Text(st);
		sheet.expText = Text(st);
		sheet.charImage = Play.Sprite(Child("portrait", st));
		sheet.expBar = Play.Sprite(Child("exp bar", st));
		// An x scale of 2 is the full bar: at 30 of 120 exp the test expects 2 × 30 / 120 = 0.5,
		// and 2 at the top level.
		sheet.expBar.scale = new Vector3(2, 1, 1);

		GameObject root = new GameObject("CharacterStatus");
		// The root stays inactive while its fields are filled and is activated last, so the
		// component's Awake and OnEnable run with every reference set.
		root.active = false;
		status = root.AddComponent<CharacterStatus>();
		// panels[0] is the status sheet and panels[1] is the manage panel; the shop test expects
		// panels[0] hidden.
		status.panels = new[] { statusPanel, panel };
		string[] tags = { "status btn", "tag 0", "tag 1" };
		// "tag 0" lists the bag and "tag 1" the shop, as the tests use them.
		status.tagButtons = tags.Select((n, i) => {
			SpriteHTOButton tag = Button<SpriteHTOButton>(n, 0.3f * i - 0.5f, 0.9f);
			tag.sprite = Play.Sprite(tag.gameObject);
			tag.spriteNames = new string[0];
			return tag;
		}).ToArray();
		status.backButton = Button<HTOButton>("back btn", 0.5f, 0.9f);
		status.getPointButton = Button<HTOButton>("get gp", 0.5f, 0.75f);
		status.otherButtons = new List<HTOButton> { status.backButton };
		status.dialog = dialog;
		status.tip = new GameObject("tip");
		status.tip.active = false;
		status.tipPoss = tips;
		// Six bar texts, assigned in the order Bar reads them.
		tk2dTextMesh[] bar = Texts(root.transform, 6);
		status.levelText = bar[0];
		status.hpText = bar[1];
		status.moneyText = bar[2];
		status.cashText = bar[3];
		status.attrTexts = new[] { bar[4], bar[5] };
		root.active = true;
	}

	[Fact]
	public void LevelMapShopBuysAWeaponEquipsItAndBackSaves()
	{
		// 200 money and 7 gold pieces; the static targets open the manage panel on the weapon
		// shop.
		Player player = LoadedPlayer(200, true);
		GlobalStatus.sharedInstance.cash = 7;
		// What a level map's weapon shop sets before it pushes the scene.
		CharacterStatus.targetPanelIndex = CharacterStatus.PanelMode_Manage;
		ScrollSelectPanel.targetTagType = ScrollSelectPanel.TagType.Shop;
		ScrollSelectPanel.targetGameUnitType = GameUnitType.Weapon;
		Open(true);

		// Level 1, HP 20, money 200, cash 7, then attributes 10 and 4.
		Assert.Equal(new[] { "1", "20", "200", "7", "10", "4" }, Bar());
		Assert.False(status.panels[0].active);
		// Zone 0's open weapon shop, normal by price, then the premium blade; armor waits for level 1.
		Assert.Equal(new[] { "item_w_1", "item_w_2", "item_w_3", "item_w_4", "item_w_6" }, Listed());
		Assert.DoesNotContain(player.availableGameUnits, u => u.definition.type == GameUnitType.Armor);

		TapItem(0);
		Assert.Equal("Wooden Mallet ", Shown(manage.itemName));
		Assert.Equal("50", Shown(manage.price));
		Assert.Equal("Buy", Shown(manage.btnTexts[1]));
		// The damage preview shows 13 in green for the selected mallet, 10 base plus the mallet's
		// 3.
		Assert.Equal("13", Shown(status.attrTexts[0]));
		Assert.Equal(Color.green, status.attrTexts[0].color);

		Tap(manage.btns[1]);
		Assert.Equal("Confirm?", Shown(buy.normalItemDialog.otherMessages[0]));
		Tap(buy.normalItemDialog.yesButton.gameObject);
		GameUnit mallet = player.getInBagGameUnits(GameUnitType.Weapon).Single();
		Assert.Equal(1000001, mallet.definition.gameUnitID);
		// 200 − 50 = 150 is already saved to slot 0 right after buying.
		Assert.Equal(150, SharedData.loadPlayer(0).money);
		Assert.Contains("LogEvent Buy Item:1000001 Wooden Mallet", FlurryController.calls);
		Assert.Equal("Equip now?", Shown(dialog.message));

		Tap(dialog.yesButton.gameObject);
		// The same unit object moves from the bag into weapon slot 0.
		Assert.Same(mallet, player.equipedGameUnits[0]);
		Assert.Equal(13, player.getAttribute(AttributeIndex.Damage));
		Assert.Equal("13", Shown(status.attrTexts[0]));
		Assert.Equal("item_w_1", SpriteName(equipment.itemIcons[0]));
		// Once owned, the mallet no longer appears in the shop list.
		Assert.DoesNotContain("item_w_1", Listed());

		Tap("back btn");
		// Leaving through back saves; the reloaded slot shows the mallet equipped.
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "SaveLoadScene", 10));
		Assert.Equal(1000001, SharedData.loadPlayer(0).equipedGameUnits[0].definition.gameUnitID);
	}

	[Fact]
	public void FirstVisitTutorialBuysTheFirstWeaponAndEndsCompleted()
	{
		// After level 0's 60 coins, the title sends an unfinished inventory tutorial here.
		Player player = LoadedPlayer(60, false);
		// The three names are pushed to build the stack under the scene, so back goes to
		// LevelMap_Garden.
		foreach (string scene in new[] { "SaveLoadScene", "WorldMap", "LevelMap_Garden" }) {
			NavigationController.sharedInstance.pushSceneName(scene);
		}
		Open(false);
		Assert.Equal("Tutorial", Shown(dialog.title));
		Assert.False(dialog.noButton.gameObject.active);

		Tap("equip weapon");
		// The tip stays hidden until the tutorial dialog is accepted.
		Assert.False(status.tip.active);
		Tap(dialog.yesButton.gameObject);
		Assert.Equal(tips[0], status.tip.transform.position);
		Tap("tag 1");
		Assert.Equal(tips[1], status.tip.transform.position);
		Assert.Equal("Wooden Mallet ", Shown(manage.itemName));
		Tap("manage btn 1");
		Assert.Equal(tips[2], status.tip.transform.position);
		// During the tutorial the buy and equip dialogs disable their no button, so the player
		// cannot decline.
		Assert.False(buy.normalItemDialog.noButton.enabled);
		Tap(buy.normalItemDialog.yesButton.gameObject);
		Assert.Equal(tips[3], status.tip.transform.position);
		// 60 − 50 = 10 money left.
		Assert.Equal(10, player.money);
		Assert.Equal("Equip now?", Shown(dialog.message));
		Assert.False(dialog.noButton.enabled);
		Tap(dialog.yesButton.gameObject);
		Assert.Equal(tips[4], status.tip.transform.position);
		Assert.Equal(1000001, player.equipedGameUnits[0].definition.gameUnitID);
		// The tutorial flag is set only on leaving: still false here, and true in the slot saved
		// on the way back.
		Assert.False(player.isInventoryTutorialCompleted);

		Tap("back btn");
		Assert.False(status.tip.active);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "LevelMap_Garden", 10));
		Player saved = SharedData.loadPlayer(0);
		Assert.True(saved.isInventoryTutorialCompleted);
		Assert.Equal(10, saved.money);
		Assert.Equal(1000001, saved.equipedGameUnits[0].definition.gameUnitID);
	}

	[Fact]
	public void BuyingRefusesWhatThePlayerCannotPay()
	{
		Player player = LoadedPlayer(60, true);
		GlobalStatus.sharedInstance.cash = 20;
		Open(true);
		Tap("tag 1");

		// Iron Hammer, 150 coins: only Yes is left and it buys nothing.
		TapItem(3);
		Tap(manage.btns[1]);
		Assert.Equal("Not enough stone coin", Shown(buy.normalItemDialog.otherMessages[0]));
		Assert.False(buy.normalItemDialog.noButton.gameObject.active);
		Tap(buy.normalItemDialog.yesButton.gameObject);
		Assert.Equal(60, player.money);
		Assert.Empty(player.getInBagGameUnits(GameUnitType.Weapon));

		// The premium blade on the second page, 30 gold pieces against 20: Yes is gone; No closes it.
		Tap("scroll arrow right");
		// Paging takes time, so two seconds pass before the next page's item is tapped.
		Host.Run(2);
		TapItem(4);
		Tap(manage.btns[1]);
		Assert.Equal("Not enough gold piece", Shown(buy.premiumItemDialog.otherMessages[0]));
		Assert.False(buy.premiumItemDialog.yesButton.gameObject.active);
		Tap(buy.premiumItemDialog.noButton.gameObject);
		Assert.Equal(20, GlobalStatus.sharedInstance.cash);

		// The status screen's get-gp button opens the gold panel over it; closing that gives the screen back.
		Tap(status.getPointButton.gameObject);
		// While the gold panel is open the back button is disabled.
		Assert.False(status.backButton.enabled);
		GetGPPanel gp = GetSCGPPanel.sharedInstance;
		Assert.True(gp.dialog.gameObject.active);
		Tap(gp.dialog.yesButton.gameObject);
		Assert.False(gp.dialog.gameObject.active);
		Assert.True(status.backButton.enabled);

		// With 40 it is bought with cash, saved; its level 2 is above the player's, so no equip offer.
		GlobalStatus.sharedInstance.cash = 40;
		// 40 − 30 = 10 gold pieces, saved to the encrypted record.
		Tap(manage.btns[1]);
		Tap(buy.premiumItemDialog.yesButton.gameObject);
		Assert.Equal(10, EncryptedData.LoadObject<GlobalStatus>("GlobalStatus").cash);
		Assert.Equal(1000006, player.getInBagGameUnits(GameUnitType.Weapon).Single().definition.gameUnitID);
		Assert.False(dialog.gameObject.active);
		Tap("tag 0");
		Assert.Equal(new[] { "item_w_6" }, Listed());

		// The player's own checks: too dear, not offered, not owned, wrong slot, not premium.
		GameUnit hammer = player.availableGameUnits.Find(u => u.definition.gameUnitID == 1000004);
		// Too dear at 150 against 60; the second call buys a unit that is not on offer. Neither
		// call changes money or the offer list.
		player.buyGameUnit(hammer);
		player.buyGameUnit(Unit(1000001));
		Assert.Equal(60, player.money);
		Assert.Contains(hammer, player.availableGameUnits);
		Assert.Equal("The player doesn't own this game unit:" + hammer.definition.name, Assert.Throws<Exception>(() => player.equipGameUnit(hammer)).Message);
		GameUnit charm = InBag(player, 1200001);
		// Slot 0 is the weapon slot, so equipping an item there throws.
		Assert.Equal("Game unit type mismatch", Assert.Throws<Exception>(() => player.equipGameUnit(charm, 0)).Message);
		// Selling a unit that is not premium this way leaves it in the bag and leaves cash at 10.
		player.sellGameUnit(charm, 36);
		Assert.Contains(charm, player.getInBagGameUnits(GameUnitType.Item));
		Assert.Equal(10, GlobalStatus.sharedInstance.cash);
	}

	[Fact]
	public void EquipAndUnequipChangeAttributesByTheDifferenceAndPremiumSells()
	{
		// The lambda runs before the save: level 1 with 30 exp, three units in the bag and the
		// mallet equipped from the bag.
		Player player = LoadedPlayer(0, true, p => {
			p.level = 1;
			p.exp = 30;
			InBag(p, 1000004);
			InBag(p, 1000006);
			InBag(p, 1200001);
			p.equipGameUnit(InBag(p, 1000001));
		});
		GlobalStatus.sharedInstance.cash = 5;
		Open(true);
		// Level 2 base 24 / 12 / 5, with the mallet's +3 damage.
		Assert.Equal(new[] { "2", "24", "0", "5", "15", "5" }, Bar());
		Assert.Equal(new[] { "Kaeden", "2", "30/120" }, new[] { sheet.nameText, sheet.levelText, sheet.expText }.Select(Shown));
		Assert.Equal("A farm boy with a heavy hammer. Slow,\nbut every blow counts.", Shown(sheet.descText));
		Assert.Equal("char_status_1", SpriteName(sheet.charImage));
		Assert.Equal(0.5f, sheet.expBar.scale.x, 4);

		Tap("equip weapon");
		Assert.Equal("Unequip", Shown(manage.btnTexts[1]));
		// The weapon bag minus the equipped mallet, blade first.
		Assert.Equal(new[] { "item_w_6", "item_w_4" }, Listed());
		TapItem(1);
		// The hammer's preview is 18, and Sell is hidden for it.
		Assert.Equal("18", Shown(status.attrTexts[0]));
		Assert.False(manage.btns[0].active);
		Assert.Equal("Equip", Shown(manage.btnTexts[1]));

		Tap(manage.btns[1]);
		Assert.Equal(1000004, player.equipedGameUnits[0].definition.gameUnitID);
		// Equipping swaps units: damage becomes 12 + 6 = 18, and the mallet goes back to the bag.
		Assert.Equal(18, player.getAttribute(AttributeIndex.Damage));
		Assert.Contains(player.getInBagGameUnits(GameUnitType.Weapon), u => u.definition.gameUnitID == 1000001);
		Assert.Equal("Unequip", Shown(manage.btnTexts[1]));
		Tap(manage.btns[1]);
		Assert.Null(player.equipedGameUnits[0]);
		Assert.Equal(12, player.getAttribute(AttributeIndex.Damage));
		// Unequipping leaves slot 0 empty, base damage 12, and all three weapons in the bag.
		Assert.Equal(3, player.getInBagGameUnits(GameUnitType.Weapon).Count);

		// The premium blade sells for 30% of 30 gold pieces and goes back to the shop.
		TapItem(0);
		Assert.Equal("Sell", Shown(manage.btnTexts[0]));
		// 30% of 30 gold pieces is 9.
		Assert.Equal("9", Shown(manage.price));
		Tap(manage.btns[0]);
		Assert.Equal("Sell this item for 9 gold pieces?", Shown(dialog.message).Replace("\n", " "));
		Tap(dialog.yesButton.gameObject);
		// 5 + 9 = 14 gold pieces.
		Assert.Equal(14, GlobalStatus.sharedInstance.cash);
		Assert.Contains(player.availableGameUnits, u => u.definition.gameUnitID == 1000006);

		// An item asks for its slot: the second item slot.
		Tap("type button 2");
		Tap(manage.btns[1]);
		// Equip on an item waits for a slot; tapping the fourth icon puts it in slot 3 and leaves
		// slot 2 empty.
		Tap(equipment.itemIcons[3].gameObject);
		Assert.Equal(1200001, player.equipedGameUnits[3].definition.gameUnitID);
		Assert.Null(player.equipedGameUnits[2]);
		// The charm adds 5 HP to the base 24.
		Assert.Equal(29, player.getAttribute(AttributeIndex.HP));
		Assert.Equal("29", Shown(status.hpText));

		// Back on the status tab at the top level the numbers give way to dashes and a full bar.
		player.level = player.getCharacterSetting().getMaxLevel();
		player.exp = 0;
		Tap("status btn");
		Assert.True(sheet.gameObject.active);
		Assert.Equal("---/---", Shown(sheet.expText));
		Assert.Equal(2, sheet.expBar.scale.x);

		// Once the manage panel is gone, the screen's UI toggles no longer reach it.
		UnityEngine.Object.Destroy(manage.gameObject);
		Host.Step();
		Tap("get gp");
		Assert.DoesNotContain(status.onUIEnabledChange?.GetInvocationList() ?? new Delegate[0], d => d.Target == (object)manage);
	}
}
