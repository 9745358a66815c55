/*
 * Runs a fixed sequence of loops gated by static switches, discarding every random value and
 * always returning 0. With the defaults it makes 2001 Random.Range calls and writes 2003 log
 * lines.
 */
using UnityEngine;

public class AutoCreateRubbish
{
	public int RunBusyLoops()
	{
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
				Debug.Log("HELLO WORLD");
			}
		}
		if (openWhile)
		{
			int count = 0;
			// The do-while body runs once even when whileLoopCycleCount is 0 or negative, unlike
			// the while loop above.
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
		if (openIfElse)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openForLoop)
		{
			for (int index = 0; index < forLoopCycleCount; index++)
			{
				Debug.Log("HELLO WORLD");
			}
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
		if (openIfElse)
		{
			Random.Range(0, 100);
		}
		else
		{
			Random.Range(0, 100);
		}
		return 0;
	}
	/// <summary>
	/// Static, so these switches and counts are shared by every instance.
	/// </summary>
	public static int forLoopCycleCount = 1000;
	public static bool openForLoop = true;
	public static bool openWhile = true;
	public static bool openIfElse = true;
	public static int whileLoopCycleCount = 1000;
}
