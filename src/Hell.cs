/*
 * Performs flag-driven logging and random draws whose results go unused. The method returns 0 from
 * its single exit point.
 */
using UnityEngine;

public class Hell
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public int RunBusyLoops()
	{
		// Emits forLoopCycleCount log lines, for example 1000 with the defaults.
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		// Draws and discards one random number per iteration.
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
				Random.Range(0, 100);
				i++;
			}
		}
		if (openWhile)
		{
			int i = 0;
			// The do-while body runs once before the check.
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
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

			}
		}
		if (openIfElse)
		{
			Random.Range(0, 100);
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		// This log and the next both fire when openIfElse is true, giving two identical lines.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}

		return 0;
	}
}
