/*
 * Sets up a fresh board with desk_size cells per side and places socket_count sockets, each with
 * its own random colour and two distinct random cells, through CellController and GameZone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Stage1_generation : MonoBehaviour {

    public int desk_size = 6;
    public int socket_count = 2;

	void Start () {
		
	}
	

	public void generate()
    {
        CellController.Instance.removeAllCells();
        CellController.Instance.config(desk_size);

        // Only four colours exist, so more sockets are capped; each pick removes its colour, which
        // keeps the colours distinct.
        if (socket_count > 4)
        {
            socket_count = 4;
        }

        List<string> _color_lst = new List<string>() { "red", "blue", "green", "yellow" };

        List<string> target_colors = new List<string>();

        for (int i = 0; i < socket_count; i++)
        {
            int rand = UnityEngine.Random.Range(0, (_color_lst.Count));
            string rand_color = _color_lst[rand];
            _color_lst.RemoveAt(rand);

            target_colors.Add(rand_color);
        }

        GameZone.Instance.removeSockets();
        GameZone.Instance.removeFigures();

        List<Vector2> random_points = new List<Vector2>();

        // Retries random cells until socket_count*2 distinct ones are found, so the board needs at
        // least that many cells.
        while (random_points.Count < (socket_count*2))
        {
            int rand_x = UnityEngine.Random.Range(0, desk_size);
            int rand_y = UnityEngine.Random.Range(0, desk_size);

            bool flag = true;

            Vector2 check_vec = new Vector2(rand_x, rand_y);

            foreach (Vector2 vec in random_points)
            {
                if(check_vec == vec)
                {
                    flag = false;
                    break;
                }
            }

            if (flag)
            {
                random_points.Add(check_vec);
            }
        }

        for (int i = 0; i < socket_count; i++)
        {
            // Socket i gets points 2i and 2i+1, e.g. socket 1 takes the third and fourth points.
            GameZone.Instance.addSocket(target_colors[i], random_points[i*2],random_points[i*2+1]);
        }



    }

    /// <summary>
    /// True when the points share or neighbour a row or a column: (2,5) and (3,0) give true because
    /// their x values differ by 1.
    /// </summary>
    private bool comparePoints(Vector2 v1, Vector2 v2)
    {

        Debug.Log(v1+ "   "+v2);

        if (Mathf.Abs(v1.x -v2.x) <= 1f || Mathf.Abs(v1.y - v2.y) <= 1f)
        {
            return true;
        }
        return false;
    }
}
