/*
 * Checks the splash and menu scenes. Each test starts a scene with Game.Start, drives time, keys
 * and clicks through Do, then reads back the active scene, objects found by path, the static music
 * and sound holders and the captured output.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void Splash_holds_three_seconds_then_the_menu_opens_with_its_music()
    {
        Game.Start("SplashScene");
        // The scene is checked 0.1 s either side of the three-second mark: at 2.9 s the splash is
        // still up, and at 3.1 s the menu has loaded.
        Do("wait 2.9");
        Assert.Equal("SplashScene", SceneManager.GetActiveScene().name);
        Do("wait 0.2");
        Assert.Equal("MenuScene", SceneManager.GetActiveScene().name);
        Assert.Contains("scene MenuScene", output.ToString());
        var audio = music.ms.audioMusic;
        Assert.True(audio.isPlaying && audio.loop);
        Assert.Same(music.ms.menums, audio.clip);
        // music.ms is the very component on the menu's "music" object, and it loops the menu clip.
        Assert.Same(music.ms, Get<music>("music"));
    }

    [Fact]
    public void Escape_and_the_exit_button_toggle_the_exit_prompt_and_yes_quits()
    {
        Game.Start("MenuScene");
        Do("wait 0.1", "key escape");
        Assert.True(At("exitUI").activeSelf);
        Do("key escape");
        Assert.False(At("exitUI").activeSelf);
        // The exit button in the settings panel opens the same prompt that escape toggles. No
        // closes the prompt, and yes sets Engine.quit.
        Do("click setBtn/settings/exit");
        Assert.True(At("exitUI").activeSelf);
        Do("click exitUI/no");
        Assert.False(At("exitUI").activeSelf);
        Do("click setBtn/settings/exit", "click exitUI/yes");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void Settings_button_toggles_the_panels_animation_flag()
    {
        Game.Start("MenuScene");
        Do("wait 0.1", "click setBtn/settingsBtn");
        Assert.True(Get<Animator>("setBtn").GetBool("setb"));
        Do("click setBtn/settingsBtn");
        Assert.False(Get<Animator>("setBtn").GetBool("setb"));
    }

    [Fact]
    public void Sound_and_music_toggles_mute_and_stay_in_step_after_a_scene_load()
    {
        Game.Start("MenuScene");
        Do("wait 0.1", "click setBtn/settings/soundBtn", "click setBtn/settings/musicBtn");
        Assert.True(sound.stopsd && music.stopms);
        Assert.True(sound.sd.audioSound.mute && music.ms.audioMusic.mute);

        // Reloading the scene keeps the static mute flags, so both toggles come back on. Turning
        // sound off again unmutes sound alone, and music stays muted.
        SceneManager.LoadScene("MenuScene");
        Do("wait 0.1");
        Assert.True(Get<Toggle>("setBtn/settings/soundBtn").isOn);
        Assert.True(Get<Toggle>("setBtn/settings/musicBtn").isOn);
        Do("click setBtn/settings/soundBtn");
        Assert.False(sound.stopsd || sound.sd.audioSound.mute);
        Assert.False(Get<Toggle>("setBtn/settings/soundBtn").isOn);
        Assert.True(music.ms.audioMusic.mute);
    }

    [Fact]
    public void Restore_purchases_answers_as_the_platform_allows_once_the_store_is_up()
    {
        Game.Start("MenuScene");
        // The first tap comes before any time has passed and finds the store not yet initialized.
        // After 0.1 s the same tap gets the platform check, whose message names
        // Application.platform.
        Do("click setBtn/settings/restore");
        Assert.Contains("RestorePurchases FAIL. Not initialized.", output.ToString());
        Do("wait 0.1", "click setBtn/settings/restore");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform, output.ToString());
    }
}
