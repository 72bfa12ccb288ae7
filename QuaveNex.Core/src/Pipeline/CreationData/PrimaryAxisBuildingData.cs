/*
 * Holds the settings for the primary-axis factory. The shared targets, setback and height limits
 * go to AutoBuildingData, and this record adds the footprint width, MaxLength and MinLength.
 * Deconstruct returns all nine values in the constructor's order.
 */
using static QuaveNex.Core.Constants.Enums;

namespace QuaveNex.Core.Pipeline.CreationData;

public record PrimaryAxisBuildingData : AutoBuildingData
{
    public PrimaryAxisBuildingData
    (
        double BuildingWidth,
        BuildingTargetMode TargetMode,
        double? TargetGFA,
        double? TargetFAR,
        double Setback,
        double MaxHeight,
        double MaxLength,
        double MinLength,
        double FloorHeight
    ) : base(TargetMode, TargetGFA, TargetFAR, Setback, MaxHeight, FloorHeight)
    {
        this.BuildingWidth = BuildingWidth;
        this.MaxLength = MaxLength;
        this.MinLength = MinLength;
    }

    /// <summary>
    /// Width of each footprint along the axis, and also the step between candidate positions.
    /// </summary>
    public double BuildingWidth { get; init; }

    /// <summary>
    /// Total reach of the rays across the axis; each side is trimmed to half of it when both sides
    /// exceed that half.
    /// </summary>
    public double MaxLength { get; init; }

    /// <summary>
    /// Smallest allowed cross depth of a footprint; candidates shorter than this are skipped.
    /// </summary>
    public double MinLength { get; init; }

    public void Deconstruct
    (
        out double BuildingWidth,
        out BuildingTargetMode TargetMode,
        out double? TargetGFA,
        out double? TargetFAR,
        out double Setback,
        out double MaxHeight,
        out double MaxLength,
        out double MinLength,
        out double FloorHeight
    )
    {
        BuildingWidth = this.BuildingWidth;
        TargetMode = this.TargetMode;
        TargetGFA = this.TargetGFA;
        TargetFAR = this.TargetFAR;
        Setback = this.Setback;
        MaxHeight = this.MaxHeight;
        MaxLength = this.MaxLength;
        MinLength = this.MinLength;
        FloorHeight = this.FloorHeight;
    }
}
