/*
 * Shows a lobby particle effect while UserMgr reports that a lucky box can be opened. It checks
 * after Main attaches and again on related network responses.
 */
using UnityEngine;

public class COM_LobbyLuckBoxEffect : GameBehaviour
{
	public GameObject effectParticle;

	void Start ()
	{
		Main.WaitAttach(this, Init);
	}

	void Init()
	{
        if(Main.Inst.gameManager.UserMgr.AvailableOpenLuckyBox())
        {
            effectParticle.SetActive(true);
        }
        else
        {
            effectParticle.SetActive(false);
        }
	}

	public override void OnReceiveNetwork (Param param)
    {
        // A lucky-spin result always hides the effect, while both open-box responses (the command
        // and the ticket variant) recompute whether another box is available.
        switch(param.netData.key)
        {
            case NETCMD.GetLuckySpinResult:
            {
                effectParticle.SetActive(false);
                break;
            }
            case NETCMD.OpenLuckyBox:
            case "openluckyboxbyticket":
            {
                effectParticle.SetActive(Main.Inst.gameManager.UserMgr.AvailableOpenLuckyBox());
                break;
            }
        }
	}
};
