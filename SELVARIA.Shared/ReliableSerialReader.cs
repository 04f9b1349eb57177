/*
 * Wraps one of three serial readers behind the SerialReader interface, trying
 * CommStudioSerialReader, then MicrosoftSerialReader, then CustomSerialReader, and keeping the
 * first one that constructs without throwing. Loaded, Enabled and IsOpen are forwarded to that
 * inner reader, so they rely on Open having succeeded first.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Shared;

namespace SELVARIA.Shared
{
	public sealed class ReliableSerialReader : SerialReader
	{
		#region Constructor

		public ReliableSerialReader(string portName, SerialPortSettings portSettings)
			: base(portName, portSettings)
		{
		}

		#endregion

		#region Private Fields

		private SerialReader _reader = null;

		#endregion

		#region CardReader Overrides

		public override event CardReader.LoadedEventHandler Loaded
		{
			add { _reader.Loaded += value; }
			remove { _reader.Loaded -= value; }
		}

		protected override bool IsOpen
		{
			get { return IsOpened(_reader); }
		}

		public override bool Enabled
		{
			get { return _reader.Enabled; }
			set { _reader.Enabled = value; }
		}

		#endregion

		#region Public Members

		protected override void Open(string portName, SerialPortSettings portSettings)
		{
			// Try first ComStudio.
			try
			{		
				_reader = new CommStudioSerialReader(portName, portSettings);
				Log.Info("CommStudio serial port opened");
			}
			catch (Exception exc)
			{
				// Only a failure of the first reader is shown to the user in a message box. The
				// second reader fails silently and the third rethrows.
				ShowErrorMessage(exc, String.Format("Error {0}!", typeof(CommStudioSerialReader).Name), portName);
				
				// A constructor that throws leaves _reader unassigned, so this only disposes a
				// reader whose construction succeeded before a later step threw.
				if (_reader != null)
				{
					_reader.Dispose();
					_reader = null;
				}
			}
			if (_reader != null)
				return;

			// Try second Microsoft reader.
			try
			{
				_reader = new MicrosoftSerialReader(portName, portSettings);
				Log.Info("Microsoft serial port opened");
			}
			catch (Exception)
			{
				if (_reader != null)
				{
					_reader.Dispose();
					_reader = null;
				}
			}
			if (_reader != null)
				return;

			// Try final custom reader.
			try
			{
				_reader = new CustomSerialReader(portName, portSettings);
				Log.Info("Custom serial port opened");
			}
			catch (Exception)
			{
				if (_reader != null)
				{
					_reader.Dispose();
					_reader = null;
				}
				// When all three readers fail, the last reader's exception reaches the caller.
				throw;
			}
		}

		#endregion

		public void ShowErrorMessage(Exception exc, string caption, string COMport)
		{
			MessageBox.Show("The scanner with port " + COMport + " does not available.\n\nMessage: " + exc.Message + "\nSource: " + exc.Source, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		public override void  Dispose()
		{
			if (_reader != null)
			{
				_reader.Dispose();
				_reader = null;
			}
		}
	}
}
