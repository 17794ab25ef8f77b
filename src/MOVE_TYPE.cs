/// <summary>
/// Distinguishes horizontal from vertical moves as a two-valued enumeration.
/// </summary>
public enum MOVE_TYPE {
    MOVE_TYPE_HORIZONTAL,
    MOVE_TYPE_VERTICAL
}
