/*
 * Turns the selected line and polyline curves into parcel dividers. HandleMessage makes sure the
 * divider layer exists, keeps only degree-one curves, and converts each to BHoM, rejecting null or
 * self-intersecting results. It moves accepted curves onto the divider layer, reports how many
 * objects were dropped and sends the rest to the divider pipeline.
 */
using QuaveNex.Core.Models;
using QuaveNex.Core.Pipeline.CreationData;
using QuaveNex.RhinoBhomInterop;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.Helpers;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.States;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Text.Json.Serialization;
using Point = Rhino.Geometry.Point;

namespace QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI
{
    /// <summary>
    /// Represents a divider message that handles the creation of divider lines.
    /// </summary>
    public class DividerMessage : IMessageFromUI<ModelStateMessage>
    {
        public TypeOfMessage MessageType { get; init; } = TypeOfMessage.Divider;

        /// <summary>
        /// Handles the divider message by creating divider lines based on the selected objects.
        /// </summary>
        /// <returns>A ModelStateMessage object.</returns>
        public ModelStateMessage HandleMessage()
        {
            RhinoEventHandler.HTMLViewModel.AppMode = Enums.ModellingTool.Dividers;
            
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            
            // The layer is created or fetched before the selection check, so it exists even when
            // the request then throws.
            int layerIndex = LayerHelpers.CreateOrGetLayerIndex(doc, LayerConstants.ParcelDividerLayer, LayerConstants.ParcelDividerColour);
            
            List<RhinoObject> selection = doc.Objects.GetSelectedObjects(false, false).ToList();
            
            if (!selection.Any())
            {
                throw new Exception(UIMessages.AddDividerInstruction);
            }

            //Get only degree one curves
            List<RhinoObject> lineAndPolylineCurves = selection.Where(obj => obj.ObjectType == ObjectType.Curve && (obj.Geometry as Curve).Degree < 2).ToList();
            // Counts objects rejected by type, and conversion failures are added in the loop. For
            // example, 5 selected objects with 3 line curves, one of them self-intersecting,
            // report 2 + 1 = 3.
            int nonReadyRemoved = selection.Count() - lineAndPolylineCurves.Count ;

            //Convert to bhom and filter out self intersecting
            List<DividerData> dividers = new();
            foreach (RhinoObject initialObj in lineAndPolylineCurves)
            {
                var converted = (initialObj.Geometry as Curve).ToBHoM2DegreeCrv();
                
                if (converted == null || BH.Engine.Geometry.Query.IIsSelfIntersecting(converted))
                {
                    nonReadyRemoved ++;
                    continue;
                }
                DividerData divider = new DividerData(converted, initialObj.Id);
                dividers.Add(divider);
                // Only accepted curves are moved to the divider layer; rejected ones stay where
                // they were.
                initialObj.ChangeLayer(layerIndex);
            };

            //MessageBox Nonready features
            if (nonReadyRemoved > 0)
            {
                MessageBox.Show($"Removed {nonReadyRemoved} objects from selection that were either" +
                    $"\n 1. Not lines or polylines " +
                    $"\n 2. Self intersecting", 
                    MessageBoxType.Information);
            }

            if (dividers.Any())
            {
                // The pipeline runs only when at least one curve survived. A selection where every
                // curve is rejected just shows the message and returns.
                ModelBuilderPipelines.AddOrUpdateParcelDividerPipeline(dividers, updateRhino: true);
            }
            return new();
        }
    }

}
