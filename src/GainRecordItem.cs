/*
 * Fills one record row: Init copies four already-formatted strings into the serialized Text labels
 * for title, date, count and intro, with no parsing or checking of the values.
 */
using UnityEngine;
using UnityEngine.UI;

public class GainRecordItem : MonoBehaviour
{
    /// <summary>
    /// 标题
    /// </summary>
    [SerializeField]
    private Text _txtTitle;
    /// <summary>
    /// 时间
    /// </summary>
    [SerializeField]
    private Text _txtDate;
    /// <summary>
    /// 数量
    /// </summary>
    [SerializeField]
    private Text _txtCount;
    /// <summary>
    /// 介绍
    /// </summary>
    [SerializeField]
    private Text _txtIntro;

    public void Init(string title, string date, string count, string intro)
    {
        _txtTitle.text = title;
        _txtDate.text = date;
        _txtCount.text = count;
        _txtIntro.text = intro;
    }
}
