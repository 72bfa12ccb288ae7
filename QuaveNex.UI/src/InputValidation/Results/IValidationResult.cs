/*
 * Describes the result of checking a selection: the accepted objects, a message, and one of four
 * status values.
 */
using Rhino.DocObjects;

namespace QuaveNex.UI.InputValidation.Results;

public interface IValidationResult
{
    List<RhinoObject> ValidObjects { get; set; }
    string Message { get; set; }
    ValidationResult Result { get; set; }
}

public enum ValidationResult
{
    EmptyInput,
    All_Valid,
    Some_Valid,
    All_Invalid
}
