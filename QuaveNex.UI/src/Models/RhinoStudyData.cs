/*
 * Holds a closed study curve with its object Id and a name, and converts them to core StudyData
 * with a BHoM curve. Create accepts only closed curves of degree below 3. FromExisting walks a
 * list eagerly and keeps objects whose Id matches a core study and that also pass validation. Each
 * kept object is named after its study.
 */
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using Rhino.DocObjects;
using Rhino.Geometry;
using ts = QuaveNex.UI.RhinoBHoMInterop;

namespace QuaveNex.UI.Models;
internal class RhinoStudyData
{
    public Guid ID;
    public Curve Curve;
    public string Name;

    //abstracting away RH objects from Core
    private RhinoStudyData(Curve curve, Guid id, string name)
    {
        Curve = curve;
        ID = id;
        Name = name;
    }

    private static bool ValidateInput(RhinoObject obj)
    {
        //make sure the right geometry, etc
        var curve = obj.Geometry as Rhino.Geometry.Curve;
        return curve != null && curve.IsClosed && curve.Degree < 3;
    }

    public static RhinoStudyData? Create(RhinoObject obj,string name)
    {
        if (!ValidateInput(obj)) return null;

        var curve = obj.Geometry as Rhino.Geometry.Curve;

        return new RhinoStudyData(curve!, obj.Id, name);
    }

    public static IEnumerable<StudyData> ToCoreModelData(IEnumerable<RhinoStudyData> rhinoData)
    {
        return rhinoData.Select(d => d.ToCoreModelData());
    }

    public StudyData ToCoreModelData()
    {
        //wrap it up and return it converting everything to bhom data types
        return new StudyData(
            ts.ToBHoMExtensions.ToBHoM2DegreeCrv(Curve),
            ID, 
            Name
            );
    }

    internal static List<RhinoStudyData> FromExisting(List<RhinoObject> rhinoObjects)
    {
        var studyData = new List<RhinoStudyData>(); 

        foreach (var obj in rhinoObjects)
        {
            // A study matches when its own Id equals the object Id; unmatched objects are skipped.
            var study = CoreModel.Studies.Find(s => s.Id == obj.Id);
            RhinoStudyData? data = null;
            // ValidateInput is checked here and again inside Create, so data is non-null whenever
            // this branch runs.
            if (study is not null && ValidateInput(obj))
            {
                data = Create(obj, study.Name);
            }
            if (data is not null)
            {
                studyData.Add(data);
            }
        }

        return studyData;
    }
}
