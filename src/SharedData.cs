/*
 * Static hub for the current player, the save slots and the loaded settings. Character, zone and
 * per-zone level settings are each loaded once on first access through PropertyComponentLoader and
 * then cached. Level settings take their resource names from zone settings. Player records are
 * stored per slot through SaveVersionController. The selected zone and level setters also write
 * the player's latest indexes, so currentPlayer must exist before either is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SharedData
{
    public const int saveRecordCount = 3;
    public static int currentSaveIndex = -1;

    

    static Player _currentPlayer;
    public static Player currentPlayer
    {
        get
        {
            // In debug builds a missing player is replaced by a test character with save index -1,
            // so savePlayer never writes it. In other builds this returns null until
            // setCurrentPlayer is called.
            if (Debug.isDebugBuild && _currentPlayer == null)
            {
                _currentPlayer = new Player(CareerIndex.Hammer);
                _currentPlayer.saveIndex = -1;

                _currentPlayer.isInventoryTutorialCompleted = true;
                _currentPlayer.latestZoneIndex = 0;
                _currentPlayer.latestLevelIndexes[0] = 18;

                // Marks levels 0 to 18 of zone 0 as passed, which requires zone 0 to have at least
                // 19 level settings.
                for (int i = 0; i <= 18; i++)
                {
                    _currentPlayer.zoneStatusList[0].levelStatusList[i].isPassed = true;
                    _currentPlayer.zoneStatusList[0].levelStatusList[i].bestGameDuration = 65;
                    _currentPlayer.zoneStatusList[0].levelStatusList[i].grade =1;
                }

                // Each debug unit is put in its bag before equipGameUnit, which only equips units
                // the player already owns.
                GameUnit unit = GameUnitConstant.sharedInstance.getGameUnitDef(1000004).createNewUnit();
                _currentPlayer.inBagGameUnitLists[(int)GameUnitType.Weapon].Add(unit);
                _currentPlayer.equipGameUnit(unit);

                unit = GameUnitConstant.sharedInstance.getGameUnitDef(1100001).createNewUnit();
                _currentPlayer.inBagGameUnitLists[(int)GameUnitType.Armor].Add(unit);
                _currentPlayer.equipGameUnit(unit);
            }
            
            return _currentPlayer;
        }
    }

    public static string playerSaveRecordKey(int index)
    {
        // Example: slot 2 is stored under "player2".
        return "player" + index;
    }

    public static void savePlayer(Player player)
    {
        // A negative slot means the player is never saved.
        if (player.saveIndex < 0)
        {
            return;
        }
        SaveVersionController.SaveObject<Player>(playerSaveRecordKey(player.saveIndex), player);
    }

    public static bool isSaveRecordExist(int index)
    {
        // Checks only the data key. loadPlayer can still return null when the version key is
        // absent or loading fails.
        return EncryptedData.HasKey(playerSaveRecordKey(index));
    }

    public static void setCurrentPlayer(Player player)
    {
        _currentPlayer = player;
    }

    public static Player loadPlayer(int index)
    {
        Player player;

        if (!isSaveRecordExist(index))
        {
            player = null;
        }
        else
        {
            player = SaveVersionController.LoadObject<Player>(playerSaveRecordKey(index));
        }

        return player;
    }

    public static void deletePlayer(int index)
    {
        SaveVersionController.DeleteKey(playerSaveRecordKey(index));
    }

    public static void testPlayer()
    {
        // Clearing the player makes the next currentPlayer read in a debug build rebuild the test
        // character.
        _currentPlayer = null;
    }


    public static CharacterSetting.CharacterSettingProperty getCharacterSetting(CareerIndex index)
    {
        // Settings are matched by position in Player.careerIndexes, so the CharacterSettings
        // resource must list characters in that order.
        return characterSettings[Player.careerIndexes.IndexOf(index)];
    }

    public static string getZoneName(int index)
    {
        return zoneSettings[index].name;
    }

    public static string getZoneSceneName()
    {
        // Needs a selected zone; with the initial -1 the list lookup throws.
        return "LevelMap_" + zoneSettings[_selectedZoneIndex].prefix;
    }

    public static string getLevelSceneName()
    {
        return getCurrentLevelSettings()[selectedLevelIndex].sceneName;
    }

    public static string getLevelFileName()
    {
        string zonePrefix = zoneSettings[_selectedZoneIndex].prefix;

        // Example: zone prefix "A" and level 3 give "Level_A_3".
        return "Level_" + zonePrefix + "_" + _selectedLevelIndex;
    }

    static List<CharacterSetting.CharacterSettingProperty> _characterSettings;
    public static List<CharacterSetting.CharacterSettingProperty> characterSettings
    {
        get
        {
            if (_characterSettings == null)
            {
                // Every loaded component is cast to CharacterSetting, so the resource must hold
                // only that type.
                List<PropertyComponent> components = new PropertyComponentLoader("CharacterSettings").load(null);

                _characterSettings = new List<CharacterSetting.CharacterSettingProperty>();
                foreach (PropertyComponent component in components)
                {
                    _characterSettings.Add(((CharacterSetting)component).property);
                }
            }

            return _characterSettings;
        }
    }

    static List<ZoneSetting.ZoneSettingProperty> _zoneSettings;
    public static List<ZoneSetting.ZoneSettingProperty> zoneSettings
    {
        get
        {
            if (_zoneSettings == null)
            {
                List<PropertyComponent> components = new PropertyComponentLoader("ZoneSettings").load(null);

                _zoneSettings = new List<ZoneSetting.ZoneSettingProperty>();
                foreach (PropertyComponent component in components)
                {
                    _zoneSettings.Add(((ZoneSetting)component).property);
                }

                
            }

            return _zoneSettings;
        }
    }

    public static int zoneCount
    {
        get { return zoneSettings.Count; }
    }

    protected static List<List<LevelSetting.LevelSettingProperty>> _levelSettingsList;
    public static List<List<LevelSetting.LevelSettingProperty>> levelSettingsList
    {
        get
        {
            if (_levelSettingsList == null)
            {
                _levelSettingsList = new List<List<LevelSetting.LevelSettingProperty>>();
                for (int i = 0; i < zoneCount; i++)
                {
                    string zonePrefix = zoneSettings[i].prefix;
                    // Each zone's levels come from a resource named after its prefix, so prefix
                    // "A" loads "Zone_A". The outer list follows zone order.
                    List<PropertyComponent> components = new PropertyComponentLoader("Zone_" + zonePrefix).load(null);
                    List<LevelSetting.LevelSettingProperty> levelSettings = new List<LevelSetting.LevelSettingProperty>();
                    foreach (PropertyComponent component in components)
                    {
                        levelSettings.Add(((LevelSetting)component).property);
                    }
                    _levelSettingsList.Add(levelSettings);
                }
            }

            return _levelSettingsList;
        }
    }

    static int _selectedZoneIndex=-1;
    public static int selectedZoneIndex
    {
        get { return _selectedZoneIndex; }
        set
        {
            // Assigning the same value skips the write to the player's latestZoneIndex.
            if (_selectedZoneIndex == value)
            {
                return;
            }

            _selectedZoneIndex = value;
            currentPlayer.latestZoneIndex = value;
        }
    }

    public static void updateAvailableItem()
    {
        // Rebuilds the list from scratch, so unbought units listed earlier are replaced with new
        // instances.
        currentPlayer.availableGameUnits.Clear();

        List<GameUnitDef> defs = GameUnitConstant.sharedInstance.getGameUnitDefsForPlayer(currentPlayer);

        foreach (GameUnitDef def in defs)
        {
            // From the player's general defs, only premium ones that are not yet unlocked are
            // offered. Non-premium units come only from the zone shops below.
            if (!def.premium||currentPlayer.isGameUnitUnlocked(def))
            {
                continue;
            }

            GameUnit unit = new GameUnit(def);
            currentPlayer.availableGameUnits.Add(unit);
        }

        ZoneSetting.ZoneSettingProperty zone = zoneSettings[_selectedZoneIndex];

        foreach (ZoneSetting.UnlockableShop unlockableShop in zone.unlockableShops)
        {
            // A negative requiredLevel means the shop is open from the start. Otherwise that level
            // in the selected zone must be passed.
            bool isLevelPassed = unlockableShop.requiredLevel < 0 || currentPlayer.getLevelStatusList(_selectedZoneIndex)[unlockableShop.requiredLevel].isPassed;

            if (!isLevelPassed)
            {
                continue;
            }

            defs = GameUnitConstant.sharedInstance.getGameUnitDefs(unlockableShop.itemIds);
            foreach (GameUnitDef def in defs)
            {
                // Also skips defs already added to the list, so a def listed by two shops is
                // offered once.
                if (currentPlayer.isGameUnitUnlocked(def))
                {
                    continue;
                }

                GameUnit unit = new GameUnit(def);
                currentPlayer.availableGameUnits.Add(unit);
            }
        }
    }

    public static List<LevelSetting.LevelSettingProperty> getLevelSettings(int zoneIndex)
    {
        return levelSettingsList[zoneIndex];
    }

    public static List<LevelSetting.LevelSettingProperty> getCurrentLevelSettings()
    {
        return getLevelSettings(_selectedZoneIndex);
    }

    static int _selectedLevelIndex=-1;
    public static int selectedLevelIndex
    {
        get { return _selectedLevelIndex; }
        set
        {

            // Unlike selectedZoneIndex, this setter writes even when the value is unchanged, and
            // it needs a selected zone to index latestLevelIndexes.
            _selectedLevelIndex = value;
            currentPlayer.latestLevelIndexes[selectedZoneIndex] = value;
        }
    }




}
