/*
 * Previews one of five hammer-hit effects, chosen by index. Start instantiates the effect with its
 * particle emitters' automatic emission off, and each new left mouse press moves it under the
 * cursor and emits once.
 */
using UnityEngine;

public class VFXPreview : MonoBehaviour {
	public int index;
	
	protected Transform successVFX;
	private bool isPressing = false;
	
	void Start () {		
		string[] vfxNames = {"VFX_Weapon_Hammer_hit", "VFX_Weapon_Hammer_hit_1", "VFX_Weapon_Hammer_hit_2", "VFX_Weapon_Hammer_hit_3",
			"VFX_Weapon_Hammer_hit_4"};
		
		string name = vfxNames[index];
		
		successVFX = ((GameObject)Instantiate(Resources.Load(name))).transform;
		
		foreach(Transform child in successVFX)
		{
			if(child.particleEmitter != null)
			{
				child.particleEmitter.emit = false;
			}
		}
	}
	
	void Update () {
		
		if(Input.GetMouseButton(0))
		{
			// isPressing makes a held button emit only once until it is released.
			if(!isPressing)
			{
				isPressing = true;
				emit(Utility.ScreenToWorldPoint(Input.mousePosition));
			}
		}
		else
		{
			isPressing = false;
		}
	}
	
	void emit(Vector3 pos)
	{
		successVFX.position = pos;
		
		foreach(Transform child in successVFX)
		{
			if(child.particleEmitter != null)
			{
				child.particleEmitter.Emit();
			}
			
			// Children also get an Emit message, which is ignored where no component handles it.
			child.SendMessage("Emit", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public VFXPreview ()
	{
	}
}
