/*
 * Animates a menu lamp: the two end colors of its LineRenderer keep swapping between from_color
 * and to_color. A child light sprite pulses its alpha between its starting value and 1, beginning
 * after a random delay of up to 1.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class MainMenuLamps : MonoBehaviour {

    public Color from_color;
    public Color to_color;
    private LineRenderer line_rend;
	// Use this for initialization
	void Start () {
        line_rend = GetComponent<LineRenderer>();

        StartCoroutine(updateColor());

        SpriteRenderer aura = CommonIncludes.getChildGameObject(gameObject, "light").GetComponent<SpriteRenderer>();
        Color default_color = aura.color;
        float start_alpha = default_color.a;
        StartCoroutine(CommonIncludes.doAfterSeconds(UnityEngine.Random.Range(0, 1.5f) , ()=>
        {
            StartCoroutine(CommonIncludes.universalPingPongLerp(start_alpha, 1, 2, false, c =>
            {
                aura.color = new Color(default_color.r, default_color.g, default_color.b, c);
            }));
        }));
    }
    IEnumerator updateColor()
    {
        // The phase length is picked once per lamp, between 1 and 2 seconds, and reused for every
        // swap.
        float full_time = UnityEngine.Random.Range(1f, 2f);
        float elapsed_time = 0;
        bool show_stage = true;
        while (true)
        {
            while (elapsed_time < full_time)
            {
                elapsed_time += Time.deltaTime;
                Color next_start_color = Color.Lerp(show_stage ? from_color : to_color, show_stage ? to_color : from_color, elapsed_time / full_time);
                // The end color runs the opposite way, so halfway through a phase both ends show
                // the same blend; Color.Lerp clamps t, so a last step past full_time stops at the
                // target.
                Color next_end_color = Color.Lerp(!show_stage ? from_color : to_color, !show_stage ? to_color : from_color, elapsed_time / full_time);
                line_rend.startColor = next_start_color;
                line_rend.endColor = next_end_color;
                yield return new WaitForEndOfFrame();
            }
            elapsed_time = 0;
            show_stage = !show_stage;
        }
        
    }
}
