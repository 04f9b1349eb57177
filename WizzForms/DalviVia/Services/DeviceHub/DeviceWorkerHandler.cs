/*
 * Runs an external device host process and turns the messages it sends over the interprocess pipe
 * into card reader results. The constructor subscribes to the communication service so that each
 * incoming string goes to ProcessMessage. There, a failure token raises a warning, and anything
 * else is Base64-decoded and handed to the dataLoaded callback. Start launches the host, logs its
 * output lines and hooks Exited, so that a nonzero exit leads through Restart back to Start.
 * _isDisposing is shared by Dispose, the Exited handler and Restart, and stops new restarts once
 * disposal begins.
 */
using System;
using System.Diagnostics;
using System.Threading;
using SELVARIA.Shared;
using SELVARIA.Shared.ErrorHandler;
using DalviVia.EseekImageScanner;
using DalviVia.UI.Notifications;

namespace DalviVia.Services.DeviceHub
{
    internal class DeviceWorkerHandler:IDisposable
    {
        /// <summary>
        /// The current host process, which each Start replaces, so Dispose and ManualRestart act on
        /// the latest one.
        /// </summary>
        private Process _process;
        private readonly InterprocessCommunicationService _interprocessCommunicationService;
        private readonly Action<object> _dataLoaded;
        private bool _isDisposing;
        private bool _isRestarting;

        public DeviceWorkerHandler(InterprocessCommunicationService interprocessCommunicationService, Action<object> dataLoaded)
        {
            _interprocessCommunicationService = interprocessCommunicationService;
            _dataLoaded = dataLoaded;
            // Each message the service receives is passed to ProcessMessage as its raw string.
            _interprocessCommunicationService.MessageReceived += (sender, e) => { ProcessMessage(e.Data); };
        }

        public void Dispose()
        {
            try
            {
                // This is set before Kill so that the Exited handler, which Kill triggers, returns
                // without restarting.
                _isDisposing = true;
                if (!_process.HasExited)
                {
                    _process.Kill();
                }
                _process.Dispose();
            }
            catch (Exception e)
            {
                ErrorHelper.Instance.ProcessException(e);
            }
        }

        public void Start()
        {
            // Output is redirected so the host's stdout and stderr lines can be logged;
            // EnableRaisingEvents is needed for Exited to fire. A previous host's process is released first.
            _process?.Dispose();
            _process = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "DeviceHost.exe",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };

            _process.OutputDataReceived += (sender, eventArgs) =>
            {
                if (!string.IsNullOrEmpty(eventArgs.Data))
                {
                    var content = $"Info: {eventArgs.Data}";
                    ReaderLogger.Instance.Write(content);
                }
            };

            _process.ErrorDataReceived += (sender, eventArgs) =>
            {
                if (!string.IsNullOrEmpty(eventArgs.Data))
                {
                    var content = $"Error: {eventArgs.Data}";
                    ReaderLogger.Instance.Write(content);
                }
            };

            _process.Exited += (sender, eventArgs) =>
            {
                _isRestarting = true;
                if (_isDisposing)
                {
                    //Disposing
                    return;
                }

                // For example, exit code 0 leaves the host stopped. Exit code 1, or the nonzero
                // code left by Kill, goes to Restart and a fresh Start.
                if (_process.ExitCode != 0)
                {
                    Restart();
                }
            };

            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        private void Restart()
        {
            // Blocks the Exited callback for half a second, then, unless disposal began meanwhile,
            // builds a new process and reattaches all handlers.
            Thread.Sleep(500);
            if (_isDisposing)
            {
                return;
            }
            Start();
        }

        /// <summary>
        /// This starts nothing itself. Killing the host fires Exited, and with a nonzero exit code
        /// and _isDisposing false, that handler restarts the host after the delay.
        /// </summary>
        public void ManualRestart()
        {
            _process.Kill();
        }

        private void ProcessMessage(string data)
        {
            try
            {
                // The failure token is checked before decoding because, at 15 characters, it is
                // not valid Base64 and would throw.
                if (data == "CapturingFailed")
                {
                    NotificationManager.Instance.NotifyWarn("Failed to capture image. Please try again.",
                        "M280 Reader");
                    return;
                }

                // Any other message is treated as Base64 bytes. A malformed string throws
                // FormatException, which the catch reports, and the callback is not called.
                var bytes = Convert.FromBase64String(data);
                _dataLoaded.Invoke(
                    new EseekCardReaderResult(bytes));
            }
            catch (Exception e)
            {
                ErrorHelper.Instance.ProcessException(e);
            }
        }
    }
}
