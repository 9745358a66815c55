/*
 * Runs fixed sequences of conditional logging and discarded random draws. The flags and counts
 * only decide how much console output appears, and the method returns null.
 */
using UnityEngine;

public class FocusUp
{
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public string RunBusyLoops()
	{
		// Each arm logs the same line, so this block's output is the same under either flag value.
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		// True logs; false draws a random value and drops it.
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Random.Range(0, 100);
		}
		if (openWhile1)
		{
			int i = 0;
			do
			{
				i++;
			} while (i < whileLoopCycleCount1);
		}
		if (openForLoop1)
		{
			// Each of these for loops adds forLoopCycleCount1 log lines, 1000 by default.
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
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
				i++;
			}
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openWhile1)
		{
			int i = 0;
			while (i < whileLoopCycleCount1)
			{
				Random.Range(0, 100);
				i++;
			}
		}

		return null;
	}
}
