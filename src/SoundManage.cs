/*
 * Plays background music and sound effects through two AudioSources found under the object tagged
 * Audio, with clips loaded by name from Resources. Init must run before any play or mute call,
 * since it sets the static sources and fills the clip maps. Mute switches are saved in
 * PlayerPrefs. When the Android side's music setting reports 0 or 1, it overrides and resaves both
 * switches.
 */
using UnityEngine;
using System.Collections.Generic;
public class SoundManage : MonoBehaviour
{
    static AudioSource audioBGM;
    static AudioSource audioSound;
    static Dictionary<string, AudioClip> bgmClip = new Dictionary<string, AudioClip>();
    static Dictionary<string, AudioClip> soundClip = new Dictionary<string, AudioClip>();
    public static void Init()
    {
        Transform trans = GameObject.FindWithTag("Audio").transform;

        audioBGM = trans.Find("BGM").GetComponent<AudioSource>();
        audioSound = trans.Find("Sound").GetComponent<AudioSource>();

        AudioClip[] clips = Resources.LoadAll<AudioClip>("Audio/Sound");
        for (int i = 0; i < clips.Length; i++)
        { 
            // Clip names must be unique within each folder, because Dictionary.Add throws on a
            // repeated key.
            soundClip.Add(clips[i].name, clips[i]);
        }

        clips = Resources.LoadAll<AudioClip>("Audio/BGM");
        for (int i = 0; i < clips.Length; i++)
        { 
            bgmClip.Add(clips[i].name, clips[i]);
        }
      
        audioBGM.mute = DataHelper.LoadInt("BGMMute", 0) == 0 ? false : true;
        audioSound.mute = DataHelper.LoadInt("SoundMute", 0) == 0 ? false : true;

        // Any value other than 0 or 1 keeps the saved mute settings.
        int onoff = AndroidInterface.Instance.isMusicOn();
        if (onoff == 0)
        {
            SetSoundMute(true);
            SetBGMMute(true);
        }
        else if (onoff == 1)
        {
            SetSoundMute(false);
            SetBGMMute(false);
        }
    }

    public static void PlayMain()
    {
        // A missing bgm_0 clip leaves the music as it was.
        if (!bgmClip.ContainsKey("bgm_0"))
            return;
        audioBGM.clip = bgmClip["bgm_0"];
        audioBGM.Play();
    }

    public static void PlayGame()
    {
        audioBGM.clip = bgmClip["bgm_1"];
        audioBGM.Play();
    }

    public static void PlaySound(string name)
    {
        
        if (soundClip.ContainsKey(name))
        {
            audioSound.PlayOneShot(soundClip[name]);
        }
        else
        {
            Debug.Log("no sound clip");
        }
    }

    public static void PlayUISound(string name)
    {
        if (soundClip.ContainsKey(name))
        {
            audioSound.PlayOneShot(soundClip[name]);
        }
        else
        {
            Debug.Log("no sound clip");
        }
    }

    public static void PlaySlogan(string name)
    {
        if (soundClip.ContainsKey(name))
        {
            // Stopping first cuts off every one-shot still playing on the sound source, so the
            // slogan plays alone.
            audioSound.Stop();
            audioSound.PlayOneShot(soundClip[name]);
        }
        else
        {
            Debug.Log("no sound clip");
        }
    }
    public static void SetBGMMute(bool isMute)
    {
        audioBGM.mute = isMute;
        // Saved as 1 for muted, which isBGMEnable reads back as disabled.
        DataHelper.Save("BGMMute", isMute ? 1 : 0);
    }

    // A pause silences the music without touching the saved switch; unpausing gives back what
    // the switch says.
    public static void PauseBGM(bool isPause)
    {
        audioBGM.mute = isPause || !isBGMEnable();
    }

    public static void SetSoundMute(bool isMute)
    {
        audioSound.mute = isMute;
        DataHelper.Save("SoundMute", isMute ? 1 : 0);
    }

    public static void SetVibrate(bool isEnable)
    {
        DataHelper.Save("Vibrate", isEnable ? 1 : 0);
    }

    public static bool isBGMEnable()
    {
        return DataHelper.LoadInt("BGMMute", 0) == 0 ? true : false;
    }

    public static bool isSoundEnable()
    {
        return DataHelper.LoadInt("SoundMute", 0) == 0 ? true : false;
    }

    public static bool isVibrateEnable()
    {
        // Vibration is off unless 1 was saved, unlike the mute keys, where a missing value means
        // enabled.
        return DataHelper.LoadInt("Vibrate", 0) == 1 ? true : false;
    }


}
