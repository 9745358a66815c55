/// <summary>
/// Which edge of the web view holds its toolbar.
/// </summary>
public enum UniWebViewToolbarPosition
{
    Top,
    Bottom
}
