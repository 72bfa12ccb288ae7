using System.Drawing;

namespace QuaveNex.OSM;

/// <summary>
/// Display colours for each category of map object; several categories share a colour, so colour
/// alone cannot tell them apart.
/// </summary>
public static class Colors
{
    //landuse
    public static readonly Color Natural = Color.Green;
    /// <summary>
    /// Entries below supersede building and land-use colours when their tag is present; the
    /// trailing notes group them as misc.
    /// </summary>
    public static readonly Color Geological = Color.PapayaWhip;
    public static readonly Color Water = Color.DarkBlue;
    public static readonly Color WaterWay = Color.DarkBlue;
    public static readonly Color Misc = Color.MediumPurple;
    public static readonly Color Building = Color.Black;
    public static readonly Color Amenity = Color.Thistle; //Misc etc.
    public static readonly Color Shop = Color.SandyBrown; //Misc etc.
    public static readonly Color Healthcare = Color.LightPink; //Misc etc.
    public static readonly Color Craft = Color.NavajoWhite; //Misc etc.
    public static readonly Color Military = Color.Olive; //Misc etc.
    public static readonly Color Historic = Color.RosyBrown; //Misc etc.
    public static readonly Color Office = Color.Purple; //Misc etc.
    public static readonly Color Tourism = Color.PaleVioletRed; //Misc etc.
    public static readonly Color Sport = Color.ForestGreen; //Misc etc.
    public static readonly Color Telecom = Color.MediumTurquoise; //Misc etc.

    //polyline
    public static readonly Color Paths = Color.SeaGreen; //footway, bridleway, corridor, etc.
    public static readonly Color Cycleway = Color.OliveDrab; //Cyclepath
    public static readonly Color Roads = Color.Black; //roads
    public static readonly Color Aerialway = Color.Gray; //Airways
    public static readonly Color Aeroway = Color.Gray; //Airways
    public static readonly Color Railway = Color.DarkGray;
    public static readonly Color BoundaryBarrier = Color.Maroon; //walls, barriers, boundaries
    public static readonly Color Power = Color.MediumSlateBlue; //powerlines

    /// <summary>
    /// Used for land parcels that match no more specific category.
    /// </summary>
    public static readonly Color DefaultLanduse = Color.Yellow;
}
