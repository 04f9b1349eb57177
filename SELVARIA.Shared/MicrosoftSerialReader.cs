/*
 * Adapts System.IO.Ports.SerialPort to the SerialReader base: Open builds and opens the port from
 * the given settings, incoming text is handed to the base Read, and port errors go to
 * ProcessErrorReceive.
 */
using System.Windows;
using System.IO.Ports;
using Shared;

namespace SELVARIA.Shared
{
	public sealed class MicrosoftSerialReader : SerialReader
	{
		#region Constructor

		public MicrosoftSerialReader(string portName, SerialPortSettings portSettings)
			: base(portName, portSettings)
		{
		}

		#endregion

		#region Private Fields

		private SerialPort _serialPort = null;

		#endregion

		#region Public Members

		protected override bool IsOpen
		{
			get { return _serialPort != null && _serialPort.IsOpen; }
		}
		protected override void Open(string portName, SerialPortSettings portSettings)
		{
			// Handlers are attached before Open so that data or errors arriving right after the
			// port opens are not missed.
			_serialPort = new SerialPort(portName);
			_serialPort.DataReceived += _serialPort_DataReceived;
			_serialPort.ErrorReceived += _serialPort_ErrorReceived;
			_serialPort.BaudRate = portSettings.BaudRate;
			_serialPort.DataBits = portSettings.DataBits;
			_serialPort.Parity = portSettings.Parity;
			_serialPort.StopBits = portSettings.StopBits;
			_serialPort.Handshake = portSettings.Handshake;
			_serialPort.Open();
		}

		private void _serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
		{
			ProcessErrorReceive(new object[] { e.EventType });
		}

		private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// ReadExisting hands over whatever text is buffered at this moment, so one message may
			// arrive split across several calls to Read.
			Read(_serialPort.ReadExisting());
		}

		public override void  Dispose()
		{
			if (_serialPort != null)
			{
				_serialPort.Dispose();
				_serialPort = null;
			}
		}
		#endregion


	}
}
