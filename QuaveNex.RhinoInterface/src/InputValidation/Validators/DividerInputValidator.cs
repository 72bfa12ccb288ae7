/*
 * Filters the selected Rhino objects down to the curves accepted as parcel dividers and reports
 * the outcome. An empty list returns EmptyInput at once. Otherwise the objects can first be
 * limited to the divider layer. They are then kept only if they are curves of degree two or less
 * without self-intersections. The number removed decides between All_Valid, Some_Valid and
 * All_Invalid.
 */
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.InputValidation.Results;
using static System.Net.Mime.MediaTypeNames;
using Geometry = Rhino.Geometry;

namespace QuaveNex.RhinoInterface.InputValidation.Validators
{
    public class DividerInputValidator : IRhinoInputValidator<DividerInputValidationResult>
    {
        private bool _checkCorrectLayer;

        public DividerInputValidator(bool checkCorrectLayer = false)
        {
            _checkCorrectLayer = checkCorrectLayer;
        }

        public DividerInputValidationResult ValidateInput(List<RhinoObject>? rhinoObjs)
        {
            var RhDoc = RhinoDoc.ActiveDoc;

            var validObjs = new List<RhinoObject>();

            //No input selected
            if (rhinoObjs.Count == 0)
                return new DividerInputValidationResult(validObjs, ValidationResult.EmptyInput, $"Empty input\n{UIMessages.AddDividerInstruction}");

            // Taken before the layer filter, so objects dropped for their layer count as removed.
            // For example, 5 selected, 2 on another layer and 1 of degree 3 give 3 removed and
            // Some_Valid.
            var inputCount = rhinoObjs.Count;

            //Get objects on open curve layer
            if (_checkCorrectLayer)
            {
                var dividerLayerIndex = RhDoc.Layers.FindByFullPath("AIQ Urban Model::ParcelDivider", LayerConstants.DefaultLayerIndex);

                // If the layer does not exist, every object is dropped, which gives All_Invalid.
                if (dividerLayerIndex == LayerConstants.DefaultLayerIndex)
                    rhinoObjs = new List<RhinoObject>();
                else
                    rhinoObjs = rhinoObjs
                                    .Where(obj => obj.Attributes.LayerIndex == dividerLayerIndex)
                                    .ToList();
            }

            //Get filtered set of Rhino objects
            validObjs = rhinoObjs.Where(obj =>
            {
                // Open and closed curves are both accepted here; the self-intersection test uses a
                // 1e-6 tolerance.
                if (obj.Geometry is not Geometry.Curve crv)
                    return false;
                if (crv.Degree > 2)
                    return false;
                if (Geometry.Intersect.Intersection.CurveSelf(crv, 1e-6).Count > 0)
                    return false;
                return true;
            }).ToList();

            var numRemovedObjs = inputCount - validObjs.Count;
            // Stays empty when nothing was removed.
            var errorMessage = string.Empty;

            ValidationResult result;

            if (numRemovedObjs > 0)
            {
                errorMessage = $"Removed {numRemovedObjs.ToString()} objects";
                errorMessage += $"\n\n{UIMessages.AddDividerInstruction}";

                result = validObjs.Count == 0
                    ? ValidationResult.All_Invalid
                    : ValidationResult.Some_Valid;
            }
            else
            {
                result = ValidationResult.All_Valid;
            }


            return new DividerInputValidationResult(validObjs, result, errorMessage);
        }
    }
}
