/*
 * Declares an attribute that tags a member with a settable string id.
 */
using System;

namespace GalraLin.SDK
{
    public class ResponseIdAttribute : Attribute
	{
		public string id { get; set; }
		public ResponseIdAttribute(string id)
		{
			this.id = id;
		}
	}
}
