/*
 * Persists each key as a plain text file named after the key in a save folder under
 * Utility.DocumentDirectory(); getPathOf creates that folder the first time it is needed.
 */
using System.IO;

public class SaveController {
	
	public SaveController()	{
	}
	
	public static string rootPath{
		get{
			return Utility.DocumentDirectory()+"save/";
		}
	}
	
	public static string getPathOf (string key){
		if(!Directory.Exists(rootPath)){
			Directory.CreateDirectory(rootPath);
		}
		return rootPath + key;
	}

	public static bool HasKey (string key){
		return File.Exists( getPathOf( key ) );
	}

	public static void DeleteKey (string key){
		if (HasKey (key)){
			File.Delete( getPathOf( key ) );
		}
	}
	
	public static void DeleteAll(){
		if(Directory.Exists(rootPath)){
			string[] files = Directory.GetFiles(rootPath);
			foreach(string eFile in files){
				File.Delete(eFile);
			}
		}
	}

	public static void SetString (string key, string str){
		File.WriteAllText(getPathOf( key ), str);
	}

	public static string GetString (string key){
		
		if(!HasKey(key)) return null;
		
		StreamReader sr = new StreamReader(getPathOf( key ));
		string fileContents = sr.ReadToEnd();
		sr.Close();

		return fileContents;
	}

	public static void SetInt (string key, int value){
		SetString (key, value.ToString()); 
	}

	public static int GetInt (string key){
		// A missing key makes GetString return null, which int.Parse rejects by throwing.
		return int.Parse( GetString( key ) );
	}
	
	/// <summary>
	/// SetString already writes to disk, so there is nothing to flush here.
	/// </summary>
	public static void Save (){
	}

}
