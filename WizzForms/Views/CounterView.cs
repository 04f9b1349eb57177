using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using SELVARIA.Shared;

namespace SELVARIA.Views
{
    /// <summary>Counts the cards processed in this run.</summary>
    public class CounterView : UserControl
    {
        readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 14) };

        public CounterView()
        {
            Controls.Add(_label);
            // Seeds Tag with a boxed 0; without it the getter would unbox null and the first
            // increment would throw.
            Count = 0;
        }

        public int Count
        {
            get { return (int)_label.Tag; }
            private set
            {
                _label.Tag = value;
                _label.Text = "Scans: " + value;
            }
        }

        /// <summary>
        /// UserInterface makes the broker call this on the UI thread, which the label update
        /// requires.
        /// </summary>
        [EventSubscription("event://CardProcessed", Thread = ThreadOption.UserInterface)]
        public void OnCardProcessed(object sender, DataEventArgs<Tuple<string, Card>> e)
        {
            Count++;
        }
    }
}
