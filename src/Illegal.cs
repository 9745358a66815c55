/*
 * Chains toggle-guarded empty loops, random draws and log calls. None of their results is kept,
 * and the method returns 0L.
 */
using UnityEngine;

public class Illegal
{
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public long RunBusyLoops()
	{
		// Empty body; the loop only advances i up to forLoopCycleCount1.
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{

			}
		}
		// True draws a random number and drops it; false logs.
		if (openIfElse1)
		{
			Random.Range(0, 100);
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{

			}
		}
		if (openWhile1)
		{
			int i = 0;
			do
			{
				i++;
			} while (i < whileLoopCycleCount1);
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
			// Makes forLoopCycleCount1 random draws, 1000 by default.
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Random.Range(0, 100);
			}
		}
		if (openWhile1)
		{
			int i = 0;
			do
			{
				i++;
			} while (i < whileLoopCycleCount1);
		}
		// Logs only when openIfElse1 is false.
		if (!openIfElse1)
		{
			Debug.Log("HELLO WORLD");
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
		if (openWhile1)
		{
			int i = 0;
			while (i < whileLoopCycleCount1)
			{
				Debug.Log("HELLO WORLD");
				i++;
			}
		}

		return 0L;
	}
}
