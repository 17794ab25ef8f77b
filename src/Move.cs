/*
 * Lets the player drag a figure along one axis with the mouse, stopping it at the nearest
 * "bound"-tagged collider and snapping it to a board cell on release. OnMouseDown finds the two
 * limits by raycasting and records the cursor offset, and OnMouseDrag turns the cursor into a
 * target position, objectPos. While the button is held, Update clamps that target against the
 * limit on the side it heads for and moves the object. OnMouseUp reports the move to
 * LevelController and starts autoMove, which glides the figure onto its cell; setLockMove turns
 * all three mouse handlers off and hides the arrows child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Move : MonoBehaviour
{
    private Vector3 startObjectPos;
    private Vector3 mousePos;
    private Vector3 objectPos;
    private Vector3 mouseClickPos;
    private Vector3 offset;

    /// <summary>
    /// Longest ray, in world units, used when looking for bounds.
    /// </summary>
    private float dist = 500f;

    /// <summary>
    /// Recomputed each frame from the drag; only the limit on that side is applied.
    /// </summary>
    public MOVE_DIRECTION move_direction = MOVE_DIRECTION.MOVE_EMPTY;
    public MOVE_TYPE move_type = MOVE_TYPE.MOVE_TYPE_VERTICAL;
    /// <summary>
    /// When set, the mouse handlers return at once; changed through setLockMove.
    /// </summary>
    private bool lock_move = false;

    /// <summary>
    /// Positions the figure would take when touching the nearest bound on each side, filled on
    /// mouse down; only the pair matching move_type is refreshed.
    /// </summary>
    private Vector3 bottom_point;
    private Vector3 top_point;
    private Vector3 left_point;
    private Vector3 right_point;

    /// <summary>
    /// Points the rays start from; with several, the figure stops at whichever bound is nearest to
    /// any of them.
    /// </summary>
    public List<GameObject> raycast_points;

    private GameObject arrows;

    bool auto_move = false;

    Figure figure_component;

    /// <summary>
    /// Stage3_generation reads this to find the figure being dragged.
    /// </summary>
    public bool isMouseDown
    {
        get;
        private set;
    }

    void Start()
    {
        isMouseDown = false;
        objectPos = startObjectPos = transform.position;

        // With no points set in the Inspector, rays start from the figure itself.
        if (raycast_points.Count == 0)
        {
            raycast_points.Add(gameObject);
        }

        arrows = CommonIncludes.getChildGameObject(gameObject, "arrows");

        figure_component = gameObject.GetComponent<Figure>();
    }
    void Update()
    {
        // Runs only while dragging and only when the target differs from the current position.
        if (isMouseDown && objectPos != transform.position)
        {
            // A target y below the current one means moving down, otherwise up; horizontally, a
            // target x to the right of the current one gives MOVE_LEFT.
            if (move_type == MOVE_TYPE.MOVE_TYPE_VERTICAL)
            {
                if (objectPos.y < transform.position.y)
                {

                    move_direction = MOVE_DIRECTION.MOVE_BOTTOM;
                }
                else
                {
                    move_direction = MOVE_DIRECTION.MOVE_TOP;
                }
            }
            else
            {
                if (objectPos.x < transform.position.x)
                {
                    move_direction = MOVE_DIRECTION.MOVE_LEFT;
                }
                else
                {
                    move_direction = MOVE_DIRECTION.MOVE_RIGHT;
                }
            }


            switch (move_direction)
            {
                case MOVE_DIRECTION.MOVE_BOTTOM:
                    // Clamp example: with bottom_point.y at -3, a target y of -5 becomes -3, so
                    // the figure stops touching the bound.
                    if (objectPos.y < bottom_point.y)
                    {
                        objectPos.y = bottom_point.y;
                    }
                    break;

                case MOVE_DIRECTION.MOVE_TOP:
                    if (objectPos.y > top_point.y)
                    {
                        objectPos.y = top_point.y;
                    }
                    break;
                case MOVE_DIRECTION.MOVE_LEFT:

                    if (objectPos.x < left_point.x)
                    {
                        objectPos.x = left_point.x;
                    }
                    break;
                case MOVE_DIRECTION.MOVE_RIGHT:
                    if (objectPos.x > right_point.x)
                    {
                        objectPos.x = right_point.x;
                    }
                    break;
            }

            transform.position = objectPos;

        }
    }

    void OnMouseDown()
    {
        if (lock_move)
        {
            return;
        }

        isMouseDown = true;

        figure_component.showColorAnim(true); //show color anim

        // The offset keeps the grab point under the cursor instead of centring the figure on it.
        mouseClickPos = Camera.main.WorldToScreenPoint(transform.position);
        offset = Input.mousePosition - mouseClickPos;

        if (move_type == MOVE_TYPE.MOVE_TYPE_VERTICAL)
        {
            bottom_point = searchForNearest(Vector2.down);
            top_point = searchForNearest(Vector2.up);
        }
        else
        {
            left_point = searchForNearest(Vector2.left);
            right_point = searchForNearest(Vector2.right);
        }

        // Sets objectPos right away so Update has a target on the first frame.
        OnMouseDrag();

    }

    //Search for bound at once with rays from two same parts of figure
    //and define boud nearest for input object
    public Vector3 searchForNearest(Vector2 direction)
    {
        // Returns where transform.position would be once the figure's edge meets the nearest bound
        // in direction. Example: figure at y 0, its lower edge at -1, bound hit at -4 gives -4 -
        // (-1) + 0 = -3.
        Vector3 nearest_point = new Vector3();
        Vector3 point_on_figure = new Vector3();

        float lower_distance = Mathf.Infinity;

        foreach (GameObject rp in raycast_points)
        {
            foreach (RaycastHit2D hit in Physics2D.RaycastAll(rp.transform.position, direction, dist))
            {
                // Hits on the figure's own colliders are skipped; only objects tagged "bound"
                // count.
                if (hit.transform.gameObject != gameObject)
                {
                    if (hit.transform.tag == "bound")
                    {
                        if (hit.distance < lower_distance)
                        {
                            lower_distance = hit.distance;
                            nearest_point = hit.point;

                        }
                    }
                }
            }
        }
        // Casts back from the bound to find the facing edge of this figure; with several hits on
        // it, the last one in the results is used.
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(nearest_point, -direction))
        {
            if (hit.transform.gameObject == gameObject)
            {
                point_on_figure = hit.point;
            }
        }

        return nearest_point - point_on_figure + transform.position;
    }

    void OnMouseDrag()
    {
        if (lock_move)
        {
            return;
        }
        // Input.mousePosition has z 0 and offset.z is minus the object's depth from the camera, so
        // mousePos.z equals that depth and ScreenToWorldPoint lands on the object's plane.
        mousePos = Input.mousePosition - offset;

        objectPos = Camera.main.ScreenToWorldPoint(mousePos);

        // The cross axis stays at the start position so the figure moves on one line only.
        if (move_type == MOVE_TYPE.MOVE_TYPE_VERTICAL)
        {
            objectPos.x = startObjectPos.x;
        }
        else
        {
            objectPos.y = startObjectPos.y;
        }
    }
    void OnMouseUp()
    {
        if (lock_move)
        {
            return;
        }

        SoundManager.play(SoundManager.instance.default_figure);
        isMouseDown = false;

        // Syncs the target to where the figure stopped.
        objectPos = transform.position;

        figure_component.showColorAnim(false);

        Vector2 cell_cord = figure_component.getCurrentCellPosition();

        // The cell under the figure is logged as a step before the snap animation starts.
        LevelController.Instance.addStepToCollection(figure_component.figure_name,(int) cell_cord.x,(int) cell_cord.y);

        StartCoroutine(autoMove());
    }

    public GameObject getMainRaycastPoint()
    {
        // Falls back to the figure itself when no raycast points are set.
        if (raycast_points.Count == 0)
        {
            return gameObject;
        }
        return raycast_points[0];
    }


    IEnumerator autoMove()
    {
        auto_move = true;

        // Glides over 0.3 seconds from the current local position to the cell's, at a z 2 lower
        // than the cell.
        float timer = 0.3f;
        float elapsed_time = 0f;

        Vector3 to_pos = CellController.Instance.getCell(figure_component.getCurrentCellPosition()).transform.localPosition - new Vector3(0,0,2f);
        Vector3 from_pos = transform.localPosition;


        while (elapsed_time < timer)
        {
            elapsed_time += Time.deltaTime;
            // If the player grabs the figure again the glide pauses, but the timer keeps running.
            if (!isMouseDown)
            {
                transform.localPosition = Vector3.Lerp(from_pos, to_pos, elapsed_time / timer);
            }
            yield return new WaitForEndOfFrame();
        }

        // Keeps the drag target in step with the snapped position.
        objectPos = transform.position;
        auto_move = false;
        yield break;

    }

    public void setLockMove(bool b)
    {
        // Arrows show only while the figure can move.
        lock_move = b;
        arrows.SetActive(!b);
    }
}
