// Stands in for Unity's audio: AudioClip, AudioSource and the DSP clock of AudioSettings (no sound is made).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		// host: a clip of the given length in seconds
		public AudioClip(string name, float length) { this.name = name; this.length = length; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, (float)lengthSamples / frequency);
		}
	}

	public static class AudioSettings
	{
		// audio time runs on while the game is paused (timeScale 0)
		public static double dspTime => Time.unscaledNow;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool mute;

		bool playing, paused;
		double start;   // dsp time at which the clip (re)started or is scheduled to start
		double pausedAt; // seconds into the clip when paused

		public bool isPlaying
		{
			get
			{
				if (!playing || paused) return false;
				if (!loop && (clip == null || AudioSettings.dspTime - start >= clip.length)) playing = false;
				return playing;
			}
		}

		public void Play() { PlayScheduled(AudioSettings.dspTime); }

		public void PlayScheduled(double time)
		{
			if (clip == null) return;
			start = time;
			playing = true;
			paused = false;
		}

		public void Stop() { playing = false; paused = false; }

		public void Pause()
		{
			if (!isPlaying) return;
			paused = true;
			pausedAt = AudioSettings.dspTime - start;
		}

		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			start = AudioSettings.dspTime - pausedAt;
		}
	}
}
