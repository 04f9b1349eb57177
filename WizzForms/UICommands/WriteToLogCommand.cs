/*
 * Checkable command that can only switch the WriteToLog setting on. Once Checked is true, Execute
 * returns without changing anything.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace SELVARIA.UICommands
{
    public class WriteToLogCommand : CheckableCommand
    {
        WorkItem _wi;
        public WriteToLogCommand(WorkItem wi)
        {
            _wi = wi;
            _text = UICommands_Resources.WriteToLog;
            Checked = MainWorkItemBase.MainWorkItemBaseSettings.Default.WriteToLog;
        }

        public override void Execute(object argument)
        {
            // Example: started unchecked, the first click sets Checked and the setting to true and
            // saves; every later click returns here.
            if (Checked)
                return;
            
            Checked = !Checked;
            MainWorkItemBase.MainWorkItemBaseSettings.Default.WriteToLog = Checked;
            MainWorkItemBase.MainWorkItemBaseSettings.Default.Save(true);            
        }
    }
}
