using BH.oM.Geometry;
using System;

namespace QuaveNex.Core.Constants;

/// <summary>
/// Carries input data for study creation pipelines.
/// </summary>
public record StudyCreationData(ICurve Boundary, Guid Id, string Name) ;
