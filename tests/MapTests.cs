/*
 * Plays the menu, intro and map scenes through timed waits, clicks and drags, and checks what they
 * show and store. The tests cover when scenes change, the intro's timed chat, which level buttons
 * open and where the marker and camera go. They also cover spending, refilling and buying tickets,
 * the reward after a show and camera dragging. Ago builds ticket stamps relative to now, and Until
 * measures in game time how long a scene change takes. The ticket figures fit one ticket per 1800
 * s, up to five.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests : Play
{
    /// <summary>
    /// Seven saved entries unlock buttons 1 to 7 by the rule the map test checks, so level 7 can be
    /// chosen.
    /// </summary>
    static readonly int[] SevenLevels = { 0, 1, 2, 3, 4, 5, 6 };
    /// <summary>
    /// Rows ends in a slash so that a row name can be appended to it.
    /// </summary>
    const string Count = "ticketBtn/count/number", Timer = "ticketBtn/timer", Rows = "ticketBox/panel/rows/";

    static string Scene => SceneManager.GetActiveScene().name;
    static float X(string path) => At(path).transform.localPosition.x;

    /// <summary>A saved "time" stamp SECONDS ago; the scripts round to whole seconds, so 0.4 s is
    /// left for the start to load without changing the result.</summary>
    static string Ago(double seconds) => DateTime.Now.AddSeconds(0.4 - seconds).ToBinary().ToString();

    /// <summary>Runs frames until DONE holds; returns the game seconds that took.</summary>
    static double Until(Func<bool> done)
    {
        double start = Engine.time;
        while (!done())
        {
            // The test fails after 30 game seconds. The 0.016 s steps make the returned time
            // accurate only to about one step, which the InRange bounds allow for.
            Assert.True(Engine.time - start < 30, "timed out");
            Do("wait 0.016");
        }
        return Engine.time - start;
    }

    [Theory]
    [InlineData(false, "PromoScene")]
    [InlineData(true, "MapScene")]
    public void Play_shows_the_transit_then_opens_the_intro_or_with_progress_the_map(bool progress, string next)
    {
        // Two saved levels count as progress, so Play leads to the map instead of the intro.
        if (progress) Saved(("levels", new[] { 0, 1 }));
        Game.Start("MenuScene");
        Do("wait 0.02", "click playBtn", "wait 0.5");
        Assert.NotNull(At("transit(Clone)"));
        Do("wait 1.9");
        // 2.4 s after the click the menu is still active, and 2.6 s after it the next scene is,
        // which brackets the switch.
        Assert.Equal("MenuScene", Scene);
        Do("wait 0.2");
        Assert.Equal(next, Scene);
    }

    [Fact]
    public void Intro_runs_two_timed_exchanges_then_play_stops_the_music_and_opens_the_first_show()
    {
        Game.Start("MenuScene");
        Do("wait 0.02", "click playBtn");
        Until(() => Scene == "PromoScene");
        bool On(string path) => At(path).activeSelf;
        // Times are counted from reaching the intro: the first chatter bubble appears between 1.9
        // and 2.1 s and the reply by 6.1 s. Both hide by 11.1 s, and the second exchange begins by
        // 13.1 s.
        Do("wait 1.9");
        Assert.False(On("chatter"));
        Do("wait 0.2");
        Assert.True(On("chatter") && !On("girltalk"));
        Do("wait 4");
        Assert.True(On("girltalk"));
        Do("wait 5");
        Assert.False(On("chatter") || On("girltalk"));
        Do("wait 2");
        Assert.True(On("chatter") && !On("girltalk"));
        Assert.StartsWith("I wish you can become the queen", Text("chatter/bubble/text"));
        Do("wait 4");
        Assert.True(On("girltalk"));
        Assert.StartsWith("Yes, i know.", Text("girltalk/bubble/text"));
        Do("wait 4.8");
        // The play button appears between 21.9 and 22.1 s after reaching the intro, with the music
        // already playing.
        Assert.False(On("playPm"));
        Do("wait 0.2");
        Assert.True(On("playPm") && music.ms.audioMusic.isPlaying);

        Do("click playPm");
        // The game scene opens 2.4 to 2.6 s after the click, and by then the music has stopped.
        Assert.InRange(Until(() => Scene == "GameScene"), 2.4, 2.6);
        Assert.False(music.ms.audioMusic.isPlaying);
    }

    [Theory]
    [InlineData(false, 1, 90f, 90f)]
    [InlineData(true, 3, 180f, 270f)]
    public void Map_unlocks_a_button_per_saved_level_marks_the_furthest_and_places_the_marker(bool progress, int unlocked, float placed, float moved)
    {
        // Progress grew since the last visit: lastmax 1, now three levels (furthest index 2).
        if (progress) Saved(("levels", new[] { 0, 1, 2 }), ("lastposx", 180f), ("lastmax", 1));
        Game.Start("MapScene");
        Do("wait 0.5");
        var buttons = At("maplevels").transform;
        Assert.Equal(Enumerable.Range(1, 47).Select(i => i.ToString()), Enumerable.Range(0, buttons.childCount).Select(i => buttons.GetChild(i).name));
        for (int i = 1; i <= 47; i++)
        {
            // With U unlocked, buttons 1 to U show a two-digit label such as 03, and only button U
            // shows the mark.
            Assert.Equal(i <= unlocked, At($"maplevels/{i}/btn/label").activeSelf);
            Assert.Equal(i == unlocked, At($"maplevels/{i}/btn/mark").activeSelf);
            if (i <= unlocked) Assert.Equal(i.ToString("00"), Text($"maplevels/{i}/btn/label"));
        }
        // The marker and camera start at 90 on a fresh save and at the saved lastposx of 180 with
        // progress.
        Assert.Equal(placed, X("spot"));
        Assert.Equal(placed, X("Main Camera"));
        Do("wait 0.8");
        // Without new progress the marker stays at 90. With it, the marker is strictly between 180
        // and 270 after 0.8 s and has reached 270 by 1.6 s.
        Assert.True(moved == placed ? X("spot") == placed : X("spot") > placed && X("spot") < moved);
        Do("wait 0.8");
        Assert.Equal(moved, X("spot"));
    }

    [Theory]
    [InlineData(0, 5, 4, true)]
    [InlineData(1, 5, 5, true)]
    [InlineData(0, 0, 0, false)]
    public void Choosing_a_level_spends_a_ticket_unless_unlimited_and_opens_the_rival_chat_or_the_ticket_box(int unlimited, int tickets, int left, bool chat)
    {
        Saved(("levels", SevenLevels), ("uticket", unlimited), ("ticket", tickets), ("time", Ago(60)));
        Game.Start("MapScene");
        // The button is clicked twice, yet the first row ends with 4 of 5 tickets, so the second
        // click spends none.
        Do("wait 1.5", "click maplevels/7/btn", "click maplevels/7/btn", "wait 3.3");
        bool spent = tickets != left;
        Assert.Equal(left, controller.ticket);
        Assert.Equal(left, PlayerPrefs.GetInt("ticket"));
        var stamp = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("time")));
        // Only a spent ticket rewrites the stamp: the saved one was 60 s old, so an age under 10 s
        // means it was just set.
        Assert.Equal(spent, (DateTime.Now - stamp).TotalSeconds < 10);
        var countdown = Get<fillTicket>("ticketBtn");
        // Spending also restarts the countdown near its full length, above 1795 s.
        Assert.Equal(spent, countdown.timetick && countdown.time > 1795);
        Assert.Equal(chat, At("mapChat").activeSelf);
        Assert.Equal(!chat, At("ticketBox").activeSelf);
        // Level 7's rival is Girls[7], tagged Girl3 by the start: the third avatar.
        if (chat) Assert.Equal("chatter2", Get<mapChatSC>("mapChat").avatar.name);
    }

    [Fact]
    public void Rival_chat_shows_the_rivals_line_then_the_reply_and_play_starts_that_level()
    {
        var replies = new Dictionary<string, string> { ["Glad to hear"] = "We'll see", ["The show is not"] = "I heard", ["Joining the show"] = "Let's see" };
        Saved(("levels", SevenLevels));
        Game.Start("MapScene");
        Do("wait 1.5", "click maplevels/7/btn");
        Until(() => At("mapChat").activeSelf);
        Do("wait 2.9");
        // The rival's line and the play button appear between 2.9 and 3.1 s after the chat opens,
        // while the player's bubble is still hidden.
        Assert.False(At("mapChat/bubbles/rival").activeSelf || At("mapChat/play").activeSelf);
        Do("wait 0.2");
        Assert.True(At("mapChat/bubbles/rival").activeSelf && At("mapChat/play").activeSelf);
        Assert.False(At("mapChat/bubbles/player").activeSelf);
        Assert.Equal("chatter2", Get<UnityEngine.UI.Image>("mapChat/bubbles/rival/avatar").sprite.name);
        // Single picks the reply for the rival line shown, and fails if that line matches no key
        // or more than one.
        var reply = replies.Single(p => Text("mapChat/bubbles/rival/bubble/text").StartsWith(p.Key)).Value;
        Do("wait 2");
        Assert.StartsWith(reply, Text("mapChat/bubbles/player/bubble/text"));

        // Play records level 7, shows the map transit within 0.6 s and opens the game scene within
        // 2 s more.
        Do("click mapChat/play", "wait 0.6");
        Assert.Equal(7, controller.level);
        Assert.True(At("maptransit").activeSelf);
        Do("wait 2");
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void Tickets_show_full_on_a_fresh_save_and_catch_up_for_the_time_away()
    {
        Game.Start("MapScene");
        Do("wait 0.02");
        Assert.Equal(("5", "FULL"), (Text(Count), Text(Timer)));

        // Back on the map 4000 s after the last ticket was spent: two more, 1400 s to the next.
        Saved(("ticket", 2), ("time", Ago(4000)));
        SceneManager.LoadScene("MapScene");
        Do("wait 0.04");
        // 23:20 is the 1400 s left, since 4000 s holds two 1800 s periods with 400 s over.
        Assert.Equal(("4", "23:20"), (Text(Count), Text(Timer)));
        Assert.Equal(4, PlayerPrefs.GetInt("ticket"));
        Do("wait 1.5");
        Assert.Equal("23:18", Text(Timer));
    }

    /// <summary>
    /// 9000 s is five whole periods, so the stock is full. 8995 s gives four tickets with 5 s to
    /// go. 1795 s adds none to the saved 3 and leaves 5 s.
    /// </summary>
    [Theory]
    [InlineData(9000, 0, "5", "FULL", "5", "FULL")]
    [InlineData(8995, 0, "4", "00:05", "5", "FULL")]
    [InlineData(1795, 3, "3", "00:05", "4", "29:59")]
    public void Ticket_catch_up_adds_by_the_time_away_and_the_countdown_adds_one_at_zero(int away, int saved, string count, string timer, string countAfter, string timerAfter)
    {
        Saved(("ticket", saved), ("time", Ago(away)));
        Game.Start("MapScene");
        Do("wait 0.02");
        Assert.Equal((count, timer), (Text(Count), Text(Timer)));
        Assert.Equal(int.Parse(count), PlayerPrefs.GetInt("ticket"));
        // The 5.1 s wait passes the 5 s left and adds a ticket. In the last row the new countdown
        // has already run 0.1 s, so it shows 29:59.
        Do("wait 5.1");
        Assert.Equal((countAfter, timerAfter), (Text(Count), Text(Timer)));
        Assert.Equal(int.Parse(countAfter), PlayerPrefs.GetInt("ticket"));
    }

    [Fact]
    public void Ticket_box_shows_the_store_prices_and_buys_a_refill_or_unlimited_tickets_only_when_paid()
    {
        Saved(("ticket", 2), ("time", Ago(60)));
        Game.Start("MapScene");
        Do("wait 1.5", "click ticketBtn");
        Assert.True(At("ticketBox").activeSelf);
        Assert.Equal("$1.49", Text(Rows + "refill/buy/price"));
        Assert.Equal("$4.99", Text(Rows + "unlimited/buy/price"));

        // Neither purchase is approved, so both fail, are logged with their product ids and change
        // nothing.
        Do($"click {Rows}refill/buy", $"click {Rows}unlimited/buy");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.draretia.princessshow.fillticket'", output.ToString());
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'com.draretia.princessshow.unlimitticket'", output.ToString());
        Assert.Equal((2, 0, "2"), (controller.ticket, controller.uticket, Text(Count)));
        Assert.NotEqual("FULL", Text(Timer));
        Assert.False(At("ticketBtn/count/unlimited").activeSelf);

        // Each purchase needs its own approval, because the stub store clears the flag when it
        // lets one through.
        UnityPurchasing.ApproveNextPurchase();
        Do($"click {Rows}refill/buy");
        // A paid refill goes from 2 tickets to five, and the countdown then shows FULL.
        Assert.Equal((5, "5", "FULL"), (controller.ticket, Text(Count), Text(Timer)));
        Assert.Equal(5, PlayerPrefs.GetInt("ticket"));

        UnityPurchasing.ApproveNextPurchase();
        Do($"click {Rows}unlimited/buy");
        Assert.True(At("ticketBtn/count/unlimited").activeSelf);
        Assert.Equal((1, 1), (controller.uticket, PlayerPrefs.GetInt("uticket")));
    }

    [Theory]
    [InlineData(true, "newWin", 60, 80)]
    [InlineData(false, "replay", 20, 30)]
    public void Reward_after_a_show_shows_coins_and_collecting_adds_them_and_a_ticket(bool newWin, string panel, int min, int max)
    {
        Saved(("ticket", 3), ("time", Ago(60)), ("coin", 100));
        // These are set before the start so the map opens with the reward for a new win or for a
        // replay.
        controller.winnew = newWin;
        controller.winold = !newWin;
        Game.Start("MapScene");
        Do("wait 1.7");
        Assert.True(At("RewardUI/" + panel).activeSelf);
        int coins = int.Parse(Text($"RewardUI/{panel}/coins/amount"));
        // A new win pays 60 to 80 coins, and a replay pays 20 to 30.
        Assert.InRange(coins, min, max);

        Do($"click RewardUI/{panel}/collect");
        Assert.False(At("RewardUI").activeSelf);
        // Collecting adds the shown coins to the saved 100 and one ticket, taking 3 to 4, both in
        // the controller and in PlayerPrefs.
        Assert.Equal((100 + coins, 4), (controller.coin, controller.ticket));
        Assert.Equal((100 + coins, 4), (PlayerPrefs.GetInt("coin"), PlayerPrefs.GetInt("ticket")));
    }

    [Fact]
    public void Dragging_moves_the_camera_against_the_drag_within_the_map_but_not_under_the_reward_or_ticket_box()
    {
        controller.winnew = true;
        Game.Start("MapScene");
        Do("wait 1.7", "drag 1000 360 200 360", "wait 1");
        Assert.Equal(90, X("Main Camera"));
        // The camera moves against the drag. A rightward drag of 800 from 90 would give -710,
        // which is held at the left edge, 0.
        Do("click RewardUI/newWin/collect", "drag 200 360 1000 360", "wait 1");
        Assert.Equal(0, X("Main Camera"));
        Do("drag 1000 360 200 360", "wait 6");
        // An 800 leftward drag moves the camera to about 800, eased so that it is within 0.1 after
        // 6 s.
        Assert.InRange(X("Main Camera"), 799.9, 800);
        // Four drags of 1260 would carry the camera to 5840, but it stops at the right edge, 4230.
        for (int i = 0; i < 4; i++) Do("drag 1270 360 10 360", "wait 2");
        Assert.Equal(4230, X("Main Camera"));

        Do("click ticketBtn", "drag 200 360 1000 360", "wait 2");
        Assert.Equal(4230, X("Main Camera"));
    }

    [Fact]
    public void Exit_button_goes_back_to_the_menu_with_the_music_stopped()
    {
        Saved(("levels", new[] { 0, 1 }));
        Game.Start("MenuScene");
        Do("wait 0.02", "click playBtn");
        Until(() => Scene == "MapScene");
        Assert.True(music.ms.audioMusic.isPlaying);

        Do("wait 1.5", "click exitBtn", "wait 1.1");
        // The transit shows within 1.1 s of the click, and the menu opens 1.8 to 2 s later. The
        // music is stopped on arrival and playing again one 0.02 s wait after.
        Assert.True(At("maptransit").activeSelf);
        Assert.InRange(Until(() => Scene == "MenuScene"), 1.8, 2);
        Assert.False(music.ms.audioMusic.isPlaying);
        Do("wait 0.02");
        Assert.True(music.ms.audioMusic.isPlaying);
    }
}
