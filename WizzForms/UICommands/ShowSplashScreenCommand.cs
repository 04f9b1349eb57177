/*
 * Checkable menu item for the ShowSplashScreen setting. The state is read once at construction;
 * after that, Execute inverts Checked, copies it into the setting and saves it.
 */
using Microsoft.Practices.CompositeUI;

namespace SELVARIA.UICommands
{
    public class ShowSplashScreenCommand : CheckableCommand
    {
        private WorkItem _wi;
        public ShowSplashScreenCommand(WorkItem wi)
        {
            _text = UICommands_Resources.ShowSplashScreen;
            _wi = wi;
            this.Checked = MainWorkItemBase.MainWorkItemBaseSettings.Default.ShowSplashScreen;
        }

        public override void Execute(object argument)
        {
            this.Checked = !this.Checked;
            MainWorkItemBase.MainWorkItemBaseSettings.Default.ShowSplashScreen = this.Checked;
            MainWorkItemBase.MainWorkItemBaseSettings.Default.Save(true);
        }
    }
}
