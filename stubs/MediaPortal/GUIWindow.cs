// Stand-in for the MediaPortal host: the window base class and the window manager that the
// plug-in's windows run on, written from what the plug-in calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace MediaPortal.GUI.Library
{
    /// <summary>
    /// Base of every window: loads its skin file, binds the skin controls and turns actions into
    /// messages and messages into clicks.
    /// </summary>
    public class GUIWindow
    {
        public enum Window
        {
            WINDOW_HOME = 0,
            WINDOW_DIALOG_OK = 2002,
            WINDOW_FULLSCREEN_VIDEO = 2005,
            WINDOW_DIALOG_MENU = 2012,
        }

        private int windowId = -1;
        private int defaultControlId = -1;
        private List<GUIControl> controls = new List<GUIControl>();

        public virtual int GetID
        {
            get { return windowId; }
            set { windowId = value; }
        }

        /// <summary>
        /// The controls in skin order.
        /// </summary>
        public List<GUIControl> Controls
        {
            get { return controls; }
        }

        public virtual bool Init()
        {
            return true;
        }

        /// <summary>
        /// Creates a control per &lt;control&gt; element of the skin file and binds it to the field
        /// that carries its id.
        /// </summary>
        public bool Load(string skinFile)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(skinFile.Replace('\\', System.IO.Path.DirectorySeparatorChar));
            }
            catch (Exception ex)
            {
                Log.Info("Host: cannot load skin file {0}: {1}", skinFile, ex.Message);
                return false;
            }

            controls.Clear();
            XmlNode defaultControl = doc.SelectSingleNode("/window/defaultcontrol");
            defaultControlId = defaultControl == null ? -1 : int.Parse(defaultControl.InnerText);
            foreach (XmlNode node in doc.SelectNodes("/window/controls/control"))
            {
                GUIControl control = GUIControl.Create(node.SelectSingleNode("type").InnerText);
                control.GetID = int.Parse(node.SelectSingleNode("id").InnerText);
                XmlNode label = node.SelectSingleNode("label");
                control.Label = label == null ? "" : label.InnerText;
                control.Window = this;
                controls.Add(control);
            }

            for (Type type = GetType(); type != typeof(GUIWindow); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    foreach (SkinControlAttribute attribute in field.GetCustomAttributes(typeof(SkinControlAttribute), false))
                    {
                        GUIControl control = GetControl(attribute.ID);
                        if (control == null || !field.FieldType.IsInstanceOfType(control))
                        {
                            Log.Info("Host: skin file {0} has no {1} with id {2}", skinFile, field.FieldType.Name, attribute.ID);
                            return false;
                        }
                        field.SetValue(this, control);
                    }
                }
            }
            return true;
        }

        public GUIControl GetControl(int controlId)
        {
            return controls.Find(c => c.GetID == controlId);
        }

        /// <summary>
        /// The control that has the focus, or null.
        /// </summary>
        public GUIControl FocusedControl
        {
            get { return controls.Find(c => c.Focus); }
        }

        protected virtual void OnPageLoad()
        {
            if (FocusedControl == null && GetControl(defaultControlId) != null)
            {
                GetControl(defaultControlId).Focus = true;
            }
        }

        protected virtual void OnPageDestroy(int new_windowId)
        {
        }

        internal void PageLoad()
        {
            OnPageLoad();
        }

        internal void PageDestroy(int newWindowId)
        {
            OnPageDestroy(newWindowId);
        }

        public virtual void OnAction(Action action)
        {
            switch (action.wID)
            {
                case Action.ActionType.ACTION_PREVIOUS_MENU:
                    GUIWindowManager.ShowPreviousWindow();
                    break;
                case Action.ActionType.ACTION_CONTEXT_MENU:
                    OnShowContextMenu();
                    break;
                case Action.ActionType.ACTION_SELECT_ITEM:
                    GUIControl focused = FocusedControl;
                    if (focused != null)
                    {
                        OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_CLICKED, focused.GetID, action.wID));
                    }
                    break;
            }
        }

        public virtual bool OnMessage(GUIMessage message)
        {
            if (message.Message == GUIMessage.MessageType.GUI_MSG_CLICKED)
            {
                GUIControl control = GetControl(message.SenderControlId);
                if (control != null)
                {
                    OnClicked(control.GetID, control, message.ActionType);
                }
            }
            return true;
        }

        protected virtual void OnClicked(int controlId, GUIControl control, Action.ActionType actionType)
        {
        }

        protected virtual void OnShowContextMenu()
        {
        }
    }

    /// <summary>
    /// Holds the registered windows, the active one and the history that Back walks.
    /// </summary>
    public static class GUIWindowManager
    {
        private static Dictionary<int, GUIWindow> windows = new Dictionary<int, GUIWindow>();
        private static Stack<int> history = new Stack<int>();
        private static int activeWindow = (int)GUIWindow.Window.WINDOW_HOME;

        public static int ActiveWindow
        {
            get { return activeWindow; }
        }

        public static void Add(GUIWindow window)
        {
            windows[window.GetID] = window;
        }

        public static GUIWindow GetWindow(int windowId)
        {
            GUIWindow window;
            return windows.TryGetValue(windowId, out window) ? window : null;
        }

        public static void ActivateWindow(int windowId)
        {
            history.Push(activeWindow);
            Switch(windowId);
        }

        /// <summary>
        /// Goes back to the window that was active before the current one.
        /// </summary>
        public static void ShowPreviousWindow()
        {
            if (history.Count > 0)
            {
                Switch(history.Pop());
            }
        }

        private static void Switch(int windowId)
        {
            GUIWindow left = GetWindow(activeWindow);
            if (left != null)
            {
                left.PageDestroy(windowId);
            }
            if (windowId != (int)GUIWindow.Window.WINDOW_FULLSCREEN_VIDEO)
            {
                GUIGraphicsContext.IsFullScreenVideo = false;
            }
            activeWindow = windowId;
            GUIWindow window = GetWindow(windowId);
            if (window == null)
            {
                throw new ArgumentException("no window with id " + windowId);
            }
            window.PageLoad();
        }

        /// <summary>
        /// Lets the host breathe while the plug-in waits for a download.
        /// </summary>
        public static void Process()
        {
            // This only sleeps 10 ms. MediaPortal's Process also renders the screen and handles
            // the messages waiting for it.
            System.Threading.Thread.Sleep(10);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SkinControlAttribute : Attribute
    {
        private int id;

        public SkinControlAttribute(int id)
        {
            this.id = id;
        }

        public int ID
        {
            get { return id; }
        }
    }
}
