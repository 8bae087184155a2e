/*
 * Models one save slot's character: career, level and experience, owned and equipped items,
 * skills, zone progress, money, and in-stage HP and armor. Stats are kept as running totals in
 * attributeEntries. updateAttribute rebuilds them from the career's per-level attributes plus the
 * equipped units, and after that equip, unequip and level changes only add or subtract deltas. For
 * that reason, equipment and level must change only through these methods. HP and armor setters
 * clamp to the attribute-derived maximums and raise static callbacks, and timePassed drives skill
 * cooldowns and armor regeneration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class Player
{
    public const int slotCount = 4;
    public const int skillSlotCount = 4;

    #region event
    public delegate void OnPlayerHPChange(Player sender);
    public static OnPlayerHPChange onPlayerHPChange;
    
    public delegate void OnPlayerArmorChange(Player sender);
    public static OnPlayerArmorChange onPlayerArmorChange;

    public delegate void OnPlayerDie(Player sender);
    public static OnPlayerDie onPlayerDie;

    public delegate void OnPlayerLevelChange(Player sender);
    public static OnPlayerLevelChange onPlayerLevelChange;
    #endregion

    private static List<CareerIndex> _careerIndexes;
    /// <summary>
    /// Holds every CareerIndex value except the first, in declaration order. Positions in this list
    /// index the character settings and the career locks, so reordering the enum shifts both.
    /// </summary>
    public static List<CareerIndex> careerIndexes
    {
        get
        {
            if (_careerIndexes == null)
            {
                CareerIndex[] indexes = (CareerIndex[])Enum.GetValues(typeof(CareerIndex));
                _careerIndexes = new List<CareerIndex>();
                for (int i = 1; i < indexes.Length; i++)
                {
                    _careerIndexes.Add(indexes[i]);
                }
            }

            return _careerIndexes;
        }
    }

    /// <summary>
    /// Slot i accepts only units of slotTypes[i]. findSlotForType returns the first match, so the
    /// single-argument equipGameUnit always puts an Item into slot 2 and never slot 3.
    /// </summary>
    public static GameUnitType[] slotTypes = new GameUnitType[] { GameUnitType.Weapon, GameUnitType.Armor, GameUnitType.Item, GameUnitType.Item };


    /// <summary>
    /// The caller must set this after creation or load. savePlayer writes nothing while it is below
    /// 0.
    /// </summary>
    [NonSerialized]
    public int saveIndex;
    public CareerIndex career;
    /// <summary>
    /// One bag list per GameUnitType, indexed by the enum's integer value.
    /// </summary>
    public List<List<GameUnit>> inBagGameUnitLists = new List<List<GameUnit>>();
    /// <summary>
    /// One entry per slot, null when the slot is empty.
    /// </summary>
    public List<GameUnit> equipedGameUnits = new List<GameUnit>();
    public int level;
    public int exp;
    public int latestZoneIndex;
    public List<ZoneStatus> zoneStatusList = new List<ZoneStatus>();
    /// <summary>
    /// Last selected level per zone, in the same order as zoneStatusList.
    /// </summary>
    public List<int> latestLevelIndexes;


    public List<Skill> skills = new List<Skill>();
    /// <summary>
    /// One entry per equip slot, holding a position in skills or -1 when the slot is empty.
    /// </summary>
    public List<int> equipedSkillIndexes = new List<int>();

    /// <summary>
    /// 显示为可购买
    /// </summary>
    [NonSerialized]
    public List<GameUnit> availableGameUnits = new List<GameUnit>();

    public int money;
    public bool isInventoryTutorialCompleted = false;

    /// <summary>
    /// Leaves attributeEntries null and does not call init. Stats cannot be read until the data is
    /// filled and init has run.
    /// </summary>
    public Player()
    {
    }

    public Player(CareerIndex career)
    {
        this.career = career;

        // Every default bag list is empty and every slot is -1, so a new character owns and wears
        // nothing. Equipped defs are read by slot position, so getGameUnitDefs must return one
        // entry per index, with null where nothing exists.
        List<List<int>> defaultInBagIndexes = new List<List<int>>();
        defaultInBagIndexes.Add(new List<int>());
        defaultInBagIndexes.Add(new List<int>());
        defaultInBagIndexes.Add(new List<int>());
        defaultInBagIndexes.Add(new List<int>());
        List<int> defaultEquipedIndexes = new List<int>();
        defaultEquipedIndexes.Add(-1);
        defaultEquipedIndexes.Add(-1);
        defaultEquipedIndexes.Add(-1);
        defaultEquipedIndexes.Add(-1);

        inBagGameUnitLists = new List<List<GameUnit>>();
        for (int i = 0; i < defaultInBagIndexes.Count; i++)
        {
            List<int> indexes = defaultInBagIndexes[i];
            List<GameUnitDef> defs = GameUnitConstant.sharedInstance.getGameUnitDefs(indexes);
            List<GameUnit> units = new List<GameUnit>();
            foreach (GameUnitDef def in defs)
            {
                GameUnit unit = null;
                if (def != null)
                {
                    unit = def.createNewUnit();
                }
                units.Add(unit);
            }

            inBagGameUnitLists.Add(units);
        }

        List<GameUnitDef> equipedDefs = GameUnitConstant.sharedInstance.getGameUnitDefs(defaultEquipedIndexes);
        equipedGameUnits = new List<GameUnit>();
        for (int i = 0; i < slotCount; i++)
        {
            GameUnit unit = null;
            GameUnitDef def = equipedDefs[i];
            if (def != null)
            {
                unit = def.createNewUnit();
            }

            equipedGameUnits.Add(unit);
        }

        zoneStatusList = new List<ZoneStatus>();
        latestLevelIndexes = new List<int>();
        // One ZoneStatus per zone and one LevelStatus per level setting, so progress lines up with
        // SharedData's level settings by index.
        for (int i = 0; i < SharedData.zoneCount; i++)
        {
            ZoneStatus zoneStatus = new ZoneStatus()
            {
                levelStatusList = new List<LevelStatus>()
            };

            for (int j = 0; j < SharedData.getLevelSettings(i).Count; j++)
            {
                zoneStatus.levelStatusList.Add(new LevelStatus());
            }

            zoneStatusList.Add(zoneStatus);
            latestLevelIndexes.Add(0);
        }

        // Four skill positions with only the first filled. The indexes below equip position 0 into
        // slot 0.
        skills = new List<Skill>()
        {
            new Skill()
            {
                prefix = "Zap"
            },
            null,
            null,
            null
        };

        equipedSkillIndexes.Add(0);
        equipedSkillIndexes.Add(-1);
        equipedSkillIndexes.Add(-1);
        equipedSkillIndexes.Add(-1);

        // One false flag per money milestone, so each milestone is logged once per player.
        moneyReached = new List<bool>();
        for (int i = 0; i < flurryMoneyReaches.Count; i++)
        {
            moneyReached.Add(false);
        }

        level = 0;
        exp = 0;

        money = 0;



        // Must run last, because it reads career, level, equipment and skills set above.
        init();
    }

    public void init()
    {
        // updateAttribute builds the totals for the current level first, so that updateLevel can
        // then swap one level's base stats for another's.
        updateAttribute();
        updateLevel();
        foreach (Skill skill in skills)
        {
            if (skill != null)
            {
                skill.init(this);
            }
        }
    }

    public string levelName
    {
        get
        {
            // The displayed level is one-based: level 0 shows as "1".
            return "" + (level + 1);
        }
    }

    public int expRequirement
    {
        get
        {
            // At max level there is no next threshold, so this returns 0 instead of indexing past
            // the array.
            return level == getCharacterSetting().getMaxLevel() ? 0 : getCharacterSetting().expRequirements[level];
        }
    }

    public void updateLevel()
    {
        int prevLvl = level;
        int maxLvl = getCharacterSetting().getMaxLevel();
        int[] reqs = getCharacterSetting().expRequirements;
        // Carries leftover experience through several levels in one call. Example: thresholds
        // {100, 200}, level 0, exp 350. Subtracting 100 gives level 1 with 250, then subtracting
        // 200 gives level 2 with 50. Level 2 is the max, so exp is cleared to 0.
        while (level < maxLvl && exp >= expRequirement)
        {
            exp -= reqs[level];
            level++;
        }

        if (level == maxLvl)
        {
            exp = 0;
        }

        if(prevLvl!=level)
        {
            GameAttribute[] attributes=getCharacterSetting().attributes;
            // Swaps only the base stats of the old and new level, so equipment contributions stay
            // in the running totals.
            reduceAttribute(attributes[prevLvl]);
            addAttribute(attributes[level]);
            if (onPlayerLevelChange != null)
            {
                onPlayerLevelChange(this);
            }
        }
    }

    public List<GameUnit> getInBagGameUnits(GameUnitType type)
    {
        if (type == GameUnitType.None)
        {
            // None gets a new empty list each time, so anything added to it is not stored.
            return new List<GameUnit>();
        }
        else
        {
            return inBagGameUnitLists[(int)type];
        }
    }

    public bool isGameUnitUnlocked(GameUnitDef def)
    {
        // A definition counts as unlocked when any unit of it, matched by gameUnitID, is for sale,
        // equipped or in a bag.
        foreach (GameUnit unit in availableGameUnits)
        {
            if (unit != null && unit.definition.gameUnitID == def.gameUnitID)
            {
                return true;
            }
        }

        foreach (GameUnit unit in equipedGameUnits)
        {
            if (unit != null && unit.definition.gameUnitID == def.gameUnitID)
            {
                return true;
            }
        }

        foreach (GameUnitType type in GameUnitDef.gameUnitTypes)
        {
            foreach (GameUnit unit in getInBagGameUnits(type))
            {
                if (unit != null && unit.definition.gameUnitID == def.gameUnitID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public List<LevelStatus> getLevelStatusList(int zoneIndex)
    {
        return zoneStatusList[zoneIndex].levelStatusList;
    }

    protected void updateSkillCoolDown(float deltaTime)
    {
        for (int i = 0; i < skills.Count; i++)
        {
            Skill skill = skills[i];
            if (skill != null)
            {
                skill.reduceCoolDown(deltaTime);
            }
        }
    }

    public Skill getEquipedSkillAt(int index)
    {
        // A value of -1 means the slot is empty and gives null.
        int skillIndex = equipedSkillIndexes[index];
        return skillIndex < 0 ? null : skills[skillIndex];
    }

    public int getEquipedSkillIndex(Skill skill)
    {
        // Maps the skill to its position in skills, then finds the equip slot that stores that
        // position.
        return equipedSkillIndexes.IndexOf(skills.IndexOf(skill));
    }

    /// <summary>
    /// Running stat totals indexed by AttributeIndex. They stay null until init runs
    /// updateAttribute.
    /// </summary>
    private List<float> attributeEntries;


    public List<float> getAttributeEntries()
    {
        return attributeEntries;
    }

    public float getAttribute(AttributeIndex index)
    {
        return attributeEntries[(int)index];
    }


    public void equipGameUnit(GameUnit gameUnit)
    {
        // A type that no slot accepts yields -1, and the overload then throws on the slotTypes
        // lookup.
        int slotIndex=findSlotForType(gameUnit.definition.type);
        equipGameUnit(gameUnit,slotIndex);
    }

    public void equipGameUnit(GameUnit gameUnit, int slotIndex)
    {
        if (gameUnit == null)
        {
            throw new Exception("Game unit cannot be null");
        }

        GameUnitType type = gameUnit.definition.type;
        List<GameUnit> inBagUnits = inBagGameUnitLists[(int)type];

        // The unit must already be in the bag for its type, so a new unit is added to
        // inBagGameUnitLists before it is equipped, as SharedData's debug player does.
        if (!inBagUnits.Contains(gameUnit))
        {
            throw new Exception("The player doesn't own this game unit:" + gameUnit.definition.name);
        }

        if (slotTypes[slotIndex] != gameUnit.definition.type)
        {
            throw new Exception("Game unit type mismatch");
        }



        // Unequipping first subtracts the old unit's stats, so the totals never count two units in
        // one slot.
        if (equipedGameUnits[slotIndex] != null)
        {
            unequipGameUnit(equipedGameUnits[slotIndex]);
        }

        inBagUnits.Remove(gameUnit);
        equipedGameUnits[slotIndex] = gameUnit;

        // Current HP and armor are left unchanged here. Only their maximums move.
        addAttribute(gameUnit.getAttribute());
    }

    public int findSlotForType(GameUnitType type)
    {
        for(int i=0;i<Player.slotTypes.Length;i++)
        {
            if(Player.slotTypes[i]==type)
            {
                return i;
            }
        }

        return -1;
    }

    public void unequipGameUnit(GameUnit gameUnit)
    {
        if (gameUnit == null)
        {
            throw new Exception("Game unit cannot be null");
        }

        if (!equipedGameUnits.Contains(gameUnit))
        {
            throw new Exception("The player doesn't equip this game unit:" + gameUnit.definition.name);
        }
        // Clears the first slot holding this unit, returns the unit to the bag for its type, and
        // removes its stats from the totals.
        int i = equipedGameUnits.IndexOf(gameUnit);
        equipedGameUnits[i] = null;
        inBagGameUnitLists[(int)gameUnit.definition.type].Add(gameUnit);

        reduceAttribute(gameUnit.getAttribute());
    }

    protected void updateAttribute()
    {
        AttributeIndex[] attributeTypes = GameAttribute.attributeIndexes;
        // Starts from zero, then adds the base stats for the current level and those of every
        // non-null equipped unit.
        attributeEntries = new List<float>();
        for (int i = 0; i < attributeTypes.Length; i++)
        {
            attributeEntries.Add(0);
        }

        addAttribute(SharedData.getCharacterSetting(career).attributes[level]);

        foreach (GameUnit gameUnit in equipedGameUnits)
        {
            if (gameUnit == null)
            {
                continue;
            }

            addAttribute(gameUnit.getAttribute());
        }
    }

    private void reduceAttribute(GameAttribute attribute)
    {
        for(int i=0;i<GameAttribute.attributeIndexes.Length;i++)
        {
            // Must mirror an earlier addAttribute of the same values, or the totals drift.
            attributeEntries[i] -= attribute.getAttributeEntries()[i];
        }
    }

    private void addAttribute(GameAttribute attribute)
    {
        for (int i = 0; i < GameAttribute.attributeIndexes.Length; i++)
        {
            attributeEntries[i] += attribute.getAttributeEntries()[i];
        }
    }

    public float getAttributeEntry(AttributeIndex index)
    {
        return attributeEntries[(int)index];
    }

    public void buyGameUnit(GameUnit gameUnit)
    {
        // Units not listed as available are ignored without any message.
        if (!availableGameUnits.Contains(gameUnit))
        {
            return;
        }

        // Non-premium units need enough money. Premium units are charged to GlobalStatus cash,
        // which is saved at once.
        if (!gameUnit.definition.premium && money < gameUnit.definition.price)
        {
            return;
        }

        if (gameUnit.definition.premium)
        {
            GlobalStatus.sharedInstance.cash -= gameUnit.definition.price;
            GlobalStatus.Save();
        }
        else
        {
            money -= gameUnit.definition.price;
        }
        availableGameUnits.Remove(gameUnit);
        // The bought unit moves from the shop list into the bag for its type.
        inBagGameUnitLists[(int)gameUnit.definition.type].Add(gameUnit);
        FlurryController.LogEvent("Buy Item:" +gameUnit.definition.gameUnitID+" "+ gameUnit.definition.name);
    }

    public void sellGameUnit(GameUnit gameUnit, int sellPrice)
    {
        // Only premium units from the bag can be sold. The unit goes back to the shop list, and
        // sellPrice is credited to global cash, which is then saved.
        if (!gameUnit.definition.premium)
        {
            Debug.Log("Cannot sell non-premium item:" + gameUnit.definition.name);
            return;
        }

        List<GameUnit> inBagUnits = getInBagGameUnits(gameUnit.definition.type);
        if (!inBagUnits.Contains(gameUnit))
        {
            Debug.Log("item not found:" + gameUnit.definition.name);
            return;
        }

        inBagUnits.Remove(gameUnit);
        availableGameUnits.Add(gameUnit);

        if (gameUnit.definition.premium)
        {
            GlobalStatus.sharedInstance.cash += sellPrice;
            GlobalStatus.Save();
        }
    }

    public void equipSkill(Skill skill)
    {
        int skillIndex = skills.IndexOf(skill);
        equipedSkillIndexes[skillIndex] = skillIndex;
    }

    public void unequipSkill(Skill skill)
    {
        int skillIndex = skills.IndexOf(skill);
        equipedSkillIndexes[skillIndex] = -1;
    }

    public CharacterSetting.CharacterSettingProperty getCharacterSetting()
    {
        return SharedData.getCharacterSetting(career);
    }


    protected float _prevHP;
    public float prevHP
    {
        get { return _prevHP; }
    }
    public float maxHP
    {
        get { return getAttributeEntry(AttributeIndex.HP); }
    }
    protected float _currentHP;

    public float getCurrentHP()
    {
        return _currentHP;
    }

    public void setCurrentHP(float value)
    {
        // Once HP is 0 or less, further changes are ignored, so this setter cannot heal a dead
        // player. resetStageStatus writes the field directly instead.
        if (isGoingToDie())
        {
            return;
        }

        float newHP;
        // Clamped to 0..maxHP. Example: with maxHP 100, a value of -20 stores 0 and a value of 150
        // stores 100.
        if (value < 0)
        {
            newHP = 0;
        }
        else if (value > maxHP)
        {
            newHP = maxHP;
        }
        else
        {
            newHP = value;
        }

        // Returns early when the clamped value is unchanged, so listeners fire only on real
        // changes.
        if (_currentHP == newHP)
        {
            return;
        }

        // prevHP holds the old value only while onPlayerHPChange runs, letting listeners compare
        // old and new. Afterwards prevHP and the current value match.
        _prevHP = _currentHP;
        _currentHP = newHP;

        if (onPlayerHPChange != null)
        {
            onPlayerHPChange(this);
        }

        _prevHP = newHP;

        // onPlayerDie fires only on the change that reaches 0, because later calls return early.
        if (isGoingToDie())
        {
            if (onPlayerDie != null)
            {
                onPlayerDie(this);
            }
        }
    }

    protected float _prevArmor;
    public float prevArmor
    {
        get { return _prevArmor; }
    }
    public float maxArmor
    {
        get { return getAttributeEntry(AttributeIndex.Defense); }
    }
    protected float _currentArmor;

    public float getCurrentArmor()
    {
        return _currentArmor;
    }

    public void setCurrentArmor(float value)
    {
        // Follows the same clamp, early return and prevArmor pattern as setCurrentHP, bounded by
        // the Defense total, but it has no death guard.
        float newArmor;
        if (value < 0)
        {
            newArmor = 0;
        }
        else if (value > maxArmor)
        {
            newArmor = maxArmor;
        }
        else
        {
            newArmor = value;
        }

        if (_currentArmor == newArmor)
        {
            return;
        }

        _prevArmor = _currentArmor;
        _currentArmor = newArmor;

        if (onPlayerArmorChange != null)
        {
            onPlayerArmorChange(this);
        }

        _prevArmor = newArmor;

    }

    /// <summary>
    /// Fraction of maxArmor regained per unit of deltaTime. Example: maxArmor 30 and deltaTime 1
    /// restore 0.99 armor, clamped to maxArmor.
    /// </summary>
    public static float armorRegenerationRate=0.033f;

    protected void regenerateArmor(float deltaTime)
    {
        if (isGoingToDie())
        {
            return;
        }

        setCurrentArmor(_currentArmor + maxArmor * armorRegenerationRate * deltaTime);
    }

    /// <summary>
    /// The per-tick entry point. Cooldown and armor regeneration are protected and run through
    /// here.
    /// </summary>
    public void timePassed(float deltaTime)
    {
        updateSkillCoolDown(deltaTime);
        regenerateArmor(deltaTime);
    }

    public void resetStageStatus()
    {
        // Writes the fields directly, skipping the clamps, callbacks and death guard, so it also
        // revives a dead player. The attribute totals must already be built.
        _currentHP = maxHP;
        _currentArmor = maxArmor;
    }

    public bool isGoingToDie()
    {
        return _currentHP <= 0;
    }

    public static List<int> flurryMoneyReaches = new List<int>()
    {
        100,200,500,1000,2000,5000,10000,20000,50000
    };
    public List<bool> moneyReached;

    public void checkFlurryMoneyReach()
    {
        // Milestones are ascending. The loop logs each newly reached one and stops at the first
        // one still out of reach. Example: money 650 with none reached logs 100, 200 and 500, then
        // stops at 1000.
        for(int i=0;i<flurryMoneyReaches.Count;i++)
        {
            if (moneyReached[i])
            {
                continue;
            }

            if (money >= flurryMoneyReaches[i])
            {
                FlurryController.LogEvent("Money reach " + flurryMoneyReaches[i]);
                moneyReached[i] = true;
            }
            else
            {
                break;
            }
        }
    }
}
