/*
 * Holds an XML-serialised catalogue of maps. MapParser keeps the list of XMLMapInfos entries and
 * returns either one country's single-player campaign maps or the multiplayer maps, each sorted by
 * campaign year and then month. XMLMapInfos carries one entry's data and can copy another entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class MapParser {

    [XmlArray("MapInfos"), XmlArrayItem(typeof(XMLMapInfos))]
    public List<XMLMapInfos> MapInfos = new List<XMLMapInfos>();

    public static int SortMapByDate(XMLMapInfos a, XMLMapInfos b)
    {
        // The month decides only within the same year, e.g. year 5 month 3 sorts before year 5
        // month 7, which sorts before year 6 month 1.
        if (a.CampaignYear == b.CampaignYear)
        {
            return a.CampaignMonth.CompareTo(b.CampaignMonth);
        }
        return a.CampaignYear.CompareTo(b.CampaignYear);
    }

    public List<XMLMapInfos> GetMapsInfos(Squadron.eCountry _Country)
    {
        List<XMLMapInfos> resMaps = new List<XMLMapInfos>();
        foreach (XMLMapInfos map in MapInfos)
        {
            if (map.CampaignCountry == _Country && map.IsMulti == false)
            {
                resMaps.Add(map);
            }
        }
        resMaps.Sort(SortMapByDate);

        return resMaps;
    }

    public List<XMLMapInfos> GetMapsInfosMulti()
    {
        List<XMLMapInfos> resMaps = new List<XMLMapInfos>();
        foreach (XMLMapInfos map in MapInfos)
        {
            if (map.IsMulti == true)
            {
                resMaps.Add(map);
            }
        }
        resMaps.Sort(SortMapByDate);

        return resMaps;
    }
}

[System.Serializable]
public class XMLMapInfos
{
    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create entries.
    /// </summary>
    public XMLMapInfos()
    {
    }

    [XmlAttribute]
    public string ID = "NONE";
    [XmlAttribute]
    public bool enabled = true;
    public string Name = "NONE";
    public string Description = "NONE";

    public bool IsMulti = false;

    // Read through CampaignCountryName: XmlSerializer on Mono also checks the type that declares a
    // nested enum, and Squadron (an IEnumerable without Add) fails that check.
    [XmlIgnore]
    public Squadron.eCountry CampaignCountry;
    [XmlElement("CampaignCountry")]
    public string CampaignCountryName
    {
        get { return CampaignCountry.ToString(); }
        // Enum.Parse throws on a name that is not an eCountry member, so an unknown country fails
        // deserialisation.
        set { CampaignCountry = (Squadron.eCountry)System.Enum.Parse(typeof(Squadron.eCountry), value); }
    }
    public int CampaignMonth;
    public int CampaignYear;
    public int[] CampaignScore;

    public List<string> CreatedSquadron = new List<string>();

    public void CopyFrom(XMLMapInfos _From)
    {
        ID = _From.ID;
        enabled = _From.enabled;
        Name = _From.Name;
        Description = _From.Description;

        IsMulti = _From.IsMulti;

        CampaignCountry = _From.CampaignCountry;
        CampaignMonth = _From.CampaignMonth;
        CampaignYear = _From.CampaignYear;

        // A null source array leaves this entry's CampaignScore as it was. Otherwise a fresh copy
        // is made, so the two entries never share the array.
        if (_From.CampaignScore != null)
        {
            CampaignScore = new int[_From.CampaignScore.Length];
            for(int scoreUnit = 0; scoreUnit < _From.CampaignScore.Length; ++scoreUnit)
            {
                CampaignScore[scoreUnit] = _From.CampaignScore[scoreUnit];
            }
        }

        // A new list, so later changes to either entry's squadrons don't affect the other.
        CreatedSquadron = new List<string>();
        CreatedSquadron.AddRange(_From.CreatedSquadron);
    }
}
