/*
 * A pickup-style enemy: any hit grants money or HP to the stage, plays "die", and dismisses once
 * the die animation length has passed. If it is not hit, Update counts a timer up from zero, sends
 * "warn" at 70% of dismissDelay, and dismisses at 100%. isDismissed stops the timer and makes
 * later hits do nothing, so each showing pays its bonus at most once.
 */
using UnityEngine;
using System;

public class BonusEnemy : Enemy
{
    public const int BonusType_Money = 0;
    public const int BonusType_HP = 1;

    /// <summary>
    /// Example: dismissDelay 10 sends "warn" at 7 s.
    /// </summary>
    public const float dismissWarningTimeRatio = 0.7f;

    protected bool isDismissed;
    /// <summary>
    /// Counts up from zero after showUp. A negative value halts updateDismissDelay.
    /// </summary>
    protected float dismissDelayTime;
    protected bool isWarning;

    public BonusEnemy()
    {
    }

    new private BonusEnemyProperty property
    {
        get { return (BonusEnemyProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(BonusEnemyProperty);
    }

    public class BonusEnemyProperty : EnemyProperty
    {
        public int bonusType;
        public int amount;
        public float dismissDelay;
        public PropertyComponentPointer animationPointer;
    }

    override public string getID()
    {
        return property.animationPointer.str;
    }

    override public string getName()
    {
        return enemyAnimation.getName();
    }

    override public bool invulnerable
    {
        get
        {
            return true;
        }
    }

    override public void onInit()
    {
        setEnemyAnimation((EnemyAnimation)getComponentBy(property.animationPointer));

        base.onInit();
    }

    override protected void Update()
    {
        base.Update();
        if (!isDismissed)
        {
            updateDismissDelay();
        }
    }

    public override void showUp()
    {
        base.showUp();
        this.isDismissed = false;
        this.isWarning = false;
        enemyAnimation.receiveEvent("showUp");
        dismissDelayTime = 0;
    }

    protected void updateDismissDelay()
    {
        if (dismissDelayTime < 0)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        // Paused attacking freezes the timer, but the thresholds are still checked against its
        // current value.
        if (!isAttackingPaused)
        {
            dismissDelayTime += deltaTime;
        }

        if (!isWarning && dismissDelayTime >= property.dismissDelay * dismissWarningTimeRatio)
        {
            isWarning = true;
            enemyAnimation.receiveEvent("warn");
        }

        if (dismissDelayTime >= property.dismissDelay)
        {
            // dismiss sets isDismissed, so Update stops calling this.
            dismiss();
        }
    }

    /// <summary>
    /// The damage value is ignored, so any hit collects the bonus.
    /// </summary>
    public override void reduceHPAt(object source, float damage, EventPoint eventPoint)
    {
        if (isDismissed)
        {
            return;
        }
        // Calls onDie directly instead of Enemy.die, so onEnemyDead is not broadcast and _isDead
        // is not set.
        onDie();
    }

    override protected void onDie()
    {
        isDismissed = true;
        gainBonus();
        enemyAnimation.receiveEvent("die");
        StartCoroutine(waitForDismiss(enemyAnimation.eventAnimationLength("die")));
    }

    protected void gainBonus()
    {
        // An unrecognised bonusType grants nothing.
        switch (property.bonusType)
        {
            case BonusType_Money:
                stage.gainMoney(property.amount);
                break;
            case BonusType_HP:
                stage.gainHP(property.amount);
                break;
        }
    }

    override public void dismiss()
    {
        isDismissed = true;
        enemyAnimation.receiveEvent("dismiss");
        base.dismiss();
    }

    public override void stopAttacking()
    {
    }
}
