/*
 * Per-zone progress: a passed flag and one LevelStatus per level.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZoneStatus
{
    public bool isPassed;
    public List<LevelStatus> levelStatusList;
}
