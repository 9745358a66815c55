/*
 * Consists of branches and loops gated by public toggles, which write console messages or draw
 * random values and ignore them. The method returns 0 from its only return statement.
 */
using UnityEngine;

public class Dragon
{
	public int forLoopCycleCount = 1000;
	public bool openForLoop = true;
	public bool openWhile = true;
	public bool openIfElse = true;
	public int whileLoopCycleCount = 1000;

	public int RunBusyLoops()
	{
		// With openIfElse at its default true, this logs; a false value draws a random number
		// instead.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Random.Range(0, 100);
		}
		// Has no else, so this log appears only when the flag is true.
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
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
		if (openWhile)
		{
			int i = 0;
			// The do-while body executes once before the test.
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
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
			Debug.Log("HELLO WORLD");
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
			do
			{
				i++;
			} while (i < whileLoopCycleCount);
		}

		return 0;
	}
}
