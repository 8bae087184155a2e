/*
 * Abstract contract for enemy visuals. Enemy drives an implementation through string event names,
 * times dismissals from eventAnimationLength, and takes getWeakPointTrans as its hit targets.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class EnemyAnimation : PropertyComponent
{

    protected EnemyAnimation()
    {
    }

    abstract public string getName();
    abstract public string getSpriteCollectionName();
    abstract public void setAnimationSpeed(string eventName, float speed);
    abstract public Transform findTransform(string path);
    abstract public float eventAnimationLength(string eventName);
    abstract public void receiveEvent(string eventName);
    abstract public void setSpeed(float speed);

    abstract public List<Transform> getWeakPointTrans();
}
