/*
 * Runs a screen of nine item categories, each with icon sprites and matching item sprites loaded
 * from Resources. Start loads the sprites, builds one menu button per category image from
 * controller.control, fills the score tables, places default items on Girl, opens category 0 and
 * starts a looping shop-button animation. Opening a category builds its toggle list on the first
 * visit, hides locked entries and rewires the toggle listeners. Toggling an entry places or
 * removes that item sprite on Girl. Each slot's score is kept in total, and the sum is written to
 * controller.control.totalp.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class closetList : MonoBehaviour
{
    public GameObject menuList;
    public GameObject itemLists;
    public GameObject Girl;
    public GameObject itemBtn;
    public GameObject shopBtn;
    public GameObject doneBtn;
    public GameObject glow;
    public GameObject[] icon;
    public GameObject[] item;
    public GameObject[] objs;

    /// <summary>
    /// Both lists are indexed by category from 0 to 8, then by the sprite's position, which also
    /// becomes the toggle's name.
    /// </summary>
    public List<Sprite[]> icons = new List<Sprite[]>();
    public List<Sprite[]> items = new List<Sprite[]>();

    /// <summary>
    /// One cached toggle array per category, filled only when that category is first opened.
    /// </summary>
    public Toggle[][] buyeds = new Toggle[9][];
    /// <summary>
    /// Score row per category, indexed by toggle name. Every row needs an entry for each selectable
    /// icon index.
    /// </summary>
    public int[][] points = new int[9][];

    /// <summary>
    /// The score of the item currently worn in each of the nine slots, or 0 if the slot is empty.
    /// </summary>
    private int[] total = new int[9];
    private Animator anim;
    /// <summary>
    /// Set by ShopBtnEffects and copied to the Animator in Update.
    /// </summary>
    private bool shopb1,shopb2;

    IEnumerator Start()
    {
        for (int i = 0; i < 9; i++) {
            Sprite[] IconTexture = Resources.LoadAll<Sprite>("Icons/" + i.ToString());
            Sprite[] ItemTexture = Resources.LoadAll<Sprite>("Items/" + i.ToString());
            icons.Add(IconTexture);
            items.Add(ItemTexture);
        }
        anim = shopBtn.GetComponent<Animator>();
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < controller.control.itemBtnImg.Length; i++) {
            // Each button is named by its index so that the click listener can recover the
            // category with int.Parse.
            GameObject Btn = Instantiate(itemBtn, menuList.transform.GetChild(0).transform);
            Btn.GetComponent<Image>().sprite = controller.control.itemBtnImg[i];
            Btn.name = i.ToString();
        }
        Button[] btns = menuList.transform.GetChild(0).GetComponentsInChildren<Button>();
        foreach (Button btn in btns) {
            btn.onClick.AddListener (()=> {
                SetSelectedList(int.Parse(btn.name));
            });
        }
        // CheckPoints must run before SetDefaultItems, because SetDefaultItems reads points[0][0],
        // points[1][0] and points[4][0].
        CheckPoints();
        SetDefaultItems();
        SetSelectedList(0);
        yield return new WaitForSeconds(1);
        StartCoroutine(ShopBtnEffects());
    }

    /// <summary>
    /// Pushes the flags set by ShopBtnEffects to the shop button's Animator on every frame.
    /// </summary>
    private void Update()
    {
        anim.SetBool("shopb1",shopb1);
        anim.SetBool("shopb2",shopb2);
    }


    private void OnEnable()
    {
        // Start runs the first loop; this starts it again when the closet is shown after the shop.
        if (anim)
            StartCoroutine(ShopBtnEffects());
    }

    /// <summary>
    /// One cycle lasts 4 seconds. After 1 s, one of the two flags is raised with equal odds and
    /// held for 1 s, then both are cleared, and after 2 s more the coroutine restarts itself.
    /// </summary>
    IEnumerator ShopBtnEffects()
    {
        yield return new WaitForSeconds(1);
        if (Random.value > 0.5f) {
            shopb1 = true;
        } else
            shopb2 = true;
        yield return new WaitForSeconds(1);
        shopb1 = false;
        shopb2 = false;
        yield return new WaitForSeconds(2);
        StartCoroutine(ShopBtnEffects());
    }


    /// <summary>
    /// Only list i among the nine children of itemLists stays active.
    /// </summary>
    public void SetSelectedList(int i)
    {
        sound.sd.PlayClick();
        for(int a = 0; a<9; a++)
        {
            if(a == i)
            {
                itemLists.transform.GetChild(a).gameObject.SetActive(true);
            }else
            {
                itemLists.transform.GetChild(a).gameObject.SetActive(false);
            }
        }
        // A list is built only on its first visit. Once it has children it is reused as it is.
        if (itemLists.transform.GetChild(i).GetChild(0).transform.childCount <= 0)
        {
            for (int a = 0; a < icons[i].Length; a++)
            {
                GameObject Btn = Instantiate(icon[i], itemLists.transform.GetChild(i).GetChild(0).transform);
                Btn.transform.GetChild(0).GetComponent<Image>().sprite = icons[i][a];
                Btn.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = icons[i][a];
                Btn.name = a.ToString();
                Btn.GetComponent<Toggle>().group = itemLists.transform.GetChild(i).GetChild(0).GetComponent<ToggleGroup>();
            }
            // GetComponentsInChildren skips inactive objects. This still catches every toggle here
            // because list i was activated just above.
            buyeds[i] = itemLists.transform.GetChild(i).GetChild(0).GetComponentsInChildren<Toggle>();
            foreach(Toggle b in buyeds[i])
            {
                // Toggles whose index reaches the free count are hidden. For category 5 only
                // toggle 0 stays visible, and for category 1 toggles 0 and 1 stay visible.
                if(int.Parse(b.name) >= FreeItemCount(i))
                {
                    b.gameObject.SetActive(false);
                }
            }
        }
        // Bought entries are re-shown before the listeners are wired. SetSelectItems also skips
        // inactive toggles, so this order lets newly shown entries receive handlers.
        SetBoughtItems(i);
        SetSelectItems(i);
    }

    private void SetBoughtItems(int i)
    {
        // Purchased indices are stored as an int array under the category number as a string, such
        // as "3".
        if (PlayerPrefs.HasKey(i.ToString()))
        {
            int[] ints = PlayerPrefsX.GetIntArray(i.ToString());
            foreach(Toggle toggle in buyeds[i])
            {
                if (ints.Contains(int.Parse(toggle.name)))
                {
                    toggle.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The number of entries per category that are unlocked without buying: 2 for categories 1 to
    /// 3, 1 for categories 5 and 8, and 3 for the rest.
    /// </summary>
    private int FreeItemCount(int i)
    {
        if(i ==1 || i == 2 || i ==3)
        {
            return 2;
        }else if(i==5 || i == 8)
        {
            return 1;
        }else
            return 3;
    }

    /// <summary>
    /// Slots 0, 1 and 4 start with the prefab's own sprite and score entry 0, so the starting total
    /// is 13 + 42 + 12 = 67.
    /// </summary>
    private void SetDefaultItems()
    {
        objs[0] = Instantiate(item[0], Girl.transform);
        objs[1] = Instantiate(item[1], Girl.transform);
        objs[4] = Instantiate(item[4], Girl.transform);
        TotalPoints(0, points[0][0]);
        TotalPoints(1, points[1][0]);
        TotalPoints(4, points[4][0]);
    }

    private void SetSelectItems(int i)
    {
        // Listeners are replaced on every selection. RemoveAllListeners keeps a toggle from
        // collecting duplicate handlers across visits.
        Toggle[] ts = itemLists.transform.GetChild(i).GetChild(0).GetComponentsInChildren<Toggle>();
        foreach(Toggle tg in ts)
        {
            tg.onValueChanged.RemoveAllListeners();
            tg.onValueChanged.AddListener(delegate {
                // This branch fills an empty slot: it creates the item, sets its sprite and then
                // resolves conflicts between the slots.
                if (tg.isOn && objs[i] == null)
                {
                    objs[i] = Instantiate(item[i], Girl.transform);
                    objs[i].GetComponent<SpriteRenderer>().sprite = items[i][int.Parse(tg.name)];
                    // Slot 1 excludes slots 2 and 3, so it clears them and zeroes their scores.
                    // Filling slot 1 alone is enough to show the done button.
                    if (i == 1)
                    {
                        if (objs[2] != null)
                        {
                            Destroy(objs[2]);
                            TotalPoints(2, 0);
                        }
                        if (objs[3] != null)
                        {
                            Destroy(objs[3]);
                            TotalPoints(3, 0);
                        }
                        // Entries above index 13 use a different local position. For example,
                        // toggle "14" sits at (0.08, -0.86).
                        if (int.Parse(tg.name) > 13)
                        {
                            objs[i].transform.localPosition = new Vector3(.08f, -.86f, -1.2f);
                        }
                        else
                            objs[i].transform.localPosition = new Vector3(0, -.6f, -1.2f);
                        doneBtn.SetActive(true);
                    }
                    // Slot 2 removes slot 1. The done button appears only when slot 3 is also
                    // filled.
                    if (i == 2)
                    {
                        if (objs[1] != null)
                        {
                            Destroy(objs[1]);
                            TotalPoints(1, 0);
                        }
                        if (objs[3] == null)
                        {
                            doneBtn.SetActive(false);
                        }
                        else
                            doneBtn.SetActive(true);
                    }
                    // Slot 3 mirrors slot 2: it removes slot 1, needs slot 2 for the done button,
                    // and switches position above index 14.
                    if (i == 3)
                    {
                        if (objs[1] != null)
                        {
                            Destroy(objs[1]);
                            TotalPoints(1, 0);
                        }
                        if (int.Parse(tg.name) > 14)
                        {
                            objs[i].transform.localPosition = new Vector3(-.01f, -1.52f, -1.1f);
                        }
                        else
                            objs[i].transform.localPosition = new Vector3(.125f, -1.4f, -1.1f);
                        if (objs[2] == null)
                        {
                            doneBtn.SetActive(false);
                        }
                        else
                            doneBtn.SetActive(true);
                    }
                    TotalPoints(i, points[i][int.Parse(tg.name)]);
                    StartCoroutine(ShowGlow());
                }
                else
                   if (tg.isOn && objs[i] != null)
                {
                    Destroy(objs[i]);
                    objs[i] = Instantiate(item[i], Girl.transform);
                    objs[i].GetComponent<SpriteRenderer>().sprite = items[i][int.Parse(tg.name)];
                    if (i == 1)
                    {
                        if (int.Parse(tg.name) > 13)
                        {
                            objs[i].transform.localPosition = new Vector3(.08f, -.86f, -1.2f);
                        }
                        else
                            objs[i].transform.localPosition = new Vector3(0, -.6f, -1.2f);
                    }
                    if (i == 3)
                    {
                        if (int.Parse(tg.name) > 14)
                        {
                            objs[i].transform.localPosition = new Vector3(-.01f, -1.52f, -1.1f);
                        }
                        else
                            objs[i].transform.localPosition = new Vector3(.125f, -1.4f, -1.1f);
                    }
                    TotalPoints(i, points[i][int.Parse(tg.name)]);
                    StartCoroutine(ShowGlow());
                }
                else
                   {
                    // A toggle turned off empties its slot and zeroes that slot's score.
                    Destroy(objs[i]);
                    TotalPoints(i, 0);
                }

            });
        }
    }

    IEnumerator ShowGlow()
    {
        glow.SetActive(true);
        sound.sd.PlaySelectSd();
        // Random.value above 0.8 plays the extra sound about one time in five.
        if (Random.value > 0.8f)
        {
            sound.sd.PlayWowSd();
        }
        yield return new WaitForSeconds(0.5f);
        glow.SetActive(false);
    }

    /// <summary>
    /// Hard-coded score tables, one row per category. Each value is the score added by the entry
    /// whose toggle has that index.
    /// </summary>
    private void CheckPoints()
    {
        points[0] = new int[24] { 13,15,16,22,25,28,27,29,38,32,
        31,40,39,44,45,52,62,69,71,66,70,68,78,80 };
        points[1] = new int[23] {  42, 58, 64, 79, 86, 115, 125, 158, 187, 228,
        295, 266, 310, 352, 394, 428, 419, 456, 471, 513, 525, 545, 556 };
        points[2] = new int[20] {  18, 16, 21, 28, 36, 38, 42, 48, 64, 77,
      83, 57, 62, 128, 135, 116, 163, 186, 229, 269            };
        points[3] = new int[22] { 32, 17, 38, 24, 53, 59, 69, 61, 77, 83,
       128, 139, 184, 175, 186, 192, 178, 181, 245, 239, 268, 279  };
        points[4] = new int[18] { 12, 14, 25, 22, 36, 27, 29, 38, 42, 48,
        30,32,55,59,65,68,72,77  };
        points[5] = new int[15] { 15, 10, 22, 28, 38, 32, 58, 42, 25, 69,
        53,74,65,78,84    };
        points[6] = new int[24] { 15, 10, 11, 18, 14, 22, 29, 37, 32, 34,
        30, 36, 37, 43, 45, 58, 52, 39, 66, 72, 78, 83, 85, 88  };
        points[7] = new int[21] { 8, 9, 7, 10, 11, 12, 11, 9, 10, 14,
        18, 19, 15, 16, 20, 22, 25, 28, 32, 36, 30  };
        points[8] = new int[14] { 5, 8, 12, 22, 24, 37, 38, 42, 45, 68,
         50, 63, 75, 88 };
    }

    /// <summary>
    /// This overwrites the slot's score rather than adding to it. With slots 0, 1 and 4 at 13, 42
    /// and 12, setting slot 1 to 58 makes totalp 83.
    /// </summary>
    private void TotalPoints(int i,int p)
    {
        total[i] = p;
        controller.control.totalp = total.Sum();
    }

}
