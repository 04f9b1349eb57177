/*
 * Toggles ExternalConfig.SaveUnrecognizedCard and mirrors the value into Checked for the menu;
 * unlike the settings toggles beside it, this command makes no Save call itself.
 */
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using DalviVia.Configuration.WizzForms;

namespace SELVARIA.UICommands
{
    public class SaveUnrecognizedCommand : UICommand
    {
        WorkItem _wi;
        MainWorkItemBase.MainWorkItemBaseSettings cfg = MainWorkItemBase.MainWorkItemBaseSettings.Default;
        public SaveUnrecognizedCommand(WorkItem wi)
        {
            Checked = ExternalConfig.SaveUnrecognizedCard;
            _text = UICommands_Resources.SaveUnrecognized;
            _wi = wi;
        }

        public override void Execute(object argument)
        {
            ExternalConfig.SaveUnrecognizedCard = !ExternalConfig.SaveUnrecognizedCard;
            Checked = ExternalConfig.SaveUnrecognizedCard;
        }
    }
}
