/*
 * Plays the short pre-level dialogue. After a second it picks one of three line pairs, then shows
 * the rival's bubble with the avatar set by map, enables the start button, and two seconds later
 * shows the player's reply. The button calls StartLevel on cam's map component with lv.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class mapChatSC : MonoBehaviour
{
    public Sprite avatar;
    public int lv;

    public GameObject cam;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        string npc = string.Empty;
        string local = string.Empty;

        // The second branch draws a new random value, so the odds are 30%, then 0.7 × 0.3 = 21%,
        // and the remaining 49% for the last pair.
        if(Random.value < 0.3f)
        {
            npc = "Glad to hear that you join the show tonight. But i think the show is mine!";
            local = "We'll see about that. But i think i'll enjoy the show no matter what!";
        }
        else if(Random.value > 0.7f)
        {
            npc = "The show is not for any girl. Vedette is for the best. I think that's me.";
            local = "I heard you're one of the best. But i think i'm not that any girl!"; 
        }
        else
        {
            npc = "Joining the show is not mean you're the Queen. The only Queen is me.";
            local = "Let's see. Don't say it so soon when things haven't happened yet";
        }

        yield return new WaitForSeconds(2f);

        sound.sd.PlayClick();

        transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        // avatar and lv are read only after the first waits, by which time map has set them right
        // after activating this object.
        transform.GetChild(1).GetChild(0).GetChild(1).GetComponent<Image>().sprite = avatar;
        transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = npc;

        transform.GetChild(2).gameObject.SetActive(true);
        transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            sound.sd.PlayClick();
            cam.GetComponent<map>().StartLevel(lv);
        });

        yield return new WaitForSeconds(2f);

        sound.sd.PlayClick();

        transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
        transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = local;

        yield return new WaitForSeconds(3f);
    }
}
