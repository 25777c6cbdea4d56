/*
 * Fills in one lobby slot banner from a LobbyAllSlot record. Load only stores the record. Start,
 * and every OnRefreshLobbyMain, run WaitLoad, which polls until the record is present and then
 * sets the ribbon, tag, jackpot counter and title area in that order. The static COUNT goes up in
 * each Awake, and the list controller waits on it before showing its scroll view. The banner also
 * offers a press/release nudge, a lock-bounce animation, a guide effect and an invisible border
 * widget used for spacing.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Define;
using InfoRule = Define.InfoRule;

public class LobbyMainAllSlotBannerController : GameBehaviour
{
    /// <summary>
    /// Shared by all banners. LobbyMainAllSlotController.ShowSlots resets it to 0 before creating
    /// banners, and each Awake adds one.
    /// </summary>
    public static int COUNT = 0;

    InfoRule.LobbyAllSlot data;
    Transform _transformContainer;

    public Transform trRibbon;
    public Transform trTag;
    public Transform trJackpot;
    public Transform trTitle;

    public UITexture textureBanner;
    public UISprite spriteVip;

    protected override void Awake()
    {
        base.Awake();
        ++COUNT;
        // The press and release tweens move this child, not the banner root.
        _transformContainer = transform.FindChild("Container");
    }

    void Start()
    {
        StartCoroutine(WaitLoad());
    }

    bool bForceSmallBanner;
    /// <summary>
    /// Load can run before or after Start, because WaitLoad waits for data either way.
    /// bForceSmallBanner makes SetInfo use the normal image even for 2x2 records.
    /// </summary>
    public void Load(InfoRule.LobbyAllSlot data, bool bForceSmallBanner=false)
    {
        this.data = data;
        this.bForceSmallBanner = bForceSmallBanner;
    }

    public InfoRule.LobbyAllSlot GetSlotData()
    {
        return data;
    }

    IEnumerator WaitLoad()
    {
        // Checks every 0.1 s and keeps waiting for as long as Load has not been called.
        while (true)
        {
            if (data!=null)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Each setter reads data, so they run only once it is non-null.
        SetRibbion();
        SetTag();
        SetJackpot();
        SetInfo();
    }

    public void SetDark()
    {
    }

    /// <summary>
    /// Shows "EXP", "WIN" or "BET" with the amount prefixed by X; for example, type "win" with
    /// amount 2 gives "WIN" and "X2". An empty or unrecognised type hides the ribbon.
    /// </summary>
    void SetRibbion()
    {
        if (trRibbon == null)
        {
            return;
        }

		if (string.IsNullOrEmpty (data.bannerEventType)) {
			trRibbon.gameObject.SetActive (false);
			return;
		}

        UILabel label1 = trRibbon.FindChild("Label1").GetComponent<UILabel>();
        UILabel label2 = trRibbon.FindChild("Label2").GetComponent<UILabel>();
        if(data.bannerEventType=="exp")
        {
            trRibbon.gameObject.SetActive(true);
            label1.text = "EXP";
            label2.text = "X" + data.bannerEventAmount;
        }
        else if (data.bannerEventType == "win")
        {
            trRibbon.gameObject.SetActive(true);
            label1.text = "WIN";
            label2.text = "X" + data.bannerEventAmount;
        }
        else if (data.bannerEventType == "bet")
        {
            trRibbon.gameObject.SetActive(true);
            label1.text = "BET";
            label2.text = "X" + data.bannerEventAmount;
        }
        else
        {
            trRibbon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks a flag sprite from bannerBand and hides the optional label child in every case.
    /// MakePixelPerfect resizes the widget to the new sprite. An empty or unrecognised band hides
    /// the tag.
    /// </summary>
    void SetTag()
    {
        if (trTag == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(data.bannerBand))
        {
            trTag.gameObject.SetActive(false);
            return;
        }

        UILabel label = trTag.FindChild("Label") != null ? trTag.FindChild("Label").GetComponent<UILabel>() : null;
        UISprite sprite = trTag.GetComponent<UISprite>();

        if (label != null)
        {
            label.gameObject.SetActive(false);
        }

        if (data.bannerBand == "today")
        {
            trTag.gameObject.SetActive(true);
            sprite.spriteName = "lobby_banner_flag_today";
            sprite.MakePixelPerfect();
        }
        else if (data.bannerBand == "event")
        {
            trTag.gameObject.SetActive(true);
            sprite.spriteName = "lobby_banner_flag_event";
            sprite.MakePixelPerfect();
        }
        else if (data.bannerBand == "new")
        {
            trTag.gameObject.SetActive(true);
            sprite.spriteName = "lobby_banner_flag_new";
            sprite.MakePixelPerfect();
        }
        else if (data.bannerBand == "hot")
        {
            trTag.gameObject.SetActive(true);
            sprite.spriteName = "lobby_banner_flag_hot";
            sprite.MakePixelPerfect();
        }
        else
        {
            trTag.gameObject.SetActive(false);
        }
    }

    void SetJackpot()
    {
        if (trJackpot == null)
        {
            return;
        }

        if (data.jackpot <= 0)
        {
            trJackpot.gameObject.SetActive(false);
            return;
        }

        UILabel label = trJackpot.FindChild("LabelJackpot").GetComponent<UILabel>();

        if (data.jackpot > 0)
        {
            trJackpot.gameObject.SetActive(true);
            // The display starts at half the jackpot. The format adds thousands separators and
            // shows "0" for zero. For example, 1,000,000 is shown as 500,000.
            label.text = (data.jackpot/2).ToString("###,###,###,###,##0");

            // Stops any earlier counter so that a refresh does not leave two coroutines writing to
            // the same label.
            if (coroutineJackpot != null)
            {
                StopCoroutine(coroutineJackpot);
            }

            coroutineJackpot = StartCoroutine(IncreaseJackpot(label));
        }
        else
        {
            trJackpot.gameObject.SetActive(false);
        }
    }

	Coroutine coroutineJackpot;
	long currentJackpot;
	/// <summary>
	/// Counts the label up from half the jackpot to the full value and then starts over from half,
	/// with no end until it is stopped. Example: for a jackpot of 1,000,000, tick is 200, so one
	/// pass takes 2,500 steps from 500,000.
	/// </summary>
	IEnumerator IncreaseJackpot(UILabel labelJackpot) 
    {
        yield return null;
		// The step is a 5000th of the jackpot, with a minimum of 1, so small jackpots still
		// advance.
		long tick = Mathf.Max (1, data.jackpot / 5000);
		currentJackpot = data.jackpot/2;
		while (true) 
        {
            double per = ((double)data.jackpot) / ((double)currentJackpot);
            float sec;
            if (per > 0.2)
            { 
                sec = 0.05f;
            }
            else
            {
                sec = 0.1f;
            }

            yield return new WaitForSeconds(sec);
			
			currentJackpot += tick;
            
            labelJackpot.text = currentJackpot.ToString("###,###,###,###,##0");

			// Once the value reaches or passes the full jackpot, it drops back to half, which
			// makes the label loop.
			if (currentJackpot >= data.jackpot) 
            {
				currentJackpot = data.jackpot/2;
            }
		}
	}

    /// <summary>
    /// Asks LobbyAllSlotManager whether the slot is locked and why. A locked slot shows the Lock
    /// child with "LV n" or "VIP n". An open slot shows the Normal child, with a background colour
    /// based on bannerBand plus its minimum bet and line count. After that, the banner texture and
    /// VIP emblem are set either way.
    /// </summary>
    void SetInfo()
    {
        LobbyAllSlotManager.LOCK_REASON lock_reason= LobbyAllSlotManager.LOCK_REASON.UNKNOWN;
        if (ISingleton<LobbyAllSlotManager>.Inst.IsLock(data, out lock_reason))
        {
            trTitle.FindChild("Normal").gameObject.SetActive(false);
            trTitle.FindChild("Lock").gameObject.SetActive(true);
            UISprite sprite = trTitle.GetComponent<UISprite>();
            if (data.isVip)
            {
                //Vip
                sprite.spriteName = "lobby_banner_bottom_bg_vip";
                sprite.color = Util.Color(255, 255, 255, 255);
            }
            else
            {
                //lock
                sprite.spriteName = "lobby_banner_bottom_bg_locked";
                sprite.color = Util.Color(255, 255, 255, 255);
            }

            // Any other lock reason leaves LabelExplain with its existing text.
            if (lock_reason == LobbyAllSlotManager.LOCK_REASON.LEVEL)
            {
                trTitle.FindChild("Lock/LabelExplain").GetComponent<UILabel>().text = "LV " + data.limitLevel.ToString();
            }
            else if (lock_reason == LobbyAllSlotManager.LOCK_REASON.VIP)
            {
                trTitle.FindChild("Lock/LabelExplain").GetComponent<UILabel>().text = "VIP " + data.limitVip.ToString();
            }
        }
        else
        {
            trTitle.FindChild("Normal").gameObject.SetActive(true);
            trTitle.FindChild("Lock").gameObject.SetActive(false);
            UISprite sprite = trTitle.GetComponent<UISprite>();
            if (data.isVip==true)
            {
                sprite.spriteName = "lobby_banner_bottom_bg_vip";
                sprite.color = Util.Color(255, 255, 255, 255);
            }
            else
            {
                sprite.spriteName = "lobby_banner_bottom_bg";
                // Colours are given as 0–255 RGBA values. Any band outside the four listed ones
                // gets the default blue.
                if (data.bannerBand == "today")
                {
                    sprite.color = Util.Color(33, 179, 62, 255);
                }
                else if (data.bannerBand == "event")
                {
                    sprite.color = Util.Color(133, 30, 198, 255);
                }
                else if (data.bannerBand == "new")
                {
                    sprite.color = Util.Color(228, 96, 17, 255);
                }
                else if (data.bannerBand == "hot")
                {
                    sprite.color = Util.Color(198, 46, 30, 255);
                }
                else
                {
                    sprite.color = Util.Color(39, 110, 161, 255);
                }
            }

            trTitle.FindChild("Normal/LabelBetPrice").GetComponent<UILabel>().text = data.minBet.ToString();
            // A lineType of 1 shows "9 LINE"; any other value shows "25 LINE".
            trTitle.FindChild("Normal/LabelLine").GetComponent<UILabel>().text = (data.lineType == 1) ? "9 LINE" : "25 LINE";
        }

        // Only records whose bannerSize is "2x2" use image_2x2, and only when Load did not force
        // the small banner.
        if (data.bannerSize == "2x2" && bForceSmallBanner==false)
        {
            TextureCacheManager.Inst.Attach(textureBanner, data.image_2x2, 450, 390, FilterMode.Bilinear);
        }
        else
        {
            TextureCacheManager.Inst.Attach(textureBanner, data.image, 290, 390, FilterMode.Bilinear);
        }

        if (spriteVip != null)
        {
            if (data.isVip)
            {
                spriteVip.gameObject.SetActive(true);
                // For example, limitVip 3 gives the sprite name "common_emblem_vip3".
                spriteVip.spriteName = string.Format("common_emblem_vip{0}", data.limitVip);
            }
            else
            {
                spriteVip.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Because data is already set, WaitLoad reruns every setter at once, which also restarts the
    /// jackpot counter from half.
    /// </summary>
    public override void OnRefreshLobbyMain(Param param)
    {
        StartCoroutine(WaitLoad());
    }

    /// <summary>
    /// Locked slots do not move. Press raises the container to y 15 over 0.15 s, and release
    /// returns it to 0. Both are absolute positions, so repeated presses do not add up.
    /// </summary>
    public void OnPress_Slot()
    {
        if (ISingleton<LobbyAllSlotManager>.Inst.IsLock(data))
        {
            return;
        }

        HOTween.To(_transformContainer, 0.15f,new TweenParms().Prop("localPosition",new Vector3(0,15,0), false));
    }

    public void OnRelease_Slot()
    {
        if (ISingleton<LobbyAllSlotManager>.Inst.IsLock(data))
        {
            return;
        }

        HOTween.To(_transformContainer, 0.15f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0), false));
    }

    /// <summary>
    /// Scales the Lock child to 1.5 over 0.2 s, holds it for 0.5 s (the second tween targets the
    /// same scale), then returns to 1 over 0.2 s, for 0.9 s in total.
    /// </summary>
    public void Play_Lock()
    {
        Transform tr = trTitle.FindChild("Lock");
        TweenParms[] parms = new TweenParms[] 
        { 
            new TweenParms().Prop("localScale", new Vector3(1.5f,1.5f,1.5f),false), 
            new TweenParms().Prop("localScale", new Vector3(1.5f,1.5f,1.5f),false),
            new TweenParms().Prop("localScale", new Vector3(1,1,1),false),
        };

        Sequence seq = new Sequence(new SequenceParms());
        seq.Append(HOTween.To(tr, 0.2f, parms[0]));
        seq.Append(HOTween.To(tr, 0.5f, parms[1]));
        seq.Append(HOTween.To(tr, 0.2f, parms[2]));
        seq.Play();
    }

	public void AddGuideEffect()
	{
		// Loads the effect prefab asynchronously and places the instance under this banner at a
		// fixed offset.
		Util.LoadResourceAsync<GameObject>(this, "Prefab/Lobby_BannerEffect", (prefab)=>
			{
				GameObject obj = Util.Instantiate(prefab, gameObject);
				obj.transform.localPosition = new Vector3(-175, 25f, 0f);
			}, true);
	}

    /// <summary>
    /// Adds an empty UI widget, width by 100, whose left edge touches the banner's right edge.
    /// Example: a 290-wide banner with width 28 gives x = 145 + 14 = 159, using integer division.
    /// </summary>
    public void SetRightBorder(int width)
    {
        GameObject obj = new GameObject();
        obj.layer = LayerMask.NameToLayer("UI");
        Transform tr = obj.transform;
        tr.parent = transform;
        tr.localScale = Vector3.one;
        UIWidget widget = obj.AddComponent<UIWidget>();
        widget.width = width;
        widget.height = 100;
        tr.localPosition = new Vector3(((int)GetComponent<UIWidget>().width)/2 + width/2, 0, 0);
    }
}
