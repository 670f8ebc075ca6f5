// Stand-in for CocosDenshion's CCSimpleAudioEngine: plays nothing; keeps the background music state and records what would play (Played), printing "audio: ..." lines.
using System.Collections.Generic;

namespace CocosDenshion
{
	public class CCSimpleAudioEngine
	{
		static CCSimpleAudioEngine shared;
		readonly List<string> played = new List<string>();
		readonly HashSet<int> looping = new HashSet<int>();
		int nextId;

		public static CCSimpleAudioEngine SharedEngine { get { return shared ?? (shared = new CCSimpleAudioEngine()); } }

		/// <summary>What would have played, oldest first: "music FILE", "effect FILE", "loop FILE".</summary>
		public IReadOnlyList<string> Played { get { lock (played) return played.ToArray(); } }

		public string BackgroundMusic { get; private set; }
		public float LastPitch { get; private set; }

		bool musicPlaying, musicPaused;

		void Record(string what) { lock (played) played.Add(what); System.Console.WriteLine("audio: " + what); }

		public void PreloadEffect(string file) { }

		public int PlayEffect(string file) { return PlayEffect(file, false); }

		public int PlayEffect(string file, bool loop)
		{
			Record((loop ? "loop " : "effect ") + file);
			int id = ++nextId;
			if (loop) looping.Add(id);
			return id;
		}

		public void SetPitch(int soundId, float pitch) { LastPitch = pitch; }

		public void StopAllLoopingEffects() { looping.Clear(); }

		/// <summary>
		/// loop is ignored, and music counts as playing until it is stopped or paused.
		/// CocosDenshion's music stops after one pass when loop is false.
		/// </summary>
		public void PlayBackgroundMusic(string file, bool loop)
		{
			Record("music " + file);
			BackgroundMusic = file;
			musicPlaying = true;
			musicPaused = false;
		}

		public void StopBackgroundMusic() { musicPlaying = musicPaused = false; System.Console.WriteLine("audio: music stopped"); }

		public void PauseBackgroundMusic()
		{
			if (!musicPlaying) return;
			musicPlaying = false;
			musicPaused = true;
		}

		public void ResumeBackgroundMusic()
		{
			if (!musicPaused) return;
			musicPaused = false;
			musicPlaying = true;
		}

		public void RewindBackgroundMusic()
		{
			if (BackgroundMusic == null) return;
			Record("music " + BackgroundMusic);
			musicPlaying = true;
			musicPaused = false;
		}

		public bool IsBackgroundMusicPlaying() { return musicPlaying; }
		public bool IsBackgroundMusicPaused() { return musicPaused; }
	}
}
