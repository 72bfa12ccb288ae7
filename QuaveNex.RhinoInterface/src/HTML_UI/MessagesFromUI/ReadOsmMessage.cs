/*
 * Imports an OpenStreetMap file. The file is read into an OSM model, and each kind of feature is
 * wrapped in its Rhino counterpart and added to the active document. The source file of every
 * imported object is then recorded, and the views are redrawn. Without a valid licence, an empty
 * state message is returned and nothing is touched.
 */
using QuaveNex.OSM;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.RhinoOSM;
using QuaveNex.RhinoInterface.RhinoOSM.Areas;
using QuaveNex.RhinoInterface.RhinoOSM.Polylines;
using Newtonsoft.Json;
using Rhino;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    /// <summary>
    /// Imports an OpenStreetMap file (the path PickFile returned) onto the map import layers.
    /// </summary>
    public class ReadOsmMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.ReadOsm;

        /// <summary>
        /// Filled from the filePath property of the UI's JSON when the converter deserialises the
        /// body.
        /// </summary>
        [JsonProperty("filePath")]
        public string FilePath { get; init; }

        public ModelStateMessage HandleMessage()
        {
            if (!RhinoEventHandler.ValidLicense)
            {
                return new();
            }
            // An unreadable file throws here, before anything is added to the document.
            if (!OSMFileReader.TryMakeOSMModelFromFile(FilePath, out var model))
            {
                throw new Exception($"Could not read the OpenStreetMap file {FilePath}");
            }

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            model.Highways.ForEach(x => new TransitRhOsm(x, doc).AddToDocument());
            model.LandParcels.ForEach(x => new LandParcelRhOsm(x, doc).AddToDocument());
            model.Buildings.ForEach(x => new BuildingRhOsm(x, doc).AddToDocument());
            model.NaturalAreas.ForEach(x => new NaturalClosedRhOsm(x, doc).AddToDocument());
            model.MiscAreas.ForEach(x => new MiscRhOsm(x, doc).AddToDocument());
            model.NaturalOpen.ForEach(x => new NaturalOpenRhOsm(x, doc).AddToDocument());
            model.BoundaryBarrier.ForEach(x => new BoundaryBarrierRhOsm(x, doc).AddToDocument());
            model.Power.ForEach(x => new PowerRhOsm(x, doc).AddToDocument());
            model.Waterways.ForEach(x => new WaterwayRhOsm(x, doc).AddToDocument());
            // The map is keyed by model object id, so re-importing an object with the same id
            // overwrites its recorded path.
            model.GetModelObjects().ForEach(x => OSMConstants.FilesByOsmId[x.Id.Value] = FilePath);
            doc.Views.Redraw();
            return new();
        }
    }
}
