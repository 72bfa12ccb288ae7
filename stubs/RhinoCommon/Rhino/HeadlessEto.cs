// Stand-in for the Eto platform Rhino supplies (Rhino is the host and no registry serves an Eto
// platform): a headless one written for this project. One DispatchProxy serves every handler Eto
// asks for: it keeps the values set and returns them, and does the few things that have an effect.
using System.Reflection;
using Eto;
using Eto.Forms;

namespace Rhino.UI
{
    internal class HeadlessPlatform : Platform
    {
        public override string ID => "Headless";

        internal static void Install()
        {
            if (Application.Instance != null) return;
            var p = new HeadlessPlatform();
            foreach (var t in new[] { typeof(Application.IHandler), typeof(Form.IHandler), typeof(Panel.IHandler), typeof(TableLayout.IHandler),
                typeof(WebView.IHandler), typeof(MessageBox.IHandler), typeof(SelectFolderDialog.IHandler) })
                p.Add(t, () => DispatchProxy.Create(t, typeof(HeadlessHandler)));
            new Application(p);
        }
    }

    internal class HeadlessHandler : DispatchProxy
    {
        readonly Dictionary<string, object> values = new();
        object Get(string name) => values.GetValueOrDefault(name);

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var n = method.Name;
            if (n.StartsWith("set_") && args.Length == 1) { values[n[4..]] = args[0]; return null; }
            switch (n)
            {
                case "get_RecurseToChildren": return true;
                case "get_VisualControls": return (Get("Widget") as Container)?.Controls ?? Enumerable.Empty<Control>();
                case "ShowDialog" when method.DeclaringType == typeof(MessageBox.IHandler):
                    Console.WriteLine($"[{Get("Caption")}] {Get("Text")}");
                    return DialogResult.Ok;
                case "ShowDialog": // a folder dialog: the host answers, an empty answer cancels
                    var dir = HostHooks.DialogAnswer?.Invoke((string)Get("Title"));
                    if (string.IsNullOrEmpty(dir)) return DialogResult.Cancel;
                    values["Directory"] = dir;
                    return DialogResult.Ok;
                case "Close": // Window.Close only calls this: raise Closing, then Closed unless cancelled
                    var w = (Window)Get("Widget");
                    var cb = (Window.ICallback)((ICallbackSource)w).Callback;
                    var e = new System.ComponentModel.CancelEventArgs();
                    cb.OnClosing(w, e);
                    if (!e.Cancel) cb.OnClosed(w, EventArgs.Empty);
                    return null;
                case "Invoke":
                case "AsyncInvoke":
                    ((Action)args[0])();
                    return null;
            }
            if (n.StartsWith("get_") && values.TryGetValue(n[4..], out var v)) return v;
            var r = method.ReturnType;
            return r.IsValueType && r != typeof(void) ? Activator.CreateInstance(r) : null;
        }
    }
}
