/// <summary>
/// The rule a move broke, if any.
/// </summary>
public enum FoulType
{
    None,
    TooClose,
    GoOutSide
}
