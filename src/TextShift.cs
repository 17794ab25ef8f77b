using UnityEngine;

/// <summary>
/// Slides a panel's text in a little after the panel itself, from the side the panel came from.
/// </summary>
public class TextShift : MonoBehaviour
{
    public float shift_distance = 30f;
    public float shift_time = 0.3f;

    RectTransform rect_transform;
    // Taken once, so a call while an earlier shift is still running does not move the rest point.
    float default_x;

    void Awake()
    {
        rect_transform = GetComponent<RectTransform>();
        default_x = rect_transform.anchoredPosition.x;
    }

    public void enableShift(bool from_right_to_left)
    {
        float from_x = from_right_to_left ? default_x + shift_distance : default_x - shift_distance;
        StartCoroutine(CommonIncludes.universalTimeLerp(from_x, default_x, shift_time, x =>
        {
            rect_transform.anchoredPosition = new Vector2(x, rect_transform.anchoredPosition.y);
        }));
    }
}
