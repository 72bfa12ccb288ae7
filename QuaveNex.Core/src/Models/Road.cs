/*
 * Models a road as a centerline with a width and a right-of-way surface built by offsetting the
 * centerline half the width to each side. The surface is computed in the constructor, so every
 * path that creates a road, including copies from a parent road, rebuilds it. TryCreateRoad checks
 * continuity before building and validity after.
 */
using BH.oM.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using BH.Engine.Geometry;
using QuaveNex.Core.Models;
using Newtonsoft.Json;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.BHoM.Geometry.Extensions;

namespace QuaveNex.Core.Models
{
    public class Road 
    {
        // ------------------------------
        // Properties
        // ------------------------------
        public Guid CenterLineId { get; set;}
        public PolyCurve Centerline { get; init; }
        public PlanarSurface RoW { get; internal set; }
        /// <summary>
        /// Set only in the constructor, so a width change means creating a new road.
        /// </summary>
        public double Width { get; private set; }

        // ------------------------------
        // Constructors
        // ------------------------------
        [JsonConstructor]
        public Road(PolyCurve centerline, Guid centerLineId, double width)
        {
            this.Centerline = centerline;
            this.CenterLineId = centerLineId; 
            this.Width = width;
            this.RoW = CalculateRoW(centerline, width);
        }

        /// <summary>
        /// A split or reshaped road keeps its parent's centerline id and width, and its surface is
        /// recomputed from the new centerline.
        /// </summary>
        public Road(PolyCurve newCenterline, Road parentRoad)
                : this(newCenterline, parentRoad.CenterLineId, parentRoad.Width)
        { }

        //  ------------------------------
        //  Methods
        //  ------------------------------
        public static bool TryCreateRoad(PolyCurve centerline, Guid id, double width, out Road road)
        {
            // On a continuity failure the caller gets null; after construction it gets the road
            // even when validation fails.
            road = null;

            if (!centerline.ValidateContinuity())
                return false;

            // Build Road and validate
            road = new Road(centerline, id, width);
            return road.IsValid();
        }

        private static PlanarSurface CalculateRoW(PolyCurve centerline, double width)
        {
            // Offsets are sorted longest first, so with a width of 12 each side is offset by 6 and
            // the longer result comes first.
            var offsetPlines = centerline.OffsetBothSides(width / 2, Vector.ZAxis)
                .OrderByDescending(c => c.Length())
                .ToList();

            if (centerline.IsClosed())
            {
                // For a closed centerline the longest offset is the outer edge and the shorter
                // ones become holes, giving a ring.
                var largestPline = offsetPlines[0];

                return BH.Engine.Geometry.Create.PlanarSurface(largestPline,
                    offsetPlines.Skip(1).Cast<ICurve>().ToList(), tolerance: Tolerance.Distance);
            }

            // For an open centerline only the longest offset becomes the boundary, with no holes.
            return BH.Engine.Geometry.Create.PlanarSurface(offsetPlines[0], new List<ICurve>(), tolerance: Tolerance.Distance);
        }

        public void ResetRoW()
        {
            // After a reset IsValid returns false until a new road is built.
            this.RoW = null;
        }

        // Check if this Road is geometrically valid
        public bool IsValid()
        {
            return
                this.RoW != null &&
                this.Width > 0 &&
                this.Centerline.Length() > 0;
        }

        public TransitData ToTransitData()
        {
            return new TransitData(this.Centerline, CenterLineId, this.Width);
        }
    }
}
