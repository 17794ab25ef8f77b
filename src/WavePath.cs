/*
 * Finds a shortest four-way path between two board cells with a wave search. Cells are numbered
 * y*desk_size+x; the wave spreads from the start, marking each reached cell with its step count,
 * and the path is traced back from the end. Only cells whose entry in the list from CellController
 * is -1 can be entered.
 */
using System.Collections.Generic;
using UnityEngine;

public class WavePath : MonoBehaviour
{
    /// <summary>
    /// Cell index to wave step, rebuilt on each getPath call; -1 means free and not reached yet.
    /// </summary>
    private SortedList<int, int> list;

    //for debug mode
    public void showCellsList()
    {
        string temp = string.Empty;

        foreach (KeyValuePair<int, int> _pair in list)
        {
            temp += _pair.Key + " : " + _pair.Value + " @ ";
        }

        print(temp);
    }

    //method for search cells path from one cell to another with wave algorithm
    public List<Vector2> getPath(Vector2 from_pos, Vector2 to_pos, string excluding_color = "")
    {
        List<Vector2> answer = new List<Vector2>();

        list = CellController.Instance.getCellsList(excluding_color);

        int desk_size = CellController.Instance.desk_size;
        int start = (int)(from_pos.y * (desk_size) + from_pos.x);
        int end = (int)(to_pos.y * (desk_size) + to_pos.x);

        int depth = 0;
        int max_depth = list.Count;

        // The end is forced free so the wave can land on it.
        list[end] = -1;

        list[start] = depth;

        List<int> temp = new List<int>() { start };

        // Each round gives the unreached neighbours of the last front the next depth; a cell found
        // twice just gets the same depth again.
        while ((depth < max_depth) && (list[end] == -1))
        {
            List<int> neighbors = new List<int>();
            foreach (int i in temp)
            {
                foreach (int neib in findNeighbors(i))
                {
                    if (list[neib] == -1)
                    {
                        neighbors.Add(neib);
                    }
                }
            }

            if (neighbors.Count == 0)
            {
                break;
            }

            temp = neighbors;
            depth++;

            temp.ForEach(_cell => { list[_cell] = depth; });
        }

        // An unreachable end gives an empty list.
        if (list[end] == -1)
        {
            return answer;
        }

        // The answer runs from end to start. Example with every cell free on a 6-wide board, from
        // (0,0) to (2,0): cells 0, 1 and 2 get depths 0, 1 and 2, and the result is (2,0), (1,0),
        // (0,0).
        answer.Add(new Vector2(end % desk_size, end / desk_size));

        int current_cell = end; 
        while (depth > 0)
        {
            depth -= 1;
            foreach (int neighbor in findNeighbors(current_cell))
            {
                if (list[neighbor] == depth)
                {
                    current_cell = neighbor;
                    answer.Add(new Vector2(current_cell % desk_size, current_cell / desk_size));
                    break;
                }
            }
        }

        return answer;
    }

    /// <summary>
    /// Returns in-board neighbours in the order left, up, right, down, and the trace back takes the
    /// first one with the right depth. Example: index 7 on a 6-wide board is (1,1), giving 6, 1, 8,
    /// 13.
    /// </summary>
    private List<int> findNeighbors(int ind)
    {
        List<int> answer = new List<int>();

        int desk_size = CellController.Instance.desk_size;

        int x = ind % desk_size;
        int y = ind / desk_size;

        int ans_ind;

        if (x - 1 >= 0)
        {
            ans_ind = y * desk_size + (x - 1);
            answer.Add(ans_ind);
        }
        if (y - 1 >= 0)
        {
            ans_ind = (y - 1) * desk_size + x;
            answer.Add(ans_ind);
        }
        if (x + 1 < desk_size)
        {
            ans_ind = y * desk_size + (x + 1);
            answer.Add(ans_ind);
        }
        if (y + 1 < desk_size)
        {
            ans_ind = (y + 1) * desk_size + x;
            answer.Add(ans_ind);
        }

        return answer;
    }
}
