/*
 * Fills the empty cells of the board with figures, starting with the most open cells.
 * generateCellTable scores each empty cell by how many of its eight neighbours are empty and marks
 * filled cells -1; searchMax picks the best score, and searchFigure draws figures at random until
 * one fits there. generate runs this first with figure_list, then with mini_figure_list. During
 * play, LateUpdate renames the figure being dragged when the right mouse button or Space is
 * pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Stage3_generation : MonoBehaviour
{
    public List<Figure> figure_list;
    public List<Figure> mini_figure_list;
    private int[,] cell_table;
    private int size;

	void Start ()
    {
        size = CellController.Instance.desk_size;
	}

    private void LateUpdate()
    {
        // Acts only while some figure is being dragged.
        if(Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Space))
        {
            Figure drag_figure = GameZone.Instance.figures.Find((Figure f) => { return f.GetComponent<Move>().isMouseDown; });

            if(drag_figure != null)
            {
                string name = drag_figure.name;

                // Example: "X_V_2" becomes "X_H_2" with a red image, then the size step turns it
                // into "X_H_1_2"; pressing again gives "X_V_1_2" in blue, then "X_V_2".
                if (name.Contains("_V_"))
                {
                    name = name.Replace("_V_", "_H_");

                    CommonIncludes.getChildGameObject(drag_figure.gameObject, "image").GetComponent<SpriteRenderer>().color = Color.red;
                } else if (name.Contains("_H_")){
                    name = name.Replace("_H_", "_V_");

                    CommonIncludes.getChildGameObject(drag_figure.gameObject, "image").GetComponent<SpriteRenderer>().color = Color.blue;
                }

                if (name.Contains("_1_2"))
                {
                    name = name.Replace("_1_2", "_2");
                } else if(name.Contains("H_2") || name.Contains("V_2"))
                {
                    name = name.Replace("_2", "_1_2");
                }

                if (name.Contains("_1_3"))
                {
                    name = name.Replace("_1_3", "_3");
                }
                else if (name.Contains("H_3") || name.Contains("V_3"))
                {
                    name = name.Replace("_3", "_1_3");
                }

                // Only the object's name changes here.
                drag_figure.gameObject.name = name;
            }
        }
    }

    public void generate()
    {
        GameZone.Instance.removeFigures();

        // The board may have been reconfigured since Start, so the size is read again.
        size = CellController.Instance.desk_size;

        Vector2 max_position = new Vector2(0,0);

        generateCellTable();

        max_position = searchMax();

        // The loop ends when searchMax finds no cell scoring 0 or more, that is, every cell is
        // filled or skipped.
        while (max_position != new Vector2(-1,-1))
        {
            Figure some_figure = searchFigure(max_position,figure_list);
            if (some_figure)
            {
                GameZone.Instance.addFigure(some_figure.name, max_position);

                generateCellTable();
            }
            else
            {
                // A cell where no figure fits is set to -1 so searchMax passes it; the rebuild
                // after the next placement scores it again.
                cell_table[(int)max_position.x, (int)max_position.y] = -1;
            }

            max_position = searchMax();
        }

        generateCellTable();

        max_position = searchMax();

        while (max_position != new Vector2(-1, -1))
        {
            Figure some_figure = searchFigure(max_position, mini_figure_list);
            // The second pass stops at the first cell where no small figure fits.
            if (some_figure == null)
            {
                break;
            }

            GameZone.Instance.addFigure(some_figure.name, max_position);

            generateCellTable();

            max_position = searchMax();
        }

       
    }

    private void generateCellTable()
    {
       // Indexed [x, y]; scores run from 0 to 8 and off-board cells are not counted, so an empty
       // corner with its three neighbours empty scores 3.
       cell_table = new int[size, size];

        Vector2[] points =
        {
            new Vector2(-1,-1),
            new Vector2(-1,0),
            new Vector2(-1,1),
            new Vector2(0,1),
            new Vector2(1,1),
            new Vector2(1,0),
            new Vector2(1,-1),
            new Vector2(0,-1)
        };

        for (int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                cell_table[j,i] = 0;

                if (!CellController.Instance.getCell(j,i).isEmpty())
                {
                    cell_table[j, i] = -1;
                    continue;
                }

                foreach (Vector2 v in points)
                {
                    if (j + v.x >= 0 && j + v.x < size && i + v.y >= 0 && i + v.y < size)
                    {
                        if (CellController.Instance.getCell(j + v.x, i + v.y).isEmpty())
                        {
                            cell_table[j, i]++;
                        }
                    }
                    
                }
            }
        }
    }

    private Vector2 searchMax()
    {
        Vector2 max_position = new Vector2(-1, -1);
        int current_max = 0;

        for(int i = 0; i < size; i++)
        {
            for (int j = 0; j < size; j++)
            {
                // Because of >=, ties go to the last cell scanned (highest y, then highest x) and
                // a score of 0 still counts; (-1,-1) comes back only when every cell is -1.
                if (cell_table[j, i] >= current_max)
                {
                    current_max = cell_table[j, i];
                    max_position = new Vector2(j, i);
                }
            }
        }

        return max_position;
    }

    private Figure searchFigure(Vector2 pos, List<Figure> _list )
    {
        // Works on a copy so drawn figures can be removed, trying each one at most once in random
        // order; returns null when none fits at pos.
        List<Figure> _list_temp = new List<Figure>(_list);

        while(_list_temp.Count >0)
        {
            int rand_figure_ind = UnityEngine.Random.Range(0, _list_temp.Count);

            if (CellController.Instance.cellsIsEmpty(pos, _list_temp[rand_figure_ind].cell_map))
            {
                return _list_temp[rand_figure_ind];
            }

            _list_temp.RemoveAt(rand_figure_ind);
        }

        return null;

    }

}
