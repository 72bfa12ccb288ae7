using QuaveNex.RhinoInterface.InputValidation.Results;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.InputValidation.Validators;

/// <summary>
/// Validates an input from within Rhino RH.
/// </summary>
public interface IRhinoInputValidator<TResult> where TResult : IValidationResult
{
    /// <summary>
    /// Validates a rhino input and outputs some result.
    /// </summary>
    /// <param name="rhinoObjs">Objects input from within Rhino</param>
    /// <returns>The derrived type of a <see cref="IValidationResult"/></returns>
    public TResult ValidateInput(List<RhinoObject> rhinoObjs);

}

/// <summary>
/// The type of Rhino objects to use for a Building.
/// </summary>
public enum BuildingInputType
{
    /// <summary>
    /// A curve represents a footprint.
    /// </summary>
    Footprint,
    /// <summary>
    /// A 3D representation of the building, exagerrated to show max potential building.
    /// </summary>
    Envelope
}
