/*
 * Shows a step-by-step solution from the level's list of moves. Only the figure for the current
 * step is unlocked; an arrow appears and its target cells are marked. The hint advances when that
 * figure is released on its target. Starting takes two passes: the first call sets
 * GameController.show_hints and restarts the level. On the reloaded level, Start sees the flag and
 * calls startShowHint a frame later, which clears the flag and begins the steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpHint : MonoBehaviour
{
    public static HelpHint Instance;
    public bool hint_enabled { get; private set; }

    List<FigureConfig> steps;
    int current_step;
    Figure current_figure;
    Vector2 target_pos;

    void OnEnable()
    {
        Instance = this;
        hint_enabled = false;
    }

    void Start()
    {
        steps = LevelController.Instance.figure_collection.Steps;
        if (GameController.Instance.show_hints)
        {
            StartCoroutine(CommonIncludes.doAfterSeconds(0, () => startShowHint()));
        }
    }

    void Update()
    {
        if (hint_enabled)
        {
            // A step counts only after release, so dragging across the target does not skip ahead.
            if (!current_figure.GetComponent<Move>().isMouseDown && current_figure.getCurrentCellPosition() == target_pos)
            {
                nextStep();
            }
            else
            {
                GameZone.Instance.helpArrowOrientation(current_figure.getCurrentCellPosition(), target_pos);
            }
        }
    }

    public bool startShowHint()
    {
        // Returns false if a hint is already running, there are no steps, or the step's figure is
        // not found.
        if (hint_enabled)
            return false;
        if (GameController.Instance.show_hints)
        {
            GameController.Instance.show_hints = false;
        }
        else
        {
            GameController.Instance.show_hints = true;
            LevelController.Instance.restartGame(false);
            return true;
        }
        if (steps.Count == 0)
            return false;
        hint_enabled = true;
        current_figure = GameZone.Instance.getFigureByName(steps[current_step].Name);
        if (current_figure)
        {
            // Locks every figure, then unlocks only the one being hinted.
            GameZone.Instance.disableFiguresCollider(true);
            current_figure.GetComponent<Move>().setLockMove(false);
            current_figure.showScaleAnim(true);
        }
        else
        {
            hint_enabled = false;
            return false;
        }
        target_pos = new Vector2(steps[current_step].X, steps[current_step].Y);
        CellController.Instance.markCells(target_pos, current_figure.cell_map, true);
        GameZone.Instance.showHelpArrow(current_figure.transform, current_figure.getCenterPosition(), current_figure.GetComponent<Move>().move_type);
        return true;
    }

    private void nextStep()
    {
        current_step++;
        CellController.Instance.markCells(target_pos, current_figure.cell_map, false);
        current_figure.GetComponent<Move>().setLockMove(true);
        current_figure.showScaleAnim(false);

        // After the last step, every figure is unlocked, the arrow is hidden and each socket
        // pulses.
        if (current_step >= steps.Count)
        {
            hint_enabled = false;
            GameZone.Instance.disableFiguresCollider(false);
            GameZone.Instance.hideHelpArrow();
            GameZone.Instance.sockets.ForEach(s => s.showScaleAnim());
            return;
        }
        current_figure = GameZone.Instance.getFigureByName(steps[current_step].Name);
        if (current_figure)
        {
            current_figure.GetComponent<Move>().setLockMove(false);
            current_figure.showScaleAnim(true);
        }
        else
        {
            // A step naming an unknown figure ends the hint and unlocks all figures.
            hint_enabled = false;
            GameZone.Instance.disableFiguresCollider(false);
            GameZone.Instance.hideHelpArrow();
            return;
        }
        target_pos = new Vector2(steps[current_step].X, steps[current_step].Y);
        CellController.Instance.markCells(target_pos, current_figure.cell_map, true);
        GameZone.Instance.showHelpArrow(current_figure.transform, current_figure.getCenterPosition(), current_figure.GetComponent<Move>().move_type);
    }
}
