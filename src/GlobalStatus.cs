/*
 * Keeps cross-save settings and cash as a lazily loaded singleton, stored through EncryptedData
 * under one key. The first read of sharedInstance loads the stored object or builds defaults. It
 * then pushes the music and SFX flags into Utility so audio matches the state. The setters update
 * both the field and Utility, but nothing is written until save or Save is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalStatus
{
    private static GlobalStatus _sharedInstance;

    public static GlobalStatus sharedInstance
    {
        get
        {
            if (_sharedInstance == null)
            {
                _sharedInstance = EncryptedData.LoadObject<GlobalStatus>("GlobalStatus");

                if (_sharedInstance == null)
                {
                    Debug.Log("GlobalStatus null");
                    _sharedInstance = new GlobalStatus();
                    _sharedInstance.cash = 0;
                    _sharedInstance.isMusicEnabled = true;
                    _sharedInstance.isSFXEnabled = true;
                    _sharedInstance.careerLocks = new List<bool>();
                    // Default career locks hold one entry per career: the first position in
                    // Player.careerIndexes is unlocked and every other position is locked.
                    for(int i=0;i<Player.careerIndexes.Count;i++)
                    {
                        if (i == 0)
                        {
                            _sharedInstance.careerLocks.Add(false);
                        }
                        else
                        {
                            _sharedInstance.careerLocks.Add(true);
                        }
                    }
                }

                // Runs for both loaded and newly built instances.
                Utility.setMusicEnabled(_sharedInstance.isMusicEnabled);
                Utility.setSFXEnabled(_sharedInstance.isSFXEnabled);

            }

            return _sharedInstance;
        }
    }

    public int cash = 0;
    public bool isMusicEnabled;
    public bool isSFXEnabled;
    public int latestSaveIndex = -1;
    public List<bool> careerLocks;

    public void save()
    {
        EncryptedData.SaveObject<GlobalStatus>("GlobalStatus", this);
    }

    public static void Save()
    {
        // Goes through the property, so it also triggers the load if nothing has been loaded yet.
        sharedInstance.save();
    }

    public void setMusicEnabled(bool isEnable)
    {
        isMusicEnabled = isEnable;
        Utility.setMusicEnabled(isEnable);
    }

    public void setSFXEnabled(bool isEnable)
    {
        isSFXEnabled = isEnable;
        Utility.setSFXEnabled(isEnable);
    }

    public static bool isCareerLocked(CareerIndex career)
    {
        // careerLocks is indexed by position in Player.careerIndexes, not by the enum's integer
        // value, because that list skips the enum's first value.
        return sharedInstance.careerLocks[Player.careerIndexes.IndexOf(career)];
    }
}
