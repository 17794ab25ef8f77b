/*
 * The lamp at the end of a socket's line. config places it on its cell, and turnOn switches
 * between the unlit and lit looks and reports the change to LevelController. rotate turns it to
 * match the line's last segment. Mouse events on the lamp start or resume drawing through
 * GameZone. Awake caches the "lamp", "light" and "shadow" children, and the other methods rely on
 * these references.
 */
using UnityEngine;

public class Lamp : MonoBehaviour
{
    public bool light_enabled { get; private set; }
    public GameObject body_image;
    public Color default_color, ready_color;
    public bool sound_enabled = true;

    string color;
    Vector2 cell_pos;
    Cell cell;

    SpriteRenderer lamp_image;
    SpriteRenderer light_image;
    GameObject shadow;
    Coroutine micro_anim;

    void Awake()
    {
        light_enabled = false;
        lamp_image = CommonIncludes.getChildGameObject(gameObject, "lamp").GetComponent<SpriteRenderer>();
        light_image = CommonIncludes.getChildGameObject(gameObject, "light").GetComponent<SpriteRenderer>();
        shadow = CommonIncludes.getChildGameObject(gameObject, "shadow");
        lamp_image.color = default_color;
    }

    public void config(Transform _parent, string _color, Vector2 lamp_cell_pos)
    {
        color = _color;
        cell_pos = lamp_cell_pos;
        var cell_size = CellController.Instance.cell_size;
        cell = CellController.Instance.getCell(cell_pos);
        var _toCopyCellVector = cell.transform.localPosition;

        transform.parent = _parent;
        transform.localScale = new Vector3(cell_size.x, cell_size.y, 1);
        transform.localPosition = _toCopyCellVector - new Vector3(0, 0, 2);
        // Passes false, as Figure does for cells it moves into, to mark the lamp's cell as taken.
        CellController.Instance.setCellFree(cell_pos, false);
    }

    public void turnOn(bool b)
    {
        light_enabled = b;
        if (light_enabled)
        {
            lamp_image.color = ready_color;
            shadow.SetActive(false);
            if (sound_enabled)
                SoundManager.play(SoundManager.instance.default_lightup);
        }
        else
        {
            lamp_image.color = default_color;
            // An unlit lamp is reset upright, which undoes rotate and any wiggle.
            lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            shadow.SetActive(true);
        }
        light_image.enabled = b;
        // The check lets the lamp switch even when no LevelController exists.
        if (LevelController.Instance)
            LevelController.Instance.enableLamp(color, light_enabled);
    }

    public void setColor(Color c)
    {
        lamp_image.color = c;
    }

    /// <summary>
    /// Compares x before y; for example, from (2,1) to (1,1) turns the lamp image to 90°, and from
    /// (1,1) to (1,2) to 180°.
    /// </summary>
    public void rotate(Vector2 from, Vector2 to)
    {
        showMicroAnim(false);
        if (from.x > to.x)
        {
            lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
        }
        else if (from.x < to.x)
        {
            lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        }
        else if (from.y < to.y)
        {
            lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
        }
        else
            lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
    }

    public void showMicroAnim(bool b)
    {
        if (b)
        {
            if (micro_anim != null || light_enabled)
                return;
            // Wiggles between +5° and -5°, taking 0.1 s per swing, until stopped. It is never
            // started twice or on a lit lamp.
            micro_anim = StartCoroutine(CommonIncludes.universalPingPongLerp(5, -5, 0.1f, false, z =>
            {
                lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, z);
            }));
        }
        else
        {
            if (micro_anim != null)
                StopCoroutine(micro_anim);
            micro_anim = null;
            if (!light_enabled)
                lamp_image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }
    }

    private void OnMouseDown()
    {
        // Pressing a lit lamp resumes its line from the lamp's cell; pressing an unlit one only
        // shows where the line starts.
        if (light_enabled)
            GameZone.Instance.setCurrentSocket(cell);
        else
            GameZone.Instance.showSimpleFinger(this);
    }

    private void OnMouseUp()
    {
        GameZone.Instance.setCurrentSocket((LampSocket)null);
        GameZone.Instance.hideSimpleFinger();
    }

    private void OnMouseEnter()
    {
        // Dragging onto a lamp of the line's own colour adds the lamp's cell to the path.
        if (GameZone.Instance.current_socket != null && GameZone.Instance.current_socket.color == color)
        {
            GameZone.Instance.current_socket.mouseOverCell(cell);
        }
    }
}
