/*
 * A unit instance that refers to its definition by ID. The definition is fetched from
 * GameUnitConstant on the first read of definition, so an instance with only gameUnitDefIndex set
 * still resolves. getSignificantTypeEntries pairs each non-zero attribute entry with its index.
 */
using System.Collections.Generic;

public class GameUnit
{
    private GameUnitDef def;
    /// <summary>
    /// -1 means no definition, and definition stays null for it.
    /// </summary>
    public int gameUnitDefIndex = -1;

    public GameUnit()
    {
    }

    public GameUnit(GameUnitDef def)
    {
        this.def = def;
        this.gameUnitDefIndex = this.def.gameUnitID;
    }


    public GameUnitDef definition
    {
        get
        {
            // Lazy lookup, cached in def after the first successful read.
            if (this.def == null && this.gameUnitDefIndex >= 0)
            {
                this.def = GameUnitConstant.sharedInstance.getGameUnitDef(this.gameUnitDefIndex);
            }
            return this.def;
        }
    }

    public string getSpriteCollectionName()
    {
        return "SceneSpriteCollection3";
    }

    public string getIconSpriteName()
    {
        return definition.iconSpriteName;
    }

    public tk2dSprite getIconSprite()
    {
		return TK2DUtility.sharedInstance.createSprite(getSpriteCollectionName(), getIconSpriteName());
    }

    public GameAttribute getAttribute()
    {
        return definition.attribute;
    }

    public List<GameAttributeTypeEntry> getSignificantTypeEntries()
    {
        List<GameAttributeTypeEntry> entries = new List<GameAttributeTypeEntry>();
        List<float> rawEntries = definition.attribute.getAttributeEntries();
        // Example: entries [0, 5, 0, 2] give (1, 5) and (3, 2).
        for (int i = 0; i < rawEntries.Count; i++)
        {
            if (rawEntries[i] != 0)
            {
                entries.Add(new GameAttributeTypeEntry()
                {
                    typeIndex = i,
                    entry = rawEntries[i]
                });
            }
        }
        return entries;
    }
}
