/*
 * Checkable command that toggles the RawLog setting and saves it. The two-argument constructor
 * also adds a child "Open Folder" command for appPath combined with the RawFiles setting, and that
 * child is enabled only while raw logging is on.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using System.IO;

namespace SELVARIA.UICommands
{
    public class RawLogCommand : CheckableCommand
    {
        WorkItem _wi;
        MainWorkItemBase.MainWorkItemBaseSettings cfg = MainWorkItemBase.MainWorkItemBaseSettings.Default;
        public RawLogCommand(WorkItem wi)
        {
            Checked = cfg.RawLog;
            _text = UICommands_Resources.RawLog;
            _wi = wi;
        }

        OpenDataFolderCommand _openFolderItem;
        /// <summary>
        /// Chains to the one-argument constructor first, so Checked already holds cfg.RawLog when
        /// UpdateOpenFolderItem runs below.
        /// </summary>
        public RawLogCommand(WorkItem wi, string appPath)
            : this(wi)
        {
            string path = Path.Combine(appPath, cfg.RawFiles);
            _openFolderItem = new OpenDataFolderCommand(wi, path);
            _openFolderItem.Text = "Open Folder";
            // Clears the Ctrl+O shortcut that OpenDataFolderCommand sets in its constructor, so
            // this submenu entry carries no shortcut.
            _openFolderItem.Shortcut = Keys.None;
            Items.Add(_openFolderItem);
            UpdateOpenFolderItem();
        }

        public override void Execute(object argument)
        {
            cfg.RawLog = !cfg.RawLog;
            Checked = cfg.RawLog;
            cfg.Save(true);                        
            UpdateOpenFolderItem();
        }

        private void UpdateOpenFolderItem()
        {
            // Null when the object was built with the one-argument constructor, which creates no
            // submenu.
            if (_openFolderItem == null)
                return;
            _openFolderItem.Enabled = Checked;
        }

    }
}
