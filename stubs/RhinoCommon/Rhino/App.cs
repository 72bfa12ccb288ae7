// Stand-in for Rhino (RhinoCommon, Rhino.UI): the application (idle event, UI-thread queue, command
// line), commands, plug-ins and dialogs, written for this project, plus HostHooks: what the start
// program (stubs/RhinoHost) does in place of Rhino's own window and command line.
using System.Collections.Concurrent;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino
{
    public static class RhinoApp
    {
        internal static readonly ConcurrentQueue<Action> Queue = new();
        internal static Thread UiThread; // the host loop's thread, once the loop runs

        public static event EventHandler Idle;
        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>Queued for the host's loop when called off its thread; run at once otherwise or when no loop runs.</summary>
        public static void InvokeOnUiThread(Delegate method, params object[] args)
        {
            Action run = method as Action ?? (() => method.DynamicInvoke(args));
            if (UiThread == null || UiThread == Thread.CurrentThread) run();
            else Queue.Enqueue(run);
        }

        public static void WriteLine(string message) => Console.WriteLine(message);
    }

    /// <summary>
    /// The host's hooks (used by the start program, stubs/RhinoHost, and by tests): they stand for
    /// Rhino's own window, event loop, command line and mouse. Not part of RhinoCommon.
    /// </summary>
    public static class HostHooks
    {
        /// <summary>A new empty document (layer "Default"), made RhinoDoc.ActiveDoc.</summary>
        public static RhinoDoc NewDocument(string name) => new RhinoDoc(name);

        /// <summary>Installs the headless Eto platform once (an Eto Application on it); also done by every new document.</summary>
        public static void InstallEto() => UI.HeadlessPlatform.Install();

        /// <summary>The answer of a file or folder dialog, asked with the dialog's title; null or empty cancels.</summary>
        public static Func<string, string> DialogAnswer { get; set; }

        /// <summary>
        /// One pass of the host's loop: the calling thread becomes the UI thread, queued UI-thread
        /// work runs, then RhinoApp.Idle is raised. Failures are printed, as Rhino reports them.
        /// </summary>
        public static void RunIdle()
        {
            RhinoApp.UiThread = Thread.CurrentThread;
            while (RhinoApp.Queue.TryDequeue(out var work)) Try(work);
            Try(RhinoApp.RaiseIdle);
        }

        static void Try(Action a)
        {
            try { a(); }
            catch (Exception e) { Console.WriteLine(e); }
        }

        /// <summary>Raises BeginOpenDocument, runs the reading of the file, then raises EndOpenDocument.</summary>
        public static void OpenDocument(Action readFile)
        {
            RhinoDoc.ActiveDoc.OnOpen(false);
            readFile();
            RhinoDoc.ActiveDoc.OnOpen(true);
        }

        /// <summary>Selects or deselects an object (raising Select/DeselectObjects); false for an object on a locked layer.</summary>
        public static bool Select(RhinoObject obj, bool on) => obj.Doc.Objects.Select(obj, on);

        /// <summary>Clears the selection, raising DeselectAllObjects when something was selected.</summary>
        public static void DeselectAll(RhinoDoc doc) => doc.Objects.DeselectAll();

        /// <summary>Gives the object new geometry (a move or edit): raises Replace, Delete of the old and Add of the new object.</summary>
        public static void Replace(RhinoObject obj, GeometryBase geometry) => obj.Doc.Objects.Replace(obj, geometry);

        /// <summary>Moves the object by the offset: a replace with moved geometry.</summary>
        public static void Move(RhinoObject obj, Vector3d offset)
        {
            var g = obj.Geometry.Dup();
            foreach (var l in g.PointLists())
                for (int i = 0; i < l.Count; i++) l[i] = l[i].Add(offset);
            Replace(obj, g);
        }

        /// <summary>Loads a plug-in as Rhino does (OnLoad); false with the plug-in's message when it refuses.</summary>
        public static bool LoadPlugIn(PlugIn plugIn, out string errorMessage) => plugIn.Load(out errorMessage);

        /// <summary>Runs a command on a document as the command line does.</summary>
        public static Result RunCommand(Command command, RhinoDoc doc) => command.Run(doc);
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Failure }

    public enum RunMode { Interactive }

    public abstract class Command
    {
        protected Command() { }
        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success }

    public abstract class PlugIn
    {
        protected PlugIn() { }
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
        internal bool Load(out string errorMessage)
        {
            errorMessage = "";
            return OnLoad(ref errorMessage) == LoadReturnCode.Success;
        }
    }
}

namespace Rhino.Input
{
    /// <summary>Placeholder: the code imports Rhino.Input without naming any of its types.</summary>
    public enum GetResult { Nothing }
}

namespace Rhino.UI
{
    public class OpenFileDialog
    {
        public OpenFileDialog() { }
        public string Filter { get; set; }
        public string Title { get; set; }
        public string FileName { get; private set; }

        /// <summary>The host answers; an empty answer cancels.</summary>
        public bool ShowOpenDialog()
        {
            FileName = HostHooks.DialogAnswer?.Invoke(Title);
            return !string.IsNullOrEmpty(FileName);
        }
    }

    public static class RhinoEtoApp
    {
        static Eto.Forms.Window main;
        /// <summary>Rhino's main window, a form of the headless platform.</summary>
        public static Eto.Forms.Window MainWindow
        {
            get
            {
                HeadlessPlatform.Install();
                return main ??= new Eto.Forms.Form { Title = "Rhino" };
            }
        }
    }
}
