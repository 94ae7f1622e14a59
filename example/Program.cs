// The example host: plays Office's part for the add-in over the stand-ins in stubs/. It loads
// the add-in as Office does, shows its ribbon through the callbacks the ribbon XML names, carries
// out the commands of its command line, and prints the document and the status bar.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using OfficeStubs;
using UzTranslit.Office;

static class Program
{
    static int Main(string[] args)
    {
        Console.OutputEncoding = new UTF8Encoding(false);
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: UzTranslit.Host.exe word|excel|powerpoint[:LCID] FILE [COMMAND ...]");
            return 2;
        }
        string[] host = args[0].Split(':');
        int lcid = host.Length > 1 ? int.Parse(host[1]) : 1033;
        OfficeApp app = host[0] == "word" ? new WordApplication(lcid)
                      : host[0] == "excel" ? new ExcelApplication(lcid)
                      : host[0] == "powerpoint" ? (OfficeApp)new PowerPointApplication(lcid) : null;
        if (app == null) { Console.Error.WriteLine("unknown host: " + host[0]); return 2; }
        app.Load(args[1]);

        var addin = new Connect();
        Array custom = new object[0];
        addin.OnConnection(app, 0, new AddIn(), ref custom);
        string ribbonId = host[0] == "word" ? "Microsoft.Word.Document"
                        : host[0] == "excel" ? "Microsoft.Excel.Workbook" : "Microsoft.PowerPoint.Presentation";
        XElement ui = XElement.Parse(addin.GetCustomUI(ribbonId));
        Call(addin, ui, "onLoad", new Ribbon());
        foreach (XElement tab in ui.Descendants(ui.Name.Namespace + "tab"))
        {
            Console.WriteLine("ribbon tab " + (string)tab.Attribute("idMso"));
            foreach (XElement control in tab.Descendants().Where(e => e.Attribute("id") != null))
            {
                object visible = Call(addin, control, "getVisible", Control(control)) ?? true;
                Console.WriteLine("  " + control.Name.LocalName + " " + (string)control.Attribute("id") + ": "
                    + Call(addin, control, "getLabel", Control(control)) + ((bool)visible ? "" : " (hidden)"));
            }
        }

        for (int i = 2; i < args.Length; )
        {
            string command = args[i++];
            XElement clicked = ui.Descendants().FirstOrDefault(e => (string)e.Attribute("id") == command);
            MethodInfo method = typeof(IAddin).GetMethod(command);
            if (clicked != null)
            {
                Console.WriteLine("> click " + command);
                Call(addin, clicked, "onAction", Control(clicked));
            }
            else if (command == "select")
            {
                // word FROM TO; excel A1, A1:C3 or shape N; powerpoint slide N, shape S N or text S N
                int n = host[0] == "word" ? 2 : host[0] == "excel" ? (args[i] == "shape" ? 2 : 1)
                      : args[i] == "slide" ? 2 : 3;
                string[] words = args.Skip(i).Take(n).ToArray();
                i += n;
                Console.WriteLine("> select " + string.Join(" ", words));
                app.Select(words);
            }
            else if (method != null)
            {
                ParameterInfo[] ps = method.GetParameters();
                object[] values = ps.Select((p, k) => System.Convert.ChangeType(args[i + k], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                i += ps.Length;
                Console.WriteLine("> " + command + string.Concat(values.Select(v => " " + v)));
                try
                {
                    object result = method.Invoke(addin, values);
                    if (method.ReturnType != typeof(void)) Console.WriteLine(result ?? "null");
                }
                catch (TargetInvocationException e) { Console.WriteLine(e.InnerException.Message); }
            }
            else { Console.Error.WriteLine("unknown command: " + command); return 2; }
        }

        Console.WriteLine("--- document");
        Console.WriteLine(app.Dump());
        Console.WriteLine("--- status bar: " + app.StatusBar);
        // Office unloads the add-in when it closes: shutdown, then disconnection (0: host shutdown).
        Console.WriteLine("> unload");
        addin.OnBeginShutdown(ref custom);
        addin.OnDisconnection(0, ref custom);
        return 0;
    }

    static RibbonControl Control(XElement e)
    {
        return new RibbonControl { Id = (string)e.Attribute("id"), Tag = (string)e.Attribute("tag") };
    }

    // Calls the callback that the XML names in an attribute, by its name, as Office does.
    static object Call(Connect addin, XElement e, string attribute, object argument)
    {
        string name = (string)e.Attribute(attribute);
        return name == null ? null : addin.GetType().GetMethod(name).Invoke(addin, new[] { argument });
    }
}
