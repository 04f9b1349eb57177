/*
 * Menu command that edits the DelayReady setting through a number dialog. The item shows as
 * checked whenever the stored delay is above zero. Execute opens the dialog with the current
 * value, owned by the main Form from the work item's services, and stores and saves the new number
 * only when the user confirms with OK.
 */
using Microsoft.Practices.CompositeUI; 
using System.Windows.Forms;
using SELVARIA.MainWorkItemBase;
using SELVARIA.UICommands;
using SELVARIA.Shared;
using System.Timers;
namespace SELVARIA.UICommands
{
    public class HideResultCommand : UICommand
    {
        WorkItem _wi;
        public HideResultCommand(WorkItem wi)
        {
            _text = UICommands_Resources.HideResult;
            _wi = wi;
        }
        /// <summary>
        /// Returns true where the UICommand base returns false.
        /// </summary>
        public override bool RefreshRequired
        {
            get { return true; }
        }
        MainWorkItemBaseSettings cfg = MainWorkItemBaseSettings.Default;

        public override void ChangeState(object selection)
        {
            // Checked is derived, not stored: a DelayReady of 0 or below shows the item unchecked,
            // and any positive value, for example 3, shows it checked.
            Checked = cfg.DelayReady > 0;
        }

        public override void Execute(object argument)
        {
            SetNumber dialog = new SetNumber(cfg.DelayReady);
            dialog.Owner = _wi.Services.Get<Form>();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                cfg.DelayReady = dialog.Number;
                cfg.Save(true);
            }
        }
    }
}
