// Stand-in for the MediaPortal host: the modal dialogs, shown as text on standard output; a menu
// takes its choice from the next line of standard input.
using System;
using System.Collections.Generic;
using MediaPortal.GUI.Library;

namespace MediaPortal.Dialogs
{
    /// <summary>
    /// A message with a heading and numbered lines, closed with OK.
    /// </summary>
    public class GUIDialogOK : GUIWindow
    {
        private string heading = "";
        private SortedDictionary<int, string> lines = new SortedDictionary<int, string>();

        public GUIDialogOK()
        {
            GetID = (int)Window.WINDOW_DIALOG_OK;
        }

        public void SetHeading(string heading)
        {
            this.heading = heading;
            lines.Clear();
        }

        public void SetLine(int line, string text)
        {
            lines[line] = text;
        }

        public void DoModal(int parentId)
        {
            Console.WriteLine("[dialog] " + heading);
            foreach (string line in lines.Values)
            {
                Console.WriteLine("[dialog]   " + line);
            }
        }
    }

    /// <summary>
    /// A list of choices; the next input line is the number of the choice, an empty line cancels.
    /// </summary>
    public class GUIDialogMenu : GUIWindow
    {
        private string heading = "";
        private List<string> entries = new List<string>();

        public GUIDialogMenu()
        {
            GetID = (int)Window.WINDOW_DIALOG_MENU;
        }

        public int SelectedId { get; private set; }

        public string SelectedLabelText
        {
            get { return SelectedId > 0 ? entries[SelectedId - 1] : ""; }
        }

        public void Reset()
        {
            entries.Clear();
            SelectedId = -1;
        }

        public void SetHeading(string heading)
        {
            this.heading = heading;
        }

        public void Add(string entry)
        {
            entries.Add(entry);
        }

        public void DoModal(int parentId)
        {
            Console.WriteLine("[menu] " + heading);
            for (int i = 0; i < entries.Count; i++)
            {
                Console.WriteLine("[menu]   " + (i + 1) + " " + entries[i]);
            }
            int choice;
            string line = Console.ReadLine();
            SelectedId = int.TryParse(line, out choice) && choice >= 1 && choice <= entries.Count ? choice : -1;
            Console.WriteLine("[menu] " + (SelectedId > 0 ? "chosen: " + SelectedLabelText : "cancelled"));
        }
    }
}
