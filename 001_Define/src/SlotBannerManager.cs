/*
 * Parses a JSON layout of banner pages into two lookups: page number to its page of banners, and
 * linked slot id to the first banner seen for that slot. Load clears both before rebuilding, so it
 * replaces earlier data, and the getters return null for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Define.InfoRule;

public class SlotBannerManager
{
	Dictionary<int, SlotBannerInfoPage> bannerPageList = new Dictionary<int, SlotBannerInfoPage>();
	Dictionary<int, SlotBannerInfo> bannerList = new Dictionary<int, SlotBannerInfo>();
	int pageCount;

	public SlotBannerManager() {
		
	}

	public void Load(SimpleJSON.JSONNode N_Layout)
	{
		bannerPageList.Clear ();
		bannerList.Clear ();

		int nCount = N_Layout.Count;

		for (int nidex=0; nidex<nCount; nidex++) 
		{
			int nBannerPage = N_Layout[nidex]["bannerPage"].AsInt;
			SimpleJSON.JSONNode N_bannerDetail = N_Layout[nidex]["bannerDetail"];
			int nCountDetail = N_bannerDetail.Count;

			SlotBannerInfoPage bPageInfo = new SlotBannerInfoPage (nCountDetail);

			for(int didex=0; didex<nCountDetail; didex++)
			{
				// A bannerSize of "2x2" gives Big and anything else Small. A bannerBand of "x" is
				// parsed as _x, and an empty band gives _normal. A band or event type that matches
				// no enum value makes Enum.Parse throw.
				SlotBannerInfo bInfo = 
					new SlotBannerInfo(N_bannerDetail[didex]["bannerLinkSlotId"].AsInt,
						N_bannerDetail[didex]["bannerImage"].Value,
						((N_bannerDetail[didex]["bannerSize"] == "2x2") ? SlotBannerInfo.BannerSize.Big : SlotBannerInfo.BannerSize.Small),
						(string.IsNullOrEmpty(N_bannerDetail[didex]["bannerBand"].Value) ? SlotBannerInfo.BandType._normal : (SlotBannerInfo.BandType)Enum.Parse(typeof(SlotBannerInfo.BandType), ("_"+N_bannerDetail[didex]["bannerBand"].Value))),
						(string.IsNullOrEmpty(N_bannerDetail[didex]["bannerEventType"].Value) ? SlotBannerInfo.EventType.none : (SlotBannerInfo.EventType)Enum.Parse(typeof(SlotBannerInfo.EventType), N_bannerDetail[didex]["bannerEventType"].Value)),
						N_bannerDetail[didex]["bannerEventAmount"].AsInt,
						Util.toLong(N_bannerDetail[didex]["bannerEventEnd"].Value)
						);

				bPageInfo.bannerInfo[didex] =bInfo;

				// When several banners link the same slot id, the first one wins.
				if( bannerList.ContainsKey( bInfo.slotId ) == false ) {
					bannerList.Add (bInfo.slotId, bInfo);
				}
			}

			// A repeated bannerPage value throws from Dictionary.Add.
			bannerPageList.Add (nBannerPage, bPageInfo);
		}

		// Counts distinct pages, not the highest page number, so pages 1 and 3 give 2.
		pageCount = bannerPageList.Count;
	}

	public SlotBannerInfoPage GetPage(int page)
	{
		SlotBannerInfoPage Page = null;
		bannerPageList.TryGetValue (page, out Page);

		return Page;
	}

	public int GetPageCount()
	{
		return pageCount;
	}

	public SlotBannerInfo GetBannerInfo(int slotId) {
		SlotBannerInfo Info = null;
		bannerList.TryGetValue (slotId, out Info);

		return Info;
	}
}
