/*
 * Lazily created shared helper for tk2d sprites. It finds a collection by loading the resource
 * named after it with "DataPointer" appended and reading that resource's pointer component. It
 * also builds or re-points sprites by name and swaps one sprite object for another. Lookup and
 * creation failures are rethrown as exceptions that wrap the cause and include the names involved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TK2DUtility {
	
	private static TK2DUtility _sharedInstance;
	public static TK2DUtility sharedInstance{ 
		get { 
			if(_sharedInstance == null) { 
				_sharedInstance = new TK2DUtility();
			}
			return _sharedInstance;
		} 
	}

	public tk2dSpriteCollectionData getSpriteCollectionDataByName(string spriteCollectionName)
	{
		GameObject go = (GameObject) LocalResources.sharedInstance.load(spriteCollectionName + "DataPointer");
		if(go == null) {
			throw new Exception( "Invaild sprite collection name:" + spriteCollectionName );
		}
		
		try {
			return go.GetComponent<TK2DSpriteCollectionDataPointer>().data;
		}
		catch(Exception e) {
			throw new Exception( "Fail to get sprite collection:" + spriteCollectionName, e );
		}
	}
	
	public tk2dSprite createSprite(string spriteCollectionName, string spriteName)
	{
		tk2dSprite sprite;
		try {
			GameObject go = new GameObject(spriteName);
			sprite = go.AddComponent<tk2dSprite>();
			changeSprite(sprite, spriteCollectionName, spriteName);
		}
		catch(Exception e) {
			throw new Exception( "Fail to createSprite:" + spriteCollectionName + ", " + spriteName, e );
		}
		
		return sprite;	
	}
	
	public void changeSprite(tk2dSprite sprite, string spriteCollectionName, string spriteName)
	{
		sprite.collection = getSpriteCollectionDataByName(spriteCollectionName);
		// The id is reset and the sprite is rebuilt on the new collection before the sprite name
		// is resolved in it.
		sprite.spriteId = 0;
		sprite.Build();
		
		changeSprite(sprite, spriteName);
	}
	
	public void changeSprite(tk2dSprite sprite, string spriteName)
	{		
		sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
	}
	
	public tk2dSprite swapSprite(tk2dSprite fromSprite, tk2dSprite toSprite)
	{
		// Only name, position, scale and parent carry over; rotation is not copied.
		toSprite.gameObject.name = fromSprite.gameObject.name;
		toSprite.transform.position = fromSprite.transform.position;
		toSprite.transform.localScale = fromSprite.transform.localScale;
		toSprite.transform.parent = fromSprite.transform.parent;
		
		// Destroy is deferred to frame end, so the children are moved before the old object goes.
		// They are listed first, since moving one while walking the transform would skip the next.
		List<Transform> children = new List<Transform>();
		foreach(Transform child in fromSprite.transform) {
			children.Add(child);
		}
		foreach(Transform child in children) {
			child.parent = toSprite.transform;
		}
		
		GameObject.Destroy(fromSprite.gameObject);
		
		return toSprite;
	}
	
	
	
}
