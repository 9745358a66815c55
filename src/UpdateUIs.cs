/*
 * Update prompt that downloads a new APK into the persistent apk folder, shows a progress bar, and
 * hands the file to the SDK installer when the download finishes. SetProperties must run before
 * the buttons are used, because it supplies the URL, version, callback and force flag. In forced
 * mode every way out quits the app; otherwise closing runs the callback and sets the static
 * IsClickNext flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class UpdateUIs : UIGF.BaseUIForm
{
    [SerializeField]
    Image _imgProgress;
    [SerializeField]
    Text _txtBtnCancel;
    [SerializeField]
    Text _txtNotice;
    [SerializeField]
    GameObject _btnUpdate;
    [SerializeField]
    GameObject _btnCancel;
    [SerializeField]
    GameObject _objProgress;
    [SerializeField]
    GameObject _btnSkip;
    [SerializeField]
    RawImage _imgCloseNormal;
    [SerializeField]
    RawImage _imgClosePress;

    private bool _isForce = false;
    private string DownloadUrl;
    private Action _consumeRunAction;
    private string serverVersion;
    private string _officialUrl;
    /// <summary>
    /// Static, so it stays set across instances once the player chooses to continue without
    /// updating.
    /// </summary>
    public static bool IsClickNext = false;

    public override void Init()
    {
        base.Init();
        BindListener();
    }

    void BindListener() {
        UGUIEventListener.Get(_btnUpdate).onClick = UpdateClick;
        UGUIEventListener.Get(_btnCancel).onClick = CancelClick;
        UGUIEventListener.Get(_btnSkip).onClick = SkipClick;
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerDown = (GameObject a) => { ClosePointer(true); };
        UGUIEventListener.Get(_imgCloseNormal.gameObject).onPointerUp = (GameObject a) => { ClosePointer(false); };
    }

    /// <summary>
    /// Pointer down only shows the pressed image; the close action happens on release.
    /// </summary>
    void ClosePointer(bool isDown) {
        _imgClosePress.gameObject.SetActive(isDown);
        if (!isDown) {
            if (_isForce)
                Application.Quit();
            else {
                Close();
                _consumeRunAction?.Invoke();
                IsClickNext = true;
            }

        }
    }

    private void SkipClick(GameObject go) {
        Application.OpenURL(_officialUrl);
    }
    private void UpdateClick(GameObject go) {
        _objProgress.SetActive(true);
        // The size is passed as megabytes in text form: "20" gives an expected length of 20 × 1024
        // × 1024 = 20971520 bytes.
        DownloadAPK("20");
    }
    private void CancelClick(GameObject go) {
        if (_isForce) {
            Application.Quit();
        }
        else {
            Close();
            _consumeRunAction?.Invoke();
            IsClickNext = true;
        }
    }
    public void SetProperties(bool isForce, string url, string note, Action callback, string version, string officialNet, bool isAutoExit = false) {
        _officialUrl = officialNet;
        DownloadUrl = url;
        _consumeRunAction = callback;
        _isForce = isForce;
        _txtBtnCancel.text = isForce ? "退出" : "下次更新";
        _txtNotice.text = note;
        serverVersion = version;
        // With isAutoExit set, the app quits on its own 300 seconds later.
        if (isAutoExit) {
            StartCoroutine(AutoExit());
        }
        // Rebuilds the notice layout now, so its size matches the new text in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_txtNotice.rectTransform);
    }

    IEnumerator AutoExit() {
        yield return WaitforUtils.WaitForSeconds(300);
        Application.Quit();
    }
    void DownloadAPK(string size) {
        // The name is the app title plus serverVersion plus ".apk", lowercased; the same string is
        // used both to save the file and to install it.
        string apkName = ("深海巨鲸" + serverVersion + ".apk").ToLower();
        DownloadManager.BundleInfo bundleInfo = new DownloadManager.BundleInfo {
            Url = DownloadUrl,
            Path = ConstantUtils.APKFolderPath + apkName,
            Length = (long)(double.Parse(size) * 1024.0 * 1024.0)
        };
        string describe = "正在下载安装包...";
        DownloadManager.Instance.DownloadFileUseThread(bundleInfo, (progress) =>
         {
             RefreshUpdateProgress(describe, progress, bundleInfo.Length);
         }, () =>
         {
             ThirdPartySdkManager.Instance.InstallAPP(ConstantUtils.APKFolderPath + apkName);
         });
    }

    void RefreshUpdateProgress(string describe, float progress, long fileAllLength = 0) {
        // The progress value goes straight into the fill amount, so the downloader is expected to
        // report values from 0 to 1.
        _imgProgress.fillAmount = progress;
    }


    public static float GetMillionFromByte(long bytes) {
        // Converts bytes to mebibytes: 20971520 / 1048576 = 20.
        return bytes / 1048576f;
    }
}
