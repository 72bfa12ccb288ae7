using BH.oM.Geometry;
using System;

namespace QuaveNex.Core.Constants;

/// <summary>
/// Carries input data for transit creation pipelines.
/// </summary>
public record TransitCreationData(ICurve Centerline, Guid Id, double RoadWidth);
