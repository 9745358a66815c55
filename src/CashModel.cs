using UnityEngine;

public class CashModel
{
    public int Id;                  //id
    public int Diamond;             //钻石数量
    public float Cash = 0;            //提现金额
    public float Gift = 0;          //赠送金额
    public int NewComer;            //新人专享
    public int Days;                //连续登录天数
    public bool isCashLimit = false;//是否上限制
    public string Commission;
}
