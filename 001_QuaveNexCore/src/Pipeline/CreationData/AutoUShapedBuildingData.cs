namespace QuaveNex.Core.Pipeline.CreationData
{
    /// <summary>
    /// Data record for automatic U-shaped building generation parameters
    /// </summary>
    public record AutoUShapedBuildingData
    {
        /// <summary>
        /// Get-only and not set here, so every instance carries the values its initializer gives
        /// it.
        /// </summary>
        public double MaxXYRatio { get; }
        public double FloorPlateDepth { get; }
        public double CourtyardDepth { get; }
    }
}
