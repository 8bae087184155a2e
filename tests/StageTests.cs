// Playing a stage. StageScene builds a level scene's objects, for these tests and the skill tests.
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using static StageScene;

// The objects a level scene holds, wired as its inspector would be, and the way into it.
public static class StageScene
{
	/// <summary>
	/// Enter sets this to null and Build sets it again, so Enter's wait only passes for the newly
	/// built stage.
	/// </summary>
	public static StandardStage stage;
	public static StageCharacter character;
	// A scene's camera stands off the origin.
	public static readonly Vector3 cameraAt = new Vector3(0.1f, 0.05f, -10);

	// Boots, makes a Hammer player saved in slot 0 (setup may change him), selects zone 0's level and goes
	// to its scene as the level map does; returns the scene's stage once its Start ran and taps reach it.
	public static T Enter<T>(int level, Action<Player> setup = null) where T : StandardStage
	{
		Play.Reset();
		Play.Boot();
		// Waits for the dispatcher from the boot, so taps reach the scene.
		Host.RunUntil(() => TouchEventDispacher.sharedInstance.isDispaching, 5);
		// Seeded after the boot, so spawns and bonuses repeat from run to run.
		UnityEngine.Random.seed = 1;
		stage = null;
		Player player = new Player(CareerIndex.Hammer);
		player.saveIndex = 0;
		SharedData.setCurrentPlayer(player);
		SharedData.selectedZoneIndex = 0;
		SharedData.selectedLevelIndex = level;
		// Runs before the scene name is read and before the stage's Start reads the player.
		if (setup != null) {
			setup(player);
		}
		string scene = SharedData.getLevelSceneName();
		// Only the level's own scene is built out; any other scene, such as the level map after
		// quit, gets just a camera. Loading the same name again on retry builds a fresh stage.
		Host.sceneBuilder = name => { if (name == scene) Build<T>(); else Play.MakeCamera(); };
		// Pushes the zone scene as the back step, which the exit and quit tests then see loaded as
		// LevelMap_Garden.
		NavigationController.sharedInstance.pushSceneName(SharedData.getZoneSceneName());
		NavigationController.sharedInstance.goScene(scene);
		// A non-null player shows that the stage's Start has run.
		Host.RunUntil(() => stage != null && stage.player != null && TouchEventDispacher.sharedInstance.isDispaching, 5);
		return (T)stage;
	}

	// Builds the scene (camera too); the Starts run next frame, the character's before the stage's.
	public static T Build<T>() where T : StandardStage
	{
		Play.MakeCamera().transform.position = cameraAt;
		Transform frame = Make("attackableFrame", null, Vector3.zero).transform;
		// Nine holes in a 3×3 grid, 0.4 apart around the origin. For example, i=5 gives
		// (0.4·(2−1), 0.4·(1−1)) = (0.4, 0); pt0 is at (−0.4, −0.4) and pt8 at (0.4, 0.4).
		for (int i = 0; i < 9; i++) {
			Make("pt" + i, frame, new Vector3(0.4f * (i % 3 - 1), 0.4f * (i / 3 - 1), 0));
		}
		Transform ui = Make("ui", null, Vector3.zero).transform;
		GameObject hpWrapper = Make("hp bar", ui, new Vector3(-0.3f, 0.8f, -1));
		GameObject enemyWrapper = Make("enemy bar", ui, new Vector3(0.3f, 0.8f, -1));
		// The order matters: 0 is the player's HP, 1 the armor and 2 the enemy's HP, as wired
		// below.
		BarIndicator[] bars = { Bar("hp", hpWrapper.transform), Bar("armor", hpWrapper.transform), Bar("hp", enemyWrapper.transform) };
		GameObject pauseUI = Make("pauseUI", ui, new Vector3(0, 0, -2));
		string[] pauseButtons = { "resume", "retry", "quit" };
		for (int i = 0; i < 3; i++) {
			Button(pauseButtons[i], pauseUI.transform, new Vector3(0, 0.3f - 0.3f * i, 0));
		}
		// Stays hidden until the game is paused.
		pauseUI.SetActiveRecursively(false);
		SkillButton[] skills = new SkillButton[Player.skillSlotCount];
		for (int i = 0; i < skills.Length; i++) {
			GameObject b = Button("skill_" + i, ui, new Vector3(-0.45f + 0.3f * i, -0.85f, -1)).gameObject;
			// The button is inactive while its fields are filled, so its SkillButton is only
			// enabled once icon, bg, cd and btn are all set.
			b.active = false;
			skills[i] = b.AddComponent<SkillButton>();
			skills[i].icon = Sprite("icon", b.transform);
			skills[i].bg = Sprite("bg", b.transform);
			skills[i].cd = Sprite("cd", b.transform);
			skills[i].btn = b.GetComponent<HTOButton>();
			b.active = true;
		}
		GameObject restart = Make("generatorRestartAnimation", null, Vector3.zero);
		// A single 1 s clip, also made the default clip.
		restart.AddComponent<Animation>().AddClip(new AnimationClip { length = 1 }, "restart");
		restart.animation.clip = restart.animation.GetClip("restart");
		GameObject vfx = Make("beingDamagedVFX", ui, new Vector3(0, 0, -3));
		vfx.AddComponent<BeingDamagedVFX>().sprite = vfx.AddComponent<tk2dSprite>();

		character = Make("character", null, new Vector3(0, -0.8f, -1)).AddComponent<StageCharacter>();
		// The first sprite is the body; StageTests reads its pose from it.
		character.sprites = new[] { "char", "weapon", "armor" }.Select(n => Sprite(n, character.transform)).ToList();

		T s = Make("stage", null, Vector3.zero).AddComponent<T>();
		stage = s;
		character.stage = s;
		s.ui = ui;
		s.backgrounds = new[] { Sprite("background", null) };
		s.beingDamagedVFX = vfx.GetComponent<BeingDamagedVFX>();
		s.blockVFX = Sprite("blockVFX", null).gameObject;
		s.pauseUI = pauseUI;
		s.pauseBtn = Button("pause", ui, new Vector3(0.5f, 0.85f, -1)).gameObject;
		s.winPanel = Sprite("winPanel", ui).gameObject;
		s.losePanel = Sprite("losePanel", ui).gameObject;
		// Win panel, lose panel and block effect all start hidden.
		s.winPanel.active = s.losePanel.active = s.blockVFX.active = false;
		s.playerHPBarWrapper = hpWrapper;
		s.playerHPBarIndicator = bars[0];
		s.playerArmorBarIndicator = bars[1];
		s.enemyHPBarWrapper = enemyWrapper;
		s.enemyHPBarIndicator = bars[2];
		s.enemyIcon = Sprite("icon", enemyWrapper.transform);
		s.enemyName = Make("name", enemyWrapper.transform, Vector3.zero).AddComponent<tk2dTextMesh>();
		s.generatorRestartAnimation = restart;
		s.skillButtons = skills;
		s.weaponIcon = Sprite("weaponIcon", ui);
		s.armorIcon = Sprite("armorIcon", ui);
		return s;
	}

	static GameObject Make(string name, Transform parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	static tk2dSprite Sprite(string name, Transform parent)
	{
		return Make(name, parent, Vector3.zero).AddComponent<tk2dSprite>();
	}

	static HTOButton Button(string name, Transform parent, Vector3 position)
	{
		HTOButton b = Make(name, parent, position).AddComponent<HTOButton>();
		b.setParams(HTOButton.HTOType.Rectangle, 0.25f, 0.2f);
		return b;
	}

	static BarIndicator Bar(string name, Transform parent)
	{
		BarIndicator bar = Make(name, parent, Vector3.zero).AddComponent<BarIndicator>();
		bar.hpBar = Sprite("bar", bar.transform);
		bar.hpBarAnim = Sprite("anim", bar.transform);
		return bar;
	}

	// A tap at the screen point of a world point.
	public static void TapAt(float x, float y) { Play.Tap((Vector2)Camera.main.WorldToScreenPoint(new Vector3(x, y, 0))); }

	// Waits out the script dialog's fade-in, taps once per line, waits out the fade-out.
	public static void ReadLines(int lines)
	{
		Host.Run(1.1f);
		for (int i = 0; i < lines; i++) {
			// (0, 0.75) lies above the top row of holes at y = 0.4.
			TapAt(0, 0.75f);
		}
		Host.Run(0.6f);
	}

	// A tap at the screen point of hole i.
	public static void TapHole(int i) { Play.Tap(stage.points[i].gameObject); }

	// The enemies showing now.
	public static Enemy[] Enemies() { return UnityEngine.Object.FindObjectsOfType(typeof(Enemy)).Cast<Enemy>().ToArray(); }

	// The hole an enemy stands in.
	public static int HoleOf(Enemy e) { return stage.points.FindIndex(p => p.position == e.transform.position); }
}

public class StageTests
{
	static StandardStage s { get { return stage; } }
	/// <summary>
	/// Set just before each tap TapUntil makes, so after the finishing tap it holds the money from
	/// before the win reward.
	/// </summary>
	static int moneyBefore;

	/// <summary>
	/// Hurtable means active, not dying and not blocking; tapping anything else would count as a
	/// hit against a block or be wasted.
	/// </summary>
	static bool Hurtable(Enemy e) { return e.gameObject.active && !e.isGoingToDie() && !(e is BlockingEnemy && ((BlockingEnemy)e).getIsBlocking()); }

	// Taps every enemy that can be hurt, frame after frame, until done; moneyBefore is the money of the frame before.
	static void TapUntil(Func<bool> done)
	{
		// Each frame first checks that no two enemies share a hole, then taps each hurtable one.
		// done is checked before every tap, so none lands after the goal is reached. The limit is
		// 60 s.
		Assert.True(Host.RunUntil(() => {
			Assert.Equal(Enemies().Length, Enemies().Select(HoleOf).Distinct().Count());
			foreach (Enemy e in Enemies()) {
				if (Hurtable(e) && !done()) {
					moneyBefore = s.player.money;
					TapHole(HoleOf(e));
				}
			}
			return done();
		}, 60));
	}

	static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	static LevelStatus Status(Player p, int level) { return p.zoneStatusList[0].levelStatusList[level]; }

	/// <summary>
	/// Replaces the level's status before the stage reads it, as if it had been won before.
	/// </summary>
	static Action<Player> Passed(int level, int grade, int best)
	{
		return p => p.zoneStatusList[0].levelStatusList[level] = new LevelStatus { isPassed = true, grade = grade, bestGameDuration = best };
	}

	[Fact]
	public void WinningLevelOneByTappingPaysSavesAndEndsOnTheEndPanel()
	{
		// exp 5 before the win; the win adds 20, giving 25, which is half of the 50 the bar shows.
		Enter<StandardStage>(1, p => p.exp = 5);
		Host.Run(3);
		// The info panel holds the first wave back for at least 3 s.
		Assert.Empty(Enemies());
		EnemyInfoPanel info = Find<EnemyInfoPanel>();
		Play.Tap(GameObject.Find("ok btn"));
		// The panel's tap handler goes with it.
		Assert.DoesNotContain(DefaultUIGestureRecognizer.sharedInstance.onHTOTapped?.GetInvocationList() ?? new Delegate[0], d => d.Target == (object)info);
		int kills = 0;
		s.didEnemyDie += e => kills++;
		// A slow player: enemies are held from attacking while he waits, so his time makes grade B.
		float start = Time.time;
		// Stops every enemy's attack each frame for 50 s, so the player survives and the duration
		// reaches 51 s, which is grade B (2).
		Assert.True(Host.RunUntil(() => { foreach (Enemy e in Enemies()) e.isAttackingPaused = true; return Time.time - start > 50; }, 51));
		TapUntil(s.getIsFinished);

		Assert.Equal(51, s.getGameDuration());
		// Both the in-memory player and the one loaded from slot 0 must carry the win.
		foreach (Player p in new[] { s.player, SharedData.loadPlayer(0) }) {
			Assert.True(Status(p, 1).isPassed);
			Assert.Equal(s.getGameDuration(), Status(p, 1).bestGameDuration);
			Assert.Equal(2, Status(p, 1).grade);
			Assert.Equal(25, p.exp);
			// A first win pays 80 on top of the money just before the last tap.
			Assert.Equal(moneyBefore + 80, p.money);
		}
		Assert.True(s.winPanel.active);
		Assert.Contains("LogEvent Best Game Duration Stage:0 Level:1 duration=" + s.getGameDuration(), FlurryController.calls);
		Assert.Contains("LogEvent Win Stage:0 Level:1 win count=1", FlurryController.calls);

		Assert.True(Host.RunUntil(() => Find<EndStagePanel>() != null, 3));
		EndStagePanel panel = Find<EndStagePanel>();
		Assert.Equal("" + kills, panel.kill.text);
		Assert.Equal("" + s.player.money, panel.money.text);
		Assert.Equal(Utility.displayTime(s.getGameDuration()), panel.time.text);
		Assert.Equal("20", panel.exp.text);
		Assert.Equal("MEET GRADE B:", panel.gradeName.text);
		// A tap before the bar has filled skips to where it ends, 25 of 50 exp and no level up.
		Host.Run(0.2f);
		Play.Tap(GameObject.Find("exit"));
		Assert.Equal(0.5f * panel.expBarLength, panel.expBarShadow.scale.x, 4);
		Assert.False(panel.levelUp.gameObject.active);
		Host.Run(3);
		Play.Tap(GameObject.Find("exit"));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "LevelMap_Garden", 3));
	}

	[Fact]
	public void GradesFollowHowFarTheTimeOverrunsTheSuperDuration()
	{
		// Grade 0 when the time equals the super duration; only these four points are pinned, not
		// the bounds between them.
		Assert.Equal(0, LevelStatus.getGrade(50, 50));
		Assert.Equal(1, LevelStatus.getGrade(80, 50));
		Assert.Equal(2, LevelStatus.getGrade(85, 50));
		Assert.Equal(3, LevelStatus.getGrade(91, 50));
	}

	[Fact]
	public void ATapHitsWithThePlayersDamageUnlessBlockedAMissCostsOneAndOutsideTheFrameNothing()
	{
		Enter<StandardStage>(2);
		Host.Run(1.9f);
		Assert.Empty(Enemies());
		Assert.True(Host.RunUntil(() => Enemies().Length > 0, 0.3f));
		// The first enemy of level 2 appears between 1.9 and 2.2 s and blocks.
		BlockingEnemy e = (BlockingEnemy)Enemies()[0];
		int hole = HoleOf(e), kills = 0;
		s.didEnemyDie += x => kills++;
		Func<string> pose = () => character.sprites[0].collection.spriteNames[character.sprites[0].spriteId];
		Func<float> armor = s.player.getCurrentArmor;
		float before = armor();
		Assert.True(e.getIsBlocking());
		TapHole(hole);
		Assert.Equal(20, e.hp);
		// A tap on a blocking enemy leaves its 20 HP alone and costs 2 armor.
		Assert.Equal(before - 2, armor(), 1);
		Host.Run(0.1f);
		Assert.InRange(s.beingDamagedVFX.sprite.color.a, 0.2f, 0.8f);
		// The camera shakes and the UI, parented to it where it stood, shakes with it.
		Assert.NotEqual(cameraAt, Camera.main.transform.position);
		// The UI has moved by exactly the camera's shake offset.
		Assert.Equal(Camera.main.transform.position - cameraAt, s.ui.position);
		Assert.True(Host.RunUntil(() => !e.getIsBlocking(), 1.1f));
		TapHole(hole);
		Assert.Equal(10, e.hp);
		Assert.Equal("GCA_Char1_a3", pose());
		Assert.Equal(e.getName(), s.enemyName.text);
		// 10 of 20 HP left puts the enemy bar at 0.5.
		Assert.Equal(0.5f, s.enemyHPBarIndicator.hpBar.scale.x, 3);
		Host.Run(0.6f);
		Assert.NotEqual("GCA_Char1_a3", pose());
		TapHole(hole);
		Host.Run(0.5f);
		Assert.False(e.gameObject.active);
		Assert.Equal(1, kills);

		before = armor();
		// (0.2, 0.2) lies between holes, so this is a miss: it costs 1 armor and no HP.
		TapAt(0.2f, 0.2f);
		Assert.Equal(20, s.player.getCurrentHP());
		Assert.Equal(before - 1, armor(), 1);
		Host.Run(0.6f);
		before = armor();
		// (0, 0.75) is outside the frame, so nothing is spent and no attack pose is shown.
		TapAt(0, 0.75f);
		Assert.Equal(before, armor(), 1);
		Assert.NotEqual("GCA_Char1_a3", pose());
	}

	[Fact]
	public void EnemiesHitArmorBeforeHPAndOneThatWillNotAttackLeaves()
	{
		Enter<StandardStage>(1);
		Play.Tap(GameObject.Find("ok btn"));
		Player p = s.player;
		float hp = 0, armor = 0;
		int attacks = 0;
		// Damage goes to armor first and only the rest to HP, both floored at 0. With 4 armor, 20
		// HP and 3 damage per attack: 1 armor and 20 HP, then 0 armor and 18 HP.
		Enemy.OnEnemyAttacked check = e => {
			float damage = e.enemyProperty.attribute.damage;
			Assert.Equal(Mathf.Max(0, hp - Mathf.Max(0, damage - armor)), p.getCurrentHP(), 1);
			Assert.Equal(Mathf.Max(0, armor - damage), p.getCurrentArmor(), 1);
			hp = p.getCurrentHP();
			armor = p.getCurrentArmor();
			attacks++;
		};
		Enemy.onEnemyAttacked += check;
		// hp and armor are refreshed every frame, so check compares each attack with the frame
		// before it.
		Assert.True(Host.RunUntil(() => { hp = p.getCurrentHP(); armor = p.getCurrentArmor(); return hp < 18; }, 30));
		Assert.True(attacks >= 3);
		Enemy.onEnemyAttacked -= check;
		Assert.Equal(hp / 20, s.playerHPBarIndicator.hpBar.scale.x, 3);
		// The bars are fractions of the full 20 HP and 4 armor.
		Assert.Equal(armor / 4, s.playerArmorBarIndicator.hpBar.scale.x, 3);

		Enemy striker = null;
		Assert.True(Host.RunUntil(() => (striker = Enemies().FirstOrDefault(e => Hurtable(e) && e.invulnerable)) != null, 10));
		hp = p.getCurrentHP() + p.getCurrentArmor();
		// A tap on an invulnerable enemy neither hurts it nor costs the player anything.
		TapHole(HoleOf(striker));
		Assert.Equal(striker.enemyProperty.attribute.hp, striker.hp);
		Assert.Equal(hp, p.getCurrentHP() + p.getCurrentArmor(), 0.1f);

		Enemy leaver = null;
		Assert.True(Host.RunUntil(() => (leaver = Enemies().FirstOrDefault(e => e is StandardEnemy && !e.isAttacking)) != null, 10));
		((StandardEnemy.StandardEnemyProperty)leaver.getProperty()).willAttack = false;
		Enemy.onEnemyAttacked += e => Assert.NotSame(leaver, e);
		Assert.True(Host.RunUntil(() => !leaver.gameObject.active, 5));
	}

	[Fact]
	public void ABonusPaysOnAnyHitOrLeavesAfterItsDelay()
	{
		Enter<StandardStage>(1);
		Play.Tap(GameObject.Find("ok btn"));
		UnityEngine.Random.seed = 5; // its first bonuses: a coin, a heart, a coin
		// Lowered so that the heart's +5 has room below full HP.
		s.player.setCurrentHP(10);
		for (int round = 0; round < 3; round++) {
			BonusEnemy bonus = null;
			// Taps the other enemies until a bonus shows, or until the stage ends.
			TapUntil(() => (bonus = Find<BonusEnemy>()) != null || s.getIsFinished());
			Assert.NotNull(bonus);
			int money = s.player.money;
			float hp = s.player.getCurrentHP();
			if (round < 2) {
				Assert.Equal(round == 0 ? "BonusCoin" : "BonusHeart", bonus.getID());
				TapHole(HoleOf(bonus));
				// Round 0 is a coin (+10 money, no HP); round 1 is a heart (+5 HP, no money).
				Assert.Equal(money + 10 * (1 - round), s.player.money);
				Assert.Equal(hp + 5 * round, s.player.getCurrentHP());
				Host.Run(0.3f);
			} else {
				// An untapped bonus is still there at 1.5 s and gone by 2.1 s, paying nothing,
				// though a win in that time adds its 80.
				Host.Run(1.5f);
				Assert.True(bonus.gameObject.active);
				Host.Run(0.6f);
				Assert.Equal(money + (s.getIsFinished() ? 80 : 0), s.player.money);
				Assert.Equal(hp, s.player.getCurrentHP());
			}
			Assert.False(bonus.gameObject.active);
		}
	}

	[Fact]
	public void LevelThreeTellsItsScriptsPausesBetweenWavesAndIsWonByItsBoss()
	{
		Enter<StandardStage>(3);
		StageScriptDialog dialog = Find<StageScriptDialog>();
		Host.Run(1.1f);
		Assert.StartsWith("The Rat King himself", dialog.message.text);
		// Enemies wait until the script has been read, however long that takes.
		Host.Run(3);
		Assert.Empty(Enemies());
		ReadLines(2);
		Assert.True(Host.RunUntil(() => Enemies().Length == 2, 3));
		TapUntil(() => Enemies().Length == 0);
		Host.Run(3);
		Assert.Empty(Enemies());
		Assert.Equal("Here he comes!", dialog.message.text);
		ReadLines(1);
		// The boss wave arrives between 0.8 and 1.3 s after the last line.
		Host.Run(0.8f);
		Assert.Empty(Enemies());
		Assert.True(Host.RunUntil(() => Enemies().Length == 3, 0.5f));

		BossEnemy boss = Find<BossEnemy>();
		int kills = 0;
		s.didEnemyDie += e => kills++;
		while (!boss.isGoingToDie()) {
			TapHole(HoleOf(boss));
		}
		Host.Step();
		// The boss's death runs about 1 s at half speed, with the camera shaking and pause hidden;
		// the level is marked passed during it.
		Assert.Equal(0.5f, Time.timeScale);
		Assert.NotEqual(cameraAt, Camera.main.transform.position);
		Assert.Equal(3, kills);
		Assert.False(s.pauseBtn.active);
		Host.Run(0.9f);
		Assert.Equal(0.5f, Time.timeScale);
		Assert.True(Status(s.player, 3).isPassed);
		Host.Run(0.2f);
		Assert.Equal(1, Time.timeScale);
		Host.Run(1);
		// The closing script comes before the win panel, which shows only once it is read.
		Assert.StartsWith("The Rat King is beaten", dialog.message.text);
		Assert.False(s.winPanel.active);
		ReadLines(1);
		Assert.True(s.winPanel.active);
	}

	[Fact]
	public void AReplayHasNoInfoPanelNorScriptsAndPaysOnlyWhatABetterGradeAdds()
	{
		// Grade 3 and a best of 99 s before; a faster win improves both.
		Enter<StandardStage>(1, Passed(1, 3, 99));
		Assert.Null(Find<EnemyInfoPanel>());
		TapUntil(s.getIsFinished);
		Assert.Equal(0, Status(s.player, 1).grade);
		Assert.Equal(s.getGameDuration(), Status(s.player, 1).bestGameDuration);
		// The replay adds 30 exp; money stays at its value before the last tap, so no money reward
		// is paid.
		Assert.Equal(40 - 10, s.player.exp);
		Assert.Equal(moneyBefore, s.player.money);

		// Grade 0 and a 1 s best cannot be beaten: no exp and no best-duration event, though the
		// win is still counted.
		Enter<StandardStage>(3, Passed(3, 0, 1));
		TapUntil(s.getIsFinished);
		Assert.Null(Find<StageScriptDialog>());
		Assert.Equal(0, Status(s.player, 3).grade);
		Assert.Equal(1, Status(s.player, 3).bestGameDuration);
		Assert.Equal(1, Status(s.player, 3).winCount);
		Assert.Contains("LogEvent Win Stage:0 Level:3 win count=1", FlurryController.calls);
		Assert.DoesNotContain(FlurryController.calls, c => c.StartsWith("LogEvent Best Game Duration"));
		Assert.Equal(0, s.player.exp);
		Assert.Equal(moneyBefore, s.player.money);
		Assert.True(Host.RunUntil(() => Find<EndStagePanel>() != null, 4));
		Host.Run(3);
		Play.Tap(GameObject.Find("inventory"));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "CharacterStatus", 3));
	}

	[Fact]
	public void AtZeroHPTheStageIsLostAndItsEndPanelRetries()
	{
		StandardStage first = Enter<StandardStage>(2);
		// Misses every frame until the player is dying.
		Assert.True(Host.RunUntil(() => { TapAt(0.2f, 0.2f); return s.player.isGoingToDie(); }, 30));
		Assert.Equal(1, Status(s.player, 2).loseCount);
		Assert.Contains("LogEvent Lose Stage:0 Level:2 lose count=1", FlurryController.calls);
		Assert.False(Status(s.player, 2).isPassed);
		// The lose panel appears only after 0.6 s.
		Assert.False(s.losePanel.active);
		Host.Run(0.6f);
		Assert.True(s.losePanel.active);
		Assert.False(s.pauseBtn.active);
		Assert.True(Host.RunUntil(() => Find<EndStagePanel>() != null, 3));
		Assert.Equal("0", Find<EndStagePanel>().kill.text);
		Host.Run(3);
		Play.Tap(GameObject.Find("retry"));
		// Retry loads a new stage with full HP.
		Assert.True(Host.RunUntil(() => s != first && s.player != null, 3));
		Assert.Equal(20, s.player.getCurrentHP());
	}

	[Fact]
	public void PauseStopsTimeAndInputUntilResumeWhileRetryReloadsAndQuitLeaves()
	{
		StandardStage first = Enter<StandardStage>(2);
		Assert.True(Host.RunUntil(() => Enemies().Length > 0, 3));
		Play.Tap(s.pauseBtn);
		Assert.Equal(0, Time.timeScale);
		Assert.True(s.pauseUI.active);
		// While paused, 5 s pass with no attack and a miss costs nothing: 20 HP + 4 armor = 24.
		Host.Run(5);
		TapAt(0.2f, 0.2f);
		Assert.Equal(24, s.player.getCurrentHP() + s.player.getCurrentArmor());
		Play.Tap(GameObject.Find("resume"));
		Assert.Equal(1, Time.timeScale);
		Assert.False(s.pauseUI.active);
		TapAt(0.2f, 0.2f);
		// After resume, a miss costs 1 armor again, leaving about 3.
		Assert.InRange(s.player.getCurrentArmor(), 2.9f, 3.2f);

		// Host.Pause(true) opens the pause panel just as the button does.
		Host.Pause(true);
		Assert.True(s.pauseUI.active);
		Play.Tap(GameObject.Find("retry"));
		Assert.True(Host.RunUntil(() => s != first && Enemies().Length > 0, 5));
		Play.Tap(s.pauseBtn);
		// One frame passes before quit is tapped.
		Host.Step();
		Play.Tap(GameObject.Find("quit"));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "LevelMap_Garden", 3));
	}
}
