using System.Collections.Generic;
using System;

using GalraLin.Internal;
using GalraLin.Common;

namespace GalraLin.SDK
{

/// <summary>
/// Setting push notification allowance per each of target options.
/// </summary>
public class NZPush
{
	private static Dictionary<string, bool> states = new Dictionary<string, bool>();

	/// <summary>
	/// Determines whether the given kind of pushOption is enabled.
	/// </summary>
	/// <param name="pushOption">the target of option list.</param>
	/// <returns>
	///   <c>true</c> if is on the option; otherwise, <c>false</c>.
	/// </returns>
	[ResponseId("enable")]
	public static bool IsEnablePush(string pushOption)
	{
		if (!states.ContainsKey(pushOption)) return false;

		return states[pushOption];
	}

	/// <summary>
	/// Enables or disables the push for the given option.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> then enable, if set to <c>false</c> disable.</param>
	/// <param name="callback">callback handler. usualy implemented as lambda.</param>
	public static void EnablePush(string pushOption, bool enable, Action<NZResult> callback)
	{
		states[pushOption] = enable;

		callback?.Invoke(new NZResult(NZResult.Code.Success));
	}

}
}
