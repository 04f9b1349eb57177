/*
 * Builds a submenu titled with the reader's display name that holds, in this order, a port picker
 * combo box, a separator and a port configuration command, all for the same reader.
 */
using SELVARIA.MainWorkItemBase;
using Microsoft.Practices.CompositeUI;

namespace SELVARIA.UICommands
{
    public class SerialPortCommand: UICommand
    {

        private WorkItem _wi;
        public SerialPortCommand(WorkItem wi, Reader reader)
        {
            _text = reader.DisplayName;
            _wi = wi;
            
            Items.Add(new SerialPortsComboBoxCommand(wi, reader));
            Items.Add(UICommand.Separator);
            Items.Add(new ConfigureSerialPortCommand(wi, reader));
        }
    }
}
