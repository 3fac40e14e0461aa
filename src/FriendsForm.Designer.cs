namespace JoinFS
{
    partial class FriendsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FriendsForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.DataGrid_Friends = new System.Windows.Forms.DataGridView();
            this.ColFriendName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColUsers = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColAircraft = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColAtc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Context_Friend = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Context_Friend_Join = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.Context_Friend_Add = new System.Windows.Forms.ToolStripMenuItem();
            this.Context_Friend_Edit = new System.Windows.Forms.ToolStripMenuItem();
            this.Context_Friend_Remove = new System.Windows.Forms.ToolStripMenuItem();
            this.Button_Refresh = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.DataGrid_Friends)).BeginInit();
            this.Context_Friend.SuspendLayout();
            this.SuspendLayout();
            // 
            // DataGrid_Friends
            // 
            this.DataGrid_Friends.AllowUserToAddRows = false;
            this.DataGrid_Friends.AllowUserToDeleteRows = false;
            this.DataGrid_Friends.AllowUserToResizeColumns = false;
            this.DataGrid_Friends.AllowUserToResizeRows = false;
            this.DataGrid_Friends.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.DataGrid_Friends.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGrid_Friends.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColFriendName,
            this.ColAddress,
            this.ColStatus,
            this.ColUsers,
            this.ColAircraft,
            this.ColAtc});
            this.DataGrid_Friends.ContextMenuStrip = this.Context_Friend;
            resources.ApplyResources(this.DataGrid_Friends, "DataGrid_Friends");
            this.DataGrid_Friends.MultiSelect = false;
            this.DataGrid_Friends.Name = "DataGrid_Friends";
            this.DataGrid_Friends.ReadOnly = true;
            this.DataGrid_Friends.RowHeadersVisible = false;
            this.DataGrid_Friends.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DataGrid_Friends.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGrid_Friends_CellClick);
            // 
            // ColFriendName
            // 
            resources.ApplyResources(this.ColFriendName, "ColFriendName");
            this.ColFriendName.MaxInputLength = 40;
            this.ColFriendName.Name = "ColFriendName";
            this.ColFriendName.ReadOnly = true;
            this.ColFriendName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColFriendName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColAddress
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColAddress.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.ColAddress, "ColAddress");
            this.ColAddress.MaxInputLength = 40;
            this.ColAddress.Name = "ColAddress";
            this.ColAddress.ReadOnly = true;
            this.ColAddress.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColStatus
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColStatus.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.ColStatus, "ColStatus");
            this.ColStatus.MaxInputLength = 10;
            this.ColStatus.Name = "ColStatus";
            this.ColStatus.ReadOnly = true;
            this.ColStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColUsers
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColUsers.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.ColUsers, "ColUsers");
            this.ColUsers.MaxInputLength = 5;
            this.ColUsers.Name = "ColUsers";
            this.ColUsers.ReadOnly = true;
            this.ColUsers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColUsers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColAircraft
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColAircraft.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(this.ColAircraft, "ColAircraft");
            this.ColAircraft.MaxInputLength = 5;
            this.ColAircraft.Name = "ColAircraft";
            this.ColAircraft.ReadOnly = true;
            this.ColAircraft.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColAircraft.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColAtc
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColAtc.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(this.ColAtc, "ColAtc");
            this.ColAtc.Name = "ColAtc";
            this.ColAtc.ReadOnly = true;
            this.ColAtc.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColAtc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Context_Friend
            // 
            this.Context_Friend.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Context_Friend_Join,
            this.toolStripSeparator1,
            this.Context_Friend_Add,
            this.Context_Friend_Edit,
            this.Context_Friend_Remove});
            this.Context_Friend.Name = "Context_Friend";
            resources.ApplyResources(this.Context_Friend, "Context_Friend");
            this.Context_Friend.Opening += new System.ComponentModel.CancelEventHandler(this.Context_Friend_Opening);
            // 
            // Context_Friend_Join
            // 
            this.Context_Friend_Join.Name = "Context_Friend_Join";
            resources.ApplyResources(this.Context_Friend_Join, "Context_Friend_Join");
            this.Context_Friend_Join.Click += new System.EventHandler(this.Context_Friend_Join_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // Context_Friend_Add
            // 
            this.Context_Friend_Add.Name = "Context_Friend_Add";
            resources.ApplyResources(this.Context_Friend_Add, "Context_Friend_Add");
            this.Context_Friend_Add.Click += new System.EventHandler(this.Context_Friend_Add_Click);
            // 
            // Context_Friend_Edit
            // 
            this.Context_Friend_Edit.Name = "Context_Friend_Edit";
            resources.ApplyResources(this.Context_Friend_Edit, "Context_Friend_Edit");
            this.Context_Friend_Edit.Click += new System.EventHandler(this.Context_Friend_Edit_Click);
            // 
            // Context_Friend_Remove
            // 
            this.Context_Friend_Remove.Name = "Context_Friend_Remove";
            resources.ApplyResources(this.Context_Friend_Remove, "Context_Friend_Remove");
            this.Context_Friend_Remove.Click += new System.EventHandler(this.Context_Friend_Remove_Click);
            // 
            // Button_Refresh
            // 
            resources.ApplyResources(this.Button_Refresh, "Button_Refresh");
            this.Button_Refresh.Name = "Button_Refresh";
            this.Button_Refresh.UseVisualStyleBackColor = true;
            this.Button_Refresh.Click += new System.EventHandler(this.Button_Refresh_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // FriendsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Button_Refresh);
            this.Controls.Add(this.DataGrid_Friends);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Name = "FriendsForm";
            this.Activated += new System.EventHandler(this.FriendsForm_Activated);
            this.Deactivate += new System.EventHandler(this.FriendsForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FriendsForm_FormClosing);
            this.Load += new System.EventHandler(this.FriendsForm_Load);
            this.Resize += new System.EventHandler(this.FriendsForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.DataGrid_Friends)).EndInit();
            this.Context_Friend.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView DataGrid_Friends;
        private System.Windows.Forms.Button Button_Refresh;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColFriendName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColAddress;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColUsers;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColAircraft;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColAtc;
        private System.Windows.Forms.ContextMenuStrip Context_Friend;
        private System.Windows.Forms.ToolStripMenuItem Context_Friend_Add;
        private System.Windows.Forms.ToolStripMenuItem Context_Friend_Edit;
        private System.Windows.Forms.ToolStripMenuItem Context_Friend_Remove;
        private System.Windows.Forms.ToolStripMenuItem Context_Friend_Join;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
