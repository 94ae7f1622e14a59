/*
 * Opens a document from text, connects a new add-in to the given application and loads its ribbon,
 * so a test gets a ready Connect.
 */
using System;
using System.IO;
using OfficeStubs;
using UzTranslit.Office;

namespace UzTranslit.Tests
{
    // Joins the add-in to a stand-in application as Office does.
    static class Host
    {
        public static Connect Load(OfficeApp app, string file)
        {
            // A null file opens no document, which tests use to reach the no-document refusal.
            if (file != null)
            {
                string path = Path.GetTempFileName();
                File.WriteAllText(path, file);
                app.Load(path);
            }
            var addin = new Connect();
            Array custom = new object[0];
            addin.OnConnection(app, 0, new AddIn(), ref custom);
            addin.OnRibbonLoad(new Ribbon());
            return addin;
        }

        public static RibbonControl Button(string id, string tag = null) { return new RibbonControl { Id = id, Tag = tag }; }

        public static void Contains(string part, string whole) { NUnit.Framework.Assert.IsTrue(whole.Contains(part), whole); }

        /// <summary>
        /// Returns the exception message, or null when the call completes.
        /// </summary>
        public static string Error(Action call)
        {
            try { call(); } catch (Exception e) { return e.Message; }
            return null;
        }
    }
}
