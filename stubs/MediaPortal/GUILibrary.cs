// Stand-in for the MediaPortal host: messages, actions, properties, the graphics context, the
// plug-in interfaces and the log, written from what the plug-in calls.
using System;
using System.Collections.Generic;

namespace MediaPortal.GUI.Library
{
    public class GUIMessage
    {
        public enum MessageType
        {
            GUI_MSG_CLICKED,
            GUI_MSG_ITEM_SELECT,
            GUI_MSG_ITEM_FOCUS,
            GUI_MSG_ITEM_FOCUS_CHANGED,
        }

        public GUIMessage(MessageType message, int senderControlId, Action.ActionType actionType)
        {
            Message = message;
            SenderControlId = senderControlId;
            ActionType = actionType;
        }

        public MessageType Message { get; private set; }
        public int SenderControlId { get; private set; }
        public Action.ActionType ActionType { get; private set; }
    }

    /// <summary>
    /// A remote-control key.
    /// </summary>
    public class Action
    {
        public enum ActionType
        {
            ACTION_MOVE,
            ACTION_PREVIOUS_MENU,
            ACTION_SELECT_ITEM,
            ACTION_PLAY,
            ACTION_CONTEXT_MENU,
        }

        public Action(ActionType wID)
        {
            this.wID = wID;
        }

        public ActionType wID { get; private set; }
    }

    /// <summary>
    /// The skin's #properties; an unset one reads as the empty string.
    /// </summary>
    public static class GUIPropertyManager
    {
        public static SortedDictionary<string, string> Properties = new SortedDictionary<string, string>();

        public static void SetProperty(string tag, string value)
        {
            Properties[tag] = value;
        }

        public static string GetProperty(string tag)
        {
            string value;
            return Properties.TryGetValue(tag, out value) ? value : "";
        }
    }

    public static class GUIGraphicsContext
    {
        /// <summary>
        /// The skin folder.
        /// </summary>
        public static string Skin = "";
        public static bool IsFullScreenVideo;
    }

    /// <summary>
    /// A plug-in's registration with the host: its name, home button, window and setup dialog.
    /// </summary>
    public interface ISetupForm
    {
        string PluginName();
        string Description();
        string Author();
        void ShowPlugin();
        bool CanEnable();
        int GetWindowId();
        bool DefaultEnabled();
        bool HasSetup();
        bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage);
    }

    public interface IShowPlugin
    {
        bool ShowDefaultHome();
    }

    /// <summary>
    /// Writes to standard error, so the screen on standard output stays readable.
    /// </summary>
    public static class Log
    {
        public static void Info(string format, params object[] args)
        {
            Console.Error.WriteLine(args.Length == 0 ? format : String.Format(format, args));
        }
    }

    /// <summary>
    /// Shown while the plug-in waits; there is nothing to show here.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
