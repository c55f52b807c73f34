/*
 * SoundVolume stores the BGM level, SE level and mute flag as serializable data. SoundManager is a
 * scene-persistent singleton that, in Awake, adds a looping BGM source, a non-looping intro
 * source, a looping SE source and a pool of six one-shot SE sources. Play and stop calls set clips
 * on these sources directly. Update restarts the last BGM if its loop stops, steps the ducking
 * fades, fades out and stops the looping SE, and applies volume changes that other code requests
 * through the gChg fields and gboChgVolume.
 */
using UnityEngine;


[System.Serializable]
public class SoundVolume
{
	public float BGM = 0.5f;
	public float SE = 0.5f;
	public bool Mute = false;

	/// <summary>
	/// Resets to the same defaults as the field initializers: 0.5, 0.5, unmuted.
	/// </summary>
	public void Init()
	{
		BGM = 0.5f;
		SE = 0.5f;
		Mute = false;
	}
}

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{

	//各音のファイルをセットする変数の宣言
	public AudioClip[] BGM;
	public AudioClip[] SE_System;

	//音再生用のコンポーネントを取得する変数
	private AudioSource  BGMLoopsource;
	private AudioSource  BGMIntrosource;
	private AudioSource  SELoopsource;
	/// <summary>
	/// At most six one-shot sounds overlap; a request while all six are playing is dropped without
	/// a sound.
	/// </summary>
	private AudioSource[] SEsources = new AudioSource[6];
	/// <summary>
	/// Public so the settings dialogs can read volume.Mute.
	/// </summary>
	public SoundVolume volume = new SoundVolume();


	[HideInInspector]
	public float gOrgSEVol;
	[HideInInspector]
	public float gOrgBGMVol;
	[HideInInspector]
	public float gChgSEVol;
	/// <summary>
	/// Other code sets gChgBGMVol and gChgSEVol, then raises gboChgVolume; the next Update applies
	/// both values and clears the flag.
	/// </summary>
	[HideInInspector]
	public float gChgBGMVol;
	[HideInInspector]
	public bool gboChgVolume;
	/// <summary>
	/// Base volume for one-shot sounds, kept equal to the last value passed to SEVolumeChange.
	/// </summary>
	float OriSEVol;

	int LastBGMNo = -1;
	bool DackingFadeOutFlg;
	bool DackingFadeInFlg;
	int DackingCt;

	bool LoopAudioStopFlg;
	int LoopAudioStopCt;

	void Awake()
	{
		if (this != SoundManager.Instance)
		{
			Destroy(this.gameObject);
			return;
		}

		// シーンをまたいでもオーディプレイヤーを破壊しない
		DontDestroyOnLoad(this);


		// BGM プレイヤーの基本設定を行う
		BGMLoopsource = this.gameObject.AddComponent<AudioSource>();
		BGMLoopsource.loop = true;       // ループ有効に設定
		BGMIntrosource = this.gameObject.AddComponent<AudioSource>();
		BGMIntrosource.loop = false;
		// バックグラウンド SE プレイヤーの基本設定を行う
		SELoopsource = this.gameObject.AddComponent<AudioSource>();
		SELoopsource.loop = true;

		for (int i = 0; i < SEsources.Length; i++)
		{
			SEsources[i] = this.gameObject.AddComponent<AudioSource>();
		}

		// Must run after the sources are added, because both methods write to them.
		BGMVolumeChange(volume.BGM);
		SEVolumeChange(volume.SE);
		OriSEVol = volume.SE;

		gOrgSEVol = volume.SE;
		gOrgBGMVol = volume.BGM;

		DackingFadeOutFlg = false;
		DackingFadeInFlg = false;
		DackingCt = 0;

		LoopAudioStopFlg = false;
		LoopAudioStopCt = 0;
	}



	//毎フレーム呼び出される update 関数
	void Update()
	{
		if (BGMLoopsource.isPlaying == false)
		{
			if (LastBGMNo != -1)
			{
				PlayBGM(LastBGMNo);
			}
		}

		//ダッキング
		if (DackingFadeOutFlg)
		{
			BGMLoopsource.volume *= 0.8f;
			BGMIntrosource.volume *= 0.8f;
			if (DackingCt >= 2)
			{
				DackingFadeOutFlg = false;
			}
			DackingCt++;
		}
		if (DackingFadeInFlg)
		{
			BGMLoopsource.volume *= 1.25f;
			BGMIntrosource.volume *= 1.25f;
			if (DackingCt >= 2)
			{
				DackingFadeInFlg= false;
			}
			DackingCt++;
		}


		// StopSE_Loop sets the count to 5: frames at 4, 3, 2 and 1 halve the volume (down to
		// 1/16), and the fifth frame stops the sound. The volume is restored by PlaySE_Loop, not
		// here.
		if (LoopAudioStopFlg)
		{

			LoopAudioStopCt--;
			if (LoopAudioStopCt == 0)
			{
				SELoopsource.Stop();
				LoopAudioStopFlg = false;
			}
			else
			{
				SELoopsource.volume *= 0.5f;
			}

		}

		if (gboChgVolume)
		{
			gboChgVolume = false;
			BGMVolumeChange(gChgBGMVol);
			SEVolumeChange(gChgSEVol);
		}
	}

	/// <summary>
	/// Mutes or unmutes all nine sources; their volumes are left unchanged.
	/// </summary>
	public void SoundMute(bool bo)
	{
		volume.Mute = bo;
		BGMIntrosource.mute = volume.Mute;
		BGMLoopsource.mute = volume.Mute;
		SELoopsource.mute = volume.Mute;

		foreach (var SEsource in SEsources)
		{
			SEsource.mute = volume.Mute;
		}

	}
	/// <summary>
	/// Writing the volume directly also cancels any ducked level.
	/// </summary>
	public void BGMVolumeChange(float vol)
	{
		volume.BGM = vol;
		BGMLoopsource.volume = volume.BGM;
		BGMIntrosource.volume = volume.BGM;


	}

	/// <summary>
	/// One-shot sounds started later take their volume from OriSEVol.
	/// </summary>
	public void SEVolumeChange(float vol)
	{
		volume.SE = vol;

		foreach (var SEsource in SEsources)
		{
			SEsource.volume = volume.SE;
		}
		SELoopsource.volume = volume.SE;
		OriSEVol = vol;
	}

	public void PlayBGM(EN_BGM_KIND bgm_no)
	{
		PlayBGM((int)bgm_no);
	}

	/// <summary>
	/// Ignores an out-of-range index and a clip that is already on the loop source; otherwise
	/// StopBGM clears both BGM sources before the new clip loops.
	/// </summary>
	public void PlayBGM(int index)
	{
		if (0 > index || BGM.Length <= index) return;
		if (BGMLoopsource.clip == BGM[index]) return;

		StopBGM();

		BGMLoopsource.clip  = BGM[index];
		BGMLoopsource.Play();
	}

	public void PlayBGM_NON_LOOP(EN_BGM_KIND bgm_no)
	{
		PlayBGM_NON_LOOP((int)bgm_no);
	}

	/// <summary>
	/// Has no same-clip check, so repeated calls restart the track.
	/// </summary>
	public void PlayBGM_NON_LOOP(int index)
	{
		if (0 > index || BGM.Length <= index) return;

		StopBGM();
		BGMIntrosource.clip   = BGM[index];
		BGMIntrosource.Play();
	}

	/// <summary>
	/// Unlike PlayBGM, there is no range check, so both indices must be valid BGM entries.
	/// </summary>
	public void PlayBGMIntroLoop(int introPart, int loopPart)
	{
		if (BGMIntrosource.clip == BGM[introPart]
			&& BGMLoopsource.clip == BGM[loopPart])
		{
			// 再生中のBGMと同じだったら停止
			return;
		}

		StopBGM();
		BGMIntrosource.clip = BGM[introPart];
		BGMLoopsource.clip  = BGM[loopPart];

		double DSPSettingTime = AudioSettings.dspTime;
		BGMIntrosource.PlayScheduled(DSPSettingTime);
		// The loop starts 7 ms before the intro ends: for a 12.5 s intro it is scheduled at
		// dspTime + 12.493.
		BGMLoopsource.PlayScheduled(DSPSettingTime + BGM[introPart].length - 0.007f);
	}


	/// <summary>
	/// Clearing the clips makes the same-clip check in PlayBGM fail afterwards, so the next request
	/// starts the track again.
	/// </summary>
	public void StopBGM()
	{
		//曲がセットされていたら（一時停止中も）
		if (BGMLoopsource.clip != null)
		{
			BGMLoopsource.Stop();
			BGMLoopsource.clip = null;
		}

		if (BGMIntrosource.clip != null)
		{
			BGMIntrosource.Stop();
			BGMIntrosource.clip = null;
		}
	}

	public void PauseBGM()
	{
		if (BGMLoopsource.isPlaying)
		{
			BGMLoopsource.Pause();
		}

		if (BGMIntrosource.isPlaying)
		{
			BGMIntrosource.Pause();
		}
	}


	/// <summary>
	/// Runs on any source that still has a clip, which covers everything PauseBGM paused.
	/// </summary>
	public void UnPauseBGM()
	{
		// UnPause
		if (BGMLoopsource.clip != null)
			BGMLoopsource.UnPause();

		if (BGMIntrosource.clip != null)
			BGMIntrosource.UnPause();
	}


	/// <summary>
	/// Ignored while the loop source is playing, even for a different clip and during a StopSE_Loop
	/// fade, which keeps playing until its fifth frame.
	/// </summary>
	public void PlaySE_Loop(EN_SE_SYSTEM se_no)
	{

		if (SELoopsource.isPlaying == false)
		{

			SELoopsource.volume = volume.SE;
			SELoopsource.clip   = SE_System[(int)se_no];
			SELoopsource.Play();
		}
	}

	public void StopSE_Loop()
	{
		LoopAudioStopFlg = true;
		LoopAudioStopCt = 5;
	}


	void AudioSEPlay(int index, bool douji_non_flg)
	{

		float se_vol = 1.0f;
		AudioClip[] se = SE_System;

		if (0 > index || se.Length <= index) return;

		// With douji_non_flg, a source already playing a clip of the same name is restarted
		// instead of a second copy being layered.
		if (douji_non_flg)
		{
			for (int i = 0; i < SEsources.Length; i++)
			{

				if (SEsources[i].isPlaying == true)
				{
					if (se[index].name.Equals(SEsources[i].clip.name) == true)
					{
						SEsources[i].Stop();
						SEsources[i].Play();
						return;
					}

				}

			}
	
		}

		// se_vol stays 1.0, so each new sound plays at OriSEVol in the first idle source.
		se_vol = 1.0f;
		for (int i = 0; i < SEsources.Length; i++)
		{

			if(SEsources[i].isPlaying==false){
				SEsources[i].clip = se[index];
				SEsources[i].volume = OriSEVol * se_vol;
				SEsources[i].Play();
				return;
			}

		}

	}

	public void PlaySE(EN_SE_SYSTEM se_kind, bool douji_non_flg = false)
	{
		AudioSEPlay((int)se_kind, douji_non_flg);

	}

}
