/*
 * Office COM add-in that detects whether it runs in Word, Excel or PowerPoint, serves the ribbon
 * XML and its callbacks, and routes convert and undo clicks to host-specific adapters.
 * OnConnection must run first: it stores the application object, picks the host and loads the
 * UI-language catalog that labels and messages read. Word conversions go straight to WordAdapter.
 * Excel and PowerPoint conversions fill a Snapshot, which is kept under the document's full name
 * so a later undo for that document can restore it. The same paths are also exposed as
 * string-returning scripting methods.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Runtime.InteropServices;

namespace UzTranslit.Office
{
    [ComVisible(true)]
    [Guid("B1F8F147-98CA-4DF8-8C5D-E2E2D4E4E3A8")]
    [ProgId("UzTranslit.OfficeAddin")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAddin))]
    public sealed class Connect : IAddin, IDTExtensibility2, IRibbonExtensibility
    {
        enum Host { Word, Excel, PowerPoint, Other }

        /// <summary>
        /// Compared with the Word content's End position; above this, an empty selection triggers
        /// the fast-path prompt.
        /// </summary>
        const int LargeDocument = 300000;

        Host host = Host.Other;
        object app;
        /// <summary>
        /// Starts with the 1033 catalog so callbacks have text before OnConnection replaces it with
        /// the UI-language catalog.
        /// </summary>
        Catalog cat = Catalog.Load(1033);
        // one snapshot per document, so several open ones cannot clash
        readonly Dictionary<string, Snapshot> snapshots =
            new Dictionary<string, Snapshot>();

        // ---------------- add-in lifetime

        public void OnConnection(object application, int connectMode, object addInInst, ref Array custom)
        {
            app = application;
            // Stays empty if reading Name throws, which makes the host Other.
            string name = "";
            try { name = ((dynamic)app).Name; }
            catch { }
            // Matched by substring of the application name, with Word tested first.
            host = name.Contains("Word") ? Host.Word
                 : name.Contains("Excel") ? Host.Excel
                 : name.Contains("PowerPoint") ? Host.PowerPoint : Host.Other;
            cat = Catalog.Load(UiLcid());
            // Publishes this object as the add-in's Object, so scripts can reach the scripting
            // methods below.
            try
            {
                ((dynamic)addInInst).Object = this;
            }
            catch { }
        }

        public void OnDisconnection(int removeMode, ref Array custom) { Release(); }
        public void OnAddInsUpdate(ref Array custom) { }
        public void OnStartupComplete(ref Array custom) { }
        public void OnBeginShutdown(ref Array custom) { Release(); }

        void Release()
        {
            // Dropping the snapshots means no undo survives disconnection or shutdown.
            snapshots.Clear();
            app = null;
            // The second collect picks up COM wrappers that only became unreachable after the
            // first round of finalizers ran.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        int UiLcid()
        {
            // Any failure along this chain falls back to 1033.
            try
            {
                // 2 is msoLanguageIDUI
                return ((dynamic)app).LanguageSettings.LanguageID[2];
            }
            catch { return 1033; }
        }

        // ---------------- ribbon

        public string GetCustomUI(string ribbonId)
        {
            // For any other ribbon ID no custom UI is supplied.
            if (ribbonId != "Microsoft.Word.Document" &&
                ribbonId != "Microsoft.Excel.Workbook" &&
                ribbonId != "Microsoft.PowerPoint.Presentation") return null;
            using (Stream s = System.Reflection.Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("customUI.xml"))
            using (var reader = new StreamReader(s))
            {
                string xml = reader.ReadToEnd();
                // Word names its Review tab differently
                return host == Host.Word ? xml.Replace("idMso=\"TabReview\"", "idMso=\"TabReviewWord\"") : xml;
            }
        }

        // the undo button is hidden in Word
        public bool GetVisible(object control)
        {
            // Only controls whose Id starts with uztUndo are hidden, and only in Word; for example
            // uztUndo in Excel stays visible.
            return !Id(control).StartsWith("uztUndo") || host != Host.Word;
        }

        object ribbonUi;
        bool ribbonLoaded;
        int labelCalls;

        /// <summary>
        /// ShowReviewTab needs the stored ribbon object, so it depends on this callback having run
        /// first.
        /// </summary>
        public void OnRibbonLoad(object ribbon) { ribbonLoaded = true; ribbonUi = ribbon; }

        // switches the ribbon to the host's Review tab
        public string ShowReviewTab()
        {
            dynamic r = ribbonUi;
            r.ActivateTabMso(host == Host.Word ? "TabReviewWord" : "TabReview");
            return RibbonState();
        }

        /// <summary>
        /// Diagnostic output such as loaded=True;labels=3.
        /// </summary>
        public string RibbonState() { return "loaded=" + ribbonLoaded + ";labels=" + labelCalls; }

        static string Id(object control) { return ((dynamic)control).Id; }
        static string Tag(object control) { return ((dynamic)control).Tag; }

        public string GetLabel(object control)
        {
            // Counted so RibbonState can show how many label callbacks the ribbon made.
            labelCalls++;
            return cat.Get("ribbon." + Id(control) + ".label");
        }

        /// <summary>
        /// The screentip reuses the label key; only the supertip has its own key.
        /// </summary>
        public string GetScreentip(object control) { return cat.Get("ribbon." + Id(control) + ".label"); }
        public string GetSupertip(object control) { return cat.Get("ribbon." + Id(control) + ".supertip"); }

        /// <summary>
        /// The control's Tag selects the icon, the same tag that carries the conversion mode.
        /// </summary>
        public object GetImage(object control) { return Icons.Picture(Tag(control)); }

        // self-test: every ribbon icon with its size
        public string IconProbe()
        {
            var parts = new List<string>();
            foreach (string tag in new[] { "cyrl", "latn" })
            {
                object pic = Icons.Picture(tag);
                // Each entry reads tag:sizepx:WxHhimetric, or ends in null when no picture loads.
                parts.Add(tag + ":" + Icons.Size() + "px:"
                    + (pic == null ? "null" :
                       (int)((dynamic)pic).Width + "x" + (int)((dynamic)pic).Height + "himetric"));
            }
            return string.Join(";", parts.ToArray());
        }

        /// <summary>
        /// Title used for every prompt, report and warning.
        /// </summary>
        string Caption { get { return cat.Get("ribbon.uztGroup.label"); } }

        public void OnConvert(object control)
        {
            try
            {
                string mode = Tag(control);
                Stats stats;
                if (host == Host.Word)
                {
                    bool yes = false;
                    dynamic word = app;
                    // Only a large document with an empty selection (Start equal to End) prompts;
                    // otherwise yes stays false and the call uses the normal path.
                    if ((int)word.ActiveDocument.Content.End > LargeDocument)
                    {
                        dynamic sel = word.Selection;
                        if ((int)sel.Start == (int)sel.End)
                        {
                            int answer = Ui.Ask(Caption, cat.Get("msg.fast_prompt"));
                            // Any answer other than Cancel or Yes converts without the fast path.
                            if (answer == Ui.Cancel) return;
                            yes = answer == Ui.Yes;
                        }
                    }
                    stats = WordAdapter.Convert(word, Mode.Parse(mode), false, Caption, yes);
                }
                else
                {
                    // PowerPoint always converts the selection; Excel widens the scope only when a
                    // single cell is selected.
                    string scope = "selection";
                    if (host == Host.Excel)
                    {
                        bool asked = false;
                        // If reading the cell count throws, asked stays false and the scope
                        // remains the selection.
                        try { asked = (long)((dynamic)app).Selection.CountLarge == 1; } catch { }
                        if (asked) {
                            int answer = Ui.Ask(Caption, cat.Get("msg.excel_scope"));
                            if (answer == Ui.Cancel) return;
                            // Yes widens to the whole workbook, and any other non-Cancel answer to
                            // the active sheet.
                            scope = answer == Ui.Yes ? "workbook" : "sheet";
                        }
                    }
                    stats = Other(mode, scope);
                }

                // Nothing is reported only when both Edits and XmlInserts are zero; Excel with
                // Edits 0 and XmlInserts 2 reports msg.done_items with n = 0.
                string report = stats.Edits + stats.XmlInserts == 0 ? cat.Get("msg.nothing")
                    : host == Host.Word ? cat.Get("msg.done").Replace("{n}", stats.Paragraphs.ToString())
                    : cat.Get("msg.done_items").Replace("{n}", stats.Edits.ToString());
                if (stats.Skipped > 0) report += " " + cat.Get("msg.skipped").Replace("{n}", stats.Skipped.ToString());
                if (stats.Formulas > 0) report += " " + cat.Get("msg.formulas").Replace("{n}", stats.Formulas.ToString());
                // outside Word the conversion is undone with the add-in's own button
                if (host != Host.Word && stats.Edits > 0)
                    report += " " + cat.Get("msg.own_undo");
                Ui.Done(app, host == Host.PowerPoint, Caption, report);
            }
            catch (UserMessage m) { Ui.Warn(Caption, cat.Get(m.Key)); }
            catch (Exception e) { Ui.Warn(Caption, cat.Get("msg.failed").Replace("{text}", e.Message)); }
        }

        public void OnUndo(object control)
        {
            try
            {
                // A null result means no snapshot exists for the active document; otherwise r[0]
                // counts restored items and r[1] skipped ones.
                int[] r = UndoNow();
                string report = r == null ? cat.Get("msg.undo_nothing")
                    : cat.Get("msg.undo_done").Replace("{n}", r[0].ToString());
                if (r != null && r[1] > 0)
                    report += " " + cat.Get("msg.undo_skipped").Replace("{n}", r[1].ToString());
                Ui.Done(app, host == Host.PowerPoint, Caption, report);
            }
            catch (Exception e) { Ui.Warn(Caption, cat.Get("msg.failed").Replace("{text}", e.Message)); }
        }

        /// <summary>
        /// Produces the snapshot key, which must equal the Doc value that the adapters store in the
        /// Snapshot.
        /// </summary>
        string DocName()
        {
            if (host == Host.Excel)
                return (string)((dynamic)app).ActiveWorkbook.FullName;
            return (string)PowerPointAdapter.Presentation(app).FullName;
        }

        // Excel and PowerPoint
        Stats Other(string mode, string scope)
        {
            // The adapter records original values here as it edits, so a failure part-way can be
            // rolled back.
            Snapshot snap = new Snapshot();
            Stats stats;
            try
            {
                stats =
                      host == Host.Excel ? ExcelAdapter.Convert(app, Mode.Parse(mode), scope, snap)
                    : host == Host.PowerPoint ? PowerPointAdapter.Convert(app, Mode.Parse(mode), scope, snap)
                    : null;
                // An unsupported host lands in the catch, which restores whatever was recorded and
                // rethrows.
                if (stats == null) throw new InvalidOperationException("unsupported host");
            }
            catch { Restore(snap); throw; }
            // An empty snapshot is not kept; a new one replaces the earlier one for the same
            // document, so undo reaches back only to the latest conversion.
            if (snap.Count > 0) snapshots[snap.Doc] = snap;
            return stats;
        }

        int[] Restore(Snapshot snap)
        {
            // Every non-Excel host is routed to the PowerPoint restore.
            return host == Host.Excel ? ExcelAdapter.Restore(app, snap)
                                      : PowerPointAdapter.Restore(snap);
        }

        int[] UndoNow()
        {
            Snapshot snap;
            string key = DocName();
            if (!snapshots.TryGetValue(key, out snap)) return null;
            // Removed before restoring, so a second undo returns null even if this restore throws.
            snapshots.Remove(key);
            return Restore(snap);
        }

        // ---------------- scripting API

        public string Convert(string mode, bool wholeDocument)
        {
            // Scripted Word conversion never prompts; the caller chooses whole-document scope and
            // fast mode is off.
            return Api(() => WordAdapter.Convert(app, Mode.Parse(mode), wholeDocument, Caption, false));
        }

        public string ConvertFast(string mode, bool wholeDocument)
        {
            return Api(() => WordAdapter.Convert(app, Mode.Parse(mode), wholeDocument, Caption, true));
        }

        public string ConvertIn(string mode, string scope)
        {
            return Api(() => Other(mode, scope));
        }

        public string UndoLast()
        {
            int[] r = UndoNow();
            // For example restored=5;skipped=1, or nothing when no snapshot exists.
            return r == null ? "nothing" : "restored=" + r[0] + ";skipped=" + r[1];
        }

        static string Api(Func<Stats> run)
        {
            // A UserMessage becomes an InvalidOperationException carrying its catalog key; other
            // exceptions pass through unchanged.
            try { return run().ToString(); }
            catch (UserMessage m) { throw new InvalidOperationException(m.Key); }
        }

        public string ConvertText(string text, string mode)
        {
            Mode m = Mode.Parse(mode);
            // Converts a plain string without touching any open document.
            return Native.Convert(text, m.To, m.Alphabet);
        }

        public string UiLanguage() { return cat.Lang; }

        /// <summary>
        /// Loads a catalog for the given lcid without replacing the add-in's own catalog.
        /// </summary>
        public string CatalogGet(string context, int lcid) { return Catalog.Load(lcid).Get(context); }

        // self-test: reports which of the given imageMso names can be loaded
        public string ProbeImageMso(string names)
        {
            var found = new List<string>();
            string firstError = null;
            // Names are split on commas without trimming; for A,B where B throws, the result is A
            // | first error B: message, and any later errors are not reported.
            foreach (string n in names.Split(','))
                try
                {
                    if (((dynamic)app).CommandBars.GetImageMso(n, 32, 32) != null) found.Add(n);
                }
                catch (Exception e) { if (firstError == null) firstError = n + ": " + e.Message; }
            return string.Join(",", found.ToArray())
                 + (firstError == null ? "" : " | first error " + firstError);
        }
    }
}
