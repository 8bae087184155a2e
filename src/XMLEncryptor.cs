using UnityEngine;



/// <summary>
/// This class only carries a serialized field. EncryptedData's key comment refers to it by name.
/// </summary>
public class XMLEncryptor : MonoBehaviour {
	
	public bool autoBuild = true; // legacy, no more use 

}
