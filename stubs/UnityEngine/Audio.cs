// Stand-in for Unity's audio: a clip plays for its length (which the host sets) unless it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		[System.NonSerialized] float startedAt = -1f;

		public bool isPlaying => startedAt >= 0 && (loop || Time.unscaledTime - startedAt < (clip?.length ?? 0f) / System.Math.Max(0.01f, System.Math.Abs(pitch)));
		public void Play() { startedAt = Time.unscaledTime; }
		public void Stop() { startedAt = -1f; }
	}
}
