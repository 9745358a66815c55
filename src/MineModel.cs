/*
 * Plain data for one mine: id, timing, remaining picks and reward.
 */
using UnityEngine;

public class MineModel
{
    public int Id;
    public int LimitNumber;
    public string Desc;
    public int Time;
    public int RewardType;
    public long StartTime;
    public int LeftNumber;
    public ComputeStringInt RewardCount = "0";
}
