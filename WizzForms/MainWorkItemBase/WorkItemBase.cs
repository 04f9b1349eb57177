using System;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace SELVARIA.MainWorkItemBase
{
    /// <summary>
    /// Base of the main work item: holds the timer that hides the shown result after DelayReady
    /// seconds (only when DelayReady is above 0) and then puts the reader back to Ready.
    /// </summary>
    public abstract class WorkItemBase : WorkItem
    {
        readonly Timer _hideTimer = new Timer();

        protected WorkItemBase()
        {
            _hideTimer.Tick += (sender, e) =>
            {
                _hideTimer.Stop();
                var workspace = Workspaces["MainWorkspace"];
                if (workspace != null && workspace.ActiveSmartPart != null)
                    workspace.Close(workspace.ActiveSmartPart);
                SetReaderReadyProgress();
            };
        }

        protected abstract void SetReaderReadyProgress();

        protected abstract Form GetOwnerForm();

        protected void RestartTimer()
        {
            _hideTimer.Stop();
            int delay = MainWorkItemBaseSettings.Default.DelayReady;
            if (delay > 0)
            {
                _hideTimer.Interval = delay * 1000;
                _hideTimer.Start();
            }
        }

        public override void Dispose()
        {
            _hideTimer.Dispose();
            base.Dispose();
        }
    }

}
