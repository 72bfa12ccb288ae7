namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for automatic U-shaped building generation parameters
    /// </summary>
    public record AutoUShapedBuildingData
    {
        /// <summary>
        /// Init-only, so every instance carries the values its initializer gives it.
        /// </summary>
        public double MaxXYRatio { get; init; }
        public double FloorPlateDepth { get; init; }
        public double CourtyardDepth { get; init; }
    }
}
