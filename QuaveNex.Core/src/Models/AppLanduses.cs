/*
 * Defines a fixed list of sixteen land uses, each with a name, a fresh random id and a hex colour.
 * The first entry is also exposed as the fallback use.
 */
namespace QuaveNex.Core.Models
{
    /// <summary>
    /// Ids come from Guid.NewGuid, so they are new each time the type initializes and will differ
    /// from ids saved in an earlier run.
    /// </summary>
    public static class AppLanduses
    {
        // Define the initial list of landuse colors
        public static IReadOnlyList<Landuse> InitialUses { get; } = new List<Landuse>()
        {
            new Landuse("Undefined", Guid.NewGuid(), "#565D64" ),
            new Landuse("Resi_Low_Density", Guid.NewGuid(), "#FF5733"),
            new Landuse("Resi_High_Density", Guid.NewGuid(), "#FFBD33"),
            new Landuse("Parking", Guid.NewGuid(), "#33FF57"),
            new Landuse("Transit", Guid.NewGuid(), "#3357FF"),
            new Landuse("Retail", Guid.NewGuid(), "#FF33A1"),
            new Landuse("Office", Guid.NewGuid(), "#5733FF"),
            new Landuse("Food & Beverage", Guid.NewGuid(), "#F2A9C7"),
            new Landuse("Religious", Guid.NewGuid(), "#9C33FF"),
            new Landuse("Medical", Guid.NewGuid(), "#33FF9C"),
            new Landuse("Mixed_Use", Guid.NewGuid(), "#FF3333"),
            new Landuse("Civic", Guid.NewGuid(), "#FF8333"),
            new Landuse("Sport", Guid.NewGuid(), "#33FFCC"),
            new Landuse("Parks & Open Space", Guid.NewGuid(), "#73FF33"),
            new Landuse("Forest", Guid.NewGuid(), "#2D6A4F"),
            new Landuse("Water", Guid.NewGuid(), "#337AB7"),
        };

        /// <summary>
        /// Static initializers run in textual order, so InitialUses is already built here. Placing
        /// this line above it would index a null list when the type initializes. Undefined is the
        /// same object as the list's first entry.
        /// </summary>
        public static Landuse Undefined = InitialUses[0];
    }
}
