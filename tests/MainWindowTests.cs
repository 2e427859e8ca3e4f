/*
 * Drives the WinForms main window in-process and checks its menus, tabs, log, configuration and
 * saved settings. Each test runs in a fresh working folder that holds a copy of the program's
 * Config.xml and opens the dialog there. Message boxes are answered through
 * Models.AnsweringMessageBoxes, which returns their captions, so a test can assert which messages
 * appeared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D2_Conversion;
using Xunit;

namespace D2Conversion.Tests
{
    public class MainWindowTests
    {
        // the main window started in a working folder of its own with the Config.xml of the program
        private static void InWorkingFolder(Action<string> job)
        {
            // The current directory is switched because the window reads Config.xml and writes its
            // log in it; the Directory.GetFiles(folder, ...) assertions depend on this.
            string folder = Models.NewFolder();
            string previous = Directory.GetCurrentDirectory();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml"), Path.Combine(folder, "Config.xml"));
            Directory.SetCurrentDirectory(folder);
            try
            {
                job(folder);
            }
            finally
            {
                // This is restored in finally, so a failing assertion does not leave later tests
                // running in this folder.
                Directory.SetCurrentDirectory(previous);
            }
        }

        private static DATEX2_MainDialog Start()
        {
            DATEX2_MainDialog dialog = new DATEX2_MainDialog();
            dialog.Show();
            // DoEvents lets the pending load handling of the shown form run, so the log and
            // configuration are filled before any assertion.
            Application.DoEvents();
            return dialog;
        }

        [Fact]
        public void MainWindowStartsWithItsResourcesAndReadsConfigXml()
        {
            InWorkingFolder(folder =>
            {
                using (DATEX2_MainDialog dialog = Start())
                {

                    Assert.Equal(new[] { "File", "?" }, dialog.Menu.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray());
                    TabControl tabs = (TabControl)dialog.Controls.Find("tabControl", true).Single();
                    Assert.Equal(new[] { "Configuration", "Selection", "Log" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text).ToArray());
                    Assert.Contains("reading of configuration file complete", dialog.Controls.Find("txtLog", true).Single().Text);
                    // Each start creates exactly one log file in the working folder.
                    Assert.Single(Directory.GetFiles(folder, "D2Conversion_*.log"));

                    Assert.Equal(PSM.XMLSchema, dialog.m_conversionManager.Config.Psm);
                    // The count checks that "string" appears exactly once in simpleTypes after
                    // reading the configuration.
                    Assert.Equal(1, dialog.m_conversionManager.Config.simpleTypes.Count(t => t == "string"));
                    Assert.True(dialog.m_conversionManager.Config.ShowComments);

                    using (About about = new About())
                    {
                        about.Show();
                        Assert.NotNull(((PictureBox)about.Controls.Find("pictureBox1", true).Single()).Image);
                    }
                }
            });
        }

        [Fact]
        public void WithoutConfigXmlTheSelectionTabAndCheckModelDoNothing()
        {
            InWorkingFolder(folder =>
            {
                File.Delete(Path.Combine(folder, "Config.xml"));
                DATEX2_MainDialog dialog = null;
                // Without Config.xml the start shows one message box captioned Load Error,
                // answered with OK; dialog is assigned inside the callback.
                Assert.Equal(new[] { "Load Error" }, Models.AnsweringMessageBoxes(DialogResult.OK, () => dialog = Start()));
                using (dialog)
                {
                    ((TabControl)dialog.Controls.Find("tabControl", true).Single()).SelectedIndex = 1;
                    ((Button)dialog.Controls.Find("CheckModel", true).Single()).PerformClick();
                    // The conversion manager is never created, so Check Model on the Selection tab
                    // has to return without using it.
                    Assert.Null(dialog.m_conversionManager);
                }
            });
        }

        [Fact]
        public void StartStopsWhenTheMissingOutputFolderIsNotToBeCreated()
        {
            InWorkingFolder(folder =>
            {
                using (DATEX2_MainDialog dialog = Start())
                {
                    dialog.m_conversionManager.XMIFile = Models.DataFile("Model21.xml");
                    // The model is loaded directly on the manager and its path is typed into the
                    // field, so Start gets as far as the output folder check.
                    dialog.m_conversionManager.LoadModel();
                    dialog.Controls.Find("XMI_file", true).Single().Text = Models.DataFile("Model21.xml");
                    string outPath = Path.Combine(folder, "schemas");
                    dialog.Controls.Find("outPath", true).Single().Text = outPath;

                    // Answering No declines creating the missing output folder.
                    List<string> captions = Models.AnsweringMessageBoxes(DialogResult.No, () => ((Button)dialog.Controls.Find("Start", true).Single()).PerformClick());

                    Assert.Equal(new[] { "Output folder not found" }, captions);
                    // Declining leaves no folder behind and stops before schema generation begins.
                    Assert.False(Directory.Exists(outPath));
                    Assert.DoesNotContain("Start generating schema", dialog.Controls.Find("txtLog", true).Single().Text);
                }
            });
        }

        [Fact]
        public void OutputPathIsRememberedForTheNextStart()
        {
            string outPath = Path.Combine(Models.NewFolder(), "schemas");
            // each start in its own folder, as each start writes its own log file
            InWorkingFolder(folder =>
            {
                using (DATEX2_MainDialog dialog = Start())
                {
                    dialog.Controls.Find("outPath", true).Single().Text = outPath;
                    // The path is typed in and the window is closed; the second start is expected
                    // to show the same path.
                    dialog.Close();
                }
            });
            // Reload rereads the stored settings, so the second window gets the persisted value
            // rather than one still held in memory.
            D2_Conversion.Properties.Settings.Default.Reload();
            InWorkingFolder(folder =>
            {
                using (DATEX2_MainDialog dialog = Start())
                {
                    Assert.Equal(outPath, dialog.Controls.Find("outPath", true).Single().Text);
                }
            });
        }
    }
}
