using System;
using System.Collections.Generic;

namespace UzTranslit.Office {
	/// <summary>
	/// One cell edit: the cell, a reader for its current text, the old and new text and its runs.
	/// </summary>
	internal sealed class CellEdit {
		public dynamic Cell;
		/// <summary>
		/// Read fetches the cell's current text when called, which may differ from Old or New.
		/// </summary>
		public Func<string> Read;
		public string Old, New;
		public List<object[]> Runs;
	}
}
