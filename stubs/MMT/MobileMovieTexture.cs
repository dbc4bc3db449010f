// Stand-in for the movie-texture plug-in's MobileMovieTexture: no video can be decoded here, so a
// movie plays for its Duration of game time and then raises onFinished.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public delegate void OnFinished(MobileMovieTexture sender);

		public OnFinished onFinished;
		public string m_path;
		public float Duration = 1.0f;
		private float m_Time;

		public string Path { get { return m_path; } set { m_path = value; } }
		public bool isPlaying { get { return enabled && m_Time < Duration; } }

		void OnEnable()
		{
			m_Time = 0.0f;
		}

		void Update()
		{
			if (m_Time >= Duration)
				return;
			m_Time += Time.deltaTime;
			if (m_Time >= Duration && onFinished != null)
				onFinished(this);
		}
	}
}
