/*
 * Typed view of one character's loaded settings. getPropertyType reports the concrete property
 * class, and the property getter casts the base class's _property back to it. In the nested class,
 * expRequirements and attributes are indexed by character level.
 */
using System;

public class CharacterSetting : PropertyComponent
{
    public class CharacterSettingProperty
    {
        public string prefix;
        public string name;
        public string description;
        public string spriteName;
        public string iconSpriteName;
        public string statusSpriteName;
        public string levelMapIconSpriteName;
        public string weaponFileName;
        public int[] expRequirements;
        public GameAttribute[] attributes;

        public int getMaxLevel()
        {
            // Max level equals the number of experience thresholds. Player stops levelling at this
            // value and reads attributes[level] there, so attributes needs Length + 1 entries.
            return expRequirements.Length;
        }

        public override string ToString()
        {
            string s = name + " {";

            // Lists only the level-0 attribute values, in AttributeIndex order.
            foreach (float attribute in attributes[0].getAttributeEntries())
            {
                s += attribute + " ";
            }

            s += "}";

            return s;
        }
    }

    public CharacterSetting()
    {
    }

    public CharacterSettingProperty property
    {
        get { return (CharacterSettingProperty)_property; }
    }


    public override Type getPropertyType()
    {
        return typeof(CharacterSettingProperty);
    }
}
