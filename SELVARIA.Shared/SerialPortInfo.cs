/*
 * Lists the machine's serial ports. Names come from SerialPort, then a WMI query over
 * Win32_PnPEntity replaces each matched port's description with the device caption and flags
 * USB-backed devices. The private ProcessConnection helper builds the connection options and
 * connects the scope before the query runs. If a WMI step fails, the remaining ports keep their
 * plain names as descriptions.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using Shared;

namespace SELVARIA.Shared
{
	/// <summary>
	/// Provides Name and Description information for a single serial port.
	/// </summary>
	public sealed class SerialPortInfo
	{
		#region Constant and Static Fields

		// read-only
		public static readonly SerialPortInfo None = new SerialPortInfo(string.Empty, "None", false);
		#endregion

		#region Constructor

		public SerialPortInfo(string name, string description, bool usbToSerialConverter)
		{
			Name = name;
			Description = description;
			IsUSBToSerialConverter = usbToSerialConverter;
		}

		#endregion

		#region Static Methods

		internal static string[] GetPortNames()
		{
			// Distinct matters because GetSerialPortsInfo adds each name as a dictionary key, and
			// Add throws on a repeated key.
			return SerialPort.GetPortNames().Distinct().ToArray();
		}
		public static SerialPortInfo[] GetSerialPortsInfo()
		{
			var ports = new Dictionary<string, SerialPortInfo>();

			// First load the port names as SerialPortInfo instances into a dictionary.
			foreach (string portName in GetPortNames())
			{
				var serialPortInfo = new SerialPortInfo(portName, portName, false);
				ports.Add(portName, serialPortInfo);
			}

			// A new way of getting ports info.
			try
			{
				ConnectionOptions connOptions = ProcessConnection.ProcessConnectionOptions();
				string path = "\\root\\CIMV2";
				ManagementScope scope = ProcessConnection.ConnectionScope(Environment.MachineName, connOptions, path);

				var objectQuery = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND Caption LIKE '%(COM%'");
				var managementObjectSearcher = new ManagementObjectSearcher(scope, objectQuery);

				using (managementObjectSearcher)
				{
					foreach (ManagementObject entity in managementObjectSearcher.Get())
					{
						if (entity == null)
							continue;

						string caption = entity["Caption"].ToString();
						// Keeps the text from the last "(COM" onward and drops the parenthesis:
						// the caption "USB Serial Port (COM3)" gives "COM3)", and the step below
						// strips ")" to leave the key "COM3".
						string correctedCaption = caption.Substring(caption.LastIndexOf("(COM")).Replace("(", string.Empty);

						if (correctedCaption.Contains(")"))
						{
							correctedCaption = correctedCaption.Replace(")", string.Empty);

							// Devices whose parsed name is not among SerialPort's names are
							// ignored, and the lookup uses the exact, case-sensitive key.
							if (ports.ContainsKey(correctedCaption))
							{
								SerialPortInfo serialPortInfo = ports[correctedCaption];
								serialPortInfo.Description = caption;
								string deviceID = entity["DeviceID"].ToString();
								// The USB flag depends only on whether the device ID contains
								// "USB".
								serialPortInfo.IsUSBToSerialConverter = deviceID.Contains("USB");
							}
						}
					}
				}
			}
			catch (ManagementException)
			{
				// Do nothing.
			}
			catch (Exception exc)
			{
				// Any other failure is logged, and in both cases the ports gathered so far are
				// still returned.
				Log.Instance.Error("An error occurred while querying for WMI serial port data", exc);
			}

			// Create an array of SerialPortInfo instances that gets returned.
			return ports.Values.ToArray();
		}
		#endregion

		#region Properties
		public string Name { get; private set; }
		public string Description { get; private set; }
		public bool IsUSBToSerialConverter { get; private set; }
		#endregion

		#region Public Methods

		public override string ToString()
		{
			return Description;
		}
		#endregion

		#region Private class
		private class ProcessConnection
		{
			public static ConnectionOptions ProcessConnectionOptions()
			{
				return new ConnectionOptions
				{
					Impersonation = ImpersonationLevel.Impersonate,
					Authentication = AuthenticationLevel.Default,
					EnablePrivileges = true
				};
			}

			public static ManagementScope ConnectionScope(string machineName, ConnectionOptions options, string path)
			{
				ManagementScope connectScope = new ManagementScope
				{
					Path = new ManagementPath(@"\\" + machineName + path),
					Options = options
				};

				// Connect is called here so that connection failures surface inside the caller's
				// try block rather than at the first query.
				connectScope.Connect();
				return connectScope;
			}
		}
		#endregion
	}
}
