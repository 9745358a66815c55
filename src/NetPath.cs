/// <summary>Server paths named apart from NetConstant: the same digit asset lists and details.</summary>
public static class NetPath
{
    public const string NET_PATH_DIGIT_LIST = NetConstant.CS_MyDigit;
    public const string NET_PATH_DIGIT_DETAIL = NetConstant.CS_DigitDetail;
}
