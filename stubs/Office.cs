// Stand-in for the Office objects that every host shares: the add-in instance, the ribbon and
// its controls, the UI language settings, the command bars' images, and the base of the
// Word, Excel and PowerPoint stand-ins. Not Office: it answers only what the add-in calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace OfficeStubs
{
    /// <summary>The add-in instance Office hands to OnConnection.</summary>
    public class AddIn { public object Object { get; set; } }

    /// <summary>The ribbon handed to the onLoad callback.</summary>
    public class Ribbon
    {
        public string ActiveTab;
        public void ActivateTabMso(string id) { ActiveTab = id; }
    }

    /// <summary>A ribbon control handed to a callback.</summary>
    public class RibbonControl
    {
        public string Id { get; set; }
        public string Tag { get; set; }
    }

    /// <summary>Answers LanguageID[2], the UI language.</summary>
    public class LanguageSettings
    {
        public readonly Dictionary<int, int> LanguageID = new Dictionary<int, int>();
    }

    public class CommandBars
    {
        /// <summary>A blank picture for a name of letters and digits, as for a known name.</summary>
        public object GetImageMso(string name, int width, int height)
        {
            if (name.Length == 0 || !System.Linq.Enumerable.All(name, char.IsLetterOrDigit))
                throw new ArgumentException("Value does not fall within the expected range.");
            return new Bitmap(width, height);
        }
    }

    /// <summary>What every host application has, and what the example host asks of it.</summary>
    public abstract class OfficeApp
    {
        public abstract string Name { get; }
        public LanguageSettings LanguageSettings { get; } = new LanguageSettings();
        public CommandBars CommandBars { get; } = new CommandBars();
        public object StatusBar { get; set; }

        protected OfficeApp(int lcid) { LanguageSettings.LanguageID[2] = lcid; }

        /// <summary>Opens a UTF-8 text file of the host's format.</summary>
        public abstract void Load(string path);
        /// <summary>What a user selects with the mouse.</summary>
        public abstract void Select(string[] words);
        /// <summary>The open document, in the file format.</summary>
        public abstract string Dump();
    }

    /// <summary>Text with bold runs, written with * switching bold on and off.</summary>
    public static class Marked
    {
        public static string Parse(string marked, List<bool> bold)
        {
            var sb = new StringBuilder();
            bool on = false;
            foreach (char c in marked)
                if (c == '*') on = !on;
                else { sb.Append(c); bold.Add(on); }
            return sb.ToString();
        }

        public static string Write(string text, IList<bool> bold)
        {
            var sb = new StringBuilder();
            bool on = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (bold[i] != on) { sb.Append('*'); on = bold[i]; }
                sb.Append(text[i]);
            }
            if (on) sb.Append('*');
            return sb.ToString();
        }
    }
}
