using BH.Engine.Geometry;
using BH.oM.Geometry;
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline;
using QuaveNex.Core.Pipeline.CreationData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.ModelEditActions
{
    public class LanduseActions
    {
        /// <summary>
        /// Read from the current model on each use, so it follows a swap of the model instance, as
        /// Undo or Redo does.
        /// </summary>
        private static Landuse _undefined => CoreModelSingelton.Instance.GetUndefinedUse();

        public static void Run(List<LanduseData> landuseData, EditType editType)
        {
            // Runs for every edit type, even for Remove and ClearAll, which do not use the result.
            var landuses = landuseData.Select(x => x.ToLanduse()).ToList();
            switch (editType)
            {
                case EditType.Remove:
                    ClearExceptUndefined(landuseData);
                    break;

                case EditType.ClearAll:
                    ClearAllExceptUndefined();
                    break;

                case EditType.Edit:
                case EditType.Add:
                    //Note this does not currently remove unused LU's
                    landuses.ForEach(x => ReplaceCoreModelUse(x));
                    break;

                default:
                    break;
   
        
            }
        }

        //Clear all except undefined
        private static void ClearAllExceptUndefined()
        {
            ClearExceptUndefined(CoreModelSingelton.Instance.Landuses.Select(x => x.Id).ToList());
        }


        // Handles removal edits
        private static void ClearExceptUndefined(List<LanduseData> data)
        {
            ClearExceptUndefined(data.Select(x => x.Id).ToList());
        }

        //Removes list of Ids and marks parcels using it's use as undefined
        private static void ClearExceptUndefined(List<Guid> idsToClear)
        {
            //Exempt undefined use
            idsToClear = idsToClear.Except(new[] { _undefined.Id }).ToList();

            //Update any parcel that is using a removed use to undefined
            CoreModelSingelton.Instance.Parcels.Where(p => idsToClear.Contains(p.LandUse.Id))
                .ToList().ForEach(x => x.LandUse = _undefined);

            //Clear the landuesd
            CoreModelSingelton.Instance.Landuses.RemoveAll(x => idsToClear.Contains(x.Id));
        }

        //Assumed use was in the list
        //If found as existing in app update it. If ID is undefined (probably missing) then exit 
        private static void ReplaceCoreModelUse(Landuse use)
        {
            // Any use that matches undefined by id or by name, ignoring case, is left alone, so
            // undefined cannot be renamed, recoloured or duplicated.
            if (use.Id == _undefined.Id || use.Name.Equals(_undefined.Name, StringComparison.OrdinalIgnoreCase))
                return; //Silently exit

            var existingUse = CoreModelSingelton.Instance.Landuses.FirstOrDefault(lu => lu.Id == use.Id);
            if (existingUse != null)
            {
                // Updated in place, so parcels that already hold this object see the new name and
                // color.
                existingUse.Name = use.Name;
                existingUse.Color = use.Color;
            }
            else
            {
                CoreModelSingelton.Instance.Landuses.Add(use);
            } 
        }   
    }
}
