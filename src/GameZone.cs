/*
 * Builds and owns the playing field for the current level. On Start it sizes the grid from the
 * level data and instantiates figures and lamp sockets from Resources. It then routes pointer
 * input: it tracks which socket's line is being drawn, forwards cells under the pointer to that
 * socket, and moves a finger marker with the pointer. It also drives the tutorial arrow for
 * HelpHint. Instance is set in OnEnable, but the figure and socket lists exist only after Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameZone : MonoBehaviour
{
    public static GameZone Instance;

    public LampSocket current_socket;
    public GameObject help_arrow;

    public GameObject finger_circle;
    public GameObject simple_finger;
    bool finger_pressed = false;

    public List<Figure> figures { get; private set; }
    public List<LampSocket> sockets { get; private set; }

    void OnEnable()
    {
        Instance = this;
        current_socket = null;
        help_arrow.SetActive(false);
        // Only one touch is handled, so a second finger cannot start another line.
        Input.multiTouchEnabled = false;
    }

    void Start()
    {
        figures = new List<Figure>();
        sockets = new List<LampSocket>();
        FigureCollection cfg = LevelController.Instance.figure_collection;
        CellController.Instance.config(cfg.Desk_size);
        foreach (var fc in cfg.Figures)
        {
            string theme = string.Empty;
            // METAL uses no prefix, so its prefab name is just the figure type; WOOD and PAPER add
            // "wood_" or "paper_".
            if (GameController.Instance.theme == THEME_TYPE.WOOD)
                theme = "wood_";
            else if (GameController.Instance.theme == THEME_TYPE.PAPER)
                theme = "paper_";
            Figure f = ((GameObject)Instantiate(Resources.Load(theme + fc.Type))).GetComponent<Figure>();
            f.config(fc.Name, transform, new Vector2(fc.X, fc.Y));
            figures.Add(f);
        }
        foreach (var ls in cfg.LampSockets)
        {
            // Socket prefabs are named by colour, for example "socket_red".
            LampSocket _ls = ((GameObject)Instantiate(Resources.Load("socket_" + ls.Type))).GetComponent<LampSocket>();
            _ls.config(transform, ls.Type, new Vector2(ls.SocketConfig.X, ls.SocketConfig.Y), new Vector2(ls.LampConfig.X, ls.LampConfig.Y));
            sockets.Add(_ls);
        }
    }

    public void removeSockets()
    {
        foreach (var s in sockets)
        {
            s.removeSocket();
        }
        sockets.Clear();
    }

    public void removeSocketsLines()
    {
        foreach (var s in sockets)
        {
            s.removeLine();
        }
    }

    public void removeFigures()
    {
        foreach (var f in figures)
        {
            // Cells are freed before the object is destroyed, so the grid does not keep them
            // marked as taken.
            CellController.Instance.setCellFree(f.getCurrentCellPosition(), f.cell_map, true);
            Destroy(f.gameObject);
        }
        figures.Clear();
    }

    public void addSocket(string _color, Vector2 _s_vec, Vector2 _l_vec)
    {
        LampSocket s = ((GameObject)Instantiate(Resources.Load("socket_" + _color))).GetComponent<LampSocket>();
        s.config(transform, _color, _s_vec, _l_vec);
        sockets.Add(s);
    }

    public void addFigure(string type, Vector2 pos)
    {
        Figure f = ((GameObject)Instantiate(Resources.Load(type))).GetComponent<Figure>();
        // Names continue the count, so with three figures the new one is "F4".
        f.config("F" + (figures.Count + 1), transform, pos);
        figures.Add(f);
    }

    /// <summary>
    /// Clears the previous socket's temporary point and lamp wiggle before switching. Passing null
    /// ends drawing and hides the finger marker.
    /// </summary>
    public void setCurrentSocket(LampSocket socket)
    {
        if (current_socket)
        {
            current_socket.removeTmpPoint();
            current_socket.lamp.showMicroAnim(false);
        }

        current_socket = socket;
        if (current_socket != null)
        {
            current_socket.lamp.showMicroAnim(true);
            fingerDown();
        }
        else
            fingerUp();
    }

    /// <summary>
    /// Resumes drawing from a cell already on a line. The socket whose colour matches the cell's
    /// line is selected, and its path is cut after that cell. If no socket matches, current_socket
    /// is left as it was.
    /// </summary>
    public void setCurrentSocket(Cell _cell)
    {
        if (current_socket)
        {
            current_socket.removeTmpPoint();
            current_socket.lamp.showMicroAnim(false);
        }

        LampSocket _s = sockets.Find(s => s.color == _cell.getLineColor());
        if (_s)
        {
            current_socket = _s;
            current_socket.removePathAfterCell(_cell);
            current_socket.lamp.showMicroAnim(true);
            fingerDown();
        }
    }

    public void enterCell(Cell _cell)
    {
    }

    public void overCell(Cell _cell)
    {
        if (current_socket != null)
        {
            current_socket.mouseOverCell(_cell);
        }
    }

    public void removeCellFromSocket(Cell _cell)
    {
        foreach (var s in sockets)
        {
            if (s.color == _cell.getLineColor())
            {
                s.removeCellFromPath(_cell, true);
                break;
            }
        }
    }

    public void disableFiguresCollider(bool b)
    {
        foreach (var f in figures)
        {
            f.GetComponent<Move>().setLockMove(b);
        }
    }

    public void disableSocketsCollider(bool b)
    {
        sockets.ForEach(s => s.disableAll(b));
    }

    public Figure getFigureByName(string _name)
    {
        foreach (var f in figures)
        {
            if (f.figure_name == _name)
            {
                return f;
            }
        }
        return null;
    }

    // Setting to tutorial
    public void showHelpArrow(Transform _parent, Vector3 _pos, MOVE_TYPE _type)
    {
        help_arrow.transform.parent = transform;
        // The arrow stays at rotation 0 for horizontal pieces and turns 90° for vertical ones. It
        // is then placed under _parent so it moves with the figure.
        if (_type == MOVE_TYPE.MOVE_TYPE_VERTICAL)
            help_arrow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
        else
            help_arrow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        help_arrow.transform.parent = _parent;
        help_arrow.transform.position = _pos;
        help_arrow.SetActive(true);
    }

    public void hideHelpArrow()
    {
        // Moving the arrow back under the zone detaches it from the figure it was following.
        help_arrow.transform.parent = transform;
        help_arrow.transform.position = new Vector3(0f, 0f, 0f);
        help_arrow.SetActive(false);
    }

    /// <summary>
    /// Hides the arrow once the piece is on its target. Otherwise it points from the current cell
    /// toward the target, checking x before y; for example, from (1,2) to (3,2) gives 90°.
    /// </summary>
    public void helpArrowOrientation(Vector2 from, Vector2 to)
    {
        if (from == to)
        {
            help_arrow.SetActive(false);
            return;
        }
        help_arrow.SetActive(true);
        if (from.x > to.x)
        {
            help_arrow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        }
        else if (from.x < to.x)
        {
            help_arrow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
        }
        else if (from.y < to.y)
        {
            help_arrow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }
        else
            help_arrow.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
    }

    public List<string> getSocketColors()
    {
        List<string> res = new List<string>();
        foreach (var s in sockets)
        {
            res.Add(s.color);
        }
        return res;
    }

    public List<string> getEnabledSocketColors()
    {
        List<string> res = new List<string>();
        foreach (var s in sockets)
        {
            if (s.isEnabled())
                res.Add(s.color);
        }
        return res;
    }

    public void fingerDown()
    {
        finger_pressed = true;
        fingerDrag();
        finger_circle.SetActive(true);
    }

    public void fingerUp()
    {
        finger_pressed = false;
        finger_circle.SetActive(false);
    }

    public void fingerDrag()
    {
        // Converts the pointer's screen position to world space. z is set to -3 so the marker sits
        // in front of pieces placed at z offset -2.
        var finger_vec = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        finger_vec.z = -3;
        finger_circle.transform.position = finger_vec;
    }

    void Update()
    {
        // While pressed, the marker follows the pointer every frame.
        if (finger_pressed)
            fingerDrag();
    }

    public void showSimpleFinger(Lamp _lamp)
    {
        var s = sockets.Find(x => x.lamp == _lamp);

        if (s == null)
            return;
        // Marks the first cell of the lamp's socket path as the place to start dragging.
        var first_pos = s.cell_path[0].getCenterPosition();
        first_pos.z = -3f;
        simple_finger.transform.position = first_pos;
        simple_finger.SetActive(true);
    }

    public void hideSimpleFinger()
    {
        if (!simple_finger.activeSelf)
            return;
        simple_finger.SetActive(false);
    }
}
