/*
 * Shows the end-of-stage results panel: displayResult fills in the kill, money, time, exp and
 * grade texts, turns the exp values into bar ratios, then starts the expAnimation coroutine that
 * fills the bar level by level. The panel stays hidden from Awake until displayResult is called. A
 * tap while the bar is animating calls stopAnimation, which jumps the bar to its final fill; a
 * later tap on the inventory, retry or exit button is passed by name to onPanelDismiss.
 * isAnimating and the three ratio fields are shared between the result setup, the coroutine and
 * the skip path.
 */
using UnityEngine;
using System.Collections;

public class EndStagePanel : MonoBehaviour
{
	/// <summary>
	/// Bar fill rate in full bars per second, so filling an empty bar takes 2 seconds.
	/// </summary>
	public const float expBarSpeed = 0.5f;
	
	public delegate void OnPanelDismiss(string btnName);
	public OnPanelDismiss onPanelDismiss;
	
	public tk2dTextMesh kill;
	public tk2dTextMesh combo;
	public tk2dTextMesh moneyLabel;
	public tk2dTextMesh money;
	public tk2dTextMesh timeLabel;
	public tk2dTextMesh time;
	public tk2dTextMesh expLabel; // #exp
	public tk2dTextMesh exp;
	public tk2dTextMesh expTip; // #expTip
	public tk2dTextMesh gradeName;
	public tk2dSprite gradeIcon;
	
	public tk2dSprite expBarShadow;
	public tk2dSprite levelUp;
	
	/// <summary>
	/// Full bar width, read from the shadow's x scale in Awake; the shadow covers the unfilled
	/// part, so a fill ratio r gives it a width of (1 - r) * expBarLength.
	/// </summary>
	public float expBarLength;
	
	/// <summary>
	/// Fill ratios where a full bar is 1: initExpRatio is where the bar starts, expGainRatio how
	/// much is still to fill with each whole level counting as 1, and expFinalRatio the fill at the
	/// end.
	/// </summary>
	protected float initExpRatio;
	protected float expGainRatio;
	protected float expFinalRatio;
	
	protected bool isAnimating;
	
	protected void Awake()
	{
		gameObject.SetActiveRecursively(false);
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onUITouchTapped;
		expBarLength = expBarShadow.scale.x;
		
		// Preload sfx.
		Utility.loadSFX("Ranking");
		Utility.loadSFX("Level_Bar_Up");
		Utility.loadSFX("levelup");
	}
	
	protected void OnDestroy()
	{
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onUITouchTapped;
	}
	
	public void displayResult(
		int killCount,
		int comboCount,
		
		int grade, // 10000 if it's ENDLESS STAGE.
		int prevGrade,
		int moneyGain,
		int duration,
		
		int expGain,
		float previousLevel,
		float previousExpReq,
		float previousExp,
		float currLevel,
		float currExpReq,
		float currExp)
	{
		Utility.playOneShot("Ranking");
		
		gameObject.SetActiveRecursively(true);
		levelUp.gameObject.active = false;
		
		// A grade of NO_GRADE marks an endless stage; a previous grade of NO_GRADE means the stage had
		// no grade before.
		bool isNormalEnding = grade != LevelStatus.NO_GRADE;
		bool prevHasNoGrade = prevGrade == LevelStatus.NO_GRADE;
		
		kill.text = "" + killCount;
		kill.Commit();
		
		combo.text = "" + comboCount;
		combo.Commit();
		
		money.text = "" + moneyGain;
		money.Commit();
		
		// Hide exp tip first.
		expTip.gameObject.active = false;
		
		// Check support level and hide certain sprites if needed.
		if(expGain == 0)
		{
			expLabel.gameObject.active = false;
			exp.gameObject.active = false;
			
			// With no exp gained, the tip shows only when prevGrade is nonzero.
			if(prevGrade != 0)
				expTip.gameObject.active = true;
		}
		else
		{
			exp.text = "" + expGain;
			exp.Commit();
		}
		
		// Endless stages show no time and hide its label.
		time.text = isNormalEnding ? Utility.displayTime(duration) : "";
		time.Commit();
		
		timeLabel.gameObject.active = isNormalEnding;
		
		// Handle grade display. In endless mode, the money label is changed to "REWARD".
		if(!isNormalEnding)
		{
			moneyLabel.text = "REWARD";
			moneyLabel.Commit();
			
			TK2DUtility.sharedInstance.changeSprite(gradeIcon, "areamap_ui_0");
			gradeName.text = "";
			gradeName.Commit();
		}
		else
		{
			// Update grade.
			TK2DUtility.sharedInstance.changeSprite(gradeIcon, LevelStatus.gradeSpriteNames[grade]);
			
			if(prevHasNoGrade)
			{
				moneyLabel.text = "LEVEL BOUNS";
				moneyLabel.Commit();
				
				gradeName.text = string.Format("MEET GRADE {0}:", LevelStatus.gradeNames[grade]);
				gradeName.Commit();
			}
			else
			{
				moneyLabel.text = "PRIZE";
				moneyLabel.Commit();
				
				gradeName.text = string.Format("FROM {0} TO {1}:",
					LevelStatus.gradeNames[prevGrade],
					LevelStatus.gradeNames[grade]);
				gradeName.Commit();
			}
		}
		
		// Hide grade.
		gradeName.gameObject.active = false;

		// #combo
		transform.Find("dialog/combo label").gameObject.active = false;
		combo.gameObject.active = false;
		
		// Calculate the exp gain to display.
		if(previousExpReq == 0f)
		{
			// A zero requirement counts as a full bar and also avoids dividing by zero.
			initExpRatio = 1f;
		}
		else
		{
			initExpRatio = previousExp / previousExpReq;
		}
		
		expGainRatio = 0f;
		expFinalRatio = currExpReq == 0f ? 1f : currExp / currExpReq;
		if(currExpReq != 0f)
		{
			// Across levels the gain is the rest of the old bar, plus the new level's fill, plus
			// one per whole level in between; e.g. 50/100 at level 3 to 30/200 at level 5 gives
			// 0.5 + 0.15 + 1 = 1.65.
			if(currLevel > previousLevel )
			{
				expGainRatio += 1f - initExpRatio;
				expGainRatio += currExp / currExpReq;
				expGainRatio += currLevel - previousLevel - 1;
			}
			else
			{
				// Within one level only the current requirement is used, e.g. 50 to 80 of 100
				// gives 0.3.
				expGainRatio += (currExp - previousExp) / currExpReq;
			}
		}
		
		// Started by name so stopAnimation can stop it with StopCoroutine by the same name.
		StartCoroutine("expAnimation");
	}
	
	private IEnumerator expAnimation()
	{
		isAnimating = true;
		
		bool isFirst = true;
		float expMoveTo;
		
		do
		{
			levelUp.gameObject.active = false;
			
			// Each pass fills at most to a full bar; with the 1.65 example the passes move 0.5, 1
			// and 0.15, showing level up after the first two.
			expMoveTo = Mathf.Min(initExpRatio + expGainRatio, 1f);
			float expMove = expMoveTo - initExpRatio;
			
			expGainRatio -= expMove;
			
			Vector3 scale = expBarShadow.scale;
			// Resets the shadow to the pass's start, which empties the bar again after a level up.
			scale.x = (1f - initExpRatio) * expBarLength;
			expBarShadow.scale = scale;
			
			// Nothing to fill, e.g. no exp gained or a zero current requirement, ends the
			// animation with the bar left at its start.
			if(expMove == 0f)
				break;
			
			if(isFirst)
			{
				isFirst = false;
				// Pause once before the first fill.
				yield return new WaitForSeconds(0.5f);
			}
			
			// #exp
			float duration = expMove / expBarSpeed;
			scale.x = (1f - expMoveTo) * expBarLength;
			SpriteScaleAnimationPlayer.create(expBarShadow, duration, scale);

			Utility.playMusic("Level_Bar_Up", true);
			
			yield return new WaitForSeconds(duration);
			
			Utility.stopMusic();
			
			if(expMoveTo == 1f)
			{
				levelUp.gameObject.active = true;
				Utility.playOneShot("levelup");
				yield return new WaitForSeconds(1f);
			}
		
			// Later passes start from an empty bar.
			initExpRatio = 0f;
		
		} while(expMoveTo == 1f && expGainRatio > 0f);
		
		
		isAnimating = false;
	}
	
	public void stopAnimation()
	{
		if(!isAnimating)
			return;
		
		isAnimating = false;
		
		StopCoroutine("expAnimation");
		Utility.stopMusic();
		SpriteScaleAnimationPlayer.stop(expBarShadow);
		
		Vector3 scale = expBarShadow.scale;
		
		// Skipping jumps to where the animation ends: the final level's fill; a full bar shows
		// level up.
		float expMoveTo = expFinalRatio;
		
		// Same shadow formula as the coroutine, applied at once; the coroutine and the scale tween
		// are stopped first so they cannot overwrite it.
		scale.x = (1f - expMoveTo) * expBarLength;
		expBarShadow.scale = scale;
		
		if(expMoveTo == 1f)
			levelUp.gameObject.active = true;
		else
			levelUp.gameObject.active = false;
	}
	
	private void onUITouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		// A tap during the animation only skips it and does not dismiss the panel.
		if(isAnimating)
		{
			stopAnimation();
			return;
		}
		
		bool isValid = targetHTO.name == "inventory" || targetHTO.name == "retry" || targetHTO.name == "exit";
		
		if(isValid && onPanelDismiss != null)
			onPanelDismiss(targetHTO.name);
	}
}
