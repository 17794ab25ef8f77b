using System.Collections.Generic;
using UnityEngine;

public class Stage2_generation : MonoBehaviour
{
    public int tmp_from = 0;
    public int tmp_to = 10;

    public int random_range = 4;

    

    // Use this for initialization
	void Start ()
    {
		
	}
	
	public void generate()
    {
        GameZone.Instance.removeSocketsLines();

        int desk_size = CellController.Instance.desk_size;
        int n = (int)Mathf.Pow(desk_size, 2);

        int MAX_VEC = 1000;

        // n×n matrix over all cells (36×36 for a 6 board) with random edge weights, so every run
        // gives a different shortest path.
        int[,] graph = new int[n, n];
        float[,] path = new float[n, n];

        //fill fist checklist
        for ( int i = 0; i < n; i++ )
        {
            for (int j = 0; j < n; j++ )
            {
                // Cell 0 is a vertex too, so -1 marks a pair with no middle vertex.
                path[i, j] = -1;
                // Left neighbour, skipped in the first column so row ends don't wrap.
                if( (i-1 == j) && (i%desk_size != 0) )
                {
                    graph[i, j] = UnityEngine.Random.Range(1, random_range);
                } else if((i + 1 == j) && (j % desk_size != 0))
                {
                    graph[i, j] = UnityEngine.Random.Range(1, random_range);
                }
                else if ((i - desk_size == j) || (i + desk_size == j))
                {
                    graph[i, j] = UnityEngine.Random.Range(1, random_range);
                }
                else
                {
                    // Stands for "no edge"; it must stay above any real path length.
                    graph[i, j] = MAX_VEC;
                }
            }
        }

        
        //filling in the rest checklist
        for (int j = 0; j < n; j++)
        {
            for (int i = 0; i < n; i++)
            {
                for (int k = 0; k < n; k++)
                {
                    if (graph[i, j] + graph[j, k] < graph[i, k])
                    {
                        graph[i, k] = graph[i, j] + graph[j, k];
                        // Stores the middle vertex; -1 means there is no middle vertex, so the
                        // pair is directly linked.
                        path[i, k] = j;
                    }
                }
            }
        }

        foreach (LampSocket socket in GameZone.Instance.sockets)
        {
            Vector2 from_vec = socket.socket_cell_position;
            Vector2 to_vec = socket.lamp_cell_position;

            List<float> vectors = new List<float>();

            Debug.Log("from vec " + from_vec);
            Debug.Log("to vec " + to_vec);

            way(from_vec.y * desk_size + from_vec.x, to_vec.y * desk_size + to_vec.x, path, vectors);

            socket.removeLine();

            // Cells are fed to the socket in path order, so the line is drawn from socket to lamp.
            foreach (int v in vectors)
            {
                socket.mouseOverCell(
                    CellController.Instance.getCell(v % desk_size, v / desk_size)
                    );
            }

        }


    }

    public void way(float from, float to, float[,] path, List<float> result)
    {
        Debug.Log("from: " + from + "    to: " + to);

        // A -1 in path[] means there is no middle vertex, so recursion stops there.
        if (from == to || to == -1)
        {
            result.Add(from);
        }
        else
        {
            way(from, path[(int)from, (int)to], path, result);

            if (path[(int)from, (int)to] == -1)
            {
                result.Add(to);
            }
            else
            {
                // The second half starts at the middle vertex again, so it is taken off the first.
                result.RemoveAt(result.Count - 1);
                way(path[(int)from, (int)to], to, path, result);
            }
        }
    }

}
