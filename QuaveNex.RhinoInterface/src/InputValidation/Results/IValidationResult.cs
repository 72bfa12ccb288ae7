/*
 * Shape of a validation outcome: the objects that passed, a message, and a category ranging from
 * empty input to all invalid.
 */
using QuaveNex.RhinoInterface.InputValidation.Validators;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.InputValidation.Results;

public interface IValidationResult
{
    public List<RhinoObject> ValidObjects { get; set; }
    public string Message { get; set; }
    public ValidationResult Result { get; set; }
}
public enum ValidationResult
{
    EmptyInput,
    All_Valid,
    Some_Valid,
    All_Invalid
};
