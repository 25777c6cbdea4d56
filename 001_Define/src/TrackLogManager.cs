/*
 * Sends each analytics event to two services, AppsFlyerController and SocialFacebook.
 * AppsFlyerController takes string-valued parameters and SocialFacebook takes object-valued ones,
 * so most methods build two parallel dictionaries from the same inputs. Event names and parameter
 * keys are fixed strings in this class, and some differ between the two services, such as af_level
 * against fb_level. Two flags make LaunchResult and FirstAction report at most once per
 * TrackLogManager instance.
 */
using System.Collections.Generic;

public class TrackLogManager : ISingleton<TrackLogManager>
{
    /// <summary>
    /// Set by the first LaunchResult call and never cleared.
    /// </summary>
    private bool isLaunchResultDone = false;
    /// <summary>
    /// Set by the first FirstAction call and never cleared.
    /// </summary>
    private bool isFirstActionDone = false;

    public TrackLogManager()
    {
		
    }

    #region Track Log
    //! fb_mobile_activate_app
    public void ActivatedApp()
    {
        // Sends only the event name, with no parameters, to either service.
        AppsFlyerController.Inst.TrackEvent("fb_mobile_activate_app", string.Empty);
        SocialFacebook.Inst.LogEvent("fb_mobile_activate_app");
    }

    //! af_complete_registration, keyValue : af_reqistration_method , Constant.RegType.Email/Facebook
    public void CompletedRegistration(string value)
    {
        // value reaches AppsFlyer only; the Facebook event carries just its name.
        AppsFlyerController.Inst.TrackEvent("af_complete_registration", value);
        SocialFacebook.Inst.LogEvent("fb_mobile_complete_registration");
    }

    //! af_purchase Use case : Any In App Purchase of item/Consumable/Subscription parameters: af_revenue (if there is), af_currency, af_content_id (item id), af_content_type (item type), af_receipt_id
    public void Purchase( string revenue, string billingCode, string itemType, string referer, string recepit_id, int fromLastPurchase)
    {
        // revenue stays a string for AppsFlyer and is parsed with Util.toFloat as the Facebook
        // value to sum; the currency is always USD.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add(AFInAppEvents.REVENUE, revenue);
        eventValues.Add(AFInAppEvents.CURRENCY, "USD");
        eventValues.Add(AFInAppEvents.CONTENT_ID, billingCode);
        eventValues.Add(AFInAppEvents.CONTENT_TYPE, itemType);
        // referer goes under "ref" to both services, and fromLastPurchase is sent as a string to
        // both.
        eventValues.Add("ref", referer);
        eventValues.Add(AFInAppEvents.RECEIPT_ID, recepit_id);
        eventValues.Add("fromLastPurchase", fromLastPurchase.ToString());
        AppsFlyerController.Inst.TrackRichEvent(AFInAppEvents.PURCHASE, eventValues);

        // facebook
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("Currency", "USD");
        // The billing code is sent here as itemName and to AppsFlyer as the content id.
        facebookParams.Add("itemName", billingCode);
        facebookParams.Add("itemType", itemType);
        facebookParams.Add("ref", referer);
        facebookParams.Add("receiptId", recepit_id);
        facebookParams.Add("fromLastPurchase", fromLastPurchase.ToString());
        SocialFacebook.Inst.LogEvent("fb_mobile_purchase", Util.toFloat(revenue), facebookParams);
    }

    //! playTime , default 10s
    public void PlayTime( int value = 10)
    {
        // value goes to AppsFlyer as the string "valueToSum" and to Facebook as a float; a call
        // with no argument sends 10.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("valueToSum", value.ToString());
        AppsFlyerController.Inst.TrackRichEvent("playTime", eventValues);
        SocialFacebook.Inst.LogEvent("playTime", (float)value);
    }

    //! launchResult, apk install result
    public void LaunchResult(string value)
    {
        // Only the first call is sent; later calls return even when they pass a different value.
        if (isLaunchResultDone)
            return;

        // The flag is set before sending, so a call that throws while sending still counts as
        // done.
        isLaunchResultDone = true;
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("result", value);
        AppsFlyerController.Inst.TrackRichEvent("launchResult", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("result", value);
        SocialFacebook.Inst.LogEvent("launchResult", null, facebookParams);
    }

    //! facebookConnect , TUTORIAL_COMPLETE, CONNECT_POPUP_SHOW_SIGNIN, CONNECT_POPUP_SHOW_CONNECT, CONNECT_POPUP_CLICK_SIGNIN,  CONNECT_POPUP_CLICK_CONNECT, CONNECT_FACEBOOK_SUCCESS
    public void FacebookConnect(string value)
    {
        // Follows the LaunchResult pattern without the once-only guard: value goes under "step" to
        // both services.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("step", value);
        AppsFlyerController.Inst.TrackRichEvent("facebookConnect", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("step", value);
        SocialFacebook.Inst.LogEvent("facebookConnect", null, facebookParams);
    }

    //! popupBanner, BANNER_CLICK (Bannerwas touched), BANNER_ANSWER_NO (The Banner was rejected), BANNER_ANSWER_YES (The Banner operation satisfaction)
    public void PopupBanner(string value)
    {
        // value goes under "userAction" to both services, and the event can be sent any number of
        // times.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("userAction", value);
        AppsFlyerController.Inst.TrackRichEvent("popupBanner", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("userAction", value);
        SocialFacebook.Inst.LogEvent("popupBanner", null, facebookParams);
    }

    //!firstAction - FIRST_LOGIN, FIRST_BUY, FIRST_OPEN, FIRST_JACKPOT
    public void FirstAction(string value)
    {
        // Only the first action is reported: once FIRST_LOGIN has been sent, a later FIRST_BUY
        // call sends nothing.
        if (isFirstActionDone)
            return;

        isFirstActionDone = true;
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("userAction", value);
        AppsFlyerController.Inst.TrackRichEvent("firstAction", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("userAction", value);
        SocialFacebook.Inst.LogEvent("firstAction", null, facebookParams);
    }

    //!af_level_achieved
    public void LevelAchieved(int value)
    {
        // The level goes to AppsFlyer as a string under "af_level" and to Facebook as an int under
        // "fb_level".
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_level", value.ToString());
        AppsFlyerController.Inst.TrackRichEvent(AFInAppEvents.LEVEL_ACHIEVED, eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("fb_level", value);
        SocialFacebook.Inst.LogEvent("fb_mobile_level_achieved", null, facebookParams);
    }

    //! dailySpin, keyValue :type : GIFT(100_alarm_task_reward)
    public void DailySpin(string value)
    {
        // value goes under "type" to both services.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("type", value);
        AppsFlyerController.Inst.TrackRichEvent("dailySpin", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("type", value);
        SocialFacebook.Inst.LogEvent("dailySpin", null, facebookParams);
    }
    
	//! enterSlot, keyValue : slotId : slot_0~185
    public void EnterSlot ( int slotId)
    {
        // A slotId of 12 becomes "slot_12" for both services.
        string game_name = "slot_" + slotId;
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("slotId", game_name);
        AppsFlyerController.Inst.TrackRichEvent("enterSlot", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("slotId", game_name);
        SocialFacebook.Inst.LogEvent("enterSlot", null, facebookParams);
    }

    #region chipAcq , ticketAcq, purchase1~3, af_spent_credits
    //! chipAcq ,keyValue :valueToSum : 0~9999999, type : login( Login_Bonus), link_ facebook  , type2 : slot_0 ~ slot_185, luckbox
    public void ChipAcq (string value, string chipAcq, string referer)
    {
        // For ChipAcq("5000", "login", "slot_3"), both services get valueToSum "5000", type
        // "login" and type2 "slot_3", and Facebook also gets 5000, parsed by Util.toFloat, as the
        // event value.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("valueToSum", value);
        eventValues.Add("type", chipAcq);
        eventValues.Add("type2", referer);
        AppsFlyerController.Inst.TrackRichEvent("chipAcq", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("valueToSum", value);
        facebookParams.Add("type", chipAcq);
        facebookParams.Add("type2", referer);
        SocialFacebook.Inst.LogEvent("chipAcq", Util.toFloat(value), facebookParams);
    }

    //! ticketAcq ,keyValue :valueToSum : 0~9999999, type : login( Login_Bonus), link_ facebook  , type2 : slot_0 ~ slot_185, luckbox
    public void TicketAcq(string value, string ticketAcq, string referer)
    {
        // Has the same shape as ChipAcq under the event name "ticketAcq".
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("valueToSum", value);
        eventValues.Add("type", ticketAcq);
        eventValues.Add("type2", referer);
        AppsFlyerController.Inst.TrackRichEvent("ticketAcq", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("valueToSum", value);
        facebookParams.Add("type", ticketAcq);
        facebookParams.Add("type2", referer);
        SocialFacebook.Inst.LogEvent("ticketAcq", Util.toFloat(value), facebookParams);
    }

    //! keyValue : af_level, af_content_id, af_content_type, ref
       /* ref : link_facebook, slot_0~185, luckbox, OfferWall, ticket, bonus2, Login_Bonus,special_offer, special_offer_three_days
        * af_content_id :  chip, gold, vip, add, addv, 
        * af_content_type  iap_100, iap_101, iap_102, iap_103, iap_104, iap_105, iap_106, iap_107, iap_108, iap_109, iap_110, iap_111, iap_112, iap_113, bonus, bonus2 
        */
    public void PurchaseTimes(int times, int level, string billingCode, string itemType, string referer ) 
    {
        // Only times 1 to 3 are reported: times 2 sends "purchase2", while 0 or 4 returns before
        // anything is built.
        string eventName = string.Empty;
        switch (times)
        {
            case 1:
                eventName = "purchase1";
                break;
            case 2:
                eventName = "purchase2";
                break;
            case 3:
                eventName = "purchase3";
                break;
            default:
                return;
        }

        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        // The level is a string for AppsFlyer and an int under "fb_level" for Facebook;
        // billingCode is the content id for AppsFlyer and itemName for Facebook.
        eventValues.Add("af_level", level.ToString());
        eventValues.Add(AFInAppEvents.CONTENT_ID, billingCode);
        eventValues.Add(AFInAppEvents.CONTENT_TYPE, itemType);
        eventValues.Add("ref", referer);
        AppsFlyerController.Inst.TrackRichEvent(eventName, eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("fb_level", level);
        facebookParams.Add("itemName", billingCode);
        facebookParams.Add("itemType", itemType);
        facebookParams.Add("ref", referer);
        SocialFacebook.Inst.LogEvent(eventName, null, facebookParams);
    }

    //! af_spent_credits, keyValues : af_content_id ,af_price, ref ,  af_content_type
    //! af_content_id  : spin, luckbox
    //! ref : lobby, slot_0 ~ slot_185
    public void SpentCredits( int value, int slotId, int contentType, int itemId ) 
    {
        // A slotId of 0 means the lobby; any other id becomes "slot_" plus the id, so 7 gives
        // "slot_7".
        string refer = string.Empty;
        if (slotId == 0)
            refer = "lobby";
        else
            refer = "slot_" + slotId;

        // Item ids -1 and -2 map to named items; any other id keeps the "item_" form, so 5 gives
        // "item_5".
        string item_id = string.Format("item_{0}",itemId);
        if (itemId == -1)
            item_id = "luckbox";
        else if (itemId == -2)
            item_id = "spin";

        // Content types other than 1 and 2 return without sending anything, after ref and the item
        // id have already been worked out.
        string content_type = string.Empty;
        switch (contentType)
        {
            // chip
            case 1:
                content_type = "chip";
                break;
            // ticket
            case 2:
                content_type = "ticket";
                break;
            default:
                return;
        }

        // For example, SpentCredits(500, 0, 1, -2) sends af_content_id "spin", af_price "500", ref
        // "lobby" and af_content_type "chip".
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("af_content_id", item_id); // spin, luckbox
        eventValues.Add("af_price", value.ToString());
        eventValues.Add("ref", refer); //slot_0~185, lobby
        eventValues.Add("af_content_type", content_type); // chip, ticket
        AppsFlyerController.Inst.TrackRichEvent("af_spent_credits", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("itemName", item_id);
        facebookParams.Add("valueToSum", value);
        facebookParams.Add("ref", refer);
        facebookParams.Add("contentType", content_type);
        // Facebook gets the amount twice, once as the event value and once as "valueToSum".
        SocialFacebook.Inst.LogEvent("fb_mobile_spent_credits", value, facebookParams);
    }
    #endregion

    //! inviteFriend
    /*value
     * 0 : user opened invite popup
     * 0~100: value count
     * 100 : user invite 100 users max per day clicked ok button in invite popup
     * 300 : user invite success
     */
    public void InviteFriend (string value)
    {
        // Sends the event name with no parameters to both services.
        AppsFlyerController.Inst.TrackEvent("inviteFriend", string.Empty);
        SocialFacebook.Inst.LogEvent("inviteFriend");
    }

    //! accptFreind - 
    /*value 
     * 0 : user accept app invite, user login complete
     */
    public void AcceptFriend(string value)
    {
        // Behaves like InviteFriend under the event name "acceptFriend".
        AppsFlyerController.Inst.TrackEvent("acceptFriend", string.Empty);
        SocialFacebook.Inst.LogEvent("acceptFriend");
    }

    //! friendsAction - no button : 게임에 친구 있는데 addButton을 안사용함 , one add : 게임에 친구 있는데 캐릭터 하나 add, all add : 게임에 친구있는데 all add
    public void FriendsAction(string value)
    {
        // value goes under "action" to both services.
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add("action", value);
        AppsFlyerController.Inst.TrackRichEvent("friendsAction", eventValues);
        Dictionary<string, object> facebookParams = new Dictionary<string, object>();
        facebookParams.Add("action", value);
        SocialFacebook.Inst.LogEvent("friendsAction", null, facebookParams);
    }

    #endregion
}
