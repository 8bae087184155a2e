/*
 * Wave-based enemy generator. Sets run in order; each set repeats repeatCount times, and each
 * repeat places enemyCount enemies in random free holes, spawnInterval apart. Enemies come from
 * per-ID pools built at init with one clone per stage point. A dismissed enemy may leave a bonus
 * enemy in its hole, goes back to its pool, and when nothing is left alive the remaining wait is
 * shortened. reset must run before updating, because it picks the first set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SimpleEnemyGenerator : EnemyGenerator {
	public class EnemySpawn{
		public PropertyComponentPointer		pointer;
		/// <summary>
		/// Weight summed in list order and compared with a Random.value draw between 0 and 1.
		/// </summary>
		public float						propability;
	}
	
	public class EnemySet{
		public int					repeatCount;
		public float				repeatInterval;
		public bool					autoPauseAfterSet;
		public float				spawnInterval;
		public int					enemyCount;
		public List<EnemySpawn> 	spawns;
		
		public virtual List<EnemySpawn> getSpawns() {
			return spawns;
		}
	}
	
	public class BonusSet {
		public float				propability;
		public PropertyComponentPointer		pointer;
	}
	
	public class SimpleEnemyGeneratorProperty{
		public List<EnemySet>	enemySets;
		public List<BonusSet> bonusSets;
		
		public virtual List<EnemySet> getEnemySets() {
			return enemySets;
		}
	}
	
	public const float reducedSpawnTimeMax = 0.5f;
	
	private SimpleEnemyGeneratorProperty property {
		get {
			return (SimpleEnemyGeneratorProperty) _property;
		}
	}
	
	public override Type getPropertyType() {
		return typeof(SimpleEnemyGeneratorProperty);
	}

	protected int 				currentSetIndex;
	protected EnemySet			currentSet;
	protected float				nextSetRepeatTime;
	protected int				currentSetRepeatCount;
	
	protected float				nextSpawnTime;
	protected int				currentEnemyCount;
	
	protected int				currentWaveIndex;
	
	protected Dictionary<string, Stack<Enemy>> enemyPool = new Dictionary<string, Stack<Enemy>>();
	
	public override void onInit () {
		base.onInit ();
		stage.didEnemyDismissed += didEnemyDismissed;
		prepareEnemyPool();
	}
	
	public override void release () {
		base.release ();
	}
	
	protected void prepareEnemyPool() {
		foreach (EnemySet es in property.getEnemySets()) {
			foreach(EnemySpawn esp in es.getSpawns()) {
				Enemy enemy = (Enemy) getComponentBy(esp.pointer);
				addEnemyToPool(enemy);
			}
		}
		
		foreach (BonusSet bs in property.bonusSets) {
			Enemy enemy = (Enemy) getComponentBy(bs.pointer);
			addEnemyToPool(enemy);
		}
	}
	
	/// <summary>
	/// One stack per enemy ID holding pointCount clones; an ID already pooled is skipped.
	/// </summary>
	protected void addEnemyToPool(Enemy enemy) {
		if (enemyPool.ContainsKey(enemy.getID()) == false) {
			Stack<Enemy> stack = new Stack<Enemy>();
			for (int i=0; i<stage.pointCount; i++) {
				stack.Push((Enemy)enemy.clone());
			}
			enemyPool.Add(enemy.getID(), stack);
		}
	}
	
	/// <summary>
	/// The passed enemy serves only as the key; a pooled clone is returned.
	/// </summary>
	protected Enemy getEnemyFromPool(Enemy enemy) {
		Stack<Enemy> pool = enemyPool[enemy.getID()];
		return pool.Pop();
	}
	
	protected void returnEnemyToPool(Enemy enemy) {
		Stack<Enemy> pool = enemyPool[enemy.getID()];
		pool.Push(enemy);
	}
	
	public int getCurrentSetIndex() {
		return currentSetIndex;
	}
	
	public override void reset () {
		base.reset ();
		nextSetRepeatTime = 0;
		nextSpawnTime = 0;
		currentSetIndex = 0;
		currentSet = property.getEnemySets()[currentSetIndex];
		currentSetRepeatCount = 0;
		currentEnemyCount = 0;
		currentWaveIndex = 0;
	}

	/// <summary>
	/// Does nothing until both the repeat wait and the spawn wait have elapsed. Example: enemyCount
	/// 3, spawnInterval 0.5, repeatCount 2 places one enemy per call 0.5 apart, then waits
	/// repeatInterval and repeats once more.
	/// </summary>
	protected override void updateGenerateEnemy(float deltaTime) {
		if (nextSetRepeatTime > timePassed) {
			return;
		}
		if (nextSpawnTime > timePassed) {
			return;
		}
		
		// Once every repeat of the current set is done, move on to the next set.
		if (currentSetRepeatCount == currentSet.repeatCount) {
			currentSetRepeatCount = 0;
			++currentSetIndex;
			currentSet = property.getEnemySets()[currentSetIndex];
		}
		
		nextSpawnTime = timePassed + currentSet.spawnInterval;
		List<Transform> freeHoles = stage.freeHoles;
		if (currentEnemyCount == 0 && freeHoles.Count < currentSet.enemyCount) {
			//this will happen after the first enemy has been generated in the new set, wait until say 4 holes have been vacated
			return;
		}
		
		while (currentEnemyCount != currentSet.enemyCount && generateAnEnemy() == true) {
			++currentEnemyCount;
			//deal with auto pause after set 
			if (currentSet.autoPauseAfterSet == true && currentSetRepeatCount == currentSet.repeatCount - 1 
					&& currentEnemyCount == currentSet.enemyCount) {
				// This runs on the last enemy of the last repeat of a set flagged
				// autoPauseAfterSet.
				++currentWaveIndex;
				setIsGenerating(false);
				stage.onPauseAfterSet(this);
			}
			
			// A nonzero interval places at most one enemy per call. Zero keeps placing until the
			// count is met or no hole is free.
			if (currentSet.spawnInterval != 0) {
				break;
			}
		}
		
		// Repeat complete: reset the count and schedule the next repeat.
		if (currentEnemyCount == currentSet.enemyCount) {
			currentEnemyCount = 0;
			++currentSetRepeatCount;
			nextSetRepeatTime = timePassed + currentSet.repeatInterval;
		}
	}
	
	protected virtual bool generateAnEnemy() {
		List<Transform> points = stage.points;
		List<Transform> freeHoles = stage.freeHoles;
		List<EnemySpawn> spawns = currentSet.getSpawns();
		int emptyHoleCount = freeHoles.Count;
		if (emptyHoleCount == 0) {
			return false;
		}
		
		int randomIndex = -1;
		do {
			randomIndex = (int) (UnityEngine.Random.value * emptyHoleCount);
		} while (randomIndex < 0 || randomIndex >= emptyHoleCount);
		Transform chosenTran = freeHoles[randomIndex];
		
		int pointIndex = points.IndexOf(chosenTran);
		
		// Example with weights 0.3 and 0.5 and a draw of 0.6: the first fails (0.3 < 0.6), the
		// second passes (0.8 ≥ 0.6). If the weights never reach the draw, the first spawn is used.
		float prop = UnityEngine.Random.value;
		float propSum = 0;
		EnemySpawn spawn = null;
		foreach (EnemySpawn es in spawns) {
			if (propSum + es.propability >= prop) {
				spawn = es;
				break;
			}
			propSum += es.propability;
		}
		
		if (spawn == null) {
			spawn = spawns[0];
		}
		Enemy enemy = getEnemyFromPool((Enemy)getComponentBy(spawn.pointer));
		
		stage.enemyGeneratedAt(pointIndex, enemy);
		enemy.showUp();
		return true;
	}
	
	/// <summary>
	/// Checking for a bonus comes first, so a bonus enemy can take over the same hole index.
	/// </summary>
	protected void didEnemyDismissed(int index, Enemy enemy) {
		checkBonus(index, enemy);
		returnEnemyToPool(enemy);
		checkReduceInterval();
	}
	
	protected void checkBonus(int index, Enemy enemy) {
		if (stage.getIsFinished()) {
			return;
		}
		
		if (typeof(BonusEnemy).IsAssignableFrom(enemy.GetType())) {
			return;
		}
		
		if (enemy.isGoingToDie() == false) {
			return;
		}
		
		if (typeof(BossEnemy).IsAssignableFrom(enemy.GetType())) {
			return;
		}
		
		// Uses a strict less-than on running sums: weights 0.1 and 0.05 with a draw of 0.12 pick
		// the second. A draw at or above the total yields no bonus.
		float prop = UnityEngine.Random.value;
		float propSum = 0;
		foreach (BonusSet bs in property.bonusSets) {
			propSum += bs.propability;
			if (prop < propSum) {
				Enemy bonusEnemy = getEnemyFromPool((Enemy) getComponentBy(bs.pointer));
				stage.enemyGeneratedAt(index, bonusEnemy);
				bonusEnemy.showUp();
				break;
			}
		}
	}
	
	/// <summary>
	/// With no enemy alive, the pending wait is capped at 0.5 s: the spawn wait mid-repeat,
	/// otherwise the repeat wait. A 3 s remainder becomes 0.5 s.
	/// </summary>
	protected void checkReduceInterval() {
		if (stage.aliveEnemyCount == 0) {
			if (currentEnemyCount > 0) {
				float remainedTime = nextSpawnTime - timePassed;
				remainedTime = Mathf.Min(remainedTime, reducedSpawnTimeMax);
				nextSpawnTime = timePassed + remainedTime;
			} else {
				float remainedTime = nextSetRepeatTime - timePassed;
				remainedTime = Mathf.Min(remainedTime, reducedSpawnTimeMax);
				nextSetRepeatTime = timePassed + remainedTime;
			}
		}
	}
	
	public override int getCurrentWaveIndex() {
		return currentWaveIndex;
	}
	
	public override bool isFinished () {
		// True only on the last set once all its repeats have finished.
		return currentSetIndex == property.getEnemySets().Count - 1 && currentSetRepeatCount == currentSet.repeatCount;
	}
}
