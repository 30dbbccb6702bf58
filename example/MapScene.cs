// The start's plain object tree for the level map (MapScene), as ../shared/SCENES.md lists it,
// with the handlers a scene would have wired in the editor.
using UnityEngine;
using UnityEngine.UI;

public static partial class Game
{
    static void MapScene()
    {
        // The controller's Purchaser is fetched so the ticket rows below can wire its methods.
        var c = Common();
        var purchaser = c.GetComponent<Purchaser>();
        c.stars = Obj("stars", null, false);
        // The map behaviour lives on the camera object, tagged MainCamera and placed at the same z
        // of -8.2 as both camera bounds set below.
        var cam = Obj("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -8.2f);
        Add<Camera>(cam);
        var m = Add<map>(cam);
        m.maps = new System.Collections.Generic.List<GameObject>();
        m.maplevels = Obj("maplevels");
        m.Map = Prefab("level");
        var btn = Obj("btn", m.Map);
        Add<Image>(btn);
        Add<Button>(btn);
        Text("label", btn, false);
        Obj("mark", btn, false);
        m.spot = Obj("spot");
        m.ticketicon = Prefab("ticketicon");
        // The camera's range runs along x from 0 to 4230, with y and z fixed.
        m.minCamPos = new Vector3(0, 0, -8.2f);
        m.maxCamPos = new Vector3(4230, 0, -8.2f);
        m.mapBtnSp = Sprites("mapBtn", 1);
        m.chatterSp = Sprites("chatter", 5);

        // ticketBtn gets no click listener here.
        m.ticketBtn = Obj("ticketBtn");
        Add<Button>(m.ticketBtn);
        Add<fillTicket>(m.ticketBtn);
        var count = Obj("count", m.ticketBtn);
        Text("number", count);
        Obj("unlimited", count, false);
        Text("timer", m.ticketBtn);

        m.ticketBox = Obj("ticketBox", null, false);
        var panel = Obj("panel", m.ticketBox);
        Obj("title", panel);
        Btn("close", panel, () => m.ShowTicketUI(true));
        Obj("text", panel);
        var rows = Obj("rows", panel);
        Obj("header", rows);
        // Each row's buy button calls the given Purchaser method and is reached as, for example,
        // ticketBox/panel/rows/refill/buy once ticketBox is active.
        void Row(string name, UnityEngine.Events.UnityAction buy)
        {
            var row = Obj(name, rows);
            Obj("icon", row);
            Obj("label", row);
            Text("price", Btn("buy", row, buy).gameObject);
        }
        Row("refill", purchaser.FillTickets);
        Row("unlimited", purchaser.UnlimitTickets);

        m.mapChat = Obj("mapChat", null, false);
        // mapChatSC is handed the camera object, the one carrying map.
        Add<mapChatSC>(m.mapChat).cam = cam;
        Obj("background", m.mapChat);
        var bubbles = Obj("bubbles", m.mapChat);
        var rival = Obj("rival", bubbles, false);
        Text("text", Obj("bubble", rival));
        Add<Image>(Obj("avatar", rival));
        Text("text", Obj("bubble", Obj("player", bubbles, false)));
        Btn("play", m.mapChat, null, false);

        m.RewardUI = Obj("RewardUI", null, false);
        // Both reward panels start inactive under an inactive RewardUI, so their collect buttons,
        // which have no listener, cannot be clicked until both levels are activated.
        foreach (var name in new[] { "newWin", "replay" })
        {
            var reward = Obj(name, m.RewardUI, false);
            Obj("title", reward);
            Obj("stars", reward);
            var coins = Obj("coins", reward);
            Obj("icon", coins);
            Obj("label", coins);
            Obj("plus", coins);
            Text("amount", coins);
            Btn("collect", reward);
        }
        m.maptransit = Obj("maptransit", null, false);
        Btn("exitBtn", null, m.ExittoMenu);
    }
}
