/*
 * Shows timed subtitles parsed from a SubRip-style text file on one of several child labels. Awake
 * maps every child UILocalize by name, resets their tweeners, and reads the file into SubtitleInfo
 * entries: a number line, a "start --> end" line, a text line used as a localization key, and an
 * optional braced options line that can name the label. Update advances a clock, asks NextSubtitle
 * which entry covers it, and swaps the shown label when the entry changes, using the LABEL option
 * or L_Default. Restart and JumpToTime move the clock.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public class UISubtitles : MonoBehaviour
{

	/// <summary>
	/// Parses one braced "KEY: value, ..." line; only LABEL is read, and a line without both braces
	/// is marked invalid.
	/// </summary>
	public class SubtitleOptions
	{
		public SubtitleOptions(string _Options)
		{
			Label = null;
			IsValid = ParseOption(_Options);
		}
		
		//
		// Properties
		//
		
		public string Label { get; private set; }
		
		public bool IsValid { get; private set; }
		
		//
		// Private
		//
		
		private bool ParseOption(string _Options)
		{
			if (_Options.StartsWith("{") && _Options.EndsWith("}"))
			{
				// Strips the braces: "{LABEL: L_Top}" becomes "LABEL: L_Top", and the text after
				// the colon, trimmed, gives Label "L_Top".
				_Options = _Options.Substring(1, _Options.Length - 2);
				
				string[] options = _Options.Split(new char[]{ ',' });
				foreach (string opt in options)
				{
					if (opt.StartsWith("LABEL"))
					{
						Label = opt.Substring(opt.IndexOf(":") + 1).Trim();
					}
				}
				
				// A braced line counts as valid even with no LABEL, leaving Label null.
				return true;
			}
			return false;
		}
	}

	public class SubtitleInfo
	{
		public SubtitleInfo(string _StartTime, string _EndTime, string _LocText, string _Options = null)
		{
			StartTime = ParseTime(_StartTime);
			EndTime = ParseTime(_EndTime);
			LocText = _LocText;
			// Options stays null when no options line is given, so HasOptions is false.
			Options = null;
			
			if (_Options != null)
			{
				Options = new SubtitleOptions(_Options);
			}
		}

		public SubtitleInfo(float _StartTime, float _EndTime, string _LocText, string _Options = null)
		{
			StartTime = _StartTime;
			EndTime = _EndTime;
			LocText = _LocText;
			Options = null;
			
			if (_Options != null)
			{
				Options = new SubtitleOptions(_Options);
			}
		}
		
		//
		// Properties
		//
		
		public float StartTime { get; private set; }
		
		public float EndTime { get; private set; }
		
		public string LocText { get; private set; }
		
		public SubtitleOptions Options { get; private set; }
		
		public bool HasOptions
		{
			get
			{
				// True only for a braced options line; Awake then reads one extra line, and Update
				// only then looks at its Label.
				return Options != null && Options.IsValid;
			}
		}
		
		//
		// Private
		//
		
		private float ParseTime(string _ToParse)
		{
			// Reads the fields right to left, multiplying by 60 at each step: "00:01:02,500"
			// becomes 2.5 + 1*60 + 0*3600 = 62.5 seconds.
			int fMul = 1;
			float fTime = 0;
			string[] timeFields = _ToParse.Replace(",", ".").Split(new char[]{ ':' });
			for (int i = timeFields.Length - 1; i >= 0; i--)
			{
				// InvariantCulture makes "." the decimal point whatever the device locale.
				fTime += fMul * float.Parse(timeFields[i], System.Globalization.CultureInfo.InvariantCulture);
				fMul *= 60;
			}
			return fTime;
		}
	}

	/// <summary>
	/// Child label used when a subtitle names no label or one not found among the children.
	/// </summary>
	private const string DEFAULT_LABEL = "L_Default";
	
	//
	// Exposed Var
	//
	
	public TextAsset SubtitleFile;
	
	//
	// Private
	//
	
	private UILocalize m_CurrentSubtitleLoc;
	
	private UITweener m_CurrentSubtitleTween;
	
	private float m_CurrentTime;
	
	/// <summary>
	/// Child labels by GameObject name; duplicate names would make Add throw in Awake.
	/// </summary>
	private Dictionary<string, UILocalize> m_SubtitlesLoc = new Dictionary<string, UILocalize>();
	/// <summary>
	/// Index of the entry last shown, or -1 before the first; NextSubtitle scans forward from it.
	/// </summary>
	private int m_LastSubtitle = -1;
	
	/// <summary>
	/// NextSubtitle walks this list forward, so entries are expected in rising start order.
	/// </summary>
	public List<SubtitleInfo> m_Subtitles = new List<SubtitleInfo>();
	
	void Awake()
	{
		UILocalize[] locs = gameObject.GetComponentsInChildren<UILocalize>(true);
		foreach (UILocalize l in locs)
		{
			m_SubtitlesLoc.Add(l.name, l);
			
			UITweener t = l.GetComponent<UITweener>();
			if (t != null)
			{
				// Sampling at zero puts each label's tween at its start.
				t.Sample(0.0f, true);
			}
		}
		
		m_CurrentSubtitleLoc = null;
		m_CurrentSubtitleTween = null;
		
		using (StringReader reader = new StringReader(SubtitleFile.text))
		{
			//
			// Header
			//
			string line = reader.ReadLine();
				
			//
			// Parse
			//
			
			while (line != null)
			{
				int x;
				// A line holding only a number starts an entry; any other line is skipped.
				if (Int32.TryParse(line, out x))
				{
					string startTime = string.Empty;
					string endTime = string.Empty;
					
					line = reader.ReadLine();
					if (line != null)
					{
						// "00:00:01,000 --> 00:00:03,500" gives start "00:00:01,000" and an end
						// taken from five characters past the arrow's index.
						int tId = line.IndexOf(" --> ");
						startTime = line.Substring(0, tId);
						
						endTime = line.Substring(tId + 5);
						
						// Only one text line is kept, and it is a localization key rather than
						// shown text.
						string l_text = line = reader.ReadLine();
						
						if (line != null)
						{
							// The next line is always taken as options; if it is not braced, such
							// as a blank separator, the entry has no options and the loop goes on
							// from that line.
							string l_options = line = reader.ReadLine();
							m_Subtitles.Add(new SubtitleInfo(startTime, endTime, l_text, l_options));
							
							if (m_Subtitles[m_Subtitles.Count - 1].HasOptions)
							{
								// A valid options line has been used up, so the line after it is
								// read to continue.
								line = reader.ReadLine();
							}
						}
					}
				}
				else
				{
					line = reader.ReadLine();
				}
			}
		}
		
		Debug.Log("End Parsing Subtitles");
		int id = 0;
		foreach (SubtitleInfo si in m_Subtitles)
		{
			Debug.Log("Sub " + id + " From " + si.StartTime + " To " + si.EndTime + " Text " + si.LocText + (si.HasOptions ? " " + si.Options.Label : " No Options"));
			++id;
		}
	}
	
	void Start ()
	{
		Restart();
	}
	
	void DisplayCurrentSubtitle ( bool _Show )
	{
		if (m_CurrentSubtitleLoc != null)
		{
			// Without a tweener the label is switched on or off; with one, the tween plays forward
			// to show and backward to hide.
			if (m_CurrentSubtitleTween == null)
			{
				m_CurrentSubtitleLoc.gameObject.SetActive( _Show );
			}
			else
			{
				m_CurrentSubtitleTween.Play( _Show );
			}
		}
		
		if (!_Show)
		{
			// Hiding forgets the current label so the next entry picks its own.
			m_CurrentSubtitleLoc = null;
			m_CurrentSubtitleTween = null;
		}
	}
	
	void Update ()
	{
		m_CurrentTime += Time.deltaTime;
		
		int next = NextSubtitle();
		if (next == -1)
		{
			// No entry covers the current time, so any shown label is hidden, on every frame while
			// this holds.
			DisplayCurrentSubtitle(false);
		}
		else if (next != m_LastSubtitle)
		{
			m_LastSubtitle = next;
			
			DisplayCurrentSubtitle(false);
			if (m_Subtitles[m_LastSubtitle].HasOptions && ! string.IsNullOrEmpty(m_Subtitles[m_LastSubtitle].Options.Label) && m_SubtitlesLoc.ContainsKey(m_Subtitles[m_LastSubtitle].Options.Label))
			{
				m_CurrentSubtitleLoc = m_SubtitlesLoc[m_Subtitles[m_LastSubtitle].Options.Label];
			}
			
			// Falls back to L_Default when the entry names no label or an unknown one; that child
			// must exist.
			if (m_CurrentSubtitleLoc == null)
			{
				m_CurrentSubtitleLoc = m_SubtitlesLoc[DEFAULT_LABEL];
			}
			
			m_CurrentSubtitleTween = m_CurrentSubtitleLoc.GetComponent<UITweener>();
			
			m_CurrentSubtitleLoc.key = m_Subtitles[m_LastSubtitle].LocText;
			m_CurrentSubtitleLoc.value = Localization.Get(m_Subtitles[m_LastSubtitle].LocText);
			
			DisplayCurrentSubtitle(true);
		}
	}

	/// <summary>
	/// Steps forward from the last shown entry past each entry whose start the clock has passed,
	/// then gives -1 if the clock is past that entry's end. Example: entries 1–3 s and 5–7 s at 4
	/// s: index moves to 0, and 4 &gt;= 3 gives -1; at 5.5 s it moves to 1 and returns 1.
	/// </summary>
	int NextSubtitle()
	{
		int index = m_LastSubtitle;

		while (index + 1 < m_Subtitles.Count && m_CurrentTime > m_Subtitles[index + 1].StartTime)
		{
			++ index;
		}

		if (index > -1)
		{
			if (index >= m_Subtitles.Count ||  m_CurrentTime >= m_Subtitles[index].EndTime)
			{
				index = -1;
			}
		}
		return index;
	}
	
	//
	// Public
	//
	
	public void Restart ()
	{
		// Resets the index too, so NextSubtitle scans from the first entry again.
		m_LastSubtitle = -1;
		m_CurrentTime = 0.0f;
	}
	
	public void JumpToTime ( float _NewTime )
	{
		// Only the clock moves; the search still starts from the last shown entry, so earlier
		// entries are found only after Restart.
		m_CurrentTime = _NewTime;
	}
}
