/*
 * Runs a four-step tutorial overlay that moves a hand pointer between anchor transforms.
 * TeachStart enters step 0. Each StepXOver call advances only when the current step matches and
 * the object is active in the hierarchy, so out-of-order calls are ignored. Steps 1 and 2 loop a
 * hand move, which is killed before the next step. Finishing step 3 or pressing skip destroys the
 * overlay.
 */
using DG.Tweening;
using UnityEngine;

public class Teaching : MonoBehaviour
{
    [SerializeField] private GameObject _objStepA, _objStepB, _objStepC, _objStepD, _btnSkip;
    [SerializeField] private RectTransform _traHand;
    [SerializeField] private GameObject _objClick;
    [SerializeField] private RectTransform _traA, _traB1, _traB2, _traC1, _traC2, _traD;

    /// <summary>
    /// -1 before TeachStart, 0 to 3 for the visible steps, and 4 once finished.
    /// </summary>
    private int _curStep = -1;
    void Start()
    {
        UGUIEventListener.Get(_btnSkip).onClick = (go) =>
        {
            // Skip works at any step; the hand tweens are killed before the overlay is destroyed.
            _traHand.DOKill();
            Destroy(gameObject);
        };
    }


    /// <summary>
    /// 教学开始
    /// </summary>
    public void TeachStart()
    {
        _curStep = 0;
        StepA();
    }

    void TeachStep()
    {
        switch (_curStep)
        {
            case 0:
                _objStepA.SetActive(true);
                _objClick.SetActive(true);
                _traHand.position = _traA.position;
                break;
            case 1:
                _objStepA.SetActive(false);
                _objStepB.SetActive(true);
                _objClick.SetActive(false);
                _traHand.position = _traB1.position;
                // A looping move from B1 to B2 with default restart loops, so the hand jumps back
                // to B1 on each cycle.
                _traHand.DOMove(_traB2.position, 0.8f).SetLoops(-1);
                break;
            case 2:
                _objStepB.SetActive(false);
                _objStepC.SetActive(true);
                _objClick.SetActive(false);
                _traHand.position = _traC1.position;
                _traHand.DOMove(_traC2.position, 0.8f).SetLoops(-1);
                break;
            case 3:
                _objStepC.SetActive(false);
                _objStepD.SetActive(true);
                _objClick.SetActive(true);
                _traHand.position = _traD.position;
                break;
        }
    }

    void StepA()
    {
        TeachStep();
        _traHand.position = _traA.position;
    }

    public void StepAOver()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (_curStep == 0)
        {
            _curStep = 1;
            TeachStep();
        }
    }

    /// <summary>
    /// Lets callers test for step B without changing it. Returns false when the overlay is inactive
    /// or in any other step.
    /// </summary>
    public bool IsInStepB()
    {
        if (!gameObject.activeInHierarchy)
        {
            return false;
        }
        if (_curStep == 1)
        {
            return true;
        }
        return false;
    }

    public void StepBOver()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (_curStep == 1)
        {
            // Killing the tween first stops the looping move from overriding the position that
            // TeachStep sets for the next step.
            _traHand.DOKill();
            _curStep = 2;
            TeachStep();
        }
    }

    public void StepCOver()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (_curStep == 2)
        {
            _traHand.DOKill();
            _curStep = 3;
            TeachStep();
        }
    }

    public void StepDOver()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (_curStep == 3)
        {
            _traHand.DOKill();
            _curStep = 4;
            Destroy(gameObject);
        }
    }

    void Trash()
    {
        for (int i = 0; i < 10; i++)
        {
        }
    }
}
