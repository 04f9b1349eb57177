/*
 * Base model for a menu command. It holds the display state (text, description, image, enabled,
 * visible, shortcut, checked), a list of child commands, and merge and owner data for the menu
 * builder. Each public setter raises Changed only when the value differs, and the tool strip
 * wrappers use that event to refresh their controls. Subclasses override Execute for the action
 * and ChangeState to react to a selection argument; both do nothing here.
 */
using System.Drawing;
using System;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SELVARIA.UICommands
{
    public class UICommand
    {
        /// <summary>
        /// -1 unless set; copied to the MergeIndex of each tool strip item built from this command.
        /// </summary>
        int _mergeIndex = -1;

        IMenuProvider _owner;
        /// <summary>
        /// Created in the constructor and never replaced; only its contents change, and CreateMenu
        /// turns each entry into a child item.
        /// </summary>
        Collection<UICommand> _items;

        bool _isDefault;
        /// <summary>
        /// Derived constructors assign these protected fields directly, which bypasses the setters
        /// and so raises no Changed event.
        /// </summary>
        protected string _text;
        protected string _description;
        protected Image _icon;
        bool _enabled = true;
        bool _visible = true;
        protected Keys _shortcut;
        bool _checked;

        public event EventHandler Changed;

        public int MergeIndex
        {
            get { return _mergeIndex; }
            set { _mergeIndex = value; }
        }

        public IMenuProvider Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public Collection<UICommand> Items
        {
            get { return _items; }
        }

        public bool IsDefault
        {
            get { return _isDefault; }
            set { _isDefault = value; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                // String inequality compares by value, so assigning an equal string, even a
                // distinct instance, raises nothing.
                if (_text != value)
                {
                    _text = value;
                    OnChange();
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnChange();
                }
            }
        }

        public Image Image
        {
            get { return _icon; }
            set
            {
                // Images compare by reference, so a different Image object with identical pixels
                // still raises Changed.
                if (_icon != value)
                {
                    _icon = value;
                    OnChange();
                }
            }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnChange();
                }
            }
        }

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    OnChange();
                }
            }
        }

        public Keys Shortcut
        {
            get { return _shortcut; }
            set
            {
                if (_shortcut != value)
                {
                    _shortcut = value;
                    OnChange();
                }
            }
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    OnChange();
                }
            }
        }

        /// <summary>
        /// Commands whose state depends on settings, such as HideResultCommand, override this to
        /// return true.
        /// </summary>
        public virtual bool RefreshRequired
        {
            get { return false; }
        }

        public UICommand(string text)
        {
            _text = text;
            _items = new Collection<UICommand>();
            _visible = true;
            _enabled = true;
            _shortcut = Keys.None;
        }

        /// <summary>
        /// Delegates to the text constructor so the child list, flags and shortcut are always
        /// initialised.
        /// </summary>
        public UICommand()
            : this(string.Empty)
        { }


        public virtual void Execute(object argument)
        { 
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread before the setter returns.
        /// </summary>
        protected void OnChange()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// One shared instance that CreateMenu recognises by reference, so the same object is added
        /// wherever a separator is wanted, as SerialPortCommand does.
        /// </summary>
        public static readonly UICommand Separator = new UICommand();

        /// <summary>
        /// Called with the new value whenever a wrapper's Argument is set, including null at
        /// construction.
        /// </summary>
        public virtual void ChangeState(object selection)
        {

        }
    }


}
