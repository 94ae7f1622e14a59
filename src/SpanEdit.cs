namespace UzTranslit.Office {
	/// <summary>
	/// One span edit: the sheet, row and column it belongs to, with the old and new pieces.
	/// </summary>
	internal sealed class SpanEdit {
		/// <summary>
		/// Sheet, Row and Col locate the cell; Old and New hold its pieces.
		/// </summary>
		public object Sheet;
		public int Row, Col;
		public string[] Old, New;
	}
}
