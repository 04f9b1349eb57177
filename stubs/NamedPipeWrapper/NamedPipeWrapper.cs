// Stand-in for the NamedPipeWrapper library (a named pipe server with typed messages), written from its callers
// (DalviVia.Services.InterprocessCommunicationService) over System.IO.Pipes. Each message travels as a 4-byte length
// followed by its UTF-8 text; only text messages (T = string) are carried.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace NamedPipeWrapper
{
    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection)
        where TRead : class where TWrite : class;

    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message)
        where TRead : class where TWrite : class;

    public delegate void PipeExceptionEventHandler(Exception exception);

    /// <summary>
    /// Accepts any number of clients on one pipe name; each client gets its own connection that reads on its own thread.
    /// </summary>
    public class NamedPipeServer<T> where T : class
    {
        private readonly string _pipeName;
        private readonly List<NamedPipeConnection<T, T>> _connections = new List<NamedPipeConnection<T, T>>();
        private NamedPipeServerStream _listening;
        private volatile bool _running;

        public event ConnectionEventHandler<T, T> ClientConnected;
        public event ConnectionEventHandler<T, T> ClientDisconnected;
        public event ConnectionMessageEventHandler<T, T> ClientMessage;
        public event PipeExceptionEventHandler Error;

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            _running = true;
            new Thread(ListenLoop) { IsBackground = true, Name = "NamedPipeServer " + _pipeName }.Start();
        }

        public void Stop()
        {
            _running = false;
            try { _listening?.Dispose(); } catch (Exception) { }
            lock (_connections)
            {
                foreach (var connection in _connections.ToArray())
                {
                    connection.Close();
                }
            }
        }

        public void PushMessage(T message)
        {
            lock (_connections)
            {
                foreach (var connection in _connections)
                {
                    connection.PushMessage(message);
                }
            }
        }

        private void ListenLoop()
        {
            while (_running)
            {
                try
                {
                    // Every client connects to an instance of this one pipe name and exchanges
                    // messages on it directly; NamedPipeWrapper's server first meets a client on
                    // the named pipe and then hands it a separate pipe of its own for the
                    // messages.
                    _listening = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances);
                    _listening.WaitForConnection();
                    if (!_running)
                    {
                        _listening.Dispose();
                        return;
                    }
                    var connection = new NamedPipeConnection<T, T>(_listening);
                    _listening = null;
                    connection.ReceiveMessage += (c, message) => ClientMessage?.Invoke(c, message);
                    connection.Disconnected += OnDisconnected;
                    connection.Error += (c, e) => Error?.Invoke(e);
                    lock (_connections)
                    {
                        _connections.Add(connection);
                    }
                    ClientConnected?.Invoke(connection);
                    connection.Open();
                }
                catch (Exception e)
                {
                    if (!_running)
                    {
                        return;
                    }
                    Error?.Invoke(e);
                    Thread.Sleep(500);
                }
            }
        }

        private void OnDisconnected(NamedPipeConnection<T, T> connection)
        {
            lock (_connections)
            {
                _connections.Remove(connection);
            }
            ClientDisconnected?.Invoke(connection);
        }
    }

    /// <summary>
    /// One connected client: reads messages on its own thread and writes messages to the client.
    /// </summary>
    public class NamedPipeConnection<TRead, TWrite> where TRead : class where TWrite : class
    {
        private static int _lastId;
        private readonly PipeStream _stream;
        private readonly object _writeLock = new object();

        public readonly int Id = Interlocked.Increment(ref _lastId);

        internal event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;
        internal event ConnectionEventHandler<TRead, TWrite> Disconnected;
        internal event Action<NamedPipeConnection<TRead, TWrite>, Exception> Error;

        internal NamedPipeConnection(PipeStream stream)
        {
            _stream = stream;
        }

        internal void Open()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "NamedPipeConnection " + Id }.Start();
        }

        /// <summary>
        /// Writes at once on the caller's thread under the lock, so the call waits until the pipe
        /// takes the bytes, and a failure goes to Error instead of being thrown; NamedPipeWrapper
        /// queues the message and writes it from the connection's own writer thread.
        /// </summary>
        public void PushMessage(TWrite message)
        {
            try
            {
                var bytes = Encoding.UTF8.GetBytes((string)(object)message);
                lock (_writeLock)
                {
                    // The length goes in the machine's byte order and the text has no serializer
                    // around it; NamedPipeWrapper writes the length in network byte order,
                    // followed by BinaryFormatter data.
                    _stream.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                    _stream.Write(bytes, 0, bytes.Length);
                    _stream.Flush();
                }
            }
            catch (Exception e)
            {
                Error?.Invoke(this, e);
            }
        }

        public void Close()
        {
            try { _stream.Dispose(); } catch (Exception) { }
        }

        private void ReadLoop()
        {
            try
            {
                byte[] length;
                while ((length = ReadExactly(4)) != null)
                {
                    var bytes = ReadExactly(BitConverter.ToInt32(length, 0));
                    if (bytes == null)
                    {
                        break;
                    }
                    ReceiveMessage?.Invoke(this, (TRead)(object)Encoding.UTF8.GetString(bytes));
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Error?.Invoke(this, e);
            }
            Close();
            Disconnected?.Invoke(this);
        }

        // Null when the client closed the pipe before the whole block came.
        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            var done = 0;
            while (done < count)
            {
                var read = _stream.Read(buffer, done, count - done);
                if (read == 0)
                {
                    return null;
                }
                done += read;
            }
            return buffer;
        }
    }
}
