using System.Collections.Concurrent;
using System.Drawing;
using QuaveNex.Core.Models;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI;
using QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using QuaveNex.RhinoInterface.HTML_UI.Websockets;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using WebSocketSharp;
using static QuaveNex.RhinoInterface.Constants.Enums;

namespace QuaveNex.Tests
{
    /// <summary>
    /// What the QuaveNex.RhinoInterface job tests share: a stand-in document, messages handled as the servers join them,
    /// and a page on the WebSocket. The site is a 100 x 100 study area "Site" split by a 10 wide road
    /// along x = 50, so the rebuild gives two parcels (left and right of the road).
    /// </summary>
    public abstract class DocumentTests : IDisposable
    {
        protected const string Model = "AIQ Urban Model::";
        protected readonly RhinoDoc doc = HostHooks.NewDocument("Site");
        protected static CoreModel Core => CoreModelSingelton.Instance;

        protected DocumentTests()
        {
            RhinoEventHandler.EventLock = false;
            RhinoEventHandler.HTMLViewModel = new(ModellingTool.Transit);
            RhinoEventHandler.ResetEventQueueAndObjects();
        }

        public void Dispose()
        {
            RhinoEventHandler.UnsubscribeModelEvents();
            HostHooks.DialogAnswer = null;
            HttpServerComms.StopServer(); // the servers on the test ports, for any later start on other ports
            WebSocketComms.StopServer();
        }

        // As HttpServerComms joins them: read the message, lock document events, handle it.
        protected static IMessageToUI Send(string json)
        {
            var message = MessageConverter.ConvertJsonToMessage(json);
            RhinoEventHandler.EventLock = true;
            var reply = message.HandleMessage();
            RhinoEventHandler.EventLock = false;
            HostHooks.RunIdle();
            return reply;
        }

        protected RhinoObject Draw(string layer, params double[] xy)
        {
            var points = Enumerable.Range(0, xy.Length / 2).Select(i => new Point3d(xy[2 * i], xy[2 * i + 1], 0));
            var id = doc.Objects.AddCurve(new PolylineCurve(points), new ObjectAttributes { LayerIndex = doc.Layers.AddPath(layer, Color.Black) });
            return doc.Objects.FindId(id);
        }

        protected RhinoObject Square(string layer, double x, double y, double size) => Draw(layer, x, y, x + size, y, x + size, y + size, x, y + size, x, y);

        protected List<RhinoObject> OnPath(string fullPath) => doc.Objects.Where(o => doc.Layers[o.Attributes.LayerIndex].FullPath == fullPath).ToList();

        protected List<RhinoObject> On(string layer) => OnPath(Model + layer);

        // A page connected to the WebSocket server: it keeps every JSON message it receives.
        protected sealed class Page : IDisposable
        {
            readonly WebSocket socket = new("ws://localhost:16400/");
            readonly BlockingCollection<JObject> received = new();

            public Page()
            {
                WebSocketComms.StartServer(16400);
                socket.OnMessage += (_, e) => received.Add(JObject.Parse(e.Data));
                socket.Connect();
                // The server takes the session in just after the handshake: wait until a broadcast arrives.
                while (!received.TryTake(out _, 100)) WebSocketComms.BroadcastMessage(new EmptyMessage());
            }

            public void Send(string json) => socket.Send(json);

            // The next message of the given Type (and selection type), passing over the others; meanwhile
            // the host's loop runs the UI-thread work, where the page's messages are handled.
            public JObject Next(string type, string selected = null)
            {
                for (var until = DateTime.Now.AddSeconds(5); DateTime.Now < until; HostHooks.RunIdle())
                    while (received.TryTake(out var m, 10))
                        if ((string)m["Type"] == type && (selected == null || (string)m["SelectedObjectType"] == selected))
                            return m;
                throw new TimeoutException(type);
            }

            public void Dispose() => socket.Close();
        }

        protected ModelStateMessage Rebuild()
        {
            Square(Model + "Study Area::Site", 0, 0, 100);
            Draw(Model + "Roads::CL::10", 50, -10, 50, 110);
            return (ModelStateMessage)Send("{\"messageType\":\"ModelState\"}");
        }
    }
}
