/*
 * Runs a sequence of loops gated by instance switches, discarding the random values and always
 * returning the zero vector.
 */
using UnityEngine;

public class Zed
{
	public Vector3 RunBusyLoops()
	{
		// Logs only when openIfElse is false; with the defaults, the method logs 1001 lines in
		// total.
		if (!openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openWhile)
		{
			int count = 0;
			while (count < whileLoopCycleCount)
			{
				Debug.Log("HELLO WORLD");
				count++;
			}
		}
		if (openWhile)
		{
			int count = 0;
			while (count < whileLoopCycleCount)
			{
				Random.Range(0, 100);
				count++;
			}
		}
		if (openForLoop)
		{
			for (int index = 0; index < forLoopCycleCount; index++)
			{
				Random.Range(0, 100);
			}
		}
		if (openWhile)
		{
			int count = 0;
			// Each do-while loop runs at least once, even when the count is zero.
			do
			{
				count++;
			} while (count < whileLoopCycleCount);
		}
		if (openWhile)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount);
		}
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openWhile)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount);
		}
		if (openWhile)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount);
		}
		if (openForLoop)
		{
			for (int index = 0; index < forLoopCycleCount; index++)
			{
				Random.Range(0, 100);
			}
		}
		return default(Vector3);
	}
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;
}
