using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D2_Conversion;
using Xunit;

namespace D2Conversion.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowStartsWithItsResourcesAndReadsConfigXml()
        {
            string folder = Models.NewFolder();
            string previous = Directory.GetCurrentDirectory();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml"), Path.Combine(folder, "Config.xml"));
            Directory.SetCurrentDirectory(folder);
            try
            {
                using (DATEX2_MainDialog dialog = new DATEX2_MainDialog())
                {
                    dialog.Show();
                    Application.DoEvents();

                    Assert.Equal(new[] { "File", "?" }, dialog.Menu.MenuItems.Cast<MenuItem>().Select(i => i.Text).ToArray());
                    TabControl tabs = (TabControl)dialog.Controls.Find("tabControl", true).Single();
                    Assert.Equal(new[] { "Configuration", "Selection", "Log" }, tabs.TabPages.Cast<TabPage>().Select(t => t.Text).ToArray());
                    Assert.Contains("reading of configuration file complete", dialog.Controls.Find("txtLog", true).Single().Text);
                    Assert.Single(Directory.GetFiles(folder, "D2Conversion_*.log"));

                    Assert.Equal(PSM.XMLSchema, dialog.m_conversionManager.Config.Psm);
                    Assert.Equal(1, dialog.m_conversionManager.Config.simpleTypes.Count(t => t == "string"));
                    Assert.True(dialog.m_conversionManager.Config.ShowComments);

                    using (About about = new About())
                    {
                        about.Show();
                        Assert.NotNull(((PictureBox)about.Controls.Find("pictureBox1", true).Single()).Image);
                    }
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
