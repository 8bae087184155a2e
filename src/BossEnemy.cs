/*
 * A StandardEnemy with boss settings: whether its death wins the game, a slow factor and duration
 * on death, and a camera-shake duration and offset. Only the property type is overridden here; all
 * behaviour is inherited.
 */
using UnityEngine;

public class BossEnemy : StandardEnemy
{
    public BossEnemy()
    {
    }

    new private BossEnemyProperty property
    {
        get { return (BossEnemyProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(BossEnemyProperty);
    }

    new public BossEnemyProperty bossEnemyProperty
    {
        get { return (BossEnemyProperty)_property; }
    }

    public class BossEnemyProperty : StandardEnemyProperty
    {
        public bool winGameUponDie;
        public float dieSlow;
        public float dieSlowDuration;
        public float dieShakeCameraDuration;
        public Vector3 dieShakeCamera;
    }
}
