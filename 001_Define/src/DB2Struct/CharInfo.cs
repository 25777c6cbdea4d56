/*
 * Builds a fixed snapshot of one character from a JSON node; the constructor copies seven
 * "character…" values and nothing changes them afterwards.
 */
using System;
using UnityEngine;
using SimpleJSON;

namespace DB2Struct
{
	public struct CharInfo
	{
		public readonly  long 		Id;
		public readonly  float 		ExpBar;
        public readonly  string     Name;
        public readonly  string     Thumb;
        public readonly  int        Level;
        public readonly  int        VipTier;
        public readonly  int   ActivityTime;

		public CharInfo(JSONNode node)
		{
			// The id goes through Convert.ToInt64 on the string value, so a non-numeric id throws
			// a FormatException.
			Id				= Convert.ToInt64(node["characterID"].Value);
            Name            = node["characterName"].Value;	
            Thumb           = node["characterThumb"].Value;		
            Level			= node["characterLevel"].AsInt;	
            VipTier         = node["characterVipTier"].AsInt;
            ActivityTime    = node["characterActivityTime"].AsInt; 
			ExpBar			= node["characterExpBar"].AsFloat;
        }
    }
}
