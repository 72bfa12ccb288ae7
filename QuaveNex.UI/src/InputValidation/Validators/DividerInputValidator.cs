/*
 * Keeps from a selection only curves of degree 2 or less that do not intersect themselves, open
 * ones included, and reports how many others were dropped. The input list is not modified because
 * the kept objects go into a new list. An empty selection returns EmptyInput with the divider
 * instructions. Otherwise the status is All_Valid, Some_Valid or All_Invalid, depending on the
 * removed and kept counts.
 */
using QuaveNex.UI.Constants;
using QuaveNex.UI.InputValidation.Results;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace QuaveNex.UI.InputValidation.Validators;
public class DividerInputValidator : IRhinoInputValidator<DividerInputValidationResult>
{
    public DividerInputValidationResult ValidateInput(List<RhinoObject> rhinoObjs)
    {
        List<RhinoObject> validObjects = new();


        if (rhinoObjs.Count == 0)
        {
            return new DividerInputValidationResult(validObjects, ValidationResult.EmptyInput, "Empty input\n" + UIMessages.AddDividerInstruction);
        }

        //make sure only curves
        validObjects = rhinoObjs
            .Where(obj =>
            {
                if (obj.Geometry is not Curve curve) return false;
                return (curve.Degree <= 2 && Intersection.CurveSelf(curve, 0.000001).Count == 0);
            })
            .ToList();

        //get some info on how it's gone
        int nInvalidObjects = rhinoObjs.Count - validObjects.Count;
        string invalidMessage = string.Empty;

        // The instructions are appended only when something was removed; a fully valid selection
        // gets an empty message.
        if (nInvalidObjects > 0)
        {
            invalidMessage = "Removed " + nInvalidObjects.ToString() + " objects";
            invalidMessage += "\n\n" + UIMessages.AddDividerInstruction;
        }

        var result = nInvalidObjects == 0 ? ValidationResult.All_Valid : ValidationResult.Some_Valid;

        if (validObjects.Count == 0)
        {
            result = ValidationResult.All_Invalid;
        }

        return new DividerInputValidationResult(validObjects, result, invalidMessage);
    }
}
