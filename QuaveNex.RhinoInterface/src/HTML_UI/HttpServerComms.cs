/*
 * Serves the web UI's files over HTTP on localhost and takes JSON messages from that page by POST,
 * answering each with a JSON reply. StartServer creates the listener, records the origin and
 * starts HandleRequestsAsync on a background task. StopServer clears the shared running flag and
 * closes the listener. The loop takes one request at a time: a POST is parsed, handled on Rhino's
 * UI thread through a TaskCompletionSource, and its result sent back. A GET is answered from the
 * UI folder only when the path stays inside that folder.
 */
using Rhino;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.Helpers;
using QuaveNex.RhinoInterface.HTML_UI.HtmlCommsClasses;
using QuaveNex.RhinoInterface.HTML_UI.MessagesFromUI;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Eto.Forms;
using Newtonsoft.Json;

namespace QuaveNex.RhinoInterface.HTML_UI
{
    public class HttpServerComms
    {
        static HttpListener _httpListener = new HttpListener();
        /// <summary>
        /// Shared by StartServer, StopServer and the request loop; the loop reads it once per pass,
        /// before waiting for the next request.
        /// </summary>
        private static bool _serverRunning = false;
        /// <summary>The origin of the page this server serves, the only one that may post to it.</summary>
        internal static string Origin { get; private set; }

        public static void StartServer(int port)
        {
            // A second call while running does nothing, so there is one listener and one loop.
            if (_serverRunning) return;
            _serverRunning = true;

            // A new listener is made on each start because a closed HttpListener cannot be started
            // again.
            _httpListener = new HttpListener();
            Origin = $"http://localhost:{port}";
            _httpListener.Prefixes.Add($"{Origin}/");
            _httpListener.Start();

            Task.Run(() => HandleRequestsAsync());
        }

        public static void StopServer()
        {
            if (!_serverRunning) return;

            _serverRunning = false;
            _httpListener.Stop();
            _httpListener.Close();
        }

        private static async Task HandleRequestsAsync()
        {
            while (_serverRunning)
            {
                // Queued to the UI thread before each wait, so viewport redraw is re-enabled and
                // refreshed once per loop pass.
                RhinoApp.InvokeOnUiThread(() =>
                {
                    RhinoDoc.ActiveDoc.Views.EnableRedraw(true, true, true);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                });

                var context = await _httpListener.GetContextAsync();
                var request = context.Request;
                var response = context.Response;

                try
                {
                    var vueHTML = FilePathConstants.VueHtmlPath;
                    // The root path maps to index.html; "/js/app.js" becomes "js/app.js", which is
                    // joined to the UI folder.
                    var relativePath = context.Request.Url.LocalPath == "/" ? "index.html" : context.Request.Url.LocalPath.TrimStart('/');
                    var filePath = System.IO.Path.Combine(vueHTML, relativePath);

                    // A CORS preflight gets the headers and a 200 with no body; continue skips
                    // everything below.
                    if (request.HttpMethod == "OPTIONS")
                    {
                        //Handles CORS preflight requests
                        response = AddCORSHeaders(response);
                        response.StatusCode = 200;
                        response.Close();
                        continue;
                    }
                    else if (request.HttpMethod == "POST" || request.HttpMethod == "post")
                    {
                        // A page from another origin may not post messages.
                        if (request.Headers["Origin"] is string origin && origin != Origin)
                        {
                            // Refused only when an Origin header is present and differs; a request
                            // without that header passes.
                            response.StatusCode = 403;
                            response.Close();
                            continue;
                        }

                        using (var reader = new System.IO.StreamReader(request.InputStream, request.ContentEncoding))
                        {
                            string receivedText = await reader.ReadToEndAsync();
                            var messageObj = MessageConverter.ConvertJsonToMessage(receivedText);

                            // Counts the message by type in the usage stats that UsageLogEmitter
                            // later broadcasts.
                            RhinoEventHandler.UseStatsMessage.Increment(messageObj.MessageType.ToString());
                            // EventLock stays set while the handler runs. On failure it is cleared
                            // inside the UI callback, and after a result it is cleared below.
                            RhinoEventHandler.EventLock = true;

                            // Carries the handler's result, or its exception, from the UI thread
                            // back to this loop without blocking a thread.
                            var tcs = new TaskCompletionSource<IMessageToUI>();

                            RhinoApp.InvokeOnUiThread(() =>
                            {
                                try
                                {
                                    tcs.SetResult(messageObj.HandleMessage());
                                }
                                catch (Exception ex)
                                {
                                    RhinoEventHandler.EventLock = false;
                                    tcs.SetException(ex);
                                }
                            });

                            // A handler exception is rethrown here and reaches the outer catch,
                            // which shows it and closes the response.
                            var uiMessage = await tcs.Task;


                            RhinoEventHandler.EventLock = false;

                            response = AddCORSHeaders(response);

                            string responseString = JsonConvert.SerializeObject(uiMessage);
                            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                            response.ContentLength64 = buffer.Length;
                            response.ContentType = "application/json";
                            using (Stream output = response.OutputStream)
                            {
                                await output.WriteAsync(buffer, 0, buffer.Length);
                            }
                            response.Close();
                        }
                    }


                    // A POST reaches this check after its reply is sent, but its method skips the
                    // block.
                    if (request.HttpMethod == "GET")
                    {
                        // The path must resolve inside the UI folder, so "/../other.txt" gets a
                        // 404 even if that file exists.
                        if (IsWithinFolder(vueHTML, filePath) && System.IO.File.Exists(filePath))
                        {
                            byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);
                            response.ContentType = GetContentType(filePath);
                            response.ContentLength64 = fileBytes.Length;
                            await response.OutputStream.WriteAsync(fileBytes, 0, fileBytes.Length);
                        }
                        else
                        {
                            response.StatusCode = 404;
                            byte[] notFoundBytes = System.Text.Encoding.UTF8.GetBytes("404 Not Found");
                            response.ContentLength64 = notFoundBytes.Length;
                            await response.OutputStream.WriteAsync(notFoundBytes, 0, notFoundBytes.Length);
                        }
                        response.Close();
                    }
                }
                catch (Exception ex)
                {
                    // The message box is shown on the UI thread. The response is closed only if
                    // its stream can still be written.
                    RhinoApp.InvokeOnUiThread(() =>
                    {
                        MessageBox.Show(ex.Message);
                    });
                    if (response.OutputStream.CanWrite)
                        response.Close();
                }
            }
        }

        private static bool IsWithinFolder(string baseFolder, string filePath)
        {
            var basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            var fullPath = System.IO.Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetContentType(string filePath)
        {
            // The extension is lower-cased, so ".PNG" matches. Anything unlisted, such as ".svg"
            // or ".json", is sent as application/octet-stream.
            switch (System.IO.Path.GetExtension(filePath).ToLower())
            {
                case ".html": return "text/html";
                case ".js": return "application/javascript";
                case ".css": return "text/css";
                case ".png": return "image/png";
                case ".jpg": return "image/jpeg";
                case ".gif": return "image/gif";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// Allows only this server's own origin and the listed methods. It returns the same
        /// response object so the call can be assigned back.
        /// </summary>
        private static HttpListenerResponse AddCORSHeaders(HttpListenerResponse response)
        {
            response.AddHeader("Access-Control-Allow-Origin", Origin);
            response.AddHeader("Access-Control-Allow-Methods", "POST, GET, OPTIONS");
            response.AddHeader("Access-Control-Allow-Headers", "Content-Type");
            return response;
        }
    }
}
