/*
 * Drives the running host through its text commands: the home button label follows the #name
 * property, the main window (6799) opens sub-windows by button id, and "back" returns. It also
 * drives the setup dialog. Cancel must write nothing, and OK must store every choice. A reopened
 * dialog must show the stored choices.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MediaPortal;
using MediaPortal.GUI.Library;
using MediaPortal.GUI.TVGemist;
using Xunit;

namespace TVGemist.Tests
{
    public class HostTests : HostTest
    {
        [Fact]
        public void HostShowsTheHomeButtonAndOpensTheMainWindow()
        {
            // Host.Screen() prints the home button as its label followed by the hover image in
            // brackets, and the label must track the #name property set on the next line.
            Assert.Contains("home button: TV Gemist [hover_tvgemist.png]", Host.Screen());
            GUIPropertyManager.SetProperty("#name", "Gemist");
            Assert.Contains("home button: Gemist [hover_tvgemist.png]", Host.Screen());

            Run("home");
            Assert.Equal(6799, Active);
        }

        [Fact]
        public void MainMenuButtonsOpenTheirWindowsAndBackReturns()
        {
            // Each pair is a main-menu button id and the window id that clicking it must activate.
            foreach (int[] buttonWindow in new[] { new[] { 2, 6800 }, new[] { 3, 6802 }, new[] { 4, 6803 } })
            {
                Run("home", "click " + buttonWindow[0]);
                Assert.Equal(buttonWindow[1], Active);
                Run("back");
                Assert.Equal(6799, Active);
            }
        }

        [Fact]
        public void SetupDialogSavesOnOkOnly()
        {
            string settings = Path.Combine(ConfigFolder, "tvgemist.xml");
            Setup(form =>
            {
                Assert.True(Control<RadioButton>(form, "bbBtn").Checked);
                Assert.True(Control<CheckBox>(form, "rtlHiBpsBox").Checked);
                Assert.False(Control<CheckBox>(form, "drmBox").Checked);
                Control<CheckBox>(form, "drmBox").Checked = true;
                Control<Button>(form, "cancelBtn").PerformClick();
            });
            // The constructor deletes every file in ConfigFolder, so the file existing here could
            // only mean that Cancel saved the checked DRM box.
            Assert.False(File.Exists(settings));

            Setup(form =>
            {
                Control<RadioButton>(form, "sbBtn").Checked = true;
                Control<CheckBox>(form, "rtlHiBpsBox").Checked = false;
                Control<CheckBox>(form, "drmBox").Checked = true;
                Control<Button>(form, "okBtn").PerformClick();
            });
            // Each default passed is the opposite of the value expected, so these asserts only
            // pass when OK actually stored the dialog's choices.
            Assert.False(GlobalSettings.getBoolSetting("broadband", true));
            Assert.False(GlobalSettings.getBoolSetting("rtlHiBps", true));
            Assert.True(GlobalSettings.getBoolSetting("rtlHideDrm", false));

            Setup(form =>
            {
                // The reopened dialog must load the stored small-band choice instead of the
                // broadband default seen in the first run.
                Assert.True(Control<RadioButton>(form, "sbBtn").Checked);
                Assert.False(Control<RadioButton>(form, "bbBtn").Checked);
                Control<Button>(form, "cancelBtn").PerformClick();
            });
        }

        /// <summary>
        /// Runs the host's setup command and drives the dialog once it shows.
        /// </summary>
        private static void Setup(Action<Form> drive)
        {
            Exception failure = null;
            EventHandler idle = null;
            // Application.Idle is raised by the message loop of the thread that subscribed, so the
            // handler can find the dialog only while it runs on this thread inside Run("setup").
            idle = (sender, e) =>
            {
                Form form = Application.OpenForms.OfType<ConfigurationForm>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // The handler is removed before driving the form so that idle events raised
                    // while the clicks run do not drive it a second time.
                    Application.Idle -= idle;
                    try
                    {
                        drive(form);
                    }
                    catch (Exception ex)
                    {
                        // An exception is kept and the form disposed so that its loop ends and Run
                        // returns; it is then raised on the test's own call path.
                        failure = ex;
                        form.Dispose();
                    }
                }
            };
            Application.Idle += idle;
            string printed = Run("setup");
            // The host prints a line starting with "error:" when the setup command fails.
            Assert.DoesNotContain("error:", printed);
            if (failure != null)
            {
                throw failure;
            }
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too; Single throws when the name is missing or appears more
            // than once, and the cast throws when the control has another type.
            return (T)form.Controls.Find(name, true).Single();
        }
    }
}
