/*
 * Builds and runs a shop UI with nine item categories. Start loads one sprite set per category
 * from Resources and fills the price tables. It then wires two header buttons and one category
 * button per controller.control.itemBtnImg entry, and opens category 0. SetSelectedList shows one
 * category's list and builds its item buttons the first time that list is opened. It then marks
 * bought items and items locked by level progress. BuyItems spends controller.coin, saves the coin
 * total and the category's bought item indices in PlayerPrefs, and refreshes the same UI. Every
 * GetChild index here is positional, so the order of objects in the hierarchy matters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class shop : MonoBehaviour
{
    //menu buttons
    public GameObject menuBtns;
    public GameObject shoplist;
    public GameObject shopBtn;
    public GameObject itemshop;
    public GameObject coinTag;
    public GameObject noteUI;
    /// <summary>
    /// Index 1 is the bought-button sprite and index 2 is the locked-button sprite.
    /// </summary>
    public Sprite[] buyBSprites;

    /// <summary>
    /// One sprite array per category, loaded from "Icons/0" through "Icons/8" and indexed by
    /// category number.
    /// </summary>
    public List<Sprite[]> icons = new List<Sprite[]>();
    public int[][] prices = new int[9][];
    /// <summary>
    /// Buttons of each category's item list. An entry stays null until SetSelectedList first builds
    /// that list.
    /// </summary>
    public Button[][] ibuts = new Button[9][];

    IEnumerator Start()
    {
        for (int i = 0; i < 9; i++)
        {
            Sprite[] spritesToLoad = Resources.LoadAll<Sprite>("Icons/" + i);
            icons.Add(spritesToLoad);
        }
        yield return new WaitForEndOfFrame();
        GetPriceItems();
        SetCoinTag();

        // Child 2 of this object opens the shop, and child 5 calls ShowCoinShop(false).
        transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => {
                controller.control.ShowShop(true);
            }
        );

        transform.GetChild(5).GetComponent<Button>().onClick.AddListener(() => {
                controller.control.ShowCoinShop(false);
            }
        );

        yield return new WaitForEndOfFrame();
        //set button list in menu
        for (int i = 0; i < controller.control.itemBtnImg.Length; i++) {
            // Each category button is named by its index, so its click listener can recover the
            // category with int.Parse.
            GameObject categoryBtn = Instantiate(shopBtn, menuBtns.transform.GetChild(0).transform);
            categoryBtn.GetComponent<Image>().sprite = controller.control.itemBtnImg[i];
            categoryBtn.name = i.ToString();
        }
        

        // This collects every Button under the container. Each one's name must parse as an
        // integer, or int.Parse throws when it is clicked.
        Button[] btns = menuBtns.transform.GetChild(0).GetComponentsInChildren<Button>();
        foreach (Button btn in btns) {
            
            // A foreach variable is fresh for each iteration in C#, so each listener reads its own
            // button's name.
            btn.onClick.AddListener(() => {
                    SetSelectedList(int.Parse(btn.name));
                }
            );
        }

        SetSelectedList(0);
    }

    void Update()
    {
    }

    public void SetCoinTag() {
        coinTag.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = controller.coin.ToString();
    }

    private void SetSelectedList(int i) {
        sound.sd.PlayClick();
        
        //items list
        for (int j = 0; j < 9; j++)
        {
            if (j == i) {
                shoplist.transform.GetChild(j).gameObject.SetActive(true);
            }
            else {
                shoplist.transform.GetChild(j).gameObject.SetActive(false);
            }
        }

        // The list is built only while its content holder is empty. Later calls for the same
        // category only toggle visibility.
        if (shoplist.transform.GetChild(i).GetChild(0).transform.childCount <= 0) {

            // The first FreeItemCount(i) icons get no item. Each item is named by its index j, which
            // is used for icons, prices and saved purchases, so prices[i] needs at least
            // icons[i].Length entries.
            for (int j = FreeItemCount(i); j < icons[i].Length; j++)
            {
                GameObject itemBtn = Instantiate(itemshop, shoplist.transform.GetChild(i).GetChild(0).transform);
                itemBtn.name = j.ToString();
                itemBtn.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = icons[i][j];
                itemBtn.transform.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text = prices[i][j].ToString();
            }
            // Each found button reads its parent's name as the item index, so it must sit directly
            // under an item object.
            ibuts[i] = shoplist.transform.GetChild(i).GetChild(0).GetComponentsInChildren<Button>();

            foreach (Button b in ibuts[i])
            {
                b.onClick.AddListener(() => {
                    // Both i and the item index are captured, and the price is looked up in prices
                    // when the button is clicked.
                    BuyItems(i, int.Parse(b.transform.parent.name), prices[i][int.Parse(b.transform.parent.name)]);
                });
            }
            
            // Locking runs after bought marks, so an item that is both bought and above the lock
            // threshold ends up with the locked sprite and an empty label.
            SetBoughtItems(i);
            SetLockedItems(i);
        }
    }

    /// <summary>
    /// Returns how many items of each category are free, which is the first item index the shop
    /// shows. Categories 1 to 3 start at 2, categories 5 and 8 start at 1, and all others start at 3.
    /// </summary>
    private int FreeItemCount(int index) {
        if (index == 1 || index == 2 || index == 3) { //bow-band-baby
            return 2;
        }
        else if (index == 5 || index == 8) { //dress-flower
             return 1;
        }
        else {
            return 3;
        }
    }

    /// <summary>
    /// Each price sits at its item index. Entries below FreeItemCount for that category are never
    /// shown.
    /// </summary>
    void GetPriceItems() {
        //price
        prices[0] = new int[] {0,0,0,25,30,45,68,77,112,94,89,136,123,139,155,178,222,197,189,177,216,234,258,266};
        // prices[1][2] = 78 is category 1's first shown price, because FreeItemCount(1) is 2.
        prices[1] = new int[] {0,0,78,94,86,125,175,158,257,288,345,337,390,422,444,478,439,486,541,623,655,705,716};
        prices[2] = new int[] {0,0,32,40,56,64,75,98,87,102,155,137,142,178,215,183,223,246,279,299};
        prices[3] = new int[] {0,0,68,52,83,94,89,77,97,113,178,169,244,225,266,292,288,281,355,319,368,399};
        prices[4] = new int[] {0,0,0,29,56,25,38,67,82,94,59,76,113,129,145,168,182,197};
        prices[5] = new int[] {0,20,26,35,58,47,78,72,55,89,83,144,115,178,190};
        prices[6] = new int[] {0,0,0,28,24,32,44,77,57,54,60,79,65,89,115,148,132,79,156,172,188,133,202,196};
        prices[7] = new int[] {0,0,0,21,27,36,34,37,29,44,78,89,75,59,85,92,79,122,142,88,83};
        prices[8] = new int[] {0,48,56,75,68,97,128,112,155,189,123,114,185,208};
    }
    
    /// <summary>
    /// i is the category, n the item index and p its price. With 100 coins and p = 78, the coin
    /// total becomes 22 and n is appended to the array stored under key "1" when i is 1. With too
    /// few coins, the coin shop opens instead. The tag, bought marks and save run in both cases.
    /// </summary>
    void BuyItems(int i, int n, int p) {
        if (controller.coin >= p) {
            sound.sd.PlayCoinSd();
            controller.coin = controller.coin - p;
            PlayerPrefs.SetInt("coin", controller.coin);

            List<int> tempIntList = new List<int>();
            // Both branches store an array that ends with n; the first branch keeps the indices
            // already saved.
            if (PlayerPrefs.HasKey(i.ToString())) {
                tempIntList = PlayerPrefsX.GetIntArray(i.ToString()).ToList();
                tempIntList.Add(n);
                PlayerPrefsX.SetIntArray(i.ToString(), tempIntList.ToArray());
            }
            else {
                tempIntList.Add(n);
                PlayerPrefsX.SetIntArray(i.ToString(), tempIntList.ToArray());
            }
        }
        else {
            controller.control.ShowCoinShop(false);
        }

        SetCoinTag();
        SetBoughtItems(i);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// With no saved key for the category nothing is marked. Marks are only ever added: a marked
    /// button is disabled and relabelled "CHECK CLOSET".
    /// </summary>
    void SetBoughtItems(int i) {
        if (PlayerPrefs.HasKey(i.ToString())) {
            int[] bought = PlayerPrefsX.GetIntArray(i.ToString());
            foreach (Button b in ibuts[i])
            {
                if (bought.Contains(int.Parse(b.transform.parent.name))) {
                    b.GetComponent<Image>().sprite = buyBSprites[1];
                    b.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "CHECK CLOSET";  
                    b.transform.GetChild(0).GetComponent<TextMeshProUGUI>().fontSize = 8;   
                    b.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// The lock threshold comes from the highest value in controller.control.levels when a "levels"
    /// key exists, or from level 0 otherwise. If the highest level is above 20, nothing is locked.
    /// For example, with no key in category 0, locknumb(0, 0) is 5, so items 6 and up lock and
    /// items 3 to 5 stay buyable.
    /// </summary>
    void SetLockedItems(int i) {
        foreach (Button b in ibuts[i])
        {
            if (PlayerPrefs.HasKey("levels")) {
                int ma = controller.control.levels.Max();
                if (ma <= 20) {
                    if (int.Parse(b.transform.parent.name) > locknumb(ma, i)) {
                        lockbtn(b);
                    }
                }
            }
            else {
                if (int.Parse(b.transform.parent.name) > locknumb(0, i)) {
                    lockbtn(b);
                }
            }
        }
    }

    /// <summary>
    /// A non-interactable Button ignores clicks, so the added EventTrigger gives the locked item a
    /// pointer-down response that opens the note.
    /// </summary>
    void lockbtn(Button b) {
        b.GetComponent<Image>().sprite = buyBSprites[2];
        b.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "";   
        b.interactable = false; 

        EventTrigger trigger = b.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => { ShowNoteUI(false); });
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// m is the highest level and i the category, with the same category groups as FreeItemCount.
    /// Levels fall into bands: up to 3, 4–7, 8–11, 12–15 and 16–20. For example, m = 9 with
    /// category 5 gives 7, so items up to index 7 stay unlocked. Values above 20 return 0.
    /// </summary>
    int locknumb(int m, int i) {
        if (m <= 3) {
            if (i == 1 || i == 2 || i == 3) { //bow-band-baby
                return 4;
            }
            else if (i == 5 || i == 8) { //dress-flower
                return 3;
            }
            else {
                return 5;
            }
        }
        else if (m > 3 && m <= 7) {
            if (i == 1 || i == 2 || i == 3) {
                return 7;
            }
            else if (i == 5 || i == 8) {
                return 5;
            }
            else {
                return 8;
            }
        }
        else if (m > 7 && m <= 11) {
            if (i == 1 || i == 2 || i == 3) {
                return 10;
            }
            else if (i == 5 || i == 8) {
                return 7;
            }
            else {
                return 11;
            }
        }
        else if (m > 11 && m <= 15) {
            if (i == 1 || i == 2 || i == 3) {
                return 13;
            }
            else if (i == 5 || i == 8) {
                return 9;
            }
            else {
                return 15;
            }
        }
        else if (m > 15 && m <= 20) {
            if (i == 1 || i == 2 || i == 3) {
                return 16;
            }
            else if (i == 5 || i == 8) {
                return 11;
            }
            else {
                return 18;
            }
        }
        else {
            return 0;
        }
    }

    void ShowNoteUI(bool n) {
        sound.sd.PlayClick();
        // The argument is inverted, so ShowNoteUI(false) opens the note and ShowNoteUI(true)
        // closes it.
        n = !n;

        noteUI.SetActive(n);
        
        if (noteUI.activeSelf) {
            // Clearing the listeners first keeps repeated openings from stacking close handlers on
            // the note's close button.
            noteUI.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
            noteUI.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
                ShowNoteUI(true);
            });
        }
    }
}
