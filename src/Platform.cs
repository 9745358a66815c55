/*
 * Identifies which of the three runtimes the game code runs under.
 */
using UnityEngine;

public enum Platform
{
    Android,
    IOS,
    Editor
}
