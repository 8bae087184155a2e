/*
 * The default enemy. showUp plays "showUp" and starts an attack timer that Update advances, scaled
 * by the slow factor while a slow is active. At 80% of attackDelay an AttackWarning marker is
 * attached; at 100% the enemy attacks if willAttack is set and dismisses otherwise. Hits lower hp
 * and kill at zero. An attack sends damage to the stage and, unless keepAttacking is set, stops
 * the timer and dismisses after the attack animation. dismiss clears the showing, dead and
 * attacking flags so the enemy can show up again.
 */
using UnityEngine;

public class StandardEnemy : Enemy
{
    public const float attackWarningTimeRatio = 0.8f;

    protected GameObject attackWarning;

    /// <summary>
    /// -1 stops the timer. showUp starts it at 0 and stopAttacking sets it back to -1.
    /// </summary>
    private float attackDelayTime = -1;

    public StandardEnemy()
    {
    }

    new private StandardEnemyProperty property
    {
        get { return (StandardEnemyProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(StandardEnemyProperty);
    }

    public class StandardEnemyProperty : EnemyProperty
    {
        public bool keepAttacking;

        public PropertyComponentPointer animationPointer;
        public bool willAttack = true;
        public float showUpSpeed = 1f;
        public float attackDelay = 5f;
    }

    override public string getID()
    {
        return property.animationPointer.str;
    }

    override public string getName()
    {
        return enemyAnimation.getName();
    }

    override public void onInit()
    {
        setEnemyAnimation((EnemyAnimation)getComponentBy(property.animationPointer));

        this.enemyAnimation.setAnimationSpeed("showUp", property.showUpSpeed);

        base.onInit();
    }

    override protected void Update()
    {
        base.Update();
        if (!isGoingToDie())
        {
            updateAttackDelay();
        }
    }

    override public bool invulnerable
    {
        get
        {
            // An enemy counts as invulnerable only while _isAttacking is set; keepAttacking
            // enemies clear it right after each attack.
            return this.isAttacking;
        }
    }

    override public void reset()
    {
        base.reset();

        hp = property.attribute.hp;
        // Matching prevHP to hp means a fresh enemy shows no pending change.
        prevHP = hp;
    }

    public override void showUp()
    {
        base.showUp();
        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("showUp");
        }
        attackDelayTime = 0;
    }

    public override void slowAt(SlowAttribute slowAttribute, EventPoint eventPoint)
    {
        base.slowAt(slowAttribute, eventPoint);
        enemyAnimation.setSpeed(slowAttribute.factor);
    }

    private void updateAttackDelay()
    {
        if (attackDelayTime < 0)
        {
            return;
        }

        float deltaTime = Time.deltaTime;

        // Example: a factor of 0.5 and a frame of 0.02 add 0.01. Once the slow expires, animation
        // speed is set back to 1 on every frame.
        if (slowAttribute.duration > 0)
        {
            deltaTime *= slowAttribute.factor;
        }
        else
        {
            enemyAnimation.setSpeed(1);
        }

        if (!isAttackingPaused)
        {
            attackDelayTime += deltaTime;
        }

        // Example: attackDelay 5 shows the warning at 4 s. The null check creates one marker per
        // cycle, and attack and onDie destroy it.
        if( property.willAttack && attackWarning == null && attackDelayTime >= property.attackDelay*attackWarningTimeRatio)
        {
            attackWarning = (GameObject)Object.Instantiate(LocalResources.sharedInstance.load("AttackWarning"));
            // The same marker is reparented on each pass, so with several weak points it ends up
            // on the last one.
            foreach (WeakPoint weakPoint in weakPoints)
            {
                attackWarning.transform.parent = weakPoint.transform;
                attackWarning.transform.localPosition = Vector3.zero;
                // Offset 0.1 along -z from the weak point.
                attackWarning.transform.position += Vector3.back * 0.1f;
            }
        }

        if (attackDelayTime >= property.attackDelay)
        {
            // Resetting to 0 means a keepAttacking enemy attacks again after another full
            // attackDelay.
            attackDelayTime = 0;
            if (property.willAttack)
            {
                attack();
            }
            else
            {
                dismiss();
            }
        }
    }

    public override void stopAttacking()
    {
        attackDelayTime = -1;
    }

    public override void reduceHPAt(object source, float damage, EventPoint eventPoint)
    {
        // A dead enemy ignores further hits, including the base broadcast.
        if (isGoingToDie())
        {
            return;
        }

        if (damage > 0)
        {
            hp -= damage;
            // Example: hp 3 and damage 5 clamp to 0, which triggers die.
            hp = Mathf.Max(0, hp);
            if (isGoingToDie())
            {
                die();
            }
            else if( enemyAnimation != null )
            {
                enemyAnimation.receiveEvent("beingHit");
            }
        }

        base.reduceHPAt(source, damage, eventPoint);
    }

    override public bool isGoingToDie()
    {
        return hp <= 0;
    }

    override protected void onDie()
    {
        // An enemy that is not showing skips the death effects and the delayed dismiss.
        if (!_isShowing)
        {
            return;
        }

        Destroy(attackWarning);
        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("die");
        }
        StartCoroutine(waitForDismiss(enemyAnimation.eventAnimationLength("die")));
    }

    public override void attack()
    {
        Destroy(attackWarning);
        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("attack");
        }

        // One-shot attackers stop the timer and leave once the attack animation's length has
        // passed.
        if (!property.keepAttacking)
        {
            stopAttacking();
            StartCoroutine(waitForDismiss(enemyAnimation.eventAnimationLength("attack")));
        }
        // The damage sent is this enemy's attribute damage.
        stage.receiveBeingAttackedEvent(new BeingAttackedEvent(this, property.attribute.damage));

        base.attack();

        if (property.keepAttacking)
        {
            // base.attack set _isAttacking to true; clearing it keeps a keepAttacking enemy
            // vulnerable between attacks.
            this._isAttacking = false;
        }

    }

    public override void dismiss()
    {
        // The base deactivates the object and broadcasts the dismissal before these flags are
        // cleared for the next showUp.
        base.dismiss();
        _isShowing = false;
        _isDead = false;
        _isAttacking = false;
        if (enemyAnimation != null)
        {
            enemyAnimation.receiveEvent("dismiss");
        }
    }
}
