/*
 * Keeps only the selected objects that are closed curves of degree two or less without
 * self-intersections. It returns EmptyInput for an empty list and All_Valid when none were
 * removed. Otherwise it returns Some_Valid or All_Invalid with a message counting the removals.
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
    public class StudyInputValidator : IRhinoInputValidator<StudyInputValidationResult>
    {
        public StudyInputValidationResult ValidateInput(List<RhinoObject>? rhinoObjs)
        {
            var validObjs = new List<RhinoObject>();

            //No input selected
            if (rhinoObjs.Count == 0)
                return new StudyInputValidationResult(validObjs, ValidationResult.EmptyInput, $"Empty input\n{UIMessages.AddStudyInstruction}");

            //Get filtered set of Rhino objects
            validObjs = rhinoObjs.Where(obj =>
            {
                if (obj.Geometry is not Geometry.Curve crv)
                    return false;
                // Unlike the divider and transit checks, this one rejects open curves.
                if (!crv.IsClosed)
                    return false;
                if (crv.Degree > 2)
                    return false;
                if (Geometry.Intersect.Intersection.CurveSelf(crv, 1e-6).Count > 0)
                    return false;
                return true;
            }).ToList();


            // For example, 4 curves with 1 open give 1 removed, the message "Removed 1 objects"
            // followed by the instruction, and Some_Valid.
            var numRemovedObjs = rhinoObjs.Count - validObjs.Count;
            var errorMessage = string.Empty;

            ValidationResult result;

            if (numRemovedObjs > 0)
            {
                errorMessage = $"Removed {numRemovedObjs.ToString()} objects";
                errorMessage += $"\n\n{UIMessages.AddStudyInstruction}";

                // All_Invalid only when every object was removed.
                result = validObjs.Count == 0
                    ? ValidationResult.All_Invalid
                    : ValidationResult.Some_Valid;
            }
            else
            {
                result = ValidationResult.All_Valid;
            }


            return new StudyInputValidationResult(validObjs, result, errorMessage);
        }
    }
}
