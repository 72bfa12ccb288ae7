/*
 * Builds a path to a named file in the EmbeddedResources folder beside the executing assembly.
 */
using System.Reflection;

namespace QuaveNex.RhinoInterface.Helpers
{
    public static class PathHelpers
    {
        public static string GetResourcePath(string fileName) =>
            Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EmbeddedResources", fileName);
    }
}
