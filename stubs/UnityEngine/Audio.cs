// Stand-in for the Unity engine: audio sources and clips hold their settings; nothing is heard.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public bool isReadyToPlay = true;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float dopplerLevel = 1f;
		public float panLevel = 1f;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying;

		public void Play() { isPlaying = clip != null; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}
}
