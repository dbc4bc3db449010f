using FMOD.Studio;
using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects through FMOD, each at the volume set in the options
/// </summary>
public class SoundManager : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// Options keys of the volumes, as UIOptionsMenu names them after its sliders (Slider_Music)
	/// </summary>
	public const string MUSIC_VOLUME = "Music";
	public const string SFX_VOLUME = "SFX";
	public const string INTERFACE_VOLUME = "Interface";
	#endregion

	#region Serialized Fields
	public FMODAsset MainMenuMusic;
	public FMODAsset VictoryMusic;
	public FMODAsset DefeatMusic;
	#endregion

	#region Private Fields
	private float m_MusicVolume = 1.0f;
	private float m_SFXVolume = 1.0f;
	private float m_InterfaceVolume = 1.0f;

	private EventInstance m_Music;
	private FMODAsset m_MusicAsset;
	private EventInstance m_Ambient;
	private FMODAsset m_FightMusic;
	private bool m_IsFighting;
	#endregion

	#region Get Set
	private static SoundManager s_Instance = null;
	public static SoundManager Instance
	{
		get
		{
			if (!Exists)
			{
				GameObject tGameObject = new GameObject("_SoundManager");
				s_Instance = tGameObject.AddComponent<SoundManager>();
			}
			return s_Instance;
		}
	}

	public static bool Exists
	{
		get
		{
			if (s_Instance)
				return s_Instance;
			s_Instance = FindObjectOfType<SoundManager>();
			return s_Instance;
		}
	}

	public float SFXVolume { get { return m_SFXVolume; } }
	#endregion

	void Awake()
	{
		LoadFromOptions();
	}

	#region Public Methods
	/// <summary>
	/// Reads the volumes saved by the options menu and applies them to what is playing
	/// </summary>
	public void LoadFromOptions()
	{
		m_MusicVolume = PlayerPrefs.HasKey(MUSIC_VOLUME) ? PlayerPrefs.GetFloat(MUSIC_VOLUME) : 1.0f;
		m_SFXVolume = PlayerPrefs.HasKey(SFX_VOLUME) ? PlayerPrefs.GetFloat(SFX_VOLUME) : 1.0f;
		m_InterfaceVolume = PlayerPrefs.HasKey(INTERFACE_VOLUME) ? PlayerPrefs.GetFloat(INTERFACE_VOLUME) : 1.0f;

		if (m_Music != null)
			m_Music.setVolume(m_MusicVolume);
		if (m_Ambient != null)
			m_Ambient.setVolume(m_SFXVolume);
	}

	public void PlayOneShotSFX(FMODAsset _Asset, Vector3 _Position)
	{
		FMOD_StudioSystem.instance.PlayOneShot(_Asset, _Position, m_SFXVolume);
	}

	public void PlayOneShotInterface(FMODAsset _Asset, Vector3 _Position)
	{
		FMOD_StudioSystem.instance.PlayOneShot(_Asset, _Position, m_InterfaceVolume);
	}

	/// <summary>
	/// Starts a map's music and ambience; the fight music waits for the first attack
	/// </summary>
	public void StartMusic(FMODAsset _BaseMusic, FMODAsset _AmbientMusic, FMODAsset _FightMusic, STOP_MODE _StopMode)
	{
		StopMusic(_StopMode);
		m_FightMusic = _FightMusic;
		m_Music = Play(FMOD_StudioSystem.instance.GetEvent(_BaseMusic), m_MusicVolume);
		m_Ambient = Play(FMOD_StudioSystem.instance.GetEvent(_AmbientMusic), m_SFXVolume);
	}

	/// <summary>
	/// Plays a music event given by its path, such as a start-app movie's sound
	/// </summary>
	public void StartMusic(string _Path)
	{
		StopMusic(STOP_MODE.ALLOWFADEOUT);
		m_Music = Play(FMOD_StudioSystem.instance.GetEvent(_Path), m_MusicVolume);
	}

	/// <summary>
	/// Switches the map's music to its fight music, once
	/// </summary>
	public void StartFight()
	{
		if (m_IsFighting || m_FightMusic == null)
			return;

		m_IsFighting = true;
		if (m_Music != null)
			m_Music.stop(STOP_MODE.ALLOWFADEOUT);
		m_Music = Play(FMOD_StudioSystem.instance.GetEvent(m_FightMusic), m_MusicVolume);
	}

	public void StartVictory()
	{
		StartSingleMusic(VictoryMusic);
	}

	public void StartDefeat()
	{
		StartSingleMusic(DefeatMusic);
	}

	public void StartMainMenu()
	{
		StartSingleMusic(MainMenuMusic);
	}

	public void StopMusic(STOP_MODE _StopMode)
	{
		if (m_Music != null)
			m_Music.stop(_StopMode);
		if (m_Ambient != null)
			m_Ambient.stop(_StopMode);
		m_Music = null;
		m_MusicAsset = null;
		m_Ambient = null;
		m_FightMusic = null;
		m_IsFighting = false;
	}
	#endregion

	#region Private Methods
	private void StartSingleMusic(FMODAsset _Music)
	{
		// Already playing, as when the main menu shows again
		if (m_Music != null && _Music != null && m_MusicAsset == _Music)
			return;

		StopMusic(STOP_MODE.ALLOWFADEOUT);
		m_Music = Play(FMOD_StudioSystem.instance.GetEvent(_Music), m_MusicVolume);
		m_MusicAsset = _Music;
	}

	private EventInstance Play(EventInstance _Event, float _Volume)
	{
		if (_Event != null)
		{
			_Event.setVolume(_Volume);
			_Event.start();
		}
		return _Event;
	}
	#endregion
}
