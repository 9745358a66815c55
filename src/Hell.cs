/*
 * Performs flag-driven logging and random draws whose results go unused. The method returns 0 from
 * its single exit point.
 */
using UnityEngine;

public class Hell
{
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public int RunBusyLoops()
	{
		// Emits forLoopCycleCount1 log lines, for example 1000 with the defaults.
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		// Draws and discards one random number per iteration.
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Random.Range(0, 100);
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
		if (openWhile1)
		{
			int i = 0;
			// The do-while body runs once before the check.
			do
			{
				i++;
			} while (i < whileLoopCycleCount1);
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

			}
		}
		if (openIfElse1)
		{
			Random.Range(0, 100);
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		// This log and the next both fire when openIfElse1 is true, giving two identical lines.
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}

		return 0;
	}
}
