/*
 * Shows warnings, yes/no/cancel questions and completion notes as native message boxes owned by
 * the foreground window. A completion note can instead go to the host's status bar.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace UzTranslit.Office {
	/// <summary>
	/// User-facing messages, shown as native message boxes owned by the foreground window.
	/// </summary>
	internal static class Ui {
		public const int Yes = 6, No = 7, Cancel = 2;
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		static extern int MessageBoxW(IntPtr hwnd, string text, string caption, uint type);
		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();
		public static void Warn(string caption, string text) {
			MessageBoxW(GetForegroundWindow(), text, caption, 0x30);
		}
		/// <summary>
		/// Returns the code of the button pressed, which callers match against Yes, No or Cancel.
		/// </summary>
		public static int Ask(string caption, string text) {
			return MessageBoxW(GetForegroundWindow(), text, caption, 0x23);
		}
		public static void Done(object app, bool box, string caption, string text) {
			if (box) { MessageBoxW(GetForegroundWindow(), text, caption, 0x40); return; }
			try { ((dynamic)app).StatusBar = text; } catch { return; }
			if (!((string)((dynamic)app).Name).Contains("Excel"))
				return;
			// Excel hosts only: the timer stops and disposes itself on its first tick, so the note
			// is cleared once after eight seconds.
			Timer t = new Timer { Interval = 8000 }; t.Tick += delegate {
				t.Stop(); t.Dispose();
				try { ((dynamic)app).StatusBar = false; } catch { }
			};
			t.Start();
		}
	}
}
