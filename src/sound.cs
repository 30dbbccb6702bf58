/*
 * Keeps a single audio player alive across scene loads and exposes it as the static sd. Later
 * copies are destroyed in Awake. Each Play method fires one clip as a one-shot on audioSound.
 * StopSound flips the static stopsd flag, mutes or unmutes the source to match, and syncs a
 * "soundBtn" toggle if the current scene has one.
 */
using UnityEngine;

public class sound : MonoBehaviour
{
    public AudioClip click, transit, scoresd, coinsd, boardsd, winsd, selectsd, wowsd, cheersd, textsd;
    public AudioSource audioSound;
    GameObject soundBtn;

    public static sound sd = null; 
    public static bool stopsd = false;

    void Awake()
    {
        // The first instance survives scene loads. Any later copy, such as one from a reloaded
        // scene, destroys its own GameObject so sd keeps pointing at the first.
        if (sd == null)
        {
            DontDestroyOnLoad(gameObject);
            sd = this;
        }
        else if (sd != this)
        {
            Destroy(gameObject);
        }
    }

    public void StopSound() {
        // The toggle is looked up by name on every call, so the one found is in whichever scene is
        // loaded at that moment.
        soundBtn = GameObject.Find("soundBtn");

        stopsd = !stopsd;

        PlayClick();

        if (audioSound != null) {
            audioSound.mute = stopsd;
        }

        // Unity's bool conversion on a GameObject is false when Find returned nothing, so scenes
        // without the toggle skip this step.
        if (soundBtn) {
            soundBtn.GetComponent<UnityEngine.UI.Toggle>().isOn = stopsd;
        }
    }

    public void PlayClick() {
        audioSound.PlayOneShot(click);
    }

    public void PlayTransitSd() {
        audioSound.PlayOneShot(transit);
    }

    public void PlayScoreSd() {
        audioSound.PlayOneShot(scoresd);
    }

    public void PlayCoinSd() {
        audioSound.PlayOneShot(coinsd);
    }

    public void PlayBoardSd() {
        audioSound.PlayOneShot(boardsd);
    }

    public void PlaySelectSd() {
        audioSound.PlayOneShot(selectsd);
    }

    public void PlayWinSd() {
        audioSound.PlayOneShot(winsd);
    }

    public void PlayWowSd() {
        audioSound.PlayOneShot(wowsd);
    }

    public void PlayTextSd() {
        audioSound.PlayOneShot(textsd);
    }

    public void PlayCheerSd() {
        audioSound.PlayOneShot(cheersd);
    }

}
