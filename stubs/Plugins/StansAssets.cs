// Stand-in for Stan's Assets plug-ins (Ultimate Mobile, Android Native, IOS Native): SA_Singleton, billing, camera/gallery and game services.
// Billing connects and lists the products asked for, and every purchase answers unpaid (a failed result);
// only the tests may switch it to paid by code (then the game server's answer decides what is granted).
// The gallery hands back a small blank image; game services sign in a local player. Answers come on the next frame (NextFrame.cs).
// The enum files of these plug-ins (AN_*, GP_*, NativeEnums.cs, ...) are in 001_Define/src and compile into this assembly.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}

	public static T Instance { get { return instance; } }
}

public class UltimateMobileSettings
{
	static UltimateMobileSettings _instance;
	public static UltimateMobileSettings Instance { get { return _instance ?? (_instance = new UltimateMobileSettings()); } }

	internal readonly List<UM_InAppProduct> products = new List<UM_InAppProduct>();

	// The settings asset would list the game's products; here a product is listed the first time the game asks for its id.
	public UM_InAppProduct GetProductById(string id)
	{
		if (string.IsNullOrEmpty(id)) return null;
		UM_InAppProduct product = products.Find(p => p.id == id);
		if (product == null)
		{
			product = new UM_InAppProduct { id = id, AndroidId = id, IOSId = id, CurrencyCode = "USD" };
			products.Add(product);
		}
		return product;
	}
}

public class UM_InAppProduct
{
	public string id { get; set; }
	public string AndroidId { get; set; }
	public string IOSId { get; set; }
	public string CurrencyCode { get; set; }
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
	public string message;
}

public class GooglePurchaseTemplate
{
	public string originalJson = "";
	public string developerPayload = "";
}

public class GoogleProductTemplate
{
	public string OriginalJson { get; set; }
}

public class IOSStoreKitResult
{
	public string Receipt { get { return ""; } }
	public string TransactionIdentifier { get { return ""; } }
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
	public GooglePurchaseTemplate Google_PurchaseInfo = new GooglePurchaseTemplate();
	public IOSStoreKitResult IOS_PurchaseInfo = new IOSStoreKitResult();
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
	public static event Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
	public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

	public void Init()
	{
		NextFrame.Run(() =>
		{
			if (OnBillingConnectFinishedAction != null)
				OnBillingConnectFinishedAction(new UM_BillingConnectionResult { isSuccess = true, message = "connected" });
		});
	}

	// Set by tests alone (internal, visible to the test assembly only).
	internal static bool testPaid;
	static int orders;

	public void Purchase(string productId) { Answer(UltimateMobileSettings.Instance.GetProductById(productId), ""); }

	// Every purchase flow ends unpaid, unless a test switched billing to paid: then it hands back a store receipt.
	internal static void Answer(UM_InAppProduct product, string payload)
	{
		NextFrame.Run(() =>
		{
			UM_PurchaseResult result = new UM_PurchaseResult { isSuccess = testPaid, product = product };
			result.Google_PurchaseInfo.developerPayload = payload ?? "";
			if (testPaid)
				result.Google_PurchaseInfo.originalJson = Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object> {
					{ "orderId", "TEST." + ++orders }, { "purchaseState", 0 }, { "productId", product.AndroidId },
					{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString() }, { "purchaseToken", "test-token-" + orders },
					{ "developerPayload", payload ?? "" } });
			if (OnPurchaseFlowFinishedAction != null) OnPurchaseFlowFinishedAction(result);
		});
	}
}

public class AndroidInventory
{
	public List<GoogleProductTemplate> Products
	{
		get
		{
			return UltimateMobileSettings.Instance.products.ConvertAll(p => new GoogleProductTemplate { OriginalJson = "{\"productId\":\"" + p.AndroidId + "\"}" });
		}
	}

	// Nothing is ever bought.
	public List<GooglePurchaseTemplate> Purchases { get { return new List<GooglePurchaseTemplate>(); } }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public AndroidInventory Inventory { get; } = new AndroidInventory();

	public void purchase(string SKU, string DeveloperPayload)
	{
		UM_InAppProduct product = UltimateMobileSettings.Instance.products.Find(p => p.AndroidId == SKU);
		UM_InAppPurchaseManager.Answer(product, DeveloperPayload);
	}
}

public class UM_ImagePickResult
{
	public Texture2D image;
	public bool IsSucceeded { get { return image != null; } }
}

public class UM_Camera : SA_Singleton<UM_Camera>
{
	public event Action<UM_ImagePickResult> OnImagePicked;

	public void GetImageFromGallery()
	{
		NextFrame.Run(() =>
		{
			if (OnImagePicked != null) OnImagePicked(new UM_ImagePickResult { image = new Texture2D(2, 2) });
		});
	}
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;

	public void Connect() { NextFrame.Run(() => { if (OnPlayerConnected != null) OnPlayerConnected(); }); }
	public void Disconnect() { NextFrame.Run(() => { if (OnPlayerDisconnected != null) OnPlayerDisconnected(); }); }
}
