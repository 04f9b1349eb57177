/*
 * Adapts a CommStudio SerialConnection to SerialReader: Open builds and opens the connection, and
 * its events feed the base class. Received bytes go to Read as text, and each connection error
 * goes to ProcessErrorReceive as its exception message.
 */
using System.Text;
using CommStudio.Connections;
using Shared;

namespace SELVARIA.Shared
{
	/// <summary>
	/// Reads the port through the CommStudio serial connection, which reads on its own thread.
	/// </summary>
	public sealed class CommStudioSerialReader : SerialReader
	{
		public CommStudioSerialReader(string portName, SerialPortSettings portSettings)
			: base(portName, portSettings)
		{
		}

		private SerialConnection _connection = null;

		protected override bool IsOpen
		{
			get { return _connection != null && _connection.IsOpen; }
		}

		protected override void Open(string portName, SerialPortSettings portSettings)
		{
			_connection = new SerialConnection(portName, portSettings.BaudRate, portSettings.DataBits, portSettings.Parity,
				portSettings.StopBits, portSettings.Handshake);
			// The bytes are decoded as ASCII, so any byte above 127 arrives as '?' and not as its
			// original character.
			_connection.DataReceived += (sender, e) => Read(Encoding.ASCII.GetString(e.Data));
			_connection.Error += (sender, e) => ProcessErrorReceive(new object[] { e.GetException().Message });
			_connection.Open();
		}

		public override void Dispose()
		{
			if (_connection != null)
			{
				_connection.Dispose();
				_connection = null;
			}
		}
	}
}
