/// <summary>
/// Mirrors UIKit's scroll view content inset adjustment behaviors for the web view.
/// </summary>
public enum UniWebViewContentInsetAdjustmentBehavior
{
    Automatic,
    ScrollableAxes,
    Never,
    Always
}
