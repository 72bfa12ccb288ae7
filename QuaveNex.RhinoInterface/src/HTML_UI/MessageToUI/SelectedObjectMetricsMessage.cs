/*
 * Turns the current selection of buildings, parcels, roads or dividers into a message with an
 * object kind, an item count and label/value text pairs, which BroadcastMessage sends over the
 * WebSocket comms. Each static factory sums its measures over the whole list, rounds them with
 * Modify.Round and passes them to the private constructor, so instances are made only inside the
 * class. FromEmpty covers the no-selection case with kind "Empty", count zero and no metrics.
 */
using BH.Engine.Geometry;
using QuaveNex.Core.Models;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.RhinoInterface.HTML_UI.MessageToUI
{
    /// <summary>
    /// Builds the key/value metrics shown for the current selection; each factory sets the object
    /// kind and item count.
    /// </summary>
    internal class SelectedObjectMetricsMessage : IMessageToUI
    {
        public string Type { get; } = "SelectedObjectMetricsMessage";
        public int ItemCount { get; }
        public string SelectedObjectType { get; }
        public List<(string key, string value)> Metrics { get; }

        /// <summary>
        /// Shown in place of a value whenever the selected items disagree on use or width.
        /// </summary>
        private const string _multipleObjects = "Multiple";

        private SelectedObjectMetricsMessage(string selectedObjectType, int itemCount, List<(string key, string value)> metrics)
        {
            SelectedObjectType = selectedObjectType;
            ItemCount = itemCount;
            Metrics = metrics;
        }
        public static SelectedObjectMetricsMessage FromBuildings(List<Building> buildings)
        {
            // Returns null for an empty list; FromEmpty builds the message for no selection.
            if (buildings.Count == 0)
            {
                return null;
            }
            // Sums before rounding to one decimal, e.g. 10.04 plus 20.03 gives 30.07, shown as
            // 30.1.
            double builtArea = Modify.Round(buildings.Sum(x => x.BUA()), 1);
            List<string> uses = buildings.Select(x => x.Use.Name).Distinct().ToList();
            // Shows the use name when every building shares it, otherwise "Multiple".
            string use = _multipleObjects;
            if (uses.Count == 1)
            {
                use = uses[0];
            }

            double footprintArea = Modify.Round(buildings.Sum(x => x.FootprintArea()), 1);
            // Numbers become text through double.ToString, so the decimal separator follows the
            // current culture.
            var metrics = new List<(string key, string value)>
            {
                ("Use", use),
                ("Built Area", builtArea.ToString()),
                ("Footprint Area", footprintArea.ToString()),
            };
            return new SelectedObjectMetricsMessage("Building", buildings.Count, metrics);
        }

        public static SelectedObjectMetricsMessage FromParcels(List<Parcel> parcels)
        {
            if (parcels.Count == 0)
            {
                return null;
            }

            // get land uses
            List<string> uses = parcels.Select(x => x.LandUse.Name).Distinct().ToList();
            // Uses are compared by name, so two land uses with the same name count as one.
            string use = _multipleObjects;
            if (uses.Count == 1)
            {
                use = uses[0];
            }

            // metrics
            double builtArea = Modify.Round(parcels.Sum(x => x.BUA()), 1);
            // A site area that rounds to 0 makes the FAR below a double division by zero, which
            // gives infinity or NaN rather than throwing.
            double siteArea = Modify.Round(parcels.Sum(x => x.Area()), 1);
            // FAR is taken from the already rounded sums, e.g. built area 250.0 over site area
            // 100.0 gives 2.5.
            double far = Modify.Round(builtArea / siteArea, 2);
            double perimeter = Modify.Round(parcels.Sum(x => x.Perimeter()), 1);

            var metrics = new List<(string key, string value)>
            {
                ("Use", use),
                ("Perimeter", perimeter.ToString()),
                ("Site Area", siteArea.ToString()),
                ("Built Area", builtArea.ToString()),
                ("FAR", far.ToString()),
            };
            return new SelectedObjectMetricsMessage("Parcel", parcels.Count, metrics);
        }

        public static SelectedObjectMetricsMessage FromRoads(List<Road> roads)
        {
            if (roads.Count == 0)
            {
                return null;
            }

            // get road width
            List<double> widths = roads.Select(x => x.Width).Distinct().ToList();
            // Widths are compared exactly, without rounding, so 6.0 and 6.0001 count as two and
            // show "Multiple".
            string width = _multipleObjects;
            if (widths.Count == 1)
            {
                width = widths[0].ToString();
            }

            // Length is the summed centreline length, rounded to one decimal; road width plays no
            // part in it.
            double length = Modify.Round(roads.Sum(x => x.Centerline.Length()), 1);
            var metrics = new List<(string key, string value)>
            {
                ("Width", width),
                ("Length", length.ToString())
            };

            // The panel receives roads under the type "Transit".
            return new SelectedObjectMetricsMessage("Transit", roads.Count, metrics);
        }

        public void BroadcastMessage()
        {
            // Sends this instance through the static WebSocketComms, so callers need no connection
            // of their own.
            Websockets.WebSocketComms.BroadcastMessage(this);
        }

        public static SelectedObjectMetricsMessage FromEmpty()
        {
            // Kept separate from the other factories, which return null on an empty list, so a
            // caller can clear the panel with this message.
            return new SelectedObjectMetricsMessage("Empty", 0, new List<(string key, string value)>());
        }

        public static SelectedObjectMetricsMessage FromDividers(List<ParcelDivider> dividers)
        {
            if (dividers.Count == 0)
            {
                return null;
            }

            // Sums the lengths of the divider curves and rounds to one decimal.
            double length = Modify.Round(dividers.Sum(x => x.Curve.ILength()), 1);

            var metrics = new List<(string key, string value)>
                {
                    ("Length", length.ToString())
                };

            // The count is the number of dividers, not the number of curve segments.
            return new SelectedObjectMetricsMessage("Divider", dividers.Count, metrics);
        }
    }
}
