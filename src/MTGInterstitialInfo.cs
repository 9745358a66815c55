/*
 * Interstitial ad settings; a default category is MTGAD_CATEGORY_ALL.
 */
using UnityEngine;

public struct MTGInterstitialInfo
{
    public string            adUnitId;
    public MTGAdCategory     adCategory;
}
