// Stand-in for Unity's AudioSource (engine not available here): holds its settings; nothing is heard.
// Play marks the source as playing, as no clip ever ends here.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		float m_Volume = 1f;

		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float spatialBlend { get; set; }
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }

		public void Play()
		{
			isPlaying = clip != null;
		}

		public void PlayDelayed(float delay)
		{
			Play();
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
