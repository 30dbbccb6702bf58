// The start's plain object trees for the menu's scenes and the intro, as ../shared/SCENES.md lists
// them, with the handlers a scene would have wired in the editor.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Game
{
    static void MenuScene()
    {
        var c = Common();
        var purchaser = c.GetComponent<Purchaser>();
        // Only playBtn and the restore, yes and no buttons are wired; exit and settingsBtn get no
        // listener.
        var menu = Add<menuSc>(Obj("menu"));
        Btn("playBtn", null, menu.PlayGame);
        var set = Add<setBtn>(Obj("setBtn"));
        Add<Animator>(set.gameObject);
        menu.setBtn = set.gameObject;
        // The settings panel is a child of setBtn's object, so its paths start with
        // setBtn/settings.
        var panel = Obj("settings", set.gameObject);
        Btn("exit", panel);
        c.soundBtn = Add<Toggle>(Obj("soundBtn", panel)).gameObject;
        c.musicBtn = Add<Toggle>(Obj("musicBtn", panel)).gameObject;
        Btn("restore", panel, purchaser.RestorePurchases);
        Btn("settingsBtn", set.gameObject);
        set.exitUI = Obj("exitUI", null, false);
        Btn("yes", set.exitUI, menu.QuitGame);
        Btn("no", set.exitUI, set.ShowExitUI);
    }

    static void PromoScene()
    {
        Common();
        var p = Add<promo>(Obj("promo"));
        // chatter and girltalk are inactive roots, each with bubble/text inside.
        GameObject Talk(string name)
        {
            var g = Obj(name, null, false);
            Text("text", Obj("bubble", g));
            return g;
        }
        p.chatter = Talk("chatter");
        p.girltalk = Talk("girltalk");
        p.playPm = Btn("playPm", null, p.LoadMap, false).gameObject;
    }

    /// <summary>
    /// Built without Common, so this scene has no sound, music or controller objects; only the font
    /// and its material are supplied.
    /// </summary>
    static void Benchmark03()
    {
        var b = Add<TMPro.Examples.Benchmark03>(Obj("benchmark"));
        b.TheFont = new Font { name = "font", material = new Material { name = "font material" } };
    }
}
