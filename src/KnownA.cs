/*
 * Runs flag-gated steps that log text or draw random numbers and discard them. It finishes by
 * returning a zero Vector3.
 */
using UnityEngine;

public class KnownA
{
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public Vector3 RunBusyLoops()
	{
		// Logs only when openIfElse1 is false.
		if (!openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		// Either branch draws one random number, so the flag does not change this step.
		if (openIfElse1)
		{
			Random.Range(0, 100);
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
			// These two loops together emit twice forLoopCycleCount1 log lines, 2000 with the
			// defaults.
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
		if (openForLoop1)
		{
			// An empty loop that only advances its counter to forLoopCycleCount1.
			for (int i = 0; i < forLoopCycleCount1; i++)
			{

			}
		}

		return new Vector3();
	}
}
