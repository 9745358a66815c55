/*
 * Hands coroutines cached wait objects so that yields don't allocate. Game-time waits share one
 * instance per duration, while real-time waits keep a list per duration and reuse an entry only
 * when its keepWaiting is false.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaitforUtils //协程Utils探秘录
{
    //伪单例-帧回调
    public static WaitForEndOfFrame WaitFrame = new WaitForEndOfFrame();
    //做个缓存池 避免每次都要new  

    private static Dictionary<float, WaitForSeconds> _dictWaitforSeconds = new Dictionary<float, WaitForSeconds>();
    public static WaitForSeconds WaitForSeconds(float times) //游戏内时间
    {
        // Keys compare exactly, so 0.5f and 0.50001f get separate cached entries.
        if (!_dictWaitforSeconds.ContainsKey(times))
        {
            _dictWaitforSeconds.Add(times, new WaitForSeconds(times));
        }

        // Every caller asking for the same duration receives this same instance.
        return _dictWaitforSeconds[times];
    }

    private static Dictionary<float, List<WaitForSecondsRealtime>> _dictWaitforRealTimes =
        new Dictionary<float, List<WaitForSecondsRealtime>>();

    /// <summary>
    /// WaitForSecondsRealtime这个等待时间为真实时间不会受暂停时间影响
    /// </summary>
    /// <param name="times"></param>
    /// <returns></returns>
    public static WaitForSecondsRealtime WaitForSecondsRealtime(float times)
    {
        if (_dictWaitforRealTimes.ContainsKey(times))
        {
            //一个时间对应多个协程时
            var temp = _dictWaitforRealTimes[times].Find((r) => r.keepWaiting == false);
            if (temp != null)
            {
                return temp;
            }

            // Every entry for this duration is still waiting, so the list grows by one.
            temp = new WaitForSecondsRealtime(times);
            _dictWaitforRealTimes[times].Add(temp);
            return temp;
        }

        // The first request for this duration starts its list with one new wait.
        _dictWaitforRealTimes.Add(times, new List<WaitForSecondsRealtime>() { new WaitForSecondsRealtime(times) });
        return _dictWaitforRealTimes[times][0];
    }

  
}
