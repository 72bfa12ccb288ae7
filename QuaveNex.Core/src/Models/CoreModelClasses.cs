/*
 * Holds the in-memory scene (roads, rights-of-way, parcels, buildings, dividers, study areas and
 * land uses) and the lookups and edits on it, mostly keyed by Guid. CoreModel owns the lists, and
 * CoreModelSingelton exposes one shared instance that Parcel reads to find its buildings by
 * testing each building origin against its outer boundary. A building's land use comes from the
 * parcel containing its origin when it is added. Its host parcel id is only set by
 * RecalculateBuildingHostParcelIDs, so FindBuildingsInParcels depends on that call having run
 * after parcels or buildings change.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;
using System.Drawing;
using System.Text.Json;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Linq;
using AIQ.Primitives.Extensions;
using QuaveNex.BHoM.Geometry.Extensions;
using QuaveNex.Core.Comparer;
using QuaveNex.Core.Constants;
using QuaveNex.Core.Pipeline;
using QuaveNex.Core.Pipeline.CreationData;
using Point = BH.oM.Geometry.Point;

namespace QuaveNex.Core.Models
{
    public class CoreModel
    {
        public CoreModel()
        {
            Roads = new List<Road>();
            ROWs = new List<PlanarSurface>();
            Parcels = new List<Parcel>();
            Buildings = new List<Building>();
            Dividers = new List<ParcelDivider>();
            // The "All" study starts with no boundary and empty lists; it is only filled with
            // every parcel, building and road when RefreshStudyAreaMetrics runs.
            _allStudy = new StudyArea(null, Guid.NewGuid(), "All", new List<Parcel>(), new List<Building>(), new List<Road>());
            Studies = new List<StudyArea>() { _allStudy };
            // ToList gives this model its own list, so adding or removing uses here leaves
            // InitialUses unchanged, though the Landuse objects are shared.
            Landuses = AppLanduses.InitialUses.ToList();
        }
        #region Scene Objects
        public List<Road> Roads;
        public List<PlanarSurface> ROWs { get; set; }
        public List<Parcel> Parcels { get; set; }
        public List<Building> Buildings { get; set; } = new List<Building>();
        public List<ParcelDivider> Dividers { get; set; } = new List<ParcelDivider>();
        #endregion
        public List<StudyArea> Studies { get; set; }
        public List<Landuse> Landuses { get; set; }
        StudyArea _allStudy;
        public void AddStudyArea(StudyArea studyArea)
        {
            Studies.Add(studyArea);
        }
        public void RemoveStudyArea(StudyArea studyArea)
        {
            Studies.Remove(studyArea);
        }
        public void RecalculateBuildingHostParcelIDs()
        {
            foreach (var b in Buildings)
            {
                // Only the outer boundary is tested, so an origin inside a hole still counts.
                // Where parcels overlap, the first in list order wins, and with no match the id
                // becomes Guid.Empty.
                var hostParcel = Parcels.FirstOrDefault(p => p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { b.Origin }));
                b.HostParcelCoreModelId = hostParcel?.CoreModelId ?? Guid.Empty;
            }
        }
        internal void RefreshStudyAreaMetrics()
        {
            for (int i = 0; i < Studies.Count; i++)
            {
                if (Studies[i].Boundary is null)
                {
                    // A study without a boundary is rebuilt with every parcel and building and a
                    // copy of the road list.
                    Studies[i] = new StudyArea(Studies[i], Parcels, Buildings, Roads.ToList());
                    continue;
                }

                // A parcel is counted by the centroid of its control points, so one straddling the
                // boundary falls on the side its centroid lies.
                var parcelsInBoundary = Parcels.Where(p => Studies[i].Boundary.IIsContaining(new List<Point> { p.Boundary.ControlPointCentroid() })).ToList();

                var buildingsInBoundary = Buildings.Where(bldg =>
                {
                    var start = Studies[i].Boundary.IStartPoint();
                    // The origin is projected onto the horizontal plane through the boundary's
                    // start point, so the test is in plan: an origin at (5,5,12) with a boundary
                    // at z=0 is tested as (5,5,0).
                    var origin = bldg.Origin.Project(Create.Plane(start, Vector.ZAxis));
                    return Studies[i].Boundary.IIsContaining(new List<Point> { origin });
                }).ToList();

                var roadsInBoundary = Roads.Where(road =>
                {
                    // A road belongs to the study when the midpoint of its centerline, parameter
                    // 0.5, is inside.
                    var point = road.Centerline.PointAtParameter(0.5);
                    return Studies[i].Boundary.IIsContaining(new List<Point> { point });
                }).ToList();

                // Each Where is materialised with ToList before this line, which matters because
                // the lambdas read Studies[i] and must see the current study, not the replaced one
                // or a later index.
                Studies[i] = new StudyArea(Studies[i], parcelsInBoundary, buildingsInBoundary, roadsInBoundary);
            }
        }
        public bool TryAddBuilding(Mesh envelope, List<PlanarSurface> floorPlates, Guid envelopeID, Guid footPrintId, double floorToFloorHt)
        {
            //a Candidate must have a unique envelope OR a unique footprint
            var requestIsAlreadyCoreModel = this.TryGetBuilding(footPrintId, envelopeID, out _);
            // TryGetBuilding ignores Guid.Empty ids, so a request with an empty footprint id and a
            // known envelope id is still rejected as a duplicate.
            if (!requestIsAlreadyCoreModel)
            {
                var origin = Building.CalculateOrigin(envelope);
                var parcel = Parcels.FirstOrDefault(p => p.Boundary.ExternalBoundary.IIsContaining(new List<Point> { origin }));
                // HostParcelCoreModelId is not set here; it stays at its default until
                // RecalculateBuildingHostParcelIDs runs.
                var landUse = parcel?.LandUse ?? AppLanduses.Undefined;
                var building = new Building(envelope, floorPlates, floorToFloorHt, envelopeID, landUse, footPrintId);
                Buildings.Add(building);
                return true;
            }
            return false;
        }
        public bool TryGetStudyArea(Guid id, out StudyArea study)
        {
            study = Studies.Find(s => s.Id == id);
            return study is not null;
        }
        public bool TryGetStudyArea(string name, out StudyArea study)
        {
            study = Studies.Find(s => s.Name == name);
            return study is not null;
        }
        public bool TryAddOrUpdateStudyArea(Polyline boundary, Guid id, string name)
        {
            // Both branches give the study the model's full lists; RefreshStudyAreaMetrics later
            // narrows them to the boundary. The method returns true in every case.
            if (Studies.Any(s => s.Id == id))
            {
                var index = Studies.FindIndex(s => s.Id == id);
                Studies[index] = new StudyArea(boundary, id, name, this.Parcels, this.Buildings, Roads.ToList());
            }
            else
            {
                Studies.Add(new StudyArea(boundary, id, name, this.Parcels, this.Buildings, Roads.ToList()));
            }
            return true;
        }
        public bool TryFindRoad(Guid id, out Road road)
        {
            road = Roads.FirstOrDefault(r => r.CenterLineId == id);
            return road != null;
        }
        public bool TryRemoveBuilding(Guid id)
        {
            // The id is compared with both the footprint and envelope ids, and every matching
            // building is removed, not just the first.
            return Buildings.RemoveAll(b => b.FootprintId == id || b.EnvelopeId == id) > 0;
        }
        public bool TryGetBuilding(Guid footPrintId, Guid envelopeId, out Building building)
        {
            // An empty id is skipped rather than compared, so passing Guid.Empty for one id
            // searches by the other alone.
            building = Buildings.FirstOrDefault(b => (footPrintId != Guid.Empty &&
            b.FootprintId == footPrintId)
            ||
            (envelopeId != Guid.Empty &&
            b.EnvelopeId == envelopeId));
            return building != null;
        }
        public List<Building> FindBuildingsInParcels(List<Parcel> parcels)
        {
            var parcelGuids = parcels.Select(p => p.CoreModelId).ToList();
            // Matching uses the stored HostParcelCoreModelId, not geometry, so results are only as
            // current as the last RecalculateBuildingHostParcelIDs call.
            return Buildings.Where(b => parcelGuids.Contains(b.HostParcelCoreModelId)).ToList();
        }
        public void ClearModel()
        {
            // New lists replace the old ones, so any caller still holding a previous list keeps
            // its old contents.
            Roads = new List<Road>();
            ROWs = new List<PlanarSurface>();
            Buildings = new List<Building>();
            Parcels = new List<Parcel>();
            Dividers = new List<ParcelDivider>();
            Landuses = AppLanduses.InitialUses.ToList();
            this.ResetStudyAreas();
        }
        public void ResetStudyAreas()
        {
            Studies = new List<StudyArea>();
            AddStudyArea(new StudyArea(null, Guid.NewGuid(), "All", new List<Parcel>(), new List<Building>(), new List<Road>()));
        }
        public StudyArea ProjectWideStudy()
        {
            // Found by name, so this returns null if no study named "All" is present.
            return Studies.FirstOrDefault(s => s.Name == "All");
        }
        public bool TryGetParcelDivider(Guid objectId, out ParcelDivider divider)
        {
            divider = Dividers.FirstOrDefault(div => div.Id == objectId);
            return divider != null;
        }
        public Dictionary<double/*road width*/, Color> GetRoadColorsByWidth()
        {
            // Widths equal under DoubleAsDecimalComparer(3) share one group, keyed by the first
            // width in it, and keys are sorted ascending.
            var sortedWidths = Roads
                .GroupBy(r => r.Width, new DoubleAsDecimalComparer(3))
                .Select(x => x.Key).OrderBy(x => x).ToList();

            Dictionary<double/*road width*/, Color> colorsByWidth = new();
            for (int i = 0; i < sortedWidths.Count; i++)
            {
                // Widths beyond the palette reuse its last colour: with 3 colours and 5 widths the
                // indices are 0, 1, 2, 2, 2.
                int index = Math.Min(i, AppColours.StandardColors.Count - 1);
                colorsByWidth.Add(sortedWidths[i], AppColours.StandardColors[index]);
            }

            return colorsByWidth;
        }
        //GETTERS
        public Landuse GetUndefinedUse()
        {
            var undefinedUse = AppLanduses.Undefined;
            // First throws if no use matches the undefined use by name or id.
            return this.Landuses.First(lu => lu.Name == undefinedUse.Name || lu.Id == undefinedUse.Id);
        }
        internal Landuse GetUse(LanduseData useData)
        {
            // A match on either name or id is enough; anything unmatched maps to the undefined
            // use.
            var lu = this.Landuses.FirstOrDefault(lu => lu.Name == useData.Name || lu.Id == useData.Id);

            if (lu != null)
                return lu;

            return this.GetUndefinedUse();
        }
    }
    public class CoreModelSingelton
    {
        /// <summary>
        /// Parcel.Coverage and Parcel.BUA read buildings from this shared instance, not from
        /// whichever model holds the parcel.
        /// </summary>
        static public CoreModel Instance { get; set; } = new CoreModel();
    }
    public class Landuse
    {
        public Landuse(string name, Guid id, string colorHex, int alpha = 255)
        {
            Name = name;
            // The hex string sets the base colour and alpha is then applied through
            // SetTransparency, 255 by default.
            Color = System.Drawing.ColorTranslator.FromHtml(colorHex).SetTransparency(alpha);
            Id = id;
        }
        [JsonConstructor]
        public Landuse(string name, Color color, Guid id)
        {
            Name = name;
            Color = color;
            Id = id;
        }
        public (string UseName, string Color) ToStringTuple()
        {
            // Alpha is left out of the string, so two uses differing only in transparency give the
            // same tuple.
            var colorString = $"{Color.R},{Color.G},{Color.B}";
            return (Name, colorString);
        }
        public string Name { get; set; }
        public Color Color { get; set; }
        public Guid Id { get; set; }
        public Color GetBuildingColor(int transparency = 150, double darkenPctg = 0.3)
        {
            // Transparency is applied first, then the colour is darkened by the given fraction,
            // 0.3 by default.
            return Color.SetTransparency(transparency).Darken(darkenPctg);
        }
    }

    public class Parcel
    {
        [JsonConstructor]
        public Parcel(PlanarSurface boundary, Landuse landUse, Guid? coreModelId = null, Guid? clientModelId = null)
        {
            Boundary = boundary;
            LandUse = landUse;
            // Missing ids get fresh Guids, so two parcels built without ids never share one.
            CoreModelId = coreModelId ?? Guid.NewGuid();
            ClientModelId = clientModelId ?? Guid.NewGuid();
        }
        public PlanarSurface Boundary { get; set; }
        public Landuse LandUse { get; set; }
        public Guid CoreModelId { get; set; }
        public Guid ClientModelId { get; set; }
        public double Area()
        {
            // Abs keeps the result non-negative whatever sign Query.Area returns for the
            // boundary's orientation.
            return Math.Abs(BH.Engine.Geometry.Query.Area(Boundary));
        }
        public double Coverage()
        {
            // Result is a percentage: footprints totalling 200 on a parcel of 1000 give 20. With
            // zero area the double division yields infinity or NaN.
            return GetParcelsBuildings().Sum(b => b.FootprintArea()) / Area() * 100;
        }

        List<Building> GetParcelsBuildings()
        {

            // Buildings are selected by their origin lying inside the outer boundary, not by
            // HostParcelCoreModelId.
            return CoreModelSingelton.Instance.Buildings
                .Where(b =>
                Boundary.ExternalBoundary.IIsContaining(new List<Point> { b.Origin })).ToList();
        }

        public double Perimeter()
        {
            // Hole edges are included, so a parcel with a courtyard has a longer perimeter than
            // its outline alone.
            return this.Boundary.ExternalBoundary.ILength() +
                this.Boundary.InternalBoundaries.Sum(crv => crv.ILength());
        }

        public double BUA()
        {
            return this.GetParcelsBuildings().Sum(b => b.BUA());
        }
    }
    public class ParcelDivider
    {
        [JsonConstructor]
        public ParcelDivider(ICurve curve, Guid id)
        {
            Curve = curve;
            Id = id;
        }

        public DividerData ToDividerData()
        {
            return new DividerData(Curve, Id);
        }

        public ICurve Curve;
        public Guid Id;
    }
}
