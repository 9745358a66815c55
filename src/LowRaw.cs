/*
 * Generates synthetic work in RunBusyLoops: Unity random draws, console logging and counting
 * loops. Three public flags choose which blocks run, and two counts set how many iterations the
 * loops take. The fields are read when the method runs, so changing them between calls changes the
 * next run. The method keeps no state between calls and always returns 0.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Scripting;

public class LowRaw
{
    public int forLoopCycleCount = 1000;
    public bool openForLoop = true;

    public bool openWhile = true;

    public bool openIfElse = true;

    public int whileLoopCycleCount = 1000;

    /// <summary>
    /// With the default settings this writes 3001 log lines: 1000 from each of the two for loops,
    /// 1000 from the final while loop and one from the openIfElse block. A count of zero or less
    /// skips its loops entirely.
    /// </summary>
    public long RunBusyLoops()
    {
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

        if (openIfElse)
        {
            Debug.Log("HELLO WORLD");
        }


        // Unlike the other if/else pairs, these branches differ: clearing openIfElse replaces a
        // random draw with one extra log line.
        if (openIfElse)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            Debug.Log("HELLO WORLD");
        }

        if (openWhile)
        {
            int i = 0;
            while (i < whileLoopCycleCount)
            {
                ++i;
            }
        }

        if (openWhile)
        {
            int i = 0;
            while (i < whileLoopCycleCount)
            {
                ++i;
            }
        }


        if (openIfElse)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            UnityEngine.Random.Range(0, 100);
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

        if (openWhile)
        {
            int i = 0;
            while (i < whileLoopCycleCount)
            {
                Debug.Log("HELLO WORLD");
                ++i;
            }
        }

        return 0;
    }
}
