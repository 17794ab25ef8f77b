/*
 * Shared static helpers for the board and UI: fixed colours with a name-to-colour lookup, child
 * lookup by a slash-separated path, renderer toggling, and coroutines that animate values frame by
 * frame. The coroutines do nothing until a MonoBehaviour starts them with StartCoroutine. Callers
 * must keep the returned Coroutine to stop the looping ones, since those never end by themselves.
 * Time-based steps use Time.deltaTime, so durations follow game time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class CommonIncludes
{
    /// <summary>
    /// Callback types for the coroutines: procedure runs once in doAfterSeconds, and the other two
    /// receive each interpolated value.
    /// </summary>
    public delegate void procedure();
    public delegate void changeParametr(float value);
    public delegate void changeColorParametr(Color value);

    public static Color empty_lamp_color = ConvertColor(160, 160, 160, 255);
    public static Color red_lamp_color = Color.red;
    public static Color red_light_color = ConvertColor(255, 0, 0, 180);
    public static Color blue_lamp_color = Color.blue;
    public static Color blue_light_color = ConvertColor(0, 0, 255, 160);

    static private Color red_cell_bound = ConvertColor(255, 178, 178, 255);
    static private Color blue_cell_bound = ConvertColor(150, 159, 255, 255);
    static private Color yellow_cell_bound = ConvertColor(232, 253, 156, 255);
    static private Color green_cell_bound = ConvertColor(156, 253, 185, 255);

    /// <summary>
    /// Matches the exact lowercase names only; any other name yields fully transparent black.
    /// </summary>
    public static Color getCellColor(string name)
    {
        if (name == "red")
            return red_cell_bound;
        else if (name == "blue")
            return blue_cell_bound;
        else if (name == "yellow")
            return yellow_cell_bound;
        else if (name == "green")
            return green_cell_bound;

        return new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Walks the path one segment at a time, searching every descendant of the current object,
    /// inactive ones included. When several descendants share a name, the last one found wins. A
    /// segment with no match leaves the current object unchanged, and the final name check then
    /// turns that into null; for example, "bound" on an object with no such child returns null.
    /// </summary>
    public static GameObject getChildGameObject(this GameObject fromGameObject, string withName)
    {
        string[] names = withName.Split('/');
        GameObject resultObject = fromGameObject;

        for (int i = 0; i < names.Length; i++)
        {
            Transform[] ts = resultObject.transform.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in ts)
            {
                if (t.gameObject.name == names[i])
                    resultObject = t.gameObject;
            }
        }

        if (resultObject.name == names[names.Length - 1])
            return resultObject;
        return null;
    }

    public static void setAllChildVisible(GameObject _obj, bool b)
    {
        if (_obj.GetComponent<Renderer>())
            _obj.GetComponent<Renderer>().enabled = b;
        // GetComponentsInChildren also returns the object's own Renderer, so the root is set by
        // both steps.
        Component[] images = _obj.GetComponentsInChildren(typeof(Renderer));
        foreach (Renderer img in images)
        {
            img.enabled = b;
        }
    }

    /// <summary>
    /// Maps 0–255 channels to Unity's 0–1 range, so (255, 178, 178, 255) gives about (1, 0.698,
    /// 0.698, 1).
    /// </summary>
    public static Color ConvertColor(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static string getThemeString(THEME_TYPE type)
    {
        switch (type)
        {
            case THEME_TYPE.METAL:
                return "metal";
            case THEME_TYPE.WOOD:
                return "wood";
            case THEME_TYPE.PAPER:
                return "paper";
            default:
                return "metal";
        }
    }

    /// <summary>
    /// Fades a black Image over show_timer seconds. reverse=false goes from opaque to clear and
    /// then hides the panel; reverse=true goes from clear to opaque and leaves it active. While
    /// fading out, the panel stops catching clicks after half the time has passed.
    /// </summary>
    public static IEnumerator showBlackPanel(GameObject black_panel, float show_timer = 1f, bool reverse = false)
    {
        black_panel.SetActive(true);
        var img = black_panel.GetComponent<Image>();
        float elapsed_time = 0f;
        Color from_color = new Color(0, 0, 0, reverse ? 0 : 1);
        Color to_color = new Color(0, 0, 0, reverse ? 1 : 0);
        img.raycastTarget = true;
        while (elapsed_time < show_timer)
        {
            elapsed_time += Time.deltaTime;
            img.color = Color.Lerp(from_color, to_color, elapsed_time / show_timer);
            if (!reverse && img.raycastTarget && elapsed_time > show_timer / 2)
                img.raycastTarget = false;
            yield return new WaitForEndOfFrame();
        }
        black_panel.SetActive(reverse);
    }

    /// <summary>
    /// Scales obj from from_scale to to_scale over scale_time seconds. With loop true it then
    /// scales back and repeats until stopped; with loop false it ends at to_scale.
    /// </summary>
    public static IEnumerator updateBoundScale(Vector3 from_scale, Vector3 to_scale, float scale_time, GameObject obj, bool loop = true)
    {
        Transform bound_transform = obj.transform;
        while (true)
        {
            float elapsed_time = 0f;
            while (elapsed_time < scale_time)
            {
                elapsed_time += Time.deltaTime;
                bound_transform.localScale = Vector3.Lerp(from_scale, to_scale, elapsed_time / scale_time);
                yield return new WaitForEndOfFrame();
            }
            if (!loop)
                yield break;
            elapsed_time = 0f;
            while (elapsed_time < scale_time)
            {
                elapsed_time += Time.deltaTime;
                bound_transform.localScale = Vector3.Lerp(to_scale, from_scale, elapsed_time / scale_time);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Follows the same pattern as updateBoundScale, but writes one shared colour to every sprite
    /// each frame.
    /// </summary>
    public static IEnumerator updateColor(Color from_color, Color to_color, float scale_time, SpriteRenderer[] sprites, bool loop = true)
    {
        while (true)
        {
            float elapsed_time = 0f;
            while (elapsed_time < scale_time)
            {
                elapsed_time += Time.deltaTime;
                var next_color = Color.Lerp(from_color, to_color, elapsed_time / scale_time);
                Array.ForEach(sprites, s => s.color = next_color);
                yield return new WaitForEndOfFrame();
            }
            if (!loop)
                yield break;
            elapsed_time = 0f;
            while (elapsed_time < scale_time)
            {
                elapsed_time += Time.deltaTime;
                var next_color = Color.Lerp(to_color, from_color, elapsed_time / scale_time);
                Array.ForEach(sprites, s => s.color = next_color);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public static IEnumerator doAfterSeconds(float waitSecond, procedure proc)
    {
        // A wait of at least half of float.MaxValue means never, so the coroutine ends without
        // calling proc. A zero wait still defers proc to the end of the frame.
        if (waitSecond >= float.MaxValue / 2)
            yield break;
        if (waitSecond == 0)
            yield return new WaitForEndOfFrame();
        else
            yield return new WaitForSeconds(waitSecond);
        proc();
    }

    /// <summary>
    /// Calls func with the start value, then once per frame. For example, forTime 0.5 with 0.1 s
    /// frames gives 0, 0.2, 0.4, 0.6 and 0.8 of the way, then exactly endValue from the final call,
    /// because t may stop short of or pass 1.
    /// </summary>
    public static IEnumerator universalTimeLerp(float startValue, float endValue, float forTime, changeParametr func)
    {
        float t = 0f;
        while (t < 1f)
        {
            func(Mathf.Lerp(startValue, endValue, t));
            yield return null;
            t += Time.deltaTime / forTime;
        }
        func(endValue);
    }

    /// <summary>
    /// Each leg (start to end, then end to start) takes forTime seconds. single_time stops after
    /// one full round trip; otherwise it loops until stopped.
    /// </summary>
    public static IEnumerator universalPingPongLerp(float startValue, float endValue, float forTime, bool single_time, changeParametr func)
    {
        while (true)
        {
            float t = 0f;
            while (t < 1f)
            {
                func(Mathf.Lerp(startValue, endValue, t));
                yield return null;
                t += Time.deltaTime / forTime;
            }
            t = 0f;
            while (t < 1f)
            {
                func(Mathf.Lerp(endValue, startValue, t));
                yield return null;
                t += Time.deltaTime / forTime;
            }
            if (single_time)
                yield break;
        }
    }

    public static IEnumerator universalPingPongLerpColor(Color startValue, Color endValue, float forTime, bool single_time, changeColorParametr func)
    {
        while (true)
        {
            float t = 0f;
            while (t < 1f)
            {
                func(Color.Lerp(startValue, endValue, t));
                yield return null;
                t += Time.deltaTime / forTime;
            }
            t = 0f;
            while (t < 1f)
            {
                func(Color.Lerp(endValue, startValue, t));
                yield return null;
                t += Time.deltaTime / forTime;
            }
            if (single_time)
                yield break;
        }
    }
}
