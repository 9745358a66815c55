/*
 * Row of the bonus fish record list. Init stores the id, the nickname passed through
 * MiscUtils.ReduceStringToLength with 10, the count, cash and avatar URL. RefreshView then fills
 * the labels and starts a coroutine that downloads the avatar and sets it on _imgHead when done.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class FHRecordItem : MonoBehaviour
{
    [SerializeField] Text _txtCount;
    [SerializeField] Text _txtNickName;
    [SerializeField] Text _txtCash;
    [SerializeField] Image _imgHead;

    int id;
    string nick;
    int count;
    float cash;
    string head;

    public void Init(int id, string nick, int count, float cash, string head)
    {
        this.id = id;
        this.nick = MiscUtils.ReduceStringToLength(nick, 10);
        this.count = count;
        this.cash = cash;
        this.head = head;
        RefreshView();
    }

    public void RefreshView()
    {
        _txtCount.text = count.ToString();
        _txtNickName.text = nick.ToString();
        _txtCash.text = StringUtils.Format("￥{0}", cash);
        StartCoroutine(Utils.NetworkUtils.DownloadImage(head, RefreshHead));
    }

    private void RefreshHead(Sprite spr)
    {
        _imgHead.sprite = spr;
    }
}
