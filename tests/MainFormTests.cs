namespace WITSynchronizer.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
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

        private void Mode(int index)
        {
            Ui.Item<ToolStripComboBox>(Form, "SyncModeComboList").SelectedIndex = index;
        }

        private void Choose(string combo, string item)
        {
            Ui.Find<ComboBox>(Form, combo).SelectedItem = item;
        }

        private string[] Items(string combo)
        {
            return Ui.Find<ComboBox>(Form, combo).Items.Cast<string>().ToArray();
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));
        }

        private TreeNode[] Nodes(string tree)
        {
            return All(Ui.Find<TreeView>(Form, tree).Nodes).ToArray();
        }

        private void Check(string tree, params string[] texts)
        {
            foreach (string text in texts)
            {
                Nodes(tree).Single(n => n.Text == text).Checked = true;
            }
        }

        /// <summary>
        /// Runs Synchronize !, answering its confirmation and then any new type warnings in turn.
        /// </summary>
        private void Synchronize(params DialogResult[] warnings)
        {
            Ui.Answer(new[] { DialogResult.Yes }.Concat(warnings).ToArray());
            Click("synchronizeToolStripMenuItem");
        }

        private string Query(string project, string name)
        {
            return Server.Read("Projects/" + project + "/Queries/" + name + ".wiq");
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

        [Fact]
        public void ConnectDialogChecksTheAddressThenConnectsAndSavesIt()
        {
            List<string> statuses = new List<string>();
            Ui.WhenOpen<ObraTix.TFSConnectForm>(f =>
            {
                TextBox url = Ui.Find<TextBox>(f, "TFSURL");
                Button button = Ui.Find<Button>(f, "CheckNConnect");
                Func<string> status = () => Ui.Find<StatusStrip>(f, "statusStrip1").Items["StatusLabel"].Text;
                url.Text = Server.Url + "/missing";
                button.PerformClick();
                statuses.Add(status() + " " + button.Text);
                url.Text = Server.Url;
                button.PerformClick();
                statuses.Add(status() + " " + button.Text);
                url.Text = Server.Url + "x";
                statuses.Add(button.Text);
                url.Text = Server.Url;
                button.PerformClick();
                button.PerformClick();
            });
            Click("connectToTFSToolStripMenuItem");

            Assert.Equal(new[] { "Connexion failed, verify the URL... Check", "Connexion correct, click the Connect button Connect", "Check" }, statuses);
            Assert.True(Ui.Item<ToolStripComboBox>(Form, "SyncModeComboList").Enabled);
            Properties.Settings.Default.Reload();
            Assert.Equal(Server.Url, Properties.Settings.Default.TFSURL);
        }

        [Fact]
        public void AFailedSavedAddressIsShownAndTheNextConnectOpensTheDialog()
        {
            Properties.Settings.Default.TFSURL = Server.Url + "/missing";
            Assert.Throws<Exception>(() => Click("connectToTFSToolStripMenuItem"));

            bool dialog = false;
            Ui.WhenOpen<ObraTix.TFSConnectForm>(f =>
            {
                dialog = true;
                f.Close();
            });
            Click("connectToTFSToolStripMenuItem");
            Assert.True(dialog);
            Assert.False(Ui.Item<ToolStripComboBox>(Form, "SyncModeComboList").Enabled);
        }

        [Fact]
        public void UpdateProcessTemplateCopiesTheCheckedTypesAndQueriesOfAProjectAndUploadsIt()
        {
            string bug = Server.PathOf("Projects/Orion/TypeDefinitions/Bug.xml");
            File.WriteAllText(bug, File.ReadAllText(bug).Replace("Describes", "Orion describes"));
            Connect();
            Mode(0);
            Choose("LeftComboList", "Agile");
            Assert.Equal(new[] { "Work Item Type definitions", "Bug", "Task", "Work Item Query definitions", "All Work Items", "Active Bugs" }, Nodes("LeftTreeView").Select(n => n.Text));
            Choose("RightComboList", "Orion");
            Check("RightTreeView", "Work Item Type definitions", "Open Risks");
            Assert.Equal(new[] { "Bug", "Risk", "Task" }, Nodes("RightTreeView").Skip(1).Take(3).Where(n => n.Checked).Select(n => n.Text));
            Synchronize(DialogResult.Yes);

            const string Agile = "ProcessTemplates/Agile/WorkItem Tracking/";
            Assert.Contains("Orion describes", Server.Read(Agile + "TypeDefinitions/Bug.xml"));
            Assert.Contains("name=\"Risk\"", Server.Read(Agile + "TypeDefinitions/Risk.xml"));
            string workitems = Server.Read(Agile + "WorkItems.xml");
            Assert.Contains("TypeDefinitions/Risk.xml", workitems);
            Assert.Contains("<Query name=\"Open Risks\" fileName=\"WorkItem Tracking/Queries/OpenRisks.wiq\" />", workitems);
            Assert.Contains("'Risk'", Server.Read(Agile + "Queries/OpenRisks.wiq"));
            Assert.DoesNotContain(Nodes("RightTreeView"), n => n.Checked);
        }

        [Fact]
        public void UpdateTeamProjectImportsTypesAndUpdatesOrAddsQueriesOnce()
        {
            File.WriteAllText(Server.PathOf("Projects/Phoenix/Queries/All Work Items.wiq"), "<WorkItemQuery Version=\"1\"><Wiql>old</Wiql></WorkItemQuery>");
            Connect();
            Mode(1);
            Choose("LeftComboList", "Phoenix");
            Choose("RightComboList", "CMMI");
            Check("RightTreeView", "Risk", "Work Item Query definitions");
            Synchronize(DialogResult.Yes);
            Check("RightTreeView", "Risk", "Work Item Query definitions");
            Synchronize();

            Assert.Contains("name=\"Risk\"", Server.Read("Projects/Phoenix/TypeDefinitions/Risk.xml"));
            Assert.Contains("[System.State]", Query("Phoenix", "All Work Items"));
            Assert.Contains("'Bug'", Query("Phoenix", "Active Bugs"));
            Assert.Equal(3, Directory.GetFiles(Server.PathOf("Projects/Phoenix/Queries")).Length);
        }

        [Fact]
        public void NoToTheNewTypeWarningSkipsThatTypeAndWithoutTheWarningItIsAdded()
        {
            Connect();
            Mode(1);
            Choose("LeftComboList", "Phoenix");
            Choose("RightComboList", "CMMI");
            Check("RightTreeView", "Risk", "Bug");
            Synchronize(DialogResult.No);
            Assert.False(File.Exists(Server.PathOf("Projects/Phoenix/TypeDefinitions/Risk.xml")));
            Assert.DoesNotContain("Severity", Server.Read("Projects/Phoenix/TypeDefinitions/Bug.xml"));

            Click("WarnBeforeNewWITMenuItem");
            Check("RightTreeView", "Risk");
            Synchronize();
            Assert.True(File.Exists(Server.PathOf("Projects/Phoenix/TypeDefinitions/Risk.xml")));
        }

        [Fact]
        public void MassUpdateUpdatesEachCheckedProjectFromTheTemplate()
        {
            Connect();
            Mode(2);
            Assert.Equal(new[] { "Hermes", "Orion", "Phoenix" }, Nodes("LeftTreeView").Select(n => n.Text));
            Check("LeftTreeView", "Hermes", "Orion");
            Choose("RightComboList", "Agile");
            Check("RightTreeView", "Task", "Active Bugs");
            Synchronize(DialogResult.Yes);

            Assert.True(File.Exists(Server.PathOf("Projects/Hermes/TypeDefinitions/Task.xml")));
            Assert.Contains("'Active'", Query("Hermes", "Active Bugs"));
            Assert.Contains("'Active'", Query("Orion", "Active Bugs"));
            Assert.False(File.Exists(Server.PathOf("Projects/Phoenix/Queries/Active Bugs.wiq")));
            Assert.DoesNotContain(Nodes("LeftTreeView").Concat(Nodes("RightTreeView")), n => n.Checked);
        }

        [Fact]
        public void FilterSimilarStructuresKeepsOnlyEqualSetsOfTypeNames()
        {
            Connect();
            Click("FilterSimilarMenuItem");
            Mode(0);
            Choose("LeftComboList", "Agile");
            Assert.Equal(new[] { "Phoenix" }, Items("RightComboList"));
            Choose("LeftComboList", "CMMI");
            Assert.Equal(new[] { "Orion" }, Items("RightComboList"));
            Mode(1);
            Choose("LeftComboList", "Hermes");
            Assert.Empty(Items("RightComboList"));

            Click("FilterSimilarMenuItem");
            Choose("LeftComboList", "Orion");
            Assert.Equal(new[] { "Agile", "CMMI" }, Items("RightComboList"));
        }

        [Fact]
        public void EachModeRestoresTheCursorOnceItsListsAreFilled()
        {
            Connect();
            for (int mode = 0; mode < 3; mode++)
            {
                Cursor.Current = Cursors.Default;
                Mode(mode);
                Assert.Equal(Cursors.Default, Cursor.Current);
            }
        }
    }
}
