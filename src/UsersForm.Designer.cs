namespace JoinFS
{
	partial class UsersForm
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UsersForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
			this.DataGrid_UserList = new System.Windows.Forms.DataGridView();
			this.Check_ShareCockpit = new System.Windows.Forms.CheckBox();
			this.Button_Permissions = new System.Windows.Forms.Button();
			this.Check_GlobalUsers = new System.Windows.Forms.CheckBox();
			this.Button_Refresh = new System.Windows.Forms.Button();
			this.ColNickname = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColCallsign = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColAircraft = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColObjects = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColPermissions = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColIgnore = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.ColPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColId = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColRoute = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColConnected = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColLatency = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.DataGrid_UserList)).BeginInit();
			this.SuspendLayout();
			// 
			// DataGrid_UserList
			// 
			resources.ApplyResources(this.DataGrid_UserList, "DataGrid_UserList");
			this.DataGrid_UserList.AllowUserToAddRows = false;
			this.DataGrid_UserList.AllowUserToDeleteRows = false;
			this.DataGrid_UserList.AllowUserToResizeColumns = false;
			this.DataGrid_UserList.AllowUserToResizeRows = false;
			this.DataGrid_UserList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.DataGrid_UserList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.DataGrid_UserList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColNickname,
            this.ColCallsign,
            this.ColAircraft,
            this.ColObjects,
            this.ColPermissions,
            this.ColIgnore,
            this.ColPort,
            this.ColId,
            this.ColRoute,
            this.ColConnected,
            this.ColLatency});
			this.DataGrid_UserList.MultiSelect = false;
			this.DataGrid_UserList.Name = "DataGrid_UserList";
			this.DataGrid_UserList.RowHeadersVisible = false;
			this.DataGrid_UserList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.DataGrid_UserList.ShowCellToolTips = false;
			this.DataGrid_UserList.ShowEditingIcon = false;
			this.DataGrid_UserList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGrid_UserList_CellClick);
			this.DataGrid_UserList.SelectionChanged += new System.EventHandler(this.DataGrid_UserList_SelectionChanged);
			// 
			// Check_ShareCockpit
			// 
			resources.ApplyResources(this.Check_ShareCockpit, "Check_ShareCockpit");
			this.Check_ShareCockpit.Name = "Check_ShareCockpit";
			this.Check_ShareCockpit.UseVisualStyleBackColor = true;
			this.Check_ShareCockpit.CheckedChanged += new System.EventHandler(this.Check_ShareCockpit_CheckedChanged);
			// 
			// Button_Permissions
			// 
			resources.ApplyResources(this.Button_Permissions, "Button_Permissions");
			this.Button_Permissions.Name = "Button_Permissions";
			this.Button_Permissions.UseVisualStyleBackColor = true;
			this.Button_Permissions.Click += new System.EventHandler(this.Button_Permissions_Click);
			// 
			// Check_GlobalUsers
			// 
			resources.ApplyResources(this.Check_GlobalUsers, "Check_GlobalUsers");
			this.Check_GlobalUsers.Name = "Check_GlobalUsers";
			this.Check_GlobalUsers.UseVisualStyleBackColor = true;
			this.Check_GlobalUsers.CheckedChanged += new System.EventHandler(this.Check_GlobalUsers_CheckedChanged);
			// 
			// Button_Refresh
			// 
			resources.ApplyResources(this.Button_Refresh, "Button_Refresh");
			this.Button_Refresh.Name = "Button_Refresh";
			this.Button_Refresh.UseVisualStyleBackColor = true;
			this.Button_Refresh.Click += new System.EventHandler(this.Button_Refresh_Click);
			// 
			// ColNickname
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.ColNickname.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.ColNickname, "ColNickname");
			this.ColNickname.MaxInputLength = 50;
			this.ColNickname.Name = "ColNickname";
			this.ColNickname.ReadOnly = true;
			this.ColNickname.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColNickname.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColCallsign
			// 
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.ColCallsign.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(this.ColCallsign, "ColCallsign");
			this.ColCallsign.MaxInputLength = 10;
			this.ColCallsign.Name = "ColCallsign";
			this.ColCallsign.ReadOnly = true;
			this.ColCallsign.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColCallsign.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColAircraft
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColAircraft.DefaultCellStyle = dataGridViewCellStyle3;
			resources.ApplyResources(this.ColAircraft, "ColAircraft");
			this.ColAircraft.MaxInputLength = 10;
			this.ColAircraft.Name = "ColAircraft";
			this.ColAircraft.ReadOnly = true;
			this.ColAircraft.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColAircraft.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColObjects
			// 
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColObjects.DefaultCellStyle = dataGridViewCellStyle4;
			resources.ApplyResources(this.ColObjects, "ColObjects");
			this.ColObjects.MaxInputLength = 10;
			this.ColObjects.Name = "ColObjects";
			this.ColObjects.ReadOnly = true;
			this.ColObjects.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColObjects.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColPermissions
			// 
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColPermissions.DefaultCellStyle = dataGridViewCellStyle5;
			resources.ApplyResources(this.ColPermissions, "ColPermissions");
			this.ColPermissions.MaxInputLength = 10;
			this.ColPermissions.Name = "ColPermissions";
			this.ColPermissions.ReadOnly = true;
			this.ColPermissions.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColPermissions.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColIgnore
			// 
			resources.ApplyResources(this.ColIgnore, "ColIgnore");
			this.ColIgnore.Name = "ColIgnore";
			this.ColIgnore.ReadOnly = true;
			this.ColIgnore.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// ColPort
			// 
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColPort.DefaultCellStyle = dataGridViewCellStyle6;
			resources.ApplyResources(this.ColPort, "ColPort");
			this.ColPort.MaxInputLength = 5;
			this.ColPort.Name = "ColPort";
			this.ColPort.ReadOnly = true;
			this.ColPort.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColPort.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColId
			// 
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColId.DefaultCellStyle = dataGridViewCellStyle7;
			resources.ApplyResources(this.ColId, "ColId");
			this.ColId.MaxInputLength = 10;
			this.ColId.Name = "ColId";
			this.ColId.ReadOnly = true;
			this.ColId.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColRoute
			// 
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColRoute.DefaultCellStyle = dataGridViewCellStyle8;
			resources.ApplyResources(this.ColRoute, "ColRoute");
			this.ColRoute.MaxInputLength = 10;
			this.ColRoute.Name = "ColRoute";
			this.ColRoute.ReadOnly = true;
			this.ColRoute.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColRoute.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColConnected
			// 
			dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColConnected.DefaultCellStyle = dataGridViewCellStyle9;
			resources.ApplyResources(this.ColConnected, "ColConnected");
			this.ColConnected.MaxInputLength = 5;
			this.ColConnected.Name = "ColConnected";
			this.ColConnected.ReadOnly = true;
			this.ColConnected.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColConnected.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColLatency
			// 
			dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
			this.ColLatency.DefaultCellStyle = dataGridViewCellStyle10;
			resources.ApplyResources(this.ColLatency, "ColLatency");
			this.ColLatency.MaxInputLength = 10;
			this.ColLatency.Name = "ColLatency";
			this.ColLatency.ReadOnly = true;
			this.ColLatency.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColLatency.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// UsersForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Button_Refresh);
			this.Controls.Add(this.Check_GlobalUsers);
			this.Controls.Add(this.Button_Permissions);
			this.Controls.Add(this.Check_ShareCockpit);
			this.Controls.Add(this.DataGrid_UserList);
			this.Name = "UsersForm";
			this.Activated += new System.EventHandler(this.UsersForm_Activated);
			this.Deactivate += new System.EventHandler(this.UsersForm_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UsersForm_FormClosing);
			this.Load += new System.EventHandler(this.UsersForm_Load);
			this.Resize += new System.EventHandler(this.UsersForm_Resize);
			((System.ComponentModel.ISupportInitialize)(this.DataGrid_UserList)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

        #endregion

		private System.Windows.Forms.DataGridView DataGrid_UserList;
		private System.Windows.Forms.CheckBox Check_ShareCockpit;
		private System.Windows.Forms.Button Button_Permissions;
		private System.Windows.Forms.CheckBox Check_GlobalUsers;
		private System.Windows.Forms.Button Button_Refresh;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColNickname;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColCallsign;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColAircraft;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColObjects;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColPermissions;
		private System.Windows.Forms.DataGridViewCheckBoxColumn ColIgnore;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColPort;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColId;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColRoute;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColConnected;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColLatency;
	}
}
