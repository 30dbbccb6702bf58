/*
 * Runs a two-phase meter minigame: a heart phase on pole1 and pole2, then a like phase on pole3
 * and pole4. In each phase g1 and g2 rise a little every frame. g1 stops at a third of p1 and then
 * waits for button taps, while g2 reaching p2 ends the phase. SwitchLikeness resets both gauges
 * for the like phase, and DoneLikeness passes the final g1 and g2 to
 * controller.control.FinishHotTemp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class hottemp : MonoBehaviour
{
    /// <summary>
    /// Gauge levels, shown as Image fillAmount; p1 and p2 are their targets.
    /// </summary>
    public float g1;
    public float g2;
    public float p1;
    public float p2;
    public GameObject heartdop;
    public GameObject likedrop;
    public GameObject heartBtn;
    public GameObject likeBtn;
    public GameObject pole1;
    public GameObject pole2;
    public GameObject pole3;
    public GameObject pole4;

    GameObject hearticon;
    GameObject likeicon;
    GameObject girlheart;
    GameObject vgirlheart;
    GameObject girllike;
    GameObject vgirllike;
    GameObject finger;
    /// <summary>
    /// Guards that let each button prompt and the final handoff run once: hb and lb mark the heart
    /// and like buttons as shown, and ld marks the like phase as finished.
    /// </summary>
    bool hb;
    bool lb;
    bool hd;
    bool ld;

	void Start ()
    {
        hearticon = transform.GetChild(4).gameObject;
        likeicon = transform.GetChild(5).gameObject;
        GetHotDrops();
	}
	
	void Update ()
    {
		// Growth is per frame, not per second: with p1 = 0.9, g1 stops filling on its own at 0.3
		// after 300 frames, about 5 seconds at 60 fps.
		if(pole1.activeSelf && g1<p1/3)
        {
            g1 = g1 + 0.001f;
            pole1.transform.GetChild(0).GetComponent<Image>().fillAmount = g1;
            if(g1>=p1/3 && !hb)
            {
                ShowHeartButton();
            }
        }

        // g2 advances while pole1 is active and is drawn on pole2. Once g2 reaches p2 this block
        // stops running, so SwitchLikeness starts once per fill.
        if (pole1.activeSelf && g2 < p2)
        {
            g2 = g2 + 0.001f;
            pole2.transform.GetChild(0).GetComponent<Image>().fillAmount = g2;
            if(g2>=p2 && !hd)
            {
                StartCoroutine(SwitchLikeness());
            }
        }

        if (pole3.activeSelf && g1 < p1/3)
        {
            g1 = g1 + 0.001f;
            pole3.transform.GetChild(0).GetComponent<Image>().fillAmount = g1;
            if (g1 >= p1/3 && !lb)
            {
                ShowLikeButton();
            }
        }

        if (pole4.activeSelf && g2 < p2)
        {
            g2 = g2 + 0.001f;
            pole4.transform.GetChild(0).GetComponent<Image>().fillAmount = g2;
            if (g2 >= p2 && !ld)
            {
                StartCoroutine(DoneLikeness());
            }
        }
    }

    /// <summary>
    /// Enables the heart button, hides the heart drop at x = 3.2 until the first tap, and moves a
    /// new finger prompt onto the button over one second.
    /// </summary>
    void ShowHeartButton()
    {
        hb= true;
        heartBtn.GetComponent<Button>().interactable = true;
        girlheart.SetActive(false);
        finger = Instantiate(controller.control.finger);
        LeanTween.move(finger, heartBtn.transform.position, 1);
    }

    void ShowLikeButton()
    {
        lb = true;
        likeBtn.GetComponent<Button>().interactable = true;
        girllike.SetActive(false);
        finger = Instantiate(controller.control.finger);
        LeanTween.move(finger, likeBtn.transform.position, 1);
    }

    /// <summary>
    /// Each tap adds 0.03 when p1 is greater than p2 and 0.008 otherwise, so with p1 = 0.9 the last
    /// 0.6 takes 20 fast taps or 75 slow ones. The button is disabled once g1 reaches p1.
    /// </summary>
    public void HitHeartButton()
    {
        if(p1>p2)
        {
            g1 += 0.03f;
        }
        else
        {
            g1 += 0.008f;
        }

        if (g1 >= p1)
        {
            heartBtn.GetComponent<Button>().interactable = false;
        }
        sound.sd.PlayScoreSd();
        pole1.transform.GetChild(0).GetComponent<Image>().fillAmount = g1;
        if (finger)
            Destroy(finger, 0.5f);
        girlheart.SetActive(true);
    }

    public void HitLikeButton()
    {
        if (p1 > p2)
        {
            g1 += 0.03f;
        }
        else
        {
            g1 += 0.008f;
        }
        if (g1 >= p1)
        {
            likeBtn.GetComponent<Button>().interactable = false;
        }
        sound.sd.PlayScoreSd();
        pole3.transform.GetChild(0).GetComponent<Image>().fillAmount = g1;
        if (finger)
            Destroy(finger, 0.5f);
        girllike.SetActive(true);
    }

    IEnumerator SwitchLikeness()
    {
        if (finger)
            Destroy(finger, 0.5f);

        heartBtn.SetActive(false);
        girlheart.SetActive(false);
        vgirlheart.SetActive(false);
        yield return new WaitForSeconds(2);
        // pole1 is hidden before g1 and g2 are set to zero, so the heart-phase blocks in Update
        // cannot start again on the reset values.
        pole1.SetActive(false);
        pole2.SetActive(false);
        hearticon.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        g1 = 0;
        g2 = 0;
        yield return new WaitForSeconds(1);
        likeicon.SetActive(true);
        pole3.SetActive(true);
        pole4.SetActive(true);
        girllike.SetActive(true);
        vgirllike.SetActive(true);
        likeBtn.SetActive(true);
        likeBtn.GetComponent<Button>().interactable = false;
    }

    IEnumerator DoneLikeness()
    {
        if (finger)
            Destroy(finger, 0.5f);
        ld = true;
        likeBtn.SetActive(false);
        girllike.SetActive(false);
        vgirllike.SetActive(false);
        yield return new WaitForSeconds(2);
        // Reports the final gauge values after a two-second pause.
        controller.control.FinishHotTemp(g1, g2);
    }

    /// <summary>
    /// Spawns a heart drop and a like drop on each side at x = ±3.2, keeping each prefab's y. The
    /// like drops stay hidden until SwitchLikeness shows them.
    /// </summary>
    void GetHotDrops()
    {
        girlheart = Instantiate(heartdop);
        girlheart.transform.position = new Vector2(3.2f, girlheart.transform.position.y);
        vgirlheart = Instantiate(heartdop);
        vgirlheart.transform.position = new Vector2(-3.2f, vgirlheart.transform.position.y);
        girllike = Instantiate(likedrop);
        girllike.transform.position = new Vector2(3.2f, girllike.transform.position.y);
        vgirllike = Instantiate(likedrop);
        vgirllike.transform.position = new Vector2(-3.2f, vgirllike.transform.position.y);
        girllike.SetActive(false);
        vgirllike.SetActive(false);
    }
}
