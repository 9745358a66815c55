/// <summary>
/// Plain record of one task row, filled from the task config by TaskUIs.
/// </summary>
public class TaskModel
{
    public int Id;
    public int Type;
    public string Desc;
    public int CondValue;
    public ComputeStringInt RewardCount = 0;

    public TaskType TaskTyped;
    public int RewardType;
    public int Unlock;
}
