/*
 * Wraps an in-app purchase plugin. Init subscribes to the billing-connect event and starts the
 * plugin's manager, and the connect callback marks this manager ready only on success. Purchase
 * does nothing but log an error until then. Android purchases go through the Android manager using
 * the product's Android id, and iOS purchases go through the shared manager by product id. Each
 * purchase subscribes a handler that unsubscribes itself and, on success, logs the Google purchase
 * JSON. GooglePurchaseInfo copies order fields into a JSON packet.
 */
using UnityEngine;
using Valrinor;

namespace Manager
{
	public class PurchaseManager
	{
		public struct GooglePurchaseInfo
		{
			public string orderId;
			public string purchaseState;
			public string productId;
			public int purchaseTime;
			public int purchaseToken;
			public string consumingResult;
			public string email;
			public string transactionId;
			public string developerPayload;

			public GooglePurchaseInfo(string orderId, string state, string productId, int time, int token, string consumingResult, string email, string tranId, string payload)
			{
				this.orderId = orderId;
				this.purchaseState = state;
				this.productId = productId;
				this.purchaseTime = time;
				this.purchaseToken = token;
				this.consumingResult = consumingResult;
				this.email = email;
				this.transactionId = tranId;
				this.developerPayload = payload;
			}
			
			/// <summary>
			/// Keys are written exactly as given, including their case, so renaming one changes the
			/// packet's shape.
			/// </summary>
			public void SetNetPacket(ref NetPacket_Json pack)
			{
				pack.Add("orderId", this.orderId);
				pack.Add("purhcaseState", this.purchaseState);
				pack.Add("productId", this.productId);
				pack.Add("purchaseTime", this.purchaseTime);
				pack.Add("purchaseToken", this.purchaseToken);
				pack.Add("ConsumingResult", this.consumingResult);
				pack.Add("email", this.email);
				pack.Add("transactionId", this.transactionId);
				pack.Add("developerPayload", this.developerPayload);
			}
			
		}


		/// <summary>
		/// Becomes true only after a successful billing connection, not when Init is called.
		/// </summary>
		private bool isInited = false;

		public PurchaseManager()
		{
		}

		/// <summary>
		/// 구매 시스템을 초기화한다
		/// </summary>
		public void Init()
		{
			// Until a connection succeeds, each call subscribes the handler and starts the plugin
			// again.
			if(!isInited)
			{
				UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinished;
				SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
			}
		}

		private void OnBillingConnectFinished(UM_BillingConnectionResult result)
		{
			// Unsubscribes first so the handler runs once per subscription; a failed connection
			// leaves isInited false, and only another Init can retry.
			UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinished;

			if(result.isSuccess)
			{
				isInited = true;
				
				Debug.Log("OnBillingConnectFinished: Success");
			}else{
				Debug.LogWarning("OnBillingConnectFinished: Failed");
			}
		}

		private void OnPurchaseFlowFinished(UM_PurchaseResult result)
		{
			UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction -= OnPurchaseFlowFinished;

			if(!result.isSuccess)
			{
				return;
			}


			Debug.Log(result.Google_PurchaseInfo.originalJson);
		}

		public void Purchase(string productId)
		{
			if(!isInited)
			{
				Debug.LogError("Purchse is not Inited.");
				return;
			}

			Debug.Log("Purcase: " + productId);
			// On any other platform only the log line above runs and no purchase starts.
			if(Application.platform == RuntimePlatform.Android)
			{
				// Android purchases are sent with an empty developer payload.
				_Purchase_Android(productId, string.Empty);
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				_Purchase_IOS(productId);
			}
		}

		private void _Purchase_Android(string productId, string developerPayload)
		{
			// The product id is mapped through the plugin settings to its Android id; an unknown
			// id only logs a warning, and no handler is subscribed.
			UM_InAppProduct product = UltimateMobileSettings.Instance.GetProductById(productId);
			if(product != null)
			{
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(product.AndroidId, developerPayload);
				
				UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinished;
			}
			else
			{
				Debug.LogWarning("UM_InAppPurchaseManager product not found: " + productId);
			}
		}

		private void _Purchase_IOS(string productId)
		{
			SA_Singleton<UM_InAppPurchaseManager>.instance.Purchase(productId);
			
			UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFlowFinished;
		}
	}
}
