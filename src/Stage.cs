/*
 * Base MonoBehaviour for one gameplay level. Start reads the selected level's status, collects
 * pointCount spawn slots named "pt0", "pt1" and so on, and hooks static player, enemy, skill and
 * damage events. It then runs the subclass OnInit and steps a forward-only state machine: begin
 * script, enemy info panel, then game. enemyGeneratedAt and onEnemyDismissed keep enemies,
 * freeHoles and the alive count in step. When every slot is empty and the generator reports
 * finished, winGame grades the run, pays rewards and saves the player. Subclasses supply the UI
 * through the abstract hooks, and release unhooks the static events when the object is destroyed
 * outside application quit.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Stage : MonoBehaviour
{

	// delegate
	public delegate void DidEnemyDie(Enemy enemy);
	/// <summary>
	/// Receives the slot index the enemy left as well as the enemy itself.
	/// </summary>
	public delegate void DidEnemyDismissed (int index, Enemy enemy);

	public delegate void OnStageStart(Stage sender);
	/// <summary>
	/// Static and fired first thing in Start, so handlers see this stage before levelStatus, points
	/// and the event hooks are set up.
	/// </summary>
	public static OnStageStart onStageStart;
	/// <summary>
	/// Start finds one scene object per slot, "pt0" through "pt" + (pointCount - 1);
	/// GameObject.Find returns null for a missing name, so the .transform access then throws.
	/// </summary>
	public int pointCount = 9;
	public float tappingAreaSize = 0.4f;
	public DidEnemyDie didEnemyDie;	// receiver class need to add itself to this event
	public DidEnemyDismissed didEnemyDismissed;

	public GameObject winBtn;
	public Player player;

	/// <summary>
	/// Resting camera position captured in Start; shakeCamera snaps back to it before each shake so
	/// repeated shakes do not drift.
	/// </summary>
	protected Vector3 camaraPos;

	protected LevelStatus levelStatus;
	protected bool isReplay = false;
	protected bool isInputEnabled = true;
	protected Dialog dialog;
	/// <summary>
	/// Set by OnApplicationQuit so that OnDestroy skips release during application shutdown.
	/// </summary>
	private bool isQutting=false;

	/// <summary>
	/// Holds one of the State_ constants; moveToNextState tests state &lt; target in each branch,
	/// so it only ever moves forward.
	/// </summary>
	protected int state;

	public const int State_Start = 0;
	public const int State_Script = 1;
	public const int State_EnemyInfo = 2;
	public const int State_Game = 3;
	
	protected bool isStarted = false;
	
	/// <summary>
	/// Indexed by slot: points holds every slot, freeHoles holds the slots with no enemy, and
	/// enemies holds null for an empty slot; Start sizes all three to pointCount.
	/// </summary>
	public List<Transform> points;
	public tk2dSprite[] backgrounds;
	public List<Transform> freeHoles;
	protected List<Enemy> enemies;
	
	protected string bgmName;
	
	protected EnemyGenerator enemyGenerator;
	protected StageStory stageStory;
	protected EnemyInfoPanel enemyInfoPanel;
	
	/// <summary>
	/// Raised in enemyGeneratedAt and lowered in onEnemyDead; onEnemyDismissed lowers it only for
	/// an enemy that is not going to die, so an enemy that dies and is then dismissed is counted
	/// once.
	/// </summary>
	private int _aliveEnemyCount = 0;
	
	public BeingDamagedVFX beingDamagedVFX;
	public GameObject blockVFX;

	/// <summary>
	/// Counts only generator running time: startGenerator stamps setStartTime and
	/// stopGameDurationCounter adds the elapsed span, e.g. running 0–20 s and 30–45 s gives 35.
	/// </summary>
	protected float gameDuration = 0f;
	protected float setStartTime;

	/// <summary>
	/// Set when the generator pauses after a set; onEnemyDismissed reads it once the last enemy
	/// leaves to decide on wave scripts or a restart.
	/// </summary>
	protected bool isGeneratorPausedForAniamtion = false;
	
	protected float weaponStatusMax;
	protected float weaponStatus;
	
	protected bool isFinished = false;
	/// <summary>
	/// These result fields are set by winGame and gameOver but are not read in this class.
	/// </summary>
	protected bool isWinning;
	protected bool isNewDurationRecord;
	protected int prevGrade;
	protected int grade;
	
	public Attacker attacker;
	public GameObject pauseUI;
	
	//abstract method
	protected abstract void OnInit();
	protected abstract void OnGameStart();
	public abstract Rect attackableFrame
	{
		get;
	}
	public abstract float pointSpaceWidth
	{
		get;
	}

	protected abstract void hideUI();	
	protected abstract void onGameWin();
	protected abstract void onGameOver();

	protected void OnApplicationQuit()
	{
		isQutting=true;
	}

	protected void OnDestroy()
	{
		if(isQutting)return;
		release();
	}

	protected void OnApplicationPause(bool isPause)
	{
		// Only pausing opens the menu; returning to the app leaves it open until "resume" is
		// tapped.
		if(isPause)setDisplayPauseMenu(true);
	}

	protected void Start()
	{
		if(onStageStart!=null)onStageStart(this);

		//hide winBtn in release
		if(!Debug.isDebugBuild)
		{
			// Outside debug builds the debug win button is removed from the scene.
			Destroy(winBtn);
		}
	
		camaraPos = Camera.main.transform.position;

		levelStatus = player.zoneStatusList[SharedData.selectedZoneIndex].levelStatusList[SharedData.selectedLevelIndex];

		// A level that has already been passed skips the begin, enemy-info, wave, win and lose
		// scripts.
		isReplay = levelStatus.isPassed;

		points = new List<Transform>(pointCount);
		freeHoles = new List<Transform>(pointCount);
		enemies = new List<Enemy>(pointCount);
		for(int i=0;i<pointCount; ++i)
		{
			Transform p = GameObject.Find("pt" + i).transform;
		 	points.Add(p);
		 	freeHoles.Add(p);
			enemies.Add(null);
		}

		//init event
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
		
		dialog = Dialog.create();

		Player.onPlayerDie += onPlayerDie;
		Player.onPlayerHPChange += onPlayerHPChange;
		Player.onPlayerArmorChange += onPlayerArmorChange;

		Enemy.onEnemyReduceHP += onEnemyReduceHP;
		Enemy.onEnemyDead += onEnemyDead;
		Enemy.onEnemyAttacked += onEnemyAttacked;
		Enemy.onEnemyDismissed += onEnemyDismissed;
		
		Skill.didSkillFinished += didSkillFinished;
		
		isFinished = false;
		
		// Must be set before the dialog is first created, because sharedInstance reads ZPos only
		// at creation.
		StageScriptDialog.ZPos = -3;
		
		BeingAttackedEvent.onBeingDamaged += onBeingDamaged;
		BeingAttackedEvent.onDamageBlocked += onDamageBlocked;
		
		// Turned off for the whole stage and turned back on in release.
		PurchaseManager.SetTapPointChecking(false);

		// moveToNextState, which is called next, reads stageStory and enemyInfoPanel, so
		// setComponentList has to have run by the end of OnInit.
		OnInit();
		
		state = State_Start;
		// Placeholder music that plays until startGame switches to bgmName.
		Utility.playMusic("DVBirds",true);
		
		moveToNextState();
	}
	
	/// <summary>
	/// Each call jumps to the first applicable state above the current one. A replay goes from
	/// Start straight to Game. A first play with no begin scripts but with a panel goes to
	/// EnemyInfo, and onEnemyInfoPanelFinish then calls again to reach Game. At State_Game the
	/// method does nothing.
	/// </summary>
	protected void moveToNextState()
	{
		//show begin script
		if(state < State_Script && !isReplay && stageStory!=null && stageStory.stageBeginScripts != null && stageStory.stageBeginScripts.Count > 0)
		{
			state = State_Script;
			setInputEnabled(false);
			setEnemySystemEnabled(false);
			// onStartScriptFinish removes itself, so later wave, win or lose scripts finishing do
			// not re-enter this flow.
			StageScriptDialog.onScriptFinish += onStartScriptFinish;
			StageScriptDialog.ShowScripts(stageStory.stageBeginScripts);

		}
		//show enemy info	
		else if (state < State_EnemyInfo && !isReplay && enemyInfoPanel!=null)
		{
			state = State_EnemyInfo;
			setInputEnabled(false);
			setEnemySystemEnabled(false);
			enemyInfoPanel.display();
		}
		else if(state < State_Game)
		{
			state = State_Game;
			startGame();
		}
	}
	
	
	
	
	protected virtual void Update() 
	{
	}
	
	protected virtual void startGame()
	{
		isStarted = true;
		Utility.playMusic(bgmName,true);
		setInputEnabled(true);
		setEnemySystemEnabled(true);
		OnGameStart();
	}

	/// <summary>
	/// The events are static, so a handler left attached would keep calling into this stage after
	/// it is destroyed.
	/// </summary>
	public virtual void release()
	{
		PropertyComponentPointer.clearFileCache();

		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onPauseMenuUITapped;
		Player.onPlayerDie -= onPlayerDie;
		Player.onPlayerHPChange -= onPlayerHPChange;
		Player.onPlayerArmorChange -= onPlayerArmorChange;
		Enemy.onEnemyReduceHP -= onEnemyReduceHP;
		Enemy.onEnemyDead -= onEnemyDead;
		Enemy.onEnemyAttacked -= onEnemyAttacked;
		Enemy.onEnemyDismissed -= onEnemyDismissed;
		Skill.didSkillFinished -= didSkillFinished;
		// Assigning null drops every subscriber to onScriptFinish, not only this stage's handlers.
		StageScriptDialog.onScriptFinish=null;
		BeingAttackedEvent.onBeingDamaged -= onBeingDamaged;
		BeingAttackedEvent.onDamageBlocked -= onDamageBlocked;
		PurchaseManager.SetTapPointChecking(true);
	}
	
	
	protected virtual void onStartScriptFinish()
	{
		setInputEnabled(true);
		StageScriptDialog.onScriptFinish -= onStartScriptFinish;
		moveToNextState();
	}
	
	protected virtual void onEnemyInfoPanelFinish()
	{
		setInputEnabled(true);
		moveToNextState();
	}
	
	// Player
	protected virtual void onPlayerDie(Player sender)
	{
		gameOver();
	}
	
	protected virtual void onPlayerHPChange(Player sender)
	{
	}
	
	protected virtual void onPlayerArmorChange(Player sender)
	{
	}

	public void setComponentList(StageComponentList list)
	{


		bgmName=list.getBgmName();
		
		List<string> bgPaths=list.getBackgroundSpriteNames();
		// Each path i changes backgrounds[i], so backgrounds needs at least as many entries as the
		// path list.
		if(bgPaths!=null)for(int i=0;i<bgPaths.Count;++i)
		{
			TK2DUtility.sharedInstance.changeSprite(backgrounds[i],list.getBackgroundSpriteCollectionName(), bgPaths[i]);
		}
		
		stageStory = list.getStageStory();
		
		enemyGenerator = list.getEnemyGenerator();


		if(list.getEnemyInfoPanelName()!=null)
		{
	
			enemyInfoPanel = ((GameObject)Instantiate(LocalResources.sharedInstance.load(list.getEnemyInfoPanelName()))).GetComponent<EnemyInfoPanel>();

			enemyInfoPanel.onFinish += onEnemyInfoPanelFinish;
			// Placed at z -3, the same depth Start gives StageScriptDialog.ZPos.
			enemyInfoPanel.transform.position=new Vector3(0,0,-3);
		}
	}

	public int aliveEnemyCount
	{
		get
		{
			return _aliveEnemyCount;
		}
	}
	
	/// <summary>
	/// index must be a valid slot; the slot's transform is removed from freeHoles and the enemy is
	/// moved onto it.
	/// </summary>
	public virtual void enemyGeneratedAt(int index, Enemy enemy)
	{
		this._aliveEnemyCount += 1;

		enemies[index] = enemy;
		freeHoles.RemoveAll(delegate(Transform t){return t==points[index];});
		enemy.transform.position=points[index].position;
	}
	
	public virtual void shakeCamera(bool isUIStatic, Vector3 magnitude, float duration)
	{
		// Stopping the running shake and resetting to camaraPos first means each shake starts from
		// the resting position.
		iTween.Stop(Camera.main.gameObject);
		Camera.main.transform.position = camaraPos;
		iTween.ShakePosition(Camera.main.gameObject,magnitude,duration);
	}
	
	protected virtual void onEnemyReduceHP(Enemy enemy)
	{
	}
	
	protected virtual void onEnemyDead(Enemy enemy)
	{
		_aliveEnemyCount -= 1;

		if(didEnemyDie !=null)didEnemyDie(enemy);
			
		// Only bosses trigger these extra effects, each gated by its own property values.
		if(typeof(BossEnemy).IsAssignableFrom(enemy.GetType()))
		{
			BossEnemy bossEnemy = (BossEnemy) enemy;
			
			float duration = bossEnemy.bossEnemyProperty.dieShakeCameraDuration;
			Vector3 magnitude = bossEnemy.bossEnemyProperty.dieShakeCamera;
			if(duration > 0 && magnitude != Vector3.zero)
			{
				shakeCamera(true,magnitude,duration);
			}
			
			float slowDuration = bossEnemy.bossEnemyProperty.dieSlowDuration;
			float slowScale = bossEnemy.bossEnemyProperty.dieSlow;
			if(slowDuration > 0 && slowScale != 1f)
			{
				Time.timeScale = slowScale;
				// WaitForSeconds runs on scaled time, so the wait is multiplied by the scale:
				// slowDuration 2 with dieSlow 0.25 waits 0.5 scaled seconds, which is 2 real
				// seconds.
				StartCoroutine(delayResumeTimeScale(slowDuration*slowScale));
			}
			
			if(bossEnemy.bossEnemyProperty.winGameUponDie)
			{
				setInputEnabled(false);
				setEnemySystemEnabled(false);
				StartCoroutine(bossDieAnimation());
			}
		}
	}

	protected IEnumerator delayResumeTimeScale(float duration)
	{
		yield return new WaitForSeconds(duration);
		Time.timeScale = 1f;
	}
	
	protected IEnumerator bossDieAnimation()
	{
		// Waits one fixed step, then kills every enemy still in a slot with SFX muted, and then
		// hides the UI.
		yield return new WaitForFixedUpdate();
		Utility.setSFXEnabled(false);
		foreach(Enemy enemy in enemies)
		{
			if(enemy != null)
				enemy.die();
		}
		Utility.setSFXEnabled(true);
		hideUI();
	}
	

	protected virtual void onEnemyAttacked(Enemy enemy)
	{
	
	}
	
	protected virtual void onEnemyDismissed(Enemy enemy)
	{
		if(!enemy.isGoingToDie()) _aliveEnemyCount -= 1;

		int index = enemies.IndexOf(enemy);

		// IndexOf returns -1 for an enemy that is not in any slot; such calls are logged and
		// ignored.
		if(index < 0 || index > pointCount)
		{
			Debug.Log("Invaild sender");
			return;
		}
		
		enemies[index] = null;
		freeHoles.Add(points[index]);
		if(didEnemyDismissed!=null)didEnemyDismissed(index, enemy);
		
		// Runs once all slots are empty. A finished generator wins the game; a generator paused
		// between waves shows the current wave's scripts on a first play, or restarts otherwise; a
		// generator that is still running is left alone.
		if(!isFinished && freeHoles.Count == pointCount)
		{
			if(enemyGenerator.isFinished())
			{
				winGame();
			}
			else if(isGeneratorPausedForAniamtion)
			{
				List<StageScript> waveScripts=null;
				if(stageStory!=null)waveScripts = stageStory.getWaveScripts(enemyGenerator.getCurrentWaveIndex());
				if(!isReplay&&waveScripts!=null&&waveScripts.Count>0)
				{
					setInputEnabled(false);
					StageScriptDialog.onScriptFinish += onWaveScriptFinish;
					StageScriptDialog.ShowScripts(waveScripts);
				}
				else
				{
					restartGenerator();
				}
			}
		}
	}
	
	protected virtual void onWaveScriptFinish()
	{
		// Unsubscribing first keeps a later script finish from restarting the generator again.
		StageScriptDialog.onScriptFinish -= onWaveScriptFinish;
		restartGenerator();
		setInputEnabled(true);
	}

	//EventPoint events
	public virtual void receiveEvent(EventPointTriggerrer eventPointTriggerrer)
	{
	}
	
	//player and monster attack
	public virtual void receiveBeingAttackedEvent(BeingAttackedEvent beingAttackedEvent)
	{
		// Attacks are ignored once the game has been won or lost.
		if(isFinished)return;
		
		beingAttackedEvent.evaluate(player);
		
	}
	
	protected virtual void onBeingDamaged(BeingAttackedEvent sender, float netDamage)
	{
		beingDamagedVFX.show();
	}
	protected virtual void onDamageBlocked(BeingAttackedEvent sender)
	{
		// Only blocks against an enemy's attack spawn the effect, placed 0.3 units along -z from
		// that enemy.
		if(typeof(Enemy).IsAssignableFrom(sender.sender.GetType()))
		{
			Enemy enemy = (Enemy) sender.sender;
			GameObject blockVfxObject = (GameObject) Instantiate(blockVFX);
			blockVfxObject.transform.position = enemy.transform.position + Vector3.back * 0.3f;
			Utility.playOneShot("Blocking");
		}
	}
	
	// reward
	public void gainMoney(int amount)
	{
		player.money += amount;
	}
	
	public void gainHP(int amount)
	{
		player.setCurrentHP(player.getCurrentHP() + amount);
	}

	public int getGameDuration()
	{
		// Rounded up, so 35.2 seconds reports as 36.
		return (int) Mathf.Ceil(gameDuration);
	}

	public virtual void onPauseAfterSet(EnemyGenerator sender)
	{
		isGeneratorPausedForAniamtion = true;
		stopGameDurationCounter();
	}

	protected void stopGameDurationCounter()
	{
		gameDuration += Time.time - setStartTime;
	}

	protected virtual void restartGenerator()
	{
		isGeneratorPausedForAniamtion = false;
		startGenerator();
			
	}

	protected virtual void startGenerator()
	{
		enemyGenerator.setIsGenerating(true);
		setStartTime = Time.time;
	}

	public virtual void onWeaponStatusMaxChange(float value)
	{
		weaponStatusMax = value;
	}
	
	public virtual void onWeaponStatusChange(float value)
	{
		weaponStatus = value;
	}
	
	protected virtual void didSkillFinished(Skill sender)
	{
	}

	protected virtual void onUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{

	}

	public bool getIsFinished()
	{
		return isFinished;
	}

	protected void playerGainExp(int gain)
	{
		player.exp += gain;
	}

	/// <summary>
	/// Repeated calls do nothing after the first. The method stops the duration counter, updates
	/// the best time, grades the run, pays rewards, saves the player, freezes input, and then shows
	/// win scripts or calls onGameWin.
	/// </summary>
	protected virtual void winGame()
	{
		if(isFinished)return;

		Utility.playMusic("victory",false);

		isFinished = true;
		isWinning = true;

		stopGameDurationCounter();

		int zoneIndex = SharedData.selectedZoneIndex;
		int levelIndex = SharedData.selectedLevelIndex;

		LevelSetting.LevelSettingProperty currentSetting = SharedData.getCurrentLevelSettings()[levelIndex];
		Debug.Log("level pass:"+zoneIndex+" "+levelIndex);

		bool needToSave = false;

		// A first pass always stores its duration; a later pass stores it only when it is strictly
		// faster, e.g. best 40 and now 36; only that later case sets isNewDurationRecord.
		if(!levelStatus.isPassed)
		{
			levelStatus.isPassed = true;
			needToSave = true;
		}
		else if(getGameDuration() < levelStatus.bestGameDuration)
		{
			isNewDurationRecord = true;
			needToSave = true;
		}
		
		if(needToSave)
		{
			levelStatus.bestGameDuration = getGameDuration();
			FlurryController.LogEvent("Best Game Duration Stage:"+zoneIndex+" Level:"+levelIndex,"duration",""+getGameDuration());
		}

		prevGrade = levelStatus.grade;
		grade = LevelStatus.getGrade(getGameDuration(), currentSetting.superDuration);

		// Rewards are paid only when the new grade index is below the stored one. Exp is the
		// difference between the two grades' portions: with expGain 100, a stored portion of 0.5
		// and a new portion of 0.8 give round(80 − 50) = 30. A stored grade outside the range of
		// gradeNames counts as no earlier reward, so it also receives the full moneyGain.
		if(levelStatus.grade > grade)
		{
			int prevExpGain = (int)Mathf.Round(levelStatus.grade<LevelStatus.gradeNames.Length?LevelStatus.gradeAwardPortion[levelStatus.grade]*currentSetting.expGain:0);
			if(levelStatus.grade < LevelStatus.gradeNames.Length)Debug.Log(LevelStatus.gradeAwardPortion[levelStatus.grade]);
			int expToAdd = (int)Mathf.Round(LevelStatus.gradeAwardPortion[grade]*currentSetting.expGain - prevExpGain);

			playerGainExp(expToAdd);

			int prevMoneyGain = levelStatus.grade<LevelStatus.gradeNames.Length?currentSetting.moneyGain:0;
			int moneyToAdd = currentSetting.moneyGain - prevMoneyGain;

			player.money += moneyToAdd;
			
			levelStatus.grade = grade;
		}

		player.checkFlurryMoneyReach();

		// The player is saved before any win scripts are shown.
		SharedData.savePlayer(player);
		
		setInputEnabled(false);
		setEnemySystemEnabled(false);
		
		levelStatus.winCount++;
		
		FlurryController.LogEvent("Win Stage:"+zoneIndex+" Level:"+levelIndex,"win count",""+levelStatus.winCount);
		
		if(!isReplay&&stageStory!=null&&stageStory.stageWinScripts!=null&&stageStory.stageWinScripts.Count>0)
		{
			StageScriptDialog.onScriptFinish += onWinScriptFinish;
			StageScriptDialog.ShowScripts(stageStory.stageWinScripts);
		}
		else
		{
			onGameWin();
		}
	}
	
	protected virtual void onWinScriptFinish()
	{
		onGameWin();
	}

	/// <summary>
	/// No save happens on a loss; only loseCount and the analytics event change.
	/// </summary>
	public virtual void gameOver()
	{
		isFinished = true;
		isWinning = false;
		
		grade = LevelStatus.NO_GRADE; //Lose Grade
		
		setInputEnabled(false);
		setEnemySystemEnabled(false);
		
		Utility.playMusic("fail",false);
		
		int zoneIndex = SharedData.selectedZoneIndex;
		int levelIndex = SharedData.selectedLevelIndex;
		
		levelStatus.loseCount++;
		
		FlurryController.LogEvent("Lose Stage:"+zoneIndex+" Level:"+levelIndex,"lose count",""+levelStatus.loseCount);
		
		if(!isReplay&&stageStory!=null&&stageStory.stageLoseScripts!=null&&stageStory.stageLoseScripts.Count>0)
		{
			StageScriptDialog.onScriptFinish += onLoseScriptFinish;
			StageScriptDialog.ShowScripts(stageStory.stageLoseScripts);
		}
		else
		{
			onGameOver();
		}
	}
	
	protected virtual void onLoseScriptFinish()
	{
		onGameOver();
	}
	
	public virtual void setDimBackground(bool isDim)
	{
	}
	
	public void setAttacker(Attacker attacker)
	{
		this.attacker = attacker;
		attacker.onAttackDidntHitEnemy += onAttackDidntHitEnemy;
	}
	
	
	public virtual void onAttackDidntHitEnemy()
	{
	}
	
	
	public virtual void setInputEnabled(bool isEnabled)
	{
		// Repeating the current value does nothing, so onUITapped is attached at most once.
		if(isInputEnabled == isEnabled)return;
		
		isInputEnabled = isEnabled;
		
		
		if(isEnabled)
		{
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITapped;
		}
		else
		{
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITapped;
		}
	}
	
	/// <summary>
	/// attacker must already be set; only enemies currently in slots are changed, and enemies
	/// spawned later are not touched here.
	/// </summary>
	public void setEnemySystemEnabled(bool isEnabled)
	{
		attacker.setIsEnabled(isEnabled);
		
		foreach(Enemy enemy in enemies)
		{
			if(enemy!=null)
				enemy.isAttackingPaused = !isEnabled;
		}
	}
	
	public virtual void setDisplayPauseMenu(bool isDisplay)
	{
		if(isDisplay)
		{
			// The pause menu cannot open before the game starts or after it ends; timeScale 0
			// freezes scaled time, and iTween is paused separately.
			if(!isStarted || isFinished)
			{
				return;
			}
			setInputEnabled(false);
			setEnemySystemEnabled(false);
			iTween.Pause();
			Time.timeScale=0;
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onPauseMenuUITapped;
			pauseUI.SetActiveRecursively(true);
		}
		else
		{
			setInputEnabled(true);
			setEnemySystemEnabled(true);
			iTween.Resume();
			Time.timeScale=1;
			DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onPauseMenuUITapped;
			pauseUI.SetActiveRecursively(false);
		}
	}
	
	protected virtual void onPauseMenuUITapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		// Dispatches on the tapped object's name, and any other name is ignored. "win" marks the
		// level passed with a best time of 15 and grade 0, grants the full exp and money, and
		// leaves the scene without saving here.
		switch(targetHTO.name)
		{
		case "quit":
			Time.timeScale=0.1f;
			NavigationController.sharedInstance.popScene();
			return;
		case "retry":
			Time.timeScale=1;
			NavigationController.sharedInstance.reloadScene();
			return;
		case "resume":
			setDisplayPauseMenu(false);
			return;
		case "win":
			LevelSetting.LevelSettingProperty settings = SharedData.getCurrentLevelSettings()[SharedData.selectedLevelIndex];
			levelStatus.isPassed = true;
			levelStatus.bestGameDuration = 15;
			levelStatus.grade = 0;
			player.exp += settings.expGain;
			player.updateLevel();
			player.money += settings.moneyGain;
			
			Time.timeScale=0.1f;
			NavigationController.sharedInstance.popScene();
			return;
		}
	}
}
