/*
 * Extends NZResult with a typed "content" entry, which AsJson can leave out of its output.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Valrinor.SDK {
	[System.Serializable]
	public sealed class NZResult<T> : NZResult {
		private static readonly string keyContent = "content"; 

		public T content {
			get {
				// Enum content is unboxed directly instead of matched by name, so it must already
				// be stored as a T.
				if ( typeof(T).IsEnum ) return (T)this[keyContent];
				return this.GetValueOrDefault(keyContent, default(T));
			}
			internal set {
				this[keyContent] = value;
			}
		}

		internal NZResult() {}

		internal NZResult(int code, string description) {
			this.code = code;
			this.description = description;
		}

		internal NZResult(Dictionary<string,object> dic) : base(dic) {}

		public override string AsJson(bool detailed = true) {
			if ( detailed ) return base.AsJson(detailed);
			// Copies the dictionary before removing "content", so this result keeps its own
			// content. The copy is serialized as a plain NZResult with detailed output.
			Dictionary<string,object> cloned = new Dictionary<string, object>(this.AsDictionary());
			cloned.Remove("content");
			return new NZResult(cloned).AsJson(true);
		}
	}
}
