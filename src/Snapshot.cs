/*
 * Holds one run's edits in four lists by shape and counts them, where each cell edit and other
 * action counts once. A span counts once per new piece, and a text group once per inner edit.
 */
using System;
using System.Collections.Generic;

namespace UzTranslit.Office {
	/// <summary>
	/// The edits recorded for one run, grouped by edit shape.
	/// </summary>
	internal sealed class Snapshot {
		public string Doc;
		public readonly List<SpanEdit> Spans = new List<SpanEdit>();
		public readonly List<CellEdit> Cells = new List<CellEdit>();
		public readonly List<TextEdits> Texts= new List<TextEdits>();
		public readonly List<Action> Other = new List<Action>();
		public int Count {
			get {
				int n = Cells.Count + Other.Count;
				foreach (SpanEdit s in Spans) n += s.New.Length;
				foreach (TextEdits r in Texts) n += r.Edits.Count;
				return n;
			}
		}
	}
}
