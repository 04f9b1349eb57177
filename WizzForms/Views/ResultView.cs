using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using SELVARIA.MainWorkItemBase;
using SELVARIA.Shared;

namespace SELVARIA.Views
{
    /// <summary>
    /// Shows the fields of the last processed card, the holder's age when Verify Age is on (a holder
    /// under 21 is marked), and a comment box when Comments is on; Save Comment (event://UpdateCard)
    /// appends the comment with the shown card to Comments.txt in the data folder.
    /// </summary>
    public class ResultView : UserControl
    {
        /// <summary>
        /// An age of 20 gives "Age: 20 - UNDER 21" on red; 21 or more gives, for example, "Age: 21"
        /// on light green.
        /// </summary>
        public const int LegalAge = 21;

        readonly string _appPath;
        readonly Label _age = new Label { Dock = DockStyle.Top, Height = 32, Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold), Visible = false };
        readonly ListView _fields = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
        readonly TextBox _comment = new TextBox { Dock = DockStyle.Bottom, Multiline = true, Height = 60, Visible = false };

        public ResultView(string appPath)
        {
            _appPath = appPath;
            _fields.Columns.Add("Field", 150);
            _fields.Columns.Add("Value", 380);
            // Added first so that the Top and Bottom controls, docked before it, take their edges
            // and the Fill list gets the space that is left.
            Controls.Add(_fields);
            Controls.Add(_age);
            Controls.Add(_comment);
        }

        public Card Card { get; private set; }

        [EventSubscription("event://CardProcessed", Thread = ThreadOption.UserInterface)]
        public void OnCardProcessed(object sender, DataEventArgs<Tuple<string, Card>> e)
        {
            var cfg = MainWorkItemBaseSettings.Default;
            Card card = Card = e.Data.Item2;
            _fields.Items.Clear();
            Add("Type", card.DataType.ToString());
            // FullName wins when present; otherwise the name parts are joined and trimmed.
            Add("Name", string.IsNullOrEmpty(card.FullName)
                ? string.Join(" ", new[] { card.FirstName, card.MiddleName, card.LastName }).Trim() : card.FullName);
            Add("Number", card.Number);
            // Date yields null for a missing date, so Add leaves that row out.
            Add("Birth date", Date(card.Birthdate));
            Add("Issue date", Date(card.IssueDate));
            Add("Expiration date", Date(card.ExpirationDate));
            Add("Address", card.Address);
            Add("City", card.City);
            Add("Postal code", card.PostalCode);
            Add("Issued by", card.IssuedBy);
            Add("Class", card.ClassOfDriversLicense);
            Add("Endorsements", card.Endorsements);
            Add("Restrictions", card.Restrictions);
            Add("Height", card.Height);
            Add("Weight", card.Weight);
            Add("Eyes", card.EyesColor);
            Add("Hair", card.HairColor);

            int? age = card.Birthdate.CalculateAge();
            // The banner is visible only when Verify Age is on and the age is known. With no age,
            // its text and colour stay from the previous card but stay hidden.
            _age.Visible = cfg.VerifyAge && age.HasValue;
            if (age.HasValue)
            {
                bool underAge = age.Value < LegalAge;
                _age.Text = underAge ? string.Format("Age: {0} - UNDER {1}", age.Value, LegalAge) : "Age: " + age.Value;
                _age.BackColor = underAge ? Color.Red : Color.LightGreen;
            }
            _comment.Visible = cfg.Comments;
            // Cleared for each card so a comment typed for one card is not saved against the next.
            _comment.Text = string.Empty;
        }

        [EventSubscription("event://UpdateCard", Thread = ThreadOption.UserInterface)]
        public void OnUpdateCard(object sender, EventArgs e)
        {
            // Nothing is written before the first card arrives.
            if (Card == null)
                return;
            Directory.CreateDirectory(_appPath);
            // Writes one tab-separated line per save: the time, the number, the first and last
            // name, then the comment with its line breaks turned into spaces so the record stays
            // on one line.
            File.AppendAllText(Path.Combine(_appPath, "Comments.txt"), string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2} {3}\t{4}{5}",
                DateTime.Now, Card.Number, Card.FirstName, Card.LastName, _comment.Text.Replace(Environment.NewLine, " "), Environment.NewLine));
        }

        void Add(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
                _fields.Items.Add(new ListViewItem(new[] { name, value }));
        }

        static string Date(DateTime? date)
        {
            return date.HasValue ? date.Value.ToShortDateString() : null;
        }
    }
}
