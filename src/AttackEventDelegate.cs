using UnityEngine;

//AttackEventDeleagte defines several callback method when the attack process has finished
public interface AttackEventDelegate{
	/// <summary>
	/// Called with the enemy hit, the event point and the damage dealt.
	/// </summary>
	void attackHitEnemy(AttackHitEnemyArg arg);
	void attackDidntHitEnemy();
}

//AttackHitEnemyArg holds the arguement if the enemy hit event has happend
public struct AttackHitEnemyArg{
	public Enemy enemy;
	public EventPoint eventPoint;
	public float netDamage;
}
