using UnityEngine;

/// <summary>
/// Deals damage to every enemy owning a point hit by the hit-test object, and tells a sender that is
/// an AttackEventDelegate which enemies were hit, or that none was.
/// </summary>
public class AttackEvent : EventPointTriggerrer
{
	public object sender;
	public HitTestObject3D hto;
	public float damage;
	
	protected bool didHitEnemy;
	
	public AttackEvent(object sender, HitTestObject3D hto, float damage)
	{
		this.sender = sender;
		this.hto = hto;
		this.damage = damage;
	}
	
	public HitTestObject3D getHTO()
	{
		return hto;
	}
	
	public void onTriggerCheckStart()
	{
		didHitEnemy = false;
	}
	
	public void didTriggerPoint(EventPoint eventPoint)
	{
		if(!typeof(Enemy).IsAssignableFrom(eventPoint.owner.GetType()))
			return;
		
		Enemy enemy = (Enemy)eventPoint.owner;
		// An invulnerable enemy still counts as hit (a bonus is collected by any hit).
		float netDamage = enemy.invulnerable ? 0 : damage;
		enemy.reduceHPAt(this, netDamage, eventPoint);
		didHitEnemy = true;
		
		AttackEventDelegate attackEventDelegate = sender as AttackEventDelegate;
		if(attackEventDelegate != null)
		{
			AttackHitEnemyArg arg = new AttackHitEnemyArg();
			arg.enemy = enemy;
			arg.eventPoint = eventPoint;
			arg.netDamage = netDamage;
			attackEventDelegate.attackHitEnemy(arg);
		}
	}
	
	public void onTriggerCheckStop()
	{
		AttackEventDelegate attackEventDelegate = sender as AttackEventDelegate;
		if(!didHitEnemy && attackEventDelegate != null)
		{
			attackEventDelegate.attackDidntHitEnemy();
		}
	}
}
