/*
 * Hands out objects from a list and takes them back through addObject. When the list is empty, it
 * creates objects through the objectRequiredByPool callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool<T> {
    public delegate T ObjectRequiredByPool(ObjectPool<T> pool);

    public ObjectRequiredByPool objectRequiredByPool;
    public List<T> pool = new List<T>();
    private float enlargeCount = 0;

    public ObjectPool(ObjectRequiredByPool objectRequiredByPool, int initCount) {
        this.objectRequiredByPool = objectRequiredByPool;
        for(int i = 0; i < initCount; i++) {
            requireObject();
        }
    }

    private void requireObject() {
        T req = objectRequiredByPool(this);
        pool.Add(req);
    }

    public T getObject() {
        if(pool.Count == 0) {
            requireObject();
            enlargeCount++;
        }

        // Takes the first element, so objects come out in the order they were added.
        T res = pool[0];
        pool.Remove(res);

        return res;
    }

    public void addObject(T tarObject) {
        pool.Add (tarObject);
    }
	
	public List<T> getAllObjects() {
		// Returns every pooled object in a new list and leaves the pool empty.
		List<T> res = new List<T>(pool);
		pool.Clear();
		return res;
	}
}
