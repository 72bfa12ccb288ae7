/*
 * Declares an internal class that has no members and no behavior of its own.
 */
namespace QuaveNex.UI.Helpers
{
    internal class RhinoObjectHelpers
    {
    }
}
