/*
 * Loads fish stats from the "fish" JSON into a dictionary keyed by level, answers price, level and
 * rank queries from it, and drives the particle effects. Init must run before any lookup, and it
 * clears the dictionary first, so calling it again rebuilds the data. Price queries combine that
 * dictionary with the player's MaxFishLevel and per-level buy counts from UserInfoModel, along the
 * path GetFishCurMaxPrice, GetCoinMaxBuyLevel, GetPriceByLevel, GetCurPrice. Each effect runs in a
 * coroutine whose stored handle is non-null only while it plays, and StopParticleEffect or the end
 * of the effect clears it.
 */
using LitJson;
using Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UIGF;

/// <summary>
/// One row of the "Certificate" config, filled by GetCurUserLevelModel.
/// </summary>
public class UserLevelModel
{
    public int Level;             // 用户等级
    public int FishLv;            // 对应的鱼等级
    public int Diamond;           // 奖励钻石
    public double Coin;           // 消耗金币
    public string PoolName;       // 奖池名称
}

public class GameMainManager : MonoBehaviour
{
    public static GameMainManager Instance => _instance;
    private static GameMainManager _instance;

    [SerializeField] private ParticleSystem _coinEffect;
    [SerializeField] private ParticleSystem _composeEffect;
    [SerializeField] private ParticleSystem _coinRainEffect;
    [SerializeField] private ParticleSystem _diamondJet;
    [SerializeField] private ParticleSystem _bnbJet;
    [SerializeField] private ParticleSystem _btcJet;
    [SerializeField] private ParticleSystem _cdEffect;
    /// <summary>
    /// Fish stats keyed by the config's LV value, filled only by Init.
    /// </summary>
    Dictionary<int, FishModel> DictFishData = new Dictionary<int, FishModel>();
    /// <summary>
    /// Non-null while a coin effect is playing, so PlayCoinEffect drops further calls until it
    /// ends.
    /// </summary>
    private UnityEngine.Coroutine _coinEffectCoro;
    private UnityEngine.Coroutine _composeEffectCoro;
    private UnityEngine.Coroutine _diamondEffectCoro;

    public void Awake()
    {
        _instance = this;
    }

    public void Init()
    {
        DictFishData.Clear();
        // Each entry becomes a FishModel, and Add throws on a duplicate LV, so levels in the
        // config must be unique.
        var fishData = AssetManager.Instance.GetCommonJsonByPath("fish");
        // Sprite names are built from this running position, starting at 1, not from LV, so they
        // match only if the config lists levels in order from 1.
        int index = 1;
        foreach (JsonData item in fishData)
        {
            FishModel model = new FishModel();
            model.level = item.TryGetInt("LV");
            model.production = item.TryGetBigNumber("Production");
            model.interval = item.TryGetInt("Interval");
            // Converts milliseconds to seconds, e.g. an Interval of 1500 gives 1.5.
            model.intervalSec = model.interval / 1000f;
            model.intervalReward = item.TryGetBigNumber("GoldCoin");
            model.price = item.TryGetBigNumber("Gold");
            model.priceIncrease = item.TryGetFloat("GoldRise");
            model.priceDiamond = item.TryGetInt("Diamond");
            model.priceDiamondIncrease = item.TryGetInt("DiamondRise");
            model.unlockReward = item.TryGetInt("Gift");
            model.unlockLevel = item.TryGetInt("OpenLv");
            model.sellPrice = item.TryGetBigNumber("Value");
            model.name = item.TryGetString("Name");
            model.candy = item.TryGetInt("Candy");
            model.normalSpr = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", index));
            model.runSpr = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_c", index));
            model.lockSpr = AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_b", index));
            DictFishData.Add(model.level, model);
            index += 1;
        }

        ComputeStringFloat.DividResaultPrecision = 2;
    }

    /// <summary>
    /// Returns a new FishModel built from the stored one, or null for ids of 0 or less or for ids
    /// that are not present.
    /// </summary>
    public FishModel GetFishModelById(int id)
    {
        if (id <= 0) return null;
        if (DictFishData.ContainsKey(id))
        {
            return new FishModel(DictFishData[id]);
        }
        return null;
    }
    /// <summary>
    /// Returns the stored instance itself, so changes to it affect every later lookup; an id
    /// missing from the dictionary makes the indexer throw KeyNotFoundException.
    /// </summary>
    public FishModel GetFishModelByIdWithoutCopy(int id)
    {
        if (id <= 0) return null;
        return DictFishData[id];
    }

    public Sprite GetFishNormalSprite(int level)
    {
        return AssetManager.Instance.GetFishByName(StringUtils.Format("yu{0}_a", level));
    }
    /// <summary>
    /// The number of loaded fish, which equals the highest level only when levels run from 1
    /// without gaps.
    /// </summary>
    public int GetLevelMax()
    {
        return DictFishData.Count;
    }

    /// <summary>
    /// 获取自动购买的带数
    /// </summary>
    /// <param name="isSubtract4">为true时，需要减4级</param>
    /// <returns></returns>
    public int GetCoinMaxBuyLevel(bool isSubtract4)
    {
        // With isSubtract4, the result is MaxFishLevel minus 4, but never below 1: a MaxFishLevel
        // of 10 gives 6, and 3 gives 1.
        int curMaxLevel = UserInfoModel.Instance.MaxFishLevel;
        if (isSubtract4)
        {
            if (curMaxLevel - 4 < 1)
            {
                return 1;
            }
            else
            {
                return curMaxLevel - 4;
            }
        }
        else
        {
            int result = 0;
            // Walks the fish in enumeration order and stops at the first one whose unlockLevel is
            // above MaxFishLevel, so the result is the level of the last fish before it. For
            // example, with MaxFishLevel 8 and unlock levels 0, 0, 3, 5, 9 for levels 1 to 5, the
            // result is 4.
            foreach (var item in DictFishData.Values)
            {
                if (curMaxLevel < item.unlockLevel)
                {
                    break;
                }
                result = item.level;
            }
            // A result of 0 means the first fish was already locked, so it falls back to
            // MaxFishLevel.
            if (result == 0)
            {
                result = UserInfoModel.Instance.MaxFishLevel;
            }
            return result;
        }
    }

    /// <summary>
    /// 自动购买的带数的当前价格
    /// </summary>
    /// <returns></returns>
    public ComputeStringInt GetFishCurMaxPrice()
    {
        return GetPriceByLevel(GetCoinMaxBuyLevel(false));
    }

    /// <summary>
    /// This is the config's base price, with no growth from earlier purchases.
    /// </summary>
    public ComputeStringInt GetFishCurMaxOrigiPrice(bool isSub4)
    {
        return DictFishData[GetCoinMaxBuyLevel(isSub4)].price;
    }

    public ComputeStringInt GetPriceByLevel(int level)
    {
        var model = GetFishModelByIdWithoutCopy(level);
        return GetCurPrice(model).TrimFloat();
    }

    /// <summary>
    /// The price is base × GoldRise^buyCount. For example, a base of 100 with GoldRise 1.07 and 2
    /// earlier purchases gives 100 × 1.1449 = 114.49 before trimming. The multiplier is built in
    /// decimal so the repeated products keep their precision.
    /// </summary>
    public ComputeStringInt GetCurPrice(FishModel model)
    {
        int buyCount = UserInfoModel.Instance.GetFishBuyCountSafe(model.level);
        ComputeStringInt curPrice = model.price;
        decimal mutiple = decimal.One;
        decimal priceIncrease = (decimal)model.priceIncrease;
        // With no earlier purchases the base price is returned, trimmed but otherwise unchanged.
        if (buyCount > 0)
        {
            for (int i = 0; i < buyCount; i++)
            {
                mutiple = mutiple * priceIncrease;
            }

            curPrice = curPrice.ToComputeStringFloat() * mutiple;
        }
        return curPrice.TrimFloat();
    }

    public UserLevelModel GetCurUserLevelModel()
    {
        // The rank is chosen from the highest fish level unlocked, not from a separate user level.
        int curUserLevel = UserInfoModel.Instance.MaxFishLevel;  // 目前已解锁的最大鱼等级
        JsonData certificateData = AssetManager.Instance.GetCommonJsonByPath("Certificate");

        // Picks the first entry whose FishLv is at least the player's level. For example, with
        // FishLv values 5, 10 and 15 and a MaxFishLevel of 7, it picks the second entry.
        foreach (JsonData item in certificateData)
        {
            int fishLv = item.TryGetInt("FishLv"); // 该档对应的鱼等级
            if (curUserLevel <= fishLv)
            {
                UserLevelModel model = new UserLevelModel();
                model.Level = item.TryGetInt("Lv");
                model.FishLv = item.TryGetInt("FishLv");
                model.Diamond = item.TryGetInt("Diamond");
                model.Coin = item.TryGetDouble("Gold");
                model.PoolName = item.TryGetString("Name");
                return model;
            }
        }

        // 如果没有找到合适的等级，返回最后一个等级
        JsonData lastItem = certificateData[certificateData.Count - 1];
        UserLevelModel lastModel = new UserLevelModel();
        lastModel.Level = lastItem.TryGetInt("Lv");
        lastModel.FishLv = lastItem.TryGetInt("FishLv");
        lastModel.Diamond = lastItem.TryGetInt("Diamond");
        lastModel.Coin = lastItem.TryGetDouble("Gold");
        lastModel.PoolName = lastItem.TryGetString("Name");
        return lastModel;
    }

    /// <summary>
    /// Hides and forgets only the effects that are running, then always hides all reward jets.
    /// </summary>
    public void StopParticleEffect()
    {
        if(_coinEffectCoro != null)
        {
            StopCoroutine(_coinEffectCoro);
            _coinEffect.gameObject.SetActive(false);
            _coinEffectCoro = null;
        }
        if (_composeEffectCoro != null)
        {
            StopCoroutine(_composeEffectCoro);
            _composeEffect.gameObject.SetActive(false);
            _composeEffectCoro = null;
        }
        StopDiamond();
    }

    public void PlayCoinEffect(UnityEngine.Vector3 pos)
    {
        // Plays only while MainUIs is the top UI and no coin effect is already running.
        if (UIManager.Instance.GetLastUI() is MainUIs && _coinEffectCoro == null)
        {
            _coinEffectCoro = StartCoroutine(Effect(pos));
        }
    }

    public void PlayComposeEffect(UnityEngine.Vector3 pos)
    {
        if(UIManager.Instance.GetLastUI() is MainUIs)
        {
            // Sets z to 0 so the effect sits on the z = 0 plane, whatever depth the caller's
            // position had.
            pos.z = 0;
            _composeEffect.transform.position = pos;
            _composeEffectCoro = StartCoroutine(Effect_Compose());
        }
    }

    public void PlayCoinRain()
    {
        _coinRainEffect.Play();
    }

    IEnumerator Effect(UnityEngine.Vector3 pos)
    {
        _coinEffect.transform.position = pos;
        _coinEffect.gameObject.SetActive(true);
        _coinEffect.Play();

        yield return WaitforUtils.WaitForSeconds(0.5f);

        _coinEffect.gameObject.SetActive(false);
        // Clearing the handle here lets the next PlayCoinEffect call start a new effect.
        _coinEffectCoro = null;
    }

    IEnumerator Effect_Compose()
    {
        _composeEffect.gameObject.SetActive(true);
        _composeEffect.Play();

        yield return WaitforUtils.WaitForSeconds(0.5f);

        _composeEffect.gameObject.SetActive(false);
        _composeEffectCoro = null;
    }

    /// <summary>
    /// Moves all three jets together, whichever reward type will play later.
    /// </summary>
    public void SetDiamondsPosition(UnityEngine.Vector3 pos)
    {
        _diamondJet.transform.position = pos;
        _bnbJet.transform.position = pos;
        _btcJet.transform.position = pos;
    }

    public void PlayDiamondEffect(UnityEngine.Vector3 pos, DigitTypeReward type = DigitTypeReward.Diamond)
    {
        _diamondEffectCoro = StartCoroutine(Effect_JetDiamonds(pos, type));
    }

    public void StopDiamond()
    {
        if (_diamondEffectCoro != null)
        {
            StopCoroutine(_diamondEffectCoro);
        }
        _diamondJet.gameObject.SetActive(false);
        _bnbJet.gameObject.SetActive(false);
        _btcJet.gameObject.SetActive(false);
    }

    IEnumerator Effect_JetDiamonds(UnityEngine.Vector3 pos, DigitTypeReward type)
    {
        // Waits one frame before showing the jet, so a position set in the same frame is in place
        // first.
        yield return WaitforUtils.WaitFrame;
        if(type == DigitTypeReward.Diamond)
        {
            _diamondJet.transform.position = pos;
            _diamondJet.gameObject.SetActive(true);
            _diamondJet.Play();
        }    
        else if(type == DigitTypeReward.BTC)
        {
            _btcJet.transform.position = pos;
            _btcJet.gameObject.SetActive(true);
            _btcJet.Play();
        }
        else if (type == DigitTypeReward.BNB)
        {
            _bnbJet.transform.position = pos;
            _bnbJet.gameObject.SetActive(true);
            _bnbJet.Play();
        }
        // The sound plays for every reward type, including ones that match no jet.
        AudioManager.Instance.PlayOneShot("diamons", Vector3.zero, 1f, 1f, null);
    }

    public void StartCaiDai()
    {
        _cdEffect.gameObject.SetActive(true);
        _cdEffect.Play();
    }

    private void Trash()
    {
        for (int i = 0; i < 10; i++)
        {
            
        }
    }
}
