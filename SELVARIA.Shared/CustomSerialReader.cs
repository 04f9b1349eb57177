/*
 * Opens a System.IO.Ports SerialPort and polls it on a background thread. Any waiting text goes to
 * SerialReader.Read, and otherwise the thread sleeps PollInterval milliseconds; this repeats until
 * the port closes.
 */
using System;
using System.IO.Ports;
using System.Threading;
using Shared;

namespace SELVARIA.Shared
{
	/// <summary>
	/// Reads a System.IO.Ports port by polling it on its own thread, for runtimes that do not raise
	/// SerialPort.DataReceived.
	/// </summary>
	public sealed class CustomSerialReader : SerialReader
	{
		private const int PollInterval = 20;

		public CustomSerialReader(string portName, SerialPortSettings portSettings)
			: base(portName, portSettings)
		{
		}

		private SerialPort _serialPort = null;

		protected override bool IsOpen
		{
			get { return _serialPort != null && _serialPort.IsOpen; }
		}

		protected override void Open(string portName, SerialPortSettings portSettings)
		{
			_serialPort = new SerialPort(portName, portSettings.BaudRate, portSettings.Parity, portSettings.DataBits, portSettings.StopBits);
			_serialPort.Handshake = portSettings.Handshake;
			_serialPort.Open();
			// The port is passed as the thread's state, so the loop keeps its own reference after
			// Dispose clears the field.
			new Thread(Poll) { IsBackground = true, Name = "Serial " + portName }.Start(_serialPort);
		}

		private void Poll(object state)
		{
			var port = (SerialPort)state;
			try
			{
				while (port.IsOpen)
				{
					if (port.BytesToRead > 0)
						Read(port.ReadExisting());
					else
						Thread.Sleep(PollInterval);
				}
			}
			catch (Exception exc)
			{
				// Only errors of the port still in use are reported; Dispose nulls the field
				// first, so an exception caused by disposing the port stays silent.
				if (port == _serialPort)
					ProcessErrorReceive(new object[] { exc.Message });
			}
		}

		public override void Dispose()
		{
			if (_serialPort != null)
			{
				SerialPort port = _serialPort;
				_serialPort = null;
				port.Dispose();
			}
		}
	}
}
