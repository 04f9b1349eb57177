using System;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using SELVARIA.Shared;
using SELVARIA.UICommands;
using DalviVia.Configuration;
using System.Globalization;
using DalviVia.Configuration.WizzForms;

namespace SELVARIA.MainWorkItemBase
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MainWorkItemBaseResources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;


        internal MainWorkItemBaseResources()
        {

        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]

        public static global::System.Resources.ResourceManager ResourceManager
        {

            get
            {

                if ((resourceMan == null))
                {

                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AG.MainWorkItemBase.MainWorkItemBaseResources", typeof(MainWorkItemBaseResources).Assembly);

                    resourceMan = temp;

                }

                return resourceMan;

            }

        }


        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]

        public static global::System.Globalization.CultureInfo Culture
        {

            get
            {

                return resourceCulture;

            }

            set
            {

                resourceCulture = value;

            }

        }


        public static string Error
        {

            get
            {

                return ResourceManager.GetString("Error", resourceCulture);

            }

        }


        public static string SelectSerialPort
        {

            get
            {

                return ResourceManager.GetString("SelectSerialPort", resourceCulture);

            }

        }


        public static string SerialPortNotFound
        {

            get
            {

                return ResourceManager.GetString("SerialPortNotFound", resourceCulture);

            }

        }

    }

    public abstract class MainWorkItemBase<T> : WorkItemBase where T : Form
    {

        protected ToolStripItem _cardEditor;
        protected UserControl _history;
        protected UserControl _result;
        protected UserControl _counter;

        protected MouseMessageHandler _messageHandler = new MouseMessageHandler();

        protected abstract void CreateMenu();

        protected abstract void AddControls();

        protected abstract void AddDependingWorkItems();

        [EventPublication("event://CardProcessed", Microsoft.Practices.CompositeUI.EventBroker.PublicationScope.Global)]

        public event EventHandler<Microsoft.Practices.CompositeUI.Utility.DataEventArgs<Tuple<string,Card>>> CardProcessed;

        public virtual T Shell
        {

            get

            {

                return Services.Get<Form>() as T;

            }

        }

        [ServiceDependency(Required = true)]

        public ISavingService SavingService { get; set; }

        public IProgressService ProgressService
        {

            get { return Services.Get<IProgressService>(); }

        }

        protected Microsoft.Practices.CompositeUI.SmartParts.IWorkspace MainWorkspace
        {

            get { return Workspaces["MainWorkspace"]; }

        }

        protected Microsoft.Practices.CompositeUI.SmartParts.IWorkspace HistoryWorkspace
        {

            get { return Workspaces["HistoryWorkspace"]; }

        }

        protected Microsoft.Practices.CompositeUI.SmartParts.IWorkspace CounterWorkspace
        {

            get { return Workspaces["CounterWorkspace"]; }

        }

        [EventSubscription("event://CardCreated", Thread = ThreadOption.UserInterface)]

        public virtual void OnCardCreated(object sender, Microsoft.Practices.CompositeUI.Utility.DataEventArgs<Tuple<string,Card>> e)

        {

            OnCardProcessed(e.Data);

        }

        [EventSubscription("event://CardProcessed", Thread = ThreadOption.UserInterface)]

        public virtual void OnCardProcessed(object sender, EventArgs e)

        {

            if (Shell.InvokeRequired)

            {

                Shell.Invoke(new MethodInvoker(() =>

                {

                    OnCardProcessed(sender, e);

                }));

                return;

            }



            MainWorkspace.Show(_result);

            RestartTimer();

            ProgressService.SetProgress(OperationProgressInfo.Ready);

        }

        [EventSubscription("event://CardParsingErrorEvent", Thread = ThreadOption.UserInterface)]

        public void OnCardParsingError(object sender, Microsoft.Practices.CompositeUI.Utility.DataEventArgs<string> e)

        {

            if (Shell.InvokeRequired)

            {

                Shell.Invoke(new MethodInvoker(() =>

                {

                    OnCardParsingError(sender, e);

                }));

                return;

            }



            if (ExternalConfig.SaveUnrecognizedCard)

            {

                SavingService.SaveUnrecognized(e.Data);

            }



            RestartTimer();

            ProgressService.SetProgress(OperationProgressInfo.Ready);

        }

        protected override void OnRunStarted()
        {

            base.OnRunStarted();



            CreateMenu();

            AddControls();

            AddDependingWorkItems();



            Activate();

        }

        protected override void SetReaderReadyProgress()
        {

            ProgressService.SetProgress(OperationProgressInfo.Ready);

        }

        protected override Form GetOwnerForm()
        {

            return Shell;

        }



        protected void OnCardProcessed(Tuple<string, Card> data)
        {

            EventHandler<Microsoft.Practices.CompositeUI.Utility.DataEventArgs<Tuple<string,Card>>> temp = CardProcessed;



            if (temp != null)
            {

                Microsoft.Practices.CompositeUI.Utility.DataEventArgs<Tuple<string,Card>> newArgs = new Microsoft.Practices.CompositeUI.Utility.DataEventArgs<Tuple<string,Card>>(data);

                temp(this, newArgs);

            }

        }



        protected void MenuDropDownOpening(object sender, EventArgs e)
        {

            ToolStripMenuItem item = sender as ToolStripMenuItem;

            RefreshMenuItem(item);

        }

        protected void RefreshMenuItem(ToolStripMenuItem item)
        {

            foreach (ToolStripItem menuItem in item.DropDownItems)
            {

                ToolStripMenuItemEx itemEx = menuItem as ToolStripMenuItemEx;

                if (itemEx != null && itemEx.Command.RefreshRequired)
                {

                    itemEx.Command.ChangeState(null);

                }



                ToolStripMenuItem subMenu = menuItem as ToolStripMenuItem;

                if (subMenu != null)
                {

                    RefreshMenuItem(subMenu);

                }



            }

        }

        private UserControl GetDeviceStatusControl()
        {

            return null;

        }

    }

}
