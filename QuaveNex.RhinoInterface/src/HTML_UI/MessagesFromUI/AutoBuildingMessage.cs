using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Factories;
using QuaveNex.Core.Factories.Models;
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.States;
using QuaveNex.RhinoInterface.InputValidation.Results;
using QuaveNex.RhinoInterface.InputValidation.Validators;
using BH.oM.Geometry;
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    internal class AutoBuildingMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; }

        [JsonProperty("autoGenerationType")]
        public AutoGenerationType AutoGenerationType { get; init; }

        [JsonProperty("setback")]
        public double Setback { get; init; }

        [JsonProperty("floorHeight")]
        public double FloorHeight { get; init; }

        [JsonProperty("maxHeight")]
        public double MaxHeight { get; init; }

        [JsonProperty("maxLength")]
        public double MaxLength { get; init; }

        [JsonProperty("floorDepth")]
        public double FloorDepth { get; init; }

        [JsonProperty("gfa")]
        public double GFA { get; init; }

        [JsonProperty("far")]
        public double FAR { get; init; }

        [JsonProperty("modeIsGFA")]
        public bool ModeIsGFA { get; init; }


        public ModelStateMessage HandleMessage()
        {
            // GetSelectedObjects(false, false) leaves out selected lights and grips.
            List<RhinoObject> selection = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false).ToList();

            //Check if the selection holds valid parcels
            BuildingInputValidationResult siteInput = new BuildingInputValidator(Constants.Enums.BuildingGeneratorStartPoint.WithinParcel).ValidateInput(selection);
            // Any result other than All_Valid aborts the whole request before any geometry is
            // converted, and the validator's message reaches the caller.
            if (siteInput.Result != ValidationResult.All_Valid)
            {
                throw new Exception(siteInput.Message);
            }

            //Convert the sites and link them to their parcels
            List<(ICurve, Guid?)> sites = siteInput.ValidObjects
                .Select(x => (x.Geometry as Rhino.Geometry.Brep, x.Id))
                .Select<(Rhino.Geometry.Brep, Guid), (ICurve, Guid?)>(x => (
                    x.Item1.ToBHoMXYOutline(),
                    CoreModelSingelton.Instance.Parcels.Find(p => p.ClientModelId == x.Item2)?.CoreModelId))
                .ToList();

            // Each site carries a nullable parcel id. It is null when no core-model parcel has a
            // ClientModelId equal to the selected object's id, and the factories receive it as it
            // is.
            List<BuildingLayout> layouts = new();
            // Row uses the primary-axis factory. Peripheral and any unrecognised value fall
            // through to the peripheral factory.
            switch (AutoGenerationType)
            {
                case AutoGenerationType.Row:
                    layouts = ComputeAutoRectangleLayouts(sites);
                    break;
                case AutoGenerationType.Peripheral:
                default:
                    layouts = ComputeAutoPeripheralLayouts(sites);
                    break;
            }
            // Runs once with the layouts from every site. If each factory returned null, the list
            // is empty and the pipeline still receives it.
            ModelBuilderPipelines.AutoGenerateBuildingsOnParcel(layouts, true);
            return new();
        }

        private List<BuildingLayout> ComputeAutoRectangleLayouts(List<(ICurve, Guid?)> sites)
        {
            // FloorDepth fills both the double-grid offset and the floor depth. ModeIsGFA picks
            // whether GFA or FAR is the target, and the other value is still passed along.
            PrimaryAxisBuildingData factorySetup = new(
                    FloorDepth, //doubleGridOffset
                    ModeIsGFA == true ? BuildingTargetMode.GFA : BuildingTargetMode.FAR, //siteMode
                    GFA, //GFA
                    FAR, //far
                    Setback, //setBack
                    MaxHeight, //maxHeight
                    MaxLength, //maxlength
                    FloorDepth, //floorDepth
                    FloorHeight //floorheight
                    );

            List<BuildingLayout> layouts = new();
            foreach ((ICurve, Guid?) item in sites)
            {
                BuildingLayout layout = new PrimarySiteAxisBuildingFactory(factorySetup).Generate(item.Item1, item.Item2);
                if (layout != null) layouts.Add(layout);
            }
            return layouts;
        }

        private List<BuildingLayout> ComputeAutoPeripheralLayouts(List<(ICurve, Guid?)> sites)
        {
            // Uses the same settings as the row layout plus a perimeter depth offset, which also
            // takes FloorDepth, so one depth value drives three parameters here.
            AutoPeripheralBuildingData factorySetup = new(
                    FloorDepth, //doubleGridOffset
                    FloorDepth, //perimeterDepthoffset
                    ModeIsGFA == true ? BuildingTargetMode.GFA : BuildingTargetMode.FAR, //siteMode
                    GFA, //GFA
                    FAR, //far
                    Setback, //setBack
                    MaxHeight, //maxHeight
                    MaxLength, //maxlength
                    FloorDepth, //floorDepth
                    FloorHeight //floorheight
                    );

            List<BuildingLayout> layouts = new();
            foreach ((ICurve, Guid?) item in sites)
            {
                BuildingLayout layout = new PeripheralBuildingFactory(factorySetup).Generate(item.Item1, item.Item2);
                if (layout != null) layouts.Add(layout);
            }
            return layouts;
        }
    }
}
