using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MediaPortal;
using MediaPortal.Configuration;
using MediaPortal.GUI.Library;
using MediaPortal.GUI.TVGemist;
using MediaPortal.Player;
using MediaPortal.Profile;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TVGemist.Tests
{
    /// <summary>
    /// Starts the sites stand-in and the host with the plug-in once; each test begins on the host's
    /// home screen with no settings, no favourites and nothing playing.
    /// </summary>
    public abstract class HostTest
    {
        protected static readonly string Skin;
        protected static readonly string Data = Path.Combine(Path.GetTempPath(), "tvgemist-tests-" + Guid.NewGuid().ToString("N"));
        protected static readonly string ConfigFolder;

        static HostTest()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(folder, "skin")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            Skin = Path.Combine(folder, "skin");
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Sites.Server.Start(0).Port);
            Assert.True(Host.Start(typeof(TVGemistPlugin).Assembly, Skin, Data));
            ConfigFolder = Config.GetFolder(Config.Dir.Config);
        }

        protected HostTest()
        {
            GUIWindowManager.ActivateWindow((int)GUIWindow.Window.WINDOW_HOME);
            // The windows that keep their lists between visits start anew; RTLGemist's Init fills a
            // static table once, so its new window only loads its skin.
            Fresh(new NLGemist(), "tvgemist_uitzendinggemist.xml");
            Fresh(new RTLGemist(), "tvgemist_rtlgemist.xml");
            foreach (string file in Directory.GetFiles(ConfigFolder))
            {
                File.Delete(file);
            }
            GUIPropertyManager.Properties.Clear();
            g_Player.CurrentFile = null;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Runs the work on a thread of the test's culture and fails when it has not ended within a
        /// minute, instead of hanging the test run.
        /// </summary>
        protected static void Within(ThreadStart work)
        {
            Thread thread = new Thread(work) { CurrentCulture = CultureInfo.CurrentCulture, IsBackground = true };
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "it does not end");
        }

        /// <summary>
        /// Runs host commands, a line each, and returns what the host printed.
        /// </summary>
        protected static string Run(params string[] lines)
        {
            return Host.Run(string.Join("\n", lines) + "\n");
        }

        private static void Fresh(GUIWindow window, string skinFile)
        {
            Assert.True(window.Load(Path.Combine(Skin, skinFile)));
            GUIWindowManager.Add(window);
        }

        protected static void Setting(string name, bool value)
        {
            using (Settings settings = new Settings(Path.Combine(ConfigFolder, "tvgemist.xml"), false))
            {
                settings.SetValueAsBool("settings", name, value);
            }
        }

        protected static int Active
        {
            get { return GUIWindowManager.ActiveWindow; }
        }

        /// <summary>
        /// The labels of the active window's list.
        /// </summary>
        protected static string[] Items
        {
            get { return GUIWindowManager.GetWindow(Active).Controls.OfType<GUIListControl>().First().Items.Select(i => i.Label).ToArray(); }
        }

        protected static string Property(string name)
        {
            return GUIPropertyManager.GetProperty(name);
        }
    }
}
