// Skills and the tutorial stage, in scenes built by StageScene (StageTests.cs).
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class SkillTests
{
	/// <summary>
	/// Reads StageScene.stage on every use, so after each Enter or retry it names the stage just
	/// built rather than one left from an earlier scene.
	/// </summary>
	static StandardStage s { get { return StageScene.stage; } }
	/// <summary>
	/// The exact tint Greyed expects on a button the end or pause panel has switched off; equality
	/// is exact, not approximate.
	/// </summary>
	static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 1);

	/// <summary>
	/// Looks up the tutorial tip by its clone name under the given object; null means no tip is
	/// attached there.
	/// </summary>
	static Transform Tip(Component c) { return c.transform.Find("TutorialStageTip(Clone)"); }

	/// <summary>
	/// Taps the enemy's hole until it is dying, looking the hole up again on each pass; there is no
	/// frame limit, so every tap is expected to land.
	/// </summary>
	static void Kill(Enemy e)
	{
		while (!e.isGoingToDie()) {
			StageScene.TapHole(StageScene.HoleOf(e));
		}
	}

	static GameObject Panel(string button)
	{
		// The end panel appears some time after the stage finishes, so the button lookup waits up
		// to 4 s for it first.
		Assert.True(Host.RunUntil(() => Object.FindObjectOfType(typeof(EndStagePanel)) != null, 4));
		return GameObject.Find(button);
	}

	static void Greyed(GameObject button, bool greyed)
	{
		// Both the tint and the HTOButton's enabled flag are checked, so a button that only looks
		// grey but still reacts fails here.
		Assert.Equal(greyed ? grey : Color.white, button.GetComponent<tk2dSprite>().color);
		Assert.Equal(!greyed, button.GetComponent<HTOButton>().enabled);
	}

	/// <summary>Level 0 played again: no scripts, the Zap button open.</summary>
	static void Replay() { StageScene.Enter<GardenTutorialStage>(0, p => p.zoneStatusList[0].levelStatusList[0].isPassed = true); }

	[Fact]
	public void ZapSlowsTimeHitsEveryEnemyForTwiceTheDamageAndCoolsDown()
	{
		// Level 1 on a first play opens the enemy info panel; its ok button must be tapped before
		// enemies come.
		StageScene.Enter<StandardStage>(1);
		Play.Tap(GameObject.Find("ok btn"));
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 2, 5));
		Enemy[] field = StageScene.Enemies();
		// Gives the first enemy 50 HP so it outlives the zap, while the second keeps its own HP
		// and is killed by it.
		field[0].hp = 50;
		Skill zap = s.player.getEquipedSkillAt(0);
		SkillButton button = s.skillButtons[0];
		Play.Tap(button.gameObject);
		Assert.Equal(0.1f, Time.timeScale);
		// Zap's cooldown is 10 s and starts at the tap; the frames of the tap itself may already
		// have taken a little off.
		Assert.InRange(zap.getRemainingCoolDown(), 9.9f, 10);
		Assert.Equal(new Color(0.3f, 0.3f, 0.3f), s.backgrounds[0].color);
		Assert.False(button.btn.enabled);
		GameObject pre = GameObject.Find("SkillEvaluatePreAnimation(Clone)");
		Assert.True(pre.animation.IsPlaying("SkillAnimation"));

		// For the first 0.85 s only the pre-animation plays and no damage is dealt.
		Host.Run(0.85f);
		Assert.False(pre.active);
		GameObject vfx = GameObject.Find("VFX_Skill_Zap(Clone)");
		Assert.True(vfx.animation.IsPlaying("evaluate"));
		Assert.Equal(50, field[0].hp);
		Host.Run(0.3f);
		Assert.Equal(50 - 2 * s.player.getAttribute(AttributeIndex.Damage), field[0].hp);
		Assert.True(field[1].isGoingToDie());
		Assert.Equal(0.1f, Time.timeScale);

		// By about 1.55 s after the tap, time, background, effect and button are all back to
		// normal.
		Host.Run(0.4f);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(Color.white, s.backgrounds[0].color);
		Assert.False(vfx.active);
		Assert.True(button.btn.enabled);
		StageScene.TapHole(StageScene.HoleOf(field[0]));
		Assert.Equal(20, field[0].hp);
		float overlay = button.cd.scale.y;
		Host.Run(2);
		// The overlay's height is the remaining cooldown over its 10 s total. About 3.6 s after
		// the tap, roughly 6.4 s remain, so the height is about 0.64; the extra 2 s must take at
		// least 0.15 off it.
		Assert.Equal(zap.getRemainingCoolDown() / 10, button.cd.scale.y, 3);
		Assert.InRange(button.cd.scale.y, 0.5f, overlay - 0.15f);
	}

	[Fact]
	public void TheSkillDoesNothingWithNoEnemyAliveNorWhileItCoolsDown()
	{
		Replay();
		Skill zap = s.player.getEquipedSkillAt(0);
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 2, 5));
		// Clears wave 0, so the tap below finds no living enemy.
		foreach (Enemy e in StageScene.Enemies()) {
			Kill(e);
		}
		Assert.Equal(0, s.aliveEnemyCount);
		Play.Tap(s.skillButtons[0].gameObject);
		// With nothing alive the tap neither slows time nor starts the cooldown.
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, zap.getRemainingCoolDown());

		Assert.True(Host.RunUntil(() => s.aliveEnemyCount == 1, 4));
		Kill(StageScene.Enemies()[0]);
		Assert.True(Host.RunUntil(() => s.aliveEnemyCount == 2, 3));
		Enemy tough = StageScene.Enemies().First(e => !e.isGoingToDie());
		tough.hp = 100;
		// On a replay a tap hits in wave 1, and the won end panel greys nothing.
		StageScene.TapHole(StageScene.HoleOf(tough));
		Play.Tap(s.skillButtons[0].gameObject);
		Assert.True(Host.RunUntil(() => Time.timeScale == 1, 3));
		// 100 − 10 for the tap − 2·10 for the zap = 70.
		Assert.Equal(70, tough.hp);
		float left = zap.getRemainingCoolDown();
		// A second tap while cooling down neither slows time nor restarts the cooldown, which
		// keeps counting down.
		Play.Tap(s.skillButtons[0].gameObject);
		Assert.Equal(1, Time.timeScale);
		Assert.True(zap.getRemainingCoolDown() < left);
		Host.Run(1.5f);
		Assert.Equal(70, tough.hp);
		Kill(tough);
		Assert.True(Host.RunUntil(s.getIsFinished, 5));
		// Replays grey nothing on the won end panel and show no inventory hint.
		Greyed(Panel("exit"), false);
		Greyed(GameObject.Find("retry"), false);
		Assert.Null(GameObject.Find("GardenTutorial_InvHint(Clone)"));
	}

	[Fact]
	public void SlowedEnemiesCountDownToTheirAttackAtTheSlowFactorForItsDuration()
	{
		// Zap's button fires a slow: an AreaOfSlowSkillDef with Zap's property in its place before the stage reads it.
		StageScene.Enter<GardenTutorialStage>(0, p => {
			p.zoneStatusList[0].levelStatusList[0].isPassed = true;
			SkillDef zap = SkillConstant.sharedInstance.getSkillDefByPrefix("Zap");
			AreaOfSlowSkillDef slow = zap.gameObject.AddComponent<AreaOfSlowSkillDef>();
			slow.init(null, zap.getProperty(), zap.components);
			SkillConstant.sharedInstance.skillDefs["Zap"] = slow;
		});
		// The stage must be entered first; onEnemyAttacked is hooked only after the tap, and start
		// is taken before it.
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 1, 5));
		Enemy slowed = StageScene.Enemies()[0];
		float start = Time.time;
		Play.Tap(s.skillButtons[0].gameObject);
		Dictionary<Enemy, float> attackedAfter = new Dictionary<Enemy, float>();
		// Keyed by enemy and overwritten on each attack, it records each enemy's latest attack
		// time, measured from just before the tap.
		Enemy.onEnemyAttacked += e => attackedAfter[e] = Time.time - start;
		Assert.True(Host.RunUntil(() => attackedAfter.ContainsKey(slowed), 8));
		// The earliest attacker other than the slowed rat serves as the unslowed baseline.
		Enemy other = attackedAfter.OrderBy(a => a.Value).First(a => a.Key != slowed).Key;
		// Rats attack 3 s after showing up; the slowed one gained only 0.3 s in the 3 s of its slow,
		// and none in the skill's 0.15 s.
		Assert.InRange(attackedAfter[other], 3.4f, 3.6f);
		// 0.15 s of skill, then 3 s slowed that count as 0.3 s, then the remaining 2.7 s at full
		// speed: 0.15 + 3 + 2.7 ≈ 5.85.
		Assert.InRange(attackedAfter[slowed], 5.8f, 5.9f);
	}

	[Fact]
	public void TheTutorialsFirstTryLocksTheSkillUntilWaveOneAndLeadsToTheInventory()
	{
		// A first try at level 0: the player status is left unpassed, so the tutorial scripts and
		// locks are active.
		StageScene.Enter<GardenTutorialStage>(0);
		SkillButton button = s.skillButtons[0];
		StageScene.ReadLines(2);
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 2, 4));
		// During wave 0 the skill button is disabled and its icon hidden.
		Assert.False(button.btn.enabled);
		Assert.False(button.icon.gameObject.active);
		Enemy[] wave0 = StageScene.Enemies();
		Assert.All(wave0, e => Assert.NotNull(Tip(e)));
		Kill(wave0[0]);
		Host.Run(0.5f);
		// Once one wave-0 rat is killed, the other rat's tip is removed within 0.5 s.
		Assert.Null(Tip(wave0[1]));
		Kill(wave0[1]);
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Any(e => !e.isGoingToDie()), 4));
		Enemy third = StageScene.Enemies().Single(e => !e.isGoingToDie());
		Assert.Null(Tip(third));
		Kill(third);
		Host.Run(0.5f);
		StageScene.ReadLines(1);
		// After the next script line, the skill opens with no cooldown showing and a tip on its
		// button instead of on the enemies.
		Assert.True(button.btn.enabled);
		Assert.True(button.icon.gameObject.active);
		Assert.Equal(0, button.cd.scale.y);
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 2, 3));
		Assert.NotNull(Tip(button));
		Assert.DoesNotContain(StageScene.Enemies(), e => Tip(e) != null);

		Enemy rat = StageScene.Enemies()[0];
		StageScene.TapHole(StageScene.HoleOf(rat));
		Assert.Equal(10, rat.hp);
		GameObject quit = s.pauseUI.transform.Find("quit").gameObject;
		// Build gives pause buttons no sprite, so one is added for Greyed to read a colour from.
		quit.AddComponent<tk2dSprite>();
		Play.Tap(s.pauseBtn);
		Greyed(quit, true);
		Play.Tap(GameObject.Find("resume"));
		StageScene.TapHole(StageScene.HoleOf(rat));
		// Ordinary taps in this wave stop hurting after the first: the rat stays at 10 until the
		// skill is used.
		Assert.Equal(10, rat.hp);

		// The zap removes the button's tip and ends the stage.
		Play.Tap(button.gameObject);
		Assert.Null(Tip(button));
		Assert.True(Host.RunUntil(s.getIsFinished, 5));
		StageScene.ReadLines(1);
		GameObject exit = Panel("exit");
		Greyed(exit, true);
		Greyed(GameObject.Find("retry"), true);
		// After the first tutorial win, only the inventory button stays open and its hint appears.
		Greyed(GameObject.Find("inventory"), false);
		Assert.NotNull(GameObject.Find("GardenTutorial_InvHint(Clone)"));
	}

	[Fact]
	public void TheTutorialsLossLeadsToRetryAndAReplayHasNoTutorial()
	{
		StageScene.Enter<GardenTutorialStage>(0);
		StageScene.ReadLines(2);
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 2, 4));
		// With no armor and 1 HP, the next attack loses the stage.
		s.player.setCurrentArmor(0);
		s.player.setCurrentHP(1);
		Assert.True(Host.RunUntil(s.getIsFinished, 4));
		StageScene.ReadLines(1);
		Greyed(Panel("exit"), true);
		// A tutorial loss leaves only retry open and shows no inventory hint.
		Greyed(GameObject.Find("inventory"), true);
		Greyed(GameObject.Find("retry"), false);
		Assert.Null(GameObject.Find("GardenTutorial_InvHint(Clone)"));

		Replay();
		Assert.True(Host.RunUntil(() => StageScene.Enemies().Length == 2, 4));
		// On a replay the skill is open from wave 0 and no tip appears anywhere.
		Assert.True(s.skillButtons[0].btn.enabled);
		Assert.Null(GameObject.Find("TutorialStageTip(Clone)"));
		GameObject quit = s.pauseUI.transform.Find("quit").gameObject;
		quit.AddComponent<tk2dSprite>();
		Play.Tap(s.pauseBtn);
		Greyed(quit, false);
		Play.Tap(GameObject.Find("resume"));
		s.player.setCurrentArmor(0);
		s.player.setCurrentHP(1);
		Assert.True(Host.RunUntil(s.getIsFinished, 4));
		Greyed(Panel("exit"), false);
		Greyed(GameObject.Find("inventory"), false);
	}
}
