/*
 * Draws a bonus enemy as one sprite from "StageSpriteCollection", created in onInit and placed 0.1
 * units above this component. receiveEvent handles three events: "showUp" sets a 1.6 scale and
 * bobs the sprite up and back over two 0.3 s tweens, "warn" starts a looping colour blink, and
 * "die" plays an optional sound while fading and enlarging the sprite over 0.2 s. Other events are
 * ignored. The sprite's transform is the only weak point, and the speed setters and findTransform
 * do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BonusEnemyAnimation : EnemyAnimation
{
    /// <summary>
    /// Also returned by eventAnimationLength("die"), so BonusEnemy dismisses right after the fade.
    /// warnAniamtion uses it for its frame times.
    /// </summary>
    public const float dieAnimationDuration = 0.2f;

    /// <summary>
    /// Not derived from another property class; it holds only the sprite and sound names.
    /// </summary>
    public class BonusEnemyAnimationProperty
    {
        public string spriteName;
        public string sfxName;
    }

    new private BonusEnemyAnimationProperty property
    {
        get { return (BonusEnemyAnimationProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(BonusEnemyAnimationProperty);
    }

    protected tk2dSprite sprite;

    public BonusEnemyAnimation()
    {
    }

    override public string getName()
    {
        return property.spriteName;
    }

    override public string getSpriteCollectionName()
    {
        return "StageSpriteCollection";
    }

    override public void onInit()
    {
        sprite = TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), property.spriteName);
        sprite.transform.parent = this.transform;
        sprite.transform.localPosition = Vector3.up * 0.1f;
    }

    override public void setAnimationSpeed(string eventName, float speed)
    {
    }

    override public Transform findTransform(string path)
    {
        return null;
    }

    override public float eventAnimationLength(string eventName)
    {
        if (eventName == "die")
        {
            return dieAnimationDuration;
        }
        return 0;
    }

    override public void receiveEvent(string eventName)
    {
        switch (eventName)
        {
            case "showUp":
                StartCoroutine(showUpAnimation());
                break;
            case "warn":
                warnAniamtion();
                break;
            case "die":
                dieAnimation();
                break;
        }
    }

    protected IEnumerator showUpAnimation()
    {
        float halfTime = 0.3f;
        // The scale is set at once rather than tweened.
        sprite.scale = new Vector3(1.6f, 1.6f, 1f);
        // MoveBy is relative, so the +0.1 and later -0.1 moves end where the sprite started.
        iTween.MoveBy(sprite.gameObject, iTween.Hash("y", 0.1f, "easetype", iTween.EaseType.easeOutQuad, "time", halfTime));
        yield return new WaitForSeconds(halfTime);

        iTween.MoveBy(sprite.gameObject, iTween.Hash("y", -0.1f, "easetype", iTween.EaseType.easeInQuad, "time", halfTime));
    }

    public void warnAniamtion()
    {
        float time = dieAnimationDuration;
        // Frame times are 0.2 and 0.4, from dieAnimationDuration. They alternate transparent and
        // white, and the sequence loops until another player changes the sprite.
        SpriteAnimationPlayer.create(sprite, new SpriteAnimationDef()
        {
            isLoop = true,
            frames = new List<SpriteAnimationFrame>() 
            {   
                new SpriteAnimationFrame()
                {
                    time = time,
                    color = Color.clear,
                },
                new SpriteAnimationFrame()
                {
                    time = time*2,
                    color = Color.white,
                }
             }
        });
    }

    public void dieAnimation()
    {
        // A null sfxName means a silent death.
        if (property.sfxName != null)
        {
            Utility.playOneShot(property.sfxName);
        }
        SpriteColorAnimationPlayer.create(sprite, dieAnimationDuration, new Color(1, 1, 1, 0));
        // The target is relative to the current scale: 1.6 after showUp becomes 2.08.
        SpriteScaleAnimationPlayer.create(sprite, dieAnimationDuration, sprite.scale * 1.3f);
    }

    override public List<Transform> getWeakPointTrans()
    {
        List<Transform> result = new List<Transform>();
        result.Add(sprite.transform);
        return result;
    }

    override public void setSpeed(float speed)
    {
    }
}
