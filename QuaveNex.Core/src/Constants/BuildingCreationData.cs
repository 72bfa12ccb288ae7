using BH.oM.Geometry;
using System;
using System.Collections.Generic;

namespace QuaveNex.Core.Constants;

/// <summary>
/// Carries input data for building creation pipelines.
/// </summary>
public record BuildingCreationData(Mesh Envelope, List<PlanarSurface> Floors, Guid EnvelopeId, Guid FloorId, double FloorHt);
