/*
 * A board piece that occupies grid cells. config places and scales it at a start cell and marks
 * its cells taken. While it is dragged, each physics step raycasts from the Move component's point
 * to find the cell it now covers, moves its occupancy there and reports the move to
 * LevelController. It also runs highlight animations on its image and outline, which need the
 * references cached in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Figure : MonoBehaviour
{
    public string figure_name = string.Empty;
    public int width = 1;
    public int height = 1;

    private Vector2 start_cell_position;
    private Vector2 current_cell_position;
    /// <summary>
    /// Cell offsets the piece covers; they are passed with the anchor cell to CellController to
    /// free, occupy or mark cells.
    /// </summary>
    public List<Vector2> cell_map;
    private Move move_component;

    private SpriteRenderer[] bounds;
    private Color default_bound_color;
    private GameObject main_image;
    private Vector3 default_image_scale;
    private Coroutine scale_coroutine;
    private Coroutine color_coroutine;

    void Start()
    {
        move_component = GetComponent<Move>();
        main_image = CommonIncludes.getChildGameObject(gameObject, "image");
        default_image_scale = main_image.transform.localScale;
        // Bound settings
        GameObject bound = CommonIncludes.getChildGameObject(gameObject, "bound");
        bounds = bound.GetComponentsInChildren<SpriteRenderer>(true);
        default_bound_color = bound.GetComponent<SpriteRenderer>().color;
        // Putting the outline under the image makes the image's pulse scale the outline too.
        bound.transform.SetParent(main_image.transform);
    }

    public void config(string _name, Transform _parent, Vector2 _start_cell_pos)
    {
        figure_name = _name;
        var cell_size = CellController.Instance.cell_size;
        current_cell_position = start_cell_position = _start_cell_pos;
        var _toCopyCellVector = CellController.Instance.getCell(start_cell_position).transform.localPosition;

        transform.parent = _parent;
        // Scale spans width by height cells; for example, a 2×1 piece on 0.5-unit cells becomes 1
        // × 0.5.
        transform.localScale = new Vector3(this.width * cell_size.x, this.height * cell_size.y, 1);
        // Moved 2 units toward the camera on z so the piece draws in front of its cell.
        transform.localPosition = _toCopyCellVector - new Vector3(0, 0, 2);
        CellController.Instance.setCellFree(current_cell_position, cell_map, false);
    }

    public Vector3 getCenterPosition()
    {
        var image = CommonIncludes.getChildGameObject(gameObject, "image");
        // Falls back to a fixed point when there is no image child.
        return image != null ? image.transform.position : new Vector3(0.5f, -0.5f, -0.01f);
    }

    private void updateCurrentCellPosition()
    {
        Vector2 ray_direction;
        if (move_component.move_direction == MOVE_DIRECTION.MOVE_TOP)
            ray_direction = Vector2.up;
        else if (move_component.move_direction == MOVE_DIRECTION.MOVE_BOTTOM)
            ray_direction = Vector2.down;
        else if (move_component.move_direction == MOVE_DIRECTION.MOVE_LEFT)
            ray_direction = Vector2.left;
        else
            ray_direction = Vector2.right;

        // Casts up to 500 units in the drag direction and uses the first cell-tagged hit in the
        // returned array. Cells are freed and re-occupied, and a move is recorded, only when that
        // cell differs from the current one.
        var hits = Physics2D.RaycastAll(move_component.getMainRaycastPoint().transform.position, ray_direction, 500);
        foreach (var h in hits)
        {
            if (h.transform.tag == "cell")
            {
                if (h.transform.GetComponent<Cell>().getCoordinates() != current_cell_position)
                {
                    CellController.Instance.setCellFree(current_cell_position, cell_map, true);
                    current_cell_position = h.transform.GetComponent<Cell>().getCoordinates();
                    CellController.Instance.setCellFree(current_cell_position, cell_map, false);
                    LevelController.Instance.addMove(this);
                }
                break;
            }
        }
    }

    void FixedUpdate()
    {
        // Position is tracked only while the mouse is held and a direction is set.
        if (move_component.isMouseDown && move_component.move_direction != MOVE_DIRECTION.MOVE_EMPTY)
        {
            updateCurrentCellPosition();
        }
    }

    public Vector2 getCurrentCellPosition()
    {
        return current_cell_position;
    }

    public void showScaleAnim(bool b)
    {
        if (b)
        {
            // Pulses the image between full and 97% scale every half second until
            // showScaleAnim(false) restores the stored scale.
            scale_coroutine = StartCoroutine(CommonIncludes.updateBoundScale(default_image_scale, default_image_scale * 0.97f, 0.5f, main_image, true));
        }
        else
        {
            if (scale_coroutine != null)
                StopCoroutine(scale_coroutine);
            scale_coroutine = null;
            main_image.transform.localScale = default_image_scale;
        }
    }

    public void showColorAnim(bool b)
    {
        // Any running fade is stopped first, so two fades never compete over the outline colour.
        if (color_coroutine != null)
        {
            StopCoroutine(color_coroutine);
            color_coroutine = null;
        }

        var null_color = new Color(default_bound_color.r, default_bound_color.g, default_bound_color.b, 0);
        // true fades the outline to transparent over 0.3 s, and false fades it back; only alpha
        // changes.
        if (b)
        {
            color_coroutine = StartCoroutine(CommonIncludes.updateColor(default_bound_color, null_color, 0.3f, bounds, false));
        }
        else
        {
            color_coroutine = StartCoroutine(CommonIncludes.updateColor(null_color, default_bound_color, 0.3f, bounds, false));
        }
    }
}
