namespace WITSynchronizer.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    /// <summary>
    /// The jobs of the main window, run as a user runs them, against a copy of the sample server.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        private readonly TempServer Server = new TempServer();

        private readonly MainForm Form = new MainForm();

        public MainFormTests()
        {
            Form.Show();
        }

        public void Dispose()
        {
            Properties.Settings.Default.TFSURL = "";
            Properties.Settings.Default.Save();
            Form.Close();
            Form.Dispose();
            Server.Dispose();
        }

        private void Click(string item)
        {
            Ui.Item<ToolStripItem>(Form, item).PerformClick();
        }

        /// <summary>
        /// Connects through the saved address, as on a later start.
        /// </summary>
        private void Connect()
        {
            Properties.Settings.Default.TFSURL = Server.Url;
            Click("connectToTFSToolStripMenuItem");
        }

        [Fact]
        public void MainWindowOpensWithTheActionsMenuTheSyncModesDisabledAndAbout()
        {
            Assert.Equal("Work Item Synchronizer", Form.Text);
            ToolStripDropDownButton actions = Ui.Item<ToolStripDropDownButton>(Form, "MainMenu");
            Assert.Equal(
                new[] { "&Connect To TFS", "&Filter similar structures", "Warn before adding new &WIT", "&Synchronize !", "&Duplicate Process Template" },
                actions.DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Text));
            ToolStripComboBox modes = Ui.Item<ToolStripComboBox>(Form, "SyncModeComboList");
            Assert.False(modes.Enabled);
            Assert.Equal(3, modes.Items.Count);
            Assert.Equal("A&bout...", Ui.Item<ToolStripButton>(Form, "AboutButton").Text);
        }

        [Fact]
        public void AboutShowsTheProgramNameAndVersion()
        {
            string text = null;
            Ui.WhenOpen<AboutForm>(f =>
            {
                text = Ui.Find<Label>(f, "ProductLabel").Text;
                f.Close();
            });
            Click("AboutButton");
            Assert.StartsWith("Work Item Synchronizer\r\nVersion 1.0", text);
        }

        [Fact]
        public void DuplicateStoresACopyUnderANewNameAndRefusesAnExistingName()
        {
            Connect();
            bool openAfterRefusal = false;
            Ui.WhenOpen<DuplicateProcessTemplateForm>(f =>
            {
                Ui.Find<ComboBox>(f, "TemplateComboList").SelectedItem = "Agile";
                Ui.Find<TextBox>(f, "NameTextBox").Text = "CMMI";
                Ui.Find<TextBox>(f, "DescriptionTextBox").Text = "A copy";
                Ui.Answer(DialogResult.OK);
                Ui.Find<Button>(f, "DuplicateButton").PerformClick();
                openAfterRefusal = f.Visible && f.DialogResult == DialogResult.None;
                Ui.Find<TextBox>(f, "NameTextBox").Text = "Agile Copy";
                Ui.Find<Button>(f, "DuplicateButton").PerformClick();
            });
            Click("DuplicateProcessTemplateMenuItem");

            Assert.True(openAfterRefusal);
            Assert.Contains("<name>CMMI</name>", Server.Read("ProcessTemplates/CMMI/ProcessTemplate.xml"));
            Assert.DoesNotContain("A copy", Server.Read("ProcessTemplates/CMMI/ProcessTemplate.xml"));
            string copy = Server.Read("ProcessTemplates/Agile Copy/ProcessTemplate.xml");
            Assert.Contains("<name>Agile Copy</name>", copy);
            Assert.Contains("<description>A copy</description>", copy);
            Assert.Equal(Server.Read("ProcessTemplates/Agile/WorkItem Tracking/WorkItems.xml"), Server.Read("ProcessTemplates/Agile Copy/WorkItem Tracking/WorkItems.xml"));
        }
    }
}
