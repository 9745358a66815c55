/// <summary>A mine's state as MineItems keeps it (an int).</summary>
public static class MineStatus
{
    public const int MINING = MineItems.Mining;
}
