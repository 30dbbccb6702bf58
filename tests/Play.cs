using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays from a fresh start: the scripts' static state as a new process has it, its own
/// PlayerPrefs file, and the start's output captured.
/// </summary>
public abstract class Play : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    protected readonly StringWriter output = new StringWriter();

    // The scripts' static fields as a new process starts with them.
    static readonly (FieldInfo field, object value)[] fresh = typeof(controller).Assembly.GetTypes()
        .Where(t => !t.Name.Contains('<'))
        .SelectMany(t =>
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        })
        .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
        foreach (var (field, value) in fresh) field.SetValue(null, value);
        Game.Out = output;
    }

    public void Dispose() => File.Delete(prefs);

    protected static void Do(params string[] commands)
    {
        foreach (var c in commands) Game.Command(c);
    }

    protected static GameObject At(string path) => Game.Find(path);
    protected static T Get<T>(string path) => Game.Find(path).GetComponent<T>();
    protected static string Text(string path) => Get<TMPro.TMP_Text>(path).text;

    /// <summary>Saved progress as an earlier run would have left it.</summary>
    protected static void Saved(params (string key, object value)[] values)
    {
        foreach (var (key, value) in values)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else if (value is int[] a) PlayerPrefsX.SetIntArray(key, a);
            else PlayerPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
    }
}
