/*
 * Resolves a reference from one PropertyComponent to another in one of three ways. It can use an
 * absolute index or an offset into the sender's component list, or take the first component loaded
 * from another file, which is cached by file name.
 */
using System;
using System.Collections.Generic;

public class PropertyComponentPointer {
    public string pointerType;
	public int index;
	public string str;

    /// <summary>
    /// Static and shared by all pointers, so each file is loaded once until clearFileCache empties
    /// the cache.
    /// </summary>
    private static Dictionary<string, PropertyComponent> fileCache = new Dictionary<string, PropertyComponent>();
	

	public static void clearFileCache(){
		fileCache.Clear();
	}

    /**
     * //return null if not found
     */
	public PropertyComponent findComponentBy(object sender) {
		PropertyComponent target = null;
		switch(pointerType){
		case "absolute":
			PropertyComponent component = (PropertyComponent)sender;
			target = component.components[index];
			break;
		case "relative":
			component = (PropertyComponent)sender;
			// Example: componentIndex 3 and index -1 resolve to components[2].
			target = component.components[component.componentIndex + index];
			break;
		case "file":
			if (str == null || str.Length == 0) {
                throw new Exception("Parameter str is expected for file pointer");
            }
			if (fileCache.ContainsKey(str)) {
				target = fileCache[str];
			} else {
				// The first component is cached and returned to every later sender as well,
				// although it was loaded with the first sender as its owner.
				target = new PropertyComponentLoader(str).load(sender)[0];
				fileCache.Add(str, target);
			}
			break;
		}
		return target;
	}
}
