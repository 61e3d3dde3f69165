/*
 * Inspector-serializable spawn lists: freeplay transforms and per-mission transform groups,
 * wrapped so Unity can serialize the nesting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnPositions
{
    public List<Transform> FreeplaySpawns = new List<Transform>();
    public List<SpawnModePositions> MissionSpawns = new List<SpawnModePositions>();
}

[Serializable]
public class SpawnModePositions
{
    public List<Transform> MissionSpawn = new List<Transform>();
}
