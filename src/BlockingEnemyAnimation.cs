/// <summary>
/// Maps the "showUp" and "block" events to the clips "comeout1" and "defense", makes both play
/// once, and reports zero length for them, so callers do not wait on them; every other event falls
/// through to StandardEnemyAnimation.
/// </summary>
public class BlockingEnemyAnimation : StandardEnemyAnimation
{
    public BlockingEnemyAnimation()
    {
    }

    new private BlockingEnemyAnimationProperty property
    {
        get { return (BlockingEnemyAnimationProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(BlockingEnemyAnimationProperty);
    }

    public class BlockingEnemyAnimationProperty : StandardEnemyAnimationProperty
    {
    }

    override public void onInit()
    {
        base.onInit();

        // Unity's Animation indexer returns null for a clip name it lacks, so a model without the
        // clip is skipped.
        UnityEngine.AnimationState animationState = animationGO.animation[getAnimationName("showUp")];
        if (animationState != null)
        {
            animationState.wrapMode = UnityEngine.WrapMode.Once;
        }
        animationState = animationGO.animation[getAnimationName("block")];
        if (animationState != null)
        {
            animationState.wrapMode = UnityEngine.WrapMode.Once;
        }
    }

    /// <summary>
    /// Adds nothing to the base handling; the event is played under the name from getAnimationName.
    /// </summary>
    public override void receiveEvent(string eventName)
    {
        base.receiveEvent(eventName);
    }

    override public string getAnimationName(string eventName)
    {
        switch (eventName)
        {
            case "showUp":
                return "comeout1";
            case "block":
                return "defense";
            default:
                return base.getAnimationName(eventName);
        }
    }

    override public float eventAnimationLength(string eventName)
    {
        switch (eventName)
        {
            case "showUp":
            case "block":
                // A length of zero means no caller delays on these events.
                return 0;
            default:
                return base.eventAnimationLength(eventName);
        }
    }
}
