/*
 * Records a board square's grid position, whether something stands on it (free) and the colour of
 * the line through it, tinting its "bound" child to match. It turns pointer positions into
 * axis-snapped points and one of four sectors, and finds neighbours through CellController. Mouse
 * events go to GameZone: pressing a cell that carries a line hands it over as the current start,
 * and releasing clears the socket.
 */
using UnityEngine;

/// <summary>
/// One square of the board: whether a figure, socket or lamp stands on it, and the colour of the
/// line drawn through it.
/// </summary>
public class Cell : MonoBehaviour
{
    public bool free = true;

    Vector2 coordinates;
    string line_color = string.Empty;

    public void config(Vector2 _coordinates)
    {
        coordinates = _coordinates;
    }

    public Vector2 getCoordinates()
    {
        return coordinates;
    }

    public string getLineColor()
    {
        return line_color;
    }

    public void setLineColor(string _color)
    {
        line_color = _color;
        gameObject.getChildGameObject("bound").GetComponent<SpriteRenderer>().color = CommonIncludes.getCellColor(_color);
    }

    public void hide(bool b)
    {
        CommonIncludes.setAllChildVisible(gameObject, !b);
    }

    public Vector3 getCenterPosition()
    {
        // Cells are scaled to cell_size with the pivot at the top-left corner, so local (0.5,
        // -0.5) is the centre of the square in world space.
        return transform.TransformPoint(new Vector3(0.5f, -0.5f, 0));
    }

    public Vector3 getNearToAxis(Vector3 point)
    {
        Vector3 center = getCenterPosition();
        // Snaps the point onto the centre's vertical or horizontal line, whichever is closer; an
        // offset of (0.1, 0.4) keeps y and takes the centre's x.
        if (Mathf.Abs(point.x - center.x) < Mathf.Abs(point.y - center.y))
            point.x = center.x;
        else
            point.y = center.y;
        return point;
    }

    /// <summary>
    /// Sectors follow MOVE_DIRECTION's order: 0 below, 1 above, 2 left, 3 right of the centre.
    /// </summary>
    public int getSector(Vector3 point)
    {
        Vector3 d = point - getCenterPosition();
        // Equal offsets, such as an exact diagonal, fall to the vertical sectors.
        if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
            return d.x > 0 ? (int)MOVE_DIRECTION.MOVE_RIGHT : (int)MOVE_DIRECTION.MOVE_LEFT;
        return d.y > 0 ? (int)MOVE_DIRECTION.MOVE_TOP : (int)MOVE_DIRECTION.MOVE_BOTTOM;
    }

    /// <summary>
    /// Board rows grow downwards, so the cell below has the next y.
    /// </summary>
    public Cell getNeighborCell(int sector)
    {
        switch ((MOVE_DIRECTION)sector)
        {
            case MOVE_DIRECTION.MOVE_BOTTOM:
                return CellController.Instance.getCell(coordinates.x, coordinates.y + 1);
            case MOVE_DIRECTION.MOVE_TOP:
                return CellController.Instance.getCell(coordinates.x, coordinates.y - 1);
            case MOVE_DIRECTION.MOVE_LEFT:
                return CellController.Instance.getCell(coordinates.x - 1, coordinates.y);
            // Covers MOVE_RIGHT and any other value; getCell returns null past the board edge.
            default:
                return CellController.Instance.getCell(coordinates.x + 1, coordinates.y);
        }
    }

    public bool isEmpty()
    {
        // A cell counts as empty only when nothing stands on it and no line passes through it.
        return free && line_color == string.Empty;
    }

    void OnMouseDown()
    {
        if (line_color != string.Empty)
            GameZone.Instance.setCurrentSocket(this);
    }

    void OnMouseEnter()
    {
        GameZone.Instance.enterCell(this);
    }

    void OnMouseOver()
    {
        GameZone.Instance.overCell(this);
    }

    void OnMouseUp()
    {
        // The cast selects the socket overload, so null clears the current socket.
        GameZone.Instance.setCurrentSocket((LampSocket)null);
    }
}
