/*
 * Zone configuration: a name, a prefix, and shops that unlock at a required level, each tied to
 * one GameUnitType with a list of item IDs.
 */
using System.Collections.Generic;

public class ZoneSetting : PropertyComponent
{
    public ZoneSetting()
    {
    }

    new public ZoneSettingProperty property
    {
        get { return (ZoneSettingProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(ZoneSettingProperty);
    }

    public class ZoneSettingProperty
    {
        public string name;
		public string prefix;
        public List<UnlockableShop> unlockableShops;
    }

    public class UnlockableShop
    {
        public int requiredLevel;
        public GameUnitType gameUnitType;
        public List<int> itemIds;
    }

}
