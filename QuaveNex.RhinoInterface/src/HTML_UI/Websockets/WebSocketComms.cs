/*
 * Owns one shared WebSocket server on localhost and registers RhinoWebSocketBehavior at the root
 * path. Other code uses it to push a JSON message to every connected client.
 */
using WebSocketSharp;
using WebSocketSharp.Server;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses;
using QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using System.Threading.Channels;
using QuaveNex.RhinoInterface.Constants;
using Newtonsoft.Json;
using Rhino;

namespace QuaveNex.RhinoInterface.HTML_UI.Websockets
{
    public class WebSocketComms
    {
        private static WebSocketServer _wss;
        private static string _serverUrl;

        public static void StartServer(int port)
        {
            // Nothing happens while a server is already listening; after StopServer, the next call
            // creates a new server.
            if (_wss?.IsListening ?? false)
                return;

            _serverUrl = $"ws://localhost:{port}";
            _wss = new WebSocketServer(_serverUrl);
            _wss.Start();
            _wss.AddWebSocketService<RhinoWebSocketBehavior>("/");
            
            Rhino.RhinoApp.WriteLine($"WebSocket Server is running on ws://localhost:{port}");
        }

        public static void BroadcastMessage(IMessageToUI message)
        {
            // Without a listening server, the message is dropped silently.
            if (_wss != null && _wss.IsListening)
            {
                var jsonMessage = JsonConvert.SerializeObject(message);

                _wss.WebSocketServices.Broadcast(jsonMessage);
                RhinoApp.WriteLine("Broadcasted message: " + jsonMessage);
            }
        }

        public static void StopServer()
        {
            _wss?.Stop();
        }
    }
}
