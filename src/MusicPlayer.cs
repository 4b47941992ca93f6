/*
 * Plays background music that lasts across scenes, using two static AudioSources so that one track
 * can crossfade into the next. Start and the match-over scene run PlayMusic, which lets the first
 * clip finish and then keeps starting SwitchTrackCoroutine to fade over to a randomly chosen
 * different track. The static volume and current-source index are shared with changeMusicVolume,
 * so other code can change the level of whichever source is audible.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicPlayer : MonoBehaviour
{
    public AudioClip[] musicTracks;
    public AudioClip[] winMusicTracks;
    public AudioClip[] defeatMusicTracks;

    private static float _musicVolume;
    /// <summary>
    /// The number of volume steps in one crossfade.
    /// </summary>
    private readonly int _stepSize = 20;
    /// <summary>
    /// The crossfade length in seconds, so each step waits 5 / 20 = 0.25 s.
    /// </summary>
    private readonly float _fadeDuration = 5f;
    private static readonly AudioSource[] _audioSources = new AudioSource[2];
    /// <summary>
    /// The index into musicTracks of the playing track, used so the next pick differs from it.
    /// </summary>
    private static int _currentTrack;
    /// <summary>
    /// The source (0 or 1) that is currently audible. SwitchTrackCoroutine flips it and
    /// changeMusicVolume writes to it.
    /// </summary>
    private static int _currentAudioIndex;

    private void Awake()
    {
        // The object is kept across scene loads, so OnSceneLoaded handles every later scene.
        DontDestroyOnLoad(gameObject);
        _audioSources[0] = gameObject.AddComponent<AudioSource>();
        _audioSources[1] = gameObject.AddComponent<AudioSource>();
        Setup();
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Resets both sources so that source 0 is audible and loaded with a random playlist track, and
    /// source 1 is silent and stopped.
    /// </summary>
    void Setup()
    {
        _musicVolume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 0.7f);
        _audioSources[0].volume = _musicVolume;
        _audioSources[1].volume = 0;
        _audioSources[0].Stop();
        _audioSources[1].Stop();
        _audioSources[0].clip = musicTracks[Random.Range(0, musicTracks.Length)];
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (SceneManager.GetActiveScene().name.Contains("LoadingMenu"))
        {
            // The loading menu ducks the music to 65%, for example 0.7 becomes 0.455. The next
            // other scene reads the saved volume again.
            changeMusicVolume(_musicVolume * 0.65f);
        }
        else
        {
            _musicVolume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 0.7f);

            if (SceneManager.GetActiveScene().name.Equals("MatchOverScene"))
            {
                // Ends any running playlist or fade before the win or defeat track takes over
                // source 0.
                StopAllCoroutines();
                Setup();
                _currentAudioIndex = 0;
                if (PlayerPrefs.GetInt("WON_LAST_BATTLE", 0) == 1)
                {
                    _audioSources[0].clip = winMusicTracks[Random.Range(0, winMusicTracks.Length)];
                }
                else
                {
                    _audioSources[0].clip = defeatMusicTracks[Random.Range(0, defeatMusicTracks.Length)];
                }

                // PlayMusic plays the chosen track, and the playlist goes on once it has ended.
                if (musicTracks.Length > 1)
                {
                    StartCoroutine(PlayMusic());
                }
                else
                {
                    _audioSources[0].Play();
                }
            }
            else
            {
                changeMusicVolume(_musicVolume);
            }
        }
    }

    private void Start()
    {
        // Without at least two tracks nothing is played here, because PlayMusic's pick loop needs
        // a second track to pick.
        if (musicTracks.Length > 1)
        {
            StartCoroutine(PlayMusic());
        }
        else
        {
            Debug.Log("MusicTracks must be > 1.");
        }
    }

    IEnumerator PlayMusic()
    {
        _audioSources[0].Play();

        // The first clip plays through once before any crossfade starts.
        while (_audioSources[0].isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        while (true)
        {
            int newTrack = _currentTrack;
            // Keeps drawing until the index differs from the current track. This only ends when
            // musicTracks holds at least two entries.
            while (newTrack == _currentTrack)
            {
                newTrack = Random.Range(0, musicTracks.Length);
            }

            // SwitchTrackCoroutine sets _currentAudioIndex before its first yield, so the wait
            // below reads the new clip's length.
            StartCoroutine(SwitchTrackCoroutine(newTrack));

            // The next crossfade starts 5 s before the new clip ends. For example, a 180 s clip
            // waits 175 s, and clips shorter than 10 s wait the full 5 s.
            yield return new WaitForSeconds(Mathf.Max(_fadeDuration, _audioSources[_currentAudioIndex].clip.length - _fadeDuration));

            _currentTrack = newTrack;
        }
    }

    IEnumerator SwitchTrackCoroutine(int newTrack)
    {
        // The two sources alternate: whichever is current fades out and the other fades in.
        bool switchAudioSource = _currentAudioIndex != 0;
        int indexToPlay = switchAudioSource ? 0 : 1;
        _currentAudioIndex = indexToPlay;
        int indexToStop = switchAudioSource ? 1 : 0;
        _audioSources[indexToPlay].clip = musicTracks[newTrack];
        float timeInterval = _fadeDuration / _stepSize;
        // At volume 0.7 each step moves both sources by 0.035.
        float volInterval = _musicVolume / _stepSize;
        _audioSources[indexToPlay].Play();

        for (int i = 0; i < _stepSize; i++)
        {
            _audioSources[indexToPlay].volume += volInterval;
            // The fade-in is capped at the target volume.
            _audioSources[indexToPlay].volume = Mathf.Min(_audioSources[indexToPlay].volume, _musicVolume);
            _audioSources[indexToStop].volume -= volInterval;
            yield return new WaitForSeconds(timeInterval);
        }

        _audioSources[indexToStop].Stop();
        // Sets the exact end values so that rounding in the steps leaves no drift.
        _audioSources[indexToPlay].volume = _musicVolume;
        _audioSources[indexToStop].volume = 0;
    }

    /// <summary>
    /// Only the audible source is updated. A source that is fading in uses the new level on its
    /// next step.
    /// </summary>
    public static void changeMusicVolume(float volume)
    {
        _musicVolume = volume;
        _audioSources[_currentAudioIndex].volume = volume;
    }
}
