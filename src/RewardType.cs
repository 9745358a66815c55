/// <summary>A mine's reward kind as MineItems keeps it (an int): the withdrawable diamonds.</summary>
public static class RewardType
{
    public const int RealDigit = MineItems.RewardDiamond;
}
