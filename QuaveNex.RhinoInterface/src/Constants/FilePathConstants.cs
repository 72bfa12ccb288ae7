/*
 * Locates files beside the running assembly: the "dist" folder path, computed once when
 * VueHtmlPath is initialised, and UsageLog.txt, whose path is rebuilt on each call.
 */
using System.Reflection;

namespace QuaveNex.RhinoInterface.Constants;

public static class FilePathConstants
{
    public static string VueHtmlPath { get; } = GetReleaseVueHtmlPath();
    private static string GetReleaseVueHtmlPath() => Path.Combine(ExecutingAssemblyDirectory().FullName, "dist");

    public static string GetUsageLogPath() => Path.Combine(ExecutingAssemblyDirectory().FullName, "UsageLog.txt");

    public static DirectoryInfo ExecutingAssemblyDirectory()    {
        var assembly = Assembly.GetExecutingAssembly();
        return Directory.GetParent(assembly.Location);
    }
}
