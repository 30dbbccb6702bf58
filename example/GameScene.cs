// The start's plain object tree for the show (GameScene), as ../shared/SCENES.md lists it, with
// the handlers a scene would have wired in the editor.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Game
{
    static void GameScene()
    {
        // All of this is built while LoadScene's loading flag is set, so no Awake runs until the
        // whole tree, including the controller fields set here, exists.
        var c = Common();
        c.itemBtnImg = Sprites("itemBtn", 9);
        c.showBGImg = Sprites("showBG", 2);
        c.finger = Prefab("finger");
        // A null parent makes levelText a root of its own, as are Girl, closet and the other
        // top-level objects.
        c.levelText = Text("levelText", null);
        c.Girl = Obj("Girl");
        Add<SpriteRenderer>(c.Girl);

        c.closet = Obj("closet");
        var closet = Add<closetList>(c.closet);
        closet.Girl = c.Girl;
        closet.menuList = Obj("menuList", c.closet);
        Obj("list", closet.menuList);
        closet.itemLists = Obj("itemLists", c.closet);
        // Nine children named 0 to 8, each holding a list with a ToggleGroup, give paths such as
        // closet/itemLists/4/list.
        for (int i = 0; i < 9; i++) Add<ToggleGroup>(Obj("list", Obj(i.ToString(), closet.itemLists)));
        closet.itemBtn = Prefab("itemBtn");
        Add<Image>(closet.itemBtn);
        Add<Button>(closet.itemBtn);
        // The lambda captures c, so the handler calls ShowShop(false) on this scene's controller.
        closet.shopBtn = Btn("shopBtn", c.closet, () => c.ShowShop(false)).gameObject;
        Add<Animator>(closet.shopBtn);
        closet.glow = Obj("glow", c.closet, false);
        // Nine prefab icons, each with a Toggle on the root and Images on frame and frame/image;
        // they stay out of the scene until copied.
        closet.icon = Enumerable.Range(0, 9).Select(i =>
        {
            var icon = Prefab("icon" + i);
            Add<Toggle>(icon);
            var frame = Obj("frame", icon);
            Add<Image>(frame);
            Add<Image>(Obj("image", frame));
            return icon;
        }).ToArray();
        closet.item = Enumerable.Range(0, 9).Select(i =>
        {
            var item = Prefab("item" + i);
            Add<SpriteRenderer>(item).sprite = new Sprite { name = "item" + i };
            return item;
        }).ToArray();
        closet.objs = new GameObject[9];
        // One inactive root with no listener is stored in both the controller and the closet, so
        // both fields refer to the same object.
        c.doneBtn = closet.doneBtn = Btn("doneBtn", null, null, false).gameObject;

        c.shop = Obj("shop", null, false);
        var shop = Add<shop>(c.shop);
        shop.menuBtns = Obj("menuBtns", c.shop);
        Obj("list", shop.menuBtns);
        shop.shoplist = Obj("shoplist", c.shop);
        for (int i = 0; i < 9; i++) Obj("list", Obj(i.ToString(), shop.shoplist));
        // The shop's close button, like coinBtn below, gets no listener here, so a click on it
        // counts as handled but runs no handler.
        Btn("close", c.shop);
        shop.coinTag = Obj("coinTag", c.shop);
        Obj("icon", shop.coinTag);
        Text("coins", shop.coinTag);
        shop.noteUI = Obj("noteUI", c.shop, false);
        var note = Obj("panel", shop.noteUI);
        Obj("title", note);
        Obj("text", note);
        Obj("icon", note);
        Btn("close", note);
        Btn("coinBtn", c.shop);
        shop.shopBtn = Prefab("shopBtn");
        Add<Image>(shop.shopBtn);
        Add<Button>(shop.shopBtn);
        shop.itemshop = Prefab("itemshop");
        Add<Image>(Obj("icon", Obj("frame", shop.itemshop)));
        var buy = Btn("buy", shop.itemshop);
        Add<Image>(buy.gameObject);
        Text("label", buy.gameObject);
        Text("price", buy.gameObject);
        shop.buyBSprites = Sprites("buyB", 3);

        c.store = Obj("store", null, false);
        var storePanel = Obj("panel", c.store);
        Obj("title", storePanel);
        Btn("close", storePanel);
        Obj("text", storePanel);
        var packs = Obj("packs", storePanel);
        // One row per string gives paths such as store/panel/packs/1200/buy/price; the buy buttons
        // have no listener.
        foreach (var n in new[] { "500", "1200", "2800", "6500" })
        {
            var row = Obj(n, packs);
            Obj("icon", row);
            Obj("label", row);
            Text("price", Btn("buy", row).gameObject);
        }

        c.ready = Obj("ready", null, false);
        Btn("restyle", c.ready, c.ReStyleGirl);
        Btn("show", c.ready, c.ShowDown);

        c.Host = Obj("Host");
        Text("text", Obj("bubble", c.Host, false));
        c.ChRoom = Obj("ChRoom");
        c.ShowBg = Obj("ShowBg");
        Add<SpriteRenderer>(c.ShowBg);
        c.stars = Obj("stars", null, false);
        c.fireworks = Obj("fireworks", null, false);

        c.hotTemp = Obj("hotTemp", null, false);
        var hot = Add<hottemp>(c.hotTemp);
        // Each pole gets a fill Image starting at fillAmount 0, which show prints as fill=0; pole3
        // and pole4 start inactive.
        GameObject Pole(string name, bool active)
        {
            var pole = Obj(name, c.hotTemp, active);
            Add<Image>(Obj("fill", pole)).fillAmount = 0;
            return pole;
        }
        hot.pole1 = Pole("pole1", true);
        hot.pole2 = Pole("pole2", true);
        hot.pole3 = Pole("pole3", false);
        hot.pole4 = Pole("pole4", false);
        Obj("heartIcon", c.hotTemp);
        Obj("likeIcon", c.hotTemp, false);
        hot.heartBtn = Btn("heartBtn", c.hotTemp, hot.HitHeartButton).gameObject;
        // Starts not interactable, so even once hotTemp is active, a click on hotTemp/heartBtn
        // reports nothing happens until code enables it.
        hot.heartBtn.GetComponent<Button>().interactable = false;
        hot.likeBtn = Btn("likeBtn", c.hotTemp, hot.HitLikeButton, false).gameObject;
        hot.heartdop = Prefab("heartdrop");
        hot.likedrop = Prefab("likedrop");

        c.finalTexts = Obj("finalTexts", null, false);
        Add<finalText>(c.finalTexts);
        Add<Animator>(c.finalTexts);

        c.showChat = Obj("showChat", null, false);
        Add<finalChat>(c.showChat);
        Obj("background", c.showChat);
        var bubbles = Obj("bubbles", c.showChat);
        // host and player each get an inactive container with bubble/text inside.
        foreach (var n in new[] { "host", "player" }) Text("text", Obj("bubble", Obj(n, bubbles, false)));
        Btn("win", c.showChat, c.WinTheShow, false);
        Btn("lose", c.showChat, c.LoseTheShow, false);

        // These two are roots, so their paths are just exitBtn and coinBtn, distinct from
        // shop/coinBtn.
        Btn("exitBtn", null, c.ExittoMenu);
        Btn("coinBtn", null, () => c.ShowCoinShop(false));
    }
}
