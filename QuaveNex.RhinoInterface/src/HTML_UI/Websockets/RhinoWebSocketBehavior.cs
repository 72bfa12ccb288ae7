/*
 * Handles each WebSocket connection from the UI. A text message is parsed into a message object,
 * handled on Rhino's UI thread, and the reply is sent back on the same connection. A failure is
 * shown in a message box and answered with an EmptyMessage, so the client still gets a reply.
 */
using WebSocketSharp;
using WebSocketSharp.Server;
using Newtonsoft.Json;
using System;
using Rhino;
using QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses;
using QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;

namespace QuaveNex.RhinoInterface.HTML_UI.Websockets
{
    public class RhinoWebSocketBehavior : WebSocketBehavior
    {
        private bool _isProcessing;

        /// <summary>
        /// The check accepts clients that send no Origin header, as well as the page from the HTTP
        /// server's origin.
        /// </summary>
        public RhinoWebSocketBehavior()
        {
            // Only the page the HTTP server serves may connect; a page from another origin is refused.
            OriginValidator = origin => origin == null || origin == HttpServerComms.Origin;
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            RhinoApp.WriteLine("Received message from Vue UI: " + e.Data);
            try
            {
                // A message that arrives while another is being handled on this connection is
                // dropped with no reply.
                if (_isProcessing)
                {
                    return;
                }
                _isProcessing = true;

                var messageObj = MessageConverter.ConvertJsonToMessage(e.Data);

                // Handled on the UI thread, as the HTTP server does, since handlers use the document and dialogs.
                var tcs = new TaskCompletionSource<IMessageToUI>();
                RhinoApp.InvokeOnUiThread(() =>
                {
                    try
                    {
                        tcs.SetResult(messageObj.HandleMessage());
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
                // Blocks this socket thread until the UI thread finishes; a handler exception is
                // rethrown here and reaches the catch below.
                var returnMessageObj = tcs.Task.GetAwaiter().GetResult();

                SendMessage(returnMessageObj);
            }
            catch (Exception ex)
            {
                RhinoApp.InvokeOnUiThread(() =>
                {
                    Eto.Forms.MessageBox.Show(ex.Message);
                });
                SendMessage(new EmptyMessage());
            }
            finally
            {
                _isProcessing = false;
            }
        }
        public void SendMessage(IMessageToUI message)
        {
            var jsonMessage = JsonConvert.SerializeObject(message);
            Send(JsonConvert.SerializeObject(message));
            RhinoApp.WriteLine("Sending message to UI\n" + jsonMessage);
        }
    }
}
