/*
 * Plays the show scene through its phases: the host's greeting, dressing in the closet, buying in
 * the shop and the coin store, the ready panel, the rival and scoring, the two-phase hot meter,
 * and the result with its closing chat. ToMeter saves progress as needed, sets the level and plays
 * up to the meter. TapLikes and Until step frames until a condition holds. The assertions read the
 * static controller, PlayerPrefs and objects found by path.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShowTests : Play
{
    /// <summary>
    /// The host's bubble must show one of these lines.
    /// </summary>
    static readonly string[] Greetings =
    {
        "Dress up and get ready, baby. The show is waiting for you!",
        "Dress up and be on stage, pretty. Let the show begin!",
        "Dress up and be beautiful, sweety. The show will start soon!",
    };

    /// <summary>Opens the show at a level and plays done, show, up to the hot meter's targets.</summary>
    static hottemp ToMeter(int level = 1, bool firstRun = false)
    {
        // A saved level list {0, 1} makes this a returning player. With no save, a first run holds
        // the closet's buttons longer, so the wait grows from 9 s to 22 s.
        if (!firstRun) Saved(("levels", new[] { 0, 1 }));
        // The level is set after Play has reset the statics and before the scene starts, so the
        // show opens at this level.
        controller.level = level;
        Game.Start("GameScene");
        Do(firstRun ? "wait 22" : "wait 9", "click doneBtn", "wait 2.2", "click ready/show", "wait 12.2");
        return Get<hottemp>("hotTemp");
    }

    /// <summary>In the like phase, taps like until the player's meter is full.</summary>
    static void TapLikes()
    {
        var like = Get<Button>("hotTemp/likeBtn");
        // Waits for the like phase, then taps until the button stops being interactable, which the
        // hot meter does once the player's meter is full.
        Until(() => like.gameObject.activeSelf && like.interactable);
        while (like.interactable) Do("click hotTemp/likeBtn");
    }

    /// <summary>Runs one frame at a time until done (at most 150 s of game time).</summary>
    static void Until(Func<bool> done)
    {
        // done is tested before every 0.02 s step and once more after the loop, so a condition
        // that never holds fails the test instead of looping on.
        for (int i = 0; i < 9000 && !done(); i++) Do("wait 0.02");
        Assert.True(done());
    }

    /// <summary>The sprites the player's girl wears, in ordinal order.</summary>
    static string Worn() => string.Join(" ", At("Girl").GetComponentsInChildren<SpriteRenderer>().Skip(1)
        .Select(r => r.sprite.name).Order(StringComparer.Ordinal));

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Show_opens_with_the_hosts_greeting_the_closet_and_a_stage_and_the_tutorial_on_a_first_run(bool firstRun)
    {
        // A returning player is saved as {0, 1}. A first run leaves PlayerPrefs empty.
        if (!firstRun) Saved(("levels", new[] { 0, 1 }));
        Game.Start("GameScene");
        // The greeting bubble is hidden at 1.9 s and shown by 2.1 s.
        Do("wait 1.9");
        Assert.False(At("Host/bubble").activeSelf);
        Do("wait 0.2");
        Assert.True(At("Host/bubble").activeSelf);
        Assert.Contains(Text("Host/bubble/text"), Greetings);
        // At 7.9 s there is still no done button and no show background. By 8.4 s the closet sits
        // at y −20 and the background is one of showBGImg.
        Do("wait 5.8");
        Assert.False(At("doneBtn").activeSelf);
        Assert.Null(Get<SpriteRenderer>("ShowBg").sprite);
        Do("wait 0.5");
        Assert.Equal(-20, At("closet").transform.localPosition.y);
        Assert.True(At("doneBtn").activeSelf);
        Assert.Contains(Get<SpriteRenderer>("ShowBg").sprite, controller.control.showBGImg);
        var blocked = new[] { Get<Button>("doneBtn"), Get<Button>("closet/shopBtn") };
        // On a first run the done and shop buttons start blocked and Host stays. After 13.5 s more
        // (about 21.9 s in), both buttons work and Host is gone in either case.
        Assert.All(blocked, b => Assert.Equal(!firstRun, b.interactable));
        Assert.Equal(firstRun, At("Host") != null);
        Do("wait 13.5");
        Assert.All(blocked, b => Assert.True(b.interactable));
        Assert.Null(At("Host"));
    }

    [Fact]
    public void Closet_shows_free_and_bought_items_and_wears_one_per_category_dress_against_top_and_bottom()
    {
        // The save holds item 5 as bought in category 1.
        Saved(("levels", new[] { 0, 1 }), ("1", new[] { 5 }));
        Game.Start("GameScene");
        Do("wait 9");
        var p = Get<closetList>("closet").points;
        var c = controller.control;
        Assert.Equal(9, At("closet/menuList/list").transform.childCount);
        // With nothing chosen, the girl wears the first item of categories 0, 1 and 4, and totalp
        // is the sum of their points.
        Assert.Equal("item0 item1 item4", Worn());
        Assert.Equal(p[0][0] + p[1][0] + p[4][0], c.totalp);

        Do("click closet/menuList/list/1", "click closet/menuList/list/1");
        Assert.False(At("closet/itemLists/0").activeSelf);
        // A second pick of category 1 still leaves category 0's list hidden. Of its 23 slots, only
        // items 0, 1 and the bought 5 show.
        Assert.Equal(new[] { 0, 1, 5 }, Enumerable.Range(0, 23).Where(i => At("closet/itemLists/1/list/" + i).activeSelf));
        // Chosen twice, the category still puts on one item a tap: until the frame ends the girl
        // holds the three default items and the new dress.
        Assert.True(Engine.Click(At("closet/itemLists/1/list/5")));
        Assert.Equal(4, At("Girl").transform.childCount);
        Do("wait 0.02");
        // After the frame, item 1/5 has replaced category 1's default item1.
        Assert.Equal("Items/1/5 item0 item4", Worn());
        Do("click closet/menuList/list/2", "click closet/itemLists/2/list/0");
        // Choosing from category 2 takes off the category 1 item. Done stays hidden until category
        // 3 is worn as well.
        Assert.Equal("Items/2/0 item0 item4", Worn());
        Assert.False(At("doneBtn").activeSelf);
        Do("click closet/menuList/list/3", "click closet/itemLists/3/list/1");
        Assert.Equal("Items/2/0 Items/3/1 item0 item4", Worn());
        Assert.True(At("doneBtn").activeSelf);
        // totalp follows the worn set: categories 0 and 4 keep their defaults, plus items 2/0 and
        // 3/1.
        Assert.Equal(p[0][0] + p[4][0] + p[2][0] + p[3][1], c.totalp);

        Do("click closet/menuList/list/1", "click closet/itemLists/1/list/0");
        // Going back to category 1 removes both the category 2 and category 3 items, and done
        // stays up.
        Assert.Equal("Items/1/0 item0 item4", Worn());
        Assert.True(At("doneBtn").activeSelf);
        Do("click closet/menuList/list/3", "click closet/itemLists/3/list/0");
        Assert.Equal("Items/3/0 item0 item4", Worn());
        // A category 3 item on its own takes off the category 1 item and hides done.
        Assert.False(At("doneBtn").activeSelf);
        Do("click closet/itemLists/3/list/0");
        // Tapping the worn item again takes it off, and totalp drops to categories 0 and 4.
        Assert.Equal("item0 item4", Worn());
        Assert.Equal(p[0][0] + p[4][0], c.totalp);
    }

    [Fact]
    public void Shop_sells_for_coins_marks_bought_items_opens_the_coin_store_when_short_and_locks_by_level()
    {
        // The save is at level list {0, 5} with 100 coins.
        Saved(("levels", new[] { 0, 5 }), ("coin", 100));
        Game.Start("GameScene");
        Do("wait 9", "click closet/shopBtn", "wait 0.1", "click shop/menuBtns/list/2");
        Assert.False(At("closet").activeSelf || At("shop/shoplist/0").activeSelf);
        Assert.Equal(18, At("shop/shoplist/2/list").transform.childCount);
        Assert.Equal("32", Text("shop/shoplist/2/list/2/buy/price"));

        // The price is 32, so 100 − 32 = 68 coins, saved and shown. Item 2 is added to the array
        // saved under key "2", and its button is relabelled and disabled.
        Do("click shop/shoplist/2/list/2/buy");
        Assert.Equal(68, controller.coin);
        Assert.Equal(68, PlayerPrefs.GetInt("coin"));
        Assert.Equal("68", Text("shop/coinTag/coins"));
        Assert.Equal(new[] { 2 }, PlayerPrefsX.GetIntArray("2"));
        Assert.Equal("CHECK CLOSET", Text("shop/shoplist/2/list/2/buy/label"));
        Assert.False(Get<Button>("shop/shoplist/2/list/2/buy").interactable);

        Assert.Equal("98", Text("shop/shoplist/2/list/7/buy/price"));
        // The price is 98 and only 68 coins are left, so the coin store opens instead and neither
        // coins nor owned items change.
        Do("click shop/shoplist/2/list/7/buy");
        Assert.True(At("store").activeSelf);
        Assert.Equal(68, controller.coin);
        Assert.Equal(new[] { 2 }, PlayerPrefsX.GetIntArray("2"));

        Do("click store/panel/close");
        Assert.False(Get<Button>("shop/shoplist/2/list/8/buy").interactable);
        // Item 8's button is not interactable. A tap on it opens the shop's note panel, and the
        // coins stay at 68.
        Do("click shop/shoplist/2/list/8/buy");
        Assert.True(At("shop/noteUI").activeSelf);
        Assert.Equal(68, controller.coin);

        Do("click shop/noteUI/panel/close", "click shop/close", "click closet/menuList/list/2");
        Assert.False(At("shop/noteUI").activeSelf || At("shop").activeSelf);
        // Back in the closet, the bought item 2 now shows in category 2's list.
        Assert.True(At("closet/itemLists/2/list/2").activeSelf);
    }

    [Fact]
    public void Coin_store_shows_the_pack_prices_declines_an_unpaid_buy_and_adds_an_approved_pack()
    {
        // Each line of prices.txt is a product id, a space, then the price shown on its button.
        var prices = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "prices.txt"));
        Game.Start("GameScene");
        // Opening the store names each pack's buy button by its index.
        Do("wait 0.1", "click coinBtn", "click store/panel/packs/500/0");
        // With no approval the purchase fails and is logged. Coins stay at the unsaved start of
        // 500, and nothing is written to PlayerPrefs.
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.draretia.princessshow.buy500'", output.ToString());
        Assert.Equal(500, controller.coin);
        Assert.Equal(0, controller.noads);
        Assert.False(PlayerPrefs.HasKey("coin") || PlayerPrefs.HasKey("noads"));

        int coins = 500;
        foreach (var (pack, i) in new[] { 500, 1200, 2800, 6500 }.Select((p, i) => (p, i)))
        {
            var price = prices.Single(l => l.StartsWith($"com.draretia.princessshow.buy{pack} ")).Split(' ')[1];
            Assert.Equal(price, Text($"store/panel/packs/{pack}/{i}/price"));
            // noads is reset before each pack, so every approved buy is seen setting it back to 1.
            controller.noads = 0;
            PlayerPrefs.SetInt("noads", 0);
            UnityPurchasing.ApproveNextPurchase();
            Do($"click store/panel/packs/{pack}/{i}");
            // Coins add up pack by pack: 1000, 2200, 5000, 11500.
            coins += pack;
            Assert.Equal(coins, controller.coin);
            Assert.Equal(coins, PlayerPrefs.GetInt("coin"));
            Assert.Equal(1, controller.noads);
            Assert.Equal(1, PlayerPrefs.GetInt("noads"));
        }
    }

    [Fact]
    public void Done_opens_the_ready_panel_and_restyle_brings_back_the_closet()
    {
        Saved(("levels", new[] { 0, 1 }));
        Game.Start("GameScene");
        // Done hides the closet and its own button at once. The ready panel follows about 2 s
        // later.
        Do("wait 9", "click doneBtn", "wait 0.2");
        Assert.False(At("doneBtn").activeSelf || At("closet").activeSelf);
        Do("wait 2");
        Assert.True(At("ready").activeSelf);
        // Restyle reverses this: the ready panel hides, and about 2 s later the closet and done
        // come back.
        Do("click ready/restyle", "wait 0.2");
        Assert.False(At("ready").activeSelf || At("closet").activeSelf);
        Do("wait 2");
        Assert.True(At("closet").activeSelf && At("doneBtn").activeSelf);
    }

    [Theory]
    [InlineData(1, -10, 10, 8)]
    [InlineData(5, 10, 10, 8)]
    [InlineData(9, 20, 10, 8)]
    [InlineData(13, 40, 10, 8)]
    [InlineData(18, 60, 11, 9)]
    [InlineData(30, 80, 12, 10)]
    public void Show_brings_on_the_levels_rival_and_scores_both_from_outfit_points_and_level(int level, int ahead, int maxG, int maxV)
    {
        var hot = ToMeter(level);
        var c = controller.control;
        var rival = At($"rival{level}(Clone)");
        // The rival's tag is Girl plus level % 5 + 1. Level 18 gives 18 % 5 = 3, so Girl4, the one
        // tag left unflipped.
        Assert.Equal("Girl" + (level % 5 + 1), rival.tag);
        Assert.Equal(rival.tag == "Girl4" ? 1 : -1, rival.transform.localScale.x);
        Assert.False(At("ChRoom").activeSelf);

        // The rival's outfit points lead the player's by a level-set amount, from −10 at level 1
        // to 80 at level 30.
        Assert.Equal(c.totalp + ahead, c.vtotalp);
        // Each score is a whole multiple of its outfit points, with multipliers ranging from 8 or
        // 7 up to a cap that rises with the level.
        Assert.Equal(0, c.totalg % c.totalp);
        Assert.InRange(c.totalg / c.totalp, 8, maxG);
        Assert.Equal(0, c.totalv % c.vtotalp);
        Assert.InRange(c.totalv / c.vtotalp, 7, maxV);
        // Both meter targets are divided by the larger score plus 50. For example, totalg 400 and
        // totalv 600 give 650, so p1 ≈ 0.615 and p2 ≈ 0.923.
        float finalp = Math.Max(c.totalg, c.totalv) + 50;
        Assert.Equal(c.totalg / finalp, hot.p1);
        Assert.Equal(c.totalv / finalp, hot.p2);
    }

    [Theory]
    [InlineData(1, 0.03f)]
    [InlineData(30, 0.008f)]
    public void Hot_meter_runs_the_heart_phase_then_the_like_phase_which_alone_decides(int level, float tap)
    {
        var hot = ToMeter(level);
        var heart = Get<Button>("hotTemp/heartBtn");
        // The heart button stays off while the player's meter is below a third of its target.
        Assert.True(hot.p1 > 0 && hot.g1 < hot.p1 / 3 && !heart.interactable);
        Until(() => heart.interactable);
        Assert.InRange(hot.g1, hot.p1 / 3, hot.p1 / 3 + 0.0011f);
        float g1 = hot.g1;
        Do("click hotTemp/heartBtn");
        // One heart tap adds 0.03 at level 1 and 0.008 at level 30, and both fill images track g1
        // and g2.
        Assert.Equal(g1 + tap, hot.g1, 5);
        Assert.Equal(hot.g1, Get<Image>("hotTemp/pole1/fill").fillAmount);
        Assert.Equal(hot.g2, Get<Image>("hotTemp/pole2/fill").fillAmount);
        while (heart.interactable) Do("click hotTemp/heartBtn");
        Assert.True(hot.g1 >= hot.p1);

        // The like phase swaps in poles 3 and 4 and starts both meters near zero again.
        Until(() => At("hotTemp/pole3").activeSelf);
        Assert.False(At("hotTemp/pole1").activeSelf || At("hotTemp/pole2").activeSelf);
        Assert.True(At("hotTemp/pole4").activeSelf && At("hotTemp/likeBtn").activeSelf);
        Assert.True(hot.g1 < 0.002f && hot.g2 < 0.002f);
        // Once the rival's meter is full the like button goes, so a late tap adds nothing.
        Until(() => hot.g2 >= hot.p2);
        float late = hot.g1;
        Do("click hotTemp/likeBtn");
        Assert.Equal(late, hot.g1);
        Until(() => At("finalTexts").activeSelf);
        // With no like taps, the rival's meter fills and the player loses.
        Assert.True(Get<finalText>("finalTexts").lose);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Result_a_higher_meter_wins_a_draw_loses_then_fireworks_and_the_closing_chat(bool win)
    {
        ToMeter();
        // A win comes from filling the player's meter with likes. A 0.5–0.5 tie is forced for the
        // other case and must count as a loss.
        if (win) TapLikes(); else controller.control.FinishHotTemp(0.5f, 0.5f);
        Until(() => At("finalTexts").activeSelf);
        Do("wait 0.1");
        var flags = Get<Animator>("finalTexts");
        Assert.Equal(win, flags.GetBool("win"));
        Assert.Equal(!win, flags.GetBool("lose"));

        Until(() => At("fireworks").activeSelf);
        // The winner, the girl or the rival, is moved to (0.1, 0) while the fireworks run.
        Assert.Equal(new Vector3(0.1f, 0), At(win ? "Girl" : "rival1(Clone)").transform.localPosition);
        Until(() => At("showChat").activeSelf);
        Assert.False(At("fireworks").activeSelf);
        Do("wait 6.1");
        var chat = (Text("showChat/bubbles/host/bubble/text"), Text("showChat/bubbles/player/bubble/text"));
        var lines = win
            ? new[] { ("You're the most beautiful", "Thanks for giving"), ("Wonderful performance", "Thank you. I've"), ("You have a excellent", "Thanks, boss.") }
            : new[] { ("Good job tonight", "No, I don't."), ("You're amazing tonight", "Thanks. I know"), ("Thanks for joining", "Off course, boss.") };
        // Exactly one pair from the matching set must start the host's and the player's lines.
        Assert.Single(lines, l => chat.Item1.StartsWith(l.Item1) && chat.Item2.StartsWith(l.Item2));
        Assert.Equal(win, At("showChat/win").activeSelf);
        Assert.Equal(!win, At("showChat/lose").activeSelf);
    }

    [Theory]
    [InlineData(true, true, "showChat/win", "MapScene", 2)]
    [InlineData(false, true, "showChat/win", "MapScene", 3)]
    [InlineData(true, false, "showChat/lose", "MapScene", 0)]
    [InlineData(false, false, "exitBtn", "MenuScene", 2)]
    public void After_the_result_a_win_saves_progress_a_loss_does_not_both_go_to_the_map_and_exit_to_the_menu(
        bool firstRun, bool tapLike, string button, string scene, int levels)
    {
        // The four cases cover a first or returning run, a win or a loss, and the map or exit
        // button.
        ToMeter(1, firstRun);
        if (tapLike) TapLikes();
        Until(() => At("showChat/win").activeSelf || At("showChat/lose").activeSelf);
        // At 2.9 s after the tap the show scene is still active.
        Do("click " + button, "wait 2.9");
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        // Checked in the frame of the load, before the menu's Start plays its own music.
        Until(() => SceneManager.GetActiveScene().name != "GameScene");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // winnew is set only when leaving by the win button.
        Assert.Equal(button == "showChat/win", controller.winnew);
        // A first-run win saves two entries. A returning win grows {0, 1} to {0, 1, 2}. A
        // first-run loss saves nothing, and the exit keeps the saved two.
        Assert.Equal(levels, PlayerPrefsX.GetIntArray("levels").Length);
        if (levels == 3) Assert.Equal(new[] { 0, 1, 2 }, PlayerPrefsX.GetIntArray("levels"));
        // Leaving by the exit button stops the music before the menu loads.
        if (button == "exitBtn") Assert.False(music.ms.audioMusic.isPlaying);
    }
}
