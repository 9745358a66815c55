/*
 * Shows the contract panel for ShowContract (0) or the privacy panel for ShowPrivacy (1); any
 * other value hides both.
 */
using UIGF;
using UnityEngine;

public class ContractUIs : BaseUIForm
{
    [SerializeField] GameObject _objPanelPrivacy;
    [SerializeField] GameObject _objPanelContract;

    public const int ShowContract = 0;
    public const int ShowPrivacy = 1;

    public void SetProperties(int way)
    {
        _objPanelContract.SetActive(way == ShowContract);
        _objPanelPrivacy.SetActive(way == ShowPrivacy);
    }
}
