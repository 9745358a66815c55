/*
 * Paired enums with equal values, so a cast maps BX to Diamond.
 */
using UnityEngine;

public enum DigitType
{
    BX,
    BTC,
    BNB
}
public enum DigitTypeReward
{
    Diamond,
    BTC,
    BNB
}
