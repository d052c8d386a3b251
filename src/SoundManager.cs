/*
 * Keeps one SoundManager alive across scenes and plays soundList clips by index. Awake destroys
 * later copies, caches its own AudioSource (adding one if absent) and the BgMusic child's, and
 * applies the saved volumes, so Instance is null until it runs. The enum overloads just cast to
 * that index, and out-of-range indexes play nothing.
 */
using UnityEngine;

/// <summary>
/// Persistent sound player: one list of clips, played by index on the own source, and the
/// "BgMusic" child for music. Volumes are saved as "SoundVolume" and "MusicVolume".
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Inside this class the name Sound means this nested enum, not the top-level Sound.
    /// </summary>
    public enum Sound
    {
        button = 17,
        buff = 21
    }

    private static SoundManager _instance;
    public AudioClip[] soundList;
    private AudioSource soundSource;
    private AudioSource bgMusic;

    public static SoundManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // A later copy destroys itself so the first instance keeps playing.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        soundSource = GetComponent<AudioSource>();
        if (soundSource == null)
        {
            soundSource = gameObject.AddComponent<AudioSource>();
        }
        // Throws if there is no BgMusic child, since Find then returns null.
        bgMusic = transform.Find("BgMusic").GetComponent<AudioSource>();
        soundSource.volume = PlayerPrefs.GetFloat("SoundVolume", 1);
        bgMusic.volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
    }

    public void PlaySound(int index, AudioSource source = null)
    {
        // 越界的序号不播放
        if (index < 0 || index >= soundList.Length)
        {
            return;
        }
        AudioSource s = source != null ? source : soundSource;
        // The volume scale multiplies the source's own volume, so on the own source the saved
        // level counts twice: 0.5 plays at 0.25.
        s.PlayOneShot(soundList[index], soundSource.volume);
    }

    public void PlaySound(SOUNDDATAENUM sound, AudioSource source = null)
    {
        PlaySound((int)sound, source);
    }

    public void PlaySound(MusicSounds sound, AudioSource source = null)
    {
        PlaySound((int)sound, source);
    }

    public void PlayMusic(int index, bool loop)
    {
        if (index < 0 || index >= soundList.Length)
        {
            return;
        }
        bgMusic.clip = soundList[index];
        bgMusic.loop = loop;
        bgMusic.Play();
    }

    public void ChangeMusicVolume(float volume)
    {
        bgMusic.volume = volume;
        PlayerPrefs.SetFloat("MusicVolume", volume);
    }

    public void ChangeSoundVolume(float volume)
    {
        soundSource.volume = volume;
        PlayerPrefs.SetFloat("SoundVolume", volume);
    }
}
