namespace JoinFS
{
    partial class AircraftForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AircraftForm));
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            this.aircraftGrid = new System.Windows.Forms.DataGridView();
            this.replaceButton = new System.Windows.Forms.Button();
            this.followButton = new System.Windows.Forms.Button();
            this.enterCockpitButton = new System.Windows.Forms.Button();
            this.aircraftFeaturesGrid = new System.Windows.Forms.DataGridView();
            this.copyWeatherButton = new System.Windows.Forms.Button();
            this.showIgnoredAircraft = new System.Windows.Forms.CheckBox();
            this.globalUsersCheckBox = new System.Windows.Forms.CheckBox();
            this.refreshButton = new System.Windows.Forms.Button();
            this.colCallsign = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colOwner = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colModel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colWeather = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colBroadcast = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colRecord = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colSquawk = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCom1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCom2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colRules = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFrom = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBearing = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHeading = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAltitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSpeed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colWind = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colIgnore = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.aircraftGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.aircraftFeaturesGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // aircraftGrid
            // 
            resources.ApplyResources(this.aircraftGrid, "DataGrid_AircraftList");
            this.aircraftGrid.AllowUserToAddRows = false;
            this.aircraftGrid.AllowUserToDeleteRows = false;
            this.aircraftGrid.AllowUserToResizeColumns = false;
            this.aircraftGrid.AllowUserToResizeRows = false;
            this.aircraftGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.aircraftGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.aircraftGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colCallsign,
            this.colOwner,
            this.colModel,
            this.colDistance,
            this.colWeather,
            this.colBroadcast,
            this.colRecord});
            this.aircraftGrid.MultiSelect = false;
            this.aircraftGrid.Name = "DataGrid_AircraftList";
            this.aircraftGrid.ReadOnly = true;
            this.aircraftGrid.RowHeadersVisible = false;
            this.aircraftGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.aircraftGrid.ShowCellToolTips = false;
            this.aircraftGrid.ShowEditingIcon = false;
            this.aircraftGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnAircraftListClick);
            this.aircraftGrid.SelectionChanged += new System.EventHandler(this.OnSelectionChanged);
            // 
            // replaceButton
            // 
            resources.ApplyResources(this.replaceButton, "Button_Substitute");
            this.replaceButton.Name = "Button_Substitute";
            this.replaceButton.UseVisualStyleBackColor = true;
            this.replaceButton.Click += new System.EventHandler(this.OnSubstituteClick);
            // 
            // followButton
            // 
            resources.ApplyResources(this.followButton, "Button_Follow");
            this.followButton.Name = "Button_Follow";
            this.followButton.UseVisualStyleBackColor = true;
            this.followButton.Click += new System.EventHandler(this.OnFollowClick);
            // 
            // enterCockpitButton
            // 
            resources.ApplyResources(this.enterCockpitButton, "Button_EnterCockpit");
            this.enterCockpitButton.Name = "Button_EnterCockpit";
            this.enterCockpitButton.UseVisualStyleBackColor = true;
            this.enterCockpitButton.Click += new System.EventHandler(this.OnEnterCockpitClick);
            // 
            // aircraftFeaturesGrid
            // 
            resources.ApplyResources(this.aircraftFeaturesGrid, "DataGrid_Aircraft");
            this.aircraftFeaturesGrid.AllowUserToAddRows = false;
            this.aircraftFeaturesGrid.AllowUserToDeleteRows = false;
            this.aircraftFeaturesGrid.AllowUserToResizeColumns = false;
            this.aircraftFeaturesGrid.AllowUserToResizeRows = false;
            this.aircraftFeaturesGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.aircraftFeaturesGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.aircraftFeaturesGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSquawk,
            this.colCom1,
            this.colCom2,
            this.colRules,
            this.colFrom,
            this.colTo,
            this.colBearing,
            this.colHeading,
            this.colAltitude,
            this.colSpeed,
            this.colWind,
            this.colIgnore});
            this.aircraftFeaturesGrid.MultiSelect = false;
            this.aircraftFeaturesGrid.Name = "DataGrid_Aircraft";
            this.aircraftFeaturesGrid.ReadOnly = true;
            this.aircraftFeaturesGrid.RowHeadersVisible = false;
            this.aircraftFeaturesGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.aircraftFeaturesGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnCellContentClick);
            // 
            // copyWeatherButton
            // 
            resources.ApplyResources(this.copyWeatherButton, "Button_CopyWeather");
            this.copyWeatherButton.Name = "Button_CopyWeather";
            this.copyWeatherButton.UseVisualStyleBackColor = true;
            this.copyWeatherButton.Click += new System.EventHandler(this.ClickCopyWeather);
            // 
            // showIgnoredAircraft
            // 
            resources.ApplyResources(this.showIgnoredAircraft, "Check_ListIgnoredAircraft");
            this.showIgnoredAircraft.Name = "Check_ListIgnoredAircraft";
            this.showIgnoredAircraft.UseVisualStyleBackColor = true;
            this.showIgnoredAircraft.CheckedChanged += new System.EventHandler(this.OnHideIgnoredCheckChanged);
            // 
            // globalUsersCheckBox
            // 
            resources.ApplyResources(this.globalUsersCheckBox, "Check_GlobalUsers");
            this.globalUsersCheckBox.Name = "Check_GlobalUsers";
            this.globalUsersCheckBox.UseVisualStyleBackColor = true;
            this.globalUsersCheckBox.CheckedChanged += new System.EventHandler(this.CheckGlobalUsersCheckedChange);
            // 
            // refreshButton
            // 
            resources.ApplyResources(this.refreshButton, "Button_Refresh");
            this.refreshButton.Name = "Button_Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.ClickRefreshButton);
            // 
            // colCallsign
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colCallsign.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.colCallsign, "ColCallsign");
            this.colCallsign.Name = "ColCallsign";
            this.colCallsign.ReadOnly = true;
            this.colCallsign.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colCallsign.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colOwner
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.colOwner.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.colOwner, "ColAircraftOwner");
            this.colOwner.Name = "ColAircraftOwner";
            this.colOwner.ReadOnly = true;
            this.colOwner.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colOwner.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colModel
            // 
            resources.ApplyResources(this.colModel, "ColModel");
            this.colModel.Name = "ColModel";
            this.colModel.ReadOnly = true;
            this.colModel.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colModel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colDistance
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.colDistance.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.colDistance, "ColDistance");
            this.colDistance.Name = "ColDistance";
            this.colDistance.ReadOnly = true;
            this.colDistance.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colDistance.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colWeather
            // 
            resources.ApplyResources(this.colWeather, "ColWeather");
            this.colWeather.Name = "ColWeather";
            this.colWeather.ReadOnly = true;
            this.colWeather.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // colBroadcast
            // 
            resources.ApplyResources(this.colBroadcast, "ColBroadcast");
            this.colBroadcast.Name = "ColBroadcast";
            this.colBroadcast.ReadOnly = true;
            this.colBroadcast.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // colRecord
            // 
            resources.ApplyResources(this.colRecord, "ColRecord");
            this.colRecord.Name = "ColRecord";
            this.colRecord.ReadOnly = true;
            this.colRecord.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // colSquawk
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colSquawk.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(this.colSquawk, "ColSquawk");
            this.colSquawk.Name = "ColSquawk";
            this.colSquawk.ReadOnly = true;
            this.colSquawk.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colSquawk.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colCom1
            // 
            resources.ApplyResources(this.colCom1, "ColCom1");
            this.colCom1.Name = "ColCom1";
            this.colCom1.ReadOnly = true;
            this.colCom1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colCom1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colCom2
            // 
            resources.ApplyResources(this.colCom2, "ColCom2");
            this.colCom2.Name = "ColCom2";
            this.colCom2.ReadOnly = true;
            this.colCom2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colCom2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colRules
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colRules.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(this.colRules, "ColRules");
            this.colRules.Name = "ColRules";
            this.colRules.ReadOnly = true;
            this.colRules.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colRules.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colFrom
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colFrom.DefaultCellStyle = dataGridViewCellStyle6;
            resources.ApplyResources(this.colFrom, "ColFrom");
            this.colFrom.Name = "ColFrom";
            this.colFrom.ReadOnly = true;
            this.colFrom.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colFrom.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colTo
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colTo.DefaultCellStyle = dataGridViewCellStyle7;
            resources.ApplyResources(this.colTo, "ColTo");
            this.colTo.Name = "ColTo";
            this.colTo.ReadOnly = true;
            this.colTo.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colTo.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colBearing
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colBearing.DefaultCellStyle = dataGridViewCellStyle8;
            resources.ApplyResources(this.colBearing, "ColBearing");
            this.colBearing.Name = "ColBearing";
            this.colBearing.ReadOnly = true;
            this.colBearing.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colBearing.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colHeading
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colHeading.DefaultCellStyle = dataGridViewCellStyle9;
            resources.ApplyResources(this.colHeading, "ColHeading");
            this.colHeading.Name = "ColHeading";
            this.colHeading.ReadOnly = true;
            this.colHeading.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colHeading.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colAltitude
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colAltitude.DefaultCellStyle = dataGridViewCellStyle10;
            resources.ApplyResources(this.colAltitude, "ColAltitude");
            this.colAltitude.Name = "ColAltitude";
            this.colAltitude.ReadOnly = true;
            this.colAltitude.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colAltitude.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colSpeed
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.colSpeed.DefaultCellStyle = dataGridViewCellStyle11;
            resources.ApplyResources(this.colSpeed, "ColSpeed");
            this.colSpeed.Name = "ColSpeed";
            this.colSpeed.ReadOnly = true;
            this.colSpeed.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colSpeed.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colWind
            // 
            resources.ApplyResources(this.colWind, "ColWind");
            this.colWind.Name = "ColWind";
            this.colWind.ReadOnly = true;
            this.colWind.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.colWind.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colIgnore
            // 
            resources.ApplyResources(this.colIgnore, "ColIgnore");
            this.colIgnore.Name = "ColIgnore";
            this.colIgnore.ReadOnly = true;
            this.colIgnore.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // AircraftForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.globalUsersCheckBox);
            this.Controls.Add(this.showIgnoredAircraft);
            this.Controls.Add(this.copyWeatherButton);
            this.Controls.Add(this.aircraftFeaturesGrid);
            this.Controls.Add(this.enterCockpitButton);
            this.Controls.Add(this.followButton);
            this.Controls.Add(this.replaceButton);
            this.Controls.Add(this.aircraftGrid);
            this.KeyPreview = true;
            this.Name = "AircraftForm";
            this.Activated += new System.EventHandler(this.OnActivate);
            this.Deactivate += new System.EventHandler(this.OnDeactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Resize += new System.EventHandler(this.OnResize);
            ((System.ComponentModel.ISupportInitialize)(this.aircraftGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.aircraftFeaturesGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.DataGridView aircraftGrid;
        private System.Windows.Forms.Button replaceButton;
        private System.Windows.Forms.Button followButton;
        private System.Windows.Forms.Button enterCockpitButton;
        private System.Windows.Forms.DataGridView aircraftFeaturesGrid;
        private System.Windows.Forms.Button copyWeatherButton;
        private System.Windows.Forms.CheckBox showIgnoredAircraft;
        private System.Windows.Forms.CheckBox globalUsersCheckBox;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCallsign;
        private System.Windows.Forms.DataGridViewTextBoxColumn colOwner;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDistance;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colWeather;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colBroadcast;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colRecord;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSquawk;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCom1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colCom2;
        private System.Windows.Forms.DataGridViewTextBoxColumn colRules;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFrom;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBearing;
        private System.Windows.Forms.DataGridViewTextBoxColumn colHeading;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAltitude;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpeed;
        private System.Windows.Forms.DataGridViewTextBoxColumn colWind;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colIgnore;
    }
}
