/*
 * Steps through toggled logs, random draws with discarded results, and loops. The method ends by
 * returning the zero vector.
 */
using UnityEngine;

public class Grow
{
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public Vector3 RunBusyLoops()
	{
		// This block and the next are complementary, so exactly one of the two logs runs.
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		if (!openIfElse1)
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
		if (openWhile1)
		{
			int i = 0;
			while (i < whileLoopCycleCount1)
			{
				Random.Range(0, 100);
				i++;
			}
		}
		// Both branches make the same Random.Range call, so the flag does not change this step.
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
			// An empty for loop that only counts up to forLoopCycleCount1.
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
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}

		return new Vector3();
	}
}
