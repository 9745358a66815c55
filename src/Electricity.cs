/*
 * Strings together toggle-controlled blocks that log or call Random.Range without using the value.
 * The method ends by returning a zero Vector3.
 */
using UnityEngine;

public class Electricity
{
	/// <summary>
	/// Each loop and branch below reads these fields.
	/// </summary>
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public Vector3 RunBusyLoops()
	{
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
			Debug.Log("HELLO WORLD");
		}
		// True draws a random number; false logs.
		if (openIfElse)
		{
			Random.Range(0, 100);
		}
		else
		{
			Debug.Log("HELLO WORLD");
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
		if (openIfElse)
		{
			Random.Range(0, 100);
		}
		// Both arms log identical text, so openIfElse has no visible effect on this step.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Random.Range(0, 100);
		}
		if (openForLoop)
		{
			// Logs forLoopCycleCount times, so 1000 lines by default.
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}

		return new Vector3();
	}
}
