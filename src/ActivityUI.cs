/*
 * Shows an activity screen whose background and button sprites come from UserInfoModel, and opens
 * the share form when the button is tapped. On close it may pop one pending reward, checked on
 * UserInfoModel: either a diamond reward or offline coin earnings. After a short delay the diamond
 * reward is granted at once, while offline coins go through a reward form that lets the player ask
 * the server to double them. OfflineEarning is cleared only after that choice is made, in
 * OfflineDouble or in the server callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UIGF;
using DG.Tweening;
using Common.GameCore.Events;
using GameMain;
using UnityEngine.Events;
using Utils;
using UnityEngine.Networking;
using LitJson;

public class ActivityUI : BaseUIForm
{
    [SerializeField] private Image _imgBg = null;
    [SerializeField] private Image _imgBtn = null;
    [SerializeField] GameObject _btnJoin;
    [SerializeField] RectTransform _traBtnParent;

    public override void Init()
    {
        base.Init();
        BindListener();

    }        
  
    private void BindListener()
    {
        UGUIEventListener.Get(_btnJoin, true).onClick = JoinClick;
        _imgBg.sprite = UserInfoModel.Instance.ActivityBg;
        _imgBtn.sprite = UserInfoModel.Instance.ActivityBtn;
        _imgBtn.SetNativeSize();

        // SetNativeSize resizes the button to its sprite; the x position is then zeroed so the
        // button sits at x = 0 in its parent whatever the sprite width.
        var pos = _imgBtn.transform.localPosition;
        pos.x = 0;
        _imgBtn.transform.localPosition = pos;
    }

    private void JoinClick(GameObject go)
    {
        UIManager.Instance.OpenUiForm<ShareUIs>(); 
    }
    public override void Close()
    {
        base.Close();
        JugeOfflineReward();
    }
    public void JugeOfflineReward()
    {
        if(UserInfoModel.Instance.OfflineEarning > 0 || UserInfoModel.Instance.ActivityRewardDiamond > 0)
        {
            // The coroutine runs on ApplicationController rather than on this form, so the delayed
            // popup does not depend on this form after it has been closed.
            ApplicationController.Instance.StartCoroutine(PopOfflineReward());
        }
    }

    IEnumerator PopOfflineReward()
    {
        yield return WaitforUtils.WaitForSeconds(0.2f);
        UserInfoModel model = UserInfoModel.Instance;
        // Diamonds take priority over offline coins: if both are pending, only the diamond form
        // opens and OfflineEarning stays set for a later close.
        if(model.ActivityRewardDiamond>0)
        {
            var ui = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
            // Diamonds are added before SetUIProperties, so the model.CurDiamonds passed to the
            // form already includes the reward.
            model.AddDiamonds(model.ActivityRewardDiamond);
            ui.SetUIProperties(RewardUIType.Diamond_Invite, model.ActivityRewardDiamond, model.CurDiamonds, false, null);
            // Cleared after the grant so the same diamonds are not given again on a later close.
            model.ActivityRewardDiamond = 0;
        }
        else if(model.OfflineEarning > 0)
        {
            var ui = UIManager.Instance.OpenUiForm<RewardGetUI2s>();
            ui.SetUIProperties(RewardUIType.OffLine_Coin, model.OfflineEarning, model.CurDiamonds, true, OfflineDouble);     
        }

 
        
    }

    void OfflineDouble(bool isDouble)
    {
        if(isDouble)
        {
            // Both the response callback and the second handler clear OfflineEarning, so the
            // doubling offer is not shown again either way.
            NetworkUtils.SendHttpPostRequest("https://api.game.example/api/coin/offlineEarning",
                                    NetworkUtils.GetParamSrc("uid", UserInfoModel.Instance.UserId),
                                    OfflineDoubleCall,false,uwr=> 
                                    { 
                                        UserInfoModel.Instance.OfflineEarning = 0;
                                    });
            
        }
        else
        {
            UserInfoModel.Instance.OfflineEarning = 0;
        }
        UIManager.Instance.CloseUiForm<RewardGetUI2s>();
    }

    void OfflineDoubleCall(UnityWebRequest uwr)
    {
        string responseText = uwr.downloadHandler.text;
        JsonData rootData = LitJson.JsonMapper.ToObject(responseText);
        if (NetworkUtils.ValidateResponse(ref rootData))
        {
            TipsManager.Instance.OpenTips("已获得翻倍奖励");
            // Coins are added from OfflineEarning before it is zeroed below; a response that fails
            // validation skips the grant but still clears it.
            UserInfoModel.Instance.AddCoins(UserInfoModel.Instance.OfflineEarning);
        }
        UserInfoModel.Instance.OfflineEarning = 0;
    }
}
