/*
 * Produces console output and discarded random numbers through branches and loops gated by public
 * flags. The object it returns is null.
 */
using UnityEngine;

public class Jungle
{
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;

	public object RunBusyLoops()
	{
		if (openForLoop1)
		{
			// Counts up to forLoopCycleCount1 without doing any work in the body.
			for (int i = 0; i < forLoopCycleCount1; i++)
			{

			}
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		// Both branches print the same message, so the flag makes no difference to the output
		// here.
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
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
			do
			{
				i++;
			} while (i < whileLoopCycleCount1);
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{

			}
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openForLoop1)
		{
			// Calls Random.Range once per iteration and ignores each result.
			for (int i = 0; i < forLoopCycleCount1; i++)
			{
				Random.Range(0, 100);
			}
		}
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openForLoop1)
		{
			for (int i = 0; i < forLoopCycleCount1; i++)
			{

			}
		}

		return null;
	}
}
