namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for unioned boxes building generation parameters
    /// </summary>
    public record UnionedBoxesBuildingData
    {
        /// <summary>
        /// Init-only, so the values are set by an object initializer and fixed once the instance is
        /// built.
        /// </summary>
        public double Length { get; init; }
        public double Width { get; init; }
        public double LengthWidthVariation { get; init; }
        public double HeightVariation { get; init; }
    }
}
