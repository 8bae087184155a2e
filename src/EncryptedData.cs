using System;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Store encrypted key value pair persistently. The key will not get encrypted.
/// The value will be encrypted by standard AES encryption algorithm. 
/// </summary>
public class EncryptedData
{
	//The value of password and iv should keep equal to XMLEncryptor
	public const string password = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
	/// <summary>
	/// These are read as ASCII bytes. The key must be 16, 24 or 32 characters and the IV exactly
	/// 16, the AES block size.
	/// </summary>
	public const string iv = "REPLACE_IV_16CHR";
	
	public static bool HasKey( string key )
	{
		return SaveController.HasKey( key );
	}

	public static void DeleteKey( string key )
	{
		SaveController.DeleteKey( key );
	}

	/// <summary>
	/// Set the string value to a key persistently
	/// </summary>
	/// <param name="key">the key </param>
	/// <param name="value">the value</param>
	public static void SetString( string key, string value )
	{
		// This only warns. Short values are still encrypted and stored.
		if( value.Length < 40 )
		    Debug.Log("Warning: the string is too short to encrypt");
		// The key becomes a file name under SaveController.rootPath. Only the value is encrypted.
		SaveController.SetString( key, encrypt( value ) );
		SaveController.Save(); // Force save to disk
	}

	/// <summary>
	/// Gets the string value. null will be returned if the key is not found .
	/// </summary>
	/// <returns>The string value.</returns>
	/// <param name="key">the key</param>
	public static string GetString( string key )
	{
		// A missing key gives null. A stored value that fails to decrypt throws instead.
		if( !HasKey( key ) )
			return null;
		return decrypt( SaveController.GetString( key ) );
	}
	
	/// <summary>
	/// Save an object to the key, persistently. The object will be first serialized to xml 
	/// and then be encrypted. 
	/// </summary>
	/// <param name="key">key.</param>
	/// <param name="obj">object to seriailze. The type of the object must supports xml serialization.</param>
	/// <typeparam name="T"> The type of the object. </typeparam>
	public static void SaveObject<T>( string key, T obj )
	{
		//Serialize the object as xml string
		//
		XmlSerializer xs = new XmlSerializer( obj.GetType() ); 
		// ASCII encoding turns any non-ASCII text in the object into '?' before encryption.
		XmlTextWriter writer = new XmlTextWriter( new MemoryStream(), System.Text.Encoding.ASCII );
		
		// This serializes with the runtime type, while LoadObject reads with typeof(T). An object
		// saved as a subtype must therefore be known to T's serializer.
		xs.Serialize( writer , obj );
		MemoryStream buffer = ( MemoryStream ) writer.BaseStream ;
		
		ASCIIEncoding byteConverter = new ASCIIEncoding(); 
		string xmlStr = byteConverter.GetString(buffer.ToArray());
		
		//Write the encrypted xml string to file
		//
		SetString(key, xmlStr);
	}
	
	/// <summary>
	/// Loads an object from key 
	/// </summary>
	/// <param name="key">The key</param>
	/// <typeparam name="T"> The type of the object</typeparam>
	public static T LoadObject<T>( string key ) where T : class
	{
		//Return null if the key is not found
		//
		if( !HasKey( key ) )
			return null;
			
		//Decrypt the text to xml string
		//
		string xmlStr = GetString( key );
		
		//load from xml string
		//
		XmlSerializer xs = new XmlSerializer( typeof(T) );
		ASCIIEncoding byteConverter = new ASCIIEncoding(); 
		MemoryStream buffer = new MemoryStream( byteConverter.GetBytes( xmlStr ) );
		XmlReaderSettings settings = new XmlReaderSettings();
		// With no resolver, no external entity or DTD is fetched while parsing stored data.
		settings.XmlResolver = null;
		return  xs.Deserialize( XmlReader.Create( buffer, settings ) ) as T;
	}

	/// <summary>
	/// Loads the text through LocalResources and decrypts it.
	/// This method will return null when the file is not found.
	/// </summary> 
	/// <returns>The text.</returns>
	public static string LoadText( string fileName )
	{
		// A missing asset returns null. A present asset that fails to decrypt is logged raw and
		// rethrown with the file name.
		TextAsset text = (TextAsset) LocalResources.sharedInstance.load( fileName );
		if( text == null )
		{
		    Debug.Log("No file is found:" + fileName);
			return null;
		}
		
		try
		{
		    return decrypt( text.text );
		}
		catch(Exception e)
		{
			Debug.Log(text.text);
			throw new Exception("Fail to load text:"+fileName, e);
		}
	}
	
	/// <summary>
	/// Encrypt the given string using AES 
	/// </summary>
	/// <returns>The encrypted string, encoded by base64 </returns>
	/// <param name="original">The original string, could be empty, but cannot be null</param>
	public static string encrypt(string original)
	{
		ASCIIEncoding textConverter = new ASCIIEncoding();
		// By default this uses 128-bit blocks, CBC and PKCS7 padding. Output is the input length
		// rounded up to the next multiple of 16: 40 bytes become 48, or 64 base64 characters, and
		// an empty string becomes 16 bytes, or 24 characters.
		RijndaelManaged rijndael = new RijndaelManaged();
		byte[] toEncryptArray, resultArray;

		//Transform string iv and key to byte array
		//
		byte[] key = textConverter.GetBytes( password );
		byte[] IV = textConverter.GetBytes( iv );
		
		// Encrypt the original string using RijndaelManaged class instance.
		ICryptoTransform transform = rijndael.CreateEncryptor(key, IV);
		MemoryStream buffer = new MemoryStream();
		CryptoStream encryptStream = new CryptoStream(buffer, transform, CryptoStreamMode.Write);
		toEncryptArray = textConverter.GetBytes( original );
		encryptStream.Write( toEncryptArray , 0, toEncryptArray.Length);
		// FlushFinalBlock writes the padding block. Without it the last partial block would be
		// missing from buffer.
		encryptStream.FlushFinalBlock();
		
		resultArray = buffer.ToArray();

		//encode the persistent data using base64
		//
		return Convert.ToBase64String( resultArray,0, resultArray.Length );
	} 

	/// <summary>
	/// Decrypt the given string using AES.
	/// </summary>
	/// <returns>The dencrypted string.</returns>
	/// <param name="str">The encrypted string, encoded by base64 </param>
	public static string decrypt( string str )
	{
		ASCIIEncoding textConverter = new ASCIIEncoding();
		RijndaelManaged rijndael = new RijndaelManaged();
		byte[] resultArray;
		
		//Transform string iv and key to byte array
		//
		byte[] key = textConverter.GetBytes( password );
		byte[] IV = textConverter.GetBytes( iv );
		// Invalid base64 throws FormatException here. A wrong key or corrupted data throws
		// CryptographicException during Read.
		byte[] toDecyrptArray = Convert.FromBase64String( str );
		
		// Decrypt the ciphertext using RijndaelManaged class instance.
		ICryptoTransform transform = rijndael.CreateDecryptor(key, IV);
		MemoryStream buffer = new MemoryStream( toDecyrptArray );
		CryptoStream decryptstream = new CryptoStream(buffer, transform, CryptoStreamMode.Read);
		// Padded plaintext is never longer than the ciphertext, so a buffer of the ciphertext
		// length always fits.
		resultArray = new byte[ toDecyrptArray.Length ] ;
		int total = 0;
		int read;
		// Read may return fewer bytes than asked, so this loops until the stream ends.
		while( total < resultArray.Length && ( read = decryptstream.Read( resultArray , total, resultArray.Length - total ) ) > 0 )
			total += read;
		
		return textConverter.GetString( resultArray, 0, total );
	}
}
