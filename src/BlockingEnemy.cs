/*
 * An enemy that switches between blocking and idle phases on a countdown that Update advances each
 * frame. showUp starts it blocking and arms a switch to idle after blockingDuration. Each switch
 * arms the opposite one, so the phases alternate between blockingDuration and idleDuration. While
 * blocking, damage is zeroed, and a positive feedbackAttack sends a counter-hit to the stage when
 * the hit is an AttackEvent from an Attacker. attack and die clear the countdown, which freezes
 * the current phase.
 */
using UnityEngine;

public class BlockingEnemy : StandardEnemy
{
    public BlockingEnemy()
    {
    }

    protected bool isBlocking;
    /// <summary>
    /// Seconds left before targetIsBlocking is applied. Zero means no switch is pending.
    /// </summary>
    protected float delaySetIsBlockingTime;
    protected bool targetIsBlocking;

    new private BlockingEnemyProperty property
    {
        get { return (BlockingEnemyProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(BlockingEnemyProperty);
    }

    public class BlockingEnemyProperty : StandardEnemyProperty
    {
        public float blockingDuration;
        public float idleDuration;
        public int feedbackAttack;
    }

    override protected void Update()
    {
        base.Update();
        updateIsBlocking();
    }

    public bool getIsBlocking()
    {
        return isBlocking;
    }

    public override void showUp()
    {
        base.showUp();
        isBlocking = true;
        delaySetIsBlocking(property.blockingDuration, false);
    }

    protected void delaySetIsBlocking(float duration, bool isB)
    {
        delaySetIsBlockingTime = duration;
        targetIsBlocking = isB;
    }

    protected void updateIsBlocking()
    {
        // Example: with blockingDuration 2, about 2 s of frames after showUp the countdown crosses
        // zero, setIsBlocking(false) runs, and the idleDuration countdown is armed.
        if (delaySetIsBlockingTime > 0)
        {
            delaySetIsBlockingTime -= Time.deltaTime;
            if (delaySetIsBlockingTime <= 0)
            {
                // Clamped to zero so the countdown stays idle until setIsBlocking re-arms it.
                delaySetIsBlockingTime = 0;
                setIsBlocking(targetIsBlocking);
            }
        }
    }

    protected void setIsBlocking(bool isB)
    {
        isBlocking = isB;
        enemyAnimation.receiveEvent(isBlocking ? "block" : "normal");

        if (isBlocking)
        {
            delaySetIsBlocking(property.blockingDuration, false);
        }
        else
        {
            delaySetIsBlocking(property.idleDuration, true);
        }
    }

    public override void reduceHPAt(object source, float damage, EventPoint eventPoint)
    {
        if (isBlocking)
        {
            // The base call below still runs with zero damage, so StandardEnemy leaves hp
            // unchanged but the onEnemyReduceHP broadcast still happens.
            damage = 0;

            if (property.feedbackAttack > 0)
            {
                AttackEvent attackEvent = null;
                // The type test keeps sources that are not AttackEvents from causing a cast
                // exception; they get no counter-hit.
                if (typeof(AttackEvent).IsAssignableFrom(source.GetType()))
                {
                    attackEvent = (AttackEvent)source;
                }
                if (attackEvent != null && typeof(Attacker).IsAssignableFrom(attackEvent.sender.GetType()))
                {
                    stage.receiveBeingAttackedEvent(new BeingAttackedEvent(this, property.feedbackAttack));
                }
            }
        }

        base.reduceHPAt(source, damage, eventPoint);
    }

    public override void attack()
    {
        base.attack();
        // Stops the blocking cycle without changing isBlocking.
        delaySetIsBlockingTime = 0;
    }

    public override void die()
    {
        base.die();
        delaySetIsBlockingTime = 0;
    }
}
