/*
 * Plays the intro conversation on timers: two bubbles appear, hide, and reappear with new lines,
 * and the play button shows 22 seconds after start (2 + 4 + 5 + 2 + 4 + 5). LoadMap then shows the
 * transition, stops the music and loads GameScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class promo : MonoBehaviour
{
    public GameObject chatter, girltalk, playPm;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(2f);
        sound.sd.PlayClick();

        chatter.SetActive(true);

        yield return new WaitForSeconds(4f);
        sound.sd.PlayClick();

        girltalk.SetActive(true);

        yield return new WaitForSeconds(5f);

        chatter.SetActive(false);
        girltalk.SetActive(false);

        yield return new WaitForSeconds(2f);
        sound.sd.PlayClick();

        chatter.SetActive(true);
        // The second exchange reuses the same two bubbles, only replacing their text.
        chatter.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text =
            "I wish you can become the queen of the show. But there are other girls!";

        yield return new WaitForSeconds(4f);
        sound.sd.PlayClick();

        girltalk.SetActive(true);
        girltalk.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text =
            "Yes, i know. But i think i'll become the best one. See you tonight!";

        yield return new WaitForSeconds(5f);

        playPm.SetActive(true);
    }

    public void LoadMap()
    {
        sound.sd.PlayClick();
        StartCoroutine(StartMap());
    }

    IEnumerator StartMap()
    {
        yield return new WaitForSeconds(.5f);

        controller.control.PlayTransit();

        yield return new WaitForSeconds(2f);

        music.ms.StopMS();

        SceneManager.LoadScene("GameScene");
    }
}
