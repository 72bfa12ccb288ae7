/*
 * Adds, replaces or removes study areas in the core model, keyed by their Guid. When a study is
 * added, its boundary curve decides which existing parcels, buildings and roads belong to it. Each
 * candidate is tested by one representative point, and the resulting StudyArea is appended to the
 * model's Studies.
 */
using QuaveNex.Core.Constants;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using QuaveNex.BHoM.Geometry.Extensions;

namespace QuaveNex.Core.ModelEditActions
{
    public class StudyAreaAction : IModelEditAction
    {
        public static void Run(List<(ICurve, Guid, string)> studyData, Enums.EditType editType)
        {
            switch (editType)
            {
                case Enums.EditType.Remove:
                    RemoveFromCoreModel(studyData.Select(s => s.Item2).ToList());
                    break;

                case Enums.EditType.Add:
                case Enums.EditType.Edit:
                    // Any study with the same Guid is removed first, so re-sending a study
                    // replaces it. If one call holds the same Guid twice, both entries are added,
                    // because removal runs before any adds.
                    RemoveFromCoreModel(studyData.Select(s => s.Item2).ToList());
                    AddToCoreModel(studyData);
                    break;

                default:
                    throw new NotImplementedException($"StudyAreaAction" + $" Edit mode:{editType}");
            }
        }

        private static void AddToCoreModel(List<(ICurve, Guid, string)> studyData)
        {
            var newStudies = new List<StudyArea>();
            foreach (var data in studyData)
            {
                // A parcel counts as contained when its boundary's control-point centroid lies
                // inside the study curve.
                var containedParcels = CoreModelSingelton.Instance.Parcels
                    .Where(p => data.Item1.IIsContaining(
                        new List<BH.oM.Geometry.Point>
                        {
                            p.Boundary.ControlPointCentroid()
                        })).ToList();

                // The origin, at Z = 0, is projected onto the horizontal plane through the
                // boundary's start point, so a boundary at any elevation is tested in its own plane.
                var containedBuildings = CoreModelSingelton.Instance.Buildings
                    .Where(bldg => data.Item1.IIsContaining(
                        new List<BH.oM.Geometry.Point>
                        {
                            bldg.Origin.Project(BH.Engine.Geometry.Create.Plane(data.Item1.IStartPoint(), Vector.ZAxis))
                        })).ToList();

                // A road is tested by its centerline point at parameter 0.5.
                var containedRoads = CoreModelSingelton.Instance.Roads
                    .Where(r => data.Item1.IIsContaining(
                        new List<BH.oM.Geometry.Point>
                        {
                            r.Centerline.PointAtParameter(0.5)
                        })).ToList();

                // The contained parcels, buildings and roads are the lists found at this moment,
                // passed in when the study is built.
                StudyArea study = new(data.Item1, data.Item2, data.Item3, containedParcels,
                    containedBuildings, containedRoads);

                newStudies.Add(study);
            }

            CoreModelSingelton.Instance.Studies.AddRange(newStudies);
        }

        private static void RemoveFromCoreModel(List<Guid> ids)
            => CoreModelSingelton.Instance.Studies.RemoveAll(study => ids.Contains(study.Id));
    }
}
