/*
 * Holds a building validation outcome: the objects that passed, a ValidationResult code and the
 * message for the user, all settable after construction.
 */
using Rhino.Collections;
using Rhino.DocObjects;
using QuaveNex.RhinoInterface.InputValidation.Results;

namespace QuaveNex.RhinoInterface.InputValidation.Results
{
    public class BuildingInputValidationResult : IValidationResult
    {
        public List<RhinoObject> ValidObjects { get; set; }
        public string Message { get; set; }
        public ValidationResult Result{ get; set; }


        /// <summary>
        /// Takes the result code before the message, unlike the property order.
        /// </summary>
        public BuildingInputValidationResult(List<RhinoObject> validObjects, ValidationResult result,string message)
        {
            ValidObjects = validObjects;
            Message = message;
            Result = result;
        }
    }
}
