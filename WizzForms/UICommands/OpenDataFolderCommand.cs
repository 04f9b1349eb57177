/*
 * Menu command bound to Ctrl+O that hands the path given at construction to Process.Start, which
 * lets the operating system open it with its associated program.
 */
using System.Diagnostics;
using Microsoft.Practices.CompositeUI;
using System.Windows.Forms;
using SELVARIA.UICommands;
using SELVARIA.Shared;

namespace SELVARIA.UICommands
{
    public class OpenDataFolderCommand : UICommand
    {
        WorkItem _wi;
        string _path;
        public OpenDataFolderCommand(WorkItem wi, string path)
        {
            _shortcut = Keys.Control | Keys.O;
            _text = UICommands_Resources.OpenDataFolder;
            _wi = wi;
            _path = path;
        }

        /// <summary>
        /// Not read by any member of this class.
        /// </summary>
        MainWorkItemBase.MainWorkItemBaseSettings cfg = MainWorkItemBase.MainWorkItemBaseSettings.Default;

        public override void Execute(object argument)
        {
            Process.Start(_path);
        }
    }
}
