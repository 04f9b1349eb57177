/*
 * Hosts a named pipe server that exchanges string messages with a client process. It raises
 * MessageReceived for each incoming message and ClientConnected for each connection. Start must
 * run before Send or Dispose, since both use the server it creates. Outgoing objects are
 * JSON-serialized and pushed through the server, and incoming strings are passed on unchanged in
 * IpcMessageReceivedEventArgs.
 */
using System;
using System.Threading;
using SELVARIA.Shared.ErrorHandler;
using Newtonsoft.Json;
using NamedPipeWrapper;

namespace DalviVia.Services
{
    public class InterprocessCommunicationService
    {
        private NamedPipeServer<string> _server;

        public void Start()
        {
            // The server is built here, so Send and Dispose find it at once, and started on a
            // background thread, so Start returns at once and the thread will not keep the app alive on exit.
            _server = new NamedPipeServer<string>("idscannet-wf-pipe");
            new Thread(() =>
            {
                // All handlers are attached before _server.Start, so no connection or message
                // arrives unhandled.
                _server.Error += exception => ErrorHelper.Instance.ProcessException(exception);
                _server.ClientDisconnected += connection => { };
                _server.ClientConnected += connection => { ClientConnected?.Invoke(this, EventArgs.Empty); };
                _server.ClientMessage += ServerOnClientMessage;
                _server.Start();
            })
            { IsBackground = true }.Start();
        }

        public event EventHandler<IpcMessageReceivedEventArgs> MessageReceived;

        public event EventHandler ClientConnected;

        /// <summary>
        /// Exceptions thrown by MessageReceived subscribers are caught and reported here, so they
        /// do not propagate into the pipe server.
        /// </summary>
        private void ServerOnClientMessage(NamedPipeConnection<string, string> namedPipeConnection, string message)
        {
            try
            {
                MessageReceived?.Invoke(this, new IpcMessageReceivedEventArgs(message));
            }
            catch (Exception e)
            {
                ErrorHelper.Instance.ProcessException(e);
            }
        }

        /// <summary>
        /// Both Send overloads produce the same JSON. A string argument is sent as a quoted JSON
        /// string, so abc goes out as "abc" with the quotes.
        /// </summary>
        public void Send(object data)
        {
            var serializedData = JsonConvert.SerializeObject(data);
            _server.PushMessage(serializedData);
        }

        public void Send<T>(T data)
        {
            var serializedData = JsonConvert.SerializeObject(data);
            _server.PushMessage(serializedData);
        }

        /// <summary>
        /// The class does not implement IDisposable, so callers must call this explicitly to stop
        /// the server.
        /// </summary>
        public void Dispose()
        {
            _server.Stop();
        }
    }

    public class IpcMessageReceivedEventArgs : EventArgs
    {
        public string Data { get; }

        public IpcMessageReceivedEventArgs(string data)
        {
            Data = data;
        }
    }
}
