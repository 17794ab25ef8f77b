// Stand-in for the third-party ScrollSnapRect script: a scroll view that snaps its content to
// whole pages. Only SetPage, which the menu calls, is here; it moves the content at once.
using UnityEngine;

public class ScrollSnapRect : MonoBehaviour
{
    public RectTransform content;
    public float page_width = 450;

    public void SetPage(int page)
    {
        content.anchoredPosition = new Vector2(-page * page_width, content.anchoredPosition.y);
    }
}
