namespace WITSynchronizer
{
    using Microsoft.TeamFoundation.Client;
    using Microsoft.TeamFoundation.Server;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// The Main Form for the application.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// The Team Foundation Server
        /// </summary>
        private TeamFoundationServer TFS;

        /// <summary>
        /// The Workitem Store used to interact with the TFS service of Work Items.
        /// </summary>
        private WorkItemStore WIS;

        /// <summary>
        /// The Process Template used to interact with the TFS service for storing Process Templates.
        /// </summary>
        private IProcessTemplates PTP;

        /// <summary>
        /// The Process Template Pool.
        /// </summary>
        private ProcessTemplatePool PTPool;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closes the form, performing some cleanup.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The pool is disposed when the form closes. Setting it to null keeps a second close
            // from disposing it twice.
            if (this.PTPool != null)
            {
                this.PTPool.Dispose();
                this.PTPool = null;
            }
        }

        /// <summary>
        /// Connects to the TFS.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void MainMenu_ConnectToTFS(object sender, EventArgs e)
        {
            TeamFoundationServer tfs = null;
            
            // A saved address is tried once without showing the dialog and is then cleared, even
            // when the direct connect throws. Because the cleared value is never saved, a failed
            // direct connect does not loop, and the next attempt shows the dialog.
            if(Properties.Settings.Default.TFSURL != "")
            {
                try
                {
                    tfs = ObraTix.TFSConnectForm.DirectTFSConnect(Properties.Settings.Default.TFSURL);
                }
                finally
                {
                    Properties.Settings.Default.TFSURL = "";
                }
            }
            
            if (tfs == null)
            {
                using (ObraTix.TFSConnectForm dlg = new ObraTix.TFSConnectForm())
                {
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    tfs = dlg.TFS;
                }

                if(tfs != null)
                {
                  // The address is saved only after a connection made through the dialog, and it
                  // is used for the direct connect next time.
                  Properties.Settings.Default.TFSURL = tfs.Uri.AbsoluteUri;
                  Properties.Settings.Default.Save();
                }
            }

            if (tfs == null)
            {
                return;
            }

            // If a Work item store with this new TFS connection is not yet instantiated, do it now.
            if (this.TFS == null || this.TFS.Uri.AbsoluteUri != tfs.Uri.AbsoluteUri)
            {
                this.TFS = tfs;
                this.WIS = this.TFS.GetService(typeof(WorkItemStore)) as WorkItemStore;

                this.PTP = (IProcessTemplates)this.TFS.GetService(typeof(IProcessTemplates));

                // The earlier pool is disposed before it is replaced, so the templates it unpacked
                // are deleted.
                if (this.PTPool != null)
                {
                    this.PTPool.Dispose();
                }

                this.PTPool = new ProcessTemplatePool(this.TFS);

                this.SyncModeComboList.Enabled = true;

                this.StatusLabel.Text = "Connected to the Team Foundation Server. Choose a Sync Mode...";
            }
        }

        /// <summary>
        /// Checks the selected sync mode and execute the proper operation.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void MainMenu_Synchronize(object sender, EventArgs e)
        {
            // The window stays disabled while a sync runs, so the events that UpdateStatusText
            // lets through can neither change the lists nor start another sync.
            this.Enabled = false;
            try
            {
                // The indexes follow the order of the SyncModeComboList items: 0 updates a template, 1
                // updates a project, and 2 runs a mass update.
                switch (this.SyncModeComboList.SelectedIndex)
                {
                    case 0:
                        this.UpdateProcessTemplate();
                        break;

                    case 1:
                        this.UpdateTeamProject();
                        break;

                    case 2:
                        this.MassUpdateTeamProject();
                        break;

                    default:
                        break;
                }
            }
            finally
            {
                this.Enabled = true;
            }
        }

        /// <summary>
        /// Displays the Duplicate Process Template form.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void DuplicateProcessTemplateMenuItem_Click(object sender, EventArgs e)
        {
            using (DuplicateProcessTemplateForm dlg = new DuplicateProcessTemplateForm(this.TFS))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Displays the About dialog.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void AboutButton_Click(object sender, EventArgs e)
        {
            using (AboutForm dlg = new AboutForm())
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when an item is selected in the "left" Combo box.
        /// Depending on the mode selected, it adjusts the UI.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void LeftComboList_Changed(object sender, EventArgs e)
        {
            string item = string.Empty;

            switch (this.SyncModeComboList.SelectedIndex)
            {
                case 0:
                    item = this.LeftComboList.SelectedItem as string;
                    this.SetupComboBoxForTeamProject(this.RightComboList, item);
                    this.RightTreeView.BeginUpdate();
                    this.RightTreeView.Nodes.Clear();
                    this.RightTreeView.EndUpdate();

                    this.SetupTreeViewForProcessTemplate(item, this.LeftTreeView);
                    break;

                case 1:
                    item = this.LeftComboList.SelectedItem as string;
                    this.SetupTreeViewForTeamProject(item, this.LeftTreeView);
                    // In mode 1 the roles are swapped: the right list shows templates, filtered
                    // against the chosen project.
                    this.SetupComboBoxForProcessTemplate(this.RightComboList, this.LeftComboList.SelectedItem as string);
                    this.RightTreeView.BeginUpdate();
                    this.RightTreeView.Nodes.Clear();
                    this.RightTreeView.EndUpdate();

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Called when an item is selected in the "right" Combo box.
        /// Depending on the mode selected, it adjusts the UI.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void RightComboList_Changed(object sender, EventArgs e)
        {
            string item = string.Empty;

            switch (this.SyncModeComboList.SelectedIndex)
            {
                case 0:
                    item = this.RightComboList.SelectedItem as string;
                    this.SetupTreeViewForTeamProject(item, this.RightTreeView);
                    break;

                case 1:
                    item = this.RightComboList.SelectedItem as string;
                    this.SetupTreeViewForProcessTemplate(item, this.RightTreeView);
                    break;

                case 2:
                    item = this.RightComboList.SelectedItem as string;
                    this.SetupTreeViewForProcessTemplate(item, this.RightTreeView);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Initializes the UI depending on the selected Sync Mode
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Not used.</param>
        private void SyncModeChanged(object sender, EventArgs e)
        {
            switch (this.SyncModeComboList.SelectedIndex)
            {
                case 0:
                    this.InitUIForPTUpdate();
                    break;
                
                case 1:
                    this.InitUIForTPUpdate();
                    break;

                case 2:
                    this.InitUIForMassTPUpdate();
                    break;
                default:
                    break;
            }
        }



        /// <summary>
        /// Called when an item is checked in the "left" tree control.
        /// Since this modifies the model, we need to propagate the change.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Define the item that has been selected.</param>
        private void LeftTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Since this points to a service, do nothing
            if (e.Node.Tag == null)
            {
                return;
            }

            // For WIT and WIQL items mark/unmark all the children at once.
            if (e.Node.Tag == "WIT" || e.Node.Tag == "WIQL")
            {
                // Setting Checked on a child raises AfterCheck for that child, but a child's tag
                // is its own name and not "WIT" or "WIQL", so the cascade stops after one level.
                foreach (TreeNode childnode in e.Node.Nodes)
                {
                    childnode.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Called when an item is checked in the "right" tree control.
        /// Since this modifies the model, we need to propagate the change.
        /// </summary>
        /// <param name="sender">The service)</param>
        /// <param name="e">Define the item that has been selected.</param>
        private void RightTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Since this points to a service, do nothing
            if (e.Node.Tag == null)
            {
                return;
            }

            // For WIT and WIQL items mark/unmark all the children at once.
            if (e.Node.Tag == "WIT" || e.Node.Tag == "WIQL")
            {
                foreach (TreeNode childnode in e.Node.Nodes)
                {
                    childnode.Checked = e.Node.Checked;
                }
            }
        }

        /// <summary>
        /// Checks that both item have the same WIT.
        /// </summary>
        /// <param name="ptname">Name of the Process Template.</param>
        /// <param name="tpname">Name of the Team Project.</param>
        /// <returns><c>true</c> if both have the same WIT.</returns>
        private bool CheckWITStructure(string ptname, string tpname)
        {
            // With the filter on, a template and a project match only when each has exactly the
            // same set of WIT names; this backs the "Filter similar structures" option.
            ObraTix.ProcessTemplate pt = PTPool[ptname];
            string[] ptWITs = pt.GetWITList();
            string[] tpWITs = this.GetTeamProjectWITList(tpname);

            Dictionary<string, string> merged = new Dictionary<string, string>();
                            
            // First add all PT WITs
            foreach (string ptwit in ptWITs)
            {
                // Add throws if the template list repeats a name, and that exception is not caught
                // here.
                merged.Add(ptwit, ptwit);
            }

            // Then add all TP WITs
            foreach (string tpwit in tpWITs)
            {
                // A name the project shares with the template is already a key, so Add throws and
                // the duplicate is skipped; the merged keys end up as the union of both lists.
                try
                {
                    merged.Add(tpwit, tpwit);                    
                }
                catch (Exception)
                {
                    // Dictionary value already added.
                }
            }

            // Every key of the union must appear in both lists. For example, template {Bug, Task}
            // against project {Bug, Task, Risk} fails on Risk, while {Bug, Task} against {Task,
            // Bug} passes because order is ignored.
            foreach (KeyValuePair<string, string> wit in merged)
            {
                if (!ptWITs.Contains(wit.Key))
                {
                    return false;
                }
                if(!tpWITs.Contains(wit.Key))
                {
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Gets the team project wit list.
        /// </summary>
        /// <param name="tpname">The name of the project.</param>
        /// <returns>An array of string containing the name of the WITs.</returns>
        private string[] GetTeamProjectWITList(string tpname)
        {
            List<string> WITNames = new List<string>();

            // A project name that is not found gives an empty list. With the structure check, that
            // matches only a template that also has no WITs.
            Project proj = WIS.Projects[tpname];
            if (proj == null)
            {
                return WITNames.ToArray();
            }

            foreach (WorkItemType wit in proj.WorkItemTypes)
            {
                WITNames.Add(wit.Name);            
            }

            return WITNames.ToArray();
        }

        /// <summary>
        /// Updates the status text.
        /// </summary>
        /// <param name="text">The text to display.</param>
        private void UpdateStatusText(string text)
        {
            StatusLabel.Text = text;
            // DoEvents lets the label repaint during long synchronous server calls. The window is
            // disabled meanwhile, so no other UI event changes what the sync works on.
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the exception form.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void ShowExceptionForm(Exception ex)
        {
            using (UnhandledExceptionForm dlg = new UnhandledExceptionForm(ex))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Unchecks all the items in the treeview control.
        /// </summary>
        /// <param name="treeview">The treeview.</param>
        private void UncheckTreeView(TreeView treeview)
        {
            foreach (TreeNode n in treeview.Nodes)
            {
                this.UncheckTreeNode(n);
            }
        }

        /// <summary>
        /// Unchecks the node and all the nodes below it.
        /// </summary>
        /// <param name="node">The node.</param>
        private void UncheckTreeNode(TreeNode node)
        {
            node.Checked = false;

            foreach (TreeNode n in node.Nodes)
            {
                this.UncheckTreeNode(n);
            }
        }

        /// <summary>
        /// Clears the UI.
        /// </summary>
        private void ClearUI()
        {
            this.LeftComboList.Items.Clear();
            this.RightComboList.Items.Clear();
            this.LeftTreeView.Nodes.Clear();
            this.RightTreeView.Nodes.Clear();
        }

        /// <summary>
        /// Inits the UI for updating a Process Template.
        /// </summary>
        private void InitUIForPTUpdate()
        {
            // In these methods the using block restores the cursor once the lists are filled.
            using (ObraTix.WaitCursor waitcursor = new ObraTix.WaitCursor())
            {
                StatusLabel.Text = "Initialize for Process Template update";
                this.ClearUI();
                this.LeftComboList.Enabled = true;
                this.LeftTreeView.CheckBoxes = false;
                this.LeftLabel.Text = "Choose the Process Template to update";
                this.RightLabel.Text = "Choose the Team Project to use for the update, then check the items to synchronize";
                this.SetupComboBoxForProcessTemplate(this.LeftComboList, null);
                StatusLabel.Text += " Done!";
            }
        }

        /// <summary>
        /// Inits the UI for updating a Team Project.
        /// </summary>
        private void InitUIForTPUpdate()
        {
            using (ObraTix.WaitCursor waitcursor = new ObraTix.WaitCursor())
            {
                StatusLabel.Text = "Initialize for Team Project update";
                this.ClearUI();
                this.LeftComboList.Enabled = true;
                this.LeftTreeView.CheckBoxes = false;
                this.LeftLabel.Text = "Choose the Team Project to update";
                this.RightLabel.Text = "Choose the Process Template to use for the update, then check the items to synchronize";
                this.SetupComboBoxForTeamProject(this.LeftComboList, null);
                StatusLabel.Text += " Done!";
            }
        }

        /// <summary>
        /// Inits the UI for updating multiple Team Projects.
        /// </summary>
        private void InitUIForMassTPUpdate()
        {
            using (ObraTix.WaitCursor waitcursor = new ObraTix.WaitCursor())
            {
                StatusLabel.Text = "Initialize for Team Project update";
                this.ClearUI();
                this.LeftComboList.Enabled = false;
                this.LeftLabel.Text = "Check the projects to update";
                this.RightLabel.Text = "Choose the Process Template to use for the mass Update, then check the items to synchronize";
                this.LeftTreeView.CheckBoxes = true;
                // In mass mode the left tree lists every project as a flat, checkable node with the
                // project image (index 3), and it has no WIT or WIQL groups.
                this.LeftTreeView.BeginUpdate();
                foreach (Project proj in WIS.Projects)
                {
                    TreeNode node = this.LeftTreeView.Nodes.Add(proj.Name);
                    node.ImageIndex = node.SelectedImageIndex = 3;
                }
                this.LeftTreeView.EndUpdate();
                this.SetupComboBoxForProcessTemplate(this.RightComboList, null);
                StatusLabel.Text += " Done!";
            }
        }

        /// <summary>
        /// Setups the combobox for the Process Template.
        /// </summary>
        /// <param name="source">The combobox.</param>
        /// <param name="tpfilter">An optional filter on teamproject.</param>
        private void SetupComboBoxForProcessTemplate(ComboBox source, string tpfilter)
        {
            source.Items.Clear();
            TemplateHeader[] headers = this.PTP.TemplateHeaders();
            foreach (TemplateHeader header in headers)
            {
                // A null filter skips the structure check. This is how the initial lists are
                // filled, before anything is selected on the other side.
                if (tpfilter == null || !this.FilterSimilarMenuItem.Checked || this.CheckWITStructure(header.Name, tpfilter))
                {
                    source.Items.Add(header.Name);
                }
            }
        }

        /// <summary>
        /// Setups the combobox for the Team Project.
        /// </summary>
        /// <param name="source">The combobox.</param>
        /// <param name="ptfilter">An optional filter on processtemplate.</param>
        private void SetupComboBoxForTeamProject(ComboBox source, string ptfilter)
        {
            source.Items.Clear();
            foreach (Project proj in this.WIS.Projects)
            {
                if (ptfilter == null || !this.FilterSimilarMenuItem.Checked || this.CheckWITStructure(ptfilter, proj.Name))
                {
                    source.Items.Add(proj.Name);
                }
            }
        }

        /// <summary>
        /// Setups the treeview control for the Team Project to display all the Work Item Type and Work Item Query definitions.
        /// </summary>
        /// <param name="tpname">The name of the Team Project.</param>
        /// <param name="source">The Treeview.</param>
        private void SetupTreeViewForTeamProject(string tpname, TreeView source)
        {
            try
            {
                source.BeginUpdate();
                source.Nodes.Clear();

                TreeNode WITNode = source.Nodes.Add("Work Item Type definitions");                
                WITNode.Tag = "WIT";
                TreeNode WIQLNode = source.Nodes.Add("Work Item Query definitions");
                WIQLNode.Tag = "WIQL";

                // If the project name is not found, proj is null. The exception is shown in a
                // message box and the tree is left with only its two empty groups.
                Project proj = this.WIS.Projects[tpname];

                foreach (WorkItemType wit in proj.WorkItemTypes)
                {
                    TreeNode node = WITNode.Nodes.Add(wit.Name);
                    node.Tag = wit.Name;
                    node.ImageIndex = node.SelectedImageIndex = 1;
                }

                foreach (StoredQuery query in proj.StoredQueries)
                {
                    TreeNode node = WIQLNode.Nodes.Add(query.Name);
                    node.Tag = query.Name;
                    node.ImageIndex = node.SelectedImageIndex = 2;
                }

                WITNode.Expand();
                WIQLNode.Expand();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Work Item Synchronizer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // EndUpdate runs even after an error, so the tree does not stay frozen.
                source.EndUpdate();
            }
        }

        /// <summary>
        /// Setups the treeview control for the Process Template to display all the Work Item Type and Work Item Query definitions.
        /// </summary>
        /// <param name="ptname">The name of the Process Template.</param>
        /// <param name="source">The Treeview.</param>
        private void SetupTreeViewForProcessTemplate(string ptname, TreeView source)
        {
            try
            {
                // The template is fetched before BeginUpdate, so a failure here skips the clear
                // and leaves the previous nodes in place.
                ObraTix.ProcessTemplate pt = this.PTPool[ptname];
                source.BeginUpdate();
                source.Nodes.Clear();

                TreeNode WITNode = source.Nodes.Add("Work Item Type definitions");
                WITNode.Tag = "WIT";
                TreeNode WIQLNode = source.Nodes.Add("Work Item Query definitions");
                WIQLNode.Tag = "WIQL";

                string[] WITs = pt.GetWITList();
                foreach (string nstr in WITs)
                {
                    TreeNode node = WITNode.Nodes.Add(nstr);
                    node.Tag = nstr;
                    node.ImageIndex = node.SelectedImageIndex = 1;
                }

                string[] WIQLs = pt.GetWIQLList();
                foreach (string nstr in WIQLs)
                {
                    TreeNode node = WIQLNode.Nodes.Add(nstr);
                    node.Tag = nstr;
                    node.ImageIndex = node.SelectedImageIndex = 2;
                }

                WITNode.Expand();
                WIQLNode.Expand();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Work Item Synchronizer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                source.EndUpdate();
            }
        }

        /// <summary>
        /// Updates the process template from a team project.
        /// </summary>
        private void UpdateProcessTemplate()
        {
            string tpname = this.RightComboList.SelectedItem as string;
            Project proj = this.WIS.Projects[tpname];

            string ptname = this.LeftComboList.SelectedItem as string;
            ObraTix.ProcessTemplate pt = this.PTPool[ptname];

            if (MessageBox.Show(string.Format("Do you want to update the Process Template {0} with items from the Team Project {1}", ptname, tpname), "WIT Synchronizer", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            // First: we will try to update WITs.
            XmlDocument[] witlist = this.GetWITToSync(proj, this.RightTreeView);
            // The template's existing WIT list is read once, before any type is added, so types
            // added in this loop are still treated as new later on.
            string[] existingwitlist = pt.GetWITList();

            this.UpdateStatusText("Updating Work Item Type definitions...");
            foreach (XmlDocument doc in witlist)
            {
                if (this.WarnBeforeNewWITMenuItem.Checked)
                {
                    // Check if we would create a new WIT. Warn if so...
                    XmlElement elem = doc.DocumentElement.SelectSingleNode("WORKITEMTYPE") as XmlElement;
                    string name = elem.GetAttribute("name");
                    if (!existingwitlist.Contains(name))
                    {
                        DialogResult answer = MessageBox.Show(string.Format("The Work Item Type: {0} doesn't exist in the Process Template.\r\nAre you sure you want to add it?", name), "WIT Synchronizer", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (answer == DialogResult.No)
                        {
                            continue;
                        }
                    }
                }

                // Types and queries are only staged on the template here. Nothing reaches the
                // server until Upload runs after both loops.
                pt.AddWorkItemType(doc, true);
            }


            // Second: we will try to update WIQLs.
            this.UpdateStatusText("Updating WIQL definitions...");

            Dictionary<string, XmlDocument> wiqllist = this.GetWIQLToSync(proj, this.RightTreeView);

            foreach (KeyValuePair<string, XmlDocument> wiql in wiqllist)
            {
                pt.AddQuery(wiql.Key, wiql.Value, true);
            }

            this.UpdateStatusText("Uploading Process Template...");
            // A single upload sends every staged change. If it throws, the right-hand checkboxes
            // stay set so the sync can be run again.
            pt.Upload(TFS, true);
            this.UpdateStatusText("Process Template uploaded!");
            this.UncheckTreeView(this.RightTreeView);
        }

        /// <summary>
        /// Updates the team project from a process template.
        /// </summary>
        private void UpdateTeamProject()
        {
            string ptname = this.RightComboList.SelectedItem as string;
            string tpname = this.LeftComboList.SelectedItem as string;

            if (MessageBox.Show(string.Format("Do you want to update the Team Project {0} with items from the Process Template {1}", tpname, ptname), "WIT Synchronizer", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            this.UpdateTeamProject(tpname, ptname);

            this.UncheckTreeView(this.RightTreeView);
        }

        /// <summary>
        /// Updates multiple team projects from a process template.
        /// </summary>
        private void MassUpdateTeamProject()
        {
            string ptname = this.RightComboList.SelectedItem as string;

            if (MessageBox.Show(string.Format("Do you want to update all the selected Team Projects from the Process Template {0}", ptname), "WIT Synchronizer", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            // Only top-level project nodes are read, and each checked one is updated in turn from
            // the same right-hand selection. The name is taken from the node text.
            foreach (TreeNode node in this.LeftTreeView.Nodes)
            {
                if (node.Checked)
                {
                    string tpname = node.Text;
                    // Each project may raise its own warning prompts. An exception here stops the
                    // remaining projects from being processed.
                    this.UpdateTeamProject(tpname, ptname);
                }
            }

            this.UncheckTreeView(this.LeftTreeView);
            this.UncheckTreeView(this.RightTreeView);
        }

        /// <summary>
        /// Updates the team project from a process template.
        /// </summary>
        /// <param name="tpname">The name of the TPROJ.</param>
        /// <param name="ptname">The name of the PT.</param>
        private void UpdateTeamProject(string tpname, string ptname)
        {
            ObraTix.ProcessTemplate pt = this.PTPool[ptname];
            Project proj = this.WIS.Projects[tpname];

            XmlDocument[] witlist = this.GetWITToSync(pt, this.RightTreeView);
            this.UpdateStatusText("Updating Team Project's Work Item Type definitions...");
            foreach (XmlDocument doc in witlist)
            {
                // The name is read whether or not the warning is on, because it is also used in
                // the status text below.
                XmlElement elem = doc.DocumentElement.SelectSingleNode("WORKITEMTYPE") as XmlElement;
                string name = elem.GetAttribute("name");

                if (this.WarnBeforeNewWITMenuItem.Checked)
                {
                    // Check if we would create a new WIT. Warn if so...                
                    if (!proj.WorkItemTypes.Contains(name))
                    {
                        DialogResult answer = MessageBox.Show(string.Format("The Work Item Type: {0} doesn't exist in the Team Project.\r\nAre you sure you want to add it?", name), "WIT Synchronizer", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (answer == DialogResult.No)
                        {
                            continue;
                        }
                    }
                }

                this.UpdateStatusText(string.Format("Importing WIT '{0}'...", name));
                // Each checked type is imported right away, so types already imported stay in
                // place even if a later one fails.
                proj.WorkItemTypes.Import(doc.DocumentElement, ptname);
            }

            this.UpdateStatusText("Updating Team Project's WIQL definitions...");
            Dictionary<string, XmlDocument> wiqllist = this.GetWIQLToSync(pt, this.RightTreeView);

            foreach (KeyValuePair<string, XmlDocument> wiqldoc in wiqllist)
            {
                bool exists = false;
                this.UpdateStatusText(string.Format("Importing WIQL '{0}'...", wiqldoc.Key));
                foreach (StoredQuery query in proj.StoredQueries)
                {
                    // An existing query with the same name is updated in place. Only when no name
                    // matches is a new public query added, so running the sync twice does not
                    // create duplicates.
                    if (query.Name == wiqldoc.Key)
                    {
                        // Only the Wiql text is copied. Other parts of the template's query
                        // document are ignored.
                        string qstr = wiqldoc.Value.DocumentElement.SelectSingleNode("Wiql").InnerText;
                        query.QueryText = qstr;
                        query.Update();
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    string qstr = wiqldoc.Value.DocumentElement.SelectSingleNode("Wiql").InnerText;
                    StoredQuery query = new StoredQuery(QueryScope.Public, wiqldoc.Key, qstr, string.Empty);
                    proj.StoredQueries.Add(query);
                }
            }

            this.UpdateStatusText(string.Format("Team Project '{0}' updated!", tpname));
        }

        /// <summary>
        /// Gets the WIT selected by the user.
        /// </summary>
        /// <param name="obj">This is the concrete object to get the data from.</param>
        /// <param name="treeview">Tree view containing the informations.</param>
        /// <returns>An array of <see cref="XmlDocument"/>.</returns>
        private XmlDocument[] GetWITToSync(object obj, TreeView treeview)
        {
            // Both callers expect a non-null result. A missing WIT group node makes witnode null
            // and throws on the loop below.
            if (obj == null || treeview == null)
            {
                return null;
            }

            TreeNode witnode = null;

            foreach (TreeNode n in treeview.Nodes)
            {
                // The group node is found by its "WIT" tag, so the tree must have been filled by
                // one of the SetupTreeView methods before a sync runs.
                if (n.Tag == "WIT")
                {
                    witnode = n;
                    break;
                }
            }

            List<XmlDocument> items = new List<XmlDocument>();

            // Only checked leaf nodes are synced. Each leaf's Tag holds the name used to look up
            // its definition, and its Text holds the same name.
            foreach (TreeNode node in witnode.Nodes)
            {
                if (node.Checked)
                {
                    string witname = node.Tag as string;

                    // The caller decides the direction through the runtime type of obj. A Project
                    // is read through its exported WIT definitions, and a ProcessTemplate through
                    // its stored XML. For any other type the result is empty.
                    if (obj is Project)
                    {
                        // We export items
                        WorkItemType wit = (obj as Project).WorkItemTypes[witname];
                        if (wit != null)
                        {
                            // Export(false) exports the type definition without the global lists
                            // it uses.
                            XmlDocument doc = wit.Export(false);
                            items.Add(doc);
                        }
                    }
                    else if (obj is ObraTix.ProcessTemplate)
                    {
                        ObraTix.ProcessTemplate pt = obj as ObraTix.ProcessTemplate;
                        XmlDocument doc = pt.GetWITDefinition(witname);
                        items.Add(doc);
                    }
                }
            }

            return items.ToArray();            
        }

        /// <summary>
        /// Gets the WIQL selected by the user.
        /// </summary>
        /// <param name="obj">This is the concrete object to get the data from.</param>
        /// <param name="treeview">Tree view containing the informations.</param>
        /// <returns>A dictionary of <see cref="XmlDocument"/> keyed by query name.</returns>
        private Dictionary<string, XmlDocument> GetWIQLToSync(object obj, TreeView treeview)
        {
            // If the tree has no WIQL group, wiqlnode stays null and the loop below throws.
            if (obj == null || treeview == null)
            {
                return null;
            }

            TreeNode wiqlnode = null;

            foreach (TreeNode n in treeview.Nodes)
            {
                if (n.Tag == "WIQL")
                {
                    wiqlnode = n;
                    break;
                }
            }


            Dictionary<string, XmlDocument> items = new Dictionary<string, XmlDocument>();

            foreach (TreeNode node in wiqlnode.Nodes)
            {
                if (node.Checked)
                {
                    string witname = node.Tag as string;

                    if (obj is Project)
                    {
                        // We export items
                        Project p = obj as Project;
                        // Queries are matched to checked nodes by name. If a project holds two
                        // queries with the same name, the second Add throws on the duplicate key.
                        foreach (StoredQuery query in p.StoredQueries)
                        {
                            if (query.Name == witname)
                            {
                                // Build up a new XmlDocument
                                XmlDocument doc = new XmlDocument();
                                // The project query is wrapped in the same WorkItemQuery/Wiql
                                // shape that UpdateTeamProject reads back, so both sources feed
                                // the same consumers.
                                doc.LoadXml("<WorkItemQuery Version=\"1\"><Wiql/></WorkItemQuery>");
                                doc.DocumentElement.SelectSingleNode("Wiql").InnerText = query.QueryText;
                                
                                items.Add(witname, doc);
                            }
                        }
                    }
                    else if (obj is ObraTix.ProcessTemplate)
                    {
                        ObraTix.ProcessTemplate pt = obj as ObraTix.ProcessTemplate;
                        XmlDocument doc = pt.GetWIQLDefinition(witname);
                        items.Add(witname, doc);
                    }
                }
            }

            return items;            
        }
    }
}
