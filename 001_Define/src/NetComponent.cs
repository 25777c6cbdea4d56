/*
 * Queues outgoing requests and sends them to the server one at a time, then hands each parsed JSON
 * reply to NetReceiver. Callers register NetCommand entries that map a key to a URL template, then
 * call Send with a NetPacketData. Update calls Publish whenever the component is IDLE; Publish
 * builds the URL and starts a WWW or BestHTTP coroutine, and that coroutine sets State back to
 * IDLE. On success the head packet is removed; on failure it stays at the head, so the next
 * Publish sends it again. A 10-second watchdog in Update and a count of consecutive attempts can
 * both raise OnNetworkError.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class NetComponent : MonoBehaviour {
	enum STATE {
		IDLE = 0,
		PENDDING
	};

	/// <summary>
	/// Registered commands by key. AddCommand keeps the first entry for a key, and GetCommand
	/// returns null for an unknown key.
	/// </summary>
	Dictionary<string, NetCommand> Data = new Dictionary<string, NetCommand>();

	private NetReceiver netRecver;

	private static NetComponent _Inst = null;
	/// <summary>
	/// Lazily builds one GameObject named NetEngine that carries this component plus NetReceiver
	/// and NetSender, and keeps it across scene loads. After DestroyComponent, the next access
	/// builds a new one.
	/// </summary>
	public static NetComponent Inst
	{
		get
		{
			if(_Inst == null)
			{
				GameObject obj = new GameObject();
				_Inst = obj.AddComponent<NetComponent>();
				_Inst.netRecver = obj.AddComponent<NetReceiver>();
				obj.AddComponent<NetSender>();
				obj.name = "NetEngine";
				DontDestroyOnLoad(obj);
			}
			return _Inst;
		}
	}

	public bool isAuthFinished = false;

	/// <summary>
	/// IDLE lets Update publish the head packet. PENDDING blocks further publishing until a request
	/// coroutine finishes or Publish drops a packet.
	/// </summary>
	private STATE State;

	public string accessId = string.Empty;
	public string accessType = string.Empty;
	public string accessToken = string.Empty;
	public string characterID = string.Empty;
	/// <summary>
	/// Incremented by buildUrl on every publish, retries included, and substituted for {reqID}, so
	/// the first URL gets 2.
	/// </summary>
	public int sequenceID = 1;

	/// <summary>
	/// Text of the last five BestHTTP publishes, oldest first; the WWW paths record nothing here.
	/// </summary>
	Queue<string> lastPublish = new Queue<string>();

	public void Init(){
	}

	/// <summary>
	/// Awake runs inside the AddComponent call in Inst, so these two commands exist before any
	/// caller can Send.
	/// </summary>
	void Awake()
	{
		AddCommand (new NetCommand(NETCMD.Version, "get", "/version/v_0_0_1"));
		AddCommand (new NetCommand("clientpatch", "get", "/version/clientpatchjson"));
	}

	/// <summary>
	/// Global BestHTTP settings: up to 20 connections per server, 5 s to connect, 20 s per request,
	/// keep-alive on and cookies off.
	/// </summary>
	void Start () {
		State = STATE.IDLE;
		BestHTTP.HTTPManager.MaxConnectionPerServer = 20;     
		BestHTTP.HTTPManager.ConnectTimeout = new System.TimeSpan(0, 0, 5);            
		BestHTTP.HTTPManager.RequestTimeout = new System.TimeSpan(0, 0, 20);
		BestHTTP.HTTPManager.KeepAliveDefaultValue = true;
		BestHTTP.HTTPManager.IsCookiesEnabled = false;
	}

	/// <summary>
	/// Real time at which the current request was sent, or 0 when none is in flight or the watchdog
	/// has already fired.
	/// </summary>
	private float requestStartTime = 0.0f;

	// Update is called once per frame
	void Update () {
		// Only one request is in flight at a time, because Publish moves the state to PENDDING and
		// only the request coroutines or the drop paths return it to IDLE.
		if(State == STATE.IDLE)
			Publish();
		// After 10 real seconds without an answer (time scale does not affect this),
		// OnNetworkError fires and the timer clears, so it fires once per send.
		if(requestStartTime > 0)
		{
			var diff = Time.realtimeSinceStartup - requestStartTime;
			if(diff > 10)
			{
				requestStartTime = 0;
				GameBehaviour.Trigger("OnNetworkError");
			}
		}
	}
	
	LinkedList<NetPacketInfo> Packets = new LinkedList<NetPacketInfo>();

	/// <summary>
	/// Appends to the tail, so packets go out in FIFO order.
	/// </summary>
	public void Send(NetPacketData data) 
	{
		Packets.AddLast(new NetPacketInfo(data));
	}
	
	/// <summary>
	/// Joins the recorded publish texts, each followed by a blank line; returns empty when nothing
	/// has been recorded.
	/// </summary>
	public string GetLastPublishPacket()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		var packetList = lastPublish.ToArray();
		
		if(packetList == null)
			return string.Empty;
		
		var count = packetList.Length;
		for(int i=0; i<count; i++)
		{
			sb.AppendLine(packetList[i]);
			sb.AppendLine();
		}
		
		return sb.ToString(); 
	}

	/// <summary>
	/// Clearing _Inst lets Inst recreate the engine. Queued packets and registered commands belong
	/// to the destroyed component.
	/// </summary>
	public void DestroyComponent()
	{
		Destroy (gameObject);
		_Inst = null;
	}

	/// <summary>
	/// Expired and unknown-key packets are dropped and the state returns to IDLE, so the next
	/// packet goes out on a later frame.
	/// </summary>
	void Publish()
	{
		if(Packets.Count == 0)
			return;

		State = STATE.PENDDING;
		NetPacketInfo info = Packets.First.Value;
		if(info.isExpired == true)
		{
			Packets.RemoveFirst();
			State = STATE.IDLE;
			return;
		}

		NetPacketData packet = info.packet;

		NetCommand cmd = GetCommand(packet.key);
		if(cmd == null)
		{
			Debug.LogError("Unknown network key: " + packet.key);
			Packets.RemoveFirst();
			State = STATE.IDLE;

			return;
		}

		// Uses up a sequence number even when this publish is a resend of a failed packet.
		string url = buildUrl(cmd.act, packet.getdata);

		if(AppConfig.useNetworkDebug)
		{
			// The URL is logged through maskToken, which replaces the substituted token with ****.
			Debug.Log("Network Publish: "+maskToken(url));
			if(packet.postdata != null && packet.postkey == null)
				Debug.Log(System.Text.Encoding.Default.GetString(packet.postdata));
		}

		// A postkey marks a file upload: postdata is sent as a multipart form field of that name,
		// filed as thumb.png with type image/png.
		if(packet.postkey != null)
		{
			WWWForm form = new WWWForm();
			form.AddBinaryData(packet.postkey, packet.postdata, "thumb.png", "image/png");
			WWW www = new WWW(url, form);
			StartCoroutine(WaitForRequest(www, packet.key));
		}
		else
		{
			if(AppConfig.useHttpPro)
			{
				// Sends a POST with postdata as the raw body. Time, URL and body are recorded in
				// lastPublish, and the oldest record is dropped once five are held.
				BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri(url), BestHTTP.HTTPMethods.Post);
				request.IsKeepAlive = true;
				request.RawData = packet.postdata;
				var sb = new System.Text.StringBuilder();
				sb.AppendLine("Time: " + Main.Inst.serverTime.GetCurrentServerTime());
				sb.AppendLine("Url: " + url);
				if (request.GetEntityBody() != null)
				{
					sb.AppendLine(System.Text.Encoding.UTF8.GetString(request.GetEntityBody()));
				}

				if (lastPublish.Count >= 5)
				{
					lastPublish.Dequeue();
				}

				lastPublish.Enqueue(sb.ToString());

				StartCoroutine(WaitForRequest(request, packet.key));
			}
			else
			{
				WWW www = new WWW(url, packet.postdata);
				StartCoroutine(WaitForRequest(www, packet.key));
			}
		}
	}

	/// <summary>
	/// Runs one attempt for the head packet. On the seventh consecutive attempt without a response,
	/// OnNetworkError fires. After a 0.8 s pause the state returns to IDLE without removing the
	/// packet, so Publish sends it again. A response resets the count.
	/// </summary>
	IEnumerator WaitForRequest(BestHTTP.HTTPRequest request, string key)
	{
		requestStartTime = Time.realtimeSinceStartup;
		retryRequestCount++;

		request.Send();

		yield return StartCoroutine(request);

		requestStartTime = 0;

		var response = request.Response;
		if (response == null)
		{
			var errMsg = getErrorBestHttp(request);
			Debug.LogWarning(string.Format("Retry: {0} {1} - {2}", maskToken(request.Uri.ToString()), retryRequestCount, errMsg));
			if (retryRequestCount == 7)
			{
				GameBehaviour.Trigger("OnNetworkError");
			}

			yield return new WaitForSeconds(0.8f);

			State = STATE.IDLE;
		}
		else
		{
			if (response.DataAsText.Length > 0)
			{
				if (AppConfig.useNetworkDebug)
				{
					Debug.Log(response.DataAsText);
				}
				JSONNode N = JSONNode.Parse(response.DataAsText);
				if (N != null)
				{
					netRecver.ExecuteCommand(key, N);
				}
				else
				{
					Debug.LogWarning(response.DataAsText);
				}
			}
			else
			{
				Debug.LogWarning("recevied empty data");
			}

			// Removes the answered packet even when its body was empty or did not parse, so such
			// replies are not retried.
			if (Packets.Count > 0)
			{
				Packets.RemoveFirst();
			}
			State = STATE.IDLE;
			retryRequestCount = 0;
		}
	}
	
	IEnumerator WaitForRequest(WWW www, string key)
	{
		requestStartTime = Time.realtimeSinceStartup;
		retryRequestCount++;

		yield return www;

		requestStartTime = 0;
		if (www.error != null)
		{
			Debug.LogWarning(www.error);
			Debug.LogWarning(string.Format("Retry: {0} {1}", maskToken(www.url), retryRequestCount));
			if (retryRequestCount == 7)
			{
				GameBehaviour.Trigger("OnNetworkError");
			}

			yield return new WaitForSeconds(0.8f);

			State = STATE.IDLE;
		}
		else
		{
			if (www.bytes.Length > 0)
			{
				Debug.Log(www.text);
				JSONNode N = JSONNode.Parse(www.text);
				if (N != null)
				{
					netRecver.ExecuteCommand(key, N);
				}
			}
			else
			{
				Debug.LogWarning("recevied empty data");
			}

			if (Packets.Count > 0)
			{
				Packets.RemoveFirst();
			}
			State = STATE.IDLE;
			retryRequestCount = 0;
		}
	}


	/// <summary>
	/// Maps a failed request's state to a log message. Error uses the exception text, and any state
	/// not listed yields an empty string.
	/// </summary>
	private string getErrorBestHttp(BestHTTP.HTTPRequest req)
	{
		if (req.State == BestHTTP.HTTPRequestStates.Error)
		{
			if (req.Exception != null)
				return req.Exception.Message;
			else
				return "No Exception";

		}
		else if (req.State == BestHTTP.HTTPRequestStates.Aborted)
		{
			return "Request Aborted";
		}
		else if (req.State == BestHTTP.HTTPRequestStates.ConnectionTimedOut)
		{
			return "Connection Time Out";
		}
		else if (req.State == BestHTTP.HTTPRequestStates.TimedOut)
		{
			return "Processing the request Time Out";
		}
		return string.Empty;
	}

	/// <summary>
	/// The token appears in URLs with '/' turned into '^', so that form is what gets masked. The
	/// text comes back unchanged when either string is empty.
	/// </summary>
	private string maskToken(string text)
	{
		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(accessToken))
			return text;

		return text.Replace(accessToken.Replace('/', '^'), "****");
	}

	/// <summary>
	/// getdata keys are replaced literally wherever they occur in the template, before the fixed
	/// placeholders. Example: act "/slot/{characterID}/{reqID}" with characterID "42" and
	/// sequenceID 5 becomes the network base URL plus "/slot/42/6".
	/// </summary>
	string buildUrl(string query, NetPacketGetData getdata)
	{
		sequenceID++;
		if(getdata != null)
		{
			foreach(KeyValuePair<string, string> item in getdata.data)
			{
				query = query.Replace(item.Key, item.Value);
			}
		}
		
		return AppConfig.GetNetworkUrl()+query.Replace("{characterID}", characterID).Replace("{reqID}", sequenceID.ToString()).Replace("{accessToken}", accessToken.Replace('/', '^'));
	}

	/// <summary>
	/// Duplicate keys are ignored, so the first registration wins.
	/// </summary>
	public void AddCommand(NetCommand cmd)
	{
		if(!Data.ContainsKey(cmd.key))
			Data.Add(cmd.key, cmd);
	}

	public NetCommand GetCommand(string key)
	{
		NetCommand cmd = null;
		Data.TryGetValue(key, out cmd);
		return cmd;
	}

	/// <summary>
	/// Stops the watchdog for the current request without affecting its outcome; does nothing if no
	/// engine exists.
	/// </summary>
	public static void ResetRequestStartTime()
	{
		if (_Inst == null)
			return;

		_Inst.requestStartTime = 0;
	}

	private int retryRequestCount = 0;

	/// <summary>
	/// Queue entry; Publish drops an expired entry without sending it.
	/// </summary>
	private class NetPacketInfo
	{
		public bool isExpired = false;
		public NetPacketData packet;

		public NetPacketInfo(NetPacketData packet, bool isExpired = false)
		{
			this.packet = packet;
			this.isExpired = isExpired;
		}
	};
}

/// <summary>
/// Keys used to register NetCommand entries; the same key goes to NetReceiver with each reply.
/// </summary>
public class NETCMD
{
	public const string Version = "version";
	public const string AuthGuestkey = "authguestkey";
	public const string AuthExists = "authexists";
	public const string AuthChangePlayer = "authchangeplayer";
	public const string AuthLogin = "authlogin";
	public const string Profile = "userprofile";
	public const string SetProfile = "setuserprofile";
	public const string SetProfileImage = "setuserprofileimage";
	public const string LobbyEntrance = "lobbyentrance";
	public const string LobbyFreechips = "lobbyfreechips";
	public const string LobbyDailyspin = "lobbydailyspin";
	public const string LobbyDailyspinRetry = "lobbydailyspinretry";
	public const string RecentData = "recentdata";
	public const string SlotJoin = "slotjoin";
	public const string SlotAddreel = "slotaddreel";
	public const string SlotTableInfo = "slottableinfo";
	public const string SlotLeave = "slotleave";
	public const string SetLike = "setlike";
	public const string GetLuckySpinResult = "getluckyspinresult";
	public const string FriendInviteRequest = "inviterequest";
	public const string FriendGetInviteList = "getinvitelist";
	public const string FriendInviteAcceeptIgnore = "inviteacceptignore";
	public const string FriendGetFriends = "getfriends";
	public const string FriendRemoveFriend = "removefriend";
	public const string CreateAllSlotTable = "createallslottable";
	public const string InviteTable = "invitetable";
	public const string InviteTableAcceptNDecline = "invitetableacceptdecline";
	public const string SlotJoinTo = "slotjointo";
	public const string GetMissionList = "getmissionlist";
	public const string GetAchivementList = "getachivementlist";
	public const string ConfirmAchievementPopup = "confirmachievementpopup";
	public const string ConfirmMissionPopup = "confirmmissionpopup";
	public const string GetMessageCount = "getmessagecount";
	public const string GetMessageList = "getmessage";
	public const string ReceiveMessages = "receivemessages";
	public const string StoreList = "getstore";
	public const string BuyGiftShop = "buygiftshop";
	public const string GooglePurchase = "googlepurchase";
	public const string GooglePurchasePrepare = "googlepurchaseprepare";
	public const string GooglePurchaseBackground = "googlepurchasebackground";
	public const string GooglePurchaseCancel = "googlepurchasecancel";
	public const string iOSPurchase = "applepurchase";
	public const string SetDailyFreespin = "setdailyfreespin";
	public const string Leaderboards = "leaderboards";
	public const string SetChatMessage = "setchatmessage";
	public const string OpenLuckyBox = "openluckybox";
	public const string OpenLuckyBoxWithTicket = "openluckyboxbyticket";
    public const string RecievedCare = "recivedcare";
    public const string ConfirmUserVipexperiencePopup = "confirmuservipexperiencepopup";
    public const string StartUserVipExperience = "startuservipexperience";
    public const string ErrorReport = "saveerrorlog";


}

public class NetCommand {
	public string key;
	public string method;
	public string act;

	/// <summary>
	/// act is the URL path template that buildUrl fills in.
	/// </summary>
	public NetCommand(string key, string method, string act) {
		this.key = key;
		this.method = method;
		this.act = act;
	}
}

/// <summary>
/// Literal replacement pairs for a command's URL template. Add throws on a repeated key, as
/// Dictionary.Add does.
/// </summary>
public class NetPacketGetData
{
	public Dictionary<string, string> data = new Dictionary<string, string>();
	public void Add(string key, string val)
	{
		data.Add(key, val);
	}
}

/// <summary>
/// key selects the registered command; a non-null postkey switches Publish to a multipart upload of
/// postdata.
/// </summary>
public class NetPacketData {
	public string key;
	public string postkey;
	public byte[] postdata;
	public NetPacketGetData getdata;

	public NetPacketData(string key, NetPacketGetData getdata = null, byte[] postdata = null, string postkey = null)
	{
		this.key = key;
		this.postdata = postdata;
		this.getdata = getdata;
		this.postkey = postkey;
	}
}

/// <summary>
/// Pairs a command key with its parsed reply.
/// </summary>
public class NetRecvData {
	public string key;
	public JSONNode N;

	public NetRecvData(string key, JSONNode N)
	{
		this.key = key;
		this.N = N;
	}
}
