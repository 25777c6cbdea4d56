/*
 * Test hooks that set default or per-URI replies on InterfaceBrokerDummy. A one-slot semaphore
 * makes a second setter wait until safeRelease frees the slot.
 */
using System.Threading;
using Valrinor.Internal;
using Valrinor.SDK.Internal;
using UnityEngine;

namespace Valrinor.SDK {
	internal sealed class TestEnv {
		public static Semaphore sync = new Semaphore(1,1);
		public static bool enabled = false;
		public static string dummyResponse {
			get {
				return InterfaceBrokerDummy.dummyResponse;
			}
			set {
				// Waits up to one second for the slot. On timeout it only logs an error, and the
				// value is still written.
				if ( !sync.WaitOne(1000) ) {
					Debug.LogError("TestEnv::sync::waitOne failed");
				}
				InterfaceBrokerDummy.dummyResponse = value;
			}
		}

		public static void defineResponse(string uri, string response) {
			InterfaceBrokerDummy.predefinedResponses[uri] = response;
		}


		public static void safeRelease() {
			try {
				// Releasing a slot that is already free throws SemaphoreFullException, which is
				// ignored, so a release without a prior set has no effect.
				sync.Release();
			}
			catch (SemaphoreFullException) {
			}
		}

		public static void restoreDefault() {
			InterfaceBrokerDummy.dummyResponse = "[200, \"Success\", {}]";
		}
	}
}
