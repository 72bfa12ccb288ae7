// Stand-in for Rhino's host program (Rhino itself, with its window and command line), written for this
// project as its start: it makes the document and the headless Eto platform, loads the plug-in the
// way Rhino does (the PlugIn subclass and every Command subclass, found by reflection in the plug-in
// assembly) and reads Rhino-like lines from standard input. See README.md, "Start".
using System.Collections.Concurrent;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace RhinoHost
{
    static class Program
    {
        const string Usage = @"Lines (a leading _ is optional; layer paths in double quotes; points x,y or x,y,z):
  <command name>                          run a plug-in command, e.g. AIQ_Urban, SampleCommand
  _Layer ""path""                           make a layer (and its parents)
  _Polyline ""layer"" p1 p2 ... [Close]     draw a polyline (Close ends it at p1)
  _Arc ""layer"" start mid end              draw an arc through three points
  _Extrude id height ""layer""              extrude a closed planar curve upwards into a mass
  _Select id... | _Select ""layer""         select objects by id (or id prefix) or all on a layer
  _SelNone                                deselect all
  _Move id dx,dy[,dz]                     move an object (a replace)
  _Delete id                              delete an object
  _List ""layer""                           list a layer's objects with their ids
  _Open file                              read a file of such lines as an opened document
  _CloseWindow                            close the plug-in's window
  _Help, _Exit";

        static readonly BlockingCollection<string> input = new();
        static readonly Dictionary<string, Command> commands = new(StringComparer.OrdinalIgnoreCase);
        static readonly List<Eto.Forms.Window> windows = new(); // forms made while running, until closed
        static RhinoDoc doc;

        static void Main()
        {
            HostHooks.InstallEto();
            Eto.Style.Add<Eto.Forms.Form>(null, f => { windows.Add(f); f.Closed += (s, e) => windows.Remove(f); });
            doc = HostHooks.NewDocument("Untitled");
            HostHooks.DialogAnswer = title =>
            {
                Console.Write($"[{title}] answer (empty line cancels): ");
                var answer = input.TryTake(out var l, Timeout.Infinite) ? l.Trim() : null;
                if (Console.IsInputRedirected) Console.WriteLine(answer);
                return answer;
            };
            LoadPlugIn(Path.Combine(AppContext.BaseDirectory, "QuaveNex.RhinoAddin.dll"));

            new Thread(() =>
            {
                for (string l; (l = Console.ReadLine()) != null;) input.Add(l);
                input.CompleteAdding();
            }) { IsBackground = true }.Start();

            // The host's loop: a line when there is one, then the UI-thread work and Idle; after the
            // end of input it keeps serving until killed or _Exit.
            while (true)
            {
                if (input.TryTake(out var line, 50))
                {
                    if (Console.IsInputRedirected) Console.WriteLine($"Command: {line}"); // as Rhino's command history shows it
                    if (!Run(line)) return;
                }
                else if (input.IsCompleted) Thread.Sleep(50);
                HostHooks.RunIdle();
            }
        }

        static void LoadPlugIn(string file)
        {
            var types = Assembly.LoadFrom(file).GetTypes().Where(t => !t.IsAbstract).ToList();
            foreach (var t in types.Where(t => t.IsSubclassOf(typeof(PlugIn))))
            {
                var ok = HostHooks.LoadPlugIn((PlugIn)Activator.CreateInstance(t), out var error);
                Console.WriteLine(ok ? $"Plug-in {t.Name} loaded." : $"Plug-in {t.Name} failed to load: {error}");
                if (!ok) return;
            }
            foreach (var c in types.Where(t => t.IsSubclassOf(typeof(Command))).Select(t => (Command)Activator.CreateInstance(t)))
                commands[c.EnglishName] = c;
            Console.WriteLine($"Commands: {string.Join(", ", commands.Keys)}. _Help lists the other lines.");
        }

        /// <summary>Runs one input line; false on _Exit.</summary>
        static bool Run(string line)
        {
            var a = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            if (a.Length == 0 || a[0].StartsWith('#')) return true;
            var verb = a[0].TrimStart('_').ToLowerInvariant();
            try
            {
                if (commands.TryGetValue(verb, out var command) || commands.TryGetValue(a[0], out command))
                {
                    Console.WriteLine($"{command.EnglishName}: {HostHooks.RunCommand(command, doc)}");
                    return true;
                }
                switch (verb)
                {
                    case "exit": return false;
                    case "help": Console.WriteLine(Usage); break;
                    // Makes the layer with its parents at once, where Rhino's _Layer opens the
                    // layer panel.
                    case "layer": Console.WriteLine($"Layer {a[1]} (index {Layer(a[1])})"); break;
                    case "polyline":
                        var pts = a.Skip(2).Where(s => !s.Equals("close", StringComparison.OrdinalIgnoreCase)).Select(Pt).ToList();
                        if (pts.Count != a.Length - 2) pts.Add(pts[0]);
                        Add(new PolylineCurve(pts), a[1]);
                        break;
                    case "arc": Add(new Arc(Pt(a[2]), Pt(a[3]), Pt(a[4])).ToNurbsCurve(), a[1]); break;
                    // Extrudes straight up along world Z from the curve's start point by the given
                    // height, all in one line; Rhino's own extrusion commands ask interactively
                    // for curves, direction and distance.
                    case "extrude":
                        var crv = Find(a[1]).Geometry as Curve;
                        var mass = crv is { IsClosed: true } ? Extrusion.Create(crv, new Plane(crv.PointAtStart, Vector3d.ZAxis), Num(a[2]), true) : null;
                        if (mass == null) Console.WriteLine("Not a closed planar curve.");
                        else Add(mass, a[3]);
                        break;
                    case "select":
                        var layer = doc.Layers.FindByFullPath(a[1], -1);
                        var picked = layer >= 0 && a.Length == 2 ? doc.Objects.Where(o => o.Attributes.LayerIndex == layer) : a.Skip(1).Select(Find);
                        Console.WriteLine($"{picked.Count(o => HostHooks.Select(o, true))} selected.");
                        break;
                    case "selnone": HostHooks.DeselectAll(doc); break;
                    // Moves the object named by id at once; Rhino's _Move works on selected
                    // objects and asks for base and target points.
                    case "move": var d = Pt(a[2]); HostHooks.Move(Find(a[1]), new Vector3d(d.X, d.Y, d.Z)); break;
                    // Takes an id here, where Rhino's _Delete deletes the selected objects.
                    case "delete": Console.WriteLine(doc.Objects.Delete(Find(a[1]), false, false) ? "Deleted." : "Not deleted (locked layer?)."); break;
                    case "list":
                        var index = doc.Layers.FindByFullPath(a[1], -1);
                        foreach (var o in doc.Objects.Where(o => o.Attributes.LayerIndex == index))
                            Console.WriteLine($"{o.Id} {o.ObjectType}");
                        break;
                    // Runs each line of a text file of these commands as the opened document,
                    // where Rhino's _Open reads a .3dm model file.
                    case "open":
                        HostHooks.OpenDocument(() =>
                        {
                            foreach (var l in File.ReadAllLines(a[1])) Run(l);
                        });
                        Console.WriteLine($"Opened {a[1]}.");
                        break;
                    case "closewindow":
                        if (windows.LastOrDefault(f => f != Rhino.UI.RhinoEtoApp.MainWindow) is { } w) w.Close(); // the plug-in's, not Rhino's own
                        else Console.WriteLine("No plug-in window is open.");
                        break;
                    default: Console.WriteLine($"Unknown command: {a[0]} (_Help lists them)"); break;
                }
            }
            catch (Exception e) // a wrong line is reported, and so is a fault of the plug-in's event handlers
            {
                Console.WriteLine(e is IndexOutOfRangeException or FormatException or ArgumentException or IOException
                    ? $"{a[0]}: {e.Message} (_Help lists the syntax)" : e.ToString());
            }
            return true;
        }

        static int Layer(string path) => doc.Layers.AddPath(path, Color.Black);

        static void Add(GeometryBase g, string layer) =>
            Console.WriteLine(doc.Objects.Add(g, new ObjectAttributes { LayerIndex = Layer(layer) }));

        static RhinoObject Find(string id) =>
            doc.Objects.FirstOrDefault(o => o.Id.ToString().StartsWith(id, StringComparison.OrdinalIgnoreCase))
            ?? throw new ArgumentException($"no object {id}");

        static double Num(string s) => double.Parse(s, CultureInfo.InvariantCulture);

        static Point3d Pt(string s)
        {
            var c = s.Split(',').Select(Num).ToArray();
            return new Point3d(c[0], c[1], c.Length > 2 ? c[2] : 0);
        }
    }
}
