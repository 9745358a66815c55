/*
 * The ad calls some screens make under this name: the splash and float-ad switches, and the
 * float-ad and interstitial calls, which ADManager (the one bridge to the phone's ad plug-in)
 * carries out.
 */
public class CJAdManager
{
    /// <summary>
    /// False until the splash ad has been asked for once in this run.
    /// </summary>
    public static bool isSplash;

    public static bool isFloatAd = true;

    public static CJAdManager Instance { get; } = new CJAdManager();

    public void OpenBxmFloatV()
    {
        ADManager.Instance.OpenBxmFloatV();
    }

    public void CloseBxmFV()
    {
        ADManager.Instance.CloseBxmFV();
    }

    public void ShowBxmFloatview()
    {
        ADManager.Instance.ShowBxmFloatview();
    }

    public void DisposeExpressIntAd()
    {
        ADManager.Instance.CloseExpAD();
    }
}
