using UnityEngine;

/// <summary>
/// The player's weapon, loaded from the career's weapon file with the stage as owner. A tap inside
/// the stage's attackable frame attacks a circle of tappingAreaSize with the player's Damage.
/// UI buttons come first, since DefaultUI has the lower priority number.
/// </summary>
public class Attacker : PropertyComponent, AttackEventDelegate
{
	public delegate void OnAttackerAttack(AttackEvent attackEvent);
	public delegate void OnAttackDidntHitEnemy();
	
	public OnAttackerAttack onAttackerAttack;
	public OnAttackDidntHitEnemy onAttackDidntHitEnemy;
	
	protected TappingGestureRecognizer tapGR;
	
	public Stage stage
	{
		get { return (Stage)owner; }
	}
	
	public override void onInit()
	{
		base.onInit();
		
		tapGR = new TappingGestureRecognizer(TappingGestureRecognizer.suggestedThreshold);
		tapGR.addHitTestObject(new HTO3DRect(stage.attackableFrame));
		tapGR.onTouchTapped += onTouchTapped;
		TouchEventDispacher.sharedInstance.addGestureRecognizer("Attacker", tapGR);
	}
	
	public override void release()
	{
		base.release();
		
		if(tapGR != null)
		{
			tapGR.onTouchTapped -= onTouchTapped;
			tapGR.isEnabled = false;
		}
	}
	
	public void setIsEnabled(bool isEnabled)
	{
		tapGR.isEnabled = isEnabled;
	}
	
	protected void onTouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos)
	{
		Vector3 point = Utility.ScreenToWorldPoint(touch.position);
		AttackEvent attackEvent = new AttackEvent(this, new HTO3DCircle(point, stage.tappingAreaSize / 2f), stage.player.getAttribute(AttributeIndex.Damage));
		
		if(onAttackerAttack != null)
		{
			onAttackerAttack(attackEvent);
		}
		
		stage.receiveEvent(attackEvent);
	}
	
	public void attackHitEnemy(AttackHitEnemyArg arg)
	{
	}
	
	public void attackDidntHitEnemy()
	{
		if(onAttackDidntHitEnemy != null)
		{
			onAttackDidntHitEnemy();
		}
	}
}
