using System.Collections.Generic;
using System;

using GalraLin.Internal;
using GalraLin.Common;

namespace GalraLin.SDK
{

/// <summary>
/// Stores an information about promotion.<br/>
/// 프로모션 정보을 저장합니다.<br/>
/// 
/// Use NZPromotion.Apply to receive rewards scheduled by console-side.
/// </summary>
public sealed class NZPromotion : GalraLin.SDK.NZObject<string, object>
{
	private static readonly string keySequence = "seq";	//!< sequence field 접근을 위한 키
	private static readonly string keyName = "name";	//!< name field 접근을 위한 키
	private static readonly string keyBeginTime = "beginTime";	//!< beginTime field 접근을 위한 키
	private static readonly string keyEndTime = "endTime";	//!< endTime field 접근을 위한 키
	private static readonly string keyLinkUrl = "linkUrl";	//!< linkUrl field 접근을 위한 키
	private static readonly string keyPortraitImageUrl = "verticalImageUrl";	//!< 세로형 이미지 url field 접근을 위한 키
	private static readonly string keyLandscapeImageUrl = "horizontalImageUrl";	//!< 가로형 이미지 url field 접근을 위한 키
	private static readonly string keyApplyType = "applyType";	//!< applyType field 접근을 위한 키
	private static readonly string keyApplyTypeShow = "SHOW";
	private static readonly string keyApplyTypeClick = "CLICK";
	private static readonly string keyApplyTypeNone = "NONE";

	/// <summary>
	/// Promotion type for loading.
	/// </summary>
	public enum NZPromotionType
	{
		/// <summary>
		/// Promotions currently active.
		/// </summary>
		Starting,
		/// <summary>
		/// Promotions ended recently.
		/// </summary>
		Ending,
		/// <summary>
		/// Promotions hits the end-date but is not in hidden state.
		/// </summary>
		Hidden
	}

	/// <summary>
	/// Promotion application type.
	/// </summary>
	public enum NZPromotionApplyType
	{
		/// <summary>
		/// Does not support application.
		/// </summary>
		None,
		/// <summary>
		/// Over with click event.
		/// </summary>
		/// <remark> Only when user touches, Promotion has been applied</remark>
		Click,
		/// <summary>
		/// Over with visibility event.
		/// </summary>
		/// <remark> Only when shows up, Promotion has been applied</remark>
		Show
	}

	/// <summary>
	/// Gets the promotion sequence.
	/// </summary>
	public int sequence { get { return this.GetValueOrDefault(keySequence, -1); } }
	/// <summary>
	/// Gets the promotion name.
	/// </summary>
	public string name { get { return this.GetValueOrDefault(keyName, (string)null); } }
	/// <summary>
	/// Gets the beginning time.
	/// </summary>
	public long beginTime { get { return this.GetValueOrDefault(keyBeginTime, -1L); } }
	/// <summary>
	/// Gets the ending time.
	/// </summary>
	public long endTime { get { return this.GetValueOrDefault(keyEndTime, -1L); } }
	/// <summary>
	/// Gets a click target URL.<br/>
	/// null가 반환되는 경우도 있으니 주의하세요. null check required.
	/// </summary>
	public string linkUrl { get { return this.GetValueOrDefault(keyLinkUrl, (string)null); } }
	/// <summary>
	/// Gets a portrait image URL.
	/// </summary>
	public string portraitImageUrl { get { return this.GetValueOrDefault(keyPortraitImageUrl, (string)null); } }
	/// <summary>
	/// Gets a landscape image URL.
	/// </summary>
	public string landscapeImageUrl { get { return this.GetValueOrDefault(keyLandscapeImageUrl, (string)null); } }
	
	/// <summary>
	/// Gets the promotion application type.
	/// </summary>
	public NZPromotionApplyType applyType { get { return this.GetValueOrDefault(keyApplyType, NZPromotionApplyType.None); } }
	
	/// <summary>
	/// Retrieves the promotions from the console-side.
	/// </summary>
	/// 
	/// <param name="promotionType">
	/// promotion type to request. <br/>
	/// Starting or Hidden is accepatble.
	/// </param>
	/// <param name="callback">callback handler. usualy implemented as lambda.</param>
    [ResponseId("promotions")]
	public static void LoadPromotions(NZPromotionType promotionType, Action<NZResult, List<NZPromotion>> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), null, callback)) return;
		if (core.AssertCallback(promotionType == NZPromotionType.Starting || promotionType == NZPromotionType.Hidden, new NZResult(NZResult.Code.IllegalArgument, "type should be Starting or Hidden."), null, callback)) return;

		bool hidden = promotionType == NZPromotionType.Hidden;

		NZSessionRequest request = NZSessionRequest.LoadPromotionsRequest(hidden);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			List<NZPromotion> promotionList = null;
			try
			{
				if (result.isSuccess)
				{
					promotionList = new List<NZPromotion>();

					if (content.ContainsKey("promotions") && ((List<object>)content["promotions"]).Count > 0)
					{
						List<object> promotionList_ = (List<object>)content["promotions"];
						if (promotionList_ != null)
						{
							foreach (Dictionary<string, object> tmp in promotionList_)
							{
								promotionList.Add(new NZPromotion(tmp));
							}
						}
					}

					NZDebug.Debug("NZPromotion::LoadPromotions result : " + result.ToString());
				}
				else NZDebug.Error("NZPromotion::LoadPromotions result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}
			callback?.Invoke(result, promotionList);
		});
	}

	/// <summary>
	/// Retrieves the latest promotion in the ending date from the console-side.
	/// </summary>
	/// 
	/// <param name="callback">callback handler. usualy implemented as lambda.</param>
	/// 
	/// <returns>
	/// Null is returned where no appropriate promotion is found.
	/// </returns>
    [ResponseId("promotion")]
	public static void LoadEndingPromotion(Action<NZResult, NZPromotion> callback)
	{
		NZSessionRequest request = NZSessionRequest.LoadEndingPromotionRequest();

		NZCore.instance.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			NZPromotion promotion = null;
			try
			{
				if (result.isSuccess)
				{
					if (content.ContainsKey("promotion"))
					{
						Dictionary<string, object> promotionInfo = (Dictionary<string, object>)content["promotion"];
						if (promotionInfo != null) promotion = new NZPromotion(promotionInfo);
					}

					NZDebug.Debug("NZPromotion::LoadEndingPromotion result : " + result.ToString());
				}
				else NZDebug.Error("NZPromotion::LoadEndingPromotion result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}

			callback?.Invoke(result, promotion);
		});
	}

	/// <summary>
	/// Apply to this promotion and receive the rewards.<br/>
	/// An Application item declared in console-side is arrives via message box.
	/// </summary>
	/// 
	/// <param name="callback">
	/// callback handler. usualy implemented as lambda.
	/// </param>
	public void Apply(Action<NZResult> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), callback)) return;

		NZSessionRequest request = NZSessionRequest.ApplyRequest(sequence);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			try
			{
				if (result.isSuccess) NZDebug.Debug("NZPromotion::Apply result : " + result.ToString());
				else NZDebug.Error("NZPromotion::Apply result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}

			callback?.Invoke(result);
		});
	}
	
	internal NZPromotion(Dictionary<string, object> dic)
		: base(dic)
	{
	}
}
}
