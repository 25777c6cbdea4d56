/*
 * Wraps the Facebook SDK in a singleton that is created on first use and kept across scene loads.
 * Friend ids are fetched page by page through chained Graph API calls into a dictionary that
 * IsFriend reads, so IsFriend only gives a full answer after the GetFriendMemberList callback has
 * fired. Link sharing posts directly when the platform controller reports a Facebook login.
 * Otherwise it asks the user to log in first, and a successful login reloads the Login scene. App
 * events are posted straight to the Graph activities endpoint by a coroutine that sends at most
 * one event per whole second of real time.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Valrinor;
using JsonFx.Json;

public class SocialFacebook : GameBehaviour {

	private static SocialFacebook _inst = null;
	/// <summary>
	/// Built on first access by adding the component to a new GameObject that survives scene loads,
	/// so all callers share one friend list and one set of pending callbacks.
	/// </summary>
	public static SocialFacebook Inst
	{
		get
		{
			if(_inst == null)
			{
				_inst = new GameObject().AddComponent<SocialFacebook>();
				_inst.gameObject.name = "SocialFacebook";
				GameObject.DontDestroyOnLoad(_inst.gameObject);
			}
			
			return _inst;
		}
	}

	/// <summary>
	/// Event name strings for LogEvent; RawLogEvent sends the chosen one unchanged as the
	/// _eventName value.
	/// </summary>
	public static class AppEventName
	{
		public const string AchievedLevel         = "fb_mobile_level_achieved";
		public const string ActivatedApp          = "fb_mobile_activate_app";
		public const string AddedPaymentInfo      = "fb_mobile_add_payment_info";
		public const string AddedToCart           = "fb_mobile_add_to_cart";
		public const string AddedToWishlist       = "fb_mobile_add_to_wishlist";
		public const string CompletedRegistration = "fb_mobile_complete_registration";
		public const string CompletedTutorial 	  = "fb_mobile_tutorial_completion";
		public const string InitiatedCheckout     = "fb_mobile_initiated_checkout";
		public const string Purchased             = "fb_mobile_purchase";
		public const string Rated                 = "fb_mobile_rate";
		public const string Searched              = "fb_mobile_search";
		public const string SpentCredits          = "fb_mobile_spent_credits";
		public const string UnlockedAchievement   = "fb_mobile_achievement_unlocked";
		public const string ViewedContent         = "fb_mobile_content_view";
	}

	/// <summary>
	/// Keys for the parameters dictionary passed to LogEvent; they are sent beside the
	/// underscore-prefixed keys that RawLogEvent adds.
	/// </summary>
	public static class AppEventParameterName
	{
		public const string ContentID            = "fb_content_id";
		public const string ContentType          = "fb_content_type";
		public const string Currency             = "fb_currency";
		public const string Description            = "fb_description";
		public const string Level                  = "fb_level";
		public const string MaxRatingValue         = "fb_max_rating_value";
		public const string NumItems               = "fb_num_items";
		public const string PaymentInfoAvailable   = "fb_payment_info_available";
		public const string RegistrationMethod     = "fb_registration_method";
		public const string SearchString           = "fb_search_string";
		public const string Success                = "fb_success";
	}
	

	/// <summary>
	/// Completion for GetFriendMemberList. It runs when the user is logged out, on a null or failed result,
	/// or after the short last page.
	/// </summary>
	private Action callbackFriendMemberList;
	/// <summary>
	/// Offset of the next friend page request; it grows in steps of the page size, 25.
	/// </summary>
	private int offsetFriendMemberList;
	/// <summary>
	/// Each id is stored as both key and value; only the keys are read, by IsFriend.
	/// </summary>
	private Dictionary<string, string> friendMembers = new Dictionary<string, string>();

    private Action<bool> callbackShareLink;

	/// <summary>
	/// Filled lazily from AppConfig on the first RawLogEvent call and reused after that.
	/// </summary>
	private string buildVersion;

	/// <summary>
	/// Takes the id from the current access token, or returns an empty string when not logged in.
	/// </summary>
	public string GetUserId()
	{
		if(FB.IsLoggedIn)
		{
			return AccessToken.CurrentAccessToken.UserId;
		}

		return string.Empty;
	}

	/// <summary>
	/// Replaces any earlier callback, resets the offset and clears the stored ids before the first
	/// page is requested, so each call starts from an empty list.
	/// </summary>
	public void GetFriendMemberList(Action callback)
	{
		callbackFriendMemberList = callback;
		offsetFriendMemberList = 0;
		friendMembers.Clear();

		if(FB.IsLoggedIn)
		{
			// The page size of 25 must match the 25 that HandleFriendMemberResult checks, because
			// a page shorter than that is taken as the last one.
			FB.API("/me/friends?limit=25&offset=" + offsetFriendMemberList, HttpMethod.GET, HandleFriendMemberResult);	
		}
		else
		{
			callbackFriendMemberList();	
		}
	}

	/// <summary>
	/// Adds one page of ids, then either finishes or requests the next page with itself as the
	/// handler. With 60 friends the pages hold 25, 25 and 10 at offsets 0, 25 and 50, and the
	/// callback fires after the third page. With exactly 50 friends a third request returns an
	/// empty page, and that ends the chain.
	/// </summary>
	private void HandleFriendMemberResult(IResult result)
	{
		if(result == null || !String.IsNullOrEmpty(result.Error))
		{
			callbackFriendMemberList();	
			return;
		}
		
		// RawResult is the Graph response JSON; its data array holds one object per friend, each
		// with an id field.
		var wholeNode = JSONNode.Parse(result.RawResult);
		var data = wholeNode["data"].AsArray;
		var dataCount = data.Count;

		for(int index = 0; index < dataCount; ++index)
		{
			string id = data[index]["id"].Value;
			friendMembers[id] = id;
		}
		
		if(dataCount < 25)
		{
			callbackFriendMemberList();	
			return;
		}
		
		offsetFriendMemberList += 25;
		
		FB.API("/me/friends?limit=25&offset=" + offsetFriendMemberList, HttpMethod.GET, HandleFriendMemberResult);
	}
	
	/// <summary>
	/// Returns false before GetFriendMemberList has finished and whenever the user was logged out
	/// during that fetch.
	/// </summary>
	public bool IsFriend(string fbUserId)
	{
		return friendMembers.ContainsKey(fbUserId);
	}

    /// <summary>
    /// Shares at once when the platform reports a Facebook login. Otherwise it shows a yes/no
    /// popup: confirming starts the login coroutine, and cancelling releases the facebookbutton
    /// lock and reports false.
    /// </summary>
    public void ShareLink(string linkUrl, string imgName, string title, string description, Action<bool> callback)
    {

		if(ValrinorPlatformController.Inst.IsFacebookLogin() == true)
		{
			_ShareLink(linkUrl, imgName, title, description, callback);
		}
		else
		{

			PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true)
			{
				strTitle = ISingleton<LanguageTable>.Inst.Get("facebook:login_share_title"),				
				strDescription = ISingleton<LanguageTable>.Inst.Get("facebook:login_share"),
				callbackConfirm = () => {
					StartCoroutine(_FacebookConnect(callback));		
				},
				callbackCancel = () => {
					Helper.LockExecute.UNLOCK("facebookbutton");
					callback(false);
				},
			});
		}
    }


	/// <summary>
	/// Shows the loading overlay, pauses back-button handling, waits one second, then asks the
	/// platform controller to connect. On success the Login scene is loaded and callback is not
	/// called here. On failure the overlay, back button and lock are restored and callback receives
	/// false.
	/// </summary>
	IEnumerator _FacebookConnect(Action<bool> callback)
	{
		Helper.LoadingAttacher.ATTACH();
		BackButtonController.Inst.Pause();
		yield return new WaitForSeconds(1f);
		
		
		ValrinorPlatformController.Inst.Connect_Facebook((isSuccess)=>
		{
			if(isSuccess)
			{
				Helper.LoadingAttacher.ATTACH();

				Main.Inst.LoadScene("Login",true);			
			}
			else
			{
				Helper.LoadingAttacher.DEATTACH();
				Helper.LockExecute.UNLOCK("facebookbutton");
				BackButtonController.Inst.Resume();
				callback(false);

			}
		});		
		
	}

	/// <summary>
	/// Stores the callback for HandleShareLinkResult, so only the most recent share's callback
	/// receives a result. Both linkUrl and the image URL that AppConfig builds from imgName must be
	/// absolute, or the Uri constructor throws.
	/// </summary>
	private void _ShareLink(string linkUrl, string imgName, string title, string description, Action<bool> callback)
	{
		callbackShareLink = callback;

		string url = AppConfig.GetFacebookShareImage(imgName);

		FB.ShareLink(new Uri(linkUrl), title, description, new Uri(url), HandleShareLinkResult);
	}

    /// <summary>
    /// Reports success only when there is no error, the dialog was not cancelled and the raw result
    /// is non-empty. The checks run in that order, so an error that comes with a response body
    /// still counts as failure.
    /// </summary>
    private void HandleShareLinkResult(IResult result)
    {
        if (callbackShareLink != null)
        {
            var isSuccess = true;

            if (!String.IsNullOrEmpty(result.Error))
            {
                isSuccess = false;
            }
            else if (result.Cancelled)
            {
                isSuccess = false;
            }
            else if (!String.IsNullOrEmpty(result.RawResult))
            {
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
            }

            callbackShareLink(isSuccess);
        }
    }

	public void Request_Invite()
	{
	}


	/// <summary>
	/// Starts RawLogEvent as a coroutine on this object and returns at once without waiting for the
	/// send.
	/// </summary>
	public void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
	{
        StartCoroutine(RawLogEvent(logEvent, valueToSum, parameters));
	}

    /// <summary>
    /// Builds one custom app event, posts it as a form to the Graph activities endpoint and logs
    /// the response text. A parameters dictionary passed in is changed in place, because
    /// _eventName, an optional _valueToSum and _logTime are added to it.
    /// </summary>
    public IEnumerator RawLogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
    {
        if (String.IsNullOrEmpty(buildVersion))
        {
            buildVersion = AppConfig.buildVersion;
        }

        var appId = "YOUR_FACEBOOK_APP_ID";

        // Throttles sends to one per whole second of real time. If the last send was at 12.4 s and
        // it is now 12.9 s, both truncate to 12, so the coroutine yields every frame until 13.0 s.
        // A second event waiting in the same frame then sees the new oldTime and waits for the
        // next second.
        while ((int)oldTime == (int)Time.realtimeSinceStartup)
        {
            yield return null;
        }

        oldTime = Time.realtimeSinceStartup;

        Debug.Log("Current Time :" + oldTime.ToString());

        System.DateTime dateTime = System.DateTime.UtcNow;
        // _logTime is the number of seconds since the Unix epoch in UTC, truncated to int.
        System.TimeSpan time1970 = dateTime.Subtract(new DateTime(1970, 1, 1));
        int unixTimestamp = (int)time1970.TotalSeconds;

        var url = "https://graph.facebook.com/v2.3/" + appId + "/activities";        
        
        if (parameters == null)
        {
            parameters = new Dictionary<string, object>();
        }

        parameters.Add("_eventName", logEvent);

        if (valueToSum.HasValue)
        {
            parameters.Add("_valueToSum", valueToSum);
        }

        parameters.Add("_logTime", unixTimestamp);

        var form = new WWWForm();

        // custom_events is sent as a JSON array that holds this single parameter object.
        List<object> eventData = new List<object>
                                 {
                                     parameters,                                         
                                 };

        form.AddField("event", "CUSTOM_APP_EVENTS");
        // The advertising id comes from the platform SDK, and both tracking flags are always sent
        // as enabled.
        form.AddField("advertiser_id", Valrinor.SDK.NZSystem.advertisingId);
        form.AddField("advertiser_tracking_enabled", "1");
        form.AddField("application_tracking_enabled", "1");
        form.AddField("custom_events", JsonFx.Json.JsonWriter.Serialize(eventData));
        form.AddField("bundle_version", buildVersion);
        form.AddField("bundle_id", "com.drararen.jackpotrush");

        WWW www = new WWW(url, form);

        yield return www;
        
        Debug.Log("Facebook Log Event Response: " + www.text);
    }

    private float oldTime;
}
