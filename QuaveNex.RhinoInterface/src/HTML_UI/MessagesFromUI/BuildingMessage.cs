/*
 * Converts the selected curves, Breps, meshes and extrusions into buildings with the requested
 * floor count and floor height. HandleMessage switches the app into building mode and parses the
 * generation start point. It then validates the filtered selection, builds building data from the
 * valid objects, deletes the originals and redraws through the output pipeline.
 */
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.RhinoBhomInterop;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Helpers;
using QuaveNex.UI.Helpers;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.States;
using QuaveNex.RhinoInterface.InputValidation.Results;
using QuaveNex.RhinoInterface.InputValidation.Validators;
using QuaveNex.RhinoInterface.Models;
using Newtonsoft.Json;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using System.Text.Json.Serialization;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    public class BuildingMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.Building;

        [JsonProperty("manual_generationType")]
        public string GenerationType;

        [JsonProperty("floorCount")]
        public int FloorCount { get; init; }

        [JsonProperty("floorHeight")]
        public double FloorHeight { get; init; }

        public ModelStateMessage HandleMessage()
        {
            //Update app state
            RhinoEventHandler.HTMLViewModel.AppMode = Enums.ModellingTool.Building;

            //Check for a valid generation type
            if (!Enum.TryParse(GenerationType, out Enums.BuildingGeneratorStartPoint inputType)) throw new Exception("Invalid building generation mode");

            //Assess the input
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            //Hard filtering
            List<ObjectType> allowedTypes = new()
            {ObjectType.Curve, ObjectType.Brep, ObjectType.Mesh, ObjectType.Extrusion};
            List<RhinoObject> initialFilter = doc.Objects.GetSelectedObjects(false, false)
                .Where(obj => allowedTypes.Contains(obj.ObjectType))
                .ToList();

            // The parsed start point decides what the validator accepts. Any result other than
            // All_Valid throws with its message and leaves the document unchanged.
            BuildingInputValidationResult buildingInput = new BuildingInputValidator(inputType).ValidateInput(initialFilter);
            if (buildingInput.Result != ValidationResult.All_Valid)
            {
                throw new Exception(buildingInput.Message);
            }

            //This means all objects are hidden
            if (buildingInput.ValidObjects.Count == 0)
            {
                // An empty valid set returns early, so nothing is deleted.
                return new();
            }

            // Building data is taken from the objects while they are still in the document, before
            // the delete below.
            List<RhinoBuildingData> buildingData = buildingInput.ValidObjects.Select(o => RhinoBuildingData.FromRhinoObject(o, FloorCount, FloorHeight)).ToList();

            // Deletes every object that passed the type filter, by id, not only the validated
            // ones.
            DocObjectHelpers.DeleteRhinoObjectsIfPresent(doc, initialFilter.Select(r => r.Id));

            //Add buildings
            RhinoEventHandler.UpdateSelectedBuildingsPosition(buildingData);
            // Updates the building positions, then redraws the model for the building tool.
            ModelBuilderPipelines.RhinoOutputPipeline(doc, Enums.ModellingTool.Building, true);

            return new();

        }
    }
}
