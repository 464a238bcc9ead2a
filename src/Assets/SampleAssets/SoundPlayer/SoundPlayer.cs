/*
 * Plays named clips through a fixed pool of channels. Audio wraps one AudioSource and computes its
 * volume from a max volume, a rate and a linear fade that its Update advances. SoundPlayer creates
 * the channels and keeps the clips loaded from Resources. For each Play it picks the channel
 * already holding that clip, or else the first idle one. The returned index serves as a handle for
 * the int overloads, and SoundPlayer.Update must be called each frame to drive fades.
 */
using UnityEngine;
using System.Collections.Generic;

public class Audio 
{
    private enum VolFadeType
    {
        None = -1,
        In,
        Out
    }

	private AudioSource		m_Source;
	private float			m_MaxVolume;
	private float			m_VolumeRate;

	private VolFadeType		m_VolFadeType;
	private float			m_VolFadeTimeCnt;
	private float			m_VolFadeTimeMax;

	private bool			m_PauseFlag;


	/// <summary>
	/// Adds a new AudioSource to the given object; its volume stays 0 until Play sets it.
	/// </summary>
	public Audio(GameObject obj)
	{
		m_Source		= obj.AddComponent<AudioSource>();
		m_Source.volume	= 0.0f;
		m_MaxVolume		= 1.0f;
		m_VolumeRate	= 1.0f;
		m_VolFadeType	= VolFadeType.None;
		m_VolFadeTimeCnt = 0.0f;
		m_VolFadeTimeMax = 1.0f;
		m_PauseFlag		= false;
	}

	
	public void SetAudioClip(AudioClip clip)
	{
		if( m_Source != null )
		{
			m_Source.clip = clip;
		}
	}


	public void SetMaxVolume(float maxVol)
	{
		m_MaxVolume	= maxVol;
	}


	public float GetMaxVolume()
	{
		return m_MaxVolume;
	}


	public void SetVolumeRate(float rate)
	{
		m_VolumeRate = rate;
	}
	
	
	public void SetPitch(float pitch)
	{
		if( m_Source != null )
		{
			m_Source.pitch = pitch;
		}
	}


	public void SetLoop(bool loop)
	{
		if( m_Source != null )
		{
			m_Source.loop = loop;
		}
	}


	public void SetTime(float playTime)
	{
		if( m_Source != null )
		{
			m_Source.time = playTime;
		}
	}


	/// <summary>
	/// True only for clips whose load type is Streaming; the player's streaming and BGM stop
	/// methods use this.
	/// </summary>
	public bool isStreamingAudio
	{
		get
		{
			if( m_Source != null && m_Source.clip != null )
			{
				return m_Source.clip.loadType == AudioClipLoadType.Streaming;
			}
			return false;
		}
	}

	
	/// <summary>
	/// A positive fadeTime starts from silence and lets Update raise the volume; otherwise the
	/// volume jumps straight to max volume times rate.
	/// </summary>
	public void Play(float fadeTime = 0.0f)
	{
		if( m_Source != null )
		{
			m_Source.Play();
			
			if(fadeTime <= 0.0f)
			{
				m_VolFadeType = VolFadeType.None;
				m_Source.volume	= _AdjustVolume();
			}
			else
			{
                m_VolFadeType = VolFadeType.In;
                m_VolFadeTimeCnt = 0.0f;
                m_VolFadeTimeMax = fadeTime;
				m_Source.volume = 0.0f;
			}
			
			m_PauseFlag	= false;
		}
	}


	/// <summary>
	/// Acts only on a playing or paused source. With a fade, the countdown starts at fadeTime, and
	/// Update stops the source when it reaches zero.
	/// </summary>
	public void Stop(float fadeTime = 0.0f)
	{
		if( m_Source != null )
		{
			if(IsPlaying() || m_PauseFlag)
			{
				if(fadeTime <= 0.0f)
				{
					m_VolFadeType = VolFadeType.None;
					m_Source.Stop();
				}
				else
				{
                    m_VolFadeType = VolFadeType.Out;
                    m_VolFadeTimeCnt = fadeTime;
                    m_VolFadeTimeMax = fadeTime;
				}
				
				m_PauseFlag	= false;
			}
		}
	}


	public void Pause()
	{
		if( m_Source != null )
		{
			if(IsPlaying())
			{
				m_Source.Pause();
				m_PauseFlag	= true;
			}
		}
	}


	/// <summary>
	/// Resumes only a paused source, and clears the paused flag either way.
	/// </summary>
	public void Replay()
	{
		if( m_Source != null )
		{
			if(m_PauseFlag == true)
			{
				m_Source.Play();
			}
		}

		m_PauseFlag	= false;
	}


	/// <summary>
	/// Does nothing while the source is not playing, so volume and fade changes apply only during
	/// playback.
	/// </summary>
	public void Update(float deltaTime)
	{
		if(m_Source == null)
		{
			return;
		}
		if(!IsPlaying())
		{
			return;
		}

        float fadeRate = 1.0f;
        if (m_VolFadeType == VolFadeType.In)
        {
            // The rate is read before the count moves: with fadeTime 1 and steps of 0.25 the rates
            // are 0, 0.25, 0.5, then 1 once the count reaches 1.
            fadeRate = m_VolFadeTimeCnt / m_VolFadeTimeMax;
            m_VolFadeTimeCnt += deltaTime;
            if (m_VolFadeTimeCnt >= m_VolFadeTimeMax)
            {
                m_VolFadeType = VolFadeType.None;
                fadeRate = 1.0f;
            }
        }

        else if (m_VolFadeType == VolFadeType.Out)
        {
            // Fade out mirrors this: a count of 1 with steps of 0.25 gives 1, 0.75, 0.5, 0.25, and
            // that last step stops the source.
            fadeRate = m_VolFadeTimeCnt / m_VolFadeTimeMax;
            m_VolFadeTimeCnt -= deltaTime;
            if (m_VolFadeTimeCnt <= 0.0f)
            {
                m_VolFadeType = VolFadeType.None;
                m_Source.Stop();
            }
        }

        // Final volume is max volume times rate times fade rate, for example 0.8 × 0.5 × 0.5 =
        // 0.2.
        float vol = _AdjustVolume();
        m_Source.volume = vol * fadeRate;
	}
	

	public bool IsPlaying()
	{
		if( m_Source != null )
		{
			return m_Source.isPlaying;
		}
		return false;
	}


	public bool IsPaused()
	{
		return m_PauseFlag;
	}


	public string GetAudioClipName()
	{
		if( m_Source != null && m_Source.clip != null )
		{
			return m_Source.clip.name;
		}
		return null;
	}


	public float GetTime()
	{
		if( m_Source != null )
		{
			return m_Source.time;
		}
		return 0.0f;
	}


	public float GetLength()
	{
		if( m_Source != null && m_Source.clip != null )
		{
			return m_Source.clip.length;
		}
		return 0.0f;
	}
	
	
	private float _AdjustVolume()
	{
		return m_MaxVolume * m_VolumeRate;
	}
}




public class SoundPlayer
{
	private bool					m_Mute;

	private List<Audio>				m_AudioList;
	private List<AudioClip>			m_AudioClipList;
	
	/// <summary>
	/// Creates audioMax channels up front, all as AudioSources on the same object. The channel
	/// count never changes, and each channel's index is the handle Play returns.
	/// </summary>
	public SoundPlayer(GameObject obj, int audioMax)
	{
		m_AudioList = new List<Audio>();
        for (int i = 0; i < audioMax; i++)
        {
            m_AudioList.Add(new Audio(obj));
        }

		m_AudioClipList = new List<AudioClip>();
	}


	// ミュートしているか
	public bool isMute
	{
		get{ return m_Mute; }
	}


	// ミュートON/OFF
	public void SetMute(bool mute)
	{
		// Muting fades every channel out over 0.33 seconds; unmuting does not restart them.
		m_Mute = mute;
		
		// ミュート時は鳴ってる音楽を止める
		if(m_Mute)
		{
			StopAll(0.33f);
		}
	}

	// 解放
	public void Release()
	{
		// Only drops the lists, while the AudioSources stay on the object. Afterwards every handle
		// is out of range, so the handle methods return early.
		m_AudioList.Clear();
		m_AudioClipList.Clear();
	}
	
	
	// 更新
	public void Update(float deltaTime)
	{
		// Must run every frame for fades to progress and for faded-out channels to stop.
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			m_AudioList[i].Update(deltaTime);
		}
	}


	// 音源読み込み
	public void Load(string path)
	{
		// Appends every clip under the Resources path. Loading a path twice adds duplicates, and
		// lookups use the first clip with a matching name.
		AudioClip[] arr_instraments = Resources.LoadAll<AudioClip>(path);
		for (int i = 0; i < arr_instraments.Length; ++i)
		{
			m_AudioClipList.Add(arr_instraments[i]);
		}
	}

	// 再生
	public int Play(string audioName, float vol = 1.0f, float rate = 1.0f, bool loop = false, float fadeTime = 0.0f, float startTime = 0.0f)
	{
		// Returns -1 when muted, when no channel is idle, or when no loaded clip has that name.
		if(m_Mute)
		{
			return -1;
		}

		// A channel keeps its clip after stopping, so playing the same name again restarts that
		// channel instead of layering a second copy; pitch is reset to 1 either way.
		int audioIdx = _GetAudioListRgstIdx(audioName);
		// 鳴ってる音なら既存のを流用する
		if(audioIdx != -1)
		{
			m_AudioList[audioIdx].SetMaxVolume(vol);
			m_AudioList[audioIdx].SetVolumeRate(rate);
			m_AudioList[audioIdx].SetLoop(loop);
			m_AudioList[audioIdx].SetTime(startTime);
			m_AudioList[audioIdx].SetPitch(1.0f);
			m_AudioList[audioIdx].Play(fadeTime);
			return audioIdx;
		}

		// An idle channel may still hold another clip, so an old handle can later address a
		// different sound.
		audioIdx = _GetAudioListUnusedIdx();
		if(audioIdx != -1)
		{
			AudioClip clip = _GetAudioClip(audioName);
			if(clip != null)
			{
				m_AudioList[audioIdx].SetAudioClip(clip);
				m_AudioList[audioIdx].SetMaxVolume(vol);
				m_AudioList[audioIdx].SetVolumeRate(rate);
				m_AudioList[audioIdx].SetLoop(loop);
				m_AudioList[audioIdx].SetTime(startTime);
				m_AudioList[audioIdx].SetPitch(1.0f);
				m_AudioList[audioIdx].Play(fadeTime);
				return audioIdx;
			}
		}
		return -1;
	}

	// 停止
	public void Stop(int hdl, float fadeTime = 0.0f)
	{
		// Handles outside 0 to count-1, such as -1 from a failed Play, are ignored; the other
		// handle overloads check the same range.
		if(hdl < 0)
		{
			return;
		}
		if(hdl >= m_AudioList.Count)
		{
			return;
		}
		m_AudioList[hdl].Stop(fadeTime);
	}
	public void Stop(string audioName, float fadeTime = 0.0f)
	{
		// Name overloads act on the first channel whose clip has that name, whether or not it is
		// playing.
		int audioIdx = _GetAudioListRgstIdx(audioName);
		if(audioIdx != -1)
		{
			m_AudioList[audioIdx].Stop(fadeTime);
		}
	}
	// 全て停止
	public void StopAll(float fadeTime = 0.0f)
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			m_AudioList[i].Stop(fadeTime);
		}
	}
	// 全てのストリーミング再生を停止（BGM等）
	public void StopStreamingAudio(float fadeTime = 0.0f)
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			if(m_AudioList[i].isStreamingAudio == false)
			{
				continue;
			}

			m_AudioList[i].Stop(fadeTime);
		}
	}
	public void StopAllBGM(float fadeTime = 0.0f)
	{
		StopStreamingAudio(fadeTime);
	}
	

	// 一時停止
	public void Pause(int hdl)
	{
		if(hdl < 0)
		{
			return;
		}
		if(hdl >= m_AudioList.Count)
		{
			return;
		}
		m_AudioList[hdl].Pause();
	}
	public void Pause(string audioName)
	{
		int audioIdx = _GetAudioListRgstIdx(audioName);
		if(audioIdx != -1)
		{
			m_AudioList[audioIdx].Pause();
		}
	}
	// 全て一時停止
	public void PauseAll()
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			m_AudioList[i].Pause();
		}
	}


	// 再開
	public void Replay(int hdl)
	{
		// Unlike the name overloads, this one does not check mute.
		if( hdl < 0 )
		{
			return;
		}
		if(hdl >= m_AudioList.Count)
		{
			return;
		}
		m_AudioList[hdl].Replay();
	}
	public void Replay(string audioName)
	{
		if(m_Mute)
		{
			return;
		}
		
		int audioIdx = _GetAudioListRgstIdx(audioName);
		if(audioIdx != -1)
		{
			m_AudioList[audioIdx].Replay();
		}
	}
	// 全て再開
	public void ReplayAll()
	{
		if(m_Mute)
		{
			return;
		}
		
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			m_AudioList[i].Replay();
		}
	}

	// 再生中か
	public bool IsPlaying(int hdl)
	{
		if( hdl < 0 )
		{
			return false;
		}
		if(hdl >= m_AudioList.Count)
		{
			return false;
		}
		return m_AudioList[hdl].IsPlaying();
	}
	public bool IsPlaying(string audioName)
	{
		int audioIdx = _GetAudioListRgstIdx(audioName);
		if(audioIdx != -1)
		{
			return m_AudioList[audioIdx].IsPlaying();
		}
		return false;
	}
	// 再生中があるか
	public bool IsPlayingAll()
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			if(m_AudioList[i].IsPlaying())
			{
				return true;
			}
		}
		return false;
	}
	

	// 音量設定
	public void SetVolume(int hdl, float vol)
	{
		// Sets the channel's max volume; the source volume follows on its next Update while
		// playing.
		if(hdl < 0)
		{
			return;
		}
		if(hdl >= m_AudioList.Count)
		{
			return;
		}
		m_AudioList[hdl].SetMaxVolume(vol);
	}
	public void SetVolume(string audioName, float vol)
	{
		int audioIdx = _GetAudioListRgstIdx(audioName);
		if(audioIdx != -1)
		{
			m_AudioList[audioIdx].SetMaxVolume(vol);
		}
	}
	// 音量設定
	public void SetAllVolume(float vol)
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			m_AudioList[i].SetMaxVolume(vol);
		}
	}


	// 音量係数設定
	public void SetVolumeRate(int hdl, float rate)
	{
		if(hdl < 0)
		{
			return;
		}
		if(hdl >= m_AudioList.Count)
		{
			return;
		}
		m_AudioList[hdl].SetVolumeRate(rate);
	}
	public void SetVolumeRate(string audioName, float rate)
	{
		int audioIdx = _GetAudioListRgstIdx(audioName);
		if(audioIdx != -1)
		{
			m_AudioList[audioIdx].SetVolumeRate(rate);
		}
	}
	// 音量係数設定
	public void SetAllVolumeRate(float rate)
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			m_AudioList[i].SetVolumeRate(rate);
		}
	}


	// ピッチ設定
	public void SetPitch(int hdl, float pitch)
	{
		if(hdl < 0)
		{
			return;
		}
		if(hdl >= m_AudioList.Count)
		{
			return;
		}
		m_AudioList[hdl].SetPitch(pitch);
	}


	private int _GetAudioListRgstIdx(string audioName)
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			string clipName = m_AudioList[i].GetAudioClipName();
			// Channels with no clip never match, so a null name returns -1.
			if(clipName != null)
			{
				if(audioName == clipName)
				{
					return i;
				}
			}
		}
		return -1;
	}

	private int _GetAudioListUnusedIdx()
	{
		for (int i = 0; i < m_AudioList.Count; ++i)
		{
			// A channel that is fading out still counts as playing, so it is not reused until the
			// fade ends.
			if(!m_AudioList[i].IsPlaying() && !m_AudioList[i].IsPaused())
			{
				return i;
			}
		}
		return -1;
	}

	private AudioClip _GetAudioClip(string audioName)
	{
		for (int i = 0; i < m_AudioClipList.Count; ++i)
		{
			if(audioName == m_AudioClipList[i].name)
			{
				return m_AudioClipList[i];
			}
		}
		return null;
	}
}
