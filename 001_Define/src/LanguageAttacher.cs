/*
 * Writes localized text for keyName into the UILabel or tk2dTextMesh on the same object. It does
 * this once Main is ready and again every time the object is enabled. The key "!version" shows the
 * build version instead. OnClick_Version, when bound to taps, steps through a readout of player
 * ID, GPU, device model, target frame rate and free disk space.
 */
using UnityEngine;
using Valrinor.SDK;

/// <summary>
/// 언어를 부착할 Script입니다.
/// </summary>
public class LanguageAttacher : MonoBehaviour
{
    /// <summary>
    /// 언어 파일에 명시될 Key 명을 입력해주시면 됩니다.
    /// !version을 세팅하시면 버전출력으로 시작하며, 5회 터치시 PlayerID가 출력됩니다.
    /// </summary>
    public string keyName = string.Empty;

    /// <summary>
    /// When true, Init runs at once if Main.Inst exists and is skipped if it does not. When false,
    /// Init is handed to Main.WaitAttach.
    /// </summary>
    public bool forceAttach = false;

    void Start()
    {
        if( forceAttach == true )
        {
            if( Main.Inst != null )
                Init();
        }
        else
        {
            Main.WaitAttach(this, Init);
        }

    }

    /// <summary>
    /// On first activation both OnEnable and Start call Init. The repeat does no harm because
    /// SetText skips text that has not changed.
    /// </summary>
    void OnEnable()
    {
        if( forceAttach == true )
        {
            if( Main.Inst != null )
                Init();
        }
        else
        {
            Main.WaitAttach(this, Init);
        }
    }

    void Init()
    {
        // An empty key leaves whatever text the label already has.
        if( keyName == string.Empty )
        {
            return;
        }

        if (keyName == "!version")
        {
            SetText(string.Format("Ver {0}", AppConfig.buildVersion));
        }
        else
        {
            SetText(LanguageTable.Inst.Get(keyName));
        }

    }

    void SetText(string text)
    {
        // A UILabel takes precedence over a tk2dTextMesh. If neither is present, nothing is
        // written.
        UILabel nglabel = this.gameObject.GetComponent<UILabel>();
        tk2dTextMesh tklabel = this.gameObject.GetComponent<tk2dTextMesh>();
        if (nglabel != null)
        {
            if (nglabel.text != text)
                nglabel.text = text;
        }
        else if (tklabel != null)
        {
            if (tklabel.text != text)
                tklabel.text = text;
        }
    }

    int clickVersionCount = 0;
    int modeVersionCount = 0;
    public void OnClick_Version()
    {
        this.clickVersionCount++;
        if (this.clickVersionCount == 5)
        {
            this.clickVersionCount = 0;
            // The mode cycles through 0 to 5. From the start, the 5th tap shows the player ID, the
            // 10th the GPU, and so on up to free space at the 25th; the 30th tap returns to the
            // version text.
            this.modeVersionCount = (this.modeVersionCount + 1) % 6;
            if (this.modeVersionCount == 0)
            {
                this.SetText(string.Format("Ver. {0}", AppConfig.buildVersion));
            }
            else if (this.modeVersionCount == 1)
            {
                NZPlayer lp = NZLocalPlayer.currentPlayer;
                this.SetText(string.Format("PlayerID: {0}", lp.playerId));
            }
            else if (this.modeVersionCount == 2)
            {
                this.SetText(string.Format("GPU: {1},{2}", AppConfig.buildVersion, SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVendor));
            }
            else if (this.modeVersionCount == 3)
            {
                this.SetText(string.Format("Model: {0}", SystemInfo.deviceModel));
            }
            else if (this.modeVersionCount == 4)
            {
                this.SetText(string.Format("targetFrameRate: {0}fps", Application.targetFrameRate));
            }
            else if (this.modeVersionCount == 5)
            {
                this.SetText(string.Format("Free Space: {0}MB", DiskInformation.Inst.GetFreeSpace()));
            }
        }
    }
}
