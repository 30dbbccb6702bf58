/*
 * Plays a short end-of-show exchange. FinalChat starts a win or a lose coroutine, which picks one
 * of three line pairs and reveals an NPC bubble and then a reply bubble after timed delays.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class finalChat : MonoBehaviour
{
    /// <summary>
    /// Pass true for the win dialogue and false for the lose one; calling again while one is
    /// running starts a second coroutine on the same bubbles.
    /// </summary>
    public void FinalChat(bool w)
    {
        if (w)
            StartCoroutine(Winchat());
        else
            StartCoroutine(Losechat());
    }

    IEnumerator Winchat()
    {
        yield return new WaitForSeconds(1);

        string npc = string.Empty;
        string local = string.Empty;

        // Random.value is drawn twice, so the first pair comes up about 30% of the time, the
        // second about 0.7 × 0.3 = 21%, and the third the remaining 49%.
        if (Random.value < 0.3f)
        {
            npc = "You're the most beautiful girl tonight, babe. The show is better with you.";
            local = "Thanks for giving me a chance to join your show. Call me if you need me!";
        }
        else if (Random.value > 0.7f)
        {
            npc = "Wonderful performance tonight, sweety. Great to have you in my show!";
            local = "Thank you. I've just done my job! I hope i'll do better next time.";
        }
        else
        {
            npc = "You have a excellent night, honey. Thanks for being on stage tonight!";
            local = "Thanks, boss. It's just my duty. See you next time!";
        }

        // Two seconds after FinalChat, the NPC bubble under child 1 appears together with child 2;
        // the reply bubble under child 1 follows two seconds later.
        yield return new WaitForSeconds(1);
        sound.sd.PlayClick();
        transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = npc;
        transform.GetChild(2).gameObject.SetActive(true);

        yield return new WaitForSeconds(2);
        sound.sd.PlayClick();
        transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
        transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = local;
    }

    IEnumerator Losechat()
    {
        yield return new WaitForSeconds(1);

        string npc = string.Empty;
        string local = string.Empty;

        if (Random.value < 0.3f)
        {
            npc = "Good job tonight, sweety. I hope you don't lose confident after the show.";
            local = "No, I don't. I'll do better next time. I'll show you.";
        }
        else if (Random.value > 0.7f)
        {
            npc = "You're amazing tonight, babe. But there are other girls, they are great too!";
            local = "Thanks. I know I'm not the one tonight. But I'll be the one next time.";
        }
        else
        {
            npc = "Thanks for joining my show tonight, honey. I hope you'll come back next time.";
            local = "Off course, boss. Call me next time. I'll come back and win the show.";
        }

        yield return new WaitForSeconds(1);
        sound.sd.PlayClick();
        transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = npc;
        // The lose path shows child 3 where the win path shows child 2; the timing and bubbles are
        // otherwise the same as in Winchat.
        transform.GetChild(3).gameObject.SetActive(true);

        yield return new WaitForSeconds(2);
        sound.sd.PlayClick();
        transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
        transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = local;
    }
}
