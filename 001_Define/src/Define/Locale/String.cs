/*
 * Maps a leaderboard rank to a localized ordinal text. 0 gives an empty string, 1 to 3 get their
 * own keys, and any other rank, negatives included, gets the shared "etc" text.
 */
using UnityEngine;

namespace Define.Locale
{
    public struct String
    {
		public static string GetOrdinalDesinence(int rank)
		{
			switch(rank)
			{
			case 0:
				return string.Empty;
				
			case 1:
				return ISingleton<LanguageTable>.Inst.Get("leaderboard:first");
				
			case 2:
				return ISingleton<LanguageTable>.Inst.Get("leaderboard:second");
				
			case 3:
				return ISingleton<LanguageTable>.Inst.Get("leaderboard:third");
				
			default:
				return ISingleton<LanguageTable>.Inst.Get("leaderboard:etc");
			}
		}
    }
}
