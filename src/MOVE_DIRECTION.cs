/// <summary>
/// Names four move directions, bottom, top, left, right, plus MOVE_EMPTY.
/// </summary>
public enum MOVE_DIRECTION {
    MOVE_BOTTOM,
    MOVE_TOP,
    MOVE_LEFT,
    MOVE_RIGHT,
    MOVE_EMPTY
}
