/*
 * Keeps this scene on screen for three seconds, then loads MenuScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class loadSc : MonoBehaviour
{
	IEnumerator Start ()
    {
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("MenuScene");
	}
}
