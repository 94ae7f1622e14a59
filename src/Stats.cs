namespace UzTranslit.Office {
    // Counters for one conversion run, for diagnostics.
    sealed class Stats {
        // During the Word pass:
        public int Paragraphs;       // paragraphs examined
        public int Pieces;           // runs converted
        public int Edits;            // runs actually rewritten
        public int Skipped;          // paragraphs skipped
        public int Stories;          // story ranges scanned
        // During the OOXML pass:
        public int XmlParagraphs;    // paragraphs read off the package
        public int XmlInserts;
        public int XmlRefused;
        public int XmlMismatch;
        public int Formulas;
        public int Rich;
        public int Prefixed;
        /// <summary>
        /// Stored as long, so a long run cannot overflow the count.
        /// </summary>
        public long Ms;              // wall-clock for the whole run
        /// <summary>
        /// Starts empty so ToString can test Length; assigning null would make ToString throw.
        /// </summary>
        public string Refused = "";
        public string Error = "";

        public override string ToString() {
            // The refusal details attach to the xml_mismatch field, not xml_refused, and
            // last_error appears only when Error is non-empty. Refused and Error must stay
            // non-null, since Length is read unguarded.
            return "paragraphs=" + Paragraphs + ";pieces=" + Pieces + ";edits=" + Edits
                 + ";skipped=" + Skipped + ";stories=" + Stories + ";xml_paragraphs=" + XmlParagraphs
                 + ";xml_inserts=" + XmlInserts + ";xml_refused=" + XmlRefused
                 + ";xml_mismatch=" + XmlMismatch + (Refused.Length > 0 ? "(" + Refused + ")" : "")
                 + ";formulas=" + Formulas + ";rich=" + Rich + ";prefixed=" + Prefixed + ";ms=" + Ms
                 + (Error.Length > 0 ? ";last_error=" + Error : "");
        }
    }
}
