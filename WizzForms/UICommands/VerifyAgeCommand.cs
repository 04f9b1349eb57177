/*
 * Checkable command for the VerifyAge setting: Checked starts from the stored value, and Execute
 * inverts the setting, mirrors it into Checked and saves it.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace SELVARIA.UICommands
{
    public class VerifyAgeCommand : CheckableCommand
    {
        WorkItem _wi;
        private MainWorkItemBase.MainWorkItemBaseSettings cfg = MainWorkItemBase.MainWorkItemBaseSettings.Default;
        public VerifyAgeCommand(WorkItem wi)
        {
            Checked = cfg.VerifyAge;
            _text = "Verify Age";
            _wi = wi;
        }

        public override void Execute(object argument)
        {
            cfg.VerifyAge = !cfg.VerifyAge;
            Checked = cfg.VerifyAge;
            cfg.Save(true);
        }
    }
}
