/*
 * Lets the user edit one reader's serial line settings in a dialog. Changes are made on a clone,
 * so Cancel leaves the stored settings as they were. On OK it saves them through
 * Reader.PortSettings, then fires the device-initialize event so MainWorkItem reopens that reader
 * on its port.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using SELVARIA.MainWorkItemBase;

namespace SELVARIA.UICommands
{
    /// <summary>
    /// Edits a copy of the reader's line settings in a PropertyGrid; OK keeps them and reopens the
    /// reader through event://Device/Initialize.
    /// </summary>
    public class ConfigureSerialPortCommand : UICommand
    {
        WorkItem _wi;
        Reader _reader;

        public ConfigureSerialPortCommand(WorkItem wi, Reader reader)
        {
            _text = UICommands_Resources.ConfigurePort;
            _wi = wi;
            _reader = reader;
        }

        public override void Execute(object argument)
        {
            var settings = _reader.PortSettings.Clone();
            using (var form = new Form { Text = _reader.DisplayName, ClientSize = new Size(340, 260), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(new PropertyGrid { SelectedObject = settings, Dock = DockStyle.Fill, ToolbarVisible = false });
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // The dialog is owned by the Form service, which Start registers as the shell.
                // Anything but OK returns before the settings are saved.
                if (form.ShowDialog(_wi.Services.Get<Form>()) != DialogResult.OK)
                    return;
            }
            _reader.PortSettings = settings;
            // Saving comes first so the reopened reader reads the new settings. The event is
            // published within this work item only.
            _wi.EventTopics["event://Device/Initialize"].Fire(this, new DataEventArgs<Reader>(_reader), _wi, PublicationScope.WorkItem);
        }
    }
}
