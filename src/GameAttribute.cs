/*
 * Holds one set of base stats and exposes them as a list indexed by AttributeIndex. Player adds
 * and subtracts this list element by element.
 */
using System;
using System.Collections.Generic;


public class GameAttribute
{
    /// <summary>
    /// Enum values in declaration order. Their count sizes every attribute list, and each value's
    /// integer is used as a list index, so the values must run 0..n-1.
    /// </summary>
    public static AttributeIndex[] attributeIndexes = (AttributeIndex[])Enum.GetValues(typeof(AttributeIndex));

    public float hp;
    public float damage;
    public float defense;

    private List<float> attributes;

    public List<float> getAttributeEntries()
    {
        // Built once and cached. Changes made to hp, damage or defense after the first call do not
        // appear in the returned list.
        if (attributes == null)
        {
            attributes = new List<float>();
            for (int i = 0; i < attributeIndexes.Length; i++ )
            {
                attributes.Add(0);
            }

            foreach (AttributeIndex e in attributeIndexes)
            {
                switch (e)
                {
                    case AttributeIndex.HP:
                        attributes[(int)e] = hp;
                        break;
                    case AttributeIndex.Damage:
                        attributes[(int)e] = damage;
                        break;
                    case AttributeIndex.Defense:
                        attributes[(int)e] = defense;
                        break;
                    default:
                        // Any enum value added without a case here throws on first use.
                        throw new Exception("Unexpected attribute index:" + e);
                }
            }
        }

        return attributes;
    }
}
