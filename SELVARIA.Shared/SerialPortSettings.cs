using System.ComponentModel;
using System.IO.Ports;

namespace SELVARIA.Shared
{
	/// <summary>
	/// Serial line settings exposed to a PropertyGrid through category, display name and default
	/// attributes. The default settings are 9600 baud, 8 data bits, no parity, one stop bit and no
	/// flow control.
	/// </summary>
	public sealed class SerialPortSettings
	{
		private const string GeneralCategory = "General";
		private const int DefaultBaudRate = 9600;
		private const int DefaultDataBits = 8;
		private const Parity DefaultParity = Parity.None;
		private const StopBits DefaultStopBits = StopBits.One;
		private const Handshake DefaultHandshake = Handshake.None;

		public static SerialPortSettings CreateDefault()
		{
			return new SerialPortSettings(DefaultBaudRate, DefaultDataBits, DefaultParity, DefaultStopBits, DefaultHandshake);
		}

		/// <summary>
		///  Gets or sets the baud rate, in bits per second, to use for the port.
		/// </summary>
		/// <remarks>BaudRate value must be supported by the user's serial driver.</remarks>
		[Category(GeneralCategory)]
		[Description("Baud rate, bits per second. Baud rate must be supported by the user's serial driver.")]
		[DisplayName("Baud Rate")]
		[DefaultValue(DefaultBaudRate)]
		[TypeConverter(typeof(BaudRateConverter))]
		public int BaudRate
		{ get; set; }
		
		/// <summary>
		/// Gets or sets the standard length of data bits per byte. The range of values for this property is from 5 through 8.
		/// </summary>
		[Category(GeneralCategory)]
		[Description("Standard length of data bits per byte. The range of values for this property is from 5 through 8.")]
		[DisplayName("Data Bits")]
		[DefaultValue(DefaultDataBits)]
		[TypeConverter(typeof(DataBitsConverter))]
		public int DataBits
		{ get; set; }
		
		/// <summary>
		/// Gets or sets the parity-checking protocol.
		/// </summary>
		[Category(GeneralCategory)]
		[Description("The parity-checking protocol.")]
		[DisplayName("Parity")]
		[DefaultValue(DefaultParity)]
		public Parity Parity
		{ get; set; }

		/// <summary>
		/// Gets or sets the standard number of stopbits per byte. The StopBits.None option is not supported.
		/// </summary>
		[Category(GeneralCategory)]
		[Description("The standard number of stopbits per byte. The StopBits.None option is not supported.")]
		[DisplayName("Stop Bits")]
		[DefaultValue(DefaultStopBits)]
		public StopBits StopBits
		{ get; set; }
		
		/// <summary>
		/// Gets or sets the handshaking protocol for serial port transmission of data.
		/// </summary>
		[Category(GeneralCategory)]
		[Description("The handshaking protocol for serial port transmission of data.")]
		[DisplayName("Flow Control")]
		[DefaultValue(DefaultHandshake)]
		public Handshake Handshake
		{ get; set; }
		
		public SerialPortSettings(int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake)
		{
			BaudRate = baudRate;
			DataBits = dataBits;
			Parity = parity;
			StopBits = stopBits;
			Handshake = handshake;
		}
		
		/// <summary>
		/// Returns an independent copy so edits in a property grid do not change settings already
		/// in use.
		/// </summary>
		public SerialPortSettings Clone()
		{
			return new SerialPortSettings(BaudRate, DataBits, Parity, StopBits, Handshake);
		}

		/// <summary>
		/// Shows a fixed drop-down of baud rates in the property grid. Because the list is
		/// exclusive, free typing is not accepted there.
		/// </summary>
		class BaudRateConverter : Int32Converter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(new int[] { 4800, 7200, 9600, 14400, 19200, 38400, 57600, 115200, 128000 });
			}
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}
		}

		/// <summary>
		/// Data bits offered in the property grid drop-down; exclusive, so only these values can be
		/// picked there.
		/// </summary>
		class DataBitsConverter : Int32Converter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(new int[] { 5, 6, 7, 8 });
			}
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}
		}
		/// <summary>
		/// Produces a single line, for example
		/// "BaudRate:9600;DataBits:8;Parity:None;StopBits:One;Handshake:None".
		/// </summary>
		public override string ToString()
		{
			return string.Format("BaudRate:{0};DataBits:{1};Parity:{2};StopBits:{3};Handshake:{4}",BaudRate,DataBits,Parity,StopBits,Handshake);
		}
	}
}
