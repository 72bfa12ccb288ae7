/*
 * Two mode enums for the UI, each ending with None for the case where no mode applies.
 */
namespace QuaveNex.UI.Constants;

public static class Enums
{
    public enum AppMode
    {
        Transit,
        Separator,
        LandUse,
        Building,
        StudyArea,
        Export,
        None
    }

    public enum BuildingSelectorMode
    {
        Footprint,
        Mass,
        None
    }
}
