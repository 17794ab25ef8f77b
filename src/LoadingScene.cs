/*
 * Plays the loading screen: it scales the screen resolution to two thirds and spells a localized
 * string as one Text object per character, all sharing a random outline color. It then pops the
 * letters in one after another and loads the main menu scene for the current theme. showString
 * drives the sequence, and the Cor delegate lets any of the three per-letter animations be plugged
 * in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class LoadingScene : MonoBehaviour {

    public Transform text_holder;
    public string load_str = "LoadStr";
    public Text text_prefab;

    private List<Text> letters_list;

    private delegate IEnumerator Cor(Text t, Color color);
    void Start()
    {
        Resolution current_resolution = Screen.currentResolution;
        // Two thirds of 1920x1080 is 1280x720, in full screen.
        Screen.SetResolution(current_resolution.width*2/3, current_resolution.height*2/3,true);
        letters_list = new List<Text>();
        char[] chars = StringDictionary.getTextByKey(load_str).ToCharArray();
        Color random_color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
        foreach(char c in chars)
        {
            Text inst = Instantiate(text_prefab, text_holder);
            inst.text = c.ToString();
            inst.GetComponent<Outline>().effectColor = random_color;
            letters_list.Add(inst);
        }

        StartCoroutine(CommonIncludes.doAfterSeconds(0, ()=>
        {
            // Turning the layout components off stops them from placing the letters, so the
            // per-letter animations can change the RectTransforms freely.
            text_holder.GetComponent<ContentSizeFitter>().enabled = false;
            text_holder.GetComponent<HorizontalLayoutGroup>().enabled = false;
            StartCoroutine(showString());
        }));
    }
    public void reloadTest()
    {
        SceneManager.LoadScene("Loading");
    } 
    IEnumerator showString()
    {
        // singleFall and singleRoll share the Cor signature and can replace singleScale here.
        Cor single_coroutine = singleScale;
        for (int i = 0; i < letters_list.Count; ++i)
        {
            StartCoroutine(single_coroutine(letters_list[i], Color.white));
            // Letters start 0.1 seconds apart; with 7 letters, the menu loads about 0.8 seconds
            // after the first one starts.
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.1f);
        SceneManager.LoadScene("MainMenu_"+CommonIncludes.getThemeString( GameController.Instance.theme));
    }
    IEnumerator singleFall(Text t, Color color)
    {
        RectTransform rect_transform = t.rectTransform;
        float x_pos = rect_transform.anchoredPosition.x;
        float start_y_pos = rect_transform.anchoredPosition.y;
        float end_y_pos = start_y_pos + 50;
        t.color = color;
        // The lerp runs between a point 50 units above the letter and its original height, over
        // 0.1 seconds.
        StartCoroutine(CommonIncludes.universalTimeLerp(end_y_pos, start_y_pos, 0.1f, y_pos => 
        {
            rect_transform.anchoredPosition = new Vector2(x_pos, y_pos);
        }));

        // The motion lives in the separately started lerp coroutine, so this coroutine ends after
        // a single frame.
        yield return null;
    }
    IEnumerator singleRoll(Text t, Color color)
    {
        RectTransform rect_transform = t.rectTransform;
        float y_pos = rect_transform.anchoredPosition.y;
        float start_x_pos = rect_transform.anchoredPosition.x;
        float end_x_pos = start_x_pos + 150;
        t.color = color;
        StartCoroutine(CommonIncludes.universalTimeLerp(end_x_pos, start_x_pos, 0.2f, x_pos =>
        {
            rect_transform.anchoredPosition = new Vector2(x_pos, y_pos);
        }));

        yield return null;
    }
    IEnumerator singleScale(Text t, Color color)
    {
        RectTransform rect_transform = t.rectTransform;
        t.color = color;
        StartCoroutine(CommonIncludes.universalTimeLerp(0, 1, 0.2f, s =>
        {
            rect_transform.localScale = new Vector3( s , s, s);
        }));
        yield return null;
    }
}
