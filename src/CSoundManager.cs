/*
 * Persistent audio manager. m_BGM holds one AudioSource for music and m_Sound holds a pool of
 * child AudioSources for effects. The on and off methods mute by volume instead of stopping
 * playback and record the flag. Start applies whichever flag values are set when it runs,
 * including ones copied from saved settings by CLodingUIManager. PlaySound takes the first idle
 * source. Loop sounds reuse a source that already holds the clip.
 */
using UnityEngine;

class CSoundManager : MonoBehaviour 
{
    public GameObject m_BGM;
    public GameObject m_Sound;

    public AudioClip[] m_vecBGM;
    public AudioClip[] m_vecSound;
    
    /// <summary>
    /// Start turns these into volume settings.
    /// </summary>
    public bool m_isBGM_On = true;
    public bool m_isSound_On = true;

	void Awake()
    {
        DontDestroyOnLoad( this );
        DontDestroyOnLoad( m_BGM );
        DontDestroyOnLoad( m_Sound );
	}
	
	void Start()
    {
        if ( m_isBGM_On )
        {
            BGM_On();
        }
        else
        {
            BGM_Off();
        }

        if ( m_isSound_On )
        {
            Sound_On();
        }
        else
        {
            Sound_Off();
        }
	}

	void Update()
    {
	}

    public void BGM_On()
    {
        AudioSource source = m_BGM.GetComponent< AudioSource >();
        // BGM is muted by volume, so it keeps playing and advancing while off.
        source.volume = 0.4f;

        m_isBGM_On = true;
    }

    public void BGM_Off()
    {
        AudioSource source = m_BGM.GetComponent< AudioSource >();
        source.volume = 0.0f;

        m_isBGM_On = false;
    }

    public void Sound_On()
    {
        // Passing true includes inactive sources, unlike PlaySound and the loop methods.
        AudioSource[] sources = m_Sound.GetComponentsInChildren< AudioSource >( true );

        // Sets 1.0 on every source, overriding the fVolume of sounds already playing.
        foreach ( AudioSource source in sources )
        {
            source.volume = 1.0f;
        }

        m_isSound_On = true;
    }

    public void Sound_Off()
    {
        AudioSource[] sources = m_Sound.GetComponentsInChildren< AudioSource >( true );

        foreach ( AudioSource source in sources )
        {
            source.volume = 0.0f;
        }

        m_isSound_On = false;
    }
    
    public void PlayBGM( byte bBGM )
    {
        AudioSource source = m_BGM.GetComponent< AudioSource >();

        // Stops the current clip before the clip is swapped.
        if ( source.isPlaying )
        {
            source.Stop();
        }

        // bBGM indexes m_vecBGM, so a value past its end throws.
        source.clip = m_vecBGM[ bBGM ];
        source.Play();
    }

    public void PauseBGM()
    {
        AudioSource source = m_BGM.GetComponent< AudioSource >();

        source.Pause();
    }

    public void ResumeBGM()
    {
        AudioSource source = m_BGM.GetComponent<AudioSource>();

        source.Play();
    }

    public void StopBGM()
    {
        AudioSource source = m_BGM.GetComponent<AudioSource>();
        if ( source.isPlaying )
        {
            source.Stop();
        }
    }

    public void PlaySound( byte bSound, float fTimeOffset = 0f, float fDelayTime = 0.0f, float fVolume = 1f )
    {
        // Only active child sources are searched here.
        AudioSource[] sources = m_Sound.GetComponentsInChildren< AudioSource >();

        foreach ( AudioSource source in sources )
        {
            // The first idle source in child order wins; if all are busy the sound is dropped.
            if ( !source.isPlaying )
            {
                source.clip = m_vecSound[ bSound ];
                source.time = fTimeOffset;
                source.loop = false;
                // With sound off, the effect still plays at volume 0.
                source.volume = ( m_isSound_On ) ? fVolume : 0f;
                // The delay is given in samples and truncated by the cast; if Define.SOUND_SAMPLE
                // were 44100, a 0.5 s delay would give 22050.
                source.Play( ( ulong )( ( float )Define.SOUND_SAMPLE * fDelayTime) );
                
                return;
            }
        }
    }
    
    public void PlayLoopSound( byte bSound )
    {
        AudioSource[] sources = m_Sound.GetComponentsInChildren< AudioSource >();
        
        foreach ( AudioSource source in sources )
        {
            // The first pass reuses a source already holding the clip; a one-shot that is still
            // playing is switched to looping and restarted.
            if ( source.clip == m_vecSound[ bSound ] )
            {
                if ( source.loop && source.isPlaying )
                {
                    // Already looping, so nothing is duplicated.
                    return;
                }

                source.loop = true;
                source.Play();

                return;
            }
        }

        // The second pass takes an idle source; if none is idle, nothing plays.
        foreach ( AudioSource source in sources )
        {
            if ( !source.isPlaying )
            {
                source.clip = m_vecSound[ bSound ];
                source.loop = true;
                source.Play();

                return;
            }
        }
    }

    public void StopLoopSound( byte bSound )
    {
        AudioSource[] sources = m_Sound.GetComponentsInChildren<AudioSource>();

        foreach (AudioSource source in sources)
        {
            // Stops only the first looping source holding this clip.
            if ( source.clip == m_vecSound[ bSound ] && source.loop )
            {
                if ( source.isPlaying )
                {
                    // After Stop the source keeps its clip and loop flag, so PlayLoopSound's first
                    // pass finds it again.
                    source.Stop();
                }

                return;
            }
        }
    } 
}
