/*
 * Lazily created singleton that plays a list of StageScript lines as a full-screen dialogue.
 * ShowScripts registers a catch-all hit target and fades the background in over one second before
 * taps are accepted. Each tap on that target shows the next line's speaker, portrait and wrapped
 * text. After the last line it fades out for half a second, removes the hit target and fires the
 * static onScriptFinish, which callers subscribe to before showing scripts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageScriptDialog : MonoBehaviour {
	public delegate void OnScriptFinish();
	
	public static OnScriptFinish onScriptFinish;
	
	/// <summary>
	/// Read only when the singleton is first created, so changing it later does not move an
	/// existing dialog.
	/// </summary>
	public static int ZPos=0;
	
	private static StageScriptDialog _sharedInstance;
	
	private bool isInited=false;
	public List<tk2dSprite> sprites;
	
	public tk2dSprite bg;
	public tk2dSprite messageBg;

	public tk2dTextMesh characterName;
	public tk2dTextMesh message;
	
	private List<StageScript> scripts;
	
	private HitTestObject hto;
	private int currentScriptIndex;
	
	protected Color hideColor;
	protected Color showColor;

	/// <summary>
	/// Maps a speaker key to its sprite collection and sprite name; a key missing from this map
	/// throws KeyNotFoundException in updateScript.
	/// </summary>
	public static Dictionary<string,List<string>> spriteNames=new Dictionary<string,List<string>>
	{
		{"Kaeden",new List<string>(){"KaedenSpriteCollection","csp_ui_char_1"}},
		{"Eleanor",new List<string>(){"EleanorSpriteCollection", "csp_ui_char_2"}},
		{"SirWilhelm",new List<string>(){"SirWilhelmSpriteCollection", "csp_ui_char_5"}},
		{"Vartan",new List<string>(){"NpcSpriteCollection", "npc_1"}},
		{"Oracle",new List<string>(){"NpcSpriteCollection", "npc_2"}},
		{"Rumpel",new List<string>(){"NpcSpriteCollection", "npc_3"}},
		{"Ozzy",new List<string>(){"NpcSpriteCollection", "npc_4"}},
	};
	
	public static StageScriptDialog sharedInstance
	{
		get
		{
			if(_sharedInstance==null)
			{
				_sharedInstance = ((GameObject) Instantiate(LocalResources.sharedInstance.load("StageScriptDialog"))).GetComponent<StageScriptDialog>();
				_sharedInstance.init();
				_sharedInstance.transform.position = new Vector3(0,0,ZPos);
			}
			return _sharedInstance;
		}
	}
	
	protected void Start () {
		init();
	}

	private void init(){
		// Init can run twice, from sharedInstance and from Start, so this flag makes the second
		// call return early; hideColor is the background color with alpha 0.
		if(isInited)return;
		isInited = true;
		showColor = bg.color;
		hideColor = showColor;
		hideColor.a = 0;
		reset();
	}
	public static void ShowScripts(List<StageScript> scripts)
	{
		sharedInstance.showScripts(scripts);
	}
	
	public void showScripts(List<StageScript> scripts){
		this.scripts = scripts;
		// HTOAll is used as a catch-all tap target while the lines are shown, and it is removed in
		// finishScript.
		hto = new HTOAll();
		DefaultUIGestureRecognizer.sharedInstance.addHitTestObject(hto);
		StartCoroutine(delayShowScript());
	}
	
	
	
	protected IEnumerator delayShowScript()
	{
		bg.gameObject.active=true;
		bg.color=hideColor;
		SpriteColorAnimationPlayer.create(bg,1,showColor);
		
		yield return new WaitForSeconds(1f);
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped += onTouchTapped;
		
		currentScriptIndex = 0;
		
		updateScript();
	}
	
	protected IEnumerator delayHideScript()
	{
		DefaultUIGestureRecognizer.sharedInstance.onTouchTapped -= onTouchTapped;
		messageBg.gameObject.SetActiveRecursively(false);
		bg.color=showColor;
		SpriteColorAnimationPlayer.create(bg,0.5f,hideColor);
		yield return new WaitForSeconds(0.5f);
		finishScript();
	}

	private void onTouchTapped(GestureRecognizer sender, HitTestObject targetHTO, TouchEvent touch, Vector2 fromPos){
		// Taps on any other hit target do not advance the lines.
		if(targetHTO != hto) return;
		
		currentScriptIndex+=1;
		updateScript();
	}
	
	private void reset()
	{
		// Deactivating the whole tree and then re-enabling only the root, messageBg and bg leaves
		// portraits and text off until updateScript turns on the ones the current line needs.
		gameObject.SetActiveRecursively(false);
		gameObject.active=true;
		messageBg.gameObject.SetActiveRecursively(true);
		bg.gameObject.active=true;
	}
		
	private void updateScript(){//not using GameObject.Find
		reset();

		// Stepping past the last line, or starting with an empty list, starts the fade-out
		// instead.
		if(currentScriptIndex>=scripts.Count)
		{
			StartCoroutine(delayHideScript());
			return;
		}

		StageScript script=scripts[currentScriptIndex];
		if(script.spritePosIndex>=0)
		{
			tk2dSprite sprite = sprites[script.spritePosIndex];
			sprite.gameObject.SetActiveRecursively(true);
			List<string> spriteName = spriteNames[script.spriteNameKey];
			TK2DUtility.sharedInstance.changeSprite(sprite,spriteName[0],spriteName[1]);
		}

		characterName.text = script.characterName;
		characterName.Commit();
		characterName.gameObject.active=true;

		// The message is wrapped at 35 before it is shown.
		message.text = TextUtils.WordWrap(script.message, 35);
		message.Commit();
		message.gameObject.active=true;
	}

	private void finishScript()
	{
		// State is cleared before onScriptFinish fires, so a handler can start a new set of
		// scripts from inside the callback.
		scripts = null;
		DefaultUIGestureRecognizer.sharedInstance.removeHitTestObject(hto);
		hto = null;
		
		if(onScriptFinish!=null)onScriptFinish();

	}
}
