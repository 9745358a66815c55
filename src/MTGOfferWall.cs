/*
 * Offer-wall settings for a unit and user, with the texts of a two-button alert.
 */
using UnityEngine;

public struct MTGOfferWallAlertTips
{
    public string leftButtonTitle;
    public string rightButtonTitle;
    public string alertContent;
}

public struct MTGOfferWallInfo 
{
    public string               adUnitId;
    public string               userId;
    public MTGOfferWallAlertTips alertTips;
    public MTGAdCategory        adCategory;
}
