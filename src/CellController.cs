using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the board's cells beside GameZone, so that cells, figures, sockets and lamps share one
/// parent space, and answers the board questions of the figures, lines and generators.
/// </summary>
public class CellController : MonoBehaviour
{
    public static CellController Instance;

    public Cell cell_prefab;
    public float desk_width = 6f;

    public int desk_size { get; private set; }
    public Vector2 cell_size { get; private set; }

    Cell[,] cells = new Cell[0, 0];

    void Awake()
    {
        Instance = this;
    }

    public void config(int size)
    {
        desk_size = size;
        cell_size = new Vector2(desk_width / size, desk_width / size);
        cells = new Cell[size, size];
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                Cell cell = Instantiate(cell_prefab, transform);
                cell.transform.localPosition = new Vector3(x * cell_size.x, -y * cell_size.y, 0);
                cell.transform.localScale = new Vector3(cell_size.x, cell_size.y, 1);
                cell.config(new Vector2(x, y));
                cells[x, y] = cell;
            }
        }
    }

    public void removeAllCells()
    {
        foreach (Cell cell in cells)
        {
            Destroy(cell.gameObject);
        }
        cells = new Cell[0, 0];
    }

    public Cell getCell(float x, float y)
    {
        if (x < 0 || y < 0 || x >= desk_size || y >= desk_size)
            return null;
        return cells[(int)x, (int)y];
    }

    public Cell getCell(Vector2 pos)
    {
        return getCell(pos.x, pos.y);
    }

    public void setCellFree(Vector2 pos, bool free)
    {
        getCell(pos).free = free;
    }

    public void setCellFree(Vector2 pos, List<Vector2> cell_map, bool free)
    {
        foreach (Vector2 offset in cell_map)
        {
            Cell cell = getCell(pos + offset);
            if (cell)
                cell.free = free;
        }
    }

    /// <summary>
    /// WavePath walks back from the target, so its path is reversed to run from `from` to `to`.
    /// </summary>
    public List<Vector2> getWavePath(Vector2 from, Vector2 to, string excluding_color = "")
    {
        List<Vector2> path = GetComponent<WavePath>().getPath(from, to, excluding_color);
        path.Reverse();
        return path;
    }

    /// <summary>
    /// -1 marks a cell the wave may enter: free, with no line or a line of excluding_color.
    /// </summary>
    public SortedList<int, int> getCellsList(string excluding_color)
    {
        SortedList<int, int> list = new SortedList<int, int>();
        foreach (Cell cell in cells)
        {
            Vector2 c = cell.getCoordinates();
            string line = cell.getLineColor();
            bool open = cell.free && (line == string.Empty || line == excluding_color);
            list.Add((int)(c.y * desk_size + c.x), open ? -1 : -2);
        }
        return list;
    }

    public void disableAllCells(bool b)
    {
        foreach (Cell cell in cells)
        {
            cell.GetComponent<Collider2D>().enabled = !b;
        }
    }

    /// <summary>
    /// Compares pivots, not centres: figures, sockets and lamps stand on their top left cell's pivot.
    /// </summary>
    public Cell getNearCell(Vector3 position)
    {
        Cell nearest = null;
        float nearest_distance = Mathf.Infinity;
        foreach (Cell cell in cells)
        {
            float distance = ((Vector2)(cell.transform.position - position)).magnitude;
            if (distance < nearest_distance)
            {
                nearest_distance = distance;
                nearest = cell;
            }
        }
        return nearest;
    }

    public void markCells(Vector2 pos, List<Vector2> cell_map, bool b)
    {
        foreach (Vector2 offset in cell_map)
        {
            Cell cell = getCell(pos + offset);
            if (cell)
                cell.gameObject.getChildGameObject("mark").SetActive(b);
        }
    }

    public bool cellsIsEmpty(Vector2 pos, List<Vector2> cell_map)
    {
        foreach (Vector2 offset in cell_map)
        {
            Cell cell = getCell(pos + offset);
            if (!cell || !cell.isEmpty())
                return false;
        }
        return true;
    }
}
