/*
 * Produces console output and discarded random numbers through branches and loops gated by public
 * flags. The object it returns is null.
 */
using UnityEngine;

public class Jungle
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public object RunBusyLoops()
	{
		if (openForLoop)
		{
			// Counts up to forLoopCycleCount without doing any work in the body.
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		// Both branches print the same message, so the flag makes no difference to the output
		// here.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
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
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Debug.Log("HELLO WORLD");
			}
		}
		if (openForLoop)
		{
			// Calls Random.Range once per iteration and ignores each result.
			for (int i = 0; i < forLoopCycleCount; i++)
			{
				Random.Range(0, 100);
			}
		}
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openForLoop)
		{
			for (int i = 0; i < forLoopCycleCount; i++)
			{

			}
		}

		return null;
	}
}
