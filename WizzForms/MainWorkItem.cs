/*
 * Runs the main window's work: it registers the shell and services, builds the menus and views,
 * opens the card readers and routes every read to the card issuing service. Each reader's data
 * goes through ProcessData into CardIssuingService.Process. Cards then pass the trial gate in
 * OnCardCreated before the base handling. After each processed card, OnScanOptions applies the
 * saved options on the UI thread. Serial readers are kept per Reader and can be reopened one at a
 * time, and Dispose closes every opened reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DalviVia.Configuration.WizzForms;
using DalviVia.LicenseManager.License;
using DalviVia.Services;
using DalviVia.Services.DeviceHub;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Parsers;
using SELVARIA.Shared;
using SELVARIA.UICommands;
using SELVARIA.Views;

namespace SELVARIA
{
    /// <summary>
    /// The program's work item: menus, the result/history/counter views, the card readers, the
    /// trial scan count and the Options that act on each scan.
    /// </summary>
    public class MainWorkItem : MainWorkItemBase<Shell>
    {
        readonly string _appPath;
        /// <summary>
        /// Read once in the constructor, so a registration made while the program runs does not
        /// lift the trial gate until the next start.
        /// </summary>
        readonly bool _registered;
        /// <summary>
        /// One open reader per Reader object. OpenSerialReader replaces an entry only after
        /// disposing the reader it held.
        /// </summary>
        readonly Dictionary<Reader, global::Shared.CardReader> _serialReaders = new Dictionary<Reader, global::Shared.CardReader>();
        global::Shared.CardReader _pageReader;
        InterprocessCommunicationService _ipc;
        DeviceWorkerHandler _deviceHandler;

        /// <param name="appPath">The data folder: log, unrecognized scans, raw files and comments.</param>
        public MainWorkItem(string appPath)
        {
            _appPath = appPath;
            _registered = License.IsRegistered();
        }

        public CardIssuingService CardIssuingService
        {
            // Casts to the concrete service registered in Start. Before that registration this
            // lookup has nothing to return, so readers must not deliver data earlier.
            get { return (CardIssuingService)Services.Get<global::Shared.ICardIssuingService>(); }
        }

        /// <summary>
        /// Joins the work item to its shell and services the way the program starts it, then runs it
        /// (menus and views) and opens the card readers chosen in the settings.
        /// </summary>
        public void Start(Shell shell)
        {
            Services.Add<Form>(shell);
            Services.Add<IProgressService>(shell);
            Services.Add<ISavingService>(new SavingService(_appPath));
            Workspaces.Add(shell.MainWorkspace, "MainWorkspace");
            Workspaces.Add(shell.HistoryWorkspace, "HistoryWorkspace");
            Workspaces.Add(shell.CounterWorkspace, "CounterWorkspace");
            // Registered before Run and before OpenReaders, because each reader's callback reaches
            // this service through the CardIssuingService property.
            Services.AddNew<CardIssuingService, global::Shared.ICardIssuingService>();
            Run();
            OpenReaders();
        }

        protected override void CreateMenu()
        {
            var file = new UICommand(Constants.FileMenuItem);
            file.Items.Add(new OpenDataFolderCommand(this, _appPath));
            file.Items.Add(new UpdateCardCommand(this));

            var options = new UICommand(Constants.OptionsMenuItem);
            options.Items.Add(new SoundsCommand(this));
            options.Items.Add(new VerifyAgeCommand(this));
            options.Items.Add(new ShowSplashScreenCommand(this));
            options.Items.Add(new HideResultCommand(this));
            options.Items.Add(new SaveUnrecognizedCommand(this));
            options.Items.Add(UICommand.Separator);
            var writeToLog = new WriteToLogCommand(this);
            // Keeps the logger in step with the menu check mark. The next line sets the starting
            // state from the command's current value.
            writeToLog.Changed += (sender, e) => Logger.Instance.Enabled = writeToLog.Checked;
            Logger.Instance.Enabled = writeToLog.Checked;
            options.Items.Add(writeToLog);
            options.Items.Add(new RawLogCommand(this, _appPath));

            var setup = new UICommand(Constants.SetupMenuItem);
            setup.Items.Add(new SerialPortCommand(this, Reader.BarcodeScanner));
            setup.Items.Add(new SerialPortCommand(this, Reader.MagneticStripeReader));

            foreach (var command in new[] { file, options, setup })
            {
                var item = (ToolStripMenuItem)ToolStripMenuItemEx.CreateMenu(command);
                // The top-level item is named after its command's text.
                item.Name = command.Text;
                item.DropDownOpening += MenuDropDownOpening;
                Shell.MainMenuStrip.Items.Add(item);
            }
        }

        protected override void AddControls()
        {
            _result = Items.Add(new ResultView(_appPath));
            _history = Items.Add(new HistoryView());
            _counter = Items.Add(new CounterView());
            // Only history and counter are shown here. The result view is added to Items but not
            // placed in MainWorkspace at this point.
            HistoryWorkspace.Show(_history);
            CounterWorkspace.Show(_counter);
            ProgressService.SetProgress(OperationProgressInfo.Ready);
        }

        protected override void AddDependingWorkItems()
        {
        }

        /// <summary>
        /// A scan passes the trial gate here: while the program is not registered each card uses one
        /// of the trial scans, and at 0 the card is refused.
        /// </summary>
        public override void OnCardCreated(object sender, DataEventArgs<Tuple<string, Card>> e)
        {
            if (!_registered)
            {
                // The count is read and written through License, so it persists only as far as
                // License stores it. For example, 3 left stores 2 and lets the card through, while
                // 0 or below refuses it.
                int left = License.ScanRemainder;
                if (left <= 0)
                {
                    ProgressService.SetProgress(new OperationProgressInfo(Properties.Resources.EvalLimitationMessage));
                    MessageBox.Show(Shell, Properties.Resources.EvalLimitationMessage, Properties.Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // A refused card returns before base.OnCardCreated, so it is never handed on.
                    return;
                }
                License.ScanRemainder = left - 1;
            }
            base.OnCardCreated(sender, e);
        }

        /// <summary>
        /// What the Options do on each processed card: a sound, the raw text into RawFiles, the
        /// raw text of an unrecognized card through the saving service, and the card into the CSV log.
        /// </summary>
        [EventSubscription("event://CardProcessed", Thread = ThreadOption.UserInterface)]
        public void OnScanOptions(object sender, DataEventArgs<Tuple<string, Card>> e)
        {
            var cfg = MainWorkItemBaseSettings.Default;
            // Item1 is the raw scanned text and Item2 the parsed card. Only cards of type
            // unrecognized are saved, and only when the external setting allows it.
            if (e.Data.Item2.DataType == TypeScan.unrecognized && ExternalConfig.SaveUnrecognizedCard)
                SavingService.SaveUnrecognized(e.Data.Item1);
            if (cfg.Sounds)
                ThreadPool.QueueUserWorkItem(state => Console.Beep());
            if (cfg.RawLog)
            {
                string folder = Path.Combine(_appPath, cfg.RawFiles);
                Directory.CreateDirectory(folder);
                // The file name is the local time to the millisecond. A null raw text is written
                // as an empty file.
                File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".txt"), e.Data.Item1 ?? string.Empty);
            }
            var settings = AssemblySettings.Default;
            if (settings.SaveToCSV)
            {
                // An empty CSV folder setting falls back to the data folder.
                string folder = string.IsNullOrEmpty(settings.CSVLogFolderPath) ? _appPath : settings.CSVLogFolderPath;
                Directory.CreateDirectory(folder);
                // With one file per scan, each scan gets a new timestamped .csv. Otherwise every
                // scan goes to the shared WizzForms.csv, and the last argument is true only in
                // that shared case.
                string file = settings.IsCreateSingleFileForEachScan ? DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".csv" : "WizzForms.csv";
                new DataStore.CsvImport.CsvExporter(',').Export(e.Data.Item2, Path.Combine(folder, file), !settings.IsCreateSingleFileForEachScan);
            }
        }

        /// <summary>Opens the two serial readers on their ports and the page reader chosen in the settings.</summary>
        public void OpenReaders()
        {
            OpenSerialReader(Reader.BarcodeScanner);
            OpenSerialReader(Reader.MagneticStripeReader);

            eReader key;
            // Enum.TryParse also accepts numeric strings outside the enum, so IsDefined rejects
            // those. An unknown or empty choice opens no page reader, and the serial readers stay
            // open.
            if (!Enum.TryParse(ExternalConfig.SelectScanner, out key) || !Enum.IsDefined(typeof(eReader), key))
                return;
            if (key == eReader.EseekM280)
            {
                // This reader is driven through the interprocess service. The handler takes that
                // service and the ProcessData callback, and the service is started first.
                _ipc = new InterprocessCommunicationService();
                _ipc.Start();
                _deviceHandler = new DeviceWorkerHandler(_ipc, ProcessData);
                _deviceHandler.Start();
            }
            else
            {
                // Every other page reader comes from the factory with ProcessData as its data
                // callback.
                _pageReader = CardReaderFactory.CreateReader(key, ProcessData);
            }
        }

        /// <summary>Reopens a serial reader on its (new) port; the old one is closed first.</summary>
        [EventSubscription("event://Device/Initialize", Thread = ThreadOption.UserInterface)]
        public void OnDeviceInitialize(object sender, DataEventArgs<Reader> e)
        {
            OpenSerialReader(e.Data);
        }

        void OpenSerialReader(Reader reader)
        {
            global::Shared.CardReader old;
            // The old reader is removed and disposed before anything else. An empty port or a
            // failed creation therefore leaves this reader closed, with no entry.
            if (_serialReaders.TryGetValue(reader, out old))
            {
                _serialReaders.Remove(reader);
                old.Dispose();
            }
            if (string.IsNullOrEmpty(reader.PortName))
                return;
            var cardReader = CardReaderFactory.CreateReader(reader.PortName, reader.PortSettings);
            // A null from the factory means no reader. Nothing is stored and no handler is
            // attached.
            if (cardReader == null)
                return;
            cardReader.Loaded += ProcessData;
            // The handler is attached before the reader is enabled, so no read can arrive without
            // a handler.
            cardReader.Enabled = true;
            _serialReaders[reader] = cardReader;
        }

        void ProcessData(object data)
        {
            CardIssuingService.Process(data);
        }

        public override void Dispose()
        {
            foreach (var reader in _serialReaders.Values)
                reader.Dispose();
            _serialReaders.Clear();
            if (_pageReader != null)
                _pageReader.Dispose();
            // The device handler is disposed before the interprocess service it was built with.
            if (_deviceHandler != null)
                _deviceHandler.Dispose();
            if (_ipc != null)
                _ipc.Dispose();
            base.Dispose();
        }
    }
}
