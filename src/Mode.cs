using System;

namespace UzTranslit.Office {
	/// <summary>
	/// A translit mode as the add-in speaks it: <c>cyrl</c> is Cyrillic, <c>latn</c> is Latin.
	/// </summary>
	internal struct Mode {
		public uint To;
		public uint Alphabet;
		/// <summary>
		/// Only the exact lowercase strings are accepted; anything else, including null, throws
		/// ArgumentException.
		/// </summary>
		public static Mode Parse(string s) {
			if (s == "cyrl") return new Mode { To = 0, Alphabet = 0 };
			if (s == "latn") return new Mode { To = 1, Alphabet = 2 };
			throw new ArgumentException("mode: " + s);
		}
	}
}
