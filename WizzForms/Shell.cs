/*
 * Builds the main window from a split container, with the result workspace on the left and history
 * and counter on the right, plus a menu strip and a status strip. The status strip is the progress
 * service and can be updated from any thread. Each PanelWorkspace shows one control at a time and
 * tracks it as ActiveSmartPart, which the timer's close in WorkItemBase relies on.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using SELVARIA.Shared;

namespace SELVARIA
{
    /// <summary>
    /// The main window: the menu strip, the status strip that shows the progress (IProgressService)
    /// and the three workspaces (result, history, counter).
    /// </summary>
    public class Shell : Form, IProgressService
    {
        /// <summary>
        /// Spring makes the label take the strip's free width, leaving the progress bar at the
        /// right.
        /// </summary>
        readonly ToolStripStatusLabel _status = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        readonly ToolStripProgressBar _progress = new ToolStripProgressBar { Visible = false };

        public Shell()
        {
            Text = Application.ProductName;
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterScreen;

            MainWorkspace = new PanelWorkspace { Dock = DockStyle.Fill, BorderStyle = BorderStyle.Fixed3D };
            CounterWorkspace = new PanelWorkspace { Dock = DockStyle.Top, Height = 60 };
            HistoryWorkspace = new PanelWorkspace { Dock = DockStyle.Fill };
            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel2 };
            // Set on Load, when the final width is known, so the right panel starts about 330
            // pixels wide. FixedPanel keeps that width when the window is resized.
            Load += (sender, e) => split.SplitterDistance = split.Width - 330;
            split.Panel1.Controls.Add(MainWorkspace);
            split.Panel2.Controls.Add(HistoryWorkspace);
            split.Panel2.Controls.Add(CounterWorkspace);

            var statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] { _status, _progress });
            // Assigning MainMenuStrip makes it the form's main menu, and CreateMenu adds its
            // top-level items to it.
            MainMenuStrip = new MenuStrip();
            Controls.Add(split);
            Controls.Add(statusStrip);
            Controls.Add(MainMenuStrip);
        }

        public PanelWorkspace MainWorkspace { get; }
        public PanelWorkspace HistoryWorkspace { get; }
        public PanelWorkspace CounterWorkspace { get; }

        /// <summary>Shows the message; a maximum of 1 with current -1 is a marquee, other counts a bar.</summary>
        public void SetProgress(OperationProgressInfo info)
        {
            if (InvokeRequired)
            {
                // Calls from other threads are posted to the UI thread without waiting.
                BeginInvoke(new MethodInvoker(() => SetProgress(info)));
                return;
            }
            _status.Text = info.Message;
            // The bar is shown only for a positive maximum. A negative current number sets marquee
            // style.
            _progress.Visible = info.MaxOperationsCount > 0;
            if (info.CurrentOperationNumber < 0)
                _progress.Style = ProgressBarStyle.Marquee;
            else if (info.MaxOperationsCount > 0)
            {
                _progress.Style = ProgressBarStyle.Blocks;
                _progress.Maximum = info.MaxOperationsCount;
                // Clamped so the value never passes the maximum, for example current 7 with
                // maximum 5 shows 5.
                _progress.Value = System.Math.Min(info.CurrentOperationNumber, info.MaxOperationsCount);
            }
        }
    }

    /// <summary>A panel that shows one smart part (control) at a time, filling it.</summary>
    public class PanelWorkspace : Panel, IWorkspace
    {
        public object ActiveSmartPart { get; private set; }

        public void Show(object smartPart)
        {
            // A smart part that is not a Control throws here.
            var control = (Control)smartPart;
            // Showing the control that is already shown does nothing. Any other control replaces
            // whatever the panel held.
            if (ActiveSmartPart == smartPart && Controls.Contains(control))
                return;
            Controls.Clear();
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
            ActiveSmartPart = smartPart;
        }

        public void Close(object smartPart)
        {
            Controls.Remove((Control)smartPart);
            // The active part is cleared only when it is the one closed.
            if (ActiveSmartPart == smartPart)
                ActiveSmartPart = null;
        }
    }
}
