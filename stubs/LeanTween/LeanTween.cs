// Stands in for LeanTween (Dented Pixel's tweening library): linear tweens advanced once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

public class LTDescr
{
    internal GameObject gameObject;
    internal float time;
    internal float passed;
    internal bool done;
    internal Action<float> step;
    internal float from;
    internal float to;
    internal Action<float> onUpdate;

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        if (done && time <= 0f && onUpdate != null)
        {
            onUpdate(to);
        }
        return this;
    }
}

public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        Host.TweenPass += Pass;
        Host.OnReset += () => tweens.Clear();
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        float from = transform.position.x;
        return Add(gameObject, time, r =>
        {
            var p = transform.position;
            p.x = Lerp(from, to, r);
            transform.position = p;
        });
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        var d = new LTDescr { from = from, to = to };
        d.step = r =>
        {
            if (d.onUpdate != null)
            {
                d.onUpdate(Lerp(d.from, d.to, r));
            }
        };
        return Add(d, gameObject, time);
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        var graphic = rectTransform.GetComponent<Graphic>();
        float from = graphic != null ? graphic.color.a : 0f;
        return Add(rectTransform.gameObject, time, r =>
        {
            if (graphic != null)
            {
                var c = graphic.color;
                c.a = Lerp(from, to, r);
                graphic.color = c;
            }
        });
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (var d in tweens)
        {
            if (ReferenceEquals(d.gameObject, gameObject))
            {
                d.done = true;
            }
        }
        tweens.RemoveAll(d => d.done);
    }

    internal static LTDescr Add(GameObject gameObject, float time, Action<float> step)
    {
        return Add(new LTDescr { step = step }, gameObject, time);
    }

    private static LTDescr Add(LTDescr d, GameObject gameObject, float time)
    {
        d.gameObject = gameObject;
        d.time = time;
        if (time <= 0f)
        {
            d.step(1f);
            d.done = true;
        }
        else
        {
            tweens.Add(d);
        }
        return d;
    }

    private static void Pass()
    {
        float dt = Time.deltaTime;
        foreach (var d in tweens.ToArray())
        {
            if (d.done)
            {
                continue;
            }
            if (d.gameObject == null)
            {
                d.done = true;
                continue;
            }
            d.passed += dt;
            float r = Math.Min(1f, d.passed / d.time);
            d.step(r);
            if (r >= 1f)
            {
                d.done = true;
            }
        }
        tweens.RemoveAll(d => d.done);
    }

    private static float Lerp(float from, float to, float r)
    {
        return from + (to - from) * r;
    }
}

public static class LeanTweenExt
{
    /// <summary>
    /// This moves localPosition, whereas LeanTween's LeanMove on a RectTransform tweens its
    /// anchoredPosition3D.
    /// </summary>
    public static LTDescr LeanMove(this RectTransform rectTransform, Vector3 to, float time)
    {
        return LeanMoveLocal(rectTransform, to, time);
    }

    public static LTDescr LeanMoveLocal(this Transform transform, Vector3 to, float time)
    {
        var from = transform.localPosition;
        return LeanTween.Add(transform.gameObject, time, r => transform.localPosition = Vector3.Lerp(from, to, r));
    }

    public static LTDescr LeanScale(this Transform transform, Vector3 to, float time)
    {
        var from = transform.localScale;
        return LeanTween.Add(transform.gameObject, time, r => transform.localScale = Vector3.Lerp(from, to, r));
    }

    public static LTDescr LeanRotate(this Transform transform, Vector3 to, float time)
    {
        var from = transform.localEulerAngles;
        // The shortest way round, as LeanTween does.
        var target = new Vector3(Closest(from.x, to.x), Closest(from.y, to.y), Closest(from.z, to.z));
        return LeanTween.Add(transform.gameObject, time, r => transform.localEulerAngles = Vector3.Lerp(from, target, r));
    }

    private static float Closest(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f)
        {
            d -= 360f;
        }
        else if (d < -180f)
        {
            d += 360f;
        }
        return from + d;
    }
}
