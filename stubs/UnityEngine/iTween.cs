// Stand-in for iTween: ScaleTo grows or shrinks an object's local scale over game time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from;
    Vector3 to;
    float duration;
    float elapsed;

    /// <summary>Builds the argument table from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>Scales the target toward the "x", "y", "z" given over "time" seconds (1 by default); axes not given keep their value.</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 start = target.transform.localScale;
        var end = new Vector3(Number(args, "x", start.x), Number(args, "y", start.y), Number(args, "z", start.z));
        var tween = target.AddComponent<iTween>();
        tween.from = start;
        tween.to = end;
        tween.duration = Number(args, "time", 1f);
        if (tween.duration <= 0f)
        {
            target.transform.localScale = end;
            Destroy(tween);
        }
    }

    static float Number(Hashtable args, string key, float fallback)
    {
        return args[key] == null ? fallback : Convert.ToSingle(args[key], System.Globalization.CultureInfo.InvariantCulture);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Math.Min(elapsed / duration, 1f);
        transform.localScale = new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t);
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
