namespace WITSynchronizer
{
    public partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.MainMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.connectToTFSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.FilterSimilarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WarnBeforeNewWITMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.synchronizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SyncModeComboList = new System.Windows.Forms.ToolStripComboBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.LeftLabel = new System.Windows.Forms.Label();
            this.LeftTreeView = new System.Windows.Forms.TreeView();
            this.LeftComboList = new System.Windows.Forms.ComboBox();
            this.RightLabel = new System.Windows.Forms.Label();
            this.RightTreeView = new System.Windows.Forms.TreeView();
            this.RightComboList = new System.Windows.Forms.ComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.DuplicateProcessTemplateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TreeIL = new System.Windows.Forms.ImageList(this.components);
            this.AboutButton = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatusLabel});
            this.statusStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.statusStrip1.Location = new System.Drawing.Point(0, 358);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(602, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MainMenu,
            this.SyncModeComboList,
            this.AboutButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(602, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // MainMenu
            // 
            this.MainMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.MainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToTFSToolStripMenuItem,
            this.toolStripSeparator3,
            this.FilterSimilarMenuItem,
            this.WarnBeforeNewWITMenuItem,
            this.toolStripSeparator1,
            this.synchronizeToolStripMenuItem,
            this.toolStripSeparator2,
            this.DuplicateProcessTemplateMenuItem});
            this.MainMenu.Image = ((System.Drawing.Image)(resources.GetObject("MainMenu.Image")));
            this.MainMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.MainMenu.Name = "MainMenu";
            this.MainMenu.Size = new System.Drawing.Size(69, 22);
            this.MainMenu.Text = "&Actions...";
            this.MainMenu.ToolTipText = "Choose an action to execute.";
            // 
            // connectToTFSToolStripMenuItem
            // 
            this.connectToTFSToolStripMenuItem.Name = "connectToTFSToolStripMenuItem";
            this.connectToTFSToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.connectToTFSToolStripMenuItem.Text = "&Connect To TFS";
            this.connectToTFSToolStripMenuItem.Click += new System.EventHandler(this.MainMenu_ConnectToTFS);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(225, 6);
            // 
            // FilterSimilarMenuItem
            // 
            this.FilterSimilarMenuItem.CheckOnClick = true;
            this.FilterSimilarMenuItem.Name = "FilterSimilarMenuItem";
            this.FilterSimilarMenuItem.Size = new System.Drawing.Size(228, 22);
            this.FilterSimilarMenuItem.Text = "&Filter similar structures";
            this.FilterSimilarMenuItem.ToolTipText = "If checked, the Team Projects and Process Templates shown will have the same WIT list (i.e. Process Template used to create a given Team Project)";
            // 
            // WarnBeforeNewWITMenuItem
            // 
            this.WarnBeforeNewWITMenuItem.Checked = true;
            this.WarnBeforeNewWITMenuItem.CheckOnClick = true;
            this.WarnBeforeNewWITMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.WarnBeforeNewWITMenuItem.Name = "WarnBeforeNewWITMenuItem";
            this.WarnBeforeNewWITMenuItem.Size = new System.Drawing.Size(228, 22);
            this.WarnBeforeNewWITMenuItem.Text = "Warn before adding new &WIT";
            this.WarnBeforeNewWITMenuItem.ToolTipText = "If checked, a notification box will be displayed before adding a new WIT";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(225, 6);
            // 
            // synchronizeToolStripMenuItem
            // 
            this.synchronizeToolStripMenuItem.Name = "synchronizeToolStripMenuItem";
            this.synchronizeToolStripMenuItem.Size = new System.Drawing.Size(228, 22);
            this.synchronizeToolStripMenuItem.Text = "&Synchronize !";
            this.synchronizeToolStripMenuItem.Click += new System.EventHandler(this.MainMenu_Synchronize);
            // 
            // SyncModeComboList
            // 
            this.SyncModeComboList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SyncModeComboList.DropDownWidth = 260;
            this.SyncModeComboList.Enabled = false;
            this.SyncModeComboList.Items.AddRange(new object[] {
            "Update Process Template from Team Project",
            "Update Team Project from Process Template",
            "Mass update of Team Projects"});
            this.SyncModeComboList.Name = "SyncModeComboList";
            this.SyncModeComboList.Size = new System.Drawing.Size(260, 25);
            this.SyncModeComboList.SelectedIndexChanged += new System.EventHandler(this.SyncModeChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.LeftLabel);
            this.splitContainer1.Panel1.Controls.Add(this.LeftTreeView);
            this.splitContainer1.Panel1.Controls.Add(this.LeftComboList);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.RightLabel);
            this.splitContainer1.Panel2.Controls.Add(this.RightTreeView);
            this.splitContainer1.Panel2.Controls.Add(this.RightComboList);
            this.splitContainer1.Size = new System.Drawing.Size(602, 333);
            this.splitContainer1.SplitterDistance = 296;
            this.splitContainer1.TabIndex = 3;
            // 
            // LeftLabel
            // 
            this.LeftLabel.AutoSize = true;
            this.LeftLabel.Location = new System.Drawing.Point(3, 3);
            this.LeftLabel.Name = "LeftLabel";
            this.LeftLabel.Size = new System.Drawing.Size(0, 13);
            this.LeftLabel.TabIndex = 2;
            // 
            // LeftTreeView
            // 
            this.LeftTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LeftTreeView.ImageIndex = 0;
            this.LeftTreeView.ImageList = this.TreeIL;
            this.LeftTreeView.Indent = 19;
            this.LeftTreeView.Location = new System.Drawing.Point(3, 46);
            this.LeftTreeView.Name = "LeftTreeView";
            this.LeftTreeView.SelectedImageIndex = 0;
            this.LeftTreeView.Size = new System.Drawing.Size(290, 287);
            this.LeftTreeView.TabIndex = 1;
            this.LeftTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.LeftTreeView_AfterCheck);
            // 
            // LeftComboList
            // 
            this.LeftComboList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.LeftComboList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LeftComboList.FormattingEnabled = true;
            this.LeftComboList.Location = new System.Drawing.Point(3, 19);
            this.LeftComboList.Name = "LeftComboList";
            this.LeftComboList.Size = new System.Drawing.Size(290, 21);
            this.LeftComboList.TabIndex = 0;
            this.LeftComboList.SelectedIndexChanged += new System.EventHandler(this.LeftComboList_Changed);
            // 
            // RightLabel
            // 
            this.RightLabel.AutoSize = true;
            this.RightLabel.Location = new System.Drawing.Point(0, 3);
            this.RightLabel.Name = "RightLabel";
            this.RightLabel.Size = new System.Drawing.Size(0, 13);
            this.RightLabel.TabIndex = 2;
            // 
            // RightTreeView
            // 
            this.RightTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RightTreeView.CheckBoxes = true;
            this.RightTreeView.ImageIndex = 0;
            this.RightTreeView.ImageList = this.TreeIL;
            this.RightTreeView.Location = new System.Drawing.Point(3, 46);
            this.RightTreeView.Name = "RightTreeView";
            this.RightTreeView.SelectedImageIndex = 0;
            this.RightTreeView.Size = new System.Drawing.Size(296, 287);
            this.RightTreeView.TabIndex = 1;
            this.RightTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.RightTreeView_AfterCheck);
            // 
            // RightComboList
            // 
            this.RightComboList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RightComboList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RightComboList.FormattingEnabled = true;
            this.RightComboList.Location = new System.Drawing.Point(3, 19);
            this.RightComboList.Name = "RightComboList";
            this.RightComboList.Size = new System.Drawing.Size(296, 21);
            this.RightComboList.TabIndex = 0;
            this.RightComboList.SelectedIndexChanged += new System.EventHandler(this.RightComboList_Changed);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(225, 6);
            // 
            // DuplicateProcessTemplateMenuItem
            // 
            this.DuplicateProcessTemplateMenuItem.Name = "DuplicateProcessTemplateMenuItem";
            this.DuplicateProcessTemplateMenuItem.Size = new System.Drawing.Size(228, 22);
            this.DuplicateProcessTemplateMenuItem.Text = "&Duplicate Process Template";
            this.DuplicateProcessTemplateMenuItem.Click += new System.EventHandler(this.DuplicateProcessTemplateMenuItem_Click);
            // 
            // TreeIL
            // 
            this.TreeIL.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TreeIL.ImageStream")));
            this.TreeIL.TransparentColor = System.Drawing.Color.Transparent;
            this.TreeIL.Images.SetKeyName(0, "folder.gif");
            this.TreeIL.Images.SetKeyName(1, "workitem.gif");
            this.TreeIL.Images.SetKeyName(2, "query.gif");
            this.TreeIL.Images.SetKeyName(3, "project.gif");
            // 
            // AboutButton
            // 
            this.AboutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.AboutButton.Image = ((System.Drawing.Image)(resources.GetObject("AboutButton.Image")));
            this.AboutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.AboutButton.Name = "AboutButton";
            this.AboutButton.Size = new System.Drawing.Size(53, 22);
            this.AboutButton.Text = "A&bout...";
            this.AboutButton.Click += new System.EventHandler(this.AboutButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(602, 380);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.statusStrip1);
            this.Name = "MainForm";
            this.Text = "Work Item Synchronizer";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel StatusLabel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripComboBox SyncModeComboList;
        private System.Windows.Forms.ToolStripDropDownButton MainMenu;
        private System.Windows.Forms.ToolStripMenuItem connectToTFSToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem FilterSimilarMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem synchronizeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem WarnBeforeNewWITMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView LeftTreeView;
        private System.Windows.Forms.ComboBox LeftComboList;
        private System.Windows.Forms.TreeView RightTreeView;
        private System.Windows.Forms.ComboBox RightComboList;
        private System.Windows.Forms.Label LeftLabel;
        private System.Windows.Forms.Label RightLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem DuplicateProcessTemplateMenuItem;
        private System.Windows.Forms.ImageList TreeIL;
        private System.Windows.Forms.ToolStripButton AboutButton;
    }
}
