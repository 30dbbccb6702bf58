// Small working replacement for LeanTween, the tweening library kept in a game's own assets (not
// the original): moves and scales an object over seconds of game time, advanced by the engine
// stand-in's frame loop; 0 seconds applies at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Only these two curves exist here; the real LeanTween's LeanTweenType offers many more ease
/// types.
/// </summary>
public enum LeanTweenType { linear, easeOutSine }

public class LTDescr
{
    internal GameObject target;
    internal float duration, elapsed;
    internal Action<float> apply;
    internal LeanTweenType ease;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    /// <summary>Advances by one frame; false once finished or its object is gone.</summary>
    internal bool Advance()
    {
        if (!target) return false;
        elapsed += Engine.FrameTime;
        float t = Math.Min(1, elapsed / duration);
        apply(ease == LeanTweenType.easeOutSine ? (float)Math.Sin(t * Math.PI / 2) : t);
        return t < 1;
    }
}

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();

    internal static void Update()
    {
        foreach (var t in tweens.ToList()) if (!t.Advance()) tweens.Remove(t);
    }

    static LTDescr Start(GameObject gameObject, float time, Action<float> apply)
    {
        var tween = new LTDescr { target = gameObject, duration = time, apply = apply };
        if (time <= 0) apply(1);
        else tweens.Add(tween);
        return tween;
    }

    static LTDescr Vector(GameObject gameObject, Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 to, float time)
    {
        var tr = gameObject.transform;
        var from = get(tr);
        return Start(gameObject, time, k => set(tr, Vector3.Lerp(from, to, k)));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var tr = gameObject.transform;
        float from = tr.localPosition.x;
        return Start(gameObject, time, k => tr.localPosition = new Vector3(Mathf.Lerp(from, to, k), tr.localPosition.y, tr.localPosition.z));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var tr = gameObject.transform;
        float from = tr.localPosition.y;
        return Start(gameObject, time, k => tr.localPosition = new Vector3(tr.localPosition.x, Mathf.Lerp(from, to, k), tr.localPosition.z));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) =>
        Vector(gameObject, t => t.localPosition, (t, v) => t.localPosition = v, to, time);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Vector(gameObject, t => t.position, (t, v) => t.position = v, to, time);

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Vector(gameObject, t => t.localScale, (t, v) => t.localScale = v, to, time);
}
