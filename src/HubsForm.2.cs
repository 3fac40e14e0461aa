/*
 * Builds the hubs window's controls: an upper read-only hub list with one selectable full row at a
 * time, a lower one-row details grid, Join, Map and Refresh buttons, and two filter check boxes.
 * Text, sizes and positions come from the form's resources, and each control event is wired to a
 * handler in the form's other part.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
	partial class HubsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HubsForm));
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle10 = new DataGridViewCellStyle();
			DataGrid_HubList = new System.Windows.Forms.DataGridView();
			ColHubName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColUsers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColAtc = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColPlanes = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColHelicopters = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColCarriers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColVehicles = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColEvent = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Button_Join = new System.Windows.Forms.Button();
			DataGrid_Hub = new System.Windows.Forms.DataGridView();
			Check_ListIgnoredHubs = new System.Windows.Forms.CheckBox();
			Button_ViewMap = new System.Windows.Forms.Button();
			Button_Refresh = new System.Windows.Forms.Button();
			Check_ListOfflineHubs = new System.Windows.Forms.CheckBox();
			ColBookmark = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			ColIgnore = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			ColVoIP = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColAbout = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(DataGrid_HubList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(DataGrid_Hub)).BeginInit();
			SuspendLayout();
			// 
			// DataGrid_HubList
			// 
			resources.ApplyResources(DataGrid_HubList, "DataGrid_HubList");
			DataGrid_HubList.AllowUserToAddRows = false;
			DataGrid_HubList.AllowUserToDeleteRows = false;
			DataGrid_HubList.AllowUserToResizeColumns = false;
			DataGrid_HubList.AllowUserToResizeRows = false;
			DataGrid_HubList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			DataGrid_HubList.CausesValidation = false;
			DataGrid_HubList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			DataGrid_HubList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            ColHubName,
            ColStatus,
            ColUsers,
            ColAtc,
            ColPlanes,
            ColHelicopters,
            ColCarriers,
            ColVehicles,
            ColEvent});
			DataGrid_HubList.MultiSelect = false;
			DataGrid_HubList.Name = "DataGrid_HubList";
			DataGrid_HubList.ReadOnly = true;
			DataGrid_HubList.RowHeadersVisible = false;
			DataGrid_HubList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			DataGrid_HubList.ShowCellErrors = false;
			DataGrid_HubList.ShowCellToolTips = false;
			DataGrid_HubList.ShowEditingIcon = false;
			DataGrid_HubList.ShowRowErrors = false;
			DataGrid_HubList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGrid_HubList_CellClick);
			DataGrid_HubList.SelectionChanged += new System.EventHandler(this.DataGrid_HubList_SelectionChanged);
			// 
			// ColHubName
			// 
			dataGridViewCellStyle1.BackColor = System.Drawing.Color.White;
			ColHubName.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(ColHubName, "ColHubName");
			ColHubName.MaxInputLength = 25;
			ColHubName.Name = "ColHubName";
			ColHubName.ReadOnly = true;
			ColHubName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColHubName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColStatus
			// 
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColStatus.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(ColStatus, "ColStatus");
			ColStatus.MaxInputLength = 10;
			ColStatus.Name = "ColStatus";
			ColStatus.ReadOnly = true;
			ColStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColUsers
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColUsers.DefaultCellStyle = dataGridViewCellStyle3;
			resources.ApplyResources(ColUsers, "ColUsers");
			ColUsers.MaxInputLength = 5;
			ColUsers.Name = "ColUsers";
			ColUsers.ReadOnly = true;
			ColUsers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColUsers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColAtc
			// 
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColAtc.DefaultCellStyle = dataGridViewCellStyle4;
			resources.ApplyResources(ColAtc, "ColAtc");
			ColAtc.Name = "ColAtc";
			ColAtc.ReadOnly = true;
			ColAtc.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColAtc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColPlanes
			// 
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColPlanes.DefaultCellStyle = dataGridViewCellStyle5;
			resources.ApplyResources(ColPlanes, "ColPlanes");
			ColPlanes.MaxInputLength = 5;
			ColPlanes.Name = "ColPlanes";
			ColPlanes.ReadOnly = true;
			ColPlanes.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColPlanes.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColHelicopters
			// 
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColHelicopters.DefaultCellStyle = dataGridViewCellStyle6;
			resources.ApplyResources(ColHelicopters, "ColHelicopters");
			ColHelicopters.MaxInputLength = 5;
			ColHelicopters.Name = "ColHelicopters";
			ColHelicopters.ReadOnly = true;
			ColHelicopters.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColHelicopters.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColCarriers
			// 
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColCarriers.DefaultCellStyle = dataGridViewCellStyle7;
			resources.ApplyResources(ColCarriers, "ColCarriers");
			ColCarriers.MaxInputLength = 5;
			ColCarriers.Name = "ColCarriers";
			ColCarriers.ReadOnly = true;
			ColCarriers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColCarriers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColVehicles
			// 
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColVehicles.DefaultCellStyle = dataGridViewCellStyle8;
			resources.ApplyResources(ColVehicles, "ColVehicles");
			ColVehicles.MaxInputLength = 5;
			ColVehicles.Name = "ColVehicles";
			ColVehicles.ReadOnly = true;
			ColVehicles.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColVehicles.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColEvent
			// 
			resources.ApplyResources(ColEvent, "ColEvent");
			ColEvent.MaxInputLength = 30;
			ColEvent.Name = "ColEvent";
			ColEvent.ReadOnly = true;
			ColEvent.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColEvent.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Button_Join
			// 
			resources.ApplyResources(Button_Join, "Button_Join");
			Button_Join.Name = "Button_Join";
			Button_Join.UseVisualStyleBackColor = true;
			Button_Join.Click += new System.EventHandler(this.Button_Join_Click);
			// 
			// DataGrid_Hub
			// 
			resources.ApplyResources(DataGrid_Hub, "DataGrid_Hub");
			DataGrid_Hub.AllowUserToAddRows = false;
			DataGrid_Hub.AllowUserToDeleteRows = false;
			DataGrid_Hub.AllowUserToResizeColumns = false;
			DataGrid_Hub.AllowUserToResizeRows = false;
			DataGrid_Hub.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			DataGrid_Hub.CausesValidation = false;
			DataGrid_Hub.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			DataGrid_Hub.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            ColBookmark,
            ColIgnore,
            ColVoIP,
            ColAbout});
			DataGrid_Hub.MultiSelect = false;
			DataGrid_Hub.Name = "DataGrid_Hub";
			DataGrid_Hub.ReadOnly = true;
			DataGrid_Hub.RowHeadersVisible = false;
			DataGrid_Hub.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			DataGrid_Hub.ShowCellErrors = false;
			DataGrid_Hub.ShowCellToolTips = false;
			DataGrid_Hub.ShowEditingIcon = false;
			DataGrid_Hub.ShowRowErrors = false;
			DataGrid_Hub.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGrid_Hub_CellClick);
			// 
			// Check_ListIgnoredHubs
			// 
			resources.ApplyResources(Check_ListIgnoredHubs, "Check_ListIgnoredHubs");
			Check_ListIgnoredHubs.Name = "Check_ListIgnoredHubs";
			Check_ListIgnoredHubs.UseVisualStyleBackColor = true;
			Check_ListIgnoredHubs.CheckedChanged += new System.EventHandler(this.Check_ListIgnoredHubs_CheckedChanged);
			// 
			// Button_ViewMap
			// 
			resources.ApplyResources(Button_ViewMap, "Button_ViewMap");
			Button_ViewMap.Name = "Button_ViewMap";
			Button_ViewMap.UseVisualStyleBackColor = true;
			Button_ViewMap.Click += new System.EventHandler(this.Button_ViewMap_Click);
			// 
			// Button_Refresh
			// 
			resources.ApplyResources(Button_Refresh, "Button_Refresh");
			Button_Refresh.BackColor = System.Drawing.SystemColors.ControlLight;
			Button_Refresh.Name = "Button_Refresh";
			Button_Refresh.UseVisualStyleBackColor = false;
			Button_Refresh.Click += new System.EventHandler(this.Button_Refresh_Click);
			// 
			// Check_ListOfflineHubs
			// 
			resources.ApplyResources(Check_ListOfflineHubs, "Check_ListOfflineHubs");
			Check_ListOfflineHubs.Name = "Check_ListOfflineHubs";
			Check_ListOfflineHubs.UseVisualStyleBackColor = true;
			Check_ListOfflineHubs.CheckedChanged += new System.EventHandler(this.Check_ListOfflineHubs_CheckedChanged);
			// 
			// ColBookmark
			// 
			resources.ApplyResources(ColBookmark, "ColBookmark");
			ColBookmark.Name = "ColBookmark";
			ColBookmark.ReadOnly = true;
			ColBookmark.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// ColIgnore
			// 
			resources.ApplyResources(ColIgnore, "ColIgnore");
			ColIgnore.Name = "ColIgnore";
			ColIgnore.ReadOnly = true;
			// 
			// ColVoIP
			// 
			dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			ColVoIP.DefaultCellStyle = dataGridViewCellStyle9;
			resources.ApplyResources(ColVoIP, "ColVoIP");
			ColVoIP.MaxInputLength = 40;
			ColVoIP.Name = "ColVoIP";
			ColVoIP.ReadOnly = true;
			ColVoIP.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColVoIP.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ColAbout
			// 
			dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			ColAbout.DefaultCellStyle = dataGridViewCellStyle10;
			resources.ApplyResources(ColAbout, "ColAbout");
			ColAbout.MaxInputLength = 40;
			ColAbout.Name = "ColAbout";
			ColAbout.ReadOnly = true;
			ColAbout.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColAbout.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// HubsForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(Check_ListOfflineHubs);
			Controls.Add(Button_Refresh);
			Controls.Add(Button_ViewMap);
			Controls.Add(Check_ListIgnoredHubs);
			Controls.Add(DataGrid_Hub);
			Controls.Add(Button_Join);
			Controls.Add(DataGrid_HubList);
			Name = "HubsForm";
			Activated += new System.EventHandler(this.HubsForm_Activated);
			Deactivate += new System.EventHandler(this.HubsForm_Deactivate);
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HubsForm_FormClosing);
			Load += new System.EventHandler(this.HubsForm_Load);
			Resize += new System.EventHandler(this.HubsForm_Resize);
			((System.ComponentModel.ISupportInitialize)(DataGrid_HubList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(DataGrid_Hub)).EndInit();
			ResumeLayout(false);
			PerformLayout();

		}
		/// <summary>
		/// The list columns are added in this order, so code that reads cells by index depends on
		/// it: 0 is name, 1 is status and 8 is event.
		/// </summary>
		private DataGridView DataGrid_HubList;
		private Button Button_Join;
		private DataGridView DataGrid_Hub;
		private CheckBox Check_ListIgnoredHubs;
		private Button Button_ViewMap;
		private Button Button_Refresh;
		private CheckBox Check_ListOfflineHubs;
		private DataGridViewTextBoxColumn ColHubName;
		private DataGridViewTextBoxColumn ColStatus;
		private DataGridViewTextBoxColumn ColUsers;
		private DataGridViewTextBoxColumn ColAtc;
		private DataGridViewTextBoxColumn ColPlanes;
		private DataGridViewTextBoxColumn ColHelicopters;
		private DataGridViewTextBoxColumn ColCarriers;
		private DataGridViewTextBoxColumn ColVehicles;
		private DataGridViewTextBoxColumn ColEvent;
		private DataGridViewCheckBoxColumn ColBookmark;
		private DataGridViewCheckBoxColumn ColIgnore;
		private DataGridViewTextBoxColumn ColVoIP;
		private DataGridViewTextBoxColumn ColAbout;
	}
}
