/*
 * Drives the level map scene. Start builds 47 level buttons in a row, marks the unlocked ones from
 * saved progress, places the marker and camera, and shows any pending win reward. Tapping an
 * unlocked level runs MapChats or InfiniteMapChats, which move the marker, save its position and
 * open the chat panel; the chat's button later calls StartLevel to load the game scene. Update
 * lets the player drag the camera sideways while no overlay is open, and keeps it clamped. The
 * chosen flag is shared by all level buttons and is never cleared here, so only one level can be
 * picked per scene load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using TMPro;

public class map : MonoBehaviour
{
    public GameObject maplevels, Map, spot, ticketBtn, ticketicon, ticketBox, mapChat, RewardUI, maptransit;
    public Vector3 minCamPos, maxCamPos;
    public List<GameObject> maps;
    /// <summary>
    /// pos accumulates the horizontal offset while Start lays out the levels; SmoothTimeX is the
    /// lerp factor for the one-time camera snap in Update.
    /// </summary>
    public float speed = 2.0f, SmoothTimeX = 1f, pos;
    public Sprite[] mapBtnSp, chatterSp;

    /// <summary>
    /// Screen point at press, screen point while held, and camera position at press; LeftMouseDrag
    /// combines them into target_position.
    /// </summary>
    Vector3 hit_position = Vector3.zero;
    Vector3 current_position = Vector3.zero;
    Vector3 camera_position = Vector3.zero;
    /// <summary>
    /// fixcam requests one camera snap to the marker, flag keeps the camera easing toward
    /// target_position after the finger lifts, and chosen blocks further level taps once one is
    /// picked.
    /// </summary>
    bool fixcam, flag, chosen;
    Vector3 target_position;
    List<int> lvlist = new List<int>();
    int[] levels;
    int lastmax, newmax;
    string gameId = string.Empty;
   
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        // Creates levels 1 to 47. pos grows by 90 before each copy, so level 1 sits 90 units right
        // of the prefab's own x and each next level 90 further, the same step MoveSpot uses.
        for (int i = 1; i < 48; i++)
        {
            pos += 90;
            GameObject inst = Instantiate(Map, maplevels.transform);
            inst.name = i.ToString();
            inst.transform.localPosition = new Vector2(inst.transform.localPosition.x + pos, inst.transform.localPosition.y);
            maps.Add(inst);
        }

        List<GameObject> unlocked = new List<GameObject>();
        

        // The saved array's length, not its contents, decides how many levels are unlocked: a
        // five-element array unlocks maps[0] to maps[4], that is levels 1 to 5. Without saved data
        // only level 1 is open.
        if (PlayerPrefs.HasKey("levels"))
        {
            levels = PlayerPrefsX.GetIntArray("levels");
            for (int i = 0; i < levels.Length; i++)
            {
                unlocked.Add(maps[i]);
            }
        }
        else
        {
            unlocked.Add(maps[0]);
        }

        yield return new WaitForEndOfFrame();

        // lvlist holds 0..unlocked.Count-1, so lvlist.Max()+1 is the number of the last unlocked
        // level; with three unlocked it is 2, marking level 3.
        for (int l = 0; l < unlocked.Count; l++)
        {
            lvlist.Add(l);
        }

        foreach (GameObject d in unlocked)
        {
            if (int.Parse(d.name) == lvlist.Max() + 1)
            {
                // The button's second child is shown only on that last unlocked level.
                d.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            }

            d.transform.GetChild(0).GetComponent<Image>().sprite = mapBtnSp[0];
            d.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            // Names are level numbers, so level 7 shows as "07".
            d.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = int.Parse(d.name).ToString("00");

            // Only unlocked levels get this listener.
            d.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                // Once a level is chosen its chat is on the way, so further taps are ignored.
                if (chosen) return;
                // An unlimited ticket takes priority and spends nothing; otherwise a normal ticket
                // is needed, and with none the ticket box opens, because ShowTicketUI inverts its
                // argument.
                if (controller.uticket > 0)
                {
                    StartCoroutine(InfiniteMapChats(int.Parse(d.name)));
                }
                else
                {
                    if (controller.ticket > 0)
                    {
                        StartCoroutine(MapChats(int.Parse(d.name)));
                    }
                    else
                    {
                        ShowTicketUI(false);
                    }
                }
            });
        }

        yield return new WaitForEndOfFrame();

        // Three cases: a new player gets the marker on level 1; a player with saved levels but no
        // saved position gets it on level 1 and then slid one step; a saved x from an earlier
        // choice is restored as is.
        if (!PlayerPrefs.HasKey("levels") && !PlayerPrefs.HasKey("lastposx"))
        {
            spot.transform.localPosition = new Vector2(unlocked[lvlist.Min()].transform.localPosition.x, spot.transform.localPosition.y);
        }
        else if (PlayerPrefs.HasKey("levels") && !PlayerPrefs.HasKey("lastposx"))
        {
            spot.transform.localPosition = new Vector2(unlocked[lvlist.Min()].transform.localPosition.x, spot.transform.localPosition.y);
            StartCoroutine(MoveSpot());
        }
        else if (PlayerPrefs.HasKey("lastposx"))
        {
            float x = PlayerPrefs.GetFloat("lastposx");
            spot.transform.localPosition = new Vector2(x, spot.transform.localPosition.y);
        }
        // Asks Update to move the camera onto the marker on the next frame, now that the marker
        // has been placed.
        fixcam = true;

        // If more levels are unlocked now than when a level was last picked, the marker slides one
        // step right. Example: lastmax 2 with four levels unlocked (Max 3) gives one 90-unit move.
        if (PlayerPrefs.HasKey("lastmax"))
        {
            lastmax = PlayerPrefs.GetInt("lastmax");
            if(lastmax < lvlist.Max())
            {
                StartCoroutine(MoveSpot());
            }
        }

        yield return new WaitForSeconds(1f);

        // The reward coroutines clear these flags, so each panel shows once per setting of the
        // flag.
        if (controller.winnew)
        {
            StartCoroutine(ShowNewRewardUI());
        }

        if (controller.winold)
        {
            StartCoroutine(ShowOldRewardUI());
        }

        yield return new WaitForEndOfFrame();

        ticketBtn.GetComponent<Button>().onClick.AddListener(() =>
        {
            ShowTicketUI(false);
        });

        // Girls is loaded at the end of Start; avtNumb indexes it when a level is picked.
        controller.control.Girls = Resources.LoadAll<GameObject>("Girls");
    }

    /// <summary>
    /// Slides the marker 90 units, one level step, right of its x at the moment the half-second
    /// wait ends, over 1.5 seconds.
    /// </summary>
    IEnumerator MoveSpot()
    {
        yield return new WaitForSeconds(0.5f);
        LeanTween.moveLocalX(spot, spot.transform.localPosition.x + 90, 1.5f);
    }

    /// <summary>
    /// Ticket-spending path: picks level i, spends one ticket and saves the marker x and unlocked
    /// max for the next visit, then opens the chat for level i 3.2 seconds after the tap (0.2 + 0.5
    /// + 1.5 + 1).
    /// </summary>
    IEnumerator MapChats(int i)
    {
        chosen = true;
        sound.sd.PlayClick();

        yield return new WaitForSeconds(0.2f);

        // Level numbers start at 1, so level i is maps[i - 1].
        spot.transform.localPosition = new Vector2(maps[i - 1].transform.localPosition.x, spot.transform.localPosition.y);

        yield return new WaitForSeconds(0.5f);

        controller.ticket--;
        PlayerPrefs.SetInt("ticket", controller.ticket);
        PlayerPrefs.SetFloat("lastposx", spot.transform.localPosition.x);
        // Start compares this saved index with the unlocked count on the next visit to decide
        // whether to slide the marker.
        PlayerPrefs.SetInt("lastmax", lvlist.Max());

        // The icon flies from the ticket counter to the marker for 1 second and is destroyed at
        // 1.2 seconds, after the tween ends.
        GameObject icon = Instantiate(ticketicon);
        icon.transform.position = ticketBtn.transform.GetChild(0).GetChild(0).position;
        LeanTween.move(icon, spot.transform.position, 1f).setEase(LeanTweenType.easeOutSine);
        Destroy(icon, 1.2f);

        yield return new WaitForSeconds(1.5f);

        ticketBtn.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.ticket.ToString();

        // Restarts the refill countdown at 1800 seconds and stores the start time with
        // DateTime.ToBinary, which DateTime.FromBinary turns back into the same local time.
        ticketBtn.GetComponent<fillTicket>().time = 1800f;
        ticketBtn.GetComponent<fillTicket>().timetick = true;

        PlayerPrefs.SetString("time", DateTime.Now.ToBinary().ToString());
        PlayerPrefs.Save();

        yield return new WaitForSeconds(1f);

        mapChat.SetActive(true);
        controller.control.stars.SetActive(true);
        // The avatar comes from the tag of Girls[i] through avtNumb; the chat keeps the level
        // number and passes it back to StartLevel.
        mapChat.GetComponent<mapChatSC>().avatar = chatterSp[avtNumb(i)];
        mapChat.GetComponent<mapChatSC>().lv = i;
    }

    /// <summary>
    /// Unlimited-ticket path: the same steps as MapChats, but no ticket is spent, the refill timer
    /// is left alone and stars are not shown. One 2.5-second wait stands in for the two waits
    /// there, so the chat still opens 3.2 seconds after the tap.
    /// </summary>
    IEnumerator InfiniteMapChats(int i)
    {
        chosen = true;
        sound.sd.PlayClick();

        yield return new WaitForSeconds(0.2f);

        spot.transform.localPosition = new Vector2(maps[i - 1].transform.localPosition.x, spot.transform.localPosition.y);

        yield return new WaitForSeconds(0.5f);

        PlayerPrefs.SetFloat("lastposx", spot.transform.localPosition.x);
        PlayerPrefs.SetInt("lastmax", lvlist.Max());

        GameObject icon = Instantiate(ticketicon);
        icon.transform.position = ticketBtn.transform.GetChild(0).GetChild(0).position;
        LeanTween.move(icon, spot.transform.position, 1f).setEase(LeanTweenType.easeOutSine);
        Destroy(icon, 1.2f);

        yield return new WaitForSeconds(2.5f);

        mapChat.SetActive(true);
        mapChat.GetComponent<mapChatSC>().avatar = chatterSp[avtNumb(i)];
        mapChat.GetComponent<mapChatSC>().lv = i;
    }

    /// <summary>
    /// Maps a Girls entry's tag to a chatterSp index: Girl1 to Girl4 give 0 to 3 and any other tag
    /// gives 4, so chatterSp needs five sprites. Girls is indexed by the level number itself, not i
    /// - 1.
    /// </summary>
    int avtNumb(int i)
    {
        if(controller.control.Girls[i].tag =="Girl1")
        {
            return 0;
        }
        else if(controller.control.Girls[i].tag == "Girl2")
        {
            return 1;
        }
        else if (controller.control.Girls[i].tag == "Girl3")
        {
            return 2;
        }
        else if(controller.control.Girls[i].tag == "Girl4")
        {
            return 3;
        }
        else
        {
            return 4;
        }
    }

    public void StartLevel(int i)
    {
        StartCoroutine(GoLevel(i));
    }

    /// <summary>
    /// Sets the level for the game scene and shows the transition overlay, which also stops map
    /// dragging in Update; GameScene loads 2.5 seconds after the call.
    /// </summary>
    IEnumerator GoLevel(int i)
    {
        yield return new WaitForSeconds(0.5f);

        controller.level = i;
        maptransit.SetActive(true);
        sound.sd.PlayTransitSd();

        yield return new WaitForSeconds(2.0f);

        SceneManager.LoadScene("GameScene");
    }

    /// <summary>
    /// The argument is inverted before use, so false opens the ticket box and true closes it. When
    /// it opens, prices are fetched and written into the two price labels at fixed child paths.
    /// </summary>
    public void ShowTicketUI(bool t)
    {
        sound.sd.PlayClick();

        t = !t;
        ticketBox.SetActive(t);

        if (ticketBox.activeSelf)
        {
            sound.sd.PlayBoardSd();

            controller.control.purchase.GetPrices();
            ticketBox.transform.GetChild(0).GetChild(3).GetChild(1).GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.control.purchase.fillprice;
            ticketBox.transform.GetChild(0).GetChild(3).GetChild(2).GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().text = controller.control.purchase.unlimitprice;
        }
    }

    /// <summary>
    /// New-win reward: clears winnew and, after half a second, shows panel 0 with 60 to 80 coins
    /// (the int overload of Random.Range excludes its max). Its button adds one ticket and the
    /// coins, saves, and closes the overlay.
    /// </summary>
    IEnumerator ShowNewRewardUI()
    {
        controller.winnew = false;
        controller.control.stars.SetActive(true);

        yield return new WaitForSeconds(.5f);

        sound.sd.PlayWinSd();

        RewardUI.SetActive(true);
        RewardUI.transform.GetChild(0).gameObject.SetActive(true);

        int r1 = UnityEngine.Random.Range(60,81);

        RewardUI.transform.GetChild(0).GetChild(2).GetChild(3).GetComponent<TextMeshProUGUI>().text = r1.ToString();

        // The listener captures r1, so the coins granted are exactly the ones displayed.
        RewardUI.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            ticketBtn.GetComponent<fillTicket>().AddOneTicket();
            controller.coin += r1;
            PlayerPrefs.SetInt("coin", controller.coin);
            PlayerPrefs.Save();
            CloseRewardUI();
        });
    }

    /// <summary>
    /// Same flow as ShowNewRewardUI, on panel 1 with 20 to 30 coins.
    /// </summary>
    IEnumerator ShowOldRewardUI()
    {
        controller.winold = false;
        controller.control.stars.SetActive(true);

        yield return new WaitForSeconds(.5f);

        sound.sd.PlayWinSd();

        RewardUI.SetActive(true);
        RewardUI.transform.GetChild(1).gameObject.SetActive(true);
        int r1 = UnityEngine.Random.Range(20, 31);
        RewardUI.transform.GetChild(1).GetChild(2).GetChild(3).GetComponent<TextMeshProUGUI>().text = r1.ToString();

        RewardUI.transform.GetChild(1).GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
        {
            ticketBtn.GetComponent<fillTicket>().AddOneTicket();
            controller.coin += r1;
            PlayerPrefs.SetInt("coin", controller.coin);
            PlayerPrefs.Save();
            CloseRewardUI();
        });
    }

    /// <summary>
    /// Hides the whole reward overlay and the stars; the inner panel stays active under its hidden
    /// parent.
    /// </summary>
    public void CloseRewardUI()
    {
        sound.sd.PlayCoinSd();

        RewardUI.SetActive(false);
        controller.control.stars.SetActive(false);
    }

    void Update()
    {
        if (fixcam)
        {
            // Snaps the camera toward the marker once it is placed; with SmoothTimeX of 1 the lerp
            // lands exactly on it.
            transform.position = new Vector3(Mathf.Lerp(transform.position.x, spot.transform.position.x, SmoothTimeX), transform.position.y, transform.position.z);
            fixcam = false;
        }

        // Drag input is skipped whenever the ticket box, chat, reward panel or transition is
        // showing, so taps on those panels do not also scroll the map.
        if(ticketBox.activeSelf || mapChat.activeSelf || RewardUI.activeSelf || maptransit.activeSelf)
        {
        }
        else
        {
            // Mouse Down
            if (Input.GetMouseButtonDown(0))
            {
                // Dragging is measured from these press-time values, not frame to frame.
                hit_position = Input.mousePosition;
                camera_position = transform.position;
            }

            // Mouse Hold
            if (Input.GetMouseButton(0))
            {
                current_position = Input.mousePosition;
                LeftMouseDrag();
                // flag stays set after release, so the camera keeps easing toward the last target.
                flag = true;
            }

            //  Camera interpolation
            if (flag)
            {
                // Each frame covers a fraction speed * smoothDeltaTime of the remaining distance;
                // with speed 2 at 60 fps that is about 3%.
                transform.position = Vector3.Lerp(transform.position, target_position, speed * Time.smoothDeltaTime);
                if (transform.position == target_position) { flag = false; }
            }
        }

        // Clamping runs every frame, including while overlays are open, and pins y to 0 and z to
        // -8.2.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, minCamPos.x, maxCamPos.x), 0, -8.2f);
    }

    /// <summary>
    /// Turns the finger's movement since the press into a camera target. Both screen points get the
    /// same depth and are converted to world space, and their difference is negated and added to
    /// the press-time camera position. Dragging 3 world units right gives a target 3 units left, so
    /// the map appears to follow the finger.
    /// </summary>
    void LeftMouseDrag()
    {
        current_position.z = hit_position.z = camera_position.y;
        Vector3 direction = Camera.main.ScreenToWorldPoint(current_position) - Camera.main.ScreenToWorldPoint(hit_position);
        direction *= -1;
        target_position = camera_position + direction;
    }

    public void ExittoMenu()
    {
        sound.sd.PlayClick();
        StartCoroutine(BacktoMenu());
    }

    /// <summary>
    /// Waits 1 second, shows the transition, then after 2 more seconds stops the persistent music
    /// and loads MenuScene, whose menuSc starts the menu music again.
    /// </summary>
    IEnumerator BacktoMenu()
    {
        yield return new WaitForSeconds(1f);
        maptransit.SetActive(true);
        sound.sd.PlayTransitSd();

        yield return new WaitForSeconds(2f);

        music.ms.StopMS();

        SceneManager.LoadScene("MenuScene");
    }

    public void ShowAds()     
    {       

    }       

}
