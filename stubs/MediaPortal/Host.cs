// Stand-in for the MediaPortal host program: loads a plug-in, shows its home button and drives its
// windows from remote-control commands read a line at a time, printing the screen as text.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MediaPortal.Configuration;
using MediaPortal.Dialogs;
using MediaPortal.GUI.Library;
using MediaPortal.Player;

using Action = MediaPortal.GUI.Library.Action;

namespace MediaPortal
{
    public static class Host
    {
        public const string Usage =
            "commands: home | click <id> | choose <id> <n> | move <n> | select | play | back | menu | setup | quit";

        private static ISetupForm[] plugins = new ISetupForm[0];

        /// <summary>
        /// MediaPortal.exe plugin.dll skinfolder datafolder
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: MediaPortal.exe plugin.dll skinfolder datafolder");
                return 2;
            }
            if (!Start(Assembly.LoadFrom(args[0]), args[1], args[2]))
            {
                return 1;
            }
            Console.WriteLine(Usage);
            Console.WriteLine(Screen());
            Loop();
            return 0;
        }

        /// <summary>
        /// Runs the commands of standard input until quit, printing the screen after each.
        /// </summary>
        private static void Loop()
        {
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Execute(line);
                Console.WriteLine(Screen());
            }
        }

        /// <summary>
        /// Registers the host's own windows and the plug-in's setup forms and windows, each window
        /// after its Init succeeded.
        /// </summary>
        public static bool Start(Assembly plugin, string skinFolder, string dataFolder)
        {
            GUIGraphicsContext.Skin = skinFolder;
            Config.DataFolder = dataFolder;
            GUIWindowManager.Add(new GUIWindow { GetID = (int)GUIWindow.Window.WINDOW_HOME });
            GUIWindowManager.Add(new GUIWindow { GetID = (int)GUIWindow.Window.WINDOW_FULLSCREEN_VIDEO });
            GUIWindowManager.Add(new GUIDialogOK());
            GUIWindowManager.Add(new GUIDialogMenu());

            Type[] types = plugin.GetTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToArray();
            plugins = types.Where(t => typeof(ISetupForm).IsAssignableFrom(t)).Select(t => (ISetupForm)Activator.CreateInstance(t)).ToArray();
            foreach (Type type in types.Where(t => t.IsSubclassOf(typeof(GUIWindow))))
            {
                GUIWindow window = (GUIWindow)Activator.CreateInstance(type);
                if (!window.Init())
                {
                    Console.Error.WriteLine("Host: Init of window " + type.Name + " failed");
                    return false;
                }
                GUIWindowManager.Add(window);
            }
            return plugins.Length > 0;
        }

        /// <summary>
        /// Runs one command; a menu dialog it opens reads its choice from standard input.
        /// </summary>
        public static void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            GUIWindow window = GUIWindowManager.GetWindow(GUIWindowManager.ActiveWindow);
            try
            {
                switch (words.Length == 0 ? "" : words[0])
                {
                    case "home":
                        // This goes straight to the first plug-in's window. MediaPortal's home
                        // screen instead shows each plug-in's button for the user to pick from.
                        GUIWindowManager.ActivateWindow(plugins[0].GetWindowId());
                        break;
                    case "click":
                        GUIControl control = window.GetControl(int.Parse(words[1]));
                        control.Focus = true;
                        window.OnMessage(new GUIMessage(GUIMessage.MessageType.GUI_MSG_CLICKED, control.GetID, Action.ActionType.ACTION_SELECT_ITEM));
                        break;
                    case "choose":
                        ((GUISelectButtonControl)window.GetControl(int.Parse(words[1]))).Choose(int.Parse(words[2]));
                        break;
                    case "move":
                        window.Controls.OfType<GUIListControl>().First().MoveTo(int.Parse(words[1]));
                        break;
                    case "select":
                        window.OnAction(new Action(Action.ActionType.ACTION_SELECT_ITEM));
                        break;
                    case "play":
                        window.OnAction(new Action(Action.ActionType.ACTION_PLAY));
                        break;
                    case "back":
                        window.OnAction(new Action(Action.ActionType.ACTION_PREVIOUS_MENU));
                        break;
                    case "menu":
                        window.OnAction(new Action(Action.ActionType.ACTION_CONTEXT_MENU));
                        break;
                    case "setup":
                        // MediaPortal calls ShowPlugin from its configuration program, not while
                        // its windows are running. Here the setup dialog opens inside the same
                        // run.
                        plugins[0].ShowPlugin();
                        break;
                    default:
                        Console.WriteLine(Usage);
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("error: " + ex);
            }
        }

        /// <summary>
        /// The active window as text: its controls, the list entries, the properties and what plays.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            GUIWindow window = GUIWindowManager.GetWindow(GUIWindowManager.ActiveWindow);
            sb.AppendLine("== window " + window.GetID + " " + window.GetType().Name);
            if (window.GetID == (int)GUIWindow.Window.WINDOW_HOME)
            {
                foreach (ISetupForm plugin in plugins)
                {
                    string text, image, imageFocus, picture;
                    plugin.GetHome(out text, out image, out imageFocus, out picture);
                    sb.AppendLine("plugin " + plugin.PluginName() + ": " + plugin.Description() + " (" + plugin.Author() + ")");
                    sb.AppendLine("home button: " + text + " [" + picture + "]");
                }
            }
            foreach (GUIControl control in window.Controls)
            {
                sb.Append("[" + control.GetID + "] " + control.GetType().Name.Replace("GUI", "") + " \"" + control.Label + "\"");
                sb.Append((control.Focus ? " focus" : "") + (control.Visible ? "" : " hidden") + (control.Dimmed ? " dimmed" : ""));
                GUISelectButtonControl select = control as GUISelectButtonControl;
                if (select != null)
                {
                    sb.Append(": " + string.Join(" | ", select.SubItems.Select((s, i) => i == select.SelectedItem ? "*" + s + "*" : s)));
                }
                GUIImage image = control as GUIImage;
                if (image != null)
                {
                    sb.Append(" " + image.FileName);
                }
                sb.AppendLine();
                GUIListControl list = control as GUIListControl;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        GUIListItem item = list.Items[i];
                        sb.AppendLine((i == list.SelectedListItemIndex ? "  > " : "    ") + i + " " + item.Label
                            + (string.IsNullOrEmpty(item.Label2) ? "" : " | " + item.Label2)
                            + (item.IsFolder ? " /" : "") + (string.IsNullOrEmpty(item.IconImageBig) ? "" : " [" + item.IconImageBig + "]"));
                    }
                }
            }
            foreach (var property in GUIPropertyManager.Properties)
            {
                sb.AppendLine(property.Key + " = " + property.Value);
            }
            sb.Append("playing: " + (g_Player.CurrentFile ?? "-"));
            return sb.ToString();
        }

        /// <summary>
        /// Runs the commands of a script as the program does, with its lines as standard input,
        /// and returns what was printed.
        /// </summary>
        public static string Run(string script)
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetIn(new StringReader(script));
            Console.SetOut(printed);
            try
            {
                Loop();
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return printed.ToString();
        }
    }
}
