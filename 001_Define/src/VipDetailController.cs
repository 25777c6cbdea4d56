/*
 * Fills a VIP tier detail panel: emblem texture, a tier label with required points, and two
 * parallel multi-line labels listing benefit titles and values. Start loads the emblem named by
 * texName, so SetDetail needs to run first for the right emblem to load; SetDetail runs Init
 * itself to find the widgets. Tier 99 is handled as the experience tier, which shows its own block
 * and drops the friends benefit.
 */
using UnityEngine;

public class VipDetailController : MonoBehaviour 
{
	string texName = string.Empty;

	UITexture 			spDetailTier;
	UILabel 			lbDetailTier;
	UILabel 			lbDetailReqPoint;
	GameObject 			goDetailVipNormal;
	GameObject 			goDetailVipExperience;

	UILabel 			lbDetailTitles;
	UILabel 			lbDetailValues;

	void Start()
	{
		// The texture widget is enabled only when the async load hands back a texture.
		AssetBundleManager.getAssetAsync((MonoBehaviour)this, "AssetBundles/Game_Common/Texture/Vip/" + texName, texName, "Game_Common", (Texture2D texture) =>
			{
				spDetailTier.mainTexture = texture;
				spDetailTier.enabled = true;
			}, false);
	}

	void Init()
	{
		spDetailTier = transform.Find("Tier").GetComponent<UITexture>();

		goDetailVipNormal = spDetailTier.transform.Find("Normal").gameObject;
		goDetailVipExperience = spDetailTier.transform.Find("Experience").gameObject;

		lbDetailTier = goDetailVipNormal.transform.Find("Label").GetComponent<UILabel>();
		lbDetailReqPoint = goDetailVipNormal.transform.Find("Point/Value").GetComponent<UILabel>();
		
		lbDetailTitles = transform.Find("DescLeft").GetComponent<UILabel>();
		lbDetailValues = transform.Find("DescRight").GetComponent<UILabel>();
	}

	public void SetDetail(int vipTier)
	{
		Init();

		// Tiers above MaxVipLv are rejected unless they equal the VipExperience constant; the
		// checks below compare with 99 directly.
		if(vipTier > Define.Constant.MaxVipLv && vipTier != Define.Constant.VipExperience)
		{
			Debug.LogError("Vip tier error! : " + vipTier);
			return;
		}

		// The tier number is mapped to a table row id through DBTools.VipTier2ID before the
		// lookup.
		DB_VipTier vipData = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(vipTier));
		if (vipData == null)
		{
			Debug.Log("VIP Data is null : "+ vipTier);
			return;
		}

		if(vipTier == 99)
		{
			texName = "common_emblem_vip_experience";
			goDetailVipNormal.SetActive(false);
			goDetailVipExperience.SetActive(true);
		}
		else
		{
			texName =  string.Format("common_emblem_vip{0}", vipTier);
			lbDetailTier.text = string.Format(ISingleton<LanguageTable>.Inst.Get("vip:explain5"), vipTier);
			lbDetailReqPoint.text = string.Format(ISingleton<LanguageTable>.Inst.Get("store:pts"), Main.Inst.gameManager.GetRequirePoint(vipTier));
			goDetailVipNormal.SetActive(true);
			goDetailVipExperience.SetActive(false);
		}

		string titles = string.Empty;
		string values = string.Empty;
		int callingfriends = vipData.friends_num;
		// Setting the friends count to 0 makes GetVipDetailString skip that row for the experience
		// tier.
		if(vipTier == 99)
			callingfriends = 0;
		/// < Title for Header - 들여쓰기
		int[] datas1 = new int[] { vipData.room_create, vipData.last_month_bonus, vipData.chip_purchase_bonus, vipData.ticket_purchase_bonus, 
							vipData.levelup_ticket, callingfriends, vipData.daily_bonus, vipData.freechip_bonus, vipData.freespin } ;
		// datas2 supplies the second format argument; only the free chip slot, index 7, carries a
		// value (the cool time).
		int[] datas2 = new int[] { 0, 0,0,0,0,0,0, vipData.freechip_cooltime, 0 };
		// Index i pairs with benefit number i + 1. Both arrays hold nine entries, so VipDetail.MAX
		// must not exceed nine or the indexing throws.
		for(int i=0; i< (int)Define.VipDetail.MAX; ++i)
		{
			GetVipDetailString(i + 1, ref titles, ref values, datas1[i], datas2[i]);
		}
		
		lbDetailTitles.text = titles;
		lbDetailValues.text = values;
	}
	
	bool GetVipDetailString(int i, ref string title, ref string value, int nVal1, int nVal2 = 0)
	{
		// A zero or negative value adds nothing to either label, which keeps titles and values
		// aligned row by row.
		if(i < 1 || nVal1 <= 0)
		{
			title += string.Empty;
			value += string.Empty;
			return false;
		}

		// Room creation picks a whole text key by its value, e.g. a value of 2 appends "_2" to the
		// key, instead of formatting a number into the text.
		if(i == (int)Define.VipDetail.ROOM_CREATE)		/// <방 만들기> 특별 용용
		{
			title += ISingleton<LanguageTable>.Inst.Get("vip:benfit_title_" + i.ToString("000"));
			title += " :\n";
			
			value += ISingleton<LanguageTable>.Inst.Get("vip:benfit_con_" + i.ToString("000") + "_" + nVal1.ToString());
			value += "\n";
			return true;
		}

		title += ISingleton<LanguageTable>.Inst.Get("vip:benfit_title_" + i.ToString("000"));
		title += " :\n";
		// Other benefits format nVal1 and nVal2 into the text as {0} and {1}.
		value += string.Format(ISingleton<LanguageTable>.Inst.Get("vip:benfit_con_" + i.ToString("000")), nVal1, nVal2);
		value += "\n";

		return true;	
	}
}
