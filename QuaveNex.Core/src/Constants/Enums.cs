/*
 * Enumerations for model edit kinds, FAR/GFA building targets and transit types.
 */
namespace QuaveNex.Core.Constants
{
    public static class Enums
    {
        public enum EditType { Add, Edit, Remove, Divide, ClearAll, UpdateUse }

        public enum BuildingTargetMode { FAR, GFA }

        public enum TransitType { Road }
    }
}
