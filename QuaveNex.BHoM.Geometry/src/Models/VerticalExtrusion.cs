using BH.oM.Geometry;

namespace QuaveNex.BHoM.Geometry.Models;

/// <summary>
/// Extrusion whose direction is always +Z, Height long; assignments to Direction are ignored.
/// </summary>
public class VerticalExtrusion : Extrusion
{
    public override Vector Direction
    {
        get
        {
            return Vector.ZAxis * Height;
        }

        set
        {
        }
    }

    public VerticalExtrusion(ICurve curve, double height) : base()
    {
        this.Curve = curve;
        this.Height = height;
    }

    public double Height { get; set; }
}
