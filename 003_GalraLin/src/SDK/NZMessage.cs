using System.Collections.Generic;
using System;
using System.Linq;

using GalraLin.Internal;
using GalraLin.Common;

namespace GalraLin.SDK
{

/// <summary>
/// The message sent to account owner or message box owner from console-side.<br/>
/// 유저에게 보내지는 공지 Message
/// </summary>
/// <code>
/// {
///   "messageBoxId": "gameUser...............................",
///   "title": "Notice",
///   "body": "Today is order day.",
///   "state": "UNREAD",
///   "confirmedTime": 0,
///   "expiredTime": 1536133678405,
///   "senderId": "admin",
///   "messageId": "gameMessage.............................",
///   "items": [
///     {
///       "resourceId": "coin.GoldCoin.........................",
///       "amount": "50"
///     }
///   ],
///   "order": true,
///   "resourceMap" : {
///     "coin.GoldCoin.........................": {
///       "name": "GoldCoin",
///       "description": "This is description of GoldCoin.",
///       "iconImageUrl": ""
///     }
///   }
/// }
/// </code>
/// <seealso cref="GalraLin.SDK.NZPromotion"/>
public sealed class NZMessage : GalraLin.SDK.NZObject<string, object>
{
	///////////////////////////////////////////////////////////////////////////
	#region Member variables

	private static readonly string keyMessage = "message";	//!< message field 접근을 위한 키
	private static readonly string keyMessageId = "messageId";	//!< id field 접근을 위한 키
	private static readonly string keyMessageBoxId = "messageBoxId";	//!< messageBoxId field 접근을 위한 키
	private static readonly string keyMessageState = "state";	//!< state field 접근을 위한 키
	private static readonly string keySenderId = "senderId";	//!< senderId field 접근을 위한 키
	private static readonly string keyTitle = "title";			//!< title field 접근을 위한 키
	private static readonly string keyBody = "body";			//!< body field 접근을 위한 키
	private static readonly string keyItems = "items";			//!< 지급아이템 field 접근을 위한 키
	private static readonly string keyConfirmedTime = "confirmedTime";	//!< readTime field 접근을 위한 키
	private static readonly string keyExpiryTime = "expiredTime";	//!< expireTime field 접근을 위한 키
	private static readonly string keyResourceMap = "resourceMap";	//!< resourceMap field 접근을 위한 키

	/// <summary>
	/// 페이지 요청의 초기값
	/// </summary>
	public static readonly long PageKeyInit = 0x7fffffffffffffff;
	/// <summary>
	/// 페이지 요청의 마지막 값
	/// </summary>
	public static readonly long PageKeyEnd = -1;

	/// <summary>
	/// 쿠폰 발신자 id
	/// </summary>
	public static readonly string SenderIdCoupon = "coupon";
	/// <summary>
	/// 프로모션 발신자 id
	/// </summary>
	public static readonly string SenderIdPromotion = "promotion";
	/// <summary>
	/// 관리자 발신자 id
	/// </summary>
	public static readonly string SenderIdAdmin = "admin";
	/// <summary>
	/// 메시지 발신자 id
	/// </summary>
	public static readonly string SenderIdNotice = "notice";
	/// <summary>
	/// 업적 완료 발신자 id
	/// </summary>
	public static readonly string SenderIdAchievement = "achievement";
	/// <summary>
	/// 토너먼트 결과 발신자 id
	/// </summary>
	public static readonly string SenderIdTournament = "tournament";
	
	/// <summary>
	/// Gets the message identifier - <b>Read Only</b>
	/// </summary>
	public string messageId { get { return this.GetValueOrDefault(keyMessageId, (string)null); } }
	/// <summary>
	/// Gets the MessageBox identifier - <b>Read Only</b>
	/// </summary>
	public string messageBoxId { get { return this.GetValueOrDefault(keyMessageBoxId, (string)null); } }
	/// <summary>
	/// Gets or sets the message state - <b>Read Only</b>
	/// <br/>
	/// 메시지 상태
	/// </summary>
	/// 
	/// <value>
	/// <b>UNREAD</b> : 읽지 않은 메시지
	/// <b>READ</b> : 읽은 메시지
	/// <b>EXPIRED</b> : 유효기간이 만료된 메시지
	/// <b>DELETED</b> : 삭제된 메시지
	/// </value>
	public NZMessageState state
	{
		get { return this.GetValueOrDefault(keyMessageState, NZMessageState.Expired); }
		internal set { this[keyMessageState] = value.ToString(); }
	}

	/// <summary>
	/// Gets the identifier of account that sent this message - <b>Read Only</b>
	/// </summary>
	public string senderId { get { return this.GetValueOrDefault(keySenderId, (string)null); } }

	/// <summary>
	/// Gets the title of this message - <b>Read Only</b>
	/// </summary>
	public string title { get { return this.GetValueOrDefault(keyTitle, (string)null); } }

	/// <summary>
	/// Gets the body of this message - <b>Read Only</b>
	/// </summary>
	public string body { get { return this.GetValueOrDefault(keyBody, (string)null); } }

	/// <summary>
	/// Gets or sets the item list attached on this message - <b>Read Only</b>.
	/// </summary>
	/// 
	/// <value>
	/// <see cref="NZItem"/>
	/// </value>
	public List<NZItem> items
	{
		get
		{
			List<Dictionary<string, object>> value = this.GetValueOrDefault(keyItems, (List<Dictionary<string, object>>)null);
			if (value != null)
			{
				List<NZItem> list = new List<NZItem>();
				foreach (Dictionary<string, object> tmp in value)
				{
					list.Add(new NZItem(tmp));
				}
				return list;
			}
			else return null;
		}
	}

	/// <summary>
	/// Gets or sets the confirmation time(milliseconds) - <b>Read Only</b>
	/// </summary>
	public long readTime { get { return this.GetValueOrDefault(keyConfirmedTime, 0L); } }

	/// <summary>
	/// Gets or sets the expiration time(milliseconds) - <b>Read Only</b>
	/// </summary>
	public long expiryTime { get { return this.GetValueOrDefault(keyExpiryTime, 0L); } }

	/// <summary>
	/// Gets or sets the resource map on this message - <b>Read Only</b>.<br/>
	/// Supply additional details for resource attached to this message.<br/>
	/// Returns a dictionary contains next fields on each entry.
	/// <list type="bullet">
	///  <item>name : Gets the display name of this resource.</item>
	///  <item>description : Gets the description of this resource.</item>
	///  <item>iconImageUrl : Gets the icon URL of this resource.</item>
	///  <item>qualityCode(<b>Option</b>) : Gets the quality code of this resource.</item>
	/// </list>
	/// </summary>
	public Dictionary<string, object> resourceMap { get { return this.GetValueOrDefault(keyResourceMap, (Dictionary<string, object>)null); } }

	/// <summary>
	/// 메시지 조건 검색 정보
	/// </summary>
	public sealed class NZMessageResponse : NZObject<string, object>
	{
		/// <summary>
		/// 다음 페이지 요청 키
		/// </summary>
		public long nextPageKey { get; internal set; }
		/// <summary>
		/// 검색된 Message 리스트
		/// </summary>
		public List<NZMessage> messages { get; internal set; }
		/// <summary>
		/// 최대로 검색할수 있는 Message 갯수
		/// </summary>
		public int maxCount { get; internal set; }
		/// <summary>
		/// 검색된 Message 갯수
		/// </summary>
		public int totalCount { get; internal set; }

		internal NZMessageResponse()
			: base()
		{
			this.nextPageKey = -1;
			this.messages = new List<NZMessage>();
		}
		
		/// <summary>
		/// Returns the data contained in this instance as a dictionary object. You could conver this from/to JSON. 
		/// </summary>
		///
		/// <returns>
		/// A key-value map containing the data.
		/// </returns>
		///
		/// <seealso cref="GalraLin.SDK.NZMessage.NZMessageResponse"/>
		public override Dictionary<string, object> GetDictionary()
		{
			return new Dictionary<string, object>()
			{
				{ "nextPageKey", (long)this.nextPageKey },
				{ "messages", messages.Select(x => x.GetDictionary()) },
				{ "maxCount", maxCount },
				{ "totalCount", totalCount }
			};
		}
	};

	///////////////////////////////////////////////////////////////////////////
	#endregion Member variables

	/// <summary>
	/// Constructor for internal use.
	/// </summary>
	/// 
	/// <param name="dic">A dictionary containing data about this message.</param>
	public NZMessage(Dictionary<string, object> dic)
		: base(dic)
	{
	}

	/// <summary>
	/// Retrieves the messages of the message box from console-side.<br/>
	/// 메시지박스의 메시지 리스트 요청 as async.
	/// </summary>
	/// 
	/// <param name="messageBoxId">Target MessageBox identifier. <br/>
	///	MessageBox는 유저별로 생성되는 메시지함입니다.<br/>
	///	콘솔의 메시지 발송 API나 회원가입 콜백 API를 통해 메시지를 발송 시, MessageBox별로 메시지가 쌓입니다.<br/>
	///	<br/>
	///	예를 들어 유저 A에게 메시지가 발송 시, A가 소유한 MessageBox에 메시지가 쌓입니다.<br/>
	///	도중에 게임아이디(길드 아이디 등)가 바뀌어도 메시지는 A의 MessageBox에 쌓입니다.<br/>
	///	유저에게 전용 메시지박스는 생성 시 랜덤하게 생성됩니다.
	/// </param>
	/// <param name="states">message state flags. <see cref="GalraLin.SDK.NZMessage.NZMessageState"/></param>
	/// <param name="callback">
	/// callback handler. usualy implemented as lambda.
	/// </param>
	public static void LoadMessages(string messageBoxId, NZMessageState states, long pageKey, int count, Action<NZResult, NZMessageResponse> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), null, callback)) return;
		if (core.AssertCallback(count > 0, new NZResult(NZResult.Code.IllegalArgument, "count less than 1"), null, callback)) return;

		NZSessionRequest request = NZSessionRequest.LoadMessagesRequest(messageBoxId, states, pageKey, count);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			List<NZMessage> messageList = null;

			long nextPageKey = 0;
			int maxCount = 0, totalCount = 0;
			try
			{
				if (result.isSuccess)
				{
					messageList = new List<NZMessage>();

					// resolve each message and add to message list.
					if (content.ContainsKey("messages") && ((List<object>)content["messages"]).Count > 0)
					{
						List<object> messageList_ = (List<object>)content["messages"];
						if (messageList_ != null)
						{
							foreach (Dictionary<string, object> tmp in messageList_)
							{
								messageList.Add(new NZMessage(tmp));
							}
						}
					}
					
					if (content.ContainsKey("nextPageKey")) nextPageKey = Convert.ToInt64(content["nextPageKey"]);
					if (content.ContainsKey("maxCount")) maxCount = Convert.ToInt32(content["maxCount"]);
					if (content.ContainsKey("totalCount")) totalCount = Convert.ToInt32(content["totalCount"]);

					NZDebug.Debug("NZMessage::LoadMessages result : " + result.ToString());
				}
				else NZDebug.Error("NZMessage::LoadMessages result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}

			NZMessageResponse info = new NZMessageResponse()
			{
				messages = messageList,
				nextPageKey = nextPageKey,
				maxCount = maxCount,
				totalCount = totalCount
			};
			callback?.Invoke(result, info);
		});
	}

	/// <summary>
	/// Get UNREAD message count async.
	/// </summary>
	/// <param name="messageBoxId">
	/// target messageBox identifier. <br/>
	///	MessageBox는 유저별로 생성되는 메시지함입니다.<br/>
	///	콘솔의 메시지 발송 API나 회원가입 콜백 API를 통해 메시지를 발송 시, MessageBox별로 메시지가 쌓입니다.<br/>
	///	<br/>
	///	예를 들어 유저 A에게 메시지가 발송 시, A가 소유한 MessageBox에 메시지가 쌓입니다.<br/>
	///	도중에 게임아이디(길드 아이디 등)가 바뀌어도 메시지는 A의 MessageBox에 쌓입니다.<br/>
	///	유저에게 전용 메시지박스는 생성 시 랜덤하게 생성됩니다.
	/// </param>
	/// <param name="callback">
	/// callback handler. usualy implemented as lambda.
	/// </param>
    [ResponseId("messageCount")]
    public static void LoadUnreadMessageCount(string messageBoxId, Action<NZResult, int> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), 0, callback)) return;

		NZSessionRequest request = NZSessionRequest.LoadUnreadMessageCountsRequest(messageBoxId);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			int count = 0;
			try
			{
				if (result.isSuccess)
				{
					if (content.ContainsKey("count")) count = Convert.ToInt32(content["count"]);

					NZDebug.Debug("NZMessage::LoadUnreadMessageCount result : " + result.ToString());
				}
				else NZDebug.Error("NZMessage::LoadUnreadMessageCount result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}

			callback?.Invoke(result, count);
		});
	}

	/// <summary>
	/// Send update message state request to console-side. async.
	/// </summary>
	/// <param name="messages">
	/// target message list.<br/>
	///	MessageBox는 유저별로 생성되는 메시지함입니다.<br/>
	///	콘솔의 메시지 발송 API나 회원가입 콜백 API를 통해 메시지를 발송 시, MessageBox별로 메시지가 쌓입니다.<br/>
	///	<br/>
	///	예를 들어 유저 A에게 메시지가 발송 시, A가 소유한 MessageBox에 메시지가 쌓입니다.<br/>
	///	도중에 게임아이디(길드 아이디 등)가 바뀌어도 메시지는 A의 MessageBox에 쌓입니다.<br/>
	///	유저에게 전용 메시지박스는 생성 시 랜덤하게 생성됩니다.
	/// </param>
	/// <param name="callback">
	/// callback handler. usualy implemented as lambda.
	/// </param>
	public static void MarkAsReadMessages(List<NZMessage> messages, Action<NZResult> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), callback)) return;
		if (core.AssertCallback(messages != null, new NZResult(NZResult.Code.IllegalArgument, "messages is invalid"), callback)) return;
		if (core.AssertCallback(messages.Count > 0, new NZResult(NZResult.Code.IllegalArgument, "messages count is 0"), callback)) return;

		NZSessionRequest request = NZSessionRequest.MarkAsReadMessagesRequest(messages);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			try
			{
				if (result.isSuccess)
				{
					foreach (NZMessage message in messages)
					{
						if (message.state == NZMessageState.Unread) message.state = NZMessageState.Read;
					}

					NZDebug.Debug("NZMessage::MarkAsReadMessages result : " + result.ToString());
				}
				else NZDebug.Error("NZMessage::MarkAsReadMessages result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}

			callback?.Invoke(result);
		});
	}

	/// <summary>
	/// Send delete message state request to console-side. async.
	/// </summary>
	/// <param name="messages">
	/// target message list.<br/>
	///	MessageBox는 유저별로 생성되는 메시지함입니다.<br/>
	///	콘솔의 메시지 발송 API나 회원가입 콜백 API를 통해 메시지를 발송 시, MessageBox별로 메시지가 쌓입니다.<br/>
	///	<br/>
	///	예를 들어 유저 A에게 메시지가 발송 시, A가 소유한 MessageBox에 메시지가 쌓입니다.<br/>
	///	도중에 게임아이디(길드 아이디 등)가 바뀌어도 메시지는 A의 MessageBox에 쌓입니다.<br/>
	///	유저에게 전용 메시지박스는 생성 시 랜덤하게 생성됩니다.
	/// </param>
	/// <param name="callback">
	/// callback handler. usualy implemented as lambda.
	/// </param>
	public static void DeleteMessages(List<NZMessage> messages, Action<NZResult> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), callback)) return;
		if (core.AssertCallback(messages != null, new NZResult(NZResult.Code.IllegalArgument, "messages is invalid"), callback)) return;
		if (core.AssertCallback(messages.Count > 0, new NZResult(NZResult.Code.IllegalArgument, "messages count is 0"), callback)) return;

		NZSessionRequest request = NZSessionRequest.DeleteMessagesRequest(messages);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			try
			{
				foreach (NZMessage message in messages)
				{
					message.state = NZMessageState.Deleted;
				}
				if (result.isSuccess) NZDebug.Debug("NZMessage::DeleteMessages result : " + result.ToString());
				else NZDebug.Error("NZMessage::DeleteMessages result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
			}

			callback?.Invoke(result);
		});
	}

	/// <summary>
	/// Message state flags. 
	/// </summary>
	[Flags]
	public enum NZMessageState
	{
		/// <summary>
		/// Unread messages. 읽지 않은 메시지
		/// </summary>
		Unread = 1,
		/// <summary>
		/// Read messages. 읽은 메시지
		/// </summary>
		Read = 1 << 1,
		/// <summary>
		/// Expired messages. 유효기간이 만료된 메시지
		/// </summary>
		/// <remark> 만료된 메시지는 가져오거나 읽음 처리할 수 없습니다 </remark>
		Expired = 1 << 2,
		/// <summary>
		/// Deleted messages. 삭제된 메시지
		/// </summary>
		/// <remark> 삭제된 메시지는 가져오거나 읽음 처리할 수 없습니다 </remark>
		Deleted = 1 << 3
	}
}
}
