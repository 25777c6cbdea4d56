using System.Collections.Generic;
using System;

using GalraLin.Internal;
using GalraLin.Common;

namespace GalraLin.SDK
{

/// <summary>
/// Holds an information about player.
/// </summary>
[Serializable]
public class NZPlayer : NZObject<string, object>
{
	private static readonly string keyPlayerId = "playerId";	//!< player id field 접근을 위한 키
	private static readonly string keyCustomProperty = "customProperty";	//!< player custom property field 접근을 위한 키

	/// <summary>
	/// Player result code.
	/// </summary>
	public enum NZPlayerResultCode
	{
		/// <summary>
		/// Player has sanction.
		/// </summary>
		PlayerPunishment = 461,
		/// <summary>
		/// Player isn't registered.
		/// </summary>
		PlayerUnregistered = 463
	}

	/// <summary>
	/// Gets the player identifier - <b>Read Only</b>
	/// </summary>
	public string playerId { get { return this.GetValueOrDefault(keyPlayerId, (string)null); } }

	/// <summary>
	/// Gets or sets the custom properties on profile.<br/>
	/// You may store and restore this property via <see cref="GalraLin.SDK.NZPlayer.NZPlayer"/>.<br/>
	/// This is internal use property.
	/// </summary>
	internal Dictionary<string, object> customProperty
	{
		get { return this.GetValueOrDefault(keyCustomProperty, new Dictionary<string, object>()); }
		set { this[keyCustomProperty] = value; }
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current <see cref="GalraLin.SDK.NZPlayer.NZPlayer"/>.
	/// </summary>
	/// 
	/// <returns>
	/// A <see cref="System.String"/> that represents the current <see cref="GalraLin.SDK.NZPlayer.NZPlayer"/>.
	/// </returns>
	public override string ToString()
	{
		return "{" + string.Format("\"playerId\":\"{0}\",\"customProperty\":{1}", playerId, NZJson.ObjectToJson(customProperty)) + "}";
	}

	/// <summary>
	/// Constructor for internal use.
	/// </summary>
	internal NZPlayer()
	{
	}

	/// <summary>
	/// Constructor for internal use.
	/// </summary>
	/// 
	/// <param name="dic">A dictionary containing data about this player.</param>
	internal NZPlayer(Dictionary<string, object> dic)
		: base(dic)
	{

	}

	/// <summary>
	/// Gets the custom property value assigned with 'key'.
	/// </summary>
	/// 
	/// <param name="key">The key assigned to value.</param>
	/// 
	/// <returns>
	/// Returns the value by the given key.
	/// </returns>
	public string GetCustomProperty(string key)
	{
		if (customProperty == null) return null;

		if (!customProperty.ContainsKey(key)) return null;
		return (string)customProperty[key];
	}
	
	/// <summary>
	/// Retrieves the players from console-side as async.<br/>
	/// 플레이어아이디 리스트 정보를 콘솔에 요청한다.
	/// </summary>
	/// 
	/// <param name="playerIds">Player identifiers to request.</param>
	/// <param name="callback">callback handler. usualy implemented as lambda.</param>
    [ResponseId("players")]
	public static void LoadPlayers(List<string> playerIds, Action<NZResult, List<NZPlayer>> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), null, callback)) return;
		if (core.AssertCallback(playerIds != null && playerIds.Count > 0, new NZResult(NZResult.Code.IllegalArgument, "playerIds is invalid"), null, callback)) return;

		NZSessionRequest request = NZSessionRequest.LoadPlayersRequest(playerIds);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			List<NZPlayer> list = null;
			try
			{
				if (result.isSuccess)
				{
					list = new List<NZPlayer>();
					if (content.ContainsKey("players"))
					{
						List<object> players = (List<object>)content["players"];
						foreach (object v in players)
						{
							list.Add(new NZPlayer((Dictionary<string, object>)v));
						}
					}

					NZDebug.Debug("NZPlayer::LoadPlayers result : " + result.ToString());
				}
				else NZDebug.Error("NZPlayer::LoadPlayers result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
				list = null;
			}

			callback?.Invoke(result, list);
		});
	}

	/// <summary>
	/// Retrieves the players in the list of IDP identifiers from console-side as async.<br/>
	/// <br/>
	/// IDP(Identity provider) is an account provider such as Google, Facebook, etc.<br/>
	/// <br/>
	/// IDP계정 정보 리스트 정보 콘솔에 요청.
	/// </summary>
	/// 
	/// <param name="idpIds">IDP identifiers to request.</param>
	/// <param name="callback">callback handler. usualy implemented as lambda.</param>
    [ResponseId("players")]
	public static void LoadPlayersWithIdpIds(List<string> idpIds, Action<NZResult, Dictionary<string, NZPlayer>> callback)
	{
		NZCore core = NZCore.instance;
		if (core.AssertCallback(core.isAuthorized, new NZResult(NZResult.Code.Unauthorized), null, callback)) return;
		if (core.AssertCallback(idpIds != null && idpIds.Count > 0, new NZResult(NZResult.Code.IllegalArgument, "idpIds is invalid"), null, callback)) return;

		NZSessionRequest request = NZSessionRequest.LoadPlayersWithIdpIdsRequest(core.account.idpCode, idpIds);

		core.SendRequest(request, (NZResult result, Dictionary<string, object> content) =>
		{
			Dictionary<string, NZPlayer> dic = null;

			try
			{
				if (result.isSuccess)
				{
					dic = new Dictionary<string, NZPlayer>();
					if (content.ContainsKey("players"))
					{
						List<object> players = (List<object>)content["players"];
						foreach (object v in players)
						{
							NZPlayer player = new NZPlayer((Dictionary<string, object>)v);
							if (player.GetDictionary().ContainsKey("idpId"))
							{
								string key = (string)player.GetDictionary()["idpId"];
								if (!dic.ContainsKey(key)) dic[key] = player;
							}

						}
					}

					NZDebug.Debug("NZPlayer::LoadPlayersWithIdpIds result : " + result.ToString());
				}
				else NZDebug.Error("NZPlayer::LoadPlayersWithIdpIds result : " + result.ToString());
			}
			catch (Exception e)
			{
				NZDebug.Exception(e);
				result = new NZResult(NZResult.Code.MalformedResponse, e.ToString());
				dic = null;
			}

			callback?.Invoke(result, dic);
		});
	}
}
}
