// The start: does the player's part for the scripts in src/. It builds the plain object tree of
// each scene that is loaded (no scene files or art: blank placeholder sprites and clips), wires the
// handlers a scene would have wired in the editor, and runs the typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Game
{
    /// <summary>
    /// Engine.Log is bound in Start to a lambda that reads this field on every call, so assigning
    /// another writer here, even after Start, redirects both the start's reports and the engine's
    /// log.
    /// </summary>
    public static TextWriter Out = Console.Out;

    /// <summary>
    /// The first argument, if any, names the scene to start in. Each line of standard input then
    /// runs as a command until input ends or Engine.quit turns true, and PlayerPrefs are saved once
    /// on the way out.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "SplashScene");
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Command(line);
        PlayerPrefs.Save();
    }

    public static void Start(string scene)
    {
        // Reset comes first because it clears the roots, coroutines, tweens and Resources folders.
        // Everything registered below then lands in an empty world and is in place before
        // LoadScene wakes any behaviour.
        Engine.Reset();
        Engine.Log = line => Out.WriteLine(line);
        Engine.SceneBuilder = Build;
        for (int i = 0; i < 9; i++)
        {
            // Folder i gets the i-th count. For i = 2 the table gives 20, so Icons/2 gets sprites
            // Icons/2/0 to Icons/2/19, and Items/2 gets Items/2/0 to Items/2/19.
            int n = new[] { 24, 23, 20, 22, 18, 15, 24, 21, 14 }[i];
            Engine.AddResources("Icons/" + i, Sprites("Icons/" + i + "/", n));
            Engine.AddResources("Items/" + i, Sprites("Items/" + i + "/", n));
        }
        Engine.AddResources("Girls", Enumerable.Range(0, 48).Select(i =>
        {
            var girl = Prefab("rival" + i);
            girl.AddComponent<SpriteRenderer>();
            // Prefab keeps all 48 out of the scene. Their tags cycle through Girl1 to Girl5:
            // rival7 gets 7 % 5 + 1 = 3, so Girl3.
            girl.tag = "Girl" + (i % 5 + 1);
            return girl;
        }).ToArray());
        Engine.LoadScene(scene);
    }

    static void Build(string scene)
    {
        Out.WriteLine("scene " + scene);
        switch (scene)
        {
            // The splash scene has only the common objects plus loadSc on its own root;
            // Benchmark03 is the one scene built without Common.
            case "SplashScene": Common(); Add<loadSc>(Obj("splash")); break;
            case "MenuScene": MenuScene(); break;
            case "PromoScene": PromoScene(); break;
            case "MapScene": MapScene(); break;
            case "GameScene": GameScene(); break;
            case "Benchmark03": Benchmark03(); break;
            default: Out.WriteLine("no such scene: " + scene); break;
        }
    }

    /// <summary>Runs one command: wait SECONDS, click PATH, key escape, drag X1 Y1 X2 Y2, show.</summary>
    public static void Command(string line)
    {
        // RemoveEmptyEntries lets words be separated by any number of spaces and turns a blank
        // line into a no-op. Numbers use the invariant culture, so 0.5 reads the same on any
        // locale; a word that is not a number throws FormatException out of Command.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w[0])
        {
            // Seconds become whole frames by rounding: wait 0.5 runs 30 frames, while wait 0.005
            // rounds to 0 and runs none. A command with the wrong word count fails its when clause
            // and falls to the help text.
            case "wait" when w.Length == 2: Engine.Run(F(1)); break;
            case "click" when w.Length == 2:
                var target = Find(w[1]);
                if (target == null) Out.WriteLine("no object " + w[1]);
                else if (!Engine.Click(target)) Out.WriteLine("nothing happens at " + w[1]);
                // A frame runs whether or not the click did anything, so each click advances game
                // time by 1/60 s and lets that frame's Updates see its effects.
                Engine.Frame();
                break;
            case "key" when w.Length == 2 && w[1] == "escape": Engine.Key(KeyCode.Escape); Engine.Frame(); break;
            case "drag" when w.Length == 5:
                // Three frames. The first call is a press, since mouseDown is true only when the
                // mouse was not already held; the second moves while held; the third releases at
                // the end point. A drag therefore takes 3/60 s of game time.
                Engine.Mouse(new Vector3(F(1), F(2)), true); Engine.Frame();
                Engine.Mouse(new Vector3(F(3), F(4)), true); Engine.Frame();
                Engine.Mouse(new Vector3(F(3), F(4)), false); Engine.Frame();
                break;
            case "show": foreach (var r in Engine.roots.ToList()) Show(r, r.name); break;
            default: Out.WriteLine("commands: wait SECONDS, click PATH, key escape, drag X1 Y1 X2 Y2, show"); break;
        }
    }

    /// <summary>The live object at PATH: names from a scene root down, joined by /.</summary>
    public static GameObject Find(string path)
    {
        // Segments are matched child by child, and when siblings share a name each is tried in
        // order until one leads to a full match. Inactive objects are found too, so clicking one
        // reports nothing happens rather than no object. Prefabs and assets are never found,
        // because they are not among the roots.
        var names = path.Split('/');
        GameObject Down(GameObject g, int i) =>
            i == names.Length ? g : Enumerable.Range(0, g.transform.childCount).Select(c => g.transform.GetChild(c).gameObject)
                .Where(c => c.name == names[i]).Select(c => Down(c, i + 1)).FirstOrDefault(x => x != null);
        return Engine.roots.Where(r => r.name == names[0]).Select(r => Down(r, 1)).FirstOrDefault(x => x != null);
    }

    static void Show(GameObject g, string path)
    {
        if (!g.activeSelf) return;
        var s = path;
        var at = g.transform.localPosition;
        if (at.x != 0 || at.y != 0) s += $" at={at.x:0.##},{at.y:0.##}";
        // Arms are tried in order, so a Toggle always prints on or off and never reaches the
        // disabled arm. An Image prints fill only below 1, for example fill=0.25. The Transform
        // matches no arm and adds nothing.
        foreach (var c in g.components)
            s += c switch
            {
                TMP_Text t => $" text=\"{t.text}\"",
                Image i => (i.sprite ? " sprite=" + i.sprite.name : "") + (i.fillAmount < 1 ? $" fill={i.fillAmount:0.###}" : ""),
                SpriteRenderer r when r.sprite => " sprite=" + r.sprite.name,
                Toggle t => t.isOn ? " on" : " off",
                Selectable b when !b.interactable => " disabled",
                Animator a => string.Concat(a.flags.Select(f => $" {f.Key}={f.Value}")),
                AudioSource a => (a.mute ? " muted" : "") + (a.isPlaying && a.clip ? " playing=" + a.clip.name : ""),
                _ => ""
            };
        Out.WriteLine(s);
        for (int i = 0; i < g.transform.childCount; i++)
        {
            var child = g.transform.GetChild(i).gameObject;
            Show(child, path + "/" + child.name);
        }
    }

    // Helpers that build the plain object trees.
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent.transform);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// While LoadScene builds, AddComponent does not wake the behaviour; the new tree is woken
    /// after Build returns, so every Awake sees the finished scene.
    /// </summary>
    static T Add<T>(GameObject g) where T : Component, new() => g.AddComponent<T>();

    static Button Btn(string name, GameObject parent, UnityAction click = null, bool active = true)
    {
        // A null click leaves no listener, yet an interactable Button still counts as pressed, so
        // the click command prints no message for it.
        var b = Add<Button>(Obj(name, parent, active));
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, bool active = true) => Add<TextMeshProUGUI>(Obj(name, parent, active));

    static GameObject Prefab(string name) => Engine.Asset(new GameObject(name));

    static Sprite[] Sprites(string name, int count) =>
        Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();

    /// <summary>sound, music and controller with its Purchaser: in every scene of the game.</summary>
    static controller Common()
    {
        var s = Add<sound>(Obj("sound"));
        s.audioSound = Add<AudioSource>(s.gameObject);
        // Reflection gives every public AudioClip field of sound a clip named after the field, so
        // a field added to sound gets one without a change here.
        foreach (var f in typeof(sound).GetFields().Where(f => f.FieldType == typeof(AudioClip))) f.SetValue(s, new AudioClip { name = f.Name });
        var m = Add<music>(Obj("music"));
        m.audioMusic = Add<AudioSource>(m.gameObject);
        m.menums = new AudioClip { name = "menums" };
        m.gamems = new AudioClip { name = "gamems" };
        var c = Add<controller>(Obj("controller"));
        Add<Purchaser>(c.gameObject);
        c.transit = Prefab("transit");
        return c;
    }
}
