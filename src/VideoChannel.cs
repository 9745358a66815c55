/// <summary>
/// Tags for the kind of video placement and whether an express ad scene is a reward one.
/// </summary>
public enum VideoScene
{
    Double,
    QY,
    Event
}

public enum ExpScene
{
    Reward,
    Normal
}
