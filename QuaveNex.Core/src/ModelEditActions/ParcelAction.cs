/*
 * Applies one parcel edit to the shared core model singleton, chosen by EditType: removing
 * parcels, adding surfaces as new parcels, splitting listed parcels with divider curves, or
 * reassigning a land use. Run first resolves the use name and fills null lists. It then hands off
 * to a private helper that changes CoreModelSingelton.Instance.Parcels in place or replaces the
 * list.
 */
using QuaveNex.Core.Constants;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using QuaveNex.BHoM.Geometry.Extensions;

namespace QuaveNex.Core.ModelEditActions
{
    public class ParcelAction : IModelEditAction
    {
        public void Run(
            Enums.EditType editType,
            List<PlanarSurface>? parcelsToAdd = null,
            List<Guid>? clientIdsToModifyOrRemove = null,
            string? useName = null,
            List<ICurve>? dividers = null,
            List<(Landuse, BH.oM.Geometry.Point)>? existingUsesAndCenters = null)
        {
            // Resolved for every edit type, though only Edit applies it; a null or unknown name
            // yields the model's undefined use.
            var use = FindCoreModelUse(useName);
            dividers ??= new List<ICurve>();
            existingUsesAndCenters ??= new List<(Landuse, BH.oM.Geometry.Point)>();
            switch (editType)
            {
                case Enums.EditType.Remove:
                    if (clientIdsToModifyOrRemove != null) RemoveFromCoreModel(clientIdsToModifyOrRemove);
                    break;

                case Enums.EditType.Add:
                    // Old parcels are removed only when new surfaces are also supplied, so Add
                    // with IDs alone removes nothing.
                    if (clientIdsToModifyOrRemove != null && parcelsToAdd != null)
                        RemoveFromCoreModel(clientIdsToModifyOrRemove);
                    if (parcelsToAdd != null) AddToCoreModel(parcelsToAdd, existingUsesAndCenters);
                    break;

                case Enums.EditType.Divide:
                    // dividers cannot be null here because of the null-coalescing assignment
                    // above.
                    if (clientIdsToModifyOrRemove != null && dividers != null)
                        DivideInCoreModel(clientIdsToModifyOrRemove, dividers);
                    break;

                case Enums.EditType.Edit:
                    if (clientIdsToModifyOrRemove != null) ModifyLanduse(clientIdsToModifyOrRemove, use);
                    break;

                default:
                    // Any edit type not handled above, such as ClearAll, throws.
                    throw new NotImplementedException($"ParcelAction" + $" Edit mode:{editType}");
            }
        }

        private Landuse FindCoreModelUse(string? useName)
        {
            if (useName == null) return CoreModelSingelton.Instance.GetUndefinedUse();

            // Find returns the first landuse whose name matches exactly, case-sensitive.
            var useOrNull = CoreModelSingelton.Instance.Landuses.Find(x => x.Name == useName);
            if (useOrNull != null) return useOrNull;
            return CoreModelSingelton.Instance.GetUndefinedUse();
        }

        private static void ModifyLanduse(List<Guid> clientModelIDs, Landuse use)
            => CoreModelSingelton.Instance.Parcels.Where(p => clientModelIDs.Contains(p.ClientModelId)).ToList()
                .ForEach(p => p.LandUse = use);

        private static void DivideInCoreModel(List<Guid> clientIds, List<ICurve> dividers)
        {
            var parcels = CoreModelSingelton.Instance.Parcels.Where(x => clientIds.Contains(x.ClientModelId)).ToList();
            var splitters = dividers.ToList();
            var divided = new List<Parcel>();
            foreach (var parcel in parcels)
            {
                // A null entry returns before the parcel list is reassigned, so none of the listed
                // parcels are replaced.
                if (parcel == null) return;
                // Each split piece becomes a new Parcel that keeps the source parcel's land use.
                var newParcels = parcel.Boundary.Split(splitters).Select(srf => new Parcel(srf, parcel.LandUse))
                    .ToList();
                divided.AddRange(newParcels);
            }

            // The listed parcels are replaced by their split pieces; parcels not listed stay.
            CoreModelSingelton.Instance.Parcels = CoreModelSingelton.Instance.Parcels.Except(parcels).Concat(divided).ToList();
        }

        private static void AddToCoreModel(List<PlanarSurface> parcelSurfaces,
            List<(Landuse, BH.oM.Geometry.Point)> priorUsesAndCenters)
        {
            var parcels = new List<Parcel>();
            foreach (var srf in parcelSurfaces)
            {
                var parcelUse = AppLanduses.Undefined;
                if (priorUsesAndCenters.Count > 0)
                    parcelUse = priorUsesAndCenters.MinBy(x => x.Item2.Distance(srf.ExternalBoundary.ControlPointCentroid())).Item1;
                parcels.Add(new Parcel(srf, parcelUse));
            }

            CoreModelSingelton.Instance.Parcels.AddRange(parcels);
        }

        /// <summary>
        /// Removes every parcel whose CoreModelId is in ids; repeated IDs in the list do no harm.
        /// </summary>
        private static void RemoveFromCoreModel(List<Guid> ids)
            => CoreModelSingelton.Instance.Parcels.RemoveAll(p => ids.Contains(p.CoreModelId));
    }
}
