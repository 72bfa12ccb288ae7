/*
 * Filters selected Rhino objects for building generation by the start point given at construction,
 * removing unsuitable objects and adding one skip line per reason to the message. Empty input
 * returns EmptyInput at once. Otherwise the result is All_Valid when nothing was skipped,
 * Some_Valid when some were, and All_Invalid when nothing is left.
 */
using QuaveNex.Core.Models;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.InputValidation.Results;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Geometry = Rhino.Geometry;

namespace QuaveNex.RhinoInterface.InputValidation.Validators
{
    public class BuildingInputValidator : IRhinoInputValidator<BuildingInputValidationResult>
    {
        private readonly Constants.Enums.BuildingGeneratorStartPoint _inputType;

        public BuildingInputValidator(Constants.Enums.BuildingGeneratorStartPoint inputType)
        {
            _inputType = inputType;
        }

        public BuildingInputValidationResult ValidateInput(List<RhinoObject> rhinoObjs)
        {
            var invalidInputMessage = string.Empty;
            var invalidInputCount = 0;

            if (rhinoObjs.Count == 0)
                return new BuildingInputValidationResult(new List<RhinoObject>(), ValidationResult.EmptyInput, "Nothing Selected");

            switch (_inputType)
            {
                case Constants.Enums.BuildingGeneratorStartPoint.Mass:

                    // RemoveAll works on the caller's list, so the caller's own list loses the
                    // rejected objects too.
                    invalidInputCount = rhinoObjs.RemoveAll(o => RHGeneralConstants.BuildingEnvelopeObjectTypes.Contains(o.ObjectType) == false);
                    invalidInputMessage += $"\nSkipped {invalidInputCount} objects because they were not a brep, extrusion or mesh.";

                    break;

                case Constants.Enums.BuildingGeneratorStartPoint.Footprint:

                    // Each curve is kept paired with its object, so the survivors can be mapped
                    // back to Rhino objects at the end.
                    var curves = rhinoObjs
                        .Where(o => 
                        o.ObjectType == ObjectType.Curve)
                        .Select(o => (o, o.Geometry as Geometry.Curve))
                        .ToList();
                    var nonCurves = rhinoObjs.Count - curves.Count;
                    if (nonCurves > 0)
                        invalidInputMessage += $"\nSkipped {nonCurves} objects that are not curves";

                    // Degree 1 and 2 curves pass; anything of degree 3 or higher is counted here.
                    var splines = curves.RemoveAll(crv => crv.Item2.Degree > 2);
                    if (splines > 0)
                        invalidInputMessage += $"\nSkipped {splines} objects that are NURBs splines";

                    // Each filter runs only on what earlier filters left, so an object is counted
                    // under one reason at most.
                    var notClosed = curves.RemoveAll(crv => !crv.Item2.IsClosed);
                    if (notClosed > 0)
                        invalidInputMessage += $"\nSkipped {notClosed} selected objects that are not closed";

                    // Any self-intersection event found at a 1e-6 tolerance rejects the curve.
                    var selfIntersecting = curves.RemoveAll(crv => Geometry.Intersect.Intersection.CurveSelf(crv.Item2, 1e-6).Count > 0);
                    if (selfIntersecting > 0)
                        invalidInputMessage += $"\nSkipped {selfIntersecting} selected objects that are self-intersecting";

                    rhinoObjs = curves.Select(x => x.o).ToList();

                    // For example, 10 selected with 3 non-curves, 1 spline, 2 open and 0
                    // self-intersecting gives 6 invalid and 4 kept.
                    invalidInputCount = nonCurves + splines + notClosed + selfIntersecting;

                    break;

                case Constants.Enums.BuildingGeneratorStartPoint.WithinParcel:

                    // && binds tighter than ||, so this keeps extrusions, or breps whose first
                    // surface is planar, and in both cases only if some core model parcel has this
                    // object's id as its ClientModelId.
                    var parcelObjects = rhinoObjs.Where(x =>
                        (x.ObjectType == ObjectType.Extrusion ||
                        x.ObjectType == ObjectType.Brep &&
                        (x.Geometry as Brep).Surfaces[0].IsPlanar()) &&
                        CoreModelSingelton.Instance.Parcels.Any(parcel => parcel.ClientModelId == x.Id)
                        ).ToList();

                    invalidInputCount = rhinoObjs.Count - parcelObjects.Count;
                    if (invalidInputCount > 0)
                        invalidInputMessage += $"\nSkipped {invalidInputCount} selected objects that are not parcels";

                    rhinoObjs = parcelObjects;

                    break;

                // An unhandled start point rejects every object, which ends as All_Invalid.
                default:

                    invalidInputCount = rhinoObjs.Count;
                    rhinoObjs = new List<RhinoObject>();

                    break;
            }

            var result = invalidInputCount == 0
                ? ValidationResult.All_Valid
                : ValidationResult.Some_Valid;

            // An empty result overrides the count, so All_Invalid wins over Some_Valid.
            if (rhinoObjs.Count == 0)
                result = ValidationResult.All_Invalid;


            return new BuildingInputValidationResult(rhinoObjs, result, invalidInputMessage);
        }
    }
}
