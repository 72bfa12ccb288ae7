/*
 * Keeps from a selection only closed curves of degree 2 or less that do not intersect themselves,
 * and reports how many others were dropped, leaving the input list unmodified. Empty input gives
 * EmptyInput with the study instructions. Otherwise the status follows the counts: for example, 3
 * selected and 1 kept gives Some_Valid, and 0 kept gives All_Invalid.
 */
using QuaveNex.UI.Constants;
using QuaveNex.UI.InputValidation.Results;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace QuaveNex.UI.InputValidation.Validators;
public class StudyInputValidator : IRhinoInputValidator<StudyInputValidationResult>
{
    public StudyInputValidationResult ValidateInput(List<RhinoObject> rhinoObjs)
    {
        List<RhinoObject> validObjects = new();


        if (rhinoObjs.Count == 0)
        {
            return new StudyInputValidationResult(validObjects, ValidationResult.EmptyInput, "Empty input\n" + UIMessages.AddStudyInstruction);
        }

        //make sure only curves
        validObjects = rhinoObjs
            .Where(obj =>
            {
                if (obj.Geometry is not Curve curve) return false;
                // Because && short-circuits, open or higher-degree curves never reach the
                // self-intersection search at tolerance 0.000001.
                return (curve.IsClosed && curve.Degree <= 2 && Intersection.CurveSelf(curve, 0.000001).Count == 0);
            })
            .ToList();

        //get some info on how it's gone
        int nInvalidObjects = rhinoObjs.Count - validObjects.Count;
        string invalidMessage = string.Empty;

        if (nInvalidObjects > 0)
        {
            invalidMessage = "Removed " + nInvalidObjects.ToString() + " objects";
            invalidMessage += "\n\n" + UIMessages.AddStudyInstruction;
        }

        var result = nInvalidObjects == 0 ? ValidationResult.All_Valid : ValidationResult.Some_Valid;

        if (validObjects.Count == 0)
        {
            result = ValidationResult.All_Invalid;
        }

        return new StudyInputValidationResult(validObjects, result, invalidMessage);
    }
}
