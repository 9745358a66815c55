/*
 * Walks through flag-controlled branches and loops that write log lines or discard Random.Range
 * results. The single return gives 0L, so callers get nothing that depends on the work.
 */
using UnityEngine;

public class Country
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public long RunBusyLoops()
	{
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
			// With the default forLoopCycleCount of 1000, this draws and drops 1000 random
			// numbers.
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Random.Range(0, 100);
			}
		}
		// Both branches log the same text, so openIfElse does not change this step's output.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openForLoop)
		{
			// Prints 1000 log lines under the default count.
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (!openIfElse)
		{
			Random.Range(0, 100);
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Random.Range(0, 100);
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
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}

		return 0L;
	}
}
