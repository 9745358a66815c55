/*
 * Loads the event definitions and spawns floating event items on the main screen. Init fills the
 * dictionary and then InitEvent spawns up to two events for time spent offline. After that, Update
 * counts time while _eventTimeRuning is set and spawns one event per interval. Spawning needs the
 * unlock level, events left for the user and fewer than two events on screen. The flag is also set
 * by MainUIEventItems when an event is opened, and PlayDataManager.UnClearEventCount tracks how
 * many events are on screen.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Managers;
using UnityEngine;
using Utils;

public class MainUIEvents : MonoBehaviour
{
    [SerializeField]
    private RectTransform _traEventPanl;
    [SerializeField]
    private MainUIEventItems _prefItem;
    /// <summary>
    /// Keyed by Id. GenerateEvent picks keys 1..Count, so Ids must run from 1 to Count without
    /// gaps.
    /// </summary>
    private Dictionary<int, EventItemModel> _dictEvents = new Dictionary<int, EventItemModel>();
    public MainUIs _mainUI;
    private JsonData _jdEventConfig;


    public void Init()
    {
        _jdEventConfig = AssetManager.Instance.GetCommonJsonByPath("Event");
        foreach (JsonData item in _jdEventConfig)
        {
            EventItemModel model = new EventItemModel()
            {
                Id = item.TryGetInt("Id"),
                Diamond = item.TryGetInt("Diamond"),
                Duration = item.TryGetInt("Duration"),
                Title = item.TryGetString("Title"),
                Desc = item.TryGetString("Desc"),
                BtnText = item.TryGetString("Word")
            };
            // Dictionary.Add throws if two entries share an Id.
            _dictEvents.Add(model.Id, model);
        }
        InitEvent();
    }

    public void GenerateEvent()
    {
        // Events stay locked until the best fish level reaches the minimum.
        if (UserInfoModel.Instance.MaxFishLevel < MainUIUserInfos.EventLevelMin)
        {
            return;
        }
        var pos = _mainUI.FindEventPos(out int posIndex);
        var item = Instantiate(_prefItem, _traEventPanl);
        int allCount = _dictEvents.Count;
        // Count 5 gives a random Id from 1 to 5.
        int random = UnityEngine.Random.Range(1, allCount + 1);
        item.Init(this, _dictEvents[random], pos, posIndex);
        PlayDataManager.UnClearEventCount++;
    }
    public bool _eventTimeRuning;
    /// <summary>
    /// Seconds counted since the last spawn. Update resets it after each interval.
    /// </summary>
    private float _eventTime;
    /// <summary>
    /// Read from ChestInterval. The offline count divides a timestamp difference by it, and Update
    /// compares it with seconds.
    /// </summary>
    private int _eventInterval;
    public void InitEvent()
    {
        _eventInterval = UserInfoModel.Instance.ChestInterval;
        int restEventCount = UserInfoModel.Instance.GetRestEventCount();
        if (restEventCount > 0)
        {
            int unClearCount = PlayDataManager.UnClearEventCount;
            // Reset because the events counted here are created again below, and each
            // GenerateEvent adds one back.
            PlayDataManager.UnClearEventCount = 0;
            string lastTime = PlayDataManager.LastOnlineTimeStamp;
            long cur = DateUtils.GetCurTimeStamp();
            long passTime = cur - Convert.ToInt64(lastTime);
            // With an interval of 300 and 700 offline, 2 events are due. Adding 1 left on screen
            // makes 3, which is capped to 2.
            long eventCount = passTime / _eventInterval;
            eventCount += unClearCount;
            if (eventCount > 2)
            {
                eventCount = 2;
            }
            // With only one event left for the user, at most one is shown.
            if (restEventCount == 1)
            {
                eventCount = 1;
            }
            //未解锁
            if (UserInfoModel.Instance.MaxFishLevel < MainUIUserInfos.EventLevelMin)
            {
                _eventTimeRuning = true;
            }
            // Nothing is due, so the timer starts counting toward the next spawn.
            if (eventCount == 0)
            {
                _eventTimeRuning = true;
                return;
            }
            if (eventCount == 1)
            {
                GenerateEvent();
                _eventTimeRuning = true;
                return;
            }

            // With two events spawned, the timer is not started here. It resumes when an event is
            // opened.
            GenerateEvent();
            GenerateEvent();
        }
    }

    void Update()
    {
        if (UserInfoModel.Instance.MaxFishLevel < MainUIUserInfos.EventLevelMin)
        {
            return;
        }
        if (_eventTimeRuning)
        {
            _eventTime += Time.deltaTime;
            //产生一个gift
            if (_eventTime >= _eventInterval)
            {
                // At most two events are kept on screen at once.
                if (UserInfoModel.Instance.GetRestEventCount() > 0 && PlayDataManager.UnClearEventCount < 2)
                {
                    GenerateEvent();

                    // The event just spawned is counted against the rest, so when it was the last
                    // one the timer stops.
                    if (UserInfoModel.Instance.GetRestEventCount() - 1 <= 0)
                    {
                        _eventTimeRuning = false;
                    }
                }
                else
                {
                    _eventTimeRuning = false;
                }
                // The counter resets on every interval, whether or not an event was spawned.
                _eventTime = 0;
            }
        }
    }
}
