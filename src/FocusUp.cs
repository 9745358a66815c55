/*
 * Runs fixed sequences of conditional logging and discarded random draws. The flags and counts
 * only decide how much console output appears, and the method returns null.
 */
using UnityEngine;

public class FocusUp
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public string RunBusyLoops()
	{
		// Each arm logs the same line, so this block's output is the same under either flag value.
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
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		// True logs; false draws a random value and drops it.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Random.Range(0, 100);
		}
		if (openWhile)
		{
			int i = 0;
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
		}
		if (openForLoop)
		{
			// Each of these for loops adds forLoopCycleCount log lines, 1000 by default.
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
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
				i++;
			}
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openWhile)
		{
			int i = 0;
			while (i < whileLoopCycleCount)
			{
				Random.Range(0, 100);
				i++;
			}
		}

		return null;
	}
}
