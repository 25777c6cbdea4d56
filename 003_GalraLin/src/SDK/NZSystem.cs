/*
 * Exposes device and network details as read-only static properties. Each property reads
 * NZSystemInternal.instance on every access and nothing is cached here, so a call returns whatever
 * the internal singleton holds at that moment.
 */
using GalraLin.SDK;
using GalraLin.Internal;

namespace GalraLin.SDK
{
	public sealed class NZSystem
	{
		#region Native
		public static string deviceId
		{
			get
			{
				return NZSystemInternal.instance.deviceId;
			}
		}

		public static string networkType
		{
			get
			{
				return NZSystemInternal.instance.networkType;
			}
		}

		public static string countryCode
		{
			get
			{
				return NZSystemInternal.instance.countryCode;
			}
		}

		public static string languageCode
		{
			get
			{
				return NZSystemInternal.instance.languageCode;
			}
		}

		public static string deviceModel
		{
			get
			{
				return NZSystemInternal.instance.deviceModel;
			}
		}

		/// <summary>
		/// Tags this property with the response id "networkConnected".
		/// </summary>
		[ResponseId("networkConnected")]
		public static bool isNetworkConnected
		{
			get
			{
				return NZSystemInternal.instance.isNetworkConnected;
			}
		}

		// A desktop player has no advertising id: it is empty, as the engine gives it there.
		public static string advertisingId
		{
			get
			{
				return string.Empty;
			}
		}
		#endregion // Native
	}
}
