// Stand-in for Rhino (RhinoCommon): the document (layers, objects, selection, views) and the static
// events Rhino raises, as plain data written for this project.
using System.Collections.Specialized;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class DocumentOpenEventArgs : EventArgs
    {
        internal DocumentOpenEventArgs() { }
    }

    public static class RhinoMath
    {
        public const int UnsetIntIndex = -2147483647; // as in Rhino: not -1
    }

    public class RhinoDoc
    {
        static RhinoDoc active;
        /// <summary>The document in use; Rhino always has one, so an untitled one is made on first use.</summary>
        public static RhinoDoc ActiveDoc => active ??= new RhinoDoc(null);

        internal RhinoDoc(string name)
        {
            UI.HeadlessPlatform.Install(); // Rhino supplies Eto's platform
            Name = name;
            Layers = new LayerTable(this);
            Layers.AddPath("Default", Color.Black);
            Objects = new ObjectTable(this);
            active = this;
        }

        public string Name { get; }
        public LayerTable Layers { get; }
        public ObjectTable Objects { get; }
        public ViewTable Views { get; } = new ViewTable();

        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;

        internal void OnAdd(RhinoObject o) => AddRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnDelete(RhinoObject o) => DeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnReplace(RhinoObject n) => ReplaceRhinoObject?.Invoke(this, new RhinoReplaceObjectEventArgs(n));
        internal void OnSelect(RhinoObject o, bool on) => (on ? SelectObjects : DeselectObjects)?.Invoke(this, new RhinoObjectSelectionEventArgs(o));
        internal void OnDeselectAll() => DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs());
        internal void OnOpen(bool end) => (end ? EndOpenDocument : BeginOpenDocument)?.Invoke(this, new DocumentOpenEventArgs());
    }
}

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType { Curve = 4, Surface = 8, Brep = 16, Mesh = 32, Extrusion = 1 << 30 }

    public enum ObjectColorSource { ColorFromLayer, ColorFromObject }

    public class ObjectAttributes
    {
        NameValueCollection strings = new();
        public ObjectAttributes() { }
        public int LayerIndex { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; }
        public bool SetUserString(string key, string value) { strings[key] = value; return true; }
        public NameValueCollection GetUserStrings() => new NameValueCollection(strings);
        internal ObjectAttributes Dup() { var a = (ObjectAttributes)MemberwiseClone(); a.strings = GetUserStrings(); return a; }
    }

    public class RhinoObject
    {
        internal RhinoDoc Doc;
        internal bool Selected;
        internal RhinoObject() { }
        public Guid Id { get; internal set; }
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
        public ObjectType ObjectType => Geometry.Kind;
        /// <summary>The attributes are held live, so their changes are already in the document.</summary>
        public bool CommitChanges() => true;
        internal bool Locked => Doc.Layers[Attributes.LayerIndex].Locked;
    }

    public class Layer
    {
        internal LayerTable T;
        internal int Parent = -1;
        internal Layer() { }
        public string Name { get; internal set; }
        public string FullPath => Parent < 0 ? Name : T[Parent].FullPath + "::" + Name;
        public Color Color { get; set; }
        public bool IsLocked { get; set; }
        public int Index { get; internal set; }
        public bool IsDeleted { get; internal set; }
        /// <summary>Locked itself or through a locked parent.</summary>
        internal bool Locked => IsLocked || (Parent >= 0 && T[Parent].Locked);
        internal bool Under(Layer a) => Parent >= 0 && (Parent == a.Index || T[Parent].Under(a));
        public Layer[] GetChildren() => GetChildren(false);
        /// <summary>Direct children, or all descendants; null when there are none.</summary>
        public Layer[] GetChildren(bool allChildren)
        {
            var c = T.L.Where(l => !l.IsDeleted && (allChildren ? l.Under(this) : l.Parent == Index)).ToArray();
            return c.Length == 0 ? null : c;
        }
    }

    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject o) => TheObject = o;
        public RhinoObject TheObject { get; }
    }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        internal RhinoReplaceObjectEventArgs(RhinoObject o) => NewRhinoObject = o;
        public RhinoObject NewRhinoObject { get; }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(params RhinoObject[] o) => RhinoObjects = o;
        public RhinoObject[] RhinoObjects { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs() { }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class LayerTable
    {
        internal List<Layer> L = new();
        readonly RhinoDoc doc;
        internal LayerTable(RhinoDoc d) => doc = d;
        public Layer this[int index] => L[index];
        public Layer FindIndex(int index) => index >= 0 && index < L.Count ? L[index] : null;
        /// <summary>
        /// Paths compare case-sensitively here, while Rhino treats layer names without regard to
        /// case.
        /// </summary>
        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            L.FirstOrDefault(l => !l.IsDeleted && l.FullPath == layerPath)?.Index ?? notFoundReturnValue;
        public int FindByFullPath(string layerPath, bool ignoreDeletedLayers) =>
            L.FirstOrDefault(l => (!ignoreDeletedLayers || !l.IsDeleted) && l.FullPath == layerPath)?.Index ?? -1;

        /// <summary>Adds every missing layer of the "::" path; the index of the last one.</summary>
        public int AddPath(string layerPath, Color layerColor)
        {
            int parent = -1;
            var path = "";
            foreach (var name in layerPath.Split("::"))
            {
                path = parent < 0 ? name : path + "::" + name;
                var i = FindByFullPath(path, -1);
                if (i < 0)
                {
                    i = L.Count;
                    L.Add(new Layer { T = this, Parent = parent, Name = name, Color = layerColor, Index = i });
                }
                parent = i;
            }
            return parent;
        }

        /// <summary>Refused, as in Rhino, while the layer holds objects or child layers.</summary>
        public bool Delete(Layer layer, bool quiet)
        {
            // The current layer is not guarded here, unlike Rhino, which refuses to delete it.
            if (layer.IsDeleted || layer.GetChildren() != null || doc.Objects.Any(o => o.Attributes.LayerIndex == layer.Index))
                return false;
            layer.IsDeleted = true;
            return true;
        }
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        internal List<RhinoObject> L = new();
        readonly RhinoDoc doc;
        internal ObjectTable(RhinoDoc d) => doc = d;
        public IEnumerator<RhinoObject> GetEnumerator() => L.ToList().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => L.Where(o => o.Selected).ToList();
        public RhinoObject FindId(Guid id) => L.FirstOrDefault(o => o.Id == id);

        /// <summary>Adds a copy of the geometry with a copy of the attributes and raises AddRhinoObject.</summary>
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null) return Guid.Empty;
            var o = new RhinoObject { Doc = doc, Id = Guid.NewGuid(), Geometry = geometry.Dup(), Attributes = (attributes ?? new()).Dup() };
            if (doc.Layers.FindIndex(o.Attributes.LayerIndex) is not { IsDeleted: false }) o.Attributes.LayerIndex = 0; // Rhino's current layer
            L.Add(o);
            doc.OnAdd(o);
            return o.Id;
        }
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);

        /// <summary>Objects on locked layers are deleted only when ignoreModes is set.</summary>
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
        {
            if (obj == null || !L.Contains(obj) || (!ignoreModes && obj.Locked)) return false;
            L.Remove(obj);
            obj.Selected = false;
            doc.OnDelete(obj);
            return true;
        }
        public bool Delete(RhinoObject obj, bool quiet) => Delete(obj, quiet, false); // QuaveNex.RhinoInterface compiles QuaveNex.UI's DocObjectHelpers
        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(FindId(id), quiet, false));

        // The host's edits (see HostHooks).
        internal void Replace(RhinoObject old, GeometryBase geometry)
        {
            var n = new RhinoObject { Doc = doc, Id = old.Id, Geometry = geometry.Dup(), Attributes = old.Attributes.Dup(), Selected = old.Selected };
            L[L.IndexOf(old)] = n;
            old.Selected = false;
            doc.OnReplace(n);
            doc.OnDelete(old);
            doc.OnAdd(n);
        }

        internal bool Select(RhinoObject o, bool on)
        {
            if (on && o.Locked) return false;
            if (o.Selected != on) { o.Selected = on; doc.OnSelect(o, on); }
            return true;
        }

        internal void DeselectAll()
        {
            if (!L.Any(o => o.Selected)) return;
            L.ForEach(o => o.Selected = false);
            doc.OnDeselectAll();
        }
    }

    public class ViewTable
    {
        internal ViewTable() { }
        /// <summary>Nothing is drawn: there is no screen.</summary>
        public void Redraw() { }
        public void EnableRedraw(bool enable, bool redrawDocument, bool redrawLayers) { }
        public Display.RhinoView ActiveView { get; } = new Display.RhinoView();
    }
}

namespace Rhino.Display
{
    public class RhinoView
    {
        internal RhinoView() { }
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
    }

    public class RhinoViewport
    {
        internal RhinoViewport() { }
        /// <summary>
        /// Starts as null in this stub, while a Rhino viewport always has a display mode.
        /// </summary>
        public DisplayModeDescription DisplayMode { get; set; }
    }

    public class DisplayModeDescription
    {
        /// <summary>
        /// Only this one mode is listed, so GetDisplayMode gives null for any other id, including
        /// those of Rhino's other built-in modes.
        /// </summary>
        static readonly List<DisplayModeDescription> modes = new() { new DisplayModeDescription { Id = ShadedId } };
        internal Guid Id;
        public static Guid ShadedId => new Guid("5a8d1c2e-0000-4000-8000-000000000001");
        public static DisplayModeDescription GetDisplayMode(Guid id) => modes.FirstOrDefault(m => m.Id == id);
    }
}
