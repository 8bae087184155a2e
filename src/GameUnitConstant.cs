/*
 * A singleton catalogue of unit definitions. The first read of sharedInstance loads it through
 * PropertyComponentLoader("GameUnitConstant"), keeps the first loaded component, and forces a
 * garbage collection. onInit indexes the definitions by gameUnitID and groups them by GameUnitType
 * in enum order. Lookups by ID use the dictionary, and getGameUnitDefsForPlayer filters the
 * definitions by career flags.
 */
using System.Collections.Generic;

public class GameUnitConstant : PropertyComponent
{
    private static GameUnitConstant _sharedInstance;
    private Dictionary<int, GameUnitDef> gameUnitDefs = new Dictionary<int, GameUnitDef>();
    /// <summary>
    /// One inner list per GameUnitType, in GameUnitDef.gameUnitTypes order. A type with no units
    /// gets an empty list.
    /// </summary>
    private List<List<GameUnitDef>> gameUnitDefListByType = new List<List<GameUnitDef>>();

    public GameUnitConstant()
    {
    }

    new private GameUnitConstantProperty property
    {
        get { return (GameUnitConstantProperty)_property; }
    }

    override public System.Type getPropertyType()
    {
        return typeof(GameUnitConstantProperty);
    }

    public static GameUnitConstant sharedInstance
    {
        get
        {
            if (_sharedInstance == null)
            {
                _sharedInstance = (GameUnitConstant)new PropertyComponentLoader("GameUnitConstant").load(null)[0];
                System.GC.Collect();
            }
            return GameUnitConstant._sharedInstance;
        }
    }

    public override void onInit()
    {
        this.gameUnitDefs = new Dictionary<int, GameUnitDef>();
        for (int i = 0; i < this.property.gameUnitDefs.Count; i++)
        {
            // Dictionary.Add throws ArgumentException if two definitions share a gameUnitID.
            this.gameUnitDefs.Add(this.property.gameUnitDefs[i].gameUnitID, this.property.gameUnitDefs[i]);
        }

        foreach (GameUnitType type in GameUnitDef.gameUnitTypes)
        {
            List<GameUnitDef> defs =  this.property.gameUnitDefs.FindAll(
                delegate(GameUnitDef gameUnitDef)
                {
                    return gameUnitDef.type == type;
                });
            this.gameUnitDefListByType.Add(defs);
        }
    }

    /// <summary>
    /// A negative gameUnitID means no unit and yields null, and an unknown ID throws
    /// KeyNotFoundException.
    /// </summary>
    public GameUnitDef getGameUnitDef(int gameUnitID)
    {
        if (gameUnitID < 0)
        {
            return null;
        }
        return gameUnitDefs[gameUnitID];
    }

    public List<GameUnitDef> getGameUnitDefs(List<int> gameUnitIDs)
    {
        List<GameUnitDef> reslut = new List<GameUnitDef>();
        foreach (int gameUnitID in gameUnitIDs)
        {
            // Negative IDs add null entries, so the result lines up index by index with
            // gameUnitIDs.
            reslut.Add(getGameUnitDef(gameUnitID));
        }
        return reslut;
    }

    public List<GameUnitDef> getGameUnitDefsForPlayer(Player player)
    {
        List<GameUnitDef> reslut = new List<GameUnitDef>();
        foreach (GameUnitDef gameUnitDef in this.property.gameUnitDefs)
        {
            // Keeps the order of the property list.
            if (gameUnitDef.careerEnable(player.career))
            {
                reslut.Add(gameUnitDef);
            }
        }
        return reslut;
    }

    public class GameUnitConstantProperty
    {
        public List<GameUnitDef> gameUnitDefs;
    }
}
