/*
 * Plays background music on two AudioSources that swap roles after each crossfade, and plays sound
 * effects that are loaded on demand from Resources and cached in SoundBank. Startup must run
 * before any playback: it assigns the active and inactive sources, creates SoundBank, applies the
 * player's mute settings and starts the default track. PlayMusic starts the new clip on the
 * inactive source, then crossfades with iTween value callbacks or switches at once, and
 * FadeComplete swaps the roles. On a mobile pause the active track is silenced, and on resume it
 * fades back in while _appResuming blocks further pause handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu( "Tyrant/Managers/Audio Manager" )]
public class AudioManager : GameManager
{
    public AudioSource musicSource;
    public AudioSource musicSource2;
    public AudioSource soundfxSource;
    public Dictionary<string, AudioClip> SoundBank;
    public AudioClip DefaultSound;

    public float MusicCrossFadeTime = 2.0f;

    public string BGMusic;
    public string BGCombat;
    public string BGBoss;
    public string BGVictory;
    public string BGDefeat;

    /// <summary>
    /// After every completed switch, _activeMusicSource holds the audible track.
    /// _inactiveMusicSource is the one the next track is loaded into.
    /// </summary>
    protected AudioSource _activeMusicSource;   // One of the two music sources that is currently active and playing
    protected AudioSource _inactiveMusicSource; // The other of the two music sources that is currently inactive/stopped

    /// <summary>
    /// True from a resume until FadeResumeComplete runs, so repeated pause events cannot start
    /// overlapping fades.
    /// </summary>
    protected bool _appResuming;

    public bool MusicMuted
    {
        // Reports muted only when both sources are muted. The setter keeps both sources in step,
        // so whichever one is active follows the setting.
        get { return musicSource.mute && musicSource2.mute; }
        set { musicSource.mute = value; musicSource2.mute = value; }
    }

    public bool SoundMuted
    {
        get { return soundfxSource.mute; }
        set { soundfxSource.mute = value; }
    }

    #region GameManager overrides

    public override void Startup()
    {
        _activeMusicSource = musicSource;
        _inactiveMusicSource = musicSource2;

        SoundBank = new Dictionary<string, AudioClip>();

        _status = TManagerStatus.Started;

        // This call must follow the status change, because OnPlayerSettingUpdated returns early
        // unless the status is Started.
        OnPlayerSettingUpdated();
        PlayDefaultMusic();
    }

    // Listen for events
    private void OnEnable()
    {
        // The event can arrive before Startup. The status check in the handler ignores it in that
        // case.
        Messenger.AddListener( "PLAYER_SETTING_UPDATED", OnPlayerSettingUpdated );
    }

    // Stop listening for events
    private void OnDisable()
    {
        Messenger.RemoveListener( "PLAYER_SETTING_UPDATED", OnPlayerSettingUpdated );
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    #endregion

    /// <summary>
    /// When player updates sound or music settings, apply them.
    /// </summary>
    private void OnPlayerSettingUpdated()
    {
        if( _status != TManagerStatus.Started ) return;

        SoundMuted = !Managers.Player.SoundSetting;
        MusicMuted = !Managers.Player.MusicSetting;
    }

    /// <summary>
    /// Fires only on mobile.
    /// </summary>
    private void OnApplicationPause( bool paused )
    {
        // Pause events are ignored during a resume fade, and also before Startup has assigned a
        // source.
        if( _appResuming || _activeMusicSource == null ) return;

        if( paused )
        {
            _activeMusicSource.volume = 0f;
        }
        else
        {
            _appResuming = true;
            DoResumeFade();
        }
    }

    private void DoResumeFade()
    {
        if( _activeMusicSource == null )
        {
            _appResuming = false;
            return;
        }

        _activeMusicSource.volume = 0f;

        // With the defaults, volume stays at 0 for the 1.8 s delay, jumps to 0.1, then reaches 1
        // after MusicCrossFadeTime (2 s), about 3.8 s after resume.
        Hashtable parametros = new Hashtable();
        parametros.Add( "from", 0.1f );
        parametros.Add( "to", 1f );
        parametros.Add( "delay", 1.8f );
        parametros.Add( "time", MusicCrossFadeTime );
        // iTween finds these callbacks by method name on this GameObject, so renaming the methods
        // breaks them without a compile error.
        parametros.Add( "onupdate", "FadeResumeCallBack" );
        parametros.Add( "oncomplete", "FadeResumeComplete" );

        iTween.ValueTo( gameObject, parametros );
    }

    private void FadeResumeCallBack( float newValue )
    {
        _activeMusicSource.volume = newValue;
    }

    private void FadeResumeComplete()
    {
        _appResuming = false;
    }

    public void MuteAll()
    {
        MusicMuted = true;
        SoundMuted = true;
    }

    public void PlayBossMusic()     { PlayMusic( BGBoss ); }
    public void PlayCombatMusic()   { PlayMusic( BGCombat ); }
    public void PlayDefaultMusic()  { PlayMusic( BGMusic ); }
    public void PlayVictoryMusic()  { PlayMusic( BGVictory ); }
    public void PlayDefeatMusic()   { PlayMusic( BGDefeat ); }

    public void PlayMusic( string clipname )
    {
        PlayMusic( Resources.Load( "Audio/Music/" + clipname ) as AudioClip );
    }

    public void PlayMusic( AudioClip clip )
    {
        if( musicSource == null )
        {
            Debug.LogError( "music source not set" );
            return;
        }

        // The check covers both sources, so neither the current track nor a clip still fading in
        // on the inactive source is restarted.
        if( ( _activeMusicSource.clip == clip && _activeMusicSource.isPlaying ) || ( _inactiveMusicSource.clip == clip && _inactiveMusicSource.isPlaying ) )
        {
            Debug.Log( "Cannot play music " + clip.name + " because it is already playing." );
            return;
        }

        _inactiveMusicSource.clip = clip;
        _inactiveMusicSource.Play();
        // When nothing was playing, FadeCallBack(1) sets the new source to full volume and the old
        // one to silent, and FadeComplete swaps at once.
        if( _activeMusicSource.isPlaying )
        {
            DoFade();
        }
        else
        {
            FadeCallBack( 1.0f );
            FadeComplete();
        }
    }

    public void DoFade()
    {
        Debug.Log( "Fading music out" );
        // iTween starts at 0.1, so the first update gives new 0.1 and old 0.9. At 0.4 the split is
        // 0.4 and 0.6, and the two volumes always sum to 1.
        _inactiveMusicSource.volume = 0f;
        Hashtable parametros = new Hashtable();
        parametros.Add( "from", 0.1f );
        parametros.Add( "to", 1.0f );
        parametros.Add( "time", MusicCrossFadeTime );
        parametros.Add( "onupdate", "FadeCallBack" );
        parametros.Add( "oncomplete", "FadeComplete" );

        iTween.ValueTo( gameObject, parametros );
    }

    private void FadeCallBack( float newValue )
    {
        _inactiveMusicSource.volume = newValue;
        _activeMusicSource.volume = 1.0f - newValue;
    }

    private void FadeComplete()
    {
        // The old source is stopped before the swap, so it is idle when reused for the next track.
        _activeMusicSource.Stop();

        AudioSource temp = _inactiveMusicSource;
        _inactiveMusicSource = _activeMusicSource;
        _activeMusicSource = temp;
    }

    public void StopMusic()
    {
        _activeMusicSource.Stop();
    }

    public void PauseMusic()
    {
        _activeMusicSource.Pause();
    }

    public void PlaySound( AudioClip clip ) { PlaySound( clip, true ); }

    public void PlaySound( AudioClip clip, bool playDefault )
    {
        // When muted, nothing plays, not even DefaultSound.
        if( SoundMuted ) return;

        if( clip == null )
        {
            if( playDefault )
            {
                PlaySoundDefault();
            }
        }

        // The dedicated source is used only when idle, and only that source can be stopped by
        // StopSound. Otherwise PlayClipAtPoint plays an overlapping copy at the source's position
        // and volume.
        if( soundfxSource != null && !soundfxSource.isPlaying )
        {
            soundfxSource.clip = clip;
            soundfxSource.Play();
        }
        else if( clip != null )
        {
            AudioSource.PlayClipAtPoint( clip, soundfxSource.transform.position, soundfxSource.volume );
        }
    }

    public void PlaySound( string clipName ) { PlaySound( clipName, true ); }

    public void PlaySound( string clipName, bool playDefault )
    {
        AudioClip clip = GetSound( clipName );
        if( clip != null ) PlaySound( clip );
        else if( playDefault ) PlaySoundDefault();
    }

    public AudioClip GetSound( string clipName )
    {
        // Returns null for an empty name, or before Startup has created SoundBank.
        if( clipName == string.Empty || SoundBank == null ) return null;

        AudioClip NewClip = null;

        if( SoundBank.ContainsKey( clipName ) )
        {
            NewClip = SoundBank[ clipName ];
        }
        else
        {
            // For example, "UI/cardbabies_button_tap" loads "Audio/UI/cardbabies_button_tap".
            AudioClip clip = Resources.Load<AudioClip>( "Audio/" + clipName );
            if( clip == null )
            {
                Debug.Log( "Missing sound: " + clipName );
                return null;
            }

            // Only successful loads are cached. A missing name repeats Resources.Load and logs
            // again on every call.
            NewClip = Instantiate( clip ) as AudioClip;
            SoundBank[ clipName ] = NewClip;
        }

        return NewClip;
    }

    public void PlaySoundDefault()
    {
        // DefaultSound is non-null when passed on, so PlaySound cannot loop back into this method.
        if( DefaultSound == null ) return;

        PlaySound( DefaultSound );
    }

    public void StopSound( string clipName )
    {
        // StopSound only stops the dedicated source, and only when its clip is the cached instance
        // for clipName.
        if( !soundfxSource.isPlaying ) return;

        if( SoundBank.ContainsKey( clipName ) && soundfxSource.clip == SoundBank[ clipName ] )
        {
            soundfxSource.Stop();
        }
    }
}
