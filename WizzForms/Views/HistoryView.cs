using System;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using SELVARIA.Shared;

namespace SELVARIA.Views
{
    /// <summary>Lists the cards processed in this run, the newest first.</summary>
    public class HistoryView : UserControl
    {
        readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public HistoryView()
        {
            // The column order must match the order of the sub-item array built in
            // OnCardProcessed.
            _list.Columns.Add("Time", 60);
            _list.Columns.Add("Name", 110);
            _list.Columns.Add("Number", 80);
            _list.Columns.Add("Type", 60);
            Controls.Add(_list);
        }

        [EventSubscription("event://CardProcessed", Thread = ThreadOption.UserInterface)]
        public void OnCardProcessed(object sender, DataEventArgs<Tuple<string, Card>> e)
        {
            Card card = e.Data.Item2;
            // The time is the local clock at receipt. string.Join treats a null name part as empty
            // and Trim drops the leftover edge space, so a card with only a last name shows just
            // that name. A null number shows as blank.
            _list.Items.Insert(0, new ListViewItem(new[] { DateTime.Now.ToLongTimeString(),
                string.Join(" ", new[] { card.FirstName, card.LastName }).Trim(), card.Number ?? string.Empty, card.DataType.ToString() }));
        }
    }
}
