/// <summary>
/// Enumerates three theme kinds: metal, wood and paper, in that order.
/// </summary>
public enum THEME_TYPE
{
    METAL,
    WOOD,
    PAPER
}
