// Stand-in for the CommStudio serial communications library (not available here): a serial connection that
// opens the port device (e.g. /dev/ttyUSB0, or a socat pty) as a stream and reads it on its own thread.
// Line settings (baud rate, parity...) are left as the device has them.
using System;
using System.IO;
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

		public SerialConnection(string portName)
		{
			PortName = portName;
		}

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
			_stream = new FileStream(PortName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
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
