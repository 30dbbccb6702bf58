/*
 * Keeps a single music player across scene loads: the first instance is stored in ms and survives
 * loads, and any later one destroys itself in Awake. StopMusic flips a static mute flag and syncs
 * an active Toggle named musicBtn; the Play methods swap the clip and loop it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class music : MonoBehaviour
{
    public static music ms = null;

    public AudioClip  menums, gamems;
    public AudioSource audioMusic;
    GameObject musicBtn;
    public static bool stopms;

    private void Awake()
    {
        if (ms == null)
        {
            DontDestroyOnLoad(gameObject);
            ms = this;
        }
        else if (ms != this)
        {
            Destroy(gameObject);
        }
    }

    public void StopMusic()
    {
        musicBtn = GameObject.Find("musicBtn");

        // The flag is static, so the mute choice survives scene loads and is re-synced to the
        // button each call.
        stopms = !stopms;

        if (audioMusic != null)
        {
            audioMusic.mute = stopms;
        }

        if (musicBtn)
        {
            musicBtn.GetComponent<Toggle>().isOn = stopms;
        }
    }

    public void StopMS()
    {
        audioMusic.Stop();
    }

    public void PlayMNMusic()
    {
        audioMusic.clip = menums;
        audioMusic.Play();
        audioMusic.loop = true;
    }

    public  void PlayGMMusic()
    {
        audioMusic.clip = gamems;
        audioMusic.Play();
        audioMusic.loop = true;
    }
}
