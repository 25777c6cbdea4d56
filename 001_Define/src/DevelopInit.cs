/*
 * Starts a slot scene straight from launch. Awake attaches Main, creates the slot machine manager
 * and hides both UI roots. If a user is already loaded, the game is enabled at once; otherwise it
 * waits for a chain of network replies. That chain is: version starts the data download and then a
 * guest key or login request, authlogin joins SlotId, and slotjoin shows the UI one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DevelopInit : GameBehaviour
{
    public int SlotId;
    public GameObject UIROOT;
    public GameObject InGame_SLOT;

    protected override void Awake()
    {
        base.Awake();

		Debug.Log("DevelopInit::Awake");

        Main.Attach();

        Main.GetInstance().CreateSlotMachineManager();

        UIROOT.SetActive(false);
        InGame_SLOT.SetActive(false);

        if(Main.Inst.gameManager.UserMgr.User != null)
        {
            _EnableGame();
        }
    }
    void Start()
    {
    }

    public override void OnReceiveNetwork(GameBehaviour.Param param)
    {
        // Replies are ignored while this component is disabled, so disabling it stops the
        // login-to-join chain.
        if(enabled == false) return;

        if (param.netData.key == "authlogin")
        {
            if (param.netData.N != null)
            {
                NetSender.Inst.Request_SlotJoin(SlotId);
            }
        }
        else if (param.netData.key == "slotjoin")
        {
            if (param.netData.N != null)
            {
                StartCoroutine(EnableGame());
            }
        }
        else if(param.netData.key == "version")
        {
            ISingleton<DataDownloadManager>.Inst.Download(this, (result) => {
				if(NetComponent.Inst.accessId == string.Empty || NetComponent.Inst.accessToken == string.Empty) {
					NetSender.Inst.Request_Guestkey();
				}
				else {
					NetSender.Inst.Request_Login();
				}
			});
        }
    }

    IEnumerator EnableGame()
    {
        yield return new WaitForEndOfFrame();

        _EnableGame();
    }
    void _EnableGame()
    {
        // 게임 접속
        UIROOT.SetActive(true);
        InGame_SLOT.SetActive(true);

        Main.Inst.InitSlotMachine();
    }
}
