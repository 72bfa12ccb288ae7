/*
 * Shared OSM state: a writable map from OSM id to a string, the directory containing the running
 * assembly, and the attribute key name used for OSM ids.
 */
using System.Reflection;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.Constants
{
    /// <summary>
    /// Constants for working with OSM within RH.
    /// </summary>
    public static class OSMConstants
    {
        public static Dictionary<long, string> FilesByOsmId = new Dictionary<long, string>();
        public static readonly string OsmFileDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        public const string OsmIdAttributeKey = "OsmId";
    }
}
