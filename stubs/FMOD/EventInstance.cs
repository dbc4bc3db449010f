// Stand-in for FMOD Studio's EventInstance, RESULT and STOP_MODE: an event that is started,
// stopped and given a volume; a one-shot (released while playing) ends at once.
namespace FMOD
{
	public enum RESULT { OK }
}

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

	public class EventInstance
	{
		private readonly FMOD_StudioSystem m_System;
		public string Path { get; private set; }
		public float Volume { get; private set; }

		internal EventInstance(FMOD_StudioSystem _System, string _Path)
		{
			m_System = _System;
			Path = _Path;
			Volume = 1.0f;
		}

		public RESULT start()
		{
			if (!m_System.Playing.Contains(this))
				m_System.Playing.Add(this);
			FMOD_StudioSystem.Log("start", this);
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			if (m_System.Playing.Remove(this))
				FMOD_StudioSystem.Log("stop", this);
			return RESULT.OK;
		}

		public RESULT setVolume(float volume)
		{
			Volume = volume;
			if (m_System.Playing.Contains(this))
				FMOD_StudioSystem.Log("volume", this);
			return RESULT.OK;
		}

		public RESULT release()
		{
			m_System.Playing.Remove(this);
			return RESULT.OK;
		}
	}
}
