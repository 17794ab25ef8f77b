/*
 * Holds references to a level button's image, label, lock icon, check mark and stars, plus its
 * standard and completed colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    public Image main_image;
    public Text main_text;
    public Image lock_img;
    public Image check;
    public List<Image> stars;

    public Color standard_color= CommonIncludes.ConvertColor(125, 217, 223,255);
    public Color complete_color = CommonIncludes.ConvertColor(14, 178, 16, 255);
}
