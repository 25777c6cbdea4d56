/*
 * Shows a popup for a server error code, or moves to the Login scene, depending on the code. SHOW
 * creates a GameObject under the UIRoot, adds this component and calls Init on it. Start runs
 * later, so the stored code and response text are ready when Show reads them. The static Lock lets
 * only one error through until INIT clears it. Codes not matched in Show produce no popup and no
 * scene change.
 */
using System;
using System.Text;
using UnityEngine;

public class ServerErrorController : MonoBehaviour
{
    private string errorCode;
    private string responseText;

    private void Awake()
    {
    }

    private void Start()
    {
        Show();
    }

    private void Init(string errorCode, string responseText)
    {
        this.errorCode = errorCode;
        this.responseText = responseText;
    }

    private void OnDestroy()
    {
    }

    private void Show()
    {
        bool isLanguageTableLoaded = LanguageTable.IsLoaded();

        // This branch passes fallback strings to Get, so it does not check whether the language
        // table is loaded.
        if (errorCode == "ER0030")    // 다른 기기에서 해당 계정으로 접속
        {
            PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false);
            param.strTitle = ISingleton<LanguageTable>.Inst.Get("popup:login_overlap_title", "Caution");
            param.strDescription = ISingleton<LanguageTable>.Inst.Get("popup:login_overlap_desc", "다른 기기에서 해당 계정으로 접속했습니다. 접속이 종료되었습니다.");
            param.strBtnConfirm = ISingleton<LanguageTable>.Inst.Get("button:yes", "Confirm");
            param.callbackConfirm = GoLoginScene_Logout;
            PopupSelect.OPEN(param);
        }
        else if (errorCode == "ER0031") // 인증UID에 연결된 Google ID 또는 Facebook ID가 유효하지 않음 : 유저정보 로딩중에 이슈가 있으니 인게임 씬을 벗어나기 전에 멈추도록합니다. 벗어난 후 false 처리
        {
            SceneInGame.pauseUpdateInfo = true;

            GoLoginScene();
        }
        else if (errorCode == "ER0052")      // 방참여 실패(게임이 없는 경우)
        {
            // When the table is not loaded, these codes show nothing and do not navigate, and Lock
            // stays set.
            if (!isLanguageTableLoaded) return;

            SceneInGame.pauseUpdateInfo = true;

            PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false);
            param.strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm");
            param.strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_cant_find_room");
            param.callbackConfirm = GoLoginScene;
            PopupSelect.OPEN(param);
        }
        else if (errorCode == "ER0054")  // 방참여 실패(TBL_GAME에 인원이 가득찬 경우)        
        {
            if (!isLanguageTableLoaded) return;

            PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false);
            param.strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm");
            param.strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_room_full");
            // No confirm callback is set here, so closing this popup keeps the player in the
            // current scene.
            PopupSelect.OPEN(param);
        }
        else if (errorCode == "ER0055" || errorCode == "ER0056")  // 팔라독은 레벨 제한, 파라다이스는 VIP 제한
        {
            if (!isLanguageTableLoaded) return;

            SceneInGame.pauseUpdateInfo = true;

            PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.CONFIRM, false);
            param.strTitle = ISingleton<LanguageTable>.Inst.Get("popup:title_confirm");
            param.strDescription = ISingleton<LanguageTable>.Inst.Get("popup:err_permission");
            param.callbackConfirm = GoLoginScene;
            PopupSelect.OPEN(param);
        }
    }

    /// <summary>
    /// Asks whether to send a report. The title and description are fixed English text. The button
    /// labels come from the language table, or "Yes" and "No" when it is not loaded.
    /// </summary>
    private void SendErrorReport()
    {
        bool isLanguageTableLoaded = LanguageTable.IsLoaded();

        PopupSelect.PopupSelectParam param = new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false);
        param.strTitle = "Error Report";
        param.strDescription = string.Format("Network Error: {0}\nSend Error Report?", errorCode);
        param.strBtnConfirm = isLanguageTableLoaded ? ISingleton<LanguageTable>.Inst.Get("button:yes") : "Yes";
        param.strBtnCancel = isLanguageTableLoaded ? ISingleton<LanguageTable>.Inst.Get("button:no") : "No";
        param.callbackConfirm = _SendMail;
        PopupSelect.OPEN(param);
    }

    private void _SendMail()
    {
        // The mail body is built as: the response text, a blank line, a separator, a blank line,
        // then the last published packet. The error code line is placed before all of it.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(responseText);
        sb.AppendLine();
        sb.AppendLine("===============================================================");
        sb.AppendLine();
        sb.AppendLine(NetComponent.Inst.GetLastPublishPacket());

        Util.ReportEmail(string.Format("Network Error: {0}\n\n", errorCode) + sb.ToString());
    }

    private void GoLoginScene_Logout()
    {
        _GoLoginScene(true);
    }

    private void GoLoginScene()
    {
        _GoLoginScene(false);
    }

    private void _GoLoginScene(bool isLogout)
    {
        // With a platform controller present and logout requested, the scene load waits for the
        // Logout callback. In every other case the Login scene loads immediately.
        if (ValrinorPlatformController.Inst != null)
        {
            Debug.Log("### ServerErrorController._GoLoginScene()");
            if (isLogout)
            {
                ValrinorPlatformController.Inst.Logout(() =>
                {
                    Main.Inst.LoadScene("Login", true);
                });
            }
            else
            {
                Main.Inst.LoadScene("Login", true);
            }
        }
        else
        {
            Main.Inst.LoadScene("Login", true);
        }
    }

    /// <summary>
    /// Clears Lock so that the next SHOW call can open a popup again.
    /// </summary>
    public static void INIT()
    {
        Lock = false;
    }

    private static bool Lock = false;
    /// <summary>
    /// Lock is set before the UIRoot check. If no UIRoot exists, nothing is shown and later calls
    /// are ignored until INIT runs.
    /// </summary>
    public static void SHOW(string errorCode, string responseText)
    {
        if (Lock) return;
        Lock = true;

        UIRoot uiRoot = GameObject.FindObjectOfType<UIRoot>();
        if (uiRoot != null)
        {
            new GameObject()
            {
                transform = { parent = uiRoot.transform }
            }.AddComponent<ServerErrorController>().Init(errorCode, responseText);
        }
    }

    static System.Action _action;
}
