/*
 * Fills one gift-shop list entry with an item's name, description, icon, price and duration, and
 * exposes its selection highlight and collider checker. InitComponents caches the child widgets by
 * path and must run before SetData or SetSelect, which use them.
 */
using UnityEngine;
using System.Collections.Generic;
using Define;
using UIRule = Define.UIRule;


public class GiftshopItemController : GameBehaviour
{
    public int id;
    public int category_type;
    public int range;

    private UILabel itemName;
    private UILabel itemDesc;
    private UISprite icon;
    private UISprite select;
    private UISprite background;

    private List<GameObject> PayType;
    private UILabel payValue;

    private UILabel effectTime;
	private GameObject goTime;
	private GameObject goInstant;
	private ColliderCheckerForNGUI checker;

	// Use this for initialization
	void Start ()
    {
	
	}

    public void InitComponents()
    {
		background = GetComponent<UISprite>();

		itemName = transform.Find("ItemName").GetComponent<UILabel>();
        itemDesc = transform.Find("ItemDesc").GetComponent<UILabel>();

		icon = transform.Find("Icon").GetComponent<UISprite>();

        select = transform.Find("Select").GetComponent<UISprite>();

        // Index 0 is the chip icon and index 1 the ticket icon; SetData shows exactly one of them.
        PayType = new List<GameObject>();
        PayType.Add(transform.Find("Pay/PayType/Chip").gameObject);
        PayType.Add(transform.Find("Pay/PayType/Ticket").gameObject);
        payValue = transform.Find("Pay/Value").GetComponent<UILabel>();

		goTime = transform.Find ("Pay/Sprite/Time").gameObject;
		effectTime = goTime.transform.Find("Label").GetComponent<UILabel>();

		goInstant = transform.Find ("Pay/Sprite/Instant").gameObject;

		checker = GetComponent<ColliderCheckerForNGUI>();

		// Each entry starts with the Instant badge showing until SetData chooses one.
		goInstant.SetActive(true);
		goTime.SetActive(false);
    }

    public void SetData(int itemId, string name, string description, string spriteName, int nChip, int nTicket, int time)
    {
        // item data
        id = itemId;
        itemName.text = name;
        itemDesc.text = description;
        icon.spriteName = spriteName;

        select.gameObject.SetActive(false);

        // pay data
        int value = 0;
        // A positive chip price wins. With nChip 0 and nTicket 3, the ticket icon shows with 3;
        // with both positive, only the chip price appears.
        if (nChip > 0)
        {
            value = nChip;
            PayType[0].gameObject.SetActive(true);
            PayType[1].gameObject.SetActive(false);
        }
        else
        {
            value = nTicket;
            PayType[0].gameObject.SetActive(false);
            PayType[1].gameObject.SetActive(true);
        }

        payValue.text = UIRule.TransValueToString.ToMoney((long)value);

        // time
        if (time > 0)
        {
            // A positive time shows the formatted duration in the Time badge; otherwise the
            // Instant badge shows with the text INSTANT.
            goInstant.SetActive(false);
            goTime.SetActive(true);
            effectTime.text = Util.SecToString_24H(time, Common.TimeDisplayType.HourMinSec);
        }
        else
        {
            goTime.SetActive(false);
            goInstant.SetActive(true);
            effectTime.text = "INSTANT";
        }

		checker.SetKey(id.ToString());

	}


    public void SetSelect(bool bSelect)
    {
		select.gameObject.SetActive(bSelect);
    }

    public ColliderCheckerForNGUI GetCollider()
    {
        return checker;
    }

	public void SetBg(int p)
	{
		// Only 1 selects the second background; any other value gives the first.
		if(p ==1)
		{
			background.spriteName = "popup_sroll_contents_list_bg2";
		}
		else
		{
			background.spriteName = "popup_sroll_contents_list_bg1";
		}
	}
}
