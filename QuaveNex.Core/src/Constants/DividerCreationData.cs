using BH.oM.Geometry;
using System;

namespace QuaveNex.Core.Constants;

/// <summary>
/// Carries input data for divider creation pipelines.
/// </summary>
public record DividerCreationData(ICurve Polyline, Guid Id);
