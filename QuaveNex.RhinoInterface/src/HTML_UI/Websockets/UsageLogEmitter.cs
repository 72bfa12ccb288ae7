/*
 * Every two minutes, merges the usage log file into the in-memory stats if the file exists. It
 * then broadcasts the stats to all WebSocket clients and starts a fresh stats object. The
 * _isRunning flag keeps a second call from starting a second loop.
 */
using Newtonsoft.Json;
using QuaveNex.RhinoInterface.Constants;
using QuaveNex.RhinoInterface.CoreModelInterface;
using QuaveNex.RhinoInterface.HTML_UI.MessageToUI;
using System;
using System.Threading;

namespace QuaveNex.RhinoInterface.HTML_UI.Websockets
{
    public static class UsageLogEmitter
    {
        static bool _isRunning = false;
        public static async void RunPeriodicUsageLogEmitter()
        {
            if (_isRunning)
                return;

            _isRunning = true;

            var interval = TimeSpan.FromMinutes(2);
            var timer = new PeriodicTimer(interval);

            // The timer is never disposed here, so this loop keeps ticking for the life of the
            // process.
            while (await timer.WaitForNextTickAsync())
            {
                var fileName = FilePathConstants.GetUsageLogPath();

                // A log that can't be read is skipped for this tick, so the emitter keeps running.
                try
                {
                    if (System.IO.File.Exists(fileName))
                    {
                        var fileMessage = JsonConvert.DeserializeObject<UsageStatsMessage>(System.IO.File.ReadAllText(fileName));
                        RhinoEventHandler.UseStatsMessage.Combine(fileMessage);
                    }
                }
                catch (Exception)
                {
                }

                WebSocketComms.BroadcastMessage(RhinoEventHandler.UseStatsMessage);
                // The reset happens even when no WebSocket server is listening, so the counts from
                // that interval are not broadcast.
                RhinoEventHandler.UseStatsMessage = new UsageStatsMessage();

            }
        }
    }
}
