/*
 * Wraps a Rhino document object as a study area, whose geometry must be a closed curve of degree
 * below 3, and converts it into the core model's StudyData. Create runs the validation and returns
 * null for any object that fails, so callers must check the result. FromExisting rebuilds wrappers
 * only for objects whose id matches a study already held by CoreModelSingelton, and takes the name
 * from that study.
 */
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using QuaveNex.Core.Models;

namespace QuaveNex.RhinoInterface.Models
{
    internal class RhinoStudyData
    {
        public Curve Curve;
        public System.Guid ID;
        public string Name;

        private RhinoStudyData(Curve curve, System.Guid id, string name)
        {
            Curve = curve;
            ID = id;
            Name = name;
        }

        /// <summary>
        /// A study area must be a closed curve of degree 1 or 2.
        /// </summary>
        private static bool ValidateInput(RhinoObject obj)
        {
            if (!(obj.Geometry is Curve studyAreaCurve)) 
                return false;

            // A closed degree 1 polyline or degree 2 curve passes, but a closed degree 3 NURBS
            // curve does not.
            return studyAreaCurve.IsClosed && studyAreaCurve.Degree < 3;
        }

        public static RhinoStudyData Create(RhinoObject obj, string name)
        {
            return !ValidateInput(obj) ? null : new RhinoStudyData(obj.Geometry as Curve, obj.Id, name);
        }

        public static IEnumerable<StudyData> ToCoreModelData(IEnumerable<RhinoStudyData> rhinoData)
        {
            // Select is deferred, so each enumeration of the result converts every curve again.
            return rhinoData.Select(d => d.ToCoreModelData());
        }

        public StudyData ToCoreModelData()
        {
            return new StudyData(Curve.ToBHoM2DegreeCrv(), ID, Name);
        }

        /// <summary>
        /// Keeps only objects that match a core model study by id and still pass validation. The
        /// stored Name is reused.
        /// </summary>
        internal static List<RhinoStudyData> FromExisting(List<RhinoObject> rhinoObjects)
        {
            var modelObjects = new List<RhinoStudyData>();

            foreach (var obj in rhinoObjects)
            {
                var existingStudy = CoreModelSingelton.Instance.Studies.Find(s => s.Id == obj.Id);

                RhinoStudyData studyData = null;
                if (existingStudy != null && ValidateInput(obj))
                {
                    studyData = RhinoStudyData.Create(obj, existingStudy.Name);
                }

                // A matched object that fails validation is skipped rather than added as null.
                if (studyData != null)
                    modelObjects.Add(studyData);
            }

            return modelObjects;
        }
    }
}
