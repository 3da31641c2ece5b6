/*
 * Startup scene that loads a settings prefab and then runs one coroutine chain before fading to
 * Title: a closing-day check, an app-server status and version check, an optional debug tap wait,
 * and the asset bundle download. The closing-day check must run first because it sets
 * isAppStoreClosed, which the server check reads to decide whether an outdated version blocks
 * startup. Each blocking dialog is handled by polling UIDialogManager.IsActive once a frame until
 * it closes. Update copies the download progress into the bar and the percentage label every
 * frame.
 */
using System;
using System.Collections;
using UnityEngine;

public class MainScene : SceneBase
{
    private enum Status
    {
        STATUS_CHECKING_APPSERVER,
        STATUS_CHECKING_DOWNLOAD,
        STATUS_END
    }

    private MainScene.Status status;

    private UIProgressBar progressBar;
    private UILabel lblPercentage;
    private UILabel lblText;
    /// <summary>
    /// True once today has reached the store-closing day; while it is true, an outdated version no
    /// longer forces the update prompt.
    /// </summary>
    private bool isAppStoreClosed;
    private string debugString = string.Empty;

    private void Start()
    {
        isAppStoreClosed = false;
        StartNCMB();
        SetUITop(null);
        progressBar = GameObjectExtensions.FindDeep(uiRoot, "Progress Bar", true).GetComponent<UIProgressBar>();
        lblPercentage = GameObjectExtensions.FindDeep(uiRoot, "MainScene_percentage_Label", true).GetComponent<UILabel>();
        lblText = GameObjectExtensions.FindDeep(uiRoot, "MainScene_txt_Label", true).GetComponent<UILabel>();
        GAManager.sharedInstance.StartGA();
        // The three UI references are looked up before the coroutine starts because its first
        // lines toggle them.
        StartCoroutine(eventMainScene());
    }

    /// <summary>
    /// Instantiates the settings prefab from Resources and marks it DontDestroyOnLoad, so it
    /// survives the later load of Title and every scene after it.
    /// </summary>
    private void StartNCMB()
    {
        Debug.Log("road ncmb " + AppDefine.NCMBSettingsPath);
        GameObject settingsPrefab = Resources.Load(AppDefine.NCMBSettingsPath) as GameObject;
        GameObject settingsInstance = Instantiate<GameObject>(settingsPrefab);
        DontDestroyOnLoad(settingsInstance);
    }

    private IEnumerator eventMainScene()
    {
        progressBar.gameObject.SetActive(false);
        lblPercentage.gameObject.SetActive(false);
        lblText.gameObject.SetActive(true);
        lblText.text = Localize00.sharedInstance.getText("System_Downloading");

        // Runs before the server check so that isAppStoreClosed is already set when
        // eventCheckingAppServer reads it.
        yield return StartCoroutine(eventCheckClosed());

        debugString = "Application Check";
        yield return StartCoroutine(eventCheckingAppServer());

        debugString = "Download Check";
        // With isDebugMain set, startup pauses here until the screen is touched.
        if (AppDataManager.sharedInstance.debugData.isDebugMain)
        {
            yield return StartCoroutine(WaitTouchScreen());
        }

        progressBar.gameObject.SetActive(true);
        lblPercentage.gameObject.SetActive(true);
        lblText.text = Localize00.sharedInstance.getText("System_Downloading");
        lblText.gameObject.SetActive(true);

        yield return StartCoroutine(AssetBundleLoadManager.sharedInstance.StartDownload());

        NextSceneFadeOut("Title", true);
    }

    private IEnumerator eventCheckClosed()
    {
        Debug.Log("start check ClosedDay");
        DateTime appStoreClosed = new DateTime(2015, 9, 30);
        DateTime appClosed = new DateTime(2015, 10, 30);
        DateTime today = DateTime.Today;

        yield return new WaitForSeconds(0.1f);

        // On or after the service-closing day the dialog is reopened each time it is dismissed, so
        // this coroutine never returns and startup stops here.
        if (today.CompareTo(appClosed) >= 0)
        {
            while (true)
            {
                string errMsg = Localize00.sharedInstance.getText("System_Service_Closed");
                string buttonMsg = Localize00.sharedInstance.getText("System_Dialog_OK");

                UIDialogManager.sharedInstance.OpenDialog(errMsg, buttonMsg);

                while (UIDialogManager.sharedInstance.IsActive)
                {
                    yield return null;
                }
            }            
        }

        // Reached only before the service-closing day, so a day between the two fixed days sets
        // the flag and lets startup continue.
        if (today.CompareTo(appStoreClosed) >= 0)
        {
            isAppStoreClosed = true;
        }

        yield return null;
    }

    private IEnumerator eventCheckingAppServer()
    {
       // Repeats until the server reports active with either a matching version or the store
       // closed. A failed load shows a dialog and then retries, and a status that is neither
       // active nor failed reloads on the next pass.
       while (true)
        {
            yield return StartCoroutine(AppServerStatusManager.sharedInstance.LoadServerStatus());
            progressBar.value = 0.0f;
            status = Status.STATUS_CHECKING_APPSERVER;

            if (AppServerStatusManager.sharedInstance.isActive())
            {
                if (!isAppStoreClosed && !isLatestVersion())
                {
                    // eventNeedUpdate never returns, so an outdated client stays on the update
                    // prompt.
                    yield return StartCoroutine(eventNeedUpdate());
                }
                else
                {
                    break;
                }
            }
            else if (AppServerStatusManager.sharedInstance.isFailed())
            {
                string errMsg = Localize00.sharedInstance.getText("System_DownloadFailed");
                string buttonMsg = Localize00.sharedInstance.getText("System_Dialog_OK");
                
                UIDialogManager.sharedInstance.OpenDialog(errMsg, buttonMsg);

                while (UIDialogManager.sharedInstance.IsActive)
                {
                    yield return null;
                }
            }
        }
    }


    /// <summary>
    /// Reopens the update dialog after every dismissal and opens the store URL each time, so the
    /// player cannot get past it.
    /// </summary>
    private IEnumerator eventNeedUpdate()
    {
        while (true)
        {
            string storeURL = AppServerStatusManager.sharedInstance.getAppStoreURL();
            
            string errMsg = Localize00.sharedInstance.getText("System_NeedUpdate");
            string buttonMsg = Localize00.sharedInstance.getText("System_Dialog_OK");
            
            UIDialogManager.sharedInstance.OpenDialog(errMsg, buttonMsg);

            while (UIDialogManager.sharedInstance.IsActive)
            {
                yield return null;
            }

            Application.OpenURL(storeURL);               
        }
    }

    private void Update()
    {
        progressBar.value = AssetBundleLoadManager.sharedInstance.DownloadProgress;
        // The cast truncates to a whole percent, so a progress of 0.456 gives 45.6 and shows
        // "45%".
        lblPercentage.text = string.Format("{0}%", (int)(progressBar.value * 100));
    }

    private bool isLatestVersion()
    {
        // Exact string match against the local version: "1.2" and "1.2.0" count as different, and
        // a missing value gives null, which never matches.
        string versionServer = (string)AppServerStatusManager.sharedInstance.getKeyValue("AppVersion");

        return versionServer == AppSystemUtlity.getAppVersion();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        }
    }

    void OnGUI()
    {
    }
}
