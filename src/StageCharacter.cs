/*
 * Animates a character made of layered sprites, body, weapon and armor, on one stage. It waits for
 * that stage's start event, then subscribes to the stage's attacker and shows the idle animation;
 * each attack switches every layer to its attack animation, and Update counts down that state's
 * duration before returning to idle. setState drives all layers together by creating a
 * SpriteAnimationPlayer for each sprite from the def list at the same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageCharacter : MonoBehaviour
{
	public Stage stage;
	/// <summary>
	/// Index i of sprites uses animationDefsList[i], and there are three def lists, so more than
	/// three sprites would run past them.
	/// </summary>
	public List<tk2dSprite> sprites; // Must and should be ordered as Character|Weapon|Armor
	
	public static int SpriteIndex_Char = 0;
	public static int SpriteIndex_Weapon = 1;
	public static int SpriteIndex_Armor = 2;
	public static int State_Idle = 0;
	public static int State_Attack = 1;
	
	/// <summary>
	/// Outer index is the sprite layer, inner index the state: 0 idle, 1 attack.
	/// </summary>
	public List<List<SpriteAnimationDef>> animationDefsList;
	/// <summary>
	/// Seconds each state lasts, by state index; idle's 0 is not used since idle is not timed.
	/// </summary>
	public static List<float> durations = new List<float>(new float[] {0, 0.5f});
	private float animationDurationLeft;
	
	/// <summary>
	/// With 4 fps the idle frames fall at 0.25 s and 0.5 s, and the loop restarts after 0.5 s.
	/// </summary>
	public static float fps = 4f;
	
	//	Runtime variables
	private int state = -1;
	
	public StageCharacter()
	{
		animationDefsList = new List<List<SpriteAnimationDef>>()
		{
			// The Character
			new List<SpriteAnimationDef>()
			{
				new SpriteAnimationDef()
				{
					isLoop = true,
					frames = new List<SpriteAnimationFrame>()
					{
						new SpriteAnimationFrame()
						{
							spriteCollectionName = "MellelixSpriteCollection",
							spriteName = "GCA_Char1_a1",
						},
						new SpriteAnimationFrame()
						{
							time = 1f / fps,
							spriteName = "GCA_Char1_a2",
						},
						new SpriteAnimationFrame()
						{
							time = 2f / fps,
							spriteName = "GCA_Char1_a2",
						},
					},
				},
				new SpriteAnimationDef()
				{
					frames = new List<SpriteAnimationFrame>()
					{
						new SpriteAnimationFrame()
						{
							spriteName = "GCA_Char1_a3",
						},
					},
				},
			},
			
			// The weapon
			new List<SpriteAnimationDef>()
			{
			 	new SpriteAnimationDef()
				{
					isLoop = true,
					frames = new List<SpriteAnimationFrame>()
					{
						new SpriteAnimationFrame()
						{
							spriteCollectionName = "GameUnitSpriteCollection",
							spriteName = "GCA_item_a1_1",
						},
						new SpriteAnimationFrame()
						{
							time = 1f / fps,
							spriteName = "GCA_item_a1_2",
						},
						new SpriteAnimationFrame()
						{
							time = 2f / fps,
							spriteName = "GCA_item_a1_2",
						},
					},
				},
				new SpriteAnimationDef()
				{
					frames = new List<SpriteAnimationFrame>()
					{
						new SpriteAnimationFrame()
						{
							spriteName = "GCA_item_a1_3",
						},
					},
				},
			},
			
			// The armor
			new List<SpriteAnimationDef>()
			{
			 	new SpriteAnimationDef()
				{
					isLoop = true,
					frames = new List<SpriteAnimationFrame>()
					{
						new SpriteAnimationFrame()
						{
							spriteCollectionName = "GameUnitSpriteCollection",
							spriteName = "GCA_item_b1_1",
						},
						new SpriteAnimationFrame()
						{
							time = 1f / fps,
							spriteName = "GCA_item_b1_2",
						},
						new SpriteAnimationFrame()
						{
							time = 2f / fps,
							spriteName = "GCA_item_b1_2",
						},
					},
				},
				new SpriteAnimationDef()
				{
					frames = new List<SpriteAnimationFrame>()
					{
						new SpriteAnimationFrame()
						{
							spriteName = "GCA_item_b1_3",
						},
					},
				},
			},
		};
	}
	
	protected void Start()
	{
		Stage.onStageStart += onStageStart;
	}
	
	protected void onStageStart(Stage sender)
	{
		// The start event is static, so events from other stages are ignored.
		if(sender != stage)
			return;
		
		stage.attacker.onAttackerAttack += onAttackerAttack;
		
		setState(State_Idle);
	}
	
	protected void Update()
	{
		if(animationDurationLeft > 0f)
		{
			animationDurationLeft -= Time.deltaTime;
			if(animationDurationLeft <= 0f)
			{
				animationDurationLeft = 0f;
				setState(State_Idle);
			}
		}
	}
	
	protected void OnDestroy()
	{
		Stage.onStageStart -= onStageStart;
		// The attacker is subscribed only after stage start, so both are checked before
		// unsubscribing.
		if(stage != null && stage.attacker != null)
			stage.attacker.onAttackerAttack -= onAttackerAttack;
	}
	
	public void setState(int tarState)
	{
		// A repeat attack while already attacking returns here, so it does not restart the 0.5 s
		// timer.
		if(state == tarState)
			return;
		
		state = tarState;
		
		for(int i = 0; i < sprites.Count; ++i)
			SpriteAnimationPlayer.create(sprites[i], animationDefsList[i][state]);
		
		if(state != State_Idle)
		{
			// E.g. attack sets 0.5 s; Update then returns to idle once it has counted down.
			animationDurationLeft = durations[state];
		}
	}
	
	protected void onAttackerAttack(AttackEvent attackEvent)
	{
		setState(State_Attack);
	}
}
