/*
 * Carries a slow effect together with its hit-test object. When an event point triggers and its
 * owner is an Enemy or a subclass, that enemy is slowed with this attribute at the point. Other
 * owners are ignored, and the check start and stop hooks do nothing.
 */
using UnityEngine;

public class SlowEvent : EventPointTriggerrer
{
    public object sender;
    public HitTestObject3D hto;
    public SlowAttribute slowAttribute;

    public SlowEvent(object sender, HitTestObject3D hto, SlowAttribute slowAttribute)
    {
        this.sender = sender;
        this.hto = hto;
        this.slowAttribute = slowAttribute;
    }

    public HitTestObject3D getHTO()
    {
        return hto;
    }

    public void onTriggerCheckStart()
    {

    }

    public void onTriggerCheckStop()
    {
        
    }

    public void didTriggerPoint(EventPoint eventPoint)
    {
        if (typeof(Enemy).IsAssignableFrom(eventPoint.owner.GetType()))
        {
            Enemy enemy = (Enemy)eventPoint.owner;

            enemy.slowAt(slowAttribute, eventPoint);
        }
    }
}
