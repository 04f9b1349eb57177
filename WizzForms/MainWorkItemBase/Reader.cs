/*
 * Describes the program's two serial readers, barcode scanner and magnetic stripe reader, as fixed
 * instances. Each one keeps its port name and line settings in MainWorkItemBaseSettings under its
 * own key and saves them as soon as they are set. The line settings are stored as "Name:Value"
 * pairs joined by ';' and rebuilt on every read.
 */
using System;
using System.IO.Ports;
using SELVARIA.Shared;
using SELVARIA.UICommands;

namespace SELVARIA.MainWorkItemBase
{
    /// <summary>
    /// One of the two serial readers. Its port and line settings are kept in MainWorkItemBaseSettings
    /// (BarcodeDevice / ReadingDevice and their *Settings keys) and saved when they are set.
    /// </summary>
    public class Reader
    {
        /// <summary>
        /// The constructor is private, so these two are the only readers.
        /// </summary>
        public static readonly Reader BarcodeScanner = new Reader(UICommands_Resources._2D_Barcode_Scanner, "BarcodeDevice");
        public static readonly Reader MagneticStripeReader = new Reader(UICommands_Resources.Magnetic_Stripe_Reader, "ReadingDevice");

        /// <summary>
        /// The settings key of the port name. The line settings live under this key plus
        /// "Settings", for example "BarcodeDevice" becomes "BarcodeDeviceSettings".
        /// </summary>
        readonly string _key;

        private Reader(string displayName, string key)
        {
            DisplayName = displayName;
            _key = key;
        }

        public string DisplayName { get; }

        static MainWorkItemBaseSettings Cfg { get { return MainWorkItemBaseSettings.Default; } }

        /// <summary>The port name; empty when the reader has none.</summary>
        public string PortName
        {
            get { return (string)Cfg[_key] ?? string.Empty; }
            set
            {
                // A null port is stored as empty, which OpenSerialReader treats as "no reader".
                Cfg[_key] = value ?? string.Empty;
                Cfg.Save(true);
            }
        }

        public SerialPortSettings PortSettings
        {
            get
            {
                // Starts from the defaults and overrides only the pairs found. For example
                // "BaudRate:9600;Parity:None" gives 9600 baud and no parity, with everything else
                // at its default.
                var settings = SerialPortSettings.CreateDefault();
                foreach (string pair in ((string)Cfg[_key + "Settings"] ?? string.Empty).Split(';'))
                {
                    string[] kv = pair.Split(':');
                    // Pieces that are not exactly one name and one value, such as empty text, are
                    // skipped. Unknown names fall through the switch unchanged.
                    if (kv.Length != 2)
                        continue;
                    switch (kv[0])
                    {
                        // A value that is not a number makes int.Parse throw, and an unknown enum
                        // name makes Enum.Parse throw.
                        case "BaudRate": settings.BaudRate = int.Parse(kv[1]); break;
                        case "DataBits": settings.DataBits = int.Parse(kv[1]); break;
                        case "Parity": settings.Parity = (Parity)Enum.Parse(typeof(Parity), kv[1]); break;
                        case "StopBits": settings.StopBits = (StopBits)Enum.Parse(typeof(StopBits), kv[1]); break;
                        case "Handshake": settings.Handshake = (Handshake)Enum.Parse(typeof(Handshake), kv[1]); break;
                    }
                }
                return settings;
            }
            set
            {
                // Changes to a returned object are kept only by assigning it back here. The stored
                // text must match the format the getter parses.
                Cfg[_key + "Settings"] = value == null ? string.Empty : value.ToString();
                Cfg.Save(true);
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
