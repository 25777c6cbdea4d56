/*
 * Keeps only an obsolete nested table of identity-provider code strings. Its seven values are the
 * same as those in NZIdpAccount.NZIdpCode.
 */
using UnityEngine;
using Valrinor.Internal;

namespace Valrinor.SDK {
	[System.Obsolete]
	public sealed class NZAccount : NZObject<string, object> {

		[System.Obsolete]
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
	}
}
