// Stand-in for Unity's audio: a clip plays for its length (which the host sets) unless it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
		public int samples => (int)(length * 44100);
		public int frequency => 44100;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		[System.NonSerialized] float startedAt = -1f;

		public bool isPlaying => startedAt >= 0 && (loop || Time.unscaledTime - startedAt < (clip?.length ?? 0f) / System.Math.Max(0.01f, System.Math.Abs(pitch)));
		public float time => startedAt < 0 ? 0 : Time.unscaledTime - startedAt;
		public void Play() { startedAt = Time.unscaledTime; }
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) => Play();
		public void Stop() { startedAt = -1f; }
		public void Pause() { startedAt = -1f; }
		public void UnPause() => Play();
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}
}
