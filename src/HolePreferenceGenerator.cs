/*
 * Enemy generator that spawns only into free holes whose index in stage.points is listed by the
 * spawn. The nested set and property types copy their typed lists into the base lists on first
 * access, so the base generator's pool and set logic use them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HolePreferenceGenerator : SimpleEnemyGenerator {
	
	public class HPESpawn : SimpleEnemyGenerator.EnemySpawn{
		public List<int> validHoleIndexes;
	}
	
	public class HPESet : SimpleEnemyGenerator.EnemySet {
		public List<HPESpawn> hpeSpawns;
		
		/// <summary>
		/// Filled once from hpeSpawns while the base list is null or empty; later calls return the
		/// same list.
		/// </summary>
		public override List<SimpleEnemyGenerator.EnemySpawn> getSpawns () {
			if (spawns == null || spawns.Count == 0) {
				spawns = new List<EnemySpawn>();
				foreach(HPESpawn hs in hpeSpawns) {
					spawns.Add(hs);
				}
			}
			return spawns;
		}
	}
	
	public class HolePreferenceGeneratorProperty : SimpleEnemyGeneratorProperty {
		public List<HPESet> hpeSets;
		
		public override List<EnemySet> getEnemySets () {
			if (enemySets == null || enemySets.Count == 0) {
				enemySets = new List<EnemySet>();
				foreach(HPESet hs in hpeSets) {
					enemySets.Add(hs);
				}
			}
			return enemySets;
		}
	}
	
	
	private HolePreferenceGeneratorProperty property {
		get {
			return (HolePreferenceGeneratorProperty) _property;
		}
	}
	
	public override Type getPropertyType() {
		return typeof(HolePreferenceGeneratorProperty);
	}
	
	protected override bool generateAnEnemy() {
		List<Transform> points = stage.points;
		List<Transform> freeHoles = stage.freeHoles;
				
		//greed of the first spawn, hack!
		int spawnIndex = 0;
		// Only the first spawn of the current set is used, whatever the set contains.
		HPESpawn currentSpawn = (HPESpawn) currentSet.getSpawns()[spawnIndex];
		
		List<Transform> validFreeHoles = new List<Transform>();
		foreach (Transform tran in freeHoles) {
			// A free hole that is not in points gives -1 and is kept only if -1 is listed.
			int index = points.IndexOf(tran);
			if (currentSpawn.validHoleIndexes.Contains(index)) {
				validFreeHoles.Add(tran);
			}
		}
		
		int validHoleCount = validFreeHoles.Count;
		if (validHoleCount == 0) {
			return false;
		}
		
		int randomIndex = -1;
		do {
			// Random.value can return 1, which would give an index equal to the count; the loop
			// draws again in that case.
			randomIndex = (int) (UnityEngine.Random.value * validHoleCount);
		} while (randomIndex < 0 || randomIndex >= validHoleCount);
		Transform chosenTran = validFreeHoles[randomIndex];
		
		int pointIndex = points.IndexOf(chosenTran);
		Enemy enemy = (Enemy) getComponentBy(currentSpawn.pointer).clone();
		enemy.transform.position = points[pointIndex].position;
		enemy.showUp();
		stage.enemyGeneratedAt(pointIndex, enemy);
		return true;
	}
}
