/*
 * Data for one unit type: identity, shop fields, career restriction, icon, attributes and an extra
 * script pointer. createNewUnit wraps it in a GameUnit.
 */
using System.Collections.Generic;

public class GameUnitDef
{
    public int gameUnitID;
    public string name;
    public string description;
    public GameUnitType type;
    public int requiredLevel;
    public int price;
    public bool premium;
    public CareerIndex careerEnableFlag;
    public string iconSpriteName;
    public GameAttribute attribute;
    public PropertyComponentPointer additionalScript;

    /// <summary>
    /// Holds every GameUnitType enum value in declaration order.
    /// </summary>
    public static List<GameUnitType> gameUnitTypes = new List<GameUnitType>((GameUnitType[])GameUnitType.GetValues(typeof(GameUnitType)));

    public int getRequiredLevel()
    {
        // Stored 1-based and returned 0-based: 3 becomes 2.
        return requiredLevel - 1;
    }

    public bool careerEnable(CareerIndex career)
    {
        // Enabled when the career shares any bit with the flag. For example, flag 6 (binary 110)
        // with career 2 gives true.
        return (int)(career & careerEnableFlag) > 0;
    }

    public GameUnit createNewUnit()
    {
        return new GameUnit(this);
    }
}
