/*
 * Tip label that resizes to fit its text, pops in, rises and then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Tips : MonoBehaviour {
    [SerializeField]
    private Text _txtTip;
    [SerializeField]
    private RectTransform _traSelf;

    private Sequence _showAnim;
    private Vector2 _selfSize = Vector2.zero;

    private void Awake() {
        _selfSize = _traSelf.sizeDelta;
    }
    public void SetTips(string tipText) {
        _traSelf.SetAsLastSibling();
        _txtTip.text = tipText;
        // The height is the text's preferred height plus 30 units of padding; the width keeps the
        // size captured in Awake.
        _selfSize.y = _txtTip.preferredHeight + 30;
        _traSelf.sizeDelta = _selfSize;
        _traSelf.localScale = Vector3.zero;
        _traSelf.localPosition = Vector3.zero;
        gameObject.SetActive(true);
        if (_showAnim != null)
            _showAnim.Restart();
        else {
            _showAnim = DOTween.Sequence();
            // The sequence is kept after it completes so that later calls can Restart it: scale to
            // 1.1 in 0.1s, settle to 1, wait 1.5s, rise to y 300 in 0.5s, then deactivate.
            _showAnim.SetAutoKill(false);
            _showAnim.Append(_traSelf.DOScale(1.1f, 0.1f));
            _showAnim.Append(_traSelf.DOScale(1f, 0.05f));
            _showAnim.Append(_traSelf.DOLocalMoveY(300, 0.5f).SetDelay(1.5f));
            _showAnim.onComplete = () => {
                gameObject.SetActive(false);
            };
        }
    }
}
