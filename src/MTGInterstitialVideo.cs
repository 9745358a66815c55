/*
 * Time display formats, plus the unit id for an interstitial video ad.
 */
using UnityEngine;

/// <summary>
/// Numbering starts at 1, so default(TimeFormat) matches no member.
/// </summary>
public enum TimeFormat
{
    HHMMSS = 1,
    MMSS = 2,
    SS = 3,
    S = 4,
}

public struct MTGInterstitialVideoInfo
{
    public string adUnitId;
}
