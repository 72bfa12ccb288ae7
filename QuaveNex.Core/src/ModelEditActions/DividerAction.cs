/*
 * Adds, replaces or removes parcel dividers in the shared core model, matching them by ID. Add and
 * Edit take the same path: dividers with the given IDs are removed, then rebuilt from the data.
 * Other edit types throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BH.oM.Geometry;
using BH.Engine.Geometry;
using Newtonsoft.Json;
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline;
using QuaveNex.Core.Pipeline.CreationData;

namespace QuaveNex.Core.ModelEditActions
{
    public class DividerAction
                : IModelEditAction
    {
        public void Run(List<DividerData> dividerData, EditType editType)
        {
            switch (editType)
            {
                case EditType.Remove:
                    TryRemoveFromCoreModel(dividerData);
                    break;

                case EditType.Add:
                case EditType.Edit:
                    // An Edit is a delete followed by a re-add, so each ID ends up with at most
                    // one divider from this call.
                    TryRemoveFromCoreModel(dividerData);
                    TryAddToCoreModel(dividerData);
                    break;

                default:
                    throw new NotImplementedException(nameof(DividerAction) + $" Edit mode:{editType}");
            }
        }

        private static void TryAddToCoreModel(List<DividerData> dividersData)
        {
            // Entries with a null curve are skipped here after their ID was already removed, so
            // such an entry deletes its divider.
            var dividers = dividersData
                .Where(x => x.Curve != null)
                .Select(x => new ParcelDivider(x.Curve, x.ID))
                .ToList();

            CoreModelSingelton.Instance.Dividers.AddRange(dividers);
        }

        private static void TryRemoveFromCoreModel(List<DividerData> dividers)
        {
            var ids = dividers.Select(x => x.ID).ToList();
            CoreModelSingelton.Instance.Dividers
                .RemoveAll(d => ids.Contains(d.Id));
        }
    }
}
