using System;
using System.Text;
using System.Threading;
using SELVARIA.Shared;

namespace Shared
{
	/// <summary>
	/// A reader on a serial port, opened by the constructor. Text arrives in chunks; it is collected and
	/// raised through Loaded as one message once the port has been silent for MessageGap milliseconds,
	/// since a PDF417 text carries CR and LF inside.
	/// </summary>
	public abstract class SerialReader : CardReader
	{
		private const int MessageGap = 200;

		private readonly string _portName;
		private readonly StringBuilder _buffer = new StringBuilder();
		private readonly Timer _silence;

		protected SerialReader(string portName, SerialPortSettings portSettings)
		{
			_portName = portName;
			_silence = new Timer(OnSilence);
			try
			{
				Open(portName, portSettings);
			}
			catch (Exception)
			{
				Dispose();
				throw;
			}
		}

		protected abstract bool IsOpen { get; }

		protected abstract void Open(string portName, SerialPortSettings portSettings);

		public override bool IsAvailable
		{
			get { return IsOpen; }
		}

		protected static bool IsOpened(SerialReader reader)
		{
			return reader != null && reader.IsOpen;
		}

		public static SerialPortInfo[] GetAvailablePorts()
		{
			return SerialPortInfo.GetSerialPortsInfo();
		}

		protected void Read(string data)
		{
			if (string.IsNullOrEmpty(data))
				return;
			lock (_buffer)
			{
				_buffer.Append(data);
				_silence.Change(MessageGap, Timeout.Infinite);
			}
		}

		protected void ProcessErrorReceive(object[] errors)
		{
			Log.Info("Serial port " + _portName + " error: " + string.Join(", ", errors));
		}

		private void OnSilence(object state)
		{
			string message;
			lock (_buffer)
			{
				message = _buffer.ToString();
				_buffer.Length = 0;
			}
			if (message.Length > 0 && Enabled)
				FireLoaded(message);
		}
	}
}
