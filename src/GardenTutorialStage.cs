/*
 * Tutorial stage that adds guidance and limits on top of StandardStage, but only on a first try,
 * when the level has not been passed yet. In wave 0 it pins tip markers to newly generated enemies
 * and clears them when a wave-0 enemy is dismissed. In wave 1 it points a tip at the first skill
 * button and turns the attacker off. OnInit disables that button, and restartGenerator enables it
 * again once wave 1 begins. Using a skill clears every tip, and the pause and end panels grey out
 * their leave buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class GardenTutorialStage : StandardStage
{
	protected List<GameObject> tips = new List<GameObject>();

	protected GameObject tipPrefab;

	/// <summary>
	/// Set in OnInit from the level status; every tutorial behaviour checks it.
	/// </summary>
	protected bool firstTry;

	/// <summary>
	/// Shared across waves: wave 0 adds tips until the count reaches 2 and wave 1 until it reaches
	/// 3, so after two wave-0 tips, wave 1 adds only one.
	/// </summary>
	protected int tipCount;
	/// <summary>
	/// Records that wave 1 turned the attacker off, so closing the pause menu turns it off again.
	/// </summary>
	protected bool disableAttacker;

	public override void enemyGeneratedAt (int index, Enemy enemy)
	{
		base.enemyGeneratedAt (index, enemy);
		if (firstTry) {
			SimpleEnemyGenerator enemyGenerator = (SimpleEnemyGenerator)this.enemyGenerator;
			if (enemyGenerator.getCurrentWaveIndex() == 0) {
				if (tipCount >= 2) {
					return;
				}
				tipCount ++;

				GameObject tipObject = (GameObject)Instantiate(tipPrefab);
				tipObject.transform.parent = enemy.transform;
				tipObject.transform.localPosition = new Vector3(0, 0.1374116f, -1.5f);
				tips.Add(tipObject);
			} else if (enemyGenerator.getCurrentWaveIndex() == 1) {
				if (tipCount >= 3) {
					return;
				}
				tipCount ++;

				GameObject tipObject = (GameObject)Instantiate(tipPrefab);
				tipObject.transform.parent = skillButtons[0].transform;
				tipObject.transform.localPosition = new Vector3(0,0, -1);
				disableAttacker = true;
				attacker.setIsEnabled(false);
				tips.Add(tipObject);
			}
		}
	}

	protected void clearTips() {
		foreach (GameObject tipObject in tips) {
			Destroy(tipObject);
		}
		tips.Clear();
	}

	protected override void onEnemyDismissed (Enemy enemy)
	{
		SimpleEnemyGenerator enemyGenerator = (SimpleEnemyGenerator)this.enemyGenerator;
		// Only dismissals during wave 0 clear tips; the wave-1 skill-button tip stays until a
		// skill is evaluated.
		if (enemyGenerator.getCurrentWaveIndex() == 0) {
			clearTips();
		}

		base.onEnemyDismissed (enemy);
	}

	protected override void evaluateSkill (int index)
	{
		base.evaluateSkill (index);
		// Any skill use removes the remaining tips, including the one on the skill button.
		clearTips();
	}

	public override void setDisplayPauseMenu (bool isDisplay)
	{
		base.setDisplayPauseMenu (isDisplay);
		if (firstTry) {
			if (isDisplay) {
				// Greys out the pause menu's quit button and disables its HTOButton.
				GameObject quitButton = pauseUI.transform.Find("quit").gameObject;
				quitButton.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
				quitButton.GetComponent<HTOButton>().enabled = false;
			} else if (disableAttacker) {
				attacker.setIsEnabled(false);
			}
		}
	}

	protected override void showEndStagePanel ()
	{
		base.showEndStagePanel ();
		if (firstTry) {
			GameObject exitButton = endStagePanel.transform.Find("exit").gameObject;
			exitButton.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
			exitButton.GetComponent<HTOButton>().enabled = false;
			// A loss disables the inventory button and leaves retry; a win disables retry and
			// instantiates an inventory hint object instead.
			if (!isWinning) {
				GameObject inventoryButton = endStagePanel.transform.Find("inventory").gameObject;
				inventoryButton.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
				inventoryButton.GetComponent<HTOButton>().enabled = false;
			} else {
				GameObject retryButton = endStagePanel.transform.Find("retry").gameObject;
				retryButton.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1);
				retryButton.GetComponent<HTOButton>().enabled = false;
				GameObject.Instantiate(LocalResources.sharedInstance.load("GardenTutorial_InvHint"));
			}
		}
	}

	protected override void OnInit ()
	{
		base.OnInit ();

		// Evaluated once at init, so passing the level mid-session does not switch the tutorial
		// off until the stage is set up again.
		firstTry = !levelStatus.isPassed;
		if (firstTry) {
			// Swaps the first skill button's background sprite and disables it, so the skill
			// cannot be used during wave 0.
			skillButtons[0].updateSprite("StageSpriteCollection", null, "PU_itembg_d");
			skillButtons[0].GetComponent<HTOButton>().enabled = false;
			tipPrefab = (GameObject)LocalResources.sharedInstance.load("TutorialStageTip");
		}
	}

	protected override void restartGenerator ()
	{
		base.restartGenerator ();
		// When the generator restarts on wave 1, shows the equipped skill's icon on the first
		// button, enables it and calls updateCD(0).
		if (firstTry && enemyGenerator.getCurrentWaveIndex() == 1) {
			Skill skill = player.getEquipedSkillAt(0);
			skillButtons[0].GetComponent<HTOButton>().enabled = true;
			skillButtons[0].updateSprite(skill.getSpriteCollectionName(), skill.skillDefProperty.iconSpriteName, "PU_itembg_c");
			skillButtons[0].updateCD(0);
		}
	}
}
