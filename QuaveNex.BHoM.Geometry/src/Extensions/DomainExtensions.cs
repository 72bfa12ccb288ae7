/*
 * Maps numbers between one-dimensional domains by linear interpolation. Remap puts both domains
 * into ascending order with Flip first, so a reversed domain maps exactly like its ascending twin.
 */
using AIQ.Primitives.Extensions;
using BH.Engine.Data;
using BH.oM.Data.Collections;

namespace QuaveNex.BHoM.Geometry.Extensions;

public static class DomainExtensions
{
    public static double Remap(this Domain original, double number, Domain target)
    {
        if (original.IsDecreasing())
        {
            original = original.Flip();
        }

        if (target.IsDecreasing())
        {
            target = target.Flip();
        }

        // A near-zero original width would divide by zero, so either degenerate case returns the
        // target Min instead.
        if (original.Length().AlmostZero() || target.Length().AlmostZero())
        {
            return target.Min;
        }

        // Example: 2.5 in 0–10 mapped onto 100–200 gives 0.25 × 100 + 100 = 125, and 10–0 gives
        // the same.
        return ((number - original.Min) / original.Length()) * target.Length() + target.Min;
    }

    public static bool IsDecreasing(this Domain domain)
    {
        return domain.Min > domain.Max;
    }

    public static bool IsIncreasing(this Domain domain)
    {
        return domain.Min < domain.Max;
    }

    public static Domain Flip(this Domain domain)
    {
        return BH.Engine.Data.Create.Domain(domain.Max, domain.Min);
    }

    public static double Length(this Domain domain)
    {
        return Math.Abs(domain.Max - domain.Min);
    }
}
