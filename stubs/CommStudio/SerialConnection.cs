// Stand-in for the CommStudio serial communications library (not available here): a serial connection that
// opens the port device (e.g. /dev/ttyUSB0, or a socat pty) as a stream, applies the line settings (baud rate,
// data bits, parity, stop bits, handshake) to it through termios with Mono's native serial helper, and reads it on
// its own thread.
using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

namespace CommStudio.Connections
{
	public class DataReceivedEventArgs : EventArgs
	{
		public DataReceivedEventArgs(byte[] data)
		{
			Data = data;
		}

		public byte[] Data { get; private set; }
	}

	public class SerialConnection : IDisposable
	{
		private FileStream _stream;
		private Thread _thread;

		private readonly int _baudRate;
		private readonly int _dataBits;
		private readonly Parity _parity;
		private readonly StopBits _stopBits;
		private readonly Handshake _handshake;

		public SerialConnection(string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake)
		{
			PortName = portName;
			_baudRate = baudRate;
			_dataBits = dataBits;
			_parity = parity;
			_stopBits = stopBits;
			_handshake = handshake;
		}

		// The termios call of Mono's System.IO.Ports (libMonoPosixHelper).
		[DllImport("MonoPosixHelper", SetLastError = true)]
		private static extern bool set_attributes(int fd, int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake);

		public string PortName { get; private set; }

		public bool IsOpen
		{
			get { return _stream != null; }
		}

		/// <summary>Raised on the reading thread with each chunk read from the port.</summary>
		public event EventHandler<DataReceivedEventArgs> DataReceived;

		/// <summary>Raised on the reading thread when reading fails; the connection is then closed.</summary>
		public event EventHandler<ErrorEventArgs> Error;

		public void Open()
		{
			if (_stream != null)
				throw new InvalidOperationException("The port " + PortName + " is already open.");
			var stream = new FileStream(PortName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
			if (!set_attributes((int)stream.SafeFileHandle.DangerousGetHandle(), _baudRate, _parity, _dataBits, _stopBits, _handshake))
			{
				int error = Marshal.GetLastWin32Error();
				stream.Dispose();
				throw new IOException("The line settings of " + PortName + " cannot be set (errno " + error + ").");
			}
			_stream = stream;
			_thread = new Thread(ReadLoop) { IsBackground = true, Name = "CommStudio " + PortName };
			_thread.Start(_stream);
		}

		public void Close()
		{
			FileStream stream = _stream;
			_stream = null;
			if (stream != null)
				stream.Dispose();
		}

		public void Dispose()
		{
			Close();
		}

		private void ReadLoop(object state)
		{
			var stream = (FileStream)state;
			var buffer = new byte[4096];
			try
			{
				int count;
				while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					var data = new byte[count];
					Array.Copy(buffer, data, count);
					EventHandler<DataReceivedEventArgs> handler = DataReceived;
					if (handler != null)
						handler(this, new DataReceivedEventArgs(data));
				}
			}
			catch (Exception exc)
			{
				if (_stream != stream)
					return; // closed by Close
				EventHandler<ErrorEventArgs> handler = Error;
				if (handler != null)
					handler(this, new ErrorEventArgs(exc));
			}
			if (_stream == stream)
				Close();
		}
	}
}
