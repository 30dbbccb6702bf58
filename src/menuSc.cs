/*
 * Runs the main menu. It starts the menu music and toggles the exit panel on Escape through
 * setBtn. On play it shows the transition, then 2.5 seconds later loads PromoScene for a player
 * with no saved levels or MapScene otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class menuSc : MonoBehaviour
{
    public GameObject setBtn;

    void Start()
    {
        music.ms.PlayMNMusic();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowExitUI();
        }
    }

    void ShowExitUI()
    {
        this.setBtn.GetComponent<setBtn>().ShowExitUI();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void PlayGame()
    {
        sound.sd.PlayClick();

        StartCoroutine(StartGame());
    }

    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(0.5f);

        controller.control.PlayTransit();

        yield return new WaitForSeconds(2f);

        if (!PlayerPrefs.HasKey("levels"))
        {
            SceneManager.LoadScene("PromoScene");
        }
        else
        {
            SceneManager.LoadScene("MapScene");
        }
    }


}
