/*
 * Applies one hit of damage to a Player. evaluate first lets the player's current armor absorb as
 * much of the damage as it can, draining that armor, and then subtracts the rest from HP through
 * Player's clamping setters. Static callbacks shared by all instances let listeners see the net
 * damage left after armor.
 */
using UnityEngine;

public class BeingAttackedEvent
{
    /// <summary>
    /// 最高防具闪避概率
    /// </summary>
    public const float blockPropabilityMax = 0.4f;
    /// <summary>
    /// 达到最高闪避一半概率要求的防御值
    /// </summary>
    public const float defenseToReachHalfOfBPMax = 30;

    public delegate void OnBeingDamaged(BeingAttackedEvent sender, float netDamage);
    public delegate void OnDamageBlocked(BeingAttackedEvent sender);
    public static OnBeingDamaged onBeingDamaged;
    public static OnDamageBlocked onDamageBlocked;

    public object sender;
    /// <summary>
    /// 伤害
    /// </summary>
    public float damage;

    public BeingAttackedEvent(object sender, float damage)
    {
        this.sender = sender;
        this.damage = damage;
    }

    public void evaluate(Player player)
    {
        float netDamage = damage;

        // Zero or negative damage does nothing: there is no armor drain, no HP change and no
        // callback.
        if (netDamage > 0)
        {
            if (player.getCurrentArmor() > 0)
            {
                // Example: armor 12 and damage 20 give 12 blocked, net 8 and armor 0. Armor 30 and
                // damage 20 block everything and leave net 0.
                float blockedDamage = Mathf.Min(player.getCurrentArmor(), netDamage);
                netDamage -= blockedDamage;
                player.setCurrentArmor(player.getCurrentArmor()-blockedDamage);
            }

            player.setCurrentHP(player.getCurrentHP() - netDamage);

            // This fires even when armor took the whole hit, so listeners can receive a net damage
            // of 0.
            if (onBeingDamaged != null)
            {
                onBeingDamaged(this, netDamage);
            }
        }
    }
}
