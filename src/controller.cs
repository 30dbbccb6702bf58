/*
 * Runs a dress-up show scene and the menu buttons around it. Start loads coins, tickets and
 * unlocked levels from PlayerPrefs and wires the sound and music toggles. In "GameScene" it also
 * plays the host intro, and on the first run a tutorial. The done button leads to the ready panel,
 * and ShowDown starts the show. ShowOn spawns a rival chosen by the static level, and
 * HotTemperature hands two score ratios to the hottemp component. FinishHotTemp then plays the
 * result. WinTheShow or LoseTheShow goes back to the map, and a win records the next level as
 * unlocked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class controller : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so other scripts can reach the live instance as controller.control; a later
	/// instance replaces it.
	/// </summary>
	public static controller control;
	public GameObject transit;
	public GameObject soundBtn;
	public GameObject musicBtn;
	public GameObject shop;
	public GameObject closet;
	public GameObject Girl;
	public GameObject doneBtn;
	public GameObject ready;
	public GameObject store;
	public GameObject Host;
	public GameObject ChRoom;
	public GameObject ShowBg;
	public GameObject stars;
	public GameObject hotTemp;
	public GameObject finalTexts;
	public GameObject showChat;
	public GameObject fireworks;
	public GameObject finger;
	public Sprite[] itemBtnImg;
	public Sprite[] showBGImg;
	public GameObject[] Girls;
	GameObject VGirl;
	/// <summary>
	/// Static values persist across scene loads; 500 applies only until Start finds a saved "coin"
	/// key.
	/// </summary>
	public static int coin = 500;
	/// <summary>
	/// Indexes the rival prefab in ShowOn and picks the difficulty bands in HotTemperature and
	/// GetVGirlPoints.
	/// </summary>
	public static int level = 1;
	public static int noads;
	public static int ticket = 5;
	public static int uticket;
	/// <summary>
	/// winnew and winold are only ever set to true here, in WinBack, just before "MapScene" loads.
	/// </summary>
	public static bool winnew;
	public static bool winold;
	public int[] levels;
	public TextMeshProUGUI levelText;
	/// <summary>
	/// totalp is the player's base points; vtotalp, totalg and totalv are derived from it during
	/// the show.
	/// </summary>
	public int totalp;
	public int vtotalp;
	public int totalg;
	public int totalv;
	public Purchaser purchase;
	public List<List<int>> itemsaves = new List<List<int>>();
	private void Awake()
    {
		control = this;
	}
	// Start is called before the first frame update
	void Start()
    {
		// Purchaser must sit on the same GameObject, because ShowCoinShop calls it without a null
		// check.
		purchase = GetComponent<Purchaser>();

		if(PlayerPrefs.HasKey("coin")) { coin = PlayerPrefs.GetInt("coin"); }

		// The "00" format pads to two digits, e.g. level 7 shows "LV.07".
		if(levelText){ levelText.text = "LV." + level.ToString("00"); }
		// control is already this instance, because Awake runs before Start.
		if(PlayerPrefs.HasKey("levels")) { control.levels = PlayerPrefsX.GetIntArray("levels"); }
		if(PlayerPrefs.HasKey("ticket")) { ticket = PlayerPrefs.GetInt("ticket");}
		if(PlayerPrefs.HasKey("uticket")) { uticket = PlayerPrefs.GetInt("uticket"); }
		if(soundBtn){
			// isOn is assigned before the listener is added, so this initial assignment cannot
			// trigger StopSound; the listener ignores the new value.
			soundBtn.GetComponent<Toggle>().isOn = sound.stopsd;
			soundBtn.GetComponent<Toggle>().onValueChanged.AddListener((bool a) =>
			{
				sound.sd.StopSound();
			});
		}
		if(musicBtn){
			musicBtn.GetComponent<Toggle>().isOn = music.stopms;
			musicBtn.GetComponent<Toggle>().onValueChanged.AddListener((bool a) =>
			{
				music.ms.StopMusic();
			});
		}
		// Only the game scene runs the intro and the show; other scenes just get the saved values
		// and the toggles.
		if(SceneManager.GetActiveScene().name == "GameScene"){
			music.ms.PlayGMMusic();
			StartCoroutine(StartGame());
			doneBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
				StartCoroutine(ReadytoGo());
			});
		}
	}

	IEnumerator StartGame(){
		yield return new WaitForEndOfFrame();
		LeanTween.moveLocalX(Host, -150, 1);
		yield return new WaitForSeconds(2);
		Host.transform.GetChild(0).gameObject.SetActive(true);
		string speech = string.Empty;
        // Two separate random draws: 30% take the first line; of the rest, 0.7 × 0.3 = 21% take
        // the second; the remaining 49% take the third.
        if (Random.value < 0.3f) { speech = "Dress up and get ready, baby. The show is waiting for you!"; }
        else if (Random.value > 0.7f) { speech = "Dress up and be on stage, pretty. Let the show begin!"; }
        else { speech = "Dress up and be beautiful, sweety. The show will start soon!"; }

		Host.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = speech;

		yield return new WaitForSeconds(4);
		Host.transform.GetChild(0).gameObject.SetActive(false);
		yield return new WaitForSeconds(1);
		LeanTween.moveLocalX(Host, -600, 1);
		
		// With saved progress the host is removed after leaving; without it the host is kept for
		// ShowTut, which brings it back and destroys it itself.
		if(PlayerPrefs.HasKey("levels")) { Destroy(Host,1); }

		yield return new WaitForSeconds(1);
		sound.sd.PlayBoardSd(); 
		LeanTween.moveLocalY(closet, -20, 0.2f); doneBtn.SetActive(true);
		yield return new WaitForEndOfFrame();
		ShowBg.GetComponent<SpriteRenderer>().sprite = showBGImg[Random.Range(0, showBGImg.Length)];
		// No "levels" key means no win has been recorded yet, so the tutorial plays.
		if(!PlayerPrefs.HasKey("levels")) { StartCoroutine(ShowTut()); }
	}

	void Update()
	{
	}

    IEnumerator ShowTut(){
		// Both buttons stay disabled until the tutorial finishes, so the player cannot open the
		// shop or go on stage during it.
		doneBtn.GetComponent<Button>().interactable = false;
		closet.GetComponent<closetList>().shopBtn.GetComponent<Button>().interactable = false;
		yield return new WaitForSeconds(1);
		LeanTween.moveLocalX(Host, -140, 1);
		yield return new WaitForSeconds(2.5f);
		Host.transform.GetChild(0).gameObject.SetActive(true);
		GameObject fng = Instantiate(finger);
		LeanTween.move(fng, closet.GetComponent<closetList>().shopBtn.transform.position, 1);
		Host.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "Shop something if you want to be much more beautiful!";
		yield return new WaitForSeconds(5);
		LeanTween.move(fng, doneBtn.transform.position, 2);
		Host.transform.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text = "When you are ready. Show up on Stage!";
		yield return new WaitForSeconds(3);
        Host.transform.GetChild(0).gameObject.SetActive(false);
		yield return new WaitForSeconds(1);
		doneBtn.GetComponent<Button>().interactable = true;
		closet.GetComponent<closetList>().shopBtn.GetComponent<Button>().interactable = true;
		Destroy(fng,0.5f);
		LeanTween.moveLocalX(Host, -600, 1);
		Destroy(Host, 1);
	}

	public void PlayTransit(){
		// The transition object lives 2.5 s, longer than the 2 s that callers wait before loading
		// the next scene.
		GameObject g = Instantiate(transit);
		sound.sd.PlayTransitSd(); 
		if(g){Destroy(g, 2.5f);}
	}

	/// <summary>
	/// The flag is inverted: ShowShop(false) opens the shop and hides closet, girl and done button;
	/// ShowShop(true) closes it and resets the closet to list 0.
	/// </summary>
	public void ShowShop(bool s){
		sound.sd.PlayClick(); 
		s = !s;
		shop.SetActive(s);
		if(shop.activeSelf){ sound.sd.PlayBoardSd(); }
		closet.SetActive(!s);
		if(closet.activeSelf){
			closet.GetComponent<closetList>().SetSelectedList(0);
		}
		Girl.SetActive(!s);
		doneBtn.SetActive(!s); 
	}
	/// <summary>
	/// Same inverted flag as ShowShop; the close button is rewired to ShowCoinShop(true), which
	/// hides the store.
	/// </summary>
	public void ShowCoinShop(bool s){
		sound.sd.PlayClick(); 
		s = !s;
		store.SetActive(s);
		if(store.activeSelf){ 
			sound.sd.PlayBoardSd(); 
			Button closeBtn = store.transform.GetChild(0).GetChild(1).GetComponent<Button>();
			// Listeners are cleared on every open so repeated openings do not stack duplicate
			// handlers.
			closeBtn.onClick.RemoveAllListeners();
			closeBtn.onClick.AddListener(() =>
			{
				ShowCoinShop(true);
			});

			List<Button> bts = new List<Button>();
			// Prices must be fetched before the loop reads purchase.price[i], which needs at least
			// one entry per product row.
			purchase.GetPrices();
			// Under the store's first child, child 1 is the close button and child 3 holds the
			// product rows; each row's child 2 is its buy button, with the label as that button's
			// first child.
			for(int i=0; i < store.transform.GetChild(0).GetChild(3).childCount; i++){
				Button b = store.transform.GetChild(0).GetChild(3).GetChild(i).GetChild(2).GetComponent<Button>();
				// Each button is renamed to its row index so the loop below can map "0" to "3"
				// onto the four coin packs; any further rows get a price label but no handler.
				b.name = i.ToString();
				b.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = purchase.price[i];
				bts.Add(b);
			}
			foreach(Button b in bts){
				b.onClick.RemoveAllListeners();
				if(b.name == "0"){
					b.onClick.AddListener(() =>
            		{
                		purchase.Buy500();
						// The coin display refreshes after each purchase call, and only when a
						// shop object is assigned.
						if(shop){shop.GetComponent<shop>().SetCoinTag();}
					});
				}
				if(b.name == "1"){
					b.onClick.AddListener(() =>
            		{
                		purchase.Buy1200();
						if(shop){shop.GetComponent<shop>().SetCoinTag();}
					});
				}

				if(b.name == "2"){
					b.onClick.AddListener(() =>
            		{
                		purchase.Buy2800();
						if(shop){shop.GetComponent<shop>().SetCoinTag();}
					});
				}

				if(b.name == "3"){
					b.onClick.AddListener(() =>
            		{
                		purchase.Buy6500();
						if(shop){shop.GetComponent<shop>().SetCoinTag();}
					});
				}
			}
		}
	}

	IEnumerator ReadytoGo(){
		sound.sd.PlayClick();
		yield return new WaitForSeconds(0.1f);
		doneBtn.SetActive(false); closet.SetActive(false);
		yield return new WaitForSeconds(.5f);
		// Slides the girl to centre stage; Restyle reverses this by moving her back to x 3.5 and
		// restoring the closet.
		LeanTween.moveLocalX(Girl, 0.1f, 0.5f);
		yield return new WaitForSeconds(1.5f);
		ready.SetActive(true);
	}

	public void ReStyleGirl(){ sound.sd.PlayClick(); StartCoroutine(Restyle()); }
	IEnumerator Restyle(){
		yield return new WaitForSeconds(0.1f);
		ready.SetActive(false);
		yield return new WaitForSeconds(.5f);
		LeanTween.moveLocalX(Girl, 3.5f, 0.5f);
		yield return new WaitForSeconds(1.5f);
		closet.SetActive(true); doneBtn.SetActive(true);
	}

	public void ShowDown(){ sound.sd.PlayClick(); StartCoroutine(ShowOn()); }
	IEnumerator ShowOn(){
		yield return new WaitForSeconds(0.1f);
		ready.SetActive(false);
		// The rival is Girls[level] from this load order, so the "Girls" resources must hold more
		// than level prefabs.
		Girls = Resources.LoadAll<GameObject>("Girls");
		yield return new WaitForSeconds(2);
		Girl.SetActive(false);
		yield return new WaitForSeconds(1);
		PlayTransit();
		yield return new WaitForSeconds(1);
		ChRoom.SetActive(false);
		VGirl = Instantiate(Girls[level]);
		Girl.SetActive(true);
		// Zero-duration tweens snap the player to a small pose at once, before the reveal.
		LeanTween.scale(Girl, new Vector2(0.8f, 0.8f), 0);
		LeanTween.moveLocal(Girl, new Vector2(2.4f, 1), 0);
		// Rivals tagged "Girl4" keep positive x scale; all others are mirrored with negative x so
		// they face the player.
		if(VGirl.tag == "Girl4"){
			LeanTween.scale(VGirl, new Vector2(0.65f, 0.65f), 0);
			LeanTween.moveLocal(VGirl, new Vector2(-2.0f, 1), 0);
		}else{
			LeanTween.scale(VGirl, new Vector2(-0.65f, 0.65f), 0);
			LeanTween.moveLocal(VGirl, new Vector2(-2.0f, 1), 0);
		}

		
		yield return new WaitForEndOfFrame();
		// The array includes the root, and every transform in it needs a SpriteRenderer; adding
		// the index makes later children draw above earlier ones, e.g. the third gets +2.
		Transform[] ts = Girl.GetComponentsInChildren<Transform>(); 
		for(int i=0;i< ts.Length; i++){
			SpriteRenderer rend = ts[i].GetComponent<SpriteRenderer>();
			rend.sortingOrder += i;
		}

		Transform[] vs = VGirl.GetComponentsInChildren<Transform>(); 
		for(int i=0; i < vs.Length; i++){
			SpriteRenderer rend = vs[i].GetComponent<SpriteRenderer>();
			rend.sortingOrder += i;
		}

		yield return new WaitForSeconds(2);
		stars.SetActive(true);
		yield return new WaitForSeconds(2);
        LeanTween.scale(Girl, new Vector2(1.2f, 1.2f), 0.5f);
		LeanTween.moveLocal(Girl, new Vector2(3.4f, 0), 0.5f);
		if(VGirl.tag == "Girl4"){
			LeanTween.scale(VGirl, new Vector2(1.0f, 1.0f), 0.5f);
			LeanTween.moveLocal(VGirl, new Vector2(-3.0f, -0.1f), 0.5f);
		}else if(VGirl.tag == "Girl5"){
			LeanTween.scale(VGirl, new Vector2(-1.0f, 1.0f), 0.5f);
			LeanTween.moveLocal(VGirl, new Vector2(-3.0f, 0), 0.5f);
		}else{
			LeanTween.scale(VGirl, new Vector2(-1.0f, 1.0f), 0.5f);
			LeanTween.moveLocal(VGirl, new Vector2(-3.0f, -0.15f), 0.5f);
		}
		yield return new WaitForSeconds(1);
		StartCoroutine(HotTemperature());
	}

	IEnumerator HotTemperature(){
		// The rival's base points are derived first, from the current totalp.
		GetVGirlPoints();
		yield return new WaitForSeconds(2);
		int finalp = 0;
		int tr = 0;
		int vr = 0;
		
		// Integer Random.Range excludes its upper bound: 8–10 and 7–8 here; above level 25 the
		// player's multiplier reaches 12 and the rival's 10.
		if(level <= 3){ tr = Random.Range(8,11); vr = Random.Range(7,9); }
		else if(level > 3 && level <= 15){ 
			tr = Random.Range(8,11); vr = Random.Range(7,9); 
		}
		else if(level > 15 && level <= 25){ 
			tr = Random.Range(8,12); vr = Random.Range(7,10);
		}
		else if(level > 25){ tr = Random.Range(8,13); vr = Random.Range(7,11);}

		// Example at level 5 with totalp 50: vtotalp is 60; tr 9 and vr 8 give totalg 450 and
		// totalv 480, so finalp is 530.
		totalg = totalp * tr;
		totalv = vtotalp * vr;
			
		// finalp is the larger score plus 50, so both ratios stay below 1; on a tie the rival gets
		// +10, so its bar ends higher.
		if(totalg > totalv){ finalp = totalg + 50; }
		else if(totalg == totalv){ finalp = totalg + 50; totalv += 10; }
		else{ finalp = totalv + 50; }
		
		hotTemp.SetActive(true);
		sound.sd.PlayScoreSd(); 
		yield return new WaitForSeconds(1);
		// The float cast prevents integer division, which would make both ratios 0.
		hotTemp.GetComponent<hottemp>().p1 = (float)totalg/finalp;
		hotTemp.GetComponent<hottemp>().p2 = (float)totalv/finalp;
	}


	/// <summary>
	/// g1 above g2 counts as a win; equal values go down the losing path.
	/// </summary>
	public void FinishHotTemp(float g1, float g2){ StartCoroutine(DoneHotTemp(g1, g2)); }
	public IEnumerator DoneHotTemp(float g1, float g2){
		hotTemp.SetActive(false);
		yield return new WaitForSeconds(2);
		finalTexts.SetActive(true);
		if(g1 > g2){ finalTexts.GetComponent<finalText>().win = true; }else{ finalTexts.GetComponent<finalText>().lose = true; }
		yield return new WaitForSeconds(1);
		sound.sd.PlayTextSd(); 
		yield return new WaitForSeconds(5);
		finalTexts.SetActive(false);
		yield return new WaitForSeconds(2);
		// The winner moves to centre (x 0.1) and the loser first resizes, then slides off-screen
		// to its own side.
		if(g1 > g2){
			if(VGirl.tag == "Girl4"){
				LeanTween.scale(VGirl, new Vector2(0.65f, 0.65f), 0.5f);
				LeanTween.moveLocal(VGirl, new Vector2(-2.0f, 1), 0.5f);
			}else{
				LeanTween.scale(VGirl, new Vector2(-0.65f, 0.65f), 0.5f);
				LeanTween.moveLocal(VGirl, new Vector2(-2.0f, 1), 0.5f);
			}
			yield return new WaitForSeconds(.5f);
			LeanTween.moveLocal(VGirl, new Vector2(-12f, 1), 1.5f);
			LeanTween.moveLocal(Girl, new Vector2(0.1f, 0), 0.5f);
		}else{
			LeanTween.moveLocal(Girl, new Vector2(2.4f, 1), 0.5f);
			LeanTween.scale(Girl, new Vector2(0.8f, 0.8f), 0.5f);
			yield return new WaitForSeconds(.5f);
			LeanTween.moveLocal(Girl, new Vector2(12.4f, 1), 1.5f);
			LeanTween.moveLocal(VGirl, new Vector2(0.1f, 0), 0.5f);
		}
		yield return new WaitForSeconds(1.5f);
		sound.sd.PlayCheerSd(); 
		yield return new WaitForSeconds(2f);
		sound.sd.PlayWinSd(); 
		fireworks.SetActive(true);
		yield return new WaitForSeconds(6);
		fireworks.SetActive(false);
		showChat.SetActive(true);
		yield return new WaitForSeconds(2);
		if(g1 > g2){ showChat.GetComponent<finalChat>().FinalChat(true);} else{ showChat.GetComponent<finalChat>().FinalChat(false); }
		
	}
    private void GetVGirlPoints(){
        // Rival offset by level band: 1–3 gives -10, 4–7 +10, 8–11 +20, 12–15 +40, 16–20 +60,
        // above 20 +80.
        if(level <= 3){ vtotalp = totalp - 10; }
		else if(level > 3 && level <= 7){ vtotalp = totalp + 10; }
		else if(level > 7 && level <= 11){ vtotalp = totalp + 20;}
		else if(level > 11 && level <= 15){ vtotalp = totalp + 40;}
		else if(level > 15 && level <= 20){ vtotalp = totalp + 60;}
		else{ vtotalp = totalp + 80; }
	}
	public void ExittoMenu(){
		sound.sd.PlayClick();
        StartCoroutine(BacktoMenu());
	}

	public IEnumerator BacktoMenu(){
		yield return new WaitForSeconds(1);
		PlayTransit();
        yield return new WaitForSeconds(2);
		// Music stops before the menu loads.
		music.ms.StopMS();
        SceneManager.LoadScene("MenuScene");
	}

	public void WinTheShow(){ sound.sd.PlayClick(); StartCoroutine(WinBack()); }
	public void LoseTheShow(){ sound.sd.PlayClick(); StartCoroutine(LoseBack()); }
	IEnumerator WinBack(){
		List<int> lvlist = new List<int>();
		// Progress is stored as a list of unlocked level numbers. The first win ever creates it as
		// 0 and the next level, which later wins append the same way.
		if(!PlayerPrefs.HasKey("levels")){
			// The first win at level 1 stores [0, 2].
			lvlist.Add(0); lvlist.Add(level+1);
			PlayerPrefsX.SetIntArray("levels", lvlist.ToArray());
			winnew = true;
		}else{
			levels = PlayerPrefsX.GetIntArray("levels");
			// A win adds level+1 only if it is not yet listed and level is below 47; anything else
			// counts as a replayed win.
			if(!levels.Contains(level+1) && level < 47){
				lvlist = levels.ToList();
				lvlist.Add(level+1);
				levels = lvlist.ToArray();
				PlayerPrefsX.SetIntArray("levels", levels);
				winnew = true;
			}else{
				winold = true;
			}
		}
		// The unlocked list is written to disk before the scene changes.
		PlayerPrefs.Save();
		yield return new WaitForSeconds(1);
		PlayTransit();
		yield return new WaitForSeconds(2);
        SceneManager.LoadScene("MapScene");
	}
	/// <summary>
	/// A loss changes no saved progress and only returns to the map.
	/// </summary>
	IEnumerator LoseBack(){
		yield return new WaitForSeconds(1);
		PlayTransit();
		yield return new WaitForSeconds(2);
        SceneManager.LoadScene("MapScene");
	}
}
