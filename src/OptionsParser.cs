/*
 * XML root with a list of option entries under an OptionsInfos element. Each XMLOptionsInfos entry
 * gives an option's name, its desktop or mobile limit, and default float and bool values.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Xml.Serialization;

	public class OptionsParser
	{
	[XmlArray("OptionsInfos")]
	[XmlArrayItem(typeof(XMLOptionsInfos))]
	public List<XMLOptionsInfos> OptionsInfos = new List<XMLOptionsInfos>();
}


#region Options infos
[System.Serializable]
public class XMLOptionsInfos
{
	public string Name;
	public bool DesktopOnly;
    public bool MobileOnly;
	public float BaseFloat = 1.0f;
	public bool BaseBool = true;
		
}
#endregion
