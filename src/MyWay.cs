/*
 * Produces synthetic work in RunBusyLoops, with a different mix of Unity random draws and console
 * logging than LowRaw. Several for loops are gated by openForLoop and sized by forLoopCycleCount.
 * Single statements depend on openIfElse. The method returns 0 as an int.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Scripting;

public class MyWay
{
    public int forLoopCycleCount = 1000;
    public bool openForLoop = true;

    public bool openWhile = true;

    public bool openIfElse = true;

    public int whileLoopCycleCount = 1000;

    /// <summary>
    /// With the default settings this makes 3001 random draws and 2002 log lines. Clearing
    /// openIfElse removes the last log line and adds one random draw. Clearing openForLoop leaves
    /// only the single statements.
    /// </summary>
    public int RunBusyLoops()
    {
        if (openForLoop)
        {
            for (var i = 0; i < forLoopCycleCount; ++i)
            {
                UnityEngine.Random.Range(0, 100);
            }
        }

        if (openForLoop)
        {
            for (var i = 0; i < forLoopCycleCount; ++i)
            {
                UnityEngine.Random.Range(0, 100);
            }
        }

        if (openForLoop)
        {
            for (var i = 0; i < forLoopCycleCount; ++i)
            {
                Debug.Log("HELLO WORLD");
            }
        }

        if (openIfElse)
        {
            Debug.Log("HELLO WORLD");
        }
        else
        {
            Debug.Log("HELLO WORLD");
        }


        if (openIfElse)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            UnityEngine.Random.Range(0, 100);
        }


        if (openForLoop)
        {
            for (var i = 0; i < forLoopCycleCount; ++i)
            {
                Debug.Log("HELLO WORLD");
            }
        }

        if (!openIfElse)
        {
            UnityEngine.Random.Range(0, 100);
        }


        // The body is empty, so this loop only counts up to forLoopCycleCount.
        if (openForLoop)
        {
            for (var i = 0; i < forLoopCycleCount; ++i)
            {
            }
        }

        if (openForLoop)
        {
            for (var i = 0; i < forLoopCycleCount; ++i)
            {
                UnityEngine.Random.Range(0, 100);
            }
        }

        if (openIfElse)
        {
            Debug.Log("HELLO WORLD");
        }

        return 0;
    }
}
