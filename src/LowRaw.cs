using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Scripting;

public class LowRaw
{
    public int forLoopCycleCount1 = 1000;
    public bool openForLoop1 = true;

    public bool openWhile1 = true;

    public bool openIfElse1 = true;

    public int whileLoopCycleCount1 = 1000;

    public long RunBusyLoops()
    {
        if (openIfElse1)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            UnityEngine.Random.Range(0, 100);
        }

        if (openForLoop1)
        {
            for (var i = 0; i < forLoopCycleCount1; ++i)
            {
                Debug.Log("HELLO WORLD");
            }
        }

        if (openIfElse1)
        {
            Debug.Log("HELLO WORLD");
        }


        if (openIfElse1)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            Debug.Log("HELLO WORLD");
        }

        if (openWhile1)
        {
            int i = 0;
            while (i < whileLoopCycleCount1)
            {
                ++i;
            }
        }

        if (openWhile1)
        {
            int i = 0;
            while (i < whileLoopCycleCount1)
            {
                ++i;
            }
        }


        if (openIfElse1)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            UnityEngine.Random.Range(0, 100);
        }


        if (openIfElse1)
        {
            UnityEngine.Random.Range(0, 100);
        }
        else
        {
            UnityEngine.Random.Range(0, 100);
        }


        if (openForLoop1)
        {
            for (var i = 0; i < forLoopCycleCount1; ++i)
            {
                Debug.Log("HELLO WORLD");
            }
        }

        if (openWhile1)
        {
            int i = 0;
            while (i < whileLoopCycleCount1)
            {
                Debug.Log("HELLO WORLD");
                ++i;
            }
        }

        return 0;
    }
}
