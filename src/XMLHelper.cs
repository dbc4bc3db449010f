/*
 * XmlSerializer helpers. Serialize writes indented UTF-8 XML to a file path, while Deserialize
 * reads a TextAsset through Resources rather than from a file. Both log exceptions and return
 * false or null.
 */
using UnityEngine;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

/************************************************************************/
/* XML Serializer Helper                                                */
/************************************************************************/

	public static class XMLHelper {
		public static bool Serialize<T>(T _ToSerialize, string _Url) where T: class
		{
		try 
		{
			XmlWriterSettings 	tSettings = new XmlWriterSettings();
		
			tSettings.Indent = true;
			// Puts each attribute on its own line.
			tSettings.NewLineOnAttributes = true;
			tSettings.Encoding = System.Text.Encoding.UTF8;
			
			using (XmlWriter tXMLWriter = XmlWriter.Create(_Url, tSettings))
			{
				XmlSerializer tSerializer = new XmlSerializer(typeof(T));
				tSerializer.Serialize(tXMLWriter, _ToSerialize);
			}
			
			return true;
		}
		catch (System.Exception _ex)
		{
			Debug.LogException(_ex);
		}

		return false;
	}
	
		public static T Deserialize<T>(string _Url) where T: class
	{
		try 
		{
			// Resources.Load takes a path relative to a Resources folder, without extension; a
			// missing asset gives null, and the method returns null.
			TextAsset tAsset = Resources.Load<TextAsset>(_Url);
			
			if (tAsset != null)
			{
				object tToReturn = null;
				
				using (StringReader tStr = new StringReader(tAsset.text))
				{
					using (XmlTextReader tReader = new XmlTextReader(tStr))
					{
						// A null resolver stops the reader from fetching external entities or
						// DTDs.
						tReader.XmlResolver = null;

						XmlSerializer 	tSerializer = new XmlSerializer(typeof(T));	//Initialize the Serializer with the type of class that is being saved.
						
						tToReturn = tSerializer.Deserialize(tReader);
					}
				}
				
				if (tToReturn != null)
					return (tToReturn as T);
			}
		}
		catch (System.Exception _ex)
		{
			Debug.LogException(_ex);
		}
		
		return null;
	}
}
