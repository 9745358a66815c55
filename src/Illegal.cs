/*
 * Chains toggle-guarded empty loops, random draws and log calls. None of their results is kept,
 * and the method returns 0L.
 */
using UnityEngine;

public class Illegal
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public long RunBusyLoops()
	{
		// Empty body; the loop only advances i up to forLoopCycleCount.
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}
		// True draws a random number and drops it; false logs.
		if (openIfElse)
		{
			Random.Range(0, 100);
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}
		if (openWhile)
		{
			int i = 0;
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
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
			// Makes forLoopCycleCount random draws, 1000 by default.
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Random.Range(0, 100);
			}
		}
		if (openWhile)
		{
			int i = 0;
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
		}
		// Logs only when openIfElse is false.
		if (!openIfElse)
		{
			Debug.Log("HELLO WORLD");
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
		if (openWhile)
		{
			int i = 0;
			while (i < whileLoopCycleCount)
			{
				Debug.Log("HELLO WORLD");
				i++;
			}
		}

		return 0L;
	}
}
