namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for unioned boxes building generation parameters
    /// </summary>
    public record UnionedBoxesBuildingData
    {
        /// <summary>
        /// Get-only like the rest of this record, so the values are fixed once the instance is
        /// built.
        /// </summary>
        public double Length { get; }
        public double Width { get; }
        public double LengthWidthVariation { get; }
        public double HeightVariation { get; }
    }
}
