using System.Windows.Forms;
using System.Drawing;
using System;
using System.ComponentModel;
using System.Collections.Generic;

using JoinFS;
using JoinFS.Resources;

namespace JoinFS
{
    public class AircraftForm : Form
    {
        /// <summary>
        /// Seconds before the list is refreshed again
        /// </summary>
        private const double k_refreshUpdateTimeForced = 30.0;

        /// <summary>
        /// Main program
        /// </summary>
        private Main aircraftControl;

        /// <summary>
        /// Time at which the list needs refreshing
        /// </summary>
        private double refreshExpireTime;

		private object GetActiveElement()
		{
            object user = null;
            if (DataGrid_AircraftList.SelectedRows.Count > 0)
            {
                int index = DataGrid_AircraftList.SelectedRows[0].Index;
                if(index >= 0 && index < userReference.Count)
                {
                    user = userReference[index];
                }
            }
            if(user == null && userReference.Count > 0)
            {
                user = userReference[0];
            }
            return user;
        }

        private List<object> userReference = new List<object>();

        /// <summary>
        /// Space around the aircraft list
        /// </summary>
        private int r_borderHeight = 300;
        private int r_borderWidth = 100;

        /// <summary>
        /// Aircraft collected from nearby hubs
        /// </summary>
        private List<AircraftBase> nearbyAircraft = new List<AircraftBase>();

        /// <summary>
        /// Constructor
        /// </summary>
        public AircraftForm(Main aircraftControl)
        {
            this.aircraftControl = aircraftControl;
            InitializeComponent();
            r_borderHeight = this.Height - DataGrid_AircraftList.Height;
            r_borderWidth = this.Width - DataGrid_AircraftList.Width;
        }

        private void UpdateActiveUser(ReceiverAircraft selaircraft)
        {
            string call = "";
            string distanceString = "-";
            string modelString = "";
            string adsbString = "";
            bool isWeather = false;
            bool isBroadcast = false;
            bool isRecord = false;
            double d;

            Aircraft you;
            Aircraft other;

            lock (aircraftControl)
            {
                you = aircraftControl.simulator.selfUser != null ? aircraftControl.simulator.selfUser.snapshot : null;
                other = selaircraft.snapshot;

                if (you != null && other != null)
                {
                    d = Simulator.GGD(other.latitude, other.longitude, you.latitude, you.longitude);
                    double nm = d * 0.00053995680346;
                    distanceString = nm.ToString("N2");
                }

                modelString = aircraftControl.receive.ModelNames(selaircraft.userID);
                if (!selaircraft.hidden)
                {
                    if(selaircraft.owner == ReceiverAircraft.Owner.recorded)
                    {
                        modelString += " (R)";
                    }
                    else
                    {
                        modelString += " (A)";
                    }
                }

                adsbString = selaircraft.modelName;

                if(selaircraft.matchType == AircraftUpdateTranslation.Type.strict)
                {
                    adsbString += " (S)";
                }
                else if(selaircraft.matchType == AircraftUpdateTranslation.Type.loose)
                {
                    adsbString += " (A)";
                }
                else if (selaircraft.matchType == AircraftUpdateTranslation.Type.Default)
                {
                    adsbString += " (D)";
                }

                call = selaircraft.callsign;

                isWeather = selaircraft == aircraftControl.simulator.weatherAircraft;
                isBroadcast = aircraftControl.simulator.IsBroadcast(selaircraft);
                isRecord = selaircraft.recording;
            }

            DataGrid_AircraftList.Rows.Add(new object[] { call, modelString, adsbString, distanceString + " nm", isWeather, isBroadcast, isRecord });
            userReference.Add(selaircraft);
        }

        private void UpdateActiveUser(AircraftBase ac) {
            string call = "";
            string distanceString = "-";
            string modelString = "";
            string adsbString = "";
            double d;

            Aircraft you;

            lock (aircraftControl)
            {
                you = aircraftControl.simulator.selfUser != null ? aircraftControl.simulator.selfUser.snapshot : null;

                if (you != null)
                {
                    d = Simulator.GGD(ac.latitude * 0.017453292519943295, ac.longitude * 0.017453292519943295, you.latitude, you.longitude);
                    double nm = d * 0.00053995680346;
                    distanceString = nm.ToString("N2");
                }

                modelString = ac.model;
                adsbString = ac.flt;
                call = ac.callsign;
            }

            DataGrid_AircraftList.Rows.Add(new object[] { call, modelString, adsbString, distanceString + " nm", false, false, false });
            userReference.Add(ac);
        }

        /// <summary>
        /// Update the selected information
        /// </summary>
        /// <param name="aircraft"></param>
        public void UpdateSelect(object aircraft)
        {
            DataGrid_Aircraft.Rows.Clear();

            if(aircraft == null)
            {
                return;
            }

            string bearing = "-";
            string heading = "-";
            string altitude = "-";
            string squawk = "-";
            string com1 = "-";
            string com2 = "-";
            string rules = "-";
            string from = "-";
            string to = "-";
            string speed = "";
            string wind = "-";
            bool ignored = false;

            lock (aircraftControl)
            {
                if (aircraft is ReceiverAircraft)
                {
                    ReceiverAircraft ur = aircraft as ReceiverAircraft;
                    Aircraft you = aircraftControl.simulator.selfUser != null ? aircraftControl.simulator.selfUser.snapshot : null;

                    Aircraft other = ur.snapshot;

                    if (other != null)
                    {
                        if (you != null)
                        {
                            double b = Simulator.GGB(you.latitude, you.longitude, other.latitude, other.longitude);

                            b = (b * 57.29577951308232);
                            int buf = (int)b;
                            bearing = buf.ToString("D3");
                        }
                        int ibuf = (int)((other.heading * 180.0) / 3.141592653589793);
                        heading = ibuf.ToString("D3");

                        double feet = other.altitude * 3.2808399200439453;
                        altitude = feet.ToString("N0");
                    }

                    double gs = Math.Sqrt(ur.velocity.x * ur.velocity.x + ur.velocity.z * ur.velocity.z) * 1.9438444925;

                    if (gs > 600.0)
                    {
                        double gsBuf = gs / 667.0;
                        speed = gsBuf.ToString("N2") + " M";
                    }
                    else
                    {
                        speed = gs.ToString("N0") + " kt";
                    }

                    if (ur.owner == ReceiverAircraft.Owner.joinfs)
                    {
                        ignored = aircraftControl.log.IsHashVerified(ur.userID);
                    }
                    else
                    {
                        ignored = aircraftControl.log.HasAircraftBeenRecorded(ur.callsign);
                    }

                    if (ur.inSimulator)
                    {
                        com1 = ur.transponder.com1.ToString("X4");
                        com2 = ur.transponder.com2.ToString("X4");
                        squawk = ur.transponder.squawk.ToString("X4");
                        rules = ur.transponder.rules != 0 ? "IFR" : "VFR";
                        from = ur.transponder.origin;
                        to = ur.transponder.destination;
                    }
                    else
                    {
                        com1 = ur.adsbEmulator.com1.ToString("X4");
                        com2 = ur.adsbEmulator.com2.ToString("X4");
                        squawk = ur.adsbEmulator.squawk.ToString("X4");
                        rules = ur.adsbEmulator.rules != 0 ? "IFR" : "VFR";
                        from = ur.adsbEmulator.origin;
                        to = ur.adsbEmulator.destination;

                    }

                    com1 = com1.Length < 4 ? "" : "1" + com1.Substring(0, 2) + "." + com1.Substring(2, 2);
                    com2 = com2.Length < 4 ? "" : "1" + com2.Substring(0, 2) + "." + com2.Substring(2, 2);

                    wind = ur.wind;
                }
                else
                {
                    AircraftBase ac = aircraft as AircraftBase;
                    Aircraft you = aircraftControl.simulator.selfUser != null ? aircraftControl.simulator.selfUser.snapshot : null;

                    if (you != null)
                    {
                        double b = Simulator.GGB(you.latitude, you.longitude, ac.latitude * 0.017453292519943295, ac.longitude * 0.017453292519943295);
                        b = (b * 57.29577951308232);
                        int buf = (int)b;
                        bearing = buf.ToString("D3");
                    }
                    heading = ac.heading.ToString("D3");
                    altitude = ac.altitude.ToString("N0");

                    if (ac.speed > 600.0)
                    {
                        double gsBuf = ac.speed / 667.0;
                        speed = gsBuf.ToString("N2") + " M";
                    }
                    else
                    {
                        speed = ac.speed.ToString("N0") + " kt";
                    }

                    com1 = "2280";
                    com2 = "2280";
                    squawk = ac.squawk.ToString("X4");
                    rules = ac.rules ? "IFR" : "VFR";
                    from = ac.origin;
                    to = ac.destination;

                    com1 = com1.Length < 4 ? "" : "1" + com1.Substring(0, 2) + "." + com1.Substring(2, 2);
                    com2 = com2.Length < 4 ? "" : "1" + com2.Substring(0, 2) + "." + com2.Substring(2, 2);
                }
            }

            DataGrid_Aircraft.Rows.Add(new object[] { squawk, com1, com2, rules, from, to,
            bearing, heading, altitude + " ft", speed, wind, ignored });
            DataGrid_Aircraft.ClearSelection();
        }

        /// <summary>
        /// Update the device with the latest aircraft
        /// </summary>
        public void UpdateFromSimulator()
        {
            // Remember the position
            var refObject = GetActiveElement();

            // Clear the contents
            DataGrid_AircraftList.Rows.Clear();
            userReference.Clear();

            // Get a snapshot of all the users
            User[] users;
            lock (aircraftControl)
            {
                users = aircraftControl.simulator.receiverUsers.ToArray();
            }

            // Add all aircraft
            foreach (User user in users)
            {
                if (user.owner == ReceiverAircraft.Owner.user)
                {
                    // Add self
                    UpdateActiveUser(user as ReceiverAircraft);
                }
            }
            // Add all network users
            foreach (User user in users)
            {
                if (user is ReceiverAircraft && user.owner == ReceiverAircraft.Owner.joinfs)
                {
                    bool hasBeenRecorded = false;
                    lock (aircraftControl)
                    {
                        hasBeenRecorded = aircraftControl.log.IsHashVerified(user.userID);
                    }
                    // Show it if ignored aircraft are listed, or this one is not ignored
                    if (checkIgnore.CheckState == CheckState.Checked || !hasBeenRecorded)
                    {
                        UpdateActiveUser(user as ReceiverAircraft);
                    }
                }
            }

            // Add all recorded aircraft
            foreach (User user in users)
            {
                if (user is ReceiverAircraft && user.owner == ReceiverAircraft.Owner.recorded)
                {
                    UpdateActiveUser(user as ReceiverAircraft);
                }
            }

            // Add network aircraft
            foreach (User user in users)
            {
                if (user is ReceiverAircraft && user.owner == ReceiverAircraft.Owner.network)
                {
                    bool hasBeenRecorded = false;
                    lock (aircraftControl)
                    {
                        hasBeenRecorded = aircraftControl.log.HasAircraftBeenRecorded((user as ReceiverAircraft).callsign);
                    }
                    // Show it if ignored aircraft are listed, or this one is not ignored
                    if (checkIgnore.CheckState == CheckState.Checked || !hasBeenRecorded)
                    {
                        UpdateActiveUser(user as ReceiverAircraft);
                    }
                }
            }

            // If we have nearby, add nearby
            if (checkNearbyUsers.Checked)
            {
                lock (aircraftControl)
                {
                    foreach (AircraftTranslation t in aircraftControl.receive.nearba)
                    {
                        if (!t.identifier.Equals(aircraftControl.receive.selfBeacon))
                        {
                            foreach (AircraftBase ac in t.aircraft)
                            {
                                nearbyAircraft.Add(ac);
                            }
                        }
                    }
                }

                foreach (AircraftBase ac in nearbyAircraft)
                {
                    UpdateActiveUser(ac);
                }
                nearbyAircraft.Clear();
            }

            // Colour the distance cells and restore the selection
            for (int index = 0; index < userReference.Count && index < DataGrid_AircraftList.Rows.Count; index++)
            {
                object user = userReference[index];
                if (user is ReceiverAircraft)
                {
                    if (user != null && (user as ReceiverAircraft).controlUse)
                    {
                        DataGrid_AircraftList.Rows[index].Cells[3].Style.BackColor = Color.Lime;
                        DataGrid_AircraftList.Rows[index].Cells[3].Style.ForeColor = SystemColors.ControlText;
                    }
                    else if (user != null && (user as ReceiverAircraft).tug)
                    {
                        DataGrid_AircraftList.Rows[index].Cells[3].Style.BackColor = Color.Red;
                        DataGrid_AircraftList.Rows[index].Cells[3].Style.ForeColor = SystemColors.HighlightText;
                    }
                    else
                    {
                        DataGrid_AircraftList.Rows[index].Cells[3].Style.BackColor = Color.DarkOrange;
                        DataGrid_AircraftList.Rows[index].Cells[3].Style.ForeColor = SystemColors.HighlightText;
                    }
                }

                if (userReference[index] == refObject)
                {
                    DataGrid_AircraftList.Rows[index].Selected = true;
                }
            }

            this.UpdateSelect(GetActiveElement());

            UpdateEnterCockpitState();

            // Reset refresh critera
            button_Refresh.BackColor = SystemColors.ControlLight;
            refreshExpireTime = aircraftControl.simulationTime + k_refreshUpdateTimeForced;
        }

        private void UpdateEnterCockpitState()
        {
            bool substituteEnabled = false;
            bool followEnabled = false;
            bool enterCockpitEnabled = false;
            bool copyWeatherEnabled = false;
            string enterCockpitText = Strings.EnterCockpit;

            if (aircraftControl.simulator.handoff != null) {
                enterCockpitText = @"Leave Cockpit";
                enterCockpitEnabled = true;
            }
            object user = GetActiveElement();
            if (user != null && user is ReceiverAircraft)
            {
                if ((user as ReceiverAircraft).inSimulator)
                {
                    substituteEnabled = true;
                }
                if (aircraftControl.simulator.simconnect != null && aircraftControl.simulator.handoff == null)
                {
                    if ((user as ReceiverAircraft).owner == ReceiverAircraft.Owner.joinfs && (user as ReceiverAircraft).weather.Length > 0)
                    {
                        copyWeatherEnabled = true;
                    }
                    if ((user as ReceiverAircraft).owner != ReceiverAircraft.Owner.user)
                    {
                        followEnabled = true;
                        enterCockpitEnabled = true;
                    }
                }
            }

            if (button_Substitute.Enabled != substituteEnabled)
            {
                button_Substitute.Enabled = substituteEnabled;
            }
            if (button_Follow.Enabled != followEnabled)
            {
                button_Follow.Enabled = followEnabled;
            }

            if (button_EnterCockpit.Enabled != enterCockpitEnabled)
            {
                button_EnterCockpit.Enabled = enterCockpitEnabled;
            }

            if (button_CopyWeather.Enabled != copyWeatherEnabled)
            {
                button_CopyWeather.Enabled = copyWeatherEnabled;
            }

            if (!button_EnterCockpit.Text.Equals(enterCockpitText))
            {
                button_EnterCockpit.Text = enterCockpitText;
            }

            if (checkNearbyUsers.Checked)
            {
                aircraftControl.receive.RequestOperationsNearby();
            }
        }

        /// <summary>
        /// Refresh call
        /// </summary>
        public void CheckRefresh()
        {
            // Update the aircraft list if we are in auto
            // Drop back to the button thing after
            if (aircraftControl.simulationTime > refreshExpireTime)
            {

                if (Settings.ReadInt32("AutoRefresh", 0) == 1)
                {
                    UpdateFromSimulator();
                }
                else
                {
                    // Make sure it is visable
                    if (button_Refresh.BackColor != Color.Yellow)
                    {
                        button_Refresh.BackColor = Color.Yellow;
                    }
                }
            }
        }

        /// <summary>
        /// Restore the location of the form
        /// </summary>
        void OnFormLoad(Object sender, EventArgs e)
        {

            // Restore the location of the form last time
            int lastX = Settings.ReadInt32("AircraftFormX", -1);
            int lastY = Settings.ReadInt32("AircraftFormY", -1);
            int lastW = Settings.ReadInt32("AircraftFormW", this.Width);
            int lastH = Settings.ReadInt32("AircraftFormH", this.Height);
            if (lastX != -1 || lastY != -1)
            {
                bool offScreen = true;
                foreach (Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(lastX, lastY, lastW, lastH)))
                    {
                        offScreen = false;
                    }
                }
                if (offScreen)
                {
                    this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                    this.Location = new System.Drawing.Point(lastX, lastY);

                    this.Width = lastW;
                    this.Height = lastH;

                }
            }
            checkNearbyUsers.CheckState = Settings.ReadInt32("IncludeGlobalAircraft", 0) == 1 ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Save the form location and hide instead of closing
        /// </summary>
        void OnFormClosing(Object sender, FormClosingEventArgs e)
        {
            // Remember the form locatio
            Settings.WriteInt32("AircraftFormX", this.Location.X);
            Settings.WriteInt32("AircraftFormY", this.Location.Y);
            Settings.WriteInt32("AircraftFormW", this.Width);
            Settings.WriteInt32("AircraftFormH", this.Height);

            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        /// <summary>
        /// Cell has been clicked
        /// </summary>
        void OnSelectedGrid(Object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < userReference.Count)
            {
                switch (e.ColumnIndex)
                {
                    // Weather column clicked
                    case (4):
                        if (userReference[e.RowIndex] is AircraftBase || (userReference[e.RowIndex] as ReceiverAircraft).owner != ReceiverAircraft.Owner.joinfs)
                        {
                            MessageBox.Show(@"You can only get weather observations from an aircraft on the network.", @"JoinFS: Aircraft");
                            return;
                        }

                        // Toggle the weather selection
                        lock (aircraftControl)
                        {
                            if (aircraftControl.simulator.weatherAircraft == userReference[e.RowIndex])
                            {
                                aircraftControl.simulator.SetWeatherAircraft(null);
                            }
                            else
                            {
                                aircraftControl.simulator.SetWeatherAircraft(userReference[e.RowIndex] as ReceiverAircraft);
                            }
                        }

                        // Redraw the list
                        UpdateFromSimulator();
                        break;
                    // Broadcast column clicked
                    case (5):
                        if (userReference[e.RowIndex] is AircraftBase || (userReference[e.RowIndex] as ReceiverAircraft).owner == ReceiverAircraft.Owner.joinfs)
                        {
                            MessageBox.Show(@"You can not broadcast aircraft that are already present on the network.", @"JoinFS: Aircraft");
                            return;
                        }

                        // Show a broadcast form
                        ReceiverAircraft receiverAircraft = userReference[e.RowIndex] as ReceiverAircraft;
                        BroadcastForm broadcastForm;
                        lock (aircraftControl)
                        {
                            broadcastForm = new BroadcastForm(receiverAircraft.objectId, false, receiverAircraft.title, aircraftControl.log.IsAircraftDisabled(receiverAircraft.objectId), Settings.ReadInt32("BroadcastTacpack", 0) == 1);
                        }
                        DialogResult broadcastResult = broadcastForm.ShowDialog();
                        lock (aircraftControl)
                        {
                            if (broadcastResult == DialogResult.OK)
                            {
                                receiverAircraft.title = broadcastForm.tail;
                                if (broadcastForm.disable)
                                {
                                    aircraftControl.log.DisableAircraft(receiverAircraft.objectId);
                                }
                                else
                                {
                                    aircraftControl.log.EnableAircraft(receiverAircraft.objectId);
                                }
                                Settings.WriteInt32("BroadcastTacpack", broadcastForm.tacpack ? 1 : 0);
                            }
                        }
                        // Redraw the list
                        UpdateFromSimulator();
                        break;
                    // Record Column clicked
                    case (6):
                        if (userReference[e.RowIndex] is AircraftBase)
                        {
                            MessageBox.Show(@"You can not record an aircraft that is from a different hub.", @"JoinFS: Aircraft");
                            return;
                        }

                        ReceiverAircraft ur = userReference[e.RowIndex] as ReceiverAircraft;

                        if (ur.owner == ReceiverAircraft.Owner.recorded)
                        {
                            MessageBox.Show(@"You can not record an aircraft that is being played by the recorder.", @"JoinFS: Aircraft");
                            return;
                        }

                        // Toggle the record property
                        lock (aircraftControl)
                        {
                            ur.recording = !ur.recording;
                        }
                        // Redraw the list
                        UpdateFromSimulator();
                        break;
                }
            }
        }

        /// <summary>
        /// Refresh button has been hit
        /// </summary>
        void OnClickRefresh(Object sender, EventArgs e)
        {
            UpdateFromSimulator();
        }

        /// <summary>
        /// Substitute button pressed
        /// </summary>
        void OnClickTug(Object sender, EventArgs e)
        {
            object user = GetActiveElement();
            if (user != null && user is ReceiverAircraft && (user as ReceiverAircraft).inSimulator)
            {
                bool ret = false;
                lock (aircraftControl)
                {
                    ret = aircraftControl.substitute.SnapAircraft((user as ReceiverAircraft).objectId, (user as ReceiverAircraft).position);
                }
                if (ret)
                {
                    UpdateFromSimulator();
                }
            }
        }

        /// <summary>
        /// Follow one
        /// </summary>
        void OnClickFollow(Object sender, EventArgs e)
        {
            object user = GetActiveElement();
            if (user != null && user is ReceiverAircraft)
            {
                lock (aircraftControl)
                {
                    aircraftControl.simulator.doFollow((user as ReceiverAircraft));
                }
            }
        }

        /// <summary>
        /// Selection in the aircraft list has changed
        /// </summary>
        void OnUpdateSelection(Object sender, EventArgs e)
        {
            UpdateSelect(GetActiveElement());
            UpdateEnterCockpitState();
        }

        /// <summary>
        /// Enter cockpit button pressed
        /// </summary>
		void OnClickEnterCockpit(Object sender, EventArgs e)
        {
            if (aircraftControl.simulator.handoff != null)
            {
                lock (aircraftControl)
                {
                    aircraftControl.simulator.CompleteHandoff();
                }
                UpdateFromSimulator();
                return;
            }
            object user = GetActiveElement();
            if (user != null && user is ReceiverAircraft)
            {
                if ((user as ReceiverAircraft).owner == ReceiverAircraft.Owner.joinfs && !(user as ReceiverAircraft).permissive)
                {
                    MessageBox.Show(@"The owner of the aircraft has not given permission for you to enter.", @"JoinFS: Aircraft");
                    return;
                }
                if ((user as ReceiverAircraft).owner != ReceiverAircraft.Owner.user)
                {
                    bool ret = false;
                    // Switch the users with the selected one
                    lock (aircraftControl)
                    {
                        ret = aircraftControl.simulator.SwitchAircraft(user as ReceiverAircraft);
                    }
                    if (ret)
                    {
                        UpdateFromSimulator();
                    }
                }
            }
        }

        /// <summary>
        /// Handle resizing the form
        /// </summary>
        void OnFormResize(Object sender, System.EventArgs e)
        {
            this.DataGrid_Aircraft.Width = this.Width - r_borderWidth;
            this.DataGrid_AircraftList.Height = this.Height - r_borderHeight;
            this.DataGrid_AircraftList.Width = this.Width - r_borderWidth;
        }

        /// <summary>
        /// Copy weather
        /// </summary>
        void OnClickCopyWeather(Object sender, EventArgs e)
        {
            object user = GetActiveElement();
            if (user != null && user is ReceiverAircraft)
            {
                lock (aircraftControl)
                {
                    aircraftControl.simulator.CopyWeather((user as ReceiverAircraft).weather);
                }
            }
        }

        /// <summary>
        /// Called when the user changes the aircraft list
        /// </summary>
        void OnRestoreList(Object sender, EventArgs e)
        {
            UpdateFromSimulator();
        }

        /// <summary>
        /// Ignore user stuffs
        /// </summary>
        void OnIgnoreSelection(Object sender, DataGridViewCellEventArgs e)
        {
            object aircraft = GetActiveElement();
            if (aircraft != null && aircraft is ReceiverAircraft && e.RowIndex >= 0)
            {
                switch (e.ColumnIndex)
                {
                    case (11):
                        switch ((aircraft as ReceiverAircraft).owner)
                        {
                            case ReceiverAircraft.Owner.user:
                                MessageBox.Show(@"You can not ignore yourself.", @"JoinFS: Aircraft");
                                return;
                            case ReceiverAircraft.Owner.recorded:
                                MessageBox.Show(@"You can not ignore recorded aircraft.", @"JoinFS: Aircraft");
                                return;
                            case ReceiverAircraft.Owner.joinfs:
                                UInt16 ignoreName = (aircraft as ReceiverAircraft).userID;
                                lock (aircraftControl)
                                {
                                    if (aircraftControl.log.IsHashVerified(ignoreName))
                                    {
                                        aircraftControl.log.RemoveVerifiedHash(ignoreName);
                                    }
                                    else
                                    {
                                        aircraftControl.log.AddVerifiedHash(ignoreName);
                                    }
                                }
                                UpdateFromSimulator();
                                break;
                            case ReceiverAircraft.Owner.network:
                                lock (aircraftControl)
                                {
                                    if (aircraftControl.log.HasAircraftBeenRecorded((aircraft as ReceiverAircraft).callsign))
                                    {
                                        aircraftControl.log.RemoveRecordedAircraft((aircraft as ReceiverAircraft).callsign);
                                    }
                                    else
                                    {
                                        aircraftControl.log.SetRecordedAircraft((aircraft as ReceiverAircraft).callsign);
                                    }
                                }
                                UpdateFromSimulator();
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called when form has been activated
        /// </summary>
        void OnActivated(Object sender, EventArgs e)
        {
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        /// <summary>
        /// Called when the form looses focus
        /// </summary>
        void OnDeactivate(Object sender, EventArgs e)
        {
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        /// <summary>
        /// Called when the check box is clicked
        /// </summary>
        void OnCheckClicked(Object sender, EventArgs e)
        {
            // Save the state
            Settings.WriteInt32("IncludeGlobalAircraft", this.checkNearbyUsers.CheckState == CheckState.Checked ? 1 : 0);

            // Redraw now
            UpdateFromSimulator();
        }

        /// <summary>
        /// Called when we need to clean up
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initilize the component
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AircraftForm));
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle10 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle11 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle12 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle13 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle14 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle15 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle16 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle17 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle18 = new DataGridViewCellStyle();
            DataGrid_AircraftList = new System.Windows.Forms.DataGridView();
            Col_Callsign = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_AircraftOwner = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_AircraftModel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_AircraftDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_AircraftWeather = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            Col_AircraftBroadcast = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            Col_AircraftRecord = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            button_Substitute = new System.Windows.Forms.Button();
            button_Follow = new System.Windows.Forms.Button();
            button_EnterCockpit = new System.Windows.Forms.Button();
            DataGrid_Aircraft = new System.Windows.Forms.DataGridView();
            button_CopyWeather = new System.Windows.Forms.Button();
            checkIgnore = new System.Windows.Forms.CheckBox();
            checkNearbyUsers = new System.Windows.Forms.CheckBox();
            button_Refresh = new System.Windows.Forms.Button();
            Col_Squawk = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Com1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Com2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Rules = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_From = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_To = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Bearing = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Heading = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Altitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Speed = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Wind = new System.Windows.Forms.DataGridViewTextBoxColumn();
            Col_Ignore = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            ((System.ComponentModel.ISupportInitialize)DataGrid_AircraftList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)DataGrid_Aircraft).BeginInit();
            SuspendLayout();
            // 
            // DataGrid_AircraftList
            // 
            resources.ApplyResources(DataGrid_AircraftList, @"DataGrid_AircraftList");
            DataGrid_AircraftList.AllowUserToAddRows = false;
            DataGrid_AircraftList.AllowUserToDeleteRows = false;
            DataGrid_AircraftList.AllowUserToResizeColumns = false;
            DataGrid_AircraftList.AllowUserToResizeRows = false;
            DataGrid_AircraftList.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            DataGrid_AircraftList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGrid_AircraftList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            Col_Callsign,
            Col_AircraftOwner,
            Col_AircraftModel,
            Col_AircraftDistance,
            Col_AircraftWeather,
            Col_AircraftBroadcast,
            Col_AircraftRecord});
            DataGrid_AircraftList.MultiSelect = false;
            DataGrid_AircraftList.Name = @"DataGrid_AircraftList";
            DataGrid_AircraftList.ReadOnly = true;
            DataGrid_AircraftList.RowHeadersVisible = false;
            DataGrid_AircraftList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            DataGrid_AircraftList.ShowCellToolTips = false;
            DataGrid_AircraftList.ShowEditingIcon = false;
            DataGrid_AircraftList.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnSelectedGrid);
            DataGrid_AircraftList.SelectionChanged += new System.EventHandler(this.OnUpdateSelection);
            // 
            // Col_Callsign
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Callsign.DefaultCellStyle = dataGridViewCellStyle8;
            resources.ApplyResources(Col_Callsign, @"ColCallsign");
            Col_Callsign.Name = @"ColCallsign";
            Col_Callsign.ReadOnly = true;
            Col_Callsign.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Callsign.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_AircraftOwner
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            Col_AircraftOwner.DefaultCellStyle = dataGridViewCellStyle9;
            resources.ApplyResources(Col_AircraftOwner, @"ColAircraftOwner");
            Col_AircraftOwner.Name = @"ColAircraftOwner";
            Col_AircraftOwner.ReadOnly = true;
            Col_AircraftOwner.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_AircraftOwner.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_AircraftModel
            // 
            resources.ApplyResources(Col_AircraftModel, @"ColModel");
            Col_AircraftModel.Name = @"ColModel";
            Col_AircraftModel.ReadOnly = true;
            Col_AircraftModel.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_AircraftModel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_AircraftDistance
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            Col_AircraftDistance.DefaultCellStyle = dataGridViewCellStyle10;
            resources.ApplyResources(Col_AircraftDistance, @"ColDistance");
            Col_AircraftDistance.Name = @"ColDistance";
            Col_AircraftDistance.ReadOnly = true;
            Col_AircraftDistance.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_AircraftDistance.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_AircraftWeather
            // 
            resources.ApplyResources(Col_AircraftWeather, @"ColWeather");
            Col_AircraftWeather.Name = @"ColWeather";
            Col_AircraftWeather.ReadOnly = true;
            Col_AircraftWeather.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Col_AircraftBroadcast
            // 
            resources.ApplyResources(Col_AircraftBroadcast, @"ColBroadcast");
            Col_AircraftBroadcast.Name = @"ColBroadcast";
            Col_AircraftBroadcast.ReadOnly = true;
            Col_AircraftBroadcast.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Col_AircraftRecord
            // 
            resources.ApplyResources(Col_AircraftRecord, @"ColRecord");
            Col_AircraftRecord.Name = @"ColRecord";
            Col_AircraftRecord.ReadOnly = true;
            Col_AircraftRecord.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // button_Substitute
            // 
            resources.ApplyResources(button_Substitute, @"Button_Substitute");
            button_Substitute.Name = @"Button_Substitute";
            button_Substitute.UseVisualStyleBackColor = true;
            button_Substitute.Click += new System.EventHandler(this.OnClickTug);
            // 
            // button_Follow
            // 
            resources.ApplyResources(button_Follow, @"Button_Follow");
            button_Follow.Name = @"Button_Follow";
            button_Follow.UseVisualStyleBackColor = true;
            button_Follow.Click += new System.EventHandler(this.OnClickFollow);
            // 
            // button_EnterCockpit
            // 
            resources.ApplyResources(button_EnterCockpit, @"Button_EnterCockpit");
            button_EnterCockpit.Name = @"Button_EnterCockpit";
            button_EnterCockpit.UseVisualStyleBackColor = true;
            button_EnterCockpit.Click += new System.EventHandler(this.OnClickEnterCockpit);
            // 
            // DataGrid_Aircraft
            // 
            resources.ApplyResources(DataGrid_Aircraft, @"DataGrid_Aircraft");
            DataGrid_Aircraft.AllowUserToAddRows = false;
            DataGrid_Aircraft.AllowUserToDeleteRows = false;
            DataGrid_Aircraft.AllowUserToResizeColumns = false;
            DataGrid_Aircraft.AllowUserToResizeRows = false;
            DataGrid_Aircraft.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            DataGrid_Aircraft.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            DataGrid_Aircraft.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            Col_Squawk,
            Col_Com1,
            Col_Com2,
            Col_Rules,
            Col_From,
            Col_To,
            Col_Bearing,
            Col_Heading,
            Col_Altitude,
            Col_Speed,
            Col_Wind,
            Col_Ignore});
            DataGrid_Aircraft.MultiSelect = false;
            DataGrid_Aircraft.Name = @"DataGrid_Aircraft";
            DataGrid_Aircraft.ReadOnly = true;
            DataGrid_Aircraft.RowHeadersVisible = false;
            DataGrid_Aircraft.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            DataGrid_Aircraft.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnIgnoreSelection);
            // 
            // button_CopyWeather
            // 
            resources.ApplyResources(button_CopyWeather, @"Button_CopyWeather");
            button_CopyWeather.Name = @"Button_CopyWeather";
            button_CopyWeather.UseVisualStyleBackColor = true;
            button_CopyWeather.Click += new System.EventHandler(this.OnClickCopyWeather);
            // 
            // checkIgnore
            // 
            resources.ApplyResources(checkIgnore, @"Check_ListIgnoredAircraft");
            checkIgnore.Name = @"Check_ListIgnoredAircraft";
            checkIgnore.UseVisualStyleBackColor = true;
            checkIgnore.CheckedChanged += new System.EventHandler(this.OnRestoreList);
            // 
            // checkNearbyUsers
            // 
            resources.ApplyResources(checkNearbyUsers, @"Check_GlobalUsers");
            checkNearbyUsers.Name = @"Check_GlobalUsers";
            checkNearbyUsers.UseVisualStyleBackColor = true;
            checkNearbyUsers.CheckedChanged += new System.EventHandler(this.OnCheckClicked);
            // 
            // button_Refresh
            // 
            resources.ApplyResources(button_Refresh, @"Button_Refresh");
            button_Refresh.Name = @"Button_Refresh";
            button_Refresh.UseVisualStyleBackColor = true;
            button_Refresh.Click += new System.EventHandler(this.OnClickRefresh);
            // 
            // Col_Squawk
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Squawk.DefaultCellStyle = dataGridViewCellStyle11;
            resources.ApplyResources(Col_Squawk, @"ColSquawk");
            Col_Squawk.Name = @"ColSquawk";
            Col_Squawk.ReadOnly = true;
            Col_Squawk.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Squawk.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Com1
            // 
            resources.ApplyResources(Col_Com1, @"ColCom1");
            Col_Com1.Name = @"ColCom1";
            Col_Com1.ReadOnly = true;
            Col_Com1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Com1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Com2
            // 
            resources.ApplyResources(Col_Com2, @"ColCom2");
            Col_Com2.Name = @"ColCom2";
            Col_Com2.ReadOnly = true;
            Col_Com2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Com2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Rules
            // 
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Rules.DefaultCellStyle = dataGridViewCellStyle12;
            resources.ApplyResources(Col_Rules, @"ColRules");
            Col_Rules.Name = @"ColRules";
            Col_Rules.ReadOnly = true;
            Col_Rules.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Rules.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_From
            // 
            dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_From.DefaultCellStyle = dataGridViewCellStyle13;
            resources.ApplyResources(Col_From, @"ColFrom");
            Col_From.Name = @"ColFrom";
            Col_From.ReadOnly = true;
            Col_From.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_From.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_To
            // 
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_To.DefaultCellStyle = dataGridViewCellStyle14;
            resources.ApplyResources(Col_To, @"ColTo");
            Col_To.Name = @"ColTo";
            Col_To.ReadOnly = true;
            Col_To.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_To.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Bearing
            // 
            dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Bearing.DefaultCellStyle = dataGridViewCellStyle15;
            resources.ApplyResources(Col_Bearing, @"ColBearing");
            Col_Bearing.Name = @"ColBearing";
            Col_Bearing.ReadOnly = true;
            Col_Bearing.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Bearing.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Heading
            // 
            dataGridViewCellStyle16.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Heading.DefaultCellStyle = dataGridViewCellStyle16;
            resources.ApplyResources(Col_Heading, @"ColHeading");
            Col_Heading.Name = @"ColHeading";
            Col_Heading.ReadOnly = true;
            Col_Heading.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Heading.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Altitude
            // 
            dataGridViewCellStyle17.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Altitude.DefaultCellStyle = dataGridViewCellStyle17;
            resources.ApplyResources(Col_Altitude, @"ColAltitude");
            Col_Altitude.Name = @"ColAltitude";
            Col_Altitude.ReadOnly = true;
            Col_Altitude.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Altitude.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Speed
            // 
            dataGridViewCellStyle18.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            Col_Speed.DefaultCellStyle = dataGridViewCellStyle18;
            resources.ApplyResources(Col_Speed, @"ColSpeed");
            Col_Speed.Name = @"ColSpeed";
            Col_Speed.ReadOnly = true;
            Col_Speed.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Speed.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Wind
            // 
            resources.ApplyResources(Col_Wind, @"ColWind");
            Col_Wind.Name = @"ColWind";
            Col_Wind.ReadOnly = true;
            Col_Wind.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            Col_Wind.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Col_Ignore
            // 
            resources.ApplyResources(Col_Ignore, @"ColIgnore");
            Col_Ignore.Name = @"ColIgnore";
            Col_Ignore.ReadOnly = true;
            Col_Ignore.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // AircraftForm
            // 
            resources.ApplyResources(this, @"$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(button_Refresh);
            Controls.Add(checkNearbyUsers);
            Controls.Add(checkIgnore);
            Controls.Add(button_CopyWeather);
            Controls.Add(DataGrid_Aircraft);
            Controls.Add(button_EnterCockpit);
            Controls.Add(button_Follow);
            Controls.Add(button_Substitute);
            Controls.Add(DataGrid_AircraftList);
            KeyPreview = true;
            Name = @"AircraftForm";
            Activated += new System.EventHandler(this.OnActivated);
            Deactivate += new System.EventHandler(this.OnDeactivate);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            Load += new System.EventHandler(this.OnFormLoad);
            Resize += new System.EventHandler(this.OnFormResize);
            ((System.ComponentModel.ISupportInitialize)DataGrid_AircraftList).EndInit();
            ((System.ComponentModel.ISupportInitialize)DataGrid_Aircraft).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #region Components

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Store the aircraft datagrid
        /// </summary>
        private DataGridView DataGrid_AircraftList;

        /// <summary>
        /// Substitute button
        /// </summary>
        private Button button_Substitute;

        /// <summary>
        /// Button to follow an aircraft
        /// </summary>
        private Button button_Follow;

        /// <summary>
        /// Button to enter or leave the cockpit
        /// </summary>
        private Button button_EnterCockpit;

        /// <summary>
        /// Details of the selected aircraft
        /// </summary>
        private DataGridView DataGrid_Aircraft;

        /// <summary>
        /// Button to transfer the weather to this aircraft
        /// </summary>
        private Button button_CopyWeather;

        /// <summary>
        /// List ignored aircraft
        /// </summary>
        private CheckBox checkIgnore;

        /// <summary>
        /// Include aircraft from nearby hubs
        /// </summary>
        private CheckBox checkNearbyUsers;

        /// <summary>
        /// Refresh the contents of the grid button
        /// </summary>
        private Button button_Refresh;

        /// <summary>
        /// Squawk column
        /// </summary>
        private DataGridViewTextBoxColumn Col_Squawk;

        /// <summary>
        /// Com1 column
        /// </summary>
        private DataGridViewTextBoxColumn Col_Com1;

        /// <summary>
        /// Com2
        /// </summary>
        private DataGridViewTextBoxColumn Col_Com2;

        /// <summary>
        /// rules
        /// </summary>
        private DataGridViewTextBoxColumn Col_Rules;

        /// <summary>
        /// from column
        /// </summary>
        private DataGridViewTextBoxColumn Col_From;

        /// <summary>
        /// To column
        /// </summary>
        private DataGridViewTextBoxColumn Col_To;

        /// <summary>
        /// Compass bearing
        /// </summary>
        private DataGridViewTextBoxColumn Col_Bearing;

        /// <summary>
        /// Heading column
        /// </summary>
        private DataGridViewTextBoxColumn Col_Heading;

        /// <summary>
        /// Altitude column
        /// </summary>
        private DataGridViewTextBoxColumn Col_Altitude;

        /// <summary>
        /// Speed column
        /// </summary>
        private DataGridViewTextBoxColumn Col_Speed;

        /// <summary>
        /// Wind
        /// </summary>
        private DataGridViewTextBoxColumn Col_Wind;

        /// <summary>
        /// Ignore column
        /// </summary>
        private DataGridViewCheckBoxColumn Col_Ignore;

        private DataGridViewTextBoxColumn Col_Callsign;

        private DataGridViewTextBoxColumn Col_AircraftOwner;

        private DataGridViewTextBoxColumn Col_AircraftModel;

        private DataGridViewTextBoxColumn Col_AircraftDistance;

        private DataGridViewCheckBoxColumn Col_AircraftWeather;

        private DataGridViewCheckBoxColumn Col_AircraftBroadcast;

        private DataGridViewCheckBoxColumn Col_AircraftRecord;
        #endregion
    }
}
