/*
 * Holds a named study boundary with the total area of its parcels and metrics computed from the
 * given parcels, buildings and routes. Metrics are not serialized. A stored study is rebuilt with
 * empty lists and then refreshed by creating a new study from the old one plus current model
 * lists.
 */
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Newtonsoft.Json;
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Metrics;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.Models
{
    public class StudyArea
    {
        // ------------------------------
        // Properties
        // ------------------------------
        public ICurve Boundary { get; private set; }
        public Guid Id { get; set; }
        public string Name { get; private set; }
        public double Area { get; private set; }
        /// <summary>
        /// Left out of JSON, so it is rebuilt through a constructor rather than read back.
        /// </summary>
        [JsonIgnore]
        public StudyAreaMetrics Metrics { get; private set; }
        // ------------------------------
        // Constructors
        // ------------------------------
        public StudyArea(ICurve boundary, Guid id, string name, List<Parcel> parcels, List<Building> buildings, List<Road> transitRoutes)
        {
            Boundary = boundary;
            Id = id;
            Name = name;
            // Area is the sum of parcel areas, not the area enclosed by the boundary, and is zero
            // with no parcels.
            Area = parcels.Sum(x => x.Area());
            this.Metrics = new StudyAreaMetrics(boundary, parcels, buildings, transitRoutes);
        }

        /// <summary>
        /// A study read back from a stored model: area and metrics start empty until the metrics are
        /// refreshed.
        /// </summary>
        [JsonConstructor]
        private StudyArea(ICurve boundary, Guid id, string name)
                : this(boundary, id, name, new List<Parcel>(), new List<Building>(), new List<Road>())
        { }

        /// <summary>
        /// Keeps boundary, id and name but recomputes area and metrics from the lists given.
        /// </summary>
        public StudyArea(StudyArea study, List<Parcel> parcels, List<Building> buildings, List<Road> transitRoutes)
                : this(study.Boundary, study.Id, study.Name, parcels, buildings, transitRoutes)
        { }
    }
}
