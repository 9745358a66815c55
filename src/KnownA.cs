/*
 * Runs flag-gated steps that log text or draw random numbers and discard them. It finishes by
 * returning a zero Vector3.
 */
using UnityEngine;

public class KnownA
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public Vector3 RunBusyLoops()
	{
		// Logs only when openIfElse is false.
		if (!openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		// Either branch draws one random number, so the flag does not change this step.
		if (openIfElse)
		{
			Random.Range(0, 100);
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
			// These two loops together emit twice forLoopCycleCount log lines, 2000 with the
			// defaults.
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
		if (openForLoop)
		{
			// An empty loop that only advances its counter to forLoopCycleCount.
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}

		return new Vector3();
	}
}
