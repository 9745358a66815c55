/// <summary>
/// Result of a QQ call; Success is the default value, 0.
/// </summary>
public enum QQErrorCode
{
    Success,            // 成功
    UserCancel,         // 用户取消
    Failure,            // 失败
}
