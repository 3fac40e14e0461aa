namespace JoinFS
{
	partial class HubsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HubsForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
			this.dataGrid_HubList = new System.Windows.Forms.DataGridView();
			this.colHubName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colUsers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colAtc = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colPlanes = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colHelicopters = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colCarriers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colVehicles = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnJoin = new System.Windows.Forms.Button();
			this.dataGrid_Hub = new System.Windows.Forms.DataGridView();
			this.colBookmark = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colIgnore = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.colVoIP = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colAbout = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colNextEvent = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.checklistIgnoredHubs = new System.Windows.Forms.CheckBox();
			this.btnViewMap = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.checklistEmptyHubs = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid_HubList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid_Hub)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid_HubList
			// 
			this.dataGrid_HubList.AllowUserToAddRows = false;
			this.dataGrid_HubList.AllowUserToDeleteRows = false;
			this.dataGrid_HubList.AllowUserToResizeColumns = false;
			this.dataGrid_HubList.AllowUserToResizeRows = false;
			this.dataGrid_HubList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGrid_HubList.CausesValidation = false;
			this.dataGrid_HubList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGrid_HubList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colHubName,
			this.colStatus,
			this.colUsers,
			this.colAtc,
			this.colPlanes,
			this.colHelicopters,
			this.colCarriers,
			this.colVehicles,
			this.colVersion});
			resources.ApplyResources(this.dataGrid_HubList, "DataGrid_HubList");
			this.dataGrid_HubList.MultiSelect = false;
			this.dataGrid_HubList.Name = "DataGrid_HubList";
			this.dataGrid_HubList.ReadOnly = true;
			this.dataGrid_HubList.RowHeadersVisible = false;
			this.dataGrid_HubList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGrid_HubList.ShowCellErrors = false;
			this.dataGrid_HubList.ShowCellToolTips = false;
			this.dataGrid_HubList.ShowEditingIcon = false;
			this.dataGrid_HubList.ShowRowErrors = false;
			this.dataGrid_HubList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnHubsFormCellClick);
			this.dataGrid_HubList.SelectionChanged += new System.EventHandler(this.OnHubsFormSelectionChanged);
			// 
			// colHubName
			// 
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
			this.colHubName.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.colHubName, "ColHubName");
			this.colHubName.MaxInputLength = 25;
			this.colHubName.Name = "ColHubName";
			this.colHubName.ReadOnly = true;
			this.colHubName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colHubName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colStatus
			// 
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colStatus.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(this.colStatus, "ColStatus");
			this.colStatus.MaxInputLength = 10;
			this.colStatus.Name = "ColStatus";
			this.colStatus.ReadOnly = true;
			this.colStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colUsers
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colUsers.DefaultCellStyle = dataGridViewCellStyle3;
			resources.ApplyResources(this.colUsers, "ColUsers");
			this.colUsers.MaxInputLength = 5;
			this.colUsers.Name = "ColUsers";
			this.colUsers.ReadOnly = true;
			this.colUsers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colUsers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colAtc
			// 
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colAtc.DefaultCellStyle = dataGridViewCellStyle4;
			resources.ApplyResources(this.colAtc, "ColAtc");
			this.colAtc.Name = "ColAtc";
			this.colAtc.ReadOnly = true;
			this.colAtc.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colAtc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colPlanes
			// 
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colPlanes.DefaultCellStyle = dataGridViewCellStyle5;
			resources.ApplyResources(this.colPlanes, "ColPlanes");
			this.colPlanes.MaxInputLength = 5;
			this.colPlanes.Name = "ColPlanes";
			this.colPlanes.ReadOnly = true;
			this.colPlanes.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colPlanes.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colHelicopters
			// 
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colHelicopters.DefaultCellStyle = dataGridViewCellStyle6;
			resources.ApplyResources(this.colHelicopters, "ColHelicopters");
			this.colHelicopters.MaxInputLength = 5;
			this.colHelicopters.Name = "ColHelicopters";
			this.colHelicopters.ReadOnly = true;
			this.colHelicopters.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colHelicopters.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colCarriers
			// 
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colCarriers.DefaultCellStyle = dataGridViewCellStyle7;
			resources.ApplyResources(this.colCarriers, "ColCarriers");
			this.colCarriers.MaxInputLength = 5;
			this.colCarriers.Name = "ColCarriers";
			this.colCarriers.ReadOnly = true;
			this.colCarriers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colCarriers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colVehicles
			// 
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colVehicles.DefaultCellStyle = dataGridViewCellStyle8;
			resources.ApplyResources(this.colVehicles, "ColVehicles");
			this.colVehicles.MaxInputLength = 5;
			this.colVehicles.Name = "ColVehicles";
			this.colVehicles.ReadOnly = true;
			this.colVehicles.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colVehicles.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colVersion
			// 
			dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.colVersion.DefaultCellStyle = dataGridViewCellStyle9;
			resources.ApplyResources(this.colVersion, "ColVersion");
			this.colVersion.MaxInputLength = 30;
			this.colVersion.Name = "ColVersion";
			this.colVersion.ReadOnly = true;
			this.colVersion.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colVersion.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// btnJoin
			// 
			resources.ApplyResources(this.btnJoin, "Button_Join");
			this.btnJoin.Name = "Button_Join";
			this.btnJoin.UseVisualStyleBackColor = true;
			this.btnJoin.Click += new System.EventHandler(this.OnButtonJoinClick);
			// 
			// dataGrid_Hub
			// 
			this.dataGrid_Hub.AllowUserToAddRows = false;
			this.dataGrid_Hub.AllowUserToDeleteRows = false;
			this.dataGrid_Hub.AllowUserToResizeColumns = false;
			this.dataGrid_Hub.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGrid_Hub, "DataGrid_Hub");
			this.dataGrid_Hub.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGrid_Hub.CausesValidation = false;
			this.dataGrid_Hub.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGrid_Hub.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.colBookmark,
			this.colIgnore,
			this.colVoIP,
			this.colAbout,
			this.colNextEvent});
			this.dataGrid_Hub.MultiSelect = false;
			this.dataGrid_Hub.Name = "DataGrid_Hub";
			this.dataGrid_Hub.ReadOnly = true;
			this.dataGrid_Hub.RowHeadersVisible = false;
			this.dataGrid_Hub.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGrid_Hub.ShowCellErrors = false;
			this.dataGrid_Hub.ShowCellToolTips = false;
			this.dataGrid_Hub.ShowEditingIcon = false;
			this.dataGrid_Hub.ShowRowErrors = false;
			this.dataGrid_Hub.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnHubCellClick);
			// 
			// colBookmark
			// 
			resources.ApplyResources(this.colBookmark, "ColBookmark");
			this.colBookmark.Name = "ColBookmark";
			this.colBookmark.ReadOnly = true;
			this.colBookmark.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// colIgnore
			// 
			resources.ApplyResources(this.colIgnore, "ColIgnore");
			this.colIgnore.Name = "ColIgnore";
			this.colIgnore.ReadOnly = true;
			// 
			// colVoIP
			// 
			dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.colVoIP.DefaultCellStyle = dataGridViewCellStyle10;
			resources.ApplyResources(this.colVoIP, "ColVoIP");
			this.colVoIP.MaxInputLength = 40;
			this.colVoIP.Name = "ColVoIP";
			this.colVoIP.ReadOnly = true;
			this.colVoIP.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colVoIP.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colAbout
			// 
			dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			this.colAbout.DefaultCellStyle = dataGridViewCellStyle11;
			resources.ApplyResources(this.colAbout, "ColAbout");
			this.colAbout.MaxInputLength = 40;
			this.colAbout.Name = "ColAbout";
			this.colAbout.ReadOnly = true;
			this.colAbout.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colAbout.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// colNextEvent
			// 
			resources.ApplyResources(this.colNextEvent, "ColNextEvent");
			this.colNextEvent.MaxInputLength = 128;
			this.colNextEvent.Name = "ColNextEvent";
			this.colNextEvent.ReadOnly = true;
			this.colNextEvent.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.colNextEvent.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// checklistIgnoredHubs
			// 
			resources.ApplyResources(this.checklistIgnoredHubs, "Check_ListIgnoredHubs");
			this.checklistIgnoredHubs.Name = "Check_ListIgnoredHubs";
			this.checklistIgnoredHubs.UseVisualStyleBackColor = true;
			this.checklistIgnoredHubs.CheckedChanged += new System.EventHandler(this.OnCheckListIgnoredHubsCheckedChanged);
			// 
			// btnViewMap
			// 
			resources.ApplyResources(this.btnViewMap, "Button_ViewMap");
			this.btnViewMap.Name = "Button_ViewMap";
			this.btnViewMap.UseVisualStyleBackColor = true;
			this.btnViewMap.Click += new System.EventHandler(this.OnViewMapButtonClick);
			// 
			// btnRefresh
			// 
			resources.ApplyResources(this.btnRefresh, "Button_Refresh");
			this.btnRefresh.BackColor = System.Drawing.SystemColors.ControlLight;
			this.btnRefresh.Name = "Button_Refresh";
			this.btnRefresh.UseVisualStyleBackColor = false;
			this.btnRefresh.Click += new System.EventHandler(this.OnRefreshClick);
			// 
			// checklistEmptyHubs
			// 
			resources.ApplyResources(this.checklistEmptyHubs, "Check_ListOfflineHubs");
			this.checklistEmptyHubs.Name = "Check_ListOfflineHubs";
			this.checklistEmptyHubs.UseVisualStyleBackColor = true;
			this.checklistEmptyHubs.CheckedChanged += new System.EventHandler(this.OnCheckListEmptyHubsCheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// HubsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checklistEmptyHubs);
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.btnViewMap);
			this.Controls.Add(this.checklistIgnoredHubs);
			this.Controls.Add(this.dataGrid_Hub);
			this.Controls.Add(this.btnJoin);
			this.Controls.Add(this.dataGrid_HubList);
			this.Name = "HubsForm";
			this.Activated += new System.EventHandler(this.OnHubsFormActivated);
			this.Deactivate += new System.EventHandler(this.OnHubsFormDeactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnHubsFormFormClosing);
			this.Load += new System.EventHandler(this.OnHubsFormLoad);
			this.Resize += new System.EventHandler(this.OnHubsFormResize);
			((System.ComponentModel.ISupportInitialize)(this.dataGrid_HubList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid_Hub)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.DataGridView dataGrid_HubList;
		private System.Windows.Forms.Button btnJoin;
		private System.Windows.Forms.DataGridView dataGrid_Hub;
		private System.Windows.Forms.CheckBox checklistIgnoredHubs;
		private System.Windows.Forms.Button btnViewMap;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.CheckBox checklistEmptyHubs;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colBookmark;
		private System.Windows.Forms.DataGridViewCheckBoxColumn colIgnore;
		private System.Windows.Forms.DataGridViewTextBoxColumn colVoIP;
		private System.Windows.Forms.DataGridViewTextBoxColumn colAbout;
		private System.Windows.Forms.DataGridViewTextBoxColumn colNextEvent;
		private System.Windows.Forms.DataGridViewTextBoxColumn colHubName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colStatus;
		private System.Windows.Forms.DataGridViewTextBoxColumn colUsers;
		private System.Windows.Forms.DataGridViewTextBoxColumn colAtc;
		private System.Windows.Forms.DataGridViewTextBoxColumn colPlanes;
		private System.Windows.Forms.DataGridViewTextBoxColumn colHelicopters;
		private System.Windows.Forms.DataGridViewTextBoxColumn colCarriers;
		private System.Windows.Forms.DataGridViewTextBoxColumn colVehicles;
		private System.Windows.Forms.DataGridViewTextBoxColumn colVersion;
		private System.Windows.Forms.Label label1;
	}
}
