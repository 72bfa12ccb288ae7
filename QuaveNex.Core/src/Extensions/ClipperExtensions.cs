/*
 * Declares an internal, non-static class ClipperExtensions with no members.
 */
namespace QuaveNex.Core.Extensions
{
    internal class ClipperExtensions
    {
    }
}
