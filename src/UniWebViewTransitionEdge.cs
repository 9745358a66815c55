/// <summary>
/// Edge for a web view transition; None is the default value, 0.
/// </summary>
public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right
}
