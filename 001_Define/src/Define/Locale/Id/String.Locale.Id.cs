/*
 * Builds localization keys for mission texts by choosing a format from the mission type and
 * filling in "title" or "con".
 */
using UnityEngine;

namespace Define.Locale.Id
{
    public class Text
    {
		private const int missionTypeCount = 5;

		/// <summary>
		/// Type 7, not an achievement, skips the weekly and daily checks and gives
		/// "mission:vip_{0}_002", which becomes "mission:vip_title_002" for a title. The weekly
		/// check must come before the fallthrough, or type 5 would land on vip_{0}_000.
		/// </summary>
		private static string GetMissionStringFormat(int type, bool isAchievement)
		{
			if(isAchievement)
				return "mission:achive_{0}_" + type.ToString("000");
			
			if(type == 5) // 5 == weekly
				return "mission:weekly_{0}_001";
				
			if(type < missionTypeCount)
				return "mission:daily_{0}_" + type.ToString("000");
				
			return "mission:vip_{0}_" + (type - missionTypeCount).ToString("000");
		}

		public static string GetMissionText(int type, bool isAchievement, bool isTitle)
		{
			return string.Format(GetMissionStringFormat(type, isAchievement), isTitle ? "title" : "con");
		}
    }
}
