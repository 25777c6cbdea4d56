/*
 * Finds the profile and gift buttons under Background and wires their click handlers at start.
 * Each frame, the gift button is enabled or greyed out depending on whether the slot manager
 * reports free spins. Callers set the target id beforehand; both handlers pass it on and then hide
 * the menu.
 */
using UnityEngine;

public class UserPopupMenu : MonoBehaviour
{
	private string		characterId;
	private UIButton	profileBtn;
	private UIButton	giftBtn;
	private UILabel		giftLabel;
	
	public UserPopupMenu()
	{
	}
	
	void Start()
	{
		profileBtn = transform.Find("Background/Profile").GetComponent<UIButton>();
		profileBtn.onClick.Add(new EventDelegate(this, "OnClickProfile"));
		
		giftBtn = transform.Find("Background/Gift").GetComponent<UIButton>();
		giftBtn.onClick.Add(new EventDelegate(this, "OnClickGift"));
		
		Transform temp = giftBtn.transform.Find("Label");
		if(temp != null)
			giftLabel = temp.GetComponent<UILabel>();
	}
	
	void Update()
	{
		// With no slot manager, the gift button keeps whatever state and label color it last had.
		if(Main.Inst.slotManager == null)
			return;
		
		// 프리 스핀이면 선물기능도 잠금한다.
		if(Main.Inst.slotManager.IsFreeSpin() == true)
		{
			giftBtn.enabled = false;
			
			if(giftLabel != null)
				giftLabel.color = giftBtn.disabledColor;
		}
		else
		{
			giftBtn.enabled = true;
			
			if(giftLabel != null)
				giftLabel.color = giftBtn.defaultColor;
		}
	}
	
	public void SetTargetID(string p)
	{
		characterId = p;
	}
	
	void OnClickProfile()
	{
		Debug.Log("Open Profile Popup");
		
		// characterId stays null if SetTargetID was never called before the click.
		ProfileController.SHOW(ProfileController.Type.OtherInfo, characterId, false, null);
		
		this.SetActive(false);
	}
	
	void OnClickGift()
	{
		Debug.Log("Open Giftshop Popup");
		
		// 프로필 관련 없이 클릭하면 바로 선물 리스트 팝업이 뜨도록 수정
		PopupGiftShop.OPEN(characterId);
		
		// 창을 끈다
		this.SetActive(false);
	}
	
	public void SetActive(bool bActive)
	{
		this.gameObject.SetActive(bActive);
	}
}
