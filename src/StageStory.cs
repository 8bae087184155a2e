/*
 * Exposes a stage's story scripts from its typed property object: scripts for stage begin, win and
 * lose, plus per-wave scripts looked up by wave index.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageStory : StageComponent
{
	public StageStory ()
	{
	}
	
	private StageStoryProperty property{
		get{return (StageStoryProperty)_property;}
	}
	
	public override System.Type getPropertyType()
	{
		return typeof(StageStoryProperty);
	}
		
	public List<StageScript> stageBeginScripts{
		get{return property.stageBeginScripts;}
	}
	
	public List<StageScript> getWaveScripts(int index){
		 // Linear search that returns the first WaveScript whose waveIndex matches. It returns
		 // null when no wave matches, so callers must handle null.
		 foreach(WaveScript ws in property.waveScripts){
			if(ws.waveIndex == index){
				return ws.stageScripts;
			}
		}
		return null;
	}
	
	public List<StageScript> stageWinScripts{
		get{return property.stageWinScripts;}
	}
	
	public List<StageScript> stageLoseScripts{
		get{return property.stageLoseScripts;}
	}
	
	public class WaveScript
	{
		public int waveIndex;
		public List<StageScript> stageScripts;
	}
	
	public class StageStoryProperty
	{
		public List<StageScript> stageBeginScripts;
		public List<WaveScript> waveScripts;
		public List<StageScript> stageWinScripts;
		public List<StageScript> stageLoseScripts;
	}
}
