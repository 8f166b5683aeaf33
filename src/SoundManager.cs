/*
 * Plays music and sound effects by clip name. Each clip is loaded from Resources under "Sounds/",
 * and one AudioSource per name is kept on this GameObject, with separate caches for music and
 * effects. Playback starts only when UserData.Instance.musicOn or soundOn allows it, and the stop
 * methods pause the cached sources. Awake creates the two background music sources and the looping
 * water-drop effect, and Start pauses the water drop so it waits for PlayWaterDrop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    private AudioSource audioIngame;
    private AudioSource audioOutgame;
    private AudioSource audioWaterDrop;
    private Dictionary<string, AudioSource> soundDic;
    private Dictionary<string, AudioSource> musicDic;

    public string soundBackgroundOut = "bg_01";
    public string soundBackgroundIn = "bg_01";

    public string soundWaterDrop = "Water bubbling";

    public string soundPopup = "UI_popup";
    public string soundButton = "UI_Tap next";
    public string soundBack = "UI_Tap back";

    public string soundExplode = "effect_buble_burst";

    public string soundCollectStar = "effect_star collect";
    public string soundCollectStarIngame = "UI_staringame_collect";
    public string soundGetCrown = "effect_crown_1";
    public string soundGet1Star = "effect_star1";
    public string soundGet2Star = "effect_star2";
    public string soundGet3Star = "effect_star3";
    public string soundGetCongrat = "effect_winning cograstulation";
    public string soundLose = "Comedy effect spring 2";
    public string soundWin = "effect_result_1";
    
    public string soundUnlockCategory = "effec_rankup";
    public string soundTrivia = "effect_writing";
    public string soundLoading = "UI_WaterWipe_up_01";

    void Awake() {
        soundDic = new Dictionary<string, AudioSource>();
        musicDic = new Dictionary<string, AudioSource>();

        // With the default names both backgrounds are "bg_01", so they resolve to the same cached
        // source and audioIngame and audioOutgame are one AudioSource.
        audioIngame = PlayMusic(soundBackgroundIn, true, 1, 1);
        audioOutgame = PlayMusic(soundBackgroundOut, true, 1, 1);

        audioWaterDrop = PlaySoundFX(soundWaterDrop, true, 1, 1);
    }

    void Start() {
        StopWaterDrop();
    }

    AudioClip LoadAudioClip(string path) {
        return Resources.Load<AudioClip>("Sounds/" + path);
    }

    /// <summary>
    /// Pauses the menu music and resumes or starts the in-game track; when both share one source,
    /// as with the defaults, the pause is followed at once by Play on that same source.
    /// </summary>
    public void PlaySoundInGame() {
        if (UserData.Instance.musicOn) {

            if (audioOutgame.isPlaying) {
                audioOutgame.Pause();
            }

            if (!audioIngame.isPlaying) {
                audioIngame.Play();
            }
        }
    }

    public void PlaySoundOutGame() {
        if (UserData.Instance.musicOn) {
            if (audioIngame.isPlaying) {
                audioIngame.Pause();
            }

            if (!audioOutgame.isPlaying) {
                audioOutgame.Play();
            }
        }
    }

    /// <summary>
    /// Pitch is applied on every call, so a loop that is already playing changes pitch without
    /// restarting.
    /// </summary>
    public void PlayWaterDrop(float pitch) {
        if (UserData.Instance.soundOn) {
            if (!audioWaterDrop.isPlaying) {
                audioWaterDrop.Play();
            }

            audioWaterDrop.pitch = pitch;
        }
    }

    public void StopWaterDrop() {
        if (audioWaterDrop.isPlaying) {
            audioWaterDrop.Pause();
        }
    }

    /// <summary>
    /// A missing or destroyed cached source is replaced by a new component; the source is cached
    /// even if the clip failed to load, leaving clip null.
    /// </summary>
    AudioSource GetSoundFX(string path) {
        AudioSource source = null;

        if (soundDic.ContainsKey(path)) {
            source = soundDic[path];
        }

        if (source == null) {
            source = this.gameObject.AddComponent<AudioSource>();
            source.clip = LoadAudioClip(path);
            soundDic[path] = source;
        }

        return source;
    }

    AudioSource GetMusic(string path) {
        AudioSource source = null;

        if (musicDic.ContainsKey(path)) {
            source = musicDic[path];
        }

        if (source == null) {
            source = this.gameObject.AddComponent<AudioSource>();
            source.clip = LoadAudioClip(path);
            musicDic[path] = source;
        }

        return source;
    }

    /// <summary>
    /// Volume, loop and pitch are applied even when sound is off. A one-shot restarts on every
    /// call, while a looping source that is already playing keeps going. With a delay, soundOn is
    /// checked at call time, not when DelayPlay fires.
    /// </summary>
    public AudioSource PlaySoundFX(string path, bool isLoop = false, float volume = 1, float pitch = 1, float delay = 0) {
        AudioSource source = GetSoundFX(path);
        source.volume = volume;
        source.loop = isLoop;
        source.pitch = pitch;

        if (UserData.Instance.soundOn && (!source.isPlaying || !isLoop)) {
            if (delay <= 0) {
                source.Play();
            }
            else {
                StartCoroutine(DelayPlay(source, delay));
            }
        }

        return source;
    }

    IEnumerator DelayPlay(AudioSource source, float delay) {
        yield return new WaitForSeconds(delay);
        source.Play();
    }

    /// <summary>
    /// GetSoundFX adds a source for a name not yet cached, so stopping an unknown sound creates an
    /// idle AudioSource.
    /// </summary>
    public void StopSoundFX(string path) {
        AudioSource source = GetSoundFX(path);
        if (source != null && source.isPlaying) {
            source.Pause();
        }
    }

    /// <summary>
    /// Unlike PlaySoundFX, this leaves a source that is already playing untouched, whether it loops
    /// or not.
    /// </summary>
    public AudioSource PlayMusic(string path, bool isLoop = false, float volume = 1, float pitch = 1) {
        AudioSource source = GetMusic(path);
        source.volume = volume;
        source.loop = isLoop;
        source.pitch = pitch;

        // Music start depends on musicOn, as the in-game and menu switches do.
        if (UserData.Instance.musicOn && !source.isPlaying) {
            source.Play();
        }

        return source;
    }

    public void StopMusic(string path) {
        AudioSource source = GetMusic(path);
        if (source != null && source.isPlaying) {
            source.Pause();
        }
    }

    /// <summary>
    /// Walks the effect cache only; music sources live in musicDic and are handled by StopAllMusic.
    /// </summary>
    public void StopAllSoundFX() {
        foreach (string k in soundDic.Keys) {
            AudioSource source = soundDic[k];
            if (source != null && source.isPlaying) {
                source.Pause();
            }
        }
    }

    public void StopAllMusic() {
        foreach (string k in musicDic.Keys) {
            AudioSource source = musicDic[k];
            if (source != null && source.isPlaying) {
                source.Pause();
            }
        }
    }

    public void PlayButtonSound() {
        PlaySoundFX(soundButton);
    }
}
