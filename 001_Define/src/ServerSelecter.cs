/*
 * Offers a server picker revealed by repeated taps. Start destroys the object when no panel is
 * assigned. Each server button rewrites the network and support URLs in AppConfig, applies them
 * with SetAllUrl and reloads the Login scene.
 */
using UnityEngine;

public class ServerSelecter : MonoBehaviour  
{
	public UIButton test;
	public UIButton us;
	public UIButton us2;
	public GameObject panel;
	
	// Use this for initialization
	void Start () 
	{
		if(panel == null)
		{
			Destroy ( this.gameObject );
			return;	
		}
		
		Clear ();
	}

	void Clear()
	{
		panel.SetActive (false);
		nClickCount = 0;
	}

	private int nClickCount = 0;
	public void OnClick()
	{
		nClickCount ++;
		
		// The check is strictly more than 10, so the panel opens on the 11th tap and the count
		// restarts at 0.
		if( nClickCount > 10 )
		{
			panel.SetActive (true);
			nClickCount = 0;
		}
	}
	
	public void OnClickCDNServer()
	{
        AppConfig.networkUrl = "http://203.0.113.10";

        AppConfig.supportUrl = "mailto:support@game.example";

        // SetAllUrl runs after both fields are set and before the Login reload that uses them.
        AppConfig.SetAllUrl();

        _GoLoginScene();
	}
	
	public void OnClickTestServer()
    {
        AppConfig.networkUrl = "https://s2.dev.api.game.example";

        AppConfig.supportUrl = "mailto:support@game.example";

        AppConfig.SetAllUrl();

        _GoLoginScene();

    }
	
	public void OnClickUSServer()
	{
        AppConfig.networkUrl = "https://s2.nalpha.api.game.example";

        AppConfig.supportUrl = "mailto:support@game.example";

        AppConfig.SetAllUrl();

        _GoLoginScene();
    }

    public void OnClickUSTwoServer()
    {
        AppConfig.networkUrl = "http://s2.n2alpha.api.game.example";

        AppConfig.supportUrl = "mailto:support@game.example";

        AppConfig.SetAllUrl();

        _GoLoginScene();
    }

	void _GoLoginScene()
	{
        if (ValrinorPlatformController.Inst != null)
        {
            Debug.Log("### ServerSelecter._GoLoginScene()");

            Main.Inst.LoadScene("Login", true);

        }
        else
		{
            Main.Inst.LoadScene("Login", true);
        }
    }



    public void OnClose()
	{
		Clear ();
	}
}
