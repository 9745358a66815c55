using UnityEngine;

public class Zed
{
	public Vector3 RunBusyLoops()
	{
		if (!openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		if (openWhile1)
		{
			int count = 0;
			while (count < whileLoopCycleCount1)
			{
				Debug.Log("HELLO WORLD");
				count++;
			}
		}
		if (openWhile1)
		{
			int count = 0;
			while (count < whileLoopCycleCount1)
			{
				Random.Range(0, 100);
				count++;
			}
		}
		if (openForLoop1)
		{
			for (int index = 0; index < forLoopCycleCount1; index++)
			{
				Random.Range(0, 100);
			}
		}
		if (openWhile1)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount1);
		}
		if (openWhile1)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount1);
		}
		if (openIfElse1)
		{
			Debug.Log("HELLO WORLD");
		}
		else
		{
			Debug.Log("HELLO WORLD");
		}
		if (openWhile1)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount1);
		}
		if (openWhile1)
		{
			int count = 0;
			do
			{
				count++;
			} while (count < whileLoopCycleCount1);
		}
		if (openForLoop1)
		{
			for (int index = 0; index < forLoopCycleCount1; index++)
			{
				Random.Range(0, 100);
			}
		}
		return default(Vector3);
	}
	public int forLoopCycleCount1 = 1000;
	public bool openForLoop1 = true;
	public bool openWhile1 = true;
	public bool openIfElse1 = true;
	public int whileLoopCycleCount1 = 1000;
}
