/*
 * Builds and reads a dictionary-backed record of identity-provider login data. Each static factory
 * creates an empty account and writes the provider code from NZIdpCode, userId and accessToken. It
 * then adds only that provider's extra keys. The read-only properties read those keys back through
 * GetValueOrDefault and yield null for any key the chosen factory did not write. Both constructors
 * are internal, so outside the assembly the factories are the public way to get an instance.
 */
using System.Collections.Generic;
using Valrinor.Internal;

namespace Valrinor.SDK {

	[System.Serializable]
	public sealed class NZIdpAccount : NZObject<string, object> {

		/// <summary>
		/// These are the dictionary keys the values are stored under, so renaming a string changes
		/// the stored layout. Some properties use different names from their keys; for example,
		/// idpAccessToken reads "accessToken" and idpUserId reads "userId".
		/// </summary>
		private static readonly string keyAccessToken = "accessToken";
		private static readonly string keyUserId = "userId";
		private static readonly string keyIdpCode = "idpCode";

		private static readonly string keyClientId = "clientId";
		private static readonly string keySdkVer = "sdkVer";

		private static readonly string keyServiceUserId = "serviceUserId";
		private static readonly string keyUuid = "uuid";

		private static readonly string keyOculusAppId = "oculusAppId";
		private static readonly string keyOculusAppSecret = "oculusAppSecret";
		private static readonly string keyNonce = "nonce";


		/// <summary>
		/// These are the provider codes the factories write to "idpCode". Device and OpenKakao are
		/// declared here, but no factory below sets them.
		/// </summary>
		public sealed class NZIdpCode
		{
			public static readonly string OpenKakao = "openKakao";
			public static readonly string Kakao1 = "kakao1";
			public static readonly string Kakao2 = "kakao2";
			public static readonly string Google = "google";
			public static readonly string Facebook = "facebook";
			public static readonly string Device = "zd3";
			public static readonly string Oculus = "oculus";
		}

		public string idpAccessToken {
			get {
				// Returns null when the key is absent or the stored value is not a string, because
				// GetValueOrDefault falls back to the default when the direct cast fails.
				return this.GetValueOrDefault(keyAccessToken, (string)null);
			}
		}

		public string idpUserId {
			get {
				return this.GetValueOrDefault(keyUserId, (string)null);
			}
		}

		public string idpCode {
			get {
				return this.GetValueOrDefault(keyIdpCode, (string)null);
			}
		}

		public string clientId {
			get {
				return this.GetValueOrDefault(keyClientId, (string)null);
			}
		}

		public string sdkVer {
			get {
				return this.GetValueOrDefault(keySdkVer, (string)null);
			}
		}

		public string serviceUserId {
			get {
				return this.GetValueOrDefault(keyServiceUserId, (string)null);
			}
		}

		public string uuid {
			get {
				return this.GetValueOrDefault(keyUuid, (string)null);
			}
		}

		/// <summary>
		/// Only CreateOculusAccount sets this, so it is null for every other provider.
		/// </summary>
		public string nonce {
			get {
				return this.GetValueOrDefault(keyNonce, (string)null);
			}
		}

		public string oculusAppId {
			get {
				return this.GetValueOrDefault(keyOculusAppId, (string)null);
			}
		}

		public string oculusAppSecret {
			get {
				return this.GetValueOrDefault(keyOculusAppSecret, (string)null);
			}
		}

		internal NZIdpAccount() {}

		internal NZIdpAccount(Dictionary<string,object> dic) : base(dic) {}

		/// <summary>
		/// Google and Facebook accounts carry just the three common keys. A null argument reads
		/// back as null through the getters.
		/// </summary>
		public static NZIdpAccount CreateGoogleAccount(string userId, string accessToken) {
			using (new Logger()) {
				NZIdpAccount account = new NZIdpAccount();
				account[keyIdpCode] = NZIdpCode.Google;
				account[keyUserId] = userId;
				account[keyAccessToken] = accessToken;

				return account;
			}
		}

		public static NZIdpAccount CreateFacebookAccount(string userId, string accessToken) {
			using (new Logger()) {
				NZIdpAccount account = new NZIdpAccount();
				account[keyIdpCode] = NZIdpCode.Facebook;
				account[keyUserId] = userId;
				account[keyAccessToken] = accessToken;

				return account;
			}
		}

		/// <summary>
		/// Oculus accounts add nonce, oculusAppId and oculusAppSecret on top of the common keys.
		/// </summary>
		public static NZIdpAccount CreateOculusAccount(string userId, string accessToken, string nonce, string appId, string appSecret) {
			using (new Logger()) {
				NZIdpAccount account = new NZIdpAccount();
				account[keyIdpCode] = NZIdpCode.Oculus;
				account[keyUserId] = userId;
				account[keyAccessToken] = accessToken;
				account[keyNonce] = nonce;
				account[keyOculusAppId] = appId;
				account[keyOculusAppSecret] = appSecret;

				return account;
			}
		}

		/// <summary>
		/// Kakao1 adds clientId and sdkVer, while Kakao2 below adds serviceUserId and uuid instead,
		/// so the two Kakao codes share none of their extra keys.
		/// </summary>
		public static NZIdpAccount CreateKakao1Account(string userId, string accessToken, string clientId, string sdkVer) {
			using (new Logger()) {
				NZIdpAccount account = new NZIdpAccount();
				account[keyIdpCode] = NZIdpCode.Kakao1;
				account[keyUserId] = userId;
				account[keyAccessToken] = accessToken;
				account[keyClientId] = clientId;
				account[keySdkVer] = sdkVer;

				return account;
			}
		}

		public static NZIdpAccount CreateKakao2Account(string userId, string accessToken, string serviceUserId, string uuid) {
			using (new Logger()) {
				NZIdpAccount account = new NZIdpAccount();
				account[keyIdpCode] = NZIdpCode.Kakao2;
				account[keyUserId] = userId;
				account[keyAccessToken] = accessToken;
				account[keyServiceUserId] = serviceUserId;
				account[keyUuid] = uuid;

				return account;
			}
		}

	}
}
