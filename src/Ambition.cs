/*
 * Runs a fixed series of flag-gated branches and loops that only log messages or draw random
 * numbers whose results are discarded. Its only return yields 0 whatever path is taken.
 */
using UnityEngine;

public class Ambition
{
	/// <summary>
	/// Sets the iteration count for each for loop; zero or less skips their bodies.
	/// </summary>
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public int RunBusyLoops()
	{
		// Draws a number only when openIfElse is false.
		if (!openIfElse)
		{
			Random.Range(0, 100);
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
			while (i < whileLoopCycleCount)
			{
				Debug.Log("HELLO WORLD");
				i++;
			}
		}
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
			// A do-while body runs once before its condition is first tested.
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
		}

		return 0;
	}
}
