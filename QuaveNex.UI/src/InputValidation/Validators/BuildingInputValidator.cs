/*
 * Filters a selection of Rhino objects down to those usable as building input, according to the
 * selector mode fixed at construction. Mass mode keeps only envelope object types. Footprint mode
 * keeps closed, non-self-intersecting curves of degree 2 or less, and any other mode keeps
 * nothing. Skipped counts are gathered into a newline-prefixed message. The status is EmptyInput
 * for an empty selection, All_Invalid when nothing remains, All_Valid when nothing was skipped,
 * and otherwise Some_Valid.
 */
using QuaveNex.UI.Constants;
using QuaveNex.UI.InputValidation.Results;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace QuaveNex.UI.InputValidation.Validators;
public class BuildingInputValidator : IRhinoInputValidator<BuildingInputValidationResult>
{
    /// <summary>
    /// Chosen once per validator; it picks which branch of ValidateInput runs on every call.
    /// </summary>
    private readonly Enums.BuildingSelectorMode _inputType;

    public BuildingInputValidator(Enums.BuildingSelectorMode inputType)
    {
        _inputType = inputType;
    }

    public BuildingInputValidationResult ValidateInput(List<Rhino.DocObjects.RhinoObject> rhinoObjs)
    {
        
        string invalidMessage = string.Empty;
        int invalidCount = 0;
        if (rhinoObjs.Count == 0)
        {
            return new BuildingInputValidationResult(new List<Rhino.DocObjects.RhinoObject>(), ValidationResult.EmptyInput,"Nothing Selected");
        }
        if (_inputType == Enums.BuildingSelectorMode.Mass)
        {
            //remove objects that aren't breps, extrusions or meshes
            invalidCount = rhinoObjs.RemoveAll(o => !RHGeneralConstants.BuildingEnvelopeObjectTypes.Contains(o.ObjectType));
            // RemoveAll edits the caller's list in place, so after Mass validation the passed list
            // holds only envelope types. This line is appended even when the count is zero.
            invalidMessage += "\nSkipped " + invalidCount + " objects because they were not a brep, extrusion or mesh.";
            //that doesn't neccesarily mean a shape yet but at least can try to create one from that
        } else if (_inputType == Enums.BuildingSelectorMode.Footprint)
        {
            //keep only curves, paired with their geometry
            var curveObjs = rhinoObjs
                .Where(o => o.ObjectType == Rhino.DocObjects.ObjectType.Curve)
                .Select(o => (Obj: o, Crv: o.Geometry as Rhino.Geometry.Curve))
                .ToList();
            // Each filter runs on the survivors of the one before, so the four counts never
            // overlap and add up to invalidCount. For example, a point, an open line and two
            // closed polylines give 1 + 0 + 1 + 0 = 2, so the result is Some_Valid.
            var nonCrvsRemoved = rhinoObjs.Count - curveObjs.Count;
            if(nonCrvsRemoved > 0)
            {
                invalidMessage += "\nSkipped " + nonCrvsRemoved + " objects that are not curves";
            }

            //omit crvs that are not lines, polylines or arcs
            var nonPolyLineRemoved = curveObjs
                .RemoveAll(crv => crv.Crv!.Degree > 2);
            if(nonPolyLineRemoved > 0)
            {
                invalidMessage += "\nSkipped " + nonPolyLineRemoved + " objects that are NURBs splines";
            }

            //only use closed crvs
            var openCrvsRemoved = curveObjs
                .RemoveAll(crv => !crv.Crv!.IsClosed);
            if (openCrvsRemoved > 0)
            {
                invalidMessage += "\nSkipped " + openCrvsRemoved + " selected objects that are not closed";
            }

            //omit crvs that are self-intersecting
            var selfIntersectingCrvs = curveObjs
                .RemoveAll(crv => Intersection.CurveSelf(crv.Crv!, 0.000001).Count > 0);
            // Any self-intersection event found at tolerance 0.000001 disqualifies the curve.
            if (selfIntersectingCrvs > 0)
            {
                invalidMessage += "\nSkipped " + selfIntersectingCrvs + " selected objects that are self-intersecting";
            }
            // Reassigning, rather than removing, leaves the caller's list untouched in Footprint
            // mode.
            rhinoObjs = curveObjs
                    .Select(x => x.Obj)
                    .ToList();

            invalidCount = nonCrvsRemoved + nonPolyLineRemoved + openCrvsRemoved + selfIntersectingCrvs;
        } else
        {
            // Unrecognised modes reject the whole selection, which the check below turns into
            // All_Invalid with an empty message.
            invalidCount = rhinoObjs.Count;
            rhinoObjs = new List<Rhino.DocObjects.RhinoObject>();
        }

        var result = invalidCount == 0 ? ValidationResult.All_Valid : ValidationResult.Some_Valid;

        if(rhinoObjs.Count == 0)
        {
            result = ValidationResult.All_Invalid;
        }
        return new BuildingInputValidationResult(rhinoObjs, result, invalidMessage);
    }
}
