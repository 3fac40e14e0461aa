namespace JoinFS
{
    partial class MainForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.label3 = new System.Windows.Forms.Label();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menu_file = new System.Windows.Forms.MenuItem();
            this.editorMatchingToolStripMenuItem1 = new System.Windows.Forms.MenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.MenuItem();
            this.openRecordingToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.saveRecordingToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.MenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.menu_view = new System.Windows.Forms.MenuItem();
            this.menu_view_hubs = new System.Windows.Forms.MenuItem();
            this.menu_view_bookmarks = new System.Windows.Forms.MenuItem();
            this.menu_view_aircraft = new System.Windows.Forms.MenuItem();
            this.menu_view_objects = new System.Windows.Forms.MenuItem();
            this.menu_view_users = new System.Windows.Forms.MenuItem();
            this.menu_view_recorder = new System.Windows.Forms.MenuItem();
            this.menu_view_monitor = new System.Windows.Forms.MenuItem();
            this.menu_help = new System.Windows.Forms.MenuItem();
            this.manualToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.licenceInformationToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.helpContentsToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.aboutJoinFSToolStripMenuItem = new System.Windows.Forms.MenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tool_version = new System.Windows.Forms.ToolStripStatusLabel();
            this.tool_map = new System.Windows.Forms.ToolStripStatusLabel();
            this.tool_users = new System.Windows.Forms.ToolStripStatusLabel();
            this.tool_updateAvailable = new System.Windows.Forms.ToolStripStatusLabel();
            this.textBoxMyIP = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.ComboBox();
            this.buttonSimulator = new System.Windows.Forms.Button();
            this.buttonNetwork = new System.Windows.Forms.Button();
            this.buttonJoin = new System.Windows.Forms.Button();
            this.buttonAutojoin = new System.Windows.Forms.Button();
            this.scanAircraft = new System.Windows.Forms.MenuItem();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // buttonCreate
            // 
            resources.ApplyResources(this.buttonCreate, "Button_Create");
            this.buttonCreate.Name = "Button_Create";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu_file,
            this.menu_view,
            this.menu_help});
            // 
            // menu_file
            // 
            this.menu_file.Index = 0;
            this.menu_file.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.scanAircraft,
            this.editorMatchingToolStripMenuItem1,
            this.toolStripMenuItem3,
            this.openRecordingToolStripMenuItem,
            this.saveRecordingToolStripMenuItem,
            this.toolStripMenuItem1,
            this.settingsToolStripMenuItem,
            this.exitToolStripMenuItem});
            resources.ApplyResources(this.menu_file, "Menu_File");
            // 
            // editorMatchingToolStripMenuItem1
            // 
            this.editorMatchingToolStripMenuItem1.Index = 1;
            resources.ApplyResources(this.editorMatchingToolStripMenuItem1, "Menu_File_EditModelMatch");
            this.editorMatchingToolStripMenuItem1.Click += new System.EventHandler(this.eeditorMatchingToolStripMenuItem1_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Index = 2;
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // openRecordingToolStripMenuItem
            // 
            this.openRecordingToolStripMenuItem.Index = 3;
            resources.ApplyResources(this.openRecordingToolStripMenuItem, "Menu_File_OpenRecording");
            this.openRecordingToolStripMenuItem.Click += new System.EventHandler(this.openRecordingToolStripMenuItem_Click);
            // 
            // saveRecordingToolStripMenuItem
            // 
            this.saveRecordingToolStripMenuItem.Index = 4;
            resources.ApplyResources(this.saveRecordingToolStripMenuItem, "Menu_File_SaveRecording");
            this.saveRecordingToolStripMenuItem.Click += new System.EventHandler(this.saveRecordingToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Index = 5;
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Index = 6;
            resources.ApplyResources(this.settingsToolStripMenuItem, "Menu_File_Settings");
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Index = 7;
            resources.ApplyResources(this.exitToolStripMenuItem, "Menu_Exit");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // menu_view
            // 
            this.menu_view.Index = 1;
            this.menu_view.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menu_view_hubs,
            this.menu_view_bookmarks,
            this.menu_view_aircraft,
            this.menu_view_objects,
            this.menu_view_users,
            this.menu_view_recorder,
            this.menu_view_monitor});
            resources.ApplyResources(this.menu_view, "Menu_View");
            // 
            // menu_view_hubs
            // 
            this.menu_view_hubs.Index = 0;
            resources.ApplyResources(this.menu_view_hubs, "Menu_View_Hubs");
            this.menu_view_hubs.Click += new System.EventHandler(this.hubsPanelToolStripMenuItem_Click);
            // 
            // menu_view_bookmarks
            // 
            this.menu_view_bookmarks.Index = 1;
            resources.ApplyResources(this.menu_view_bookmarks, "Menu_View_Bookmarks");
            this.menu_view_bookmarks.Click += new System.EventHandler(this.bookmarksPanelToolStripMenuItem_Click);
            // 
            // menu_view_aircraft
            // 
            this.menu_view_aircraft.Index = 2;
            resources.ApplyResources(this.menu_view_aircraft, "Menu_View_Aircraft");
            this.menu_view_aircraft.Click += new System.EventHandler(this.aircraftPanelToolStripMenuItem_Click);
            // 
            // menu_view_objects
            // 
            this.menu_view_objects.Index = 3;
            resources.ApplyResources(this.menu_view_objects, "Menu_View_Objects");
            this.menu_view_objects.Click += new System.EventHandler(this.objectsPanelToolStripMenuItem_Click);
            // 
            // menu_view_users
            // 
            this.menu_view_users.Index = 4;
            resources.ApplyResources(this.menu_view_users, "Menu_View_Users");
            this.menu_view_users.Click += new System.EventHandler(this.usersPanelToolStripMenuItem_Click);
            // 
            // menu_view_recorder
            // 
            this.menu_view_recorder.Index = 5;
            resources.ApplyResources(this.menu_view_recorder, "Menu_View_Recorder");
            this.menu_view_recorder.Click += new System.EventHandler(this.recorderPanelToolStripMenuItem_Click);
            // 
            // menu_view_monitor
            // 
            this.menu_view_monitor.Index = 6;
            resources.ApplyResources(this.menu_view_monitor, "Menu_View_Monitor");
            this.menu_view_monitor.Click += new System.EventHandler(this.monitorPanelToolStripMenuItem_Click);
            // 
            // menu_help
            // 
            this.menu_help.Index = 2;
            this.menu_help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.manualToolStripMenuItem,
            this.licenceInformationToolStripMenuItem,
            this.helpContentsToolStripMenuItem,
            this.aboutJoinFSToolStripMenuItem});
            resources.ApplyResources(this.menu_help, "Menu_Help");
            // 
            // manualToolStripMenuItem
            // 
            this.manualToolStripMenuItem.Index = 0;
            resources.ApplyResources(this.manualToolStripMenuItem, "Menu_Help_Manual");
            this.manualToolStripMenuItem.Click += new System.EventHandler(this.manualOnTheWorkWebsiteToolStripMenuItem_Click);
            // 
            // licenceInformationToolStripMenuItem
            // 
            this.licenceInformationToolStripMenuItem.Index = 1;
            resources.ApplyResources(this.licenceInformationToolStripMenuItem, "Menu_Help_Licence");
            this.licenceInformationToolStripMenuItem.Click += new System.EventHandler(this.licenceInformationToolStripMenuItem_Click);
            // 
            // helpContentsToolStripMenuItem
            // 
            this.helpContentsToolStripMenuItem.Index = 2;
            resources.ApplyResources(this.helpContentsToolStripMenuItem, "toolStripMenuItem2");
            // 
            // aboutJoinFSToolStripMenuItem
            // 
            this.aboutJoinFSToolStripMenuItem.Index = 3;
            resources.ApplyResources(this.aboutJoinFSToolStripMenuItem, "Menu_Help_About");
            this.aboutJoinFSToolStripMenuItem.Click += new System.EventHandler(this.aboutJoinFSToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tool_version,
            this.tool_map,
            this.tool_users,
            this.tool_updateAvailable});
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // tool_version
            // 
            this.tool_version.ActiveLinkColor = System.Drawing.Color.Blue;
            this.tool_version.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.tool_version, "Tool_Version");
            this.tool_version.ForeColor = System.Drawing.Color.Gray;
            this.tool_version.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.tool_version.LinkColor = System.Drawing.Color.DodgerBlue;
            this.tool_version.Name = "Tool_Version";
            // 
            // tool_map
            // 
            this.tool_map.ActiveLinkColor = System.Drawing.Color.Blue;
            this.tool_map.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tool_map.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tool_map.ForeColor = System.Drawing.Color.DodgerBlue;
            this.tool_map.IsLink = true;
            this.tool_map.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.tool_map.LinkColor = System.Drawing.Color.DodgerBlue;
            this.tool_map.Name = "Tool_Map";
            resources.ApplyResources(this.tool_map, "Tool_Map");
            this.tool_map.Click += new System.EventHandler(this.mapToolStripMenuItem_Click);
            // 
            // tool_users
            // 
            this.tool_users.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tool_users.ForeColor = System.Drawing.Color.Gray;
            this.tool_users.Name = "Tool_Users";
            resources.ApplyResources(this.tool_users, "Tool_Users");
            // 
            // tool_updateAvailable
            // 
            this.tool_updateAvailable.ActiveLinkColor = System.Drawing.Color.Blue;
            this.tool_updateAvailable.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.tool_updateAvailable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.tool_updateAvailable, "Tool_Update");
            this.tool_updateAvailable.ForeColor = System.Drawing.Color.DodgerBlue;
            this.tool_updateAvailable.IsLink = true;
            this.tool_updateAvailable.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.tool_updateAvailable.LinkColor = System.Drawing.Color.DodgerBlue;
            this.tool_updateAvailable.Name = "Tool_Update";
            this.tool_updateAvailable.Click += new System.EventHandler(this.tool_update_Click);
            // 
            // textBoxMyIP
            // 
            resources.ApplyResources(this.textBoxMyIP, "Text_MyIP");
            this.textBoxMyIP.Name = "Text_MyIP";
            this.textBoxMyIP.ReadOnly = true;
            this.textBoxMyIP.Click += new System.EventHandler(this.textBoxMyIp_Click);
            // 
            // textBox1
            // 
            this.textBox1.DropDownWidth = 200;
            this.textBox1.FormattingEnabled = true;
            resources.ApplyResources(this.textBox1, "Combo_Join");
            this.textBox1.Name = "Combo_Join";
            this.textBox1.SelectedIndexChanged += new System.EventHandler(this.comboBoxJoin_SelectedIndexChanged);
            // 
            // buttonSimulator
            // 
            this.buttonSimulator.BackColor = System.Drawing.Color.Red;
            this.buttonSimulator.ForeColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.buttonSimulator, "Button_Simulator");
            this.buttonSimulator.Name = "Button_Simulator";
            this.buttonSimulator.UseVisualStyleBackColor = false;
            this.buttonSimulator.Click += new System.EventHandler(this.buttonSimulator_Click);
            // 
            // buttonNetwork
            // 
            this.buttonNetwork.BackColor = System.Drawing.Color.DarkOrange;
            this.buttonNetwork.ForeColor = System.Drawing.SystemColors.HighlightText;
            resources.ApplyResources(this.buttonNetwork, "Button_Network");
            this.buttonNetwork.Name = "Button_Network";
            this.buttonNetwork.UseVisualStyleBackColor = false;
            this.buttonNetwork.Click += new System.EventHandler(this.buttonNetwork_Click);
            // 
            // buttonJoin
            // 
            resources.ApplyResources(this.buttonJoin, "Button_Join");
            this.buttonJoin.Name = "Button_Join";
            this.buttonJoin.UseVisualStyleBackColor = true;
            this.buttonJoin.Click += new System.EventHandler(this.buttonJoin_Click);
            // 
            // buttonAutojoin
            // 
            resources.ApplyResources(this.buttonAutojoin, "Button_AutoJoin");
            this.buttonAutojoin.Name = "Button_AutoJoin";
            this.buttonAutojoin.UseVisualStyleBackColor = true;
            this.buttonAutojoin.Click += new System.EventHandler(this.buttonAutojoin_Click);
            // 
            // scanAircraft
            // 
            this.scanAircraft.Index = 0;
            resources.ApplyResources(this.scanAircraft, "Menu_File_ScanModels");
            this.scanAircraft.Click += new System.EventHandler(this.scanAircraft_Click);
            // 
            // MainForm
            // 
            this.AcceptButton = this.buttonAutojoin;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonAutojoin);
            this.Controls.Add(this.buttonJoin);
            this.Controls.Add(this.buttonNetwork);
            this.Controls.Add(this.buttonSimulator);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBoxMyIP);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.VisibleChanged += new System.EventHandler(this.MainForm_VisibleChanged);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menu_file;
        private System.Windows.Forms.MenuItem menu_view;
        private System.Windows.Forms.MenuItem menu_help;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.MenuItem toolStripMenuItem1;
        private System.Windows.Forms.MenuItem exitToolStripMenuItem;
        private System.Windows.Forms.MenuItem helpContentsToolStripMenuItem;
        private System.Windows.Forms.MenuItem manualToolStripMenuItem;
        private System.Windows.Forms.MenuItem licenceInformationToolStripMenuItem;
        private System.Windows.Forms.MenuItem aboutJoinFSToolStripMenuItem;
        private System.Windows.Forms.TextBox textBoxMyIP;
        private System.Windows.Forms.MenuItem openRecordingToolStripMenuItem;
        private System.Windows.Forms.MenuItem saveRecordingToolStripMenuItem;
        private System.Windows.Forms.MenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.MenuItem toolStripMenuItem3;
        private System.Windows.Forms.MenuItem menu_view_monitor;
        private System.Windows.Forms.MenuItem menu_view_recorder;
        private System.Windows.Forms.MenuItem menu_view_users;
        private System.Windows.Forms.MenuItem menu_view_objects;
        private System.Windows.Forms.MenuItem menu_view_bookmarks;
        private System.Windows.Forms.MenuItem menu_view_aircraft;
        private System.Windows.Forms.ToolStripStatusLabel tool_version;
        private System.Windows.Forms.ToolStripStatusLabel tool_users;
        private System.Windows.Forms.MenuItem menu_view_hubs;
        private System.Windows.Forms.MenuItem editorMatchingToolStripMenuItem1;
        private System.Windows.Forms.ToolStripStatusLabel tool_updateAvailable;
        private System.Windows.Forms.ComboBox textBox1;
        private System.Windows.Forms.Button buttonSimulator;
        private System.Windows.Forms.Button buttonNetwork;
        private System.Windows.Forms.Button buttonJoin;
        private System.Windows.Forms.Button buttonAutojoin;
        private System.Windows.Forms.ToolStripStatusLabel tool_map;
        private System.Windows.Forms.MenuItem scanAircraft;
    }
}
