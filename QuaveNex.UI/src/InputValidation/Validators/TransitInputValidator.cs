/*
 * Keeps from a selection only curves, open or closed, of degree 2 or less that do not intersect
 * themselves, and leaves the input list unmodified. Messages carry the removed count plus the road
 * instruction text. Empty input returns EmptyInput, and otherwise the status is All_Valid,
 * Some_Valid or All_Invalid, depending on the removed and kept counts.
 */
using QuaveNex.UI.Constants;
using QuaveNex.UI.InputValidation.Results;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace QuaveNex.UI.InputValidation.Validators;
public class TransitInputValidator : IRhinoInputValidator<TransitInputValidationResult>
{
    public TransitInputValidationResult ValidateInput(List<RhinoObject> rhinoObjs)
    {
        List<RhinoObject> validObjects = new();
        if(rhinoObjs.Count == 0)
        {
            return new TransitInputValidationResult(validObjects, ValidationResult.EmptyInput, "Empty input\n" + UIMessages.RoadInstruction);
        }
        

        //make sure only curves
        validObjects = rhinoObjs
            .Where(obj => {
                if (obj.Geometry is not Curve curve) return false;
                return (curve.Degree <= 2 && Intersection.CurveSelf(curve, 0.000001).Count == 0);
            })
            .ToList();

        //get some info on how it's gone
        int nInvalidObjects = rhinoObjs.Count - validObjects.Count;
        string invalidMessage = string.Empty;
        
        if (nInvalidObjects > 0)
        {
            invalidMessage = "Removed " + nInvalidObjects.ToString() + " objects";
            invalidMessage += "\n\n" + UIMessages.RoadInstruction;
        }

        var result = nInvalidObjects == 0 ? ValidationResult.All_Valid : ValidationResult.Some_Valid;

        // This override wins over Some_Valid, so a selection with no survivors always ends as
        // All_Invalid.
        if(validObjects.Count == 0)
        {
            result = ValidationResult.All_Invalid;
        }

        return new TransitInputValidationResult(validObjects, result, invalidMessage);
    }
}
