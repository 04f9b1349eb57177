/*
 * Combo box command that lists the available serial ports plus a trailing None entry for one
 * reader. The constructor preselects the reader's current port. On a first run, when neither
 * device port is configured and no match is found, it probes every other serial port on its own
 * thread and offers to use a port that answers. A choice made in the box first passes CanExecute,
 * which refuses the port the other reader holds. Execute then stores the port on the reader and
 * fires the Device/Initialize event topic so the device is reopened.
 */
using System;
using IO = System.IO;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using SELVARIA.Shared;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.MainWorkItemBase;
using Microsoft.Practices.CompositeUI;
using Shared;
using System.Windows.Forms;
using DalviVia.Configuration.WizzForms;

namespace SELVARIA.UICommands
{
    public class SerialPortsComboBoxCommand : ComboBoxCommand
    {   
        private WorkItem _wi;
        private Reader _reader;
        /// <summary>
        /// Result slot that FindEseekPort clears and any probe thread that gets a reply writes;
        /// when several ports reply, the last thread to write wins.
        /// </summary>
        private string _eseekPort;
        
        private MainWorkItemBaseSettings cfg = MainWorkItemBaseSettings.Default;

        private int TimeWait = 150;
        private object threadLock = new object();
        
        /// <summary>
        /// Fixed width that ToolStripMenuItemEx.CreateMenu applies to the combo box's Size.
        /// </summary>
        public override int Width
        {
            get
            {
                return 300;
            }

        }
        /// <summary>
        /// DropDownList makes the box select-only, so the user can pick a port but not type one.
        /// </summary>
        public override System.Windows.Forms.ComboBoxStyle DropDownStyle
        {
            get
            {
                return System.Windows.Forms.ComboBoxStyle.DropDownList;
            }
        }

        /// <summary>
        /// Returns false only when all three hold: the reader has a port name, its display name
        /// equals the 2D barcode scanner text, and the configured barcode and reading devices are
        /// equal. Even then it returns true if either device setting is empty. Example: a scanner
        /// on a non-empty port with both settings "COM3" gives false, so the constructor skips
        /// preselection. PortName must not be null here.
        /// </summary>
        private bool isCompareReader(Reader reader)
        {
            bool hasPort = reader.PortName.CompareTo(string.Empty) != 0;
            bool isBarcodeScanner = reader.DisplayName.CompareTo(UICommands_Resources._2D_Barcode_Scanner) == 0;
            bool samePorts = cfg.BarcodeDevice.CompareTo(cfg.ReadingDevice) == 0;

            bool anyPortUnset = cfg.BarcodeDevice == string.Empty || cfg.ReadingDevice == string.Empty;
            return !(hasPort && isBarcodeScanner && samePorts) || anyPortUnset;
        }


        public SerialPortsComboBoxCommand(WorkItem wi, Reader reader)
        {
            _wi = wi;
            _reader = reader;

            var availablePorts = SerialReader.GetAvailablePorts();
            // None is appended after the real ports, so it is always the last entry, even when no
            // port exists.
            Items = availablePorts.Concat(new[] { SerialPortInfo.None }).ToArray();

            if (isCompareReader(reader))
            {
                // Leaves DefaultItem null when the stored port is no longer present; None is never
                // matched because only availablePorts is searched.
                DefaultItem = availablePorts.FirstOrDefault(info => info.Name == _reader.PortName);
                // Both device settings empty is treated as a first run; only then is the probe
                // run.
                bool firstDeviceSearch = cfg.BarcodeDevice == string.Empty && cfg.ReadingDevice == string.Empty;
                if (DefaultItem == null && firstDeviceSearch)
                {
                    // Blocks the constructor until every probe thread finishes, each bounded by
                    // its 500 ms write and read timeouts.
                    string eseekPort = FindEseekPort();
                    // An empty result means no port answered; the message drops the COM prefix, so
                    // "COM5" is shown as 5.
                    if (eseekPort != String.Empty)
                        if (MessageBox.Show("ESeek scanner/reader has been found on COM-Port #" + eseekPort.Replace("COM", "") + 
                            ". Would you like to use this device ? ", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            DefaultItem = availablePorts.FirstOrDefault(info => info.Name == eseekPort);
                            // Also sets the reader's port and fires Device/Initialize, as Execute
                            // does, because DefaultItem only decides the box's initial selection.
                            _reader.PortName = eseekPort;
                            _wi.EventTopics["event://Device/Initialize"].Fire(this, new DataEventArgs<Reader>(_reader), _wi, PublicationScope.WorkItem);
                        }
                }
            }
        } 

        /// <summary>
        /// A null argument or one that is not a SerialPortInfo is refused; an item with a null or
        /// empty name is always allowed.
        /// </summary>
        public override bool CanExecute(object argument)
        {
            var item = argument as SerialPortInfo;
            if (item == null)
                return false;

            if (string.IsNullOrEmpty(item.Name))
                return true;

            int readerNumber = 0;

            // Conflict check: picking, for the barcode scanner, the port the magnetic stripe
            // reader already uses, or the reverse, shows an error with the other reader's number
            // and refuses the choice.
            if (_reader.Equals(Reader.BarcodeScanner) && item.Name.Equals(Reader.MagneticStripeReader.PortName))
            {
                // The number passed into the message is 2 when the stripe reader owns the port and 1
                // when the barcode scanner does.
                readerNumber = 2;
            }
            if (_reader.Equals(Reader.MagneticStripeReader) && item.Name.Equals(Reader.BarcodeScanner.PortName))
            {
                readerNumber = 1;
            }

            if (readerNumber != 0)
            {
                MessageBox.Show(string.Format(Properties.Resources.DuplicatePortSelection, readerNumber), "WizzForms: COM-port selection error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
        
        public override void Execute(object argument)
        {
            var item = argument as SerialPortInfo;
            // A null or foreign argument yields a null PortName, which is stored on the reader as
            // is before it is reinitialised.
            string portName = item?.Name;
            _reader.PortName = portName;
            _wi.EventTopics["event://Device/Initialize"].Fire(this, new DataEventArgs<Reader>(_reader), _wi, PublicationScope.WorkItem);
        }



        /// <summary>
        /// Lists the system's port names minus the two configured device ports, starts one
        /// ProbePort thread per remaining port and joins them all. Example: ports COM1, COM3 and
        /// COM4 with ReadingDevice COM3 give two threads, Thr0 on COM1 and Thr1 on COM4.
        /// </summary>
        private string FindEseekPort()
        {
            _eseekPort = String.Empty;
            List<string> ports = SerialPort.GetPortNames().ToList();
            if (ports.Contains(cfg.ReadingDevice))
                ports.Remove(cfg.ReadingDevice);
            if (ports.Contains(cfg.BarcodeDevice))
                ports.Remove(cfg.BarcodeDevice);
            int portCount = ports.Count;
            Thread[] probes = new Thread[portCount];
            try
            {
                for (int j = 0; j < portCount; j++)
                {
                    probes[j] = new Thread(new ParameterizedThreadStart(ProbePort));
                    probes[j].Name = "Thr" + j.ToString();
                    
                    probes[j].Start(ports.ElementAt(j));
                }
                // Waits for every probe to answer or time out, so a late reply is not missed and
                // no probe still holds its port or writes _eseekPort afterwards.
                foreach (Thread probe in probes)
                    probe.Join();
            }
            catch (Exception ex)
            {
                // Any failure while starting or joining the threads is reported as no port found.
                _eseekPort = String.Empty;
            }

            return _eseekPort;

        }

        /// <summary>
        /// Opens the port at 9600 baud, 8 data bits, no parity and one stop bit. It sends the
        /// request framed by SOH and EOT control characters. The port counts as found if any two
        /// characters come back, each within the 500 ms read timeout; the content of the reply is
        /// not checked.
        /// </summary>
        private void ProbePort(object arg)
        {                        
            string port = arg.ToString();

            SerialPort serialPort = new SerialPort(port, 9600, Parity.None, 8, StopBits.One);
            bool fail = false;
            try
            {
                serialPort.ReadTimeout = 500;
                serialPort.WriteTimeout = 500;
                serialPort.Open();
                char soh = (char)0x01;
                char eot = (char)0x04;
                serialPort.WriteLine(soh.ToString() + "<SERIAL:>" + eot.ToString());
            }
            catch (TimeoutException TE)
            {
                fail = true;
            }
            catch (Exception ex)
            {
                fail = true;
            }
            // On an open or write failure the port is closed if it got opened, and the probe gives
            // up without touching _eseekPort.
            if (fail)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
                return;
            }
            string InputData = "";
                               
            try
            {
                InputData += ((char)serialPort.ReadChar()).ToString();
                InputData += ((char)serialPort.ReadChar()).ToString();
            }
            catch (Exception e)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
                return;
            }
            // Reached only when both characters arrived; the port is recorded before it is closed.
            _eseekPort = port;
            if (serialPort.IsOpen)
                serialPort.Close();
        }
        
    }
}
