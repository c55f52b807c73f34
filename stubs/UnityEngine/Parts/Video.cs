// Stands in for Unity's video playback (UnityEngine.Video): VideoClip and VideoPlayer, advancing frames with unscaled time; a clip plays once to its end.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Video
{
	public class VideoClip : Object
	{
		public double length { get; private set; }
		public ulong frameCount { get; private set; }

		// host: a clip of length seconds holding frameCount frames
		public VideoClip(string name, double length, ulong frameCount) { this.name = name; this.length = length; this.frameCount = frameCount; }
	}

	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public event EventHandler loopPointReached;

		VideoClip m_clip;
		double time;
		bool playing;

		static readonly List<VideoPlayer> running = new List<VideoPlayer>();

#pragma warning disable CA2255
		[ModuleInitializer]
		internal static void Hook()
		{
			Host.Frame += dt => Tick();
			Host.Resetting += () => running.Clear();
		}
#pragma warning restore CA2255

		public VideoClip clip { get { return m_clip; } set { if (value != m_clip) time = 0; m_clip = value; } }

		public bool isPlaying { get { return playing; } }

		public long frame
		{
			get { return clip == null || clip.length <= 0 ? 0 : (long)System.Math.Min(time / clip.length * clip.frameCount, clip.frameCount - 1d); }
			set { time = clip == null || clip.frameCount == 0 ? 0 : value * clip.length / clip.frameCount; }
		}

		/// <summary>
		/// Playback starts at once here; Unity's Play first prepares the clip if it is not yet
		/// prepared.
		/// </summary>
		public void Play()
		{
			if (clip == null) return;
			if (time >= clip.length) time = 0;
			playing = true;
			if (!running.Contains(this)) running.Add(this);
		}

		public void Stop() { playing = false; time = 0; }

		static void Tick()
		{
			foreach (var vp in running.ToArray())
			{
				if (vp == null) continue;
				if (vp.clip == null || !vp.enabled || !vp.gameObject.activeInHierarchy) { vp.playing = false; continue; }
				if (!vp.playing) continue;
				vp.time += Host.FrameTime;
				if (vp.time < vp.clip.length) continue;
				vp.time = vp.clip.length;
				vp.playing = false;
				vp.loopPointReached?.Invoke(vp);
			}
			running.RemoveAll(vp => vp == null || !vp.playing);
		}
	}
}
