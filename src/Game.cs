/*
 * Central game controller that keeps a static instance, shows one screen at a time and plays sound
 * effects through one AudioSource. Awake registers the instance and calls OnAwake on every listed
 * screen; Start caches the AudioSource, hides all screens and requests the start screen.
 * SetNextScreen records the target and closes the active screen, and OnScreenClosed swaps in the
 * target only when the closing screen is the current one. Static members read instance and the
 * cached audioSource, so they assume Awake and Start have run.
 */
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Inspector toggle: when set, the next Update clears it and deletes all PlayerPrefs once.
    /// </summary>
    public bool ResetPlayerPrefs = false;
    /// <summary>
    /// Screens searched by id in SetNextScreen; if ids are duplicated, the first in list order
    /// wins.
    /// </summary>
    public List<IScreen> screens;
    public GameObject ConstantUI;   
    static public AtmoPlayer atmoPlayer { get; protected set; }
    static public bool paused { get; set; }

    //Sound clips

    [Header("Allgemeine Audio Clips")]
    public AudioClip sndButton; // 0
    public AudioClip sndDice;//1
    public AudioClip sndTimeout1;//2
    public AudioClip sndTimeout2;//3   
    public AudioClip jingle;// 5




    [Header("SoloGame Audio Clips")]

    public AudioClip pzzlComplt;
    public AudioClip gemPlace;
    public AudioClip tileRotate;
    public AudioClip tileFlip;
    public AudioClip tilePlace;
    public AudioClip timeRunOut;
    public AudioClip countDown;
    public AudioClip timeBonus;
    public AudioClip taPoints;
    public AudioClip LvlLost;
    public AudioClip perfectLvlComplete;
    public AudioClip AchievementSound;
    public AudioClip[] lvlsSwipeSounds;
    public AudioClip[]lvlStartSounds;




    public static bool soundOn = true;

    public static Game instance;
    /// <summary>
    /// Currently shown screen; null until the first OnScreenClosed(null) call, which is made
    /// through Start.
    /// </summary>
    public static IScreen actScreen { get; private set; }
    public static IScreen nextScreen { get; private set; }
    AudioSource audioSource;

    public void Awake()
    {
        instance = this;
        DG.Tweening.DOTween.Init(false, true, DG.Tweening.LogBehaviour.ErrorsOnly);

        // Keeps the object named global alive across scene loads.
        DontDestroyOnLoad(GameObject.Find("global"));
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Every screen gets OnAwake here, before Start deactivates them all.
        for (int i = 0; i < instance.screens.Count; i++)
        {
            screens[i].OnAwake();
        }
    }

    public void Start()
    {
        // Cached for PlaySound and StopSounds, which throw a null reference exception if called
        // before Start.
        audioSource = GetAudio();
        ConstantUI.SetActive(true);

        for (int i = 0; i < instance.screens.Count; i++)
        {
            instance.screens[i].gameObject.SetActive(false);
        }
        SetNextScreen(ScreenID.start);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Return();
        if (ResetPlayerPrefs)
        {
            ResetPlayerPrefs = false;
            PlayerPrefs.DeleteAll();
        }
    }

    public static AudioSource GetAudio()
    {
        return instance.GetComponent<AudioSource>();
    }

    public static void StopSounds()
    {
        instance.audioSource.Stop();
    }

    public static void PlaySound(SoundType _type)
    {
        // Nothing plays when sound effects are disabled in GameState, whatever the type.
        if (!GameState.SFXEnabled)
            return;
        int a = 0;
        // SoundType.jingle and SoundType.music have no case here, so they play nothing.
        switch (_type)
        {
            case SoundType.button:
                instance.audioSource.PlayOneShot(instance.sndButton);
                break;
            case SoundType.dice:
                instance.audioSource.PlayOneShot(instance.sndDice);
                break;
            case SoundType.timeout1:
                instance.audioSource.PlayOneShot(instance.sndTimeout1);
                break;
            case SoundType.timeout2:
                instance.audioSource.PlayOneShot(instance.sndTimeout2);
                break;
            case SoundType.timeStart:
                // Random.Range with int arguments excludes the max, so with three clips the index
                // is 0, 1 or 2.
                a = Random.Range(0, instance.lvlStartSounds.Length);
                instance.audioSource.PlayOneShot(instance.lvlStartSounds[a]);
                break;
            case SoundType.lvlSelectionSwipe:
                 a = Random.Range(0, instance.lvlsSwipeSounds.Length);
                instance.audioSource.PlayOneShot(instance.lvlsSwipeSounds[a]);
                break;
            case SoundType.puzzleCompletion:
                instance.audioSource.PlayOneShot(instance.pzzlComplt);
                break;
            case SoundType.gem:
                instance.audioSource.PlayOneShot(instance.gemPlace);
                break;
            case SoundType.tileRotate:
                instance.audioSource.PlayOneShot(instance.tileRotate);
                break;
            case SoundType.tileFlip:
                instance.audioSource.PlayOneShot(instance.tileFlip);
                break;
            case SoundType.tilePlace:
                instance.audioSource.PlayOneShot(instance.tilePlace);
                break;
            case SoundType.timeRunningOut:
                instance.audioSource.PlayOneShot(instance.timeRunOut);
                break;

            case SoundType.countDown:
                instance.audioSource.PlayOneShot(instance.countDown);
                break;
            case SoundType.timeBonus:
                instance.audioSource.PlayOneShot(instance.timeBonus);
                break;
            case SoundType.taPoints:
                instance.audioSource.PlayOneShot(instance.taPoints);
                break;
            case SoundType.levelLost:
                instance.audioSource.PlayOneShot(instance.LvlLost);
                break;
            case SoundType.perfectLvlComplete:
                instance.audioSource.PlayOneShot(instance.perfectLvlComplete);
                break;
            case SoundType.AchievementSound:
                instance.audioSource.PlayOneShot(instance.AchievementSound);
                break;
        }
    }

    public void Return()
    {
        // Escape does nothing until a screen is active; otherwise the active screen handles the
        // back action and the button sound follows.
        if (actScreen != null)
        {
            actScreen.Return();
            PlaySound(SoundType.button);
        }
    }

    public static void SetNextScreen(ScreenID _id)
    {
        for (int i = 0; i < instance.screens.Count; i++)
        {
            if (instance.screens[i].id == _id)
            {
                nextScreen = instance.screens[i];
                // With a screen showing, only Close is called here; nextScreen becomes active once
                // OnScreenClosed is called with that screen.
                if (actScreen != null)
                {
                    actScreen.Close();
                }
                else
                {
                    // With nothing showing, passing null matches the null actScreen and shows
                    // nextScreen at once, as on the first call from Start.
                    OnScreenClosed(null);
                }
                return;
            }
        }
        // An unknown id only logs; nextScreen and actScreen stay unchanged.
        Debug.LogError("SetNextScreen: Screen " + _id.ToString() + " not found!");
    }

    public static void OnScreenClosed(IScreen _screen)
    {
        // Calls for a screen that is not the current one are ignored, so only the active screen's
        // close triggers the switch.
        if (actScreen == _screen)
        {
            actScreen = nextScreen;
            nextScreen.Show();
        }
    }

    public void OnGenericButtonClicked()
    {
        PlaySound(SoundType.button);
    }
}
