/*
 * Bundles a study validation outcome: the closed curves kept, a ValidationResult status and a
 * message, stored by the constructor as given. The validator fills Message with a removal count
 * plus study instructions.
 */
using SC = QuaveNex.UI.InputValidation.Results;
using Rhino.DocObjects;
namespace QuaveNex.UI.InputValidation.Results;

public class StudyInputValidationResult : IValidationResult
{
    public List<RhinoObject> ValidObjects {get; set; }
    public string Message { get; set; }
    public SC.ValidationResult Result { get; set; }

    public StudyInputValidationResult(List<RhinoObject> validObjects, SC.ValidationResult result, string message)
    {
        ValidObjects = validObjects;
        Message = message;
        Result = result;
    }
}
