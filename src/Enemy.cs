/*
 * Abstract base for enemies owned by a Stage. onInit hides the object, showUp marks it as showing,
 * and reset reactivates it. reduceHPAt, die, attack and dismiss broadcast through static delegates
 * shared by every enemy. die is guarded by _isDead, so onDie runs once until a subclass clears the
 * flag. setEnemyAnimation attaches a cloned animation and turns its weak-point transforms into
 * event points, and Update runs down the slow duration each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : PropertyComponent
{
    public delegate void OnEnemyReduceHP(Enemy enemy);
    public delegate void OnEnemyDead(Enemy enemy);
    public delegate void OnEnemyAttacked(Enemy enemy);
    public delegate void OnEnemyDismissed(Enemy enemy);

    /// <summary>
    /// These are static, so one subscriber hears every enemy instance. Each is invoked only when
    /// non-null.
    /// </summary>
    public static OnEnemyReduceHP onEnemyReduceHP;
    public static OnEnemyDead onEnemyDead;
    public static OnEnemyAttacked onEnemyAttacked;
    public static OnEnemyDismissed onEnemyDismissed;

    /// <summary>
    /// Every weak point made by createWeakPoints gets this priority of 0.
    /// </summary>
    public const float weakPointPiority = 0;

    /// <summary>
    /// setEnemyAnimation appends weak points here; nothing in this class removes them.
    /// </summary>
    protected List<EventPoint> _eventPoints = new List<EventPoint>();

    public float hp;
    public float prevHP;

    protected bool _isShowing;
    protected bool _isDead;
    protected bool _isAttacking;
    public bool isAttackingPaused;

    protected List<WeakPoint> weakPoints;
    protected EnemyAnimation enemyAnimation;

    /// <summary>
    /// updateStatus reads and decrements this every frame, so it must be usable from the first
    /// Update.
    /// </summary>
    protected SlowAttribute slowAttribute;

    protected Enemy()
    {
    }

    new public EnemyProperty enemyProperty
    {
        get { return (EnemyProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(EnemyProperty);
    }

    public Stage stage
    {
        // Casts the PropertyComponent owner, which throws InvalidCastException if the owner is not
        // a Stage.
        get { return (Stage)owner; }
    }

    public Player player
    {
        get { return stage.player; }
    }

    public override void onInit()
    {
        base.onInit();
        // Enemies start hidden; showUp calls reset, which reactivates them.
        gameObject.SetActiveRecursively(false);
    }

    override protected void Update()
    {
        base.Update();
        updateStatus();
    }

    abstract protected void onDie();
    public abstract void stopAttacking();

    public virtual string getID()
    {
        return string.Empty;
    }

    public virtual string getName()
    {
        return string.Empty;
    }

    public virtual bool invulnerable
    {
        get
        {
            return false;
        }
    }

    public bool isAttacking
    {
        get { return _isAttacking; }
    }

    public List<EventPoint> eventPoints
    {
        get { return _eventPoints; }
    }

    public class EnemyProperty
    {
        public GameAttribute attribute;
    }

    protected void setEnemyAnimation(EnemyAnimation ea)
    {
        // The returned clone is used rather than the passed component, then attached at this
        // enemy's origin.
        enemyAnimation = (EnemyAnimation)ea.clone();
        enemyAnimation.transform.parent = this.transform;
        enemyAnimation.transform.localPosition = Vector3.zero;

        List<Transform> weakPointTrans = enemyAnimation.getWeakPointTrans();
        weakPoints = createWeakPoints(weakPointTrans);
        foreach (WeakPoint weakPoint in weakPoints)
        {
            _eventPoints.Add(weakPoint);
        }
    }

    protected virtual List<WeakPoint> createWeakPoints(List<Transform> weakPointTrans)
    {
        List<WeakPoint> result = new List<WeakPoint>();
        foreach (Transform transform in weakPointTrans)
        {
            WeakPoint weakPoint = new WeakPoint(this, transform, weakPointPiority);
            result.Add(weakPoint);
        }
        return result;
    }

    public class WeakPoint : EventPoint
    {
        public WeakPoint(object owner, Transform transform, float priority) : base(owner, transform, priority)
        {
        }
    }

    public virtual void reset()
    {
        gameObject.SetActiveRecursively(true);
    }

    public virtual void showUp()
    {
        this._isShowing = true;
        this.reset();
    }

    public virtual void slowAt(SlowAttribute slowAttribute, EventPoint eventPoint)
    {
        this.slowAttribute = slowAttribute;
    }

    virtual protected void updateStatus()
    {
        // Example: a duration of 1.0 and a frame of 0.016 leave 0.984. The Max call keeps the
        // duration from going below 0.
        slowAttribute.duration -= Time.deltaTime;
        slowAttribute.duration = Mathf.Max(0, slowAttribute.duration);
    }

    public virtual void reduceHPAt(object source, float damage, EventPoint eventPoint)
    {
        if (Enemy.onEnemyReduceHP != null)
        {
            Enemy.onEnemyReduceHP(this);
        }

        // Set after the handlers run, so onEnemyReduceHP subscribers still see the earlier prevHP.
        prevHP = hp;
    }

    public virtual bool isGoingToDie()
    {
        return false;
    }

    public virtual void die()
    {
        // A second die call does nothing, so onEnemyDead and onDie fire once per life.
        if (_isDead)
        {
            return;
        }
        _isDead = true;

        if (Enemy.onEnemyDead != null)
        {
            Enemy.onEnemyDead(this);
        }

        onDie();
    }

    public virtual void attack()
    {
        this._isAttacking = true;

        if (Enemy.onEnemyAttacked != null)
        {
            Enemy.onEnemyAttacked(this);
        }
    }

    public virtual void dismiss()
    {
        // Deactivation happens before the broadcast, so handlers see the enemy already hidden.
        gameObject.SetActiveRecursively(false);

        if (Enemy.onEnemyDismissed != null)
        {
            Enemy.onEnemyDismissed(this);
        }
    }

    /// <summary>
    /// Used after a death or attack to dismiss once that animation's length has passed.
    /// </summary>
    protected virtual IEnumerator waitForDismiss(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.dismiss();
    }

    public void setIcon(tk2dSprite sprite)
    {
        // Each enemy's icon is the sprite named "icon" in its animation's sprite collection.
        TK2DUtility.sharedInstance.changeSprite(sprite, enemyAnimation.getSpriteCollectionName(), "icon");
    }
}
