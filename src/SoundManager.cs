/*
 * Plays music and effects from one object kept across scenes; the first instance stays and later
 * copies remove themselves. The "SoundOn" and "MusicOn" prefs mean playing at 0 and muted at any
 * other value.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    [SerializeField] private AudioSource _music, _effects;
    [SerializeField] private AudioClip _click, _brick, _bomb, _bonus, _buy, _buyBoost, _star1, _star2, _star3;

    private void Awake()
    {
        if (Instance != null)
        {
            // Destroyed at once, so the copy's Start never runs and never restarts the music.
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    private void Start()
    {
        _effects.mute = PlayerPrefs.GetInt("SoundOn") != 0;
        _music.mute = PlayerPrefs.GetInt("MusicOn") != 0;
        _music.Play();
    }

    public void PlaySound() { Play(_click); }
    public void BrickSound() { Play(_brick); }
    public void BombSound() { Play(_bomb); }
    public void BonusSound() { Play(_bonus); }
    public void PlayBuySound() { Play(_buy); }
    public void PlayBuyBoost() { Play(_buyBoost); }
    public void PlayStar1() { Play(_star1); }
    public void PlayStar2() { Play(_star2); }
    public void PlayStar3() { Play(_star3); }

    private void Play(AudioClip clip)
    {
        if (PlayerPrefs.GetInt("SoundOn") == 0)
        {
            _effects.PlayOneShot(clip);
        }
    }

    public bool SoundOnOff()
    {
        return Switch("SoundOn", _effects);
    }

    public bool MusicOnOff()
    {
        return Switch("MusicOn", _music);
    }

    private bool Switch(string key, AudioSource source)
    {
        bool on = PlayerPrefs.GetInt(key) != 0;
        PlayerPrefs.SetInt(key, on ? 0 : 1);
        // With SoundOn at 1 (muted), on is true: the pref becomes 0, the source is unmuted, and
        // the method returns true, meaning it now plays.
        source.mute = !on;
        return on;
    }
}
