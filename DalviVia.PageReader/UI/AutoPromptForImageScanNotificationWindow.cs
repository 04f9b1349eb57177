using System;
using System.Windows.Threading;

namespace DalviVia.PageReader.UI
{
    /// <summary>
    /// The prompt for an extra image scan, run by ScanProcessor on its own dispatcher thread. The WPF
    /// window (AutoPromptForImageScanView) is only named inside the members, so ScanProcessor, which
    /// holds this type in a field, also loads where WPF is missing (Mono); there the prompt cannot open.
    /// </summary>
    public class AutoPromptForImageScanNotificationWindow
    {
        private readonly DispatcherObject _view;

        public AutoPromptForImageScanNotificationWindow()
        {
            _view = new AutoPromptForImageScanView(this);
        }

        public ScanProcessor ScanProcessor { get; set; }

        public Dispatcher Dispatcher
        {
            get { return _view.Dispatcher; }
        }

        public bool IsVisible
        {
            get { return View.IsVisible; }
        }

        private AutoPromptForImageScanView View
        {
            get { return (AutoPromptForImageScanView)_view; }
        }

        public void SetType(ScanImageDialogType type)
        {
            View.SetType(type);
        }

        public void ShowWithType(ScanImageDialogType type)
        {
            SetType(type);
            Show();
        }

        public void SetTypeThreadSafe(ScanImageDialogType type)
        {
            Dispatcher.Invoke(new Action(() => SetType(type)));
        }

        public void Show()
        {
            View.Show();
        }

        public void Hide()
        {
            View.Hide();
        }
    }
}
