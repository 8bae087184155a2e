/*
 * Runs the presentation of a standard battle stage on top of Stage. On init it snapshots the
 * player's money, level, experience and grade, resets skill cooldowns, and fills the HP, skill and
 * equipment UI. On game start a coroutine holds input and enemies through a countdown animation
 * before the generator starts. During play it refreshes skill cooldowns each frame, keeps the HP,
 * armor and enemy bars current from callbacks, counts kills, and routes event points and skill
 * taps. A win or loss hides the UI, slides a result panel and then shows an end-stage panel built
 * from the init snapshot.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class StandardStage : Stage 
{
	public const float shakingMovement = 0.05f;
	
	public float score;
	public tk2dTextMesh scoreText;
	
	public Transform ui;
	public GameObject pauseBtn;
	public GameObject winPanel;
	public GameObject losePanel;
	
	protected EndStagePanel endStagePanel;
	private int previousMoney;
	private int previousLevel;
	private int previousExpReq;
	private int previousExp;
	
	protected int killCount;
	protected int comboCount;
	
	//player hp gauge
	public BarIndicator playerHPBarIndicator;
	public BarIndicator playerArmorBarIndicator;
	public GameObject playerHPBarWrapper;
	
	//enemy info panel
	public tk2dSprite enemyIcon;
	public BarIndicator enemyHPBarIndicator;
	public tk2dTextMesh enemyName;
	public GameObject enemyHPBarWrapper;
	
	protected Enemy displayingEnemy;
	protected Vector3 mainCameraPos;
	
	//the effect for generator's restart
	//magic animation
	public GameObject generatorRestartAnimation;
	
	//skills buttons
	public SkillButton[] skillButtons;
	
	//specific behavior that event point does to stage
	EventPointManager eventPointManager = new EventPointManager();
	
	private bool isDim = false;
	
	//patch up
	public tk2dSprite weaponIcon;
	public tk2dSprite armorIcon;
	
	/// <summary>
	/// A square 1.3 units wide centered on the origin, from (-0.65, -0.65) to (0.65, 0.65).
	/// </summary>
	public override Rect attackableFrame{
		get{
			float size = 1.3f;
			return new Rect(-size / 2f, -size / 2f, size, size);
		}
	}
	
	private float _pointSpaceWidth = -1;
	public override float pointSpaceWidth
	{
		get{
			// Computed once from the vertical distance between points[3] and points[0], then
			// cached; -1 marks it as not yet computed.
			if(_pointSpaceWidth < 0){
				_pointSpaceWidth = points[3].position.y - points[0].position.y;
			}	
			
			return _pointSpaceWidth;	
		}
	}

	protected override void OnInit ()
	{
		// These snapshots, with prevGrade, are the baseline for the gains shown in
		// showEndStagePanel, so they must be taken before play changes the player.
		previousMoney = player.money;
		previousLevel = player.level;
		previousExpReq = player.expRequirement;
		previousExp = player.exp;

		prevGrade = levelStatus.grade;

		mainCameraPos = Camera.mainCamera.transform.position;
		
		foreach(Skill skill in player.skills)
		{
			if(skill != null)
			{
				skill.resetCoolDown();
			}
		}
		
		updatePlayerHP();
		
		updateSkillButtons();
		
		updatePlayerInfo();
		
		playerHPBarWrapper.gameObject.SetActiveRecursively(true);
		enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
	}
	
	protected override void OnGameStart ()
	{
		StartCoroutine(startAnimation());
	}
	
	protected override void Update ()
	{
		base.Update ();
		player.timePassed(Time.deltaTime);
		updateSkillButtonCDs();
	}
	
	protected void updateSkillButtonCDs()
	{
		// Expects player.skills to have at least as many entries as skillButtons. The value passed
		// is remaining over total cooldown; for example, 3 of 10 seconds left gives 0.3.
		for(int i = 0; i < skillButtons.Length; i++)
		{
			Skill skill = player.skills[i];
			
			if(skill != null)
			{
				skillButtons[i].updateCD(skill.getRemainingCoolDown() / skill.getCoolDown());
			}
		}
	}
	
	public override void release ()
	{
		base.release();
	}
	
	/// <summary>
	/// Input and enemies stay off for 1 second plus the countdown clip length, and the generator
	/// starts only after both are re-enabled.
	/// </summary>
	protected IEnumerator startAnimation()
	{
		setInputEnabled(false);
		setEnemySystemEnabled(false);
		
		yield return new WaitForSeconds(1f);
		
		GameObject anim = (GameObject)Instantiate(LocalResources.sharedInstance.load("StageStartAnimation"));
		anim.animation.Play();
		Utility.playOneShot("Countdown");
		
		yield return new WaitForSeconds(anim.animation.clip.length);
		Destroy(anim);
		
		setInputEnabled(true);
		setEnemySystemEnabled(true);
		
		startGenerator();
	}
	
	protected override void onUITapped (GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		if(!isInputEnabled)
			return;
		
		base.onUITapped (sender, targetHTO, touch, fromPos);
		
		// Skill names are handled first and normally stop here. A skill tap with no enemies alive
		// returns false and falls through to the switch, where it matches nothing.
		if(onSkillButtonTapped(targetHTO.name))
			return;
		
		switch(targetHTO.name){
			case "pause":
				setDisplayPauseMenu(true);
				break;
		}
	}
	
	protected override void hideUI()
	{
		pauseBtn.active = false;
		playerHPBarWrapper.gameObject.SetActiveRecursively(false);
		enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
		setEnemySystemEnabled(false);
	}

	protected override void onGameWin ()
	{
		StartCoroutine(winGameAnimation());
	}
	
	/// <summary>
	/// The panel shows for 2 seconds, then slides up 0.65 units over 0.5 seconds, and the end panel
	/// appears when the slide ends.
	/// </summary>
	protected virtual IEnumerator winGameAnimation()
	{
		winPanel.SetActiveRecursively(true);
		hideUI();
		
		yield return new WaitForSeconds(2f);
		iTween.MoveBy(winPanel, iTween.Hash("amount", new Vector3(0, 0.65f, 0), "time", 0.5f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);

		showEndStagePanel();
	}
	
	protected override void onGameOver ()
	{
		StartCoroutine(loseGameAnimation());
	}
	
	protected virtual IEnumerator loseGameAnimation()
	{
		// On a loss, enemies stop at once, but the UI stays up for another 0.5 seconds before it
		// is hidden and the lose panel shown.
		setEnemySystemEnabled(false);
		yield return new WaitForSeconds(0.5f);
		
		hideUI();
		losePanel.SetActiveRecursively(true);
		
		yield return new WaitForSeconds(2f);
		iTween.MoveBy(losePanel, iTween.Hash("amount", new Vector3(0, 0.65f, 0), "time", 0.5f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);
		
		showEndStagePanel();
	}
	
	protected virtual void showEndStagePanel()
	{
		// The panel is created once, placed at z -1 and reused.
		if(endStagePanel == null)
		{
			endStagePanel = ((GameObject)Instantiate(LocalResources.sharedInstance.load("EndStagePanel"))).GetComponent<EndStagePanel>();
			endStagePanel.transform.position = new Vector3(0, 0, -1);
		}
		
		// Experience gain is read before updateLevel runs; for example, previousExp 80 and exp 130
		// give 50.
		int expGain = player.exp - previousExp;
		player.updateLevel();
		
		int moneyGain = player.money - previousMoney;

		endStagePanel.displayResult(killCount, comboCount, grade, prevGrade, moneyGain, getGameDuration(), expGain, previousLevel, previousExpReq, previousExp, player.level, player.expRequirement, player.exp);
		// The handler unsubscribes itself on dismissal, so each display adds one subscription that
		// is removed when its panel is dismissed.
		endStagePanel.onPanelDismiss += onEndStageDisplayFinish;
	}
	
	private void onEndStageDisplayFinish(string btnName)
	{
		endStagePanel.onPanelDismiss -= onEndStageDisplayFinish;

		switch(btnName){
			case "inventory":
				NavigationController.sharedInstance.goScene("CharacterStatus");
				break;
			case "retry":
				NavigationController.sharedInstance.reloadScene();
				break;
			case "exit":
				NavigationController.sharedInstance.popScene();
				break;
		}
	}
	
	protected override void onPlayerHPChange (Player sender)
	{
		updatePlayerHP();		
	}
	
	protected void updatePlayerHP()
	{
		float maxHP = player.maxHP;
		
		// Animates from the previous to the current HP fraction; for example, maxHP 200, prevHP
		// 150 and current HP 120 animate from 0.75 to 0.6.
		playerHPBarIndicator.setIndexAnimated(player.prevHP / maxHP, player.getCurrentHP() / maxHP);
	}
	
	protected override void onPlayerArmorChange (Player sender)
	{
		updatePlayerArmor();		
	}
	
	protected void updatePlayerArmor()
	{
		float maxArmor = player.maxArmor;
		
		// Rising armor jumps straight to the new fraction; only a drop or no change is animated.
		if(player.prevArmor < player.getCurrentArmor()){
			playerArmorBarIndicator.setIndex(player.getCurrentArmor() / maxArmor);
		}
		else
		{
			playerArmorBarIndicator.setIndexAnimated(player.prevArmor / maxArmor, player.getCurrentArmor() / maxArmor);
		}
	}
	
	public override void enemyGeneratedAt (int index, Enemy enemy)
	{
		base.enemyGeneratedAt (index, enemy);
		// The event points of each spawned enemy are registered here and removed in
		// onEnemyDismissed.
		foreach(EventPoint eventPoint in enemy.eventPoints){
			eventPointManager.addEventPoint(eventPoint);
		}
	}
	
	protected override void onEnemyReduceHP (Enemy enemy)
	{
		base.onEnemyReduceHP (enemy);
		enemyHPBarWrapper.gameObject.SetActiveRecursively(true);
		enemyName.text = enemy.getName();
		enemyName.Commit();
		enemy.setIcon(enemyIcon);
		
		displayingEnemy = enemy;
		float maxHP = displayingEnemy.enemyProperty.attribute.hp;
		// An enemy whose max HP is zero shows a full bar, which avoids dividing by zero.
		if(maxHP == 0)
		{
			enemyHPBarIndicator.setIndex(1);
			return;
		}

		enemyHPBarIndicator.setIndexAnimated(displayingEnemy.prevHP / maxHP, displayingEnemy.hp / maxHP);
	}
	
	public override void shakeCamera(bool isUIStatic, Vector3 magnitude, float duration)
	{
		// dirty
		if(isUIStatic)
			ui.parent = Camera.main.transform;
		
		// When isUIStatic is set, ui has just been parented to the main camera, so it moves with
		// the shaking camera and holds still on screen; the parent is not restored here.
		base.shakeCamera (isUIStatic, magnitude, duration);
	}
		
	protected override void onEnemyDead (Enemy enemy)
	{
		killCount++;
		base.onEnemyDead (enemy);
	}
	
	protected override void onEnemyDismissed (Enemy enemy)
	{
		foreach(EventPoint eventPoint in enemy.eventPoints)
		{
			eventPointManager.removeEventPoint(eventPoint);
		}
		// The enemy panel is hidden only if the dismissed enemy is the one on display.
		if(enemy == displayingEnemy){
			displayingEnemy = null;
			enemyHPBarWrapper.gameObject.SetActiveRecursively(false);
		}	
		
		base.onEnemyDismissed (enemy);
	}
	
	public override void receiveEvent (EventPointTriggerrer eventPointTriggerrer)
	{
		// The manager handles the trigger before the base stage sees the event.
		eventPointManager.trigger(eventPointTriggerrer, eventPointTriggerrer.getHTO());
		base.receiveEvent (eventPointTriggerrer);
	}
	
	protected override void restartGenerator ()
	{
		StartCoroutine(animateGeneratorRestart());
	}
	
	/// <summary>
	/// The restart animation is shown and played, and the base generator restart is held back
	/// until its clip length has passed.
	/// </summary>
	protected IEnumerator animateGeneratorRestart()
	{
		Utility.playOneShot("RPGStory_Earthquake_v1");
		// The 5-second camera shake keeps its own timing, independent of the clip length awaited
		// below.
		shakeCamera(true, new Vector3(0.1f, 0.1f, 0), 5);
		generatorRestartAnimation.SetActiveRecursively(true);
		generatorRestartAnimation.animation.Play();
		yield return new WaitForSeconds(generatorRestartAnimation.animation.clip.length);
		generatorRestartAnimation.SetActiveRecursively(false);
		
		base.restartGenerator();
	}
	
	private void updateSkillButtons()
	{
		for(int i = 0; i < skillButtons.Length; i++)
		{
			Skill skill = player.getEquipedSkillAt(i);
			
			if(skill == null)
			{
				// An empty slot shows a background with no icon and gets no cooldown update.
				skillButtons[i].updateSprite("StageSpriteCollection", null, "PU_itembg_d");
			}
			else
			{
				skillButtons[i].updateSprite(skill.getSpriteCollectionName(), skill.skillDefProperty.iconSpriteName, "PU_itembg_c");
				skillButtons[i].updateCD(0);
			}
		}
	}
	
	protected bool onSkillButtonTapped(string htoName)
	{
		if(!htoName.StartsWith("skill"))
			return false;
		
		// Parses the slot index from the characters after the first six; for example, "skill_2"
		// gives 2. A name that does not parse throws FormatException.
		int skillIndex = int.Parse( htoName.Substring( 6 ) );
		Skill skill = player.getEquipedSkillAt(skillIndex);
		
		if(skill != null)
		{
			if(aliveEnemyCount == 0)
			{
				return false;
			}
			
			evaluateSkill(skillIndex);
		}
		
		return true;
	}
	
	protected virtual void evaluateSkill(int index)
	{
		// A skill whose evaluate returns true locks input and enemies until didSkillFinished
		// re-enables them.
		if(player.getEquipedSkillAt(index).evaluate())
		{
			setInputEnabled(false);
			setEnemySystemEnabled(false);
		}
	}

	protected override void didSkillFinished (Skill sender)
	{
		setInputEnabled(true);
		setEnemySystemEnabled(true);
	}

	/*
	 * @Override
	 */
	public override void setDimBackground(bool isDim)
	{
		// Repeated calls with the same value do nothing; dimming tints every background to 30%
		// grey.
		if(this.isDim == isDim)
			return;

		this.isDim = isDim;

		foreach(tk2dSprite sprite in backgrounds){
			sprite.color = isDim? new Color(0.3f, 0.3f, 0.3f) : Color.white;
		}
	}
	
	// override
	public override void onAttackDidntHitEnemy ()
	{
		receiveBeingAttackedEvent(new BeingAttackedEvent(this, 1f));
	}
	
	// dirty
	public override void setInputEnabled(bool isEnabled)
	{
		base.setInputEnabled(isEnabled);
		
		// The pause button and every skill button follow the base input state.
		pauseBtn.GetComponent<HTOButton>().enabled = isEnabled;
		
		foreach(SkillButton skillBtn in skillButtons)
		{
			skillBtn.setUIEnable(isEnabled);
		}
	}
	
	// dirty
	protected void updatePlayerInfo()
	{
		// Slot 0 is read as the weapon and slot 1 as the armor; an empty slot hides its icon.
		GameUnit weapon = player.equipedGameUnits[0];
		if(weapon == null)
		{
			weaponIcon.gameObject.active = false;
		}
		else
		{
			TK2DUtility.sharedInstance.changeSprite(weaponIcon, weapon.getSpriteCollectionName(), weapon.getIconSpriteName());
		}
		
		GameUnit armor = player.equipedGameUnits[1];
		if(armor == null)
		{
			armorIcon.gameObject.active = false;
		}
		else
		{
			TK2DUtility.sharedInstance.changeSprite(armorIcon, armor.getSpriteCollectionName(), armor.getIconSpriteName());
		}
	}
}
