// Stand-in for the AppsFlyer plug-in's AFInAppEvents: the event and parameter name constants the game reports with.
public class AFInAppEvents
{
	public const string LEVEL_ACHIEVED = "af_level_achieved";
	public const string PURCHASE = "af_purchase";
	public const string CURRENCY = "af_currency";
	public const string REVENUE = "af_revenue";
	public const string CONTENT_ID = "af_content_id";
	public const string CONTENT_TYPE = "af_content_type";
	public const string RECEIPT_ID = "af_receipt_id";
}
