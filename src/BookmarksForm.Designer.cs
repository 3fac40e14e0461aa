namespace JoinFS
{
	partial class BookmarksForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BookmarksForm));
			System.Windows.Forms.DataGridViewCellStyle addressStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle statusStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle usersStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle atcStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle planesStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle helicoptersStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle carriersStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle vehiclesStyle = new System.Windows.Forms.DataGridViewCellStyle();
			this.DataGrid_Bookmarks = new System.Windows.Forms.DataGridView();
			this.Button_Join = new System.Windows.Forms.Button();
			this.Button_Remove = new System.Windows.Forms.Button();
			this.Button_Edit = new System.Windows.Forms.Button();
			this.Button_Add = new System.Windows.Forms.Button();
			this.Button_Refresh = new System.Windows.Forms.Button();
			this.ColBookmarkName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColUsers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColAtc = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColPlanes = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColHelicopters = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColCarriers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColVehicles = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.DataGrid_Bookmarks)).BeginInit();
			this.SuspendLayout();
			// 
			// DataGrid_Bookmarks
			// 
			resources.ApplyResources(this.DataGrid_Bookmarks, "DataGrid_Bookmarks");
			this.DataGrid_Bookmarks.AllowUserToAddRows = false;
			this.DataGrid_Bookmarks.AllowUserToDeleteRows = false;
			this.DataGrid_Bookmarks.AllowUserToResizeColumns = false;
			this.DataGrid_Bookmarks.AllowUserToResizeRows = false;
			this.DataGrid_Bookmarks.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			this.DataGrid_Bookmarks.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.DataGrid_Bookmarks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.ColBookmarkName,
				this.ColAddress,
				this.ColStatus,
				this.ColUsers,
				this.ColAtc,
				this.ColPlanes,
				this.ColHelicopters,
				this.ColCarriers,
				this.ColVehicles});
			this.DataGrid_Bookmarks.MultiSelect = false;
			this.DataGrid_Bookmarks.Name = "DataGrid_Bookmarks";
			this.DataGrid_Bookmarks.ReadOnly = true;
			this.DataGrid_Bookmarks.RowHeadersVisible = false;
			this.DataGrid_Bookmarks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.DataGrid_Bookmarks.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridCellClick);
			// 
			// Button_Join
			// 
			resources.ApplyResources(this.Button_Join, "Button_Join");
			this.Button_Join.Name = "Button_Join";
			this.Button_Join.UseVisualStyleBackColor = true;
			this.Button_Join.Click += new System.EventHandler(this.target_Join);
			// 
			// Button_Remove
			// 
			resources.ApplyResources(this.Button_Remove, "Button_Remove");
			this.Button_Remove.Name = "Button_Remove";
			this.Button_Remove.UseVisualStyleBackColor = true;
			this.Button_Remove.Click += new System.EventHandler(this.target_Remove);
			// 
			// Button_Edit
			// 
			resources.ApplyResources(this.Button_Edit, "Button_Edit");
			this.Button_Edit.Name = "Button_Edit";
			this.Button_Edit.UseVisualStyleBackColor = true;
			this.Button_Edit.Click += new System.EventHandler(this.target_EditProperties);
			// 
			// Button_Add
			// 
			resources.ApplyResources(this.Button_Add, "Button_Add");
			this.Button_Add.Name = "Button_Add";
			this.Button_Add.UseVisualStyleBackColor = true;
			this.Button_Add.Click += new System.EventHandler(this.target_Add);
			// 
			// Button_Refresh
			// 
			resources.ApplyResources(this.Button_Refresh, "Button_Refresh");
			this.Button_Refresh.Name = "Button_Refresh";
			this.Button_Refresh.UseVisualStyleBackColor = true;
			this.Button_Refresh.Click += new System.EventHandler(this.target_Refresh);
			// 
			// ColBookmarkName
			// 
			resources.ApplyResources(this.ColBookmarkName, "ColBookmarkName");
			this.ColBookmarkName.MaxInputLength = 40;
			this.ColBookmarkName.Name = "ColBookmarkName";
			this.ColBookmarkName.ReadOnly = true;
			this.ColBookmarkName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColBookmarkName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColAddress
			// 
			addressStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColAddress.DefaultCellStyle = addressStyle;
			resources.ApplyResources(this.ColAddress, "ColAddress");
			this.ColAddress.MaxInputLength = 40;
			this.ColAddress.Name = "ColAddress";
			this.ColAddress.ReadOnly = true;
			this.ColAddress.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColStatus
			// 
			statusStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColStatus.DefaultCellStyle = statusStyle;
			resources.ApplyResources(this.ColStatus, "ColStatus");
			this.ColStatus.MaxInputLength = 10;
			this.ColStatus.Name = "ColStatus";
			this.ColStatus.ReadOnly = true;
			this.ColStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColUsers
			// 
			usersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColUsers.DefaultCellStyle = usersStyle;
			resources.ApplyResources(this.ColUsers, "ColUsers");
			this.ColUsers.MaxInputLength = 5;
			this.ColUsers.Name = "ColUsers";
			this.ColUsers.ReadOnly = true;
			this.ColUsers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColUsers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColAtc
			// 
			atcStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColAtc.DefaultCellStyle = atcStyle;
			resources.ApplyResources(this.ColAtc, "ColAtc");
			this.ColAtc.Name = "ColAtc";
			this.ColAtc.ReadOnly = true;
			this.ColAtc.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColAtc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColPlanes
			// 
			planesStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColPlanes.DefaultCellStyle = planesStyle;
			resources.ApplyResources(this.ColPlanes, "ColPlanes");
			this.ColPlanes.MaxInputLength = 5;
			this.ColPlanes.Name = "ColPlanes";
			this.ColPlanes.ReadOnly = true;
			this.ColPlanes.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColPlanes.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColHelicopters
			// 
			helicoptersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColHelicopters.DefaultCellStyle = helicoptersStyle;
			resources.ApplyResources(this.ColHelicopters, "ColHelicopters");
			this.ColHelicopters.MaxInputLength = 5;
			this.ColHelicopters.Name = "ColHelicopters";
			this.ColHelicopters.ReadOnly = true;
			this.ColHelicopters.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColHelicopters.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColCarriers
			// 
			carriersStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColCarriers.DefaultCellStyle = carriersStyle;
			resources.ApplyResources(this.ColCarriers, "ColCarriers");
			this.ColCarriers.MaxInputLength = 5;
			this.ColCarriers.Name = "ColCarriers";
			this.ColCarriers.ReadOnly = true;
			this.ColCarriers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColCarriers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColVehicles
			// 
			vehiclesStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColVehicles.DefaultCellStyle = vehiclesStyle;
			resources.ApplyResources(this.ColVehicles, "ColVehicles");
			this.ColVehicles.MaxInputLength = 5;
			this.ColVehicles.Name = "ColVehicles";
			this.ColVehicles.ReadOnly = true;
			this.ColVehicles.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.ColVehicles.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// BookmarksForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Button_Refresh);
			this.Controls.Add(this.Button_Add);
			this.Controls.Add(this.Button_Edit);
			this.Controls.Add(this.Button_Remove);
			this.Controls.Add(this.Button_Join);
			this.Controls.Add(this.DataGrid_Bookmarks);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Name = "BookmarksForm";
			this.Activated += new System.EventHandler(this.target_Activated);
			this.Deactivate += new System.EventHandler(this.target_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HandleFormClosing);
			this.Load += new System.EventHandler(this.FormLoad);
			this.Resize += new System.EventHandler(this.HandleResize);
			((System.ComponentModel.ISupportInitialize)(this.DataGrid_Bookmarks)).EndInit();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.DataGridView DataGrid_Bookmarks;
		private System.Windows.Forms.Button Button_Join;
		private System.Windows.Forms.Button Button_Remove;
		private System.Windows.Forms.Button Button_Edit;
		private System.Windows.Forms.Button Button_Add;
		private System.Windows.Forms.Button Button_Refresh;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColBookmarkName;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColAddress;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColStatus;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColUsers;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColAtc;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColPlanes;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColHelicopters;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColCarriers;
		private System.Windows.Forms.DataGridViewTextBoxColumn ColVehicles;
	}
}
