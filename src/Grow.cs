/*
 * Steps through toggled logs, random draws with discarded results, and loops. The method ends by
 * returning the zero vector.
 */
using UnityEngine;

public class Grow
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public Vector3 RunBusyLoops()
	{
		// This block and the next are complementary, so exactly one of the two logs runs.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		if (!openIfElse)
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
		if (openWhile)
		{
			int i = 0;
			while (i < whileLoopCycleCount)
			{
				Random.Range(0, 100);
				i++;
			}
		}
		// Both branches make the same Random.Range call, so the flag does not change this step.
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
			// An empty for loop that only counts up to forLoopCycleCount.
			for (int i = 0; i < forLoopCycleCount; i++)
			{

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
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}

		return new Vector3();
	}
}
