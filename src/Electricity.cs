/*
 * Strings together toggle-controlled blocks that log or call Random.Range without using the value.
 * The method ends by returning a zero Vector3.
 */
using UnityEngine;

public class Electricity
{
	/// <summary>
	/// The fields carry a 1 suffix, and each loop and branch below reads these names.
	/// </summary>
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public Vector3 RunBusyLoops()
	{
		if (openWhile1)
		{
			int i = 0;
			while (i < whileLoopCycleCount1)
			{
				Debug.Log("HELLO WORLD");
				i++;
			}
		}
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		// True draws a random number; false logs.
		if (openIfElse1)
		{
			Random.Range(0, 100);
		}
		else
		{
			Debug.Log("HELLO WORLD");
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
			while (i < whileLoopCycleCount1)
			{
				Debug.Log("HELLO WORLD");
				i++;
			}
		}
		if (openIfElse1)
		{
			Random.Range(0, 100);
		}
		if (openIfElse1)
		{
			Random.Range(0, 100);
		}
		// Both arms log identical text, so openIfElse1 has no visible effect on this step.
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Random.Range(0, 100);
		}
		if (openForLoop1)
		{
			// Logs forLoopCycleCount1 times, so 1000 lines by default.
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}

		return new Vector3();
	}
}
