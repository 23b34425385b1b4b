// Replacement for LeanTween, which no registry here serves: a small working tween engine with the
// members that the game's scripts call, written from those callers. The tweens run on a behaviour
// that LeanTween creates for itself on first use and keeps across scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This stub has only five ease types, unlike LeanTween, which has many more, so a caller naming
/// any other type will not compile.
/// </summary>
public enum LeanTweenType { linear, easeOutBack, easeInBack, easeInOutCubic, easeOutElastic }

public class LTDescr
{
    internal GameObject target;
    internal float time, delay, elapsed;
    internal Func<Action<float>> begin;
    internal Action<float> apply, onUpdate;
    internal Action onComplete;
    internal LeanTweenType ease;
    internal bool removed;

    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    /// <summary>Reads the start value once the delay ends, then sets the eased share of the way; true when done.</summary>
    internal bool Step(float deltaTime)
    {
        if (delay > 0 && (delay -= deltaTime) > 0) return false;
        if (apply == null) apply = begin();
        elapsed += deltaTime;
        float share = time > 0 ? Mathf.Clamp01(elapsed / time) : 1;
        apply(share < 1 ? Ease(share) : 1);
        return share >= 1;
    }

    float Ease(float x)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeOutBack: x -= 1; return x * x * ((s + 1) * x + s) + 1;
            case LeanTweenType.easeInBack: return x * x * ((s + 1) * x - s);
            case LeanTweenType.easeInOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - Mathf.Pow(-2 * x + 2, 3) / 2;
            case LeanTweenType.easeOutElastic: return Mathf.Pow(2, -10 * x) * Mathf.Sin((x * 10 - 0.75f) * 2 * Mathf.PI / 3) + 1;
            default: return x;
        }
    }
}

public class LeanTweenRunner : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    /// <summary>Runs over a copy, so that a callback may start or cancel tweens or load a scene.</summary>
    void Update()
    {
        foreach (var tween in tweens.ToArray())
        {
            if (tween.removed) continue;
            if (tween.target == null) { tweens.Remove(tween); continue; }
            if (!tween.Step(Time.deltaTime)) continue;
            tween.removed = true;
            tweens.Remove(tween);
            tween.onComplete?.Invoke();
        }
    }
}

public static class LeanTween
{
    static LeanTweenRunner runner;

    static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
    {
        if (runner == null)
        {
            var holder = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(holder);
            runner = holder.AddComponent<LeanTweenRunner>();
        }
        var tween = new LTDescr { target = target, time = time, begin = begin };
        runner.tweens.Add(tween);
        return tween;
    }

    static Vector3 Lerp(Vector3 from, Vector3 to, float share) => share == 1 ? to : Vector3.LerpUnclamped(from, to, share);
    static float Lerp(float from, float to, float share) => share == 1 ? to : from + (to - from) * share;

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, () => { var from = gameObject.transform.position; return e => gameObject.transform.position = Lerp(from, to, e); });

    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time) =>
        Add(rectTransform.gameObject, time, () => { Vector3 from = rectTransform.anchoredPosition; return e => rectTransform.anchoredPosition = Lerp(from, to, e); });

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = null;
        return tween = Add(gameObject, time, () => e => tween.onUpdate?.Invoke(Lerp(from, to, e)));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, () => { var from = gameObject.transform.localScale; return e => gameObject.transform.localScale = Lerp(from, to, e); });

    public static LTDescr scaleZ(GameObject gameObject, float to, float time) =>
        Add(gameObject, time, () =>
        {
            var from = gameObject.transform.localScale.z;
            return e => { var s = gameObject.transform.localScale; s.z = Lerp(from, to, e); gameObject.transform.localScale = s; };
        });

    /// <summary>Turns the local euler angles to the given ones.</summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, () => { var from = gameObject.transform.localRotation.eulerAngles; return e => gameObject.transform.localRotation = Quaternion.Euler(Lerp(from, to, e)); });

    /// <summary>Fades the colour of the SpriteRenderers of the object and its children.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time) =>
        Add(gameObject, time, () =>
        {
            var renderers = Renderers(gameObject.transform).ToList();
            var from = renderers.Select(r => r.color.a).ToList();
            return e =>
            {
                for (int i = 0; i < renderers.Count; i++)
                {
                    var c = renderers[i].color;
                    c.a = Lerp(from[i], to, e);
                    renderers[i].color = c;
                }
            };
        });

    static IEnumerable<SpriteRenderer> Renderers(Transform t)
    {
        var own = t.GetComponent<SpriteRenderer>();
        if (own != null) yield return own;
        for (int i = 0; i < t.childCount; i++)
            foreach (var r in Renderers(t.GetChild(i))) yield return r;
    }

    /// <summary>Drops the object's tweens without their callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (runner == null) return;
        foreach (var tween in runner.tweens.Where(t => t.target == gameObject).ToList())
        {
            tween.removed = true;
            runner.tweens.Remove(tween);
        }
    }
}
