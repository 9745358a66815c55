/*
 * Plays a punch-scale pulse on one rect in an endless sequence with a 1 s delay, and a coroutine
 * kills the sequence after two 4-second waits.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using DG.Tweening.Core;

public class Test : MonoBehaviour
{
    public RectTransform _rectAA;

    Sequence seq;
    void Start()
    {
        seq = DOTween.Sequence();
        seq.Append(_rectAA.DOPunchScale(new Vector3(0.2f, 0.2f, 0f), 1f, 5).SetDelay(1));
        seq.SetLoops(-1);
        StartCoroutine(DD());
    }
    IEnumerator DD()
    {
        yield return WaitforUtils.WaitForSeconds(4);
        Debug.LogError("----");
        StopCoroutine("DD");
        yield return WaitforUtils.WaitForSeconds(4);
        Debug.LogError("----");

        seq.Kill();
    }
}
