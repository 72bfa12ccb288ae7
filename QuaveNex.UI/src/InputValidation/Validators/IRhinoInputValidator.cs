/*
 * Validators check a list of Rhino objects and return their own result type; building input is
 * either a footprint or an envelope.
 */
using QuaveNex.UI.InputValidation.Results;
using Rhino.DocObjects;

namespace QuaveNex.UI.InputValidation.Validators;

public interface IRhinoInputValidator<TResult> where TResult : IValidationResult
{
    TResult ValidateInput(List<RhinoObject> rhinoObjs);
}

public enum BuildingInputType
{
    Footprint,
    Envelope
}
