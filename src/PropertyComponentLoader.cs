/*
 * Builds a list of PropertyComponent objects from an XML file. Its root is components, and each
 * component child names a class, an optional serialized property and an initOnLoad flag. load
 * reads the text and runs parseComponents and parseComponent, which create one GameObject per
 * component. It then makes two passes: first it adds each component to a shared list and calls
 * init with the owner and its property. Only after that does it call onInit on components marked
 * to init on load and deactivate the rest, so onInit runs after every component in the file has
 * been through init.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

public class PropertyComponentLoader
{
    public string fileName;

    public PropertyComponentLoader(string fileName)
    {
        this.fileName = fileName;
    }

	/// <summary>
	/// Throws when the text can't be loaded or the XML can't be parsed; otherwise it returns the
	/// components in file order.
	/// </summary>
	public List<PropertyComponent> load(object owner)
    {
		string xmlStr = EncryptedData.LoadText(fileName);
        if (xmlStr == null) {
			throw new Exception("Resource not found:" + fileName);
		}
        ParseComponentsResult result;
        StringReader stringReader = new StringReader(xmlStr);
        try {
            XmlTextReader reader = new XmlTextReader(stringReader);
            // With no resolver, external references in the XML are not fetched.
            reader.XmlResolver = null;
			reader.Read();
			reader.ReadStartElement("components");
			result = parseComponents(reader);
			reader.ReadEndElement();
        } catch (Exception innerException) {
            // Logs ten ReadLine results from the underlying string reader, then rethrows with the
            // file name attached.
            for (int i = 0;i < 10; i++) {
                UnityEngine.Debug.Log(stringReader.ReadLine());
            }
			throw new Exception("Fail to read " + fileName, innerException);
        }   

        List<PropertyComponent> components = new List<PropertyComponent>();
        
		// The list is shared and still growing, so during init a component sees only itself and
		// the ones before it, and later sees them all through the same reference.
		foreach (ParseComponentResult componentResult in result.componentResults) {
			components.Add(componentResult.component);
			componentResult.component.init(this, owner, componentResult.property, components);
		}
			
		foreach (ParseComponentResult componentResult in result.componentResults) {
            if (componentResult.initOnLoad) {
                componentResult.component.onInit();
            } else {
				// Components with initOnLoad set to false get no onInit here, and their GameObject
				// starts inactive.
				componentResult.component.gameObject.active = false;
            }
		}
		return components;
	}
    
    protected ParseComponentsResult parseComponents(XmlReader reader)
    {
		ParseComponentsResult result = new ParseComponentsResult();
		result.componentResults = new List<ParseComponentResult>();
		
		// Reads children until the first node that is neither an element nor a comment, such as
		// the closing tag; comment nodes are skipped.
		while(reader.Read() && ((reader.NodeType == XmlNodeType.Element) || (reader.NodeType == XmlNodeType.Comment))){
			if (reader.NodeType == XmlNodeType.Comment){
				reader.Read();
				continue;
			}	
			
			switch(reader.Name)
			{
			case "component":
				reader.ReadStartElement(reader.Name);
				result.componentResults.Add(parseComponent(reader));
				reader.ReadEndElement();
				break;
			default:
				// Unknown children are logged and skipped.
				UnityEngine.Debug.Log("Unsupported field:" + reader.Name);
				reader.ReadStartElement(reader.Name);
				reader.ReadEndElement();
				break;
			}
		}
		return result;
	}
    
    protected ParseComponentResult parseComponent(XmlReader reader)
    {
		ParseComponentResult result = new ParseComponentResult();
		// Defaults to true; only the exact text "false" turns it off, so "False" or "0" leave it
		// on.
		result.initOnLoad = true;
		
		while(reader.Read() && ((reader.NodeType == XmlNodeType.Element) || (reader.NodeType == XmlNodeType.Comment))){
			if (reader.NodeType == XmlNodeType.Comment){
				reader.Read();
				continue;
			}	
			
			switch(reader.Name)
			{
			case "className":
				reader.ReadStartElement(reader.Name);
				string className = reader.ReadString();
				reader.ReadEndElement();
				// The component is added by type name to a new GameObject with the same name.
				PropertyComponent component = (PropertyComponent)(new UnityEngine.GameObject(className).AddComponent(className));
				result.component = component;

				Type propertyType = component.getPropertyType();
				// A property type of object means the component takes no property; otherwise the
				// element after className is deserialized as that type.
				XmlSerializer serializer = propertyType != typeof(object) ? new XmlSerializer(propertyType) : null;
				object property = null;
                if (serializer != null) {
                    property = serializer.Deserialize(reader);
                }
				result.property = property;
				break;
			case "property":
				//Must return error, as property key is the most forceable key
				throw new Exception("property is a reserved word");
			case "initOnLoad":
				reader.ReadStartElement(reader.Name);
				result.initOnLoad = reader.ReadString() != "false";
				reader.ReadEndElement();
				break;
			default:
				UnityEngine.Debug.Log("Unsupported field:" + reader.Name);
				reader.ReadStartElement(reader.Name);
				reader.ReadEndElement();
				break;
			}
		}
		return result;
	}
    protected struct ParseComponentResult
    {
        public PropertyComponent component;
        public object property;
        public bool initOnLoad;
    }
    protected struct ParseComponentsResult
    {
        public List<ParseComponentResult> componentResults;
    }
}
