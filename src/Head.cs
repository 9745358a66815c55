using UnityEngine;

public class Head : MonoBehaviour
{
    [SerializeField] private GameObject _objNormal;
    // Start is called before the first frame update
    void Start()
    {
        _objNormal.SetActive(!UserInfoModel.IsInCheck);
    }
}
