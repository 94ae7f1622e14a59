using System;

namespace UzTranslit.Office {
	/// <summary>
	/// Carries a message key out of an action.
	/// </summary>
	internal sealed class UserMessage : Exception {
		public readonly string Key;
		/// <summary>
		/// The key doubles as the exception message, so a catch-all handler still shows it.
		/// </summary>
		public UserMessage(string key) : base(key) { Key = key; }
	}
}
