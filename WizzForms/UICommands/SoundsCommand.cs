/*
 * Checkable command toggling the Sounds setting: Execute inverts the stored value, copies it into
 * Checked for the menu and then saves the settings.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace SELVARIA.UICommands
{
    public class SoundsCommand : CheckableCommand
    {
        MainWorkItemBase.MainWorkItemBaseSettings cfg = MainWorkItemBase.MainWorkItemBaseSettings.Default;
        WorkItem _wi;
        public SoundsCommand(WorkItem wi)
        {
            _text = UICommands_Resources.Sounds;
            _wi = wi;
            Checked = cfg.Sounds;
        }

        public override void Execute(object argument)
        {                        
            cfg.Sounds = !cfg.Sounds;
            Checked = cfg.Sounds;
            cfg.Save(true);
        }
    }
}
