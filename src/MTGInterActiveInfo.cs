/*
 * Interactive ad settings, holding only its unit id.
 */
using UnityEngine;

public struct MTGInterActiveInfo
{
    public string adUnitId;
}
