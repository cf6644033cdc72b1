// Stand-in for the MediaPortal host: the skin controls that the plug-in's windows bind, written
// from what the plug-in calls.
using System.Collections.Generic;

namespace MediaPortal.GUI.Library
{
    /// <summary>
    /// A control of a window's skin: id, label, focus and visibility.
    /// </summary>
    public class GUIControl
    {
        private bool focus;

        public int GetID { get; set; }
        public string Label { get; set; }
        public bool Visible { get; set; }
        public bool Dimmed { get; set; }
        public GUIWindow Window { get; set; }

        public GUIControl()
        {
            Visible = true;
        }

        /// <summary>
        /// One control of a window has the focus: focusing this one takes it from the others.
        /// </summary>
        public bool Focus
        {
            get { return focus; }
            set
            {
                if (value && Window != null)
                {
                    foreach (GUIControl control in Window.Controls)
                    {
                        control.focus = false;
                    }
                }
                focus = value;
            }
        }

        /// <summary>
        /// The chosen entry; a control without entries counts as having its only entry chosen.
        /// </summary>
        public virtual int SelectedItem
        {
            get { return 0; }
        }

        public static void FocusControl(int windowId, int controlId)
        {
            GUIWindow window = GUIWindowManager.GetWindow(windowId);
            GUIControl control = window == null ? null : window.GetControl(controlId);
            if (control != null)
            {
                control.Focus = true;
            }
        }

        /// <summary>
        /// Creates the control for a skin file's &lt;type&gt;.
        /// </summary>
        public static GUIControl Create(string type)
        {
            switch (type)
            {
                case "button": return new GUIButtonControl();
                case "selectbutton": return new GUISelectButtonControl();
                case "facadeview": return new GUIFacadeControl();
                case "listcontrol": return new GUIListControl();
                case "image": return new GUIImage();
                case "imagelist": return new GUIImageList();
                case "textboxscrollup": return new GUITextScrollUpControl();
                case "label": return new GUILabelControl();
                default: throw new System.ArgumentException("unknown control type " + type);
            }
        }
    }

    public class GUIButtonControl : GUIControl
    {
    }

    /// <summary>
    /// A button with a list of entries to choose from.
    /// </summary>
    public class GUISelectButtonControl : GUIButtonControl
    {
        private int selectedItem = -1;

        public List<string> SubItems = new List<string>();
        public bool Selected { get; set; }

        public override int SelectedItem
        {
            get { return selectedItem; }
        }

        public void Clear()
        {
            SubItems.Clear();
            selectedItem = -1;
        }

        public void AddSubItem(string item)
        {
            SubItems.Add(item);
        }

        /// <summary>
        /// Chooses an entry; the button reports the choice to its window as a click.
        /// </summary>
        public void Choose(int index)
        {
            selectedItem = index;
            Focus = true;
            Window.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_CLICKED, GetID, Action.ActionType.ACTION_SELECT_ITEM));
        }
    }

    /// <summary>
    /// A list of items with a selection.
    /// </summary>
    public class GUIListControl : GUIControl
    {
        private int selected = -1;

        public List<GUIListItem> Items = new List<GUIListItem>();

        public int Count
        {
            get { return Items.Count; }
        }

        public int SelectedListItemIndex
        {
            get { return selected; }
            set { selected = value < Items.Count ? value : Items.Count - 1; }
        }

        public GUIListItem SelectedListItem
        {
            get { return selected >= 0 ? Items[selected] : null; }
        }

        public override int SelectedItem
        {
            get { return selected; }
        }

        public void Clear()
        {
            Items.Clear();
            selected = -1;
        }

        /// <summary>
        /// The first item added becomes the selection.
        /// </summary>
        public void Add(GUIListItem item)
        {
            Items.Add(item);
            if (selected < 0)
            {
                selected = 0;
            }
        }

        /// <summary>
        /// Moves the selection and tells the window.
        /// </summary>
        public void MoveTo(int index)
        {
            SelectedListItemIndex = index;
            Focus = true;
            Window.OnMessage(new GUIMessage(MovedMessage, GetID, Action.ActionType.ACTION_MOVE));
        }

        protected virtual GUIMessage.MessageType MovedMessage
        {
            get { return GUIMessage.MessageType.GUI_MSG_ITEM_FOCUS_CHANGED; }
        }
    }

    /// <summary>
    /// The list that shows as a list or as large icons.
    /// </summary>
    public class GUIFacadeControl : GUIListControl
    {
        public enum ViewMode
        {
            List,
            LargeIcons,
        }

        public ViewMode View { get; set; }

        protected override GUIMessage.MessageType MovedMessage
        {
            get { return GUIMessage.MessageType.GUI_MSG_ITEM_FOCUS; }
        }
    }

    public class GUIImage : GUIControl
    {
        public string FileName { get; set; }
    }

    public class GUIImageList : GUIControl
    {
    }

    public class GUITextScrollUpControl : GUIControl
    {
    }

    public class GUILabelControl : GUIControl
    {
    }

    public class GUIListItem
    {
        public string Label { get; set; }
        public string Label2 { get; set; }
        public string IconImage { get; set; }
        public string IconImageBig { get; set; }
        public bool IsFolder { get; set; }
    }
}
