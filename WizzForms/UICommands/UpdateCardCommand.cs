/*
 * Ctrl+S command that works only when the Comments setting is on. It then shows a "Saving..."
 * marquee, fires the UpdateCard event topic in this work item's scope and reports "Saved". With
 * Comments off it does nothing.
 */
using System; 
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.Shared;

namespace SELVARIA.UICommands
{
    public class UpdateCardCommand : UICommand
    {
        WorkItem _wi;
        MainWorkItemBase.MainWorkItemBaseSettings cfg = MainWorkItemBase.MainWorkItemBaseSettings.Default;
        public UpdateCardCommand(WorkItem wi)
        {
            _shortcut = Keys.Control | Keys.S;
            _text = UICommands_Resources.SaveComment;
            _wi = wi;
        }

        public IProgressService ProgressService
        {
            // Fetched from the work item's services on each access rather than cached.
            get { return _wi.Services.Get<IProgressService>(); }
        }

        public override void Execute(object argument)
        {
            if (cfg.Comments)
            {
                ProgressService.SetProgress(OperationProgressInfo.CreateMarque("Saving..."));
                _wi.EventTopics["event://UpdateCard"].Fire(this, EventArgs.Empty, _wi, PublicationScope.WorkItem);
                ProgressService.SetProgress(new OperationProgressInfo("Saved", 0, 0));
            }
        }
    }
}
