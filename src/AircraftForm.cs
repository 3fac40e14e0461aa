using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace JoinFS
{
    /// <summary>
    /// Represents the aircraft list window.
    /// Displays nearby aircraft with various information.
    /// </summary>
    public partial class AircraftForm : Form
    {
        // Seconds between refreshes.
        private const double refreshInterval = 30.0;

        // The most recently retrieved list of aircraft.
        List<Bod> aircraft = new List<Bod>();

        // When the next refresh is due.
        private double nextRefr;

        // The aircraft list is resized with the window.
        // These are measured when the window is created.
        private int resizableBottomMargin = 300;
        private int resizableRightMargin = 100;

        private MainForm joiner;

        // Aircraft from the other hubs on the network.
        List<Network.TrafficInfo> globalAircraft = new List<Network.TrafficInfo>();

        public AircraftForm(MainForm joiner)
        {
            this.joiner = joiner;

            InitializeComponent();

            // The margins are measured after InitializeComponent, so OnResize keeps the gaps the
            // designer laid out around the grids.
            resizableBottomMargin = Height - aircraftGrid.Height;
            resizableRightMargin = Width - aircraftGrid.Width;
        }

        /// <summary>
        /// Adds an active aircraft.
        /// </summary>
        /// <param name="aircraft">The aircraft to add.</param>
        private void AddActiveAircraft(ðõä.éùáàöåÿõ aircraft)
        {
            Bod bod = new Bod(aircraft.îòõóçëéðö, aircraft.þêðíñ, aircraft.þÿôôø);
            this.aircraft.Add(bod);

            // Position of the user's aircraft.
            ðõä.èåì userPosition = joiner.sim.userAircraft != null ? joiner.sim.userAircraft.ïõèëõøáà : null;
            ðõä.èåì aircraftPosition = aircraft.ïõèëõøáà;

            // Distance between the user's aircraft and this aircraft, if both exist.
            if (userPosition != null && aircraftPosition != null)
            {
                double geodeticMetersSiS = D3DLink.GGD.Invoke(aircraftPosition.âééÿûñüïû, aircraftPosition.òôñïïûíã, userPosition.âééÿûñüïû, userPosition.òôñïïûíã);
                // GGD returns meters, and 0.00053995680346 converts meters to nautical miles:
                // 10,000 m shows as "5.40".
                bod.simDistnz = (geodeticMetersSiS * 0.00053995680346).ToString("N2");
            }

            // Owner of the aircraft.
            bod.nickname = joiner.network.GetNodeDisplayString(aircraft.îòõóçëéðö);

            // Indicate recorded and simulator aircraft.
            if (aircraft.owner != ðõä.ãúä.Owner.öø && aircraft.owner != ðõä.ãúä.Owner.æãùúÿæë)
            {
                if (aircraft.owner == ðõä.ãúä.Owner.íîåìôçãü)
                {
                    bod.nickname += " (R)";
                }
                else
                {
                    bod.nickname += " (A)";
                }
            }

            // Model with the kind of match.
            bod.model = aircraft.ìèÿþàñëòìü;
            if (aircraft.matchType == Substitution.Type.Substitute)
            {
                bod.model += " (S)";
            }
            else if (aircraft.matchType == Substitution.Type.Auto)
            {
                bod.model += " (A)";
            }
            else if (aircraft.matchType == Substitution.Type.Default)
            {
                bod.model += " (D)";
            }

            bod.callsign               = aircraft.ñûþäàñðò;
            bod.isWeatherAircraft      = aircraft == joiner.sim.trackedAircraft; // Indicate that the aircraft supplies the weather.
            bod.isBroadcasting         = joiner.sim.IsBroadcast(aircraft);
            bod.isRecorded             = aircraft.íûóèëÿ;
            bod.isAtopGround           = aircraft.ûèíôéð;
            bod.isMultiplayerSpectator = aircraft == joiner.sim.flyingAircraft; // the aircraft whose cockpit the user is in

            if (aircraftPosition != null)
            {
                // Bearing from the user's aircraft to this aircraft.
                if (userPosition != null)
                {
                    double bearing = D3DLink.GGB.Invoke(userPosition.âééÿûñüïû, userPosition.òôñïïûíã, aircraftPosition.âééÿûñüïû, aircraftPosition.òôñïïûíã);
                    // GGB returns radians. Truncating to int and formatting with D3 gives three
                    // digits, so 0.7854 rad shows as "045". A negative result would show with a
                    // minus sign.
                    bearing *= 180.0 / Math.PI; // Radian to degrees.
                    bod.simBearing = ((int)bearing).ToString("D3");
                }

                // The heading is stored in radians and goes through the same truncation and D3
                // formatting as the bearing.
                bod.simHeading = ((int)(aircraftPosition.ëðççøøã * 180.0 / Math.PI)).ToString("D3");
                // 3.28084 converts meters to feet, so 1,000 m shows as "3,281".
                bod.simAlt = (aircraftPosition.ôãëóíøúì * 3.2808399200439453).ToString("N0");
            }

            // Ground speed from the horizontal velocity.
            double ktSpeed = Math.Sqrt(aircraft.ñùïòæèåçéáü.x * aircraft.ñùïòæèåçéáü.x + aircraft.ñùïòæèåçéáü.z * aircraft.ñùïòæèåçéáü.z) * 1.9438444925;
            // Above 600 kt the speed is shown in Mach using a fixed 667 kt per Mach: 700 kt shows
            // as "1.05 M". At 600 kt or below it shows in knots.
            if (ktSpeed > 600.0)
            {
                bod.knSpeed = (ktSpeed / 667.0).ToString("N2") + " M";
            }
            else
            {
                bod.knSpeed = ktSpeed.ToString("N0") + " kt";
            }

            // Network aircraft are ignored by user key and all others by callsign. This matches
            // the filters used in Refresh and the toggles in OnCellContentClick.
            if (aircraft.owner == ðõä.ãúä.Owner.æãùúÿæë)
            {
                bod.isIgnored = joiner.log.BlacklistContains(aircraft.îòõóçëéðö);
            }
            else
            {
                bod.isIgnored = joiner.log.ContainsBannedCallsign(aircraft.ñûþäàñðò);
            }

            // Radio and flight plan details.
            if (aircraft.úäöñôãäå)
            {
                bod.com1   = aircraft.îëèéôâÿçúøô.òáïòíãøïðá.ToString("X4");
                bod.com2   = aircraft.îëèéôâÿçúøô.ëêñäâõäòìá.ToString("X4");
                bod.squawk = aircraft.îëèéôâÿçúøô.ðäþüðé.ToString("X4");
                bod.rules  = aircraft.îëèéôâÿçúøô.åçø != 0 ? "IFR" : "VFR";
                bod.from   = aircraft.îëèéôâÿçúøô.úÿøå;
                bod.to     = aircraft.îëèéôâÿçúøô.ðã;
            }
            else
            {
                bod.com1   = aircraft.ÿòòãåôôÿîô.òáïòíãøïðá.ToString("X4");
                bod.com2   = aircraft.ÿòòãåôôÿîô.ëêñäâõäòìá.ToString("X4");
                bod.squawk = aircraft.ÿòòãåôôÿîô.ðäþüðé.ToString("X4");
                bod.rules  = aircraft.ÿòòãåôôÿîô.åçø != 0 ? "IFR" : "VFR";
                bod.from = aircraft.ÿòòãåôôÿîô.úÿøå;
                bod.to   = aircraft.ÿòòãåôôÿîô.ðã;
            }

            // Sloppy, but adds decimal points for com frequencies.
            bod.com1 = bod.com1.Length < 4 ? "" : "1" + bod.com1.Substring(0, 2) + "." + bod.com1.Substring(2, 2);
            bod.com2 = bod.com2.Length < 4 ? "" : "1" + bod.com2.Substring(0, 2) + "." + bod.com2.Substring(2, 2);

            bod.wind = aircraft.æüüá;
        }

        /// <summary>
        /// Adds an aircraft from another hub on the network.
        /// </summary>
        /// <param name="aircraft">The aircraft from the network.</param>
        private void AddInactiveAircraft(Network.TrafficInfo aircraft)
        {
            Bod bod = new Bod(ref aircraft.guid);
            this.aircraft.Add(bod);

            // Position of the user's aircraft.
            ðõä.èåì userPosition = joiner.sim.userAircraft != null ? joiner.sim.userAircraft.ïõèëõøáà : null;

            // Distance between the user's aircraft and this aircraft.
            if (userPosition != null)
            {
                // Network aircraft carry degrees while GGD takes radians, so both coordinates are
                // scaled by pi/180 first. The user's position is already in radians.
                double geodeticMetersSiS = D3DLink.GGD.Invoke(aircraft.longitude * 0.017453292519943295, aircraft.latitude * 0.017453292519943295, userPosition.âééÿûñüïû, userPosition.òôñïïûíã);
                bod.simDistnz = (geodeticMetersSiS * 0.00053995680346).ToString("N2");
            }

            bod.nickname = aircraft.nickname;
            bod.model    = aircraft.displayString;
            bod.callsign = aircraft.callsign;

            // Bearing from the user's aircraft.
            if (userPosition != null)
            {
                double bearing = D3DLink.GGB.Invoke(userPosition.âééÿûñüïû, userPosition.òôñïïûíã, aircraft.longitude * 0.017453292519943295, aircraft.latitude * 0.017453292519943295);
                bearing *= 180.0 / Math.PI; // Radian to degrees.
                bod.simBearing = ((int)bearing).ToString("D3");
            }

            bod.simHeading   = aircraft.heading.ToString("D3");
            bod.simAlt       = aircraft.altitude.ToString("N0");

            // Network aircraft report airspeed directly. The same 600 kt threshold and 667 divisor
            // as for simulator aircraft keep both kinds of row consistent.
            if (aircraft.gs > 600.0)
            {
                bod.knSpeed = (aircraft.gs / 667.0).ToString("N2") + " M";
            }
            else
            {
                bod.knSpeed = aircraft.gs.ToString("N0") + " kt";
            }

            bod.com1   = "2280";
            bod.com2   = "2280";
            // Traffic from other hubs carries no squawk, so it keeps "-".

            bod.rules  = aircraft.ifr ? "IFR" : "VFR";
            bod.from = aircraft.departure;
            bod.to   = aircraft.destination;

            // Sloppy, but adds decimal points for com frequencies.
            bod.com1 = bod.com1.Length < 4 ? "" : "1" + bod.com1.Substring(0, 2) + "." + bod.com1.Substring(2, 2);
            bod.com2 = bod.com2.Length < 4 ? "" : "1" + bod.com2.Substring(0, 2) + "." + bod.com2.Substring(2, 2);
        }

        /// <summary>
        /// Shows the details of the selected aircraft.
        /// </summary>
        /// <param name="selectedAircraft">The aircraft related to the selected row.</param>
        private void PopulateAircraftFeatures(Bod selectedAircraft)
        {
            aircraftFeaturesGrid.Rows.Clear();
            if (selectedAircraft != null)
            {
                // The cell order follows the details grid columns. The last cell feeds the Ignore
                // check column at index 11.
                aircraftFeaturesGrid.Rows.Add(new object[]
                {
                    selectedAircraft.squawk, selectedAircraft.com1, selectedAircraft.com2, selectedAircraft.rules,
                    selectedAircraft.from, selectedAircraft.to, selectedAircraft.simBearing, selectedAircraft.simHeading,
                    selectedAircraft.simAlt + " ft", selectedAircraft.knSpeed, selectedAircraft.wind, selectedAircraft.isIgnored
                });
                aircraftFeaturesGrid.ClearSelection();
            }
        }

        /// <summary>
        /// Rebuilds the aircraft list and refreshes the form.
        /// </summary>
        public void Refresh()
        {
            // The list is cleared before it is rebuilt, so row i of the grid always matches
            // aircraft[i]. Selection lookups and the click handlers depend on this index match.
            aircraft.Clear();

            lock (joiner)
            {
                // The user's aircraft.
                foreach (ðõä.ãúä eachAircraft in joiner.sim.aircrafts)
                {
                    if (eachAircraft.owner == ðõä.ãúä.Owner.öø)
                    {
                        AddActiveAircraft(eachAircraft as ðõä.éùáàöåÿõ);
                    }
                }

                // Network aircraft.
                foreach (ðõä.ãúä eachAircraft in joiner.sim.aircrafts)
                {
                    if (eachAircraft is ðõä.éùáàöåÿõ && eachAircraft.owner == ðõä.ãúä.Owner.æãùúÿæë)
                    {
                        if (showIgnoredAircraft.CheckState == CheckState.Checked || !joiner.log.BlacklistContains(eachAircraft.îòõóçëéðö))
                        {
                            AddActiveAircraft(eachAircraft as ðõä.éùáàöåÿõ);
                        }
                    }
                }

                // Recorded aircraft.
                foreach (ðõä.ãúä eachAircraft in joiner.sim.aircrafts)
                {
                    if (eachAircraft is ðõä.éùáàöåÿõ && eachAircraft.owner == ðõä.ãúä.Owner.íîåìôçãü)
                    {
                        AddActiveAircraft(eachAircraft as ðõä.éùáàöåÿõ);
                    }
                }

                // Simulator aircraft.
                foreach (ðõä.ãúä eachAircraft in joiner.sim.aircrafts)
                {
                    if (eachAircraft is ðõä.éùáàöåÿõ && eachAircraft.owner == ðõä.ãúä.Owner.ðõä)
                    {
                        if (showIgnoredAircraft.CheckState == CheckState.Checked || !joiner.log.ContainsBannedCallsign((eachAircraft as ðõä.éùáàöåÿõ).ñûþäàñðò))
                        {
                            AddActiveAircraft(eachAircraft as ðõä.éùáàöåÿõ);
                        }
                    }
                }

                // Include aircraft from the other hubs.
                if (globalUsersCheckBox.Checked)
                {
                    foreach (Network.PeerInfo hub in joiner.network.activePeers)
                    {
                        // The current hub's aircraft are skipped because they already appear in
                        // objectList as network aircraft.
                        if (!hub.address.Equals(joiner.network.lobbyHubAddress))
                        {
                            foreach (Network.TrafficInfo eachAircraft in hub.traffic)
                            {
                                globalAircraft.Add(eachAircraft);
                            }
                        }
                    }

                    foreach (Network.TrafficInfo eachAircraft in globalAircraft)
                    {
                        AddInactiveAircraft(eachAircraft);
                    }

                    // globalAircraft is only a staging list, and it is emptied so the next refresh
                    // does not add the same aircraft twice.
                    globalAircraft.Clear();
                }
            }

            RefreshForm();
        }

        /// <summary>
        /// Refreshes the form with the aircraft.
        /// </summary>
        public void RefreshForm()
        {
            // The selection has to be read before Rows.Clear. Clearing the rows fires
            // SelectionChanged and loses the selected index.
            Bod selectedAircraft = GetAircraftSelectedInForm();

            aircraftGrid.Rows.Clear();
            for (int i = 0; i < aircraft.Count; i++)
            {
                Bod bod = aircraft[i];
                aircraftGrid.Rows.Add(new object[]{ bod.callsign, bod.nickname, bod.model,
                    bod.simDistnz + " nm", bod.isWeatherAircraft, bod.isBroadcasting, bod.isRecorded});
            }

            // Color the distance cells.
            for (int i = 0; i < aircraft.Count && i < aircraftGrid.Rows.Count; i++)
            {
                Bod bod = aircraft[i];
                if (bod.isAtopGround)
                {
                    aircraftGrid.Rows[i].Cells[3].Style.BackColor = Colours.atopGroundBackColor;
                    aircraftGrid.Rows[i].Cells[3].Style.ForeColor = Colours.atopGroundForeColor;
                }
                else if (bod.isMultiplayerSpectator)
                {
                    aircraftGrid.Rows[i].Cells[3].Style.BackColor = Colours.spectatorBackColor;
                    aircraftGrid.Rows[i].Cells[3].Style.ForeColor = Colours.spectatorForeColor;
                }
                else
                {
                    aircraftGrid.Rows[i].Cells[3].Style.BackColor = Colours.defaultBackColor;
                    aircraftGrid.Rows[i].Cells[3].Style.ForeColor = Colours.defaultForeColor;
                }

                // Preserve the selection.
                if (bod == selectedAircraft)
                {
                    aircraftGrid.Rows[i].Selected = true;
                }
            }

            // Populate the details and the buttons.
            PopulateAircraftFeatures(selectedAircraft);
            RefreshButtons();

            // Restore the button to default.
            refreshButton.BackColor = SystemColors.ControlLight;

            // Reset refresh countdown.
            nextRefr = joiner.CurrentTime + refreshInterval;
        }

        /// <summary>
        /// Gets the aircraft associated with the selected row in the list.
        /// </summary>
        /// <returns>The aircraft.</returns>
        private Bod GetAircraftSelectedInForm()
        {
            Bod selectedAircraft = null;

            // Get the selected row bod.
            if (aircraftGrid.SelectedRows.Count > 0)
            {
                int i = aircraftGrid.SelectedRows[0].Index;
                if (i >= 0 && i < aircraft.Count)
                {
                    selectedAircraft = aircraft[i];
                }
            }

            // Or get the first bod.
            if (selectedAircraft == null && aircraft.Count > 0)
            {
                selectedAircraft = aircraft[0];
            }

            return selectedAircraft;
        }

        /// <summary>
        /// Gets the active aircraft based on the aircraft.
        /// </summary>
        /// <param name="aircraft">A form aircraft.</param>
        /// <returns>The active aircraft.</returns>
        private ðõä.éùáàöåÿõ GetActiveAircraft(Bod aircraft)
        {
            return joiner.sim.aircrafts.Find(delegate (ðõä.ãúä o) {
                // && binds tighter than ||, so a match is either an object with userID 0 and the
                // same requestID, or an object with a nonzero userID whose userID and
                // simObjectDataType both match and which is a SimClient. Returns null when nothing
                // matches, so every caller checks the result.
                return o.îòõóçëéðö == 0 && o.þÿôôø == aircraft.requestID ||  o.îòõóçëéðö != 0 &&  o.îòõóçëéðö == aircraft.userID && o.þêðíñ == aircraft.simObjectDataType && (o as ðõä.éùáàöåÿõ) != null;
            }) as ðõä.éùáàöåÿõ;
        }

        /// <summary>
        /// Enables the buttons at the bottom of the form.
        /// </summary>
        private void RefreshButtons()
        {
            bool enableSubstitute = false;
            bool enableFollow     = false;
            bool enableEnter      = false;
            bool enableCopy       = false;
            string buttonText     = JoinFS.Resources.Strings.EnterCockpit;

            Bod selectedAircraft = GetAircraftSelectedInForm();
            lock (joiner)
            {
                // Displaying whether the user is currently in a cockpit.
                if (joiner.sim.flyingAircraft != null)
                {
                    buttonText = "Leave Cockpit";
                    enableEnter = true;
                }

                // Activate the buttons.
                if (selectedAircraft != null)
                {
                    ðõä.éùáàöåÿõ simClient = GetActiveAircraft(selectedAircraft);
                    if (simClient != null)
                    {
                        if (simClient.úäöñôãäå)
                        {
                            enableSubstitute = true;
                        }

                        // Follow, enter and copy are only offered while this flag is set and the
                        // user is not already in a cockpit.
                        if (joiner.sim.ðéâóîþñîü && joiner.sim.flyingAircraft == null)
                        {
                            // Weather can only be copied from network aircraft.
                            if (simClient.owner == ðõä.ãúä.Owner.æãùúÿæë && simClient.ûõóëÿ.Length > 0)
                            {
                                enableCopy = true;
                            }

                            // Can't follow yourself.
                            if (simClient.owner != ðõä.ãúä.Owner.öø)
                            {
                                enableFollow = true;
                                enableEnter  = true;
                            }
                        }
                    }
                }
            }

            // Update only changes from here on out.
            if (enableSubstitute != replaceButton.Enabled)
            {
                replaceButton.Enabled = enableSubstitute;
            }

            if (enableFollow != followButton.Enabled)
            {
                followButton.Enabled = enableFollow;
            }

            if (enableEnter != enterCockpitButton.Enabled)
            {
                enterCockpitButton.Enabled = enableEnter;
            }

            if (enableCopy != copyWeatherButton.Enabled)
            {
                copyWeatherButton.Enabled = enableCopy;
            }

            if (!enterCockpitButton.Text.Equals(buttonText))
            {
                enterCockpitButton.Text = buttonText;
            }

            // Global users need no reevaluation here: the network layer requests the traffic of
            // the other hubs by itself every few seconds.
        }

        /// <summary>
        /// The main window's rebuild (View menu).
        /// </summary>
        public void UpdateList()
        {
            Refresh();
        }

        /// <summary>
        /// The main window's periodic check (5 s timer).
        /// </summary>
        public void UpdateDisplay()
        {
            Duration();
        }

        /// <summary>
        /// Refreshes the form automatically when the interval has passed,
        /// or highlights the refresh button.
        /// </summary>
        public void Duration()
        {
            // Once the time is due, the button stays yellow until the next redraw resets nextRefr.
            // The color check avoids repainting it on every call.
            if (joiner.CurrentTime > nextRefr)
            {
                // Refresh automatically.
                if (Settings.ReadInt32("AutoRefresh", 0) == 1)
                {
                    Refresh();
                }
                else if (refreshButton.BackColor != Color.Yellow) // Highlight the refresh button.
                {
                    refreshButton.BackColor = Color.Yellow;
                }
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Restore the window position.
            int x = Settings.ReadInt32("AircraftFormX", -1);
            int y = Settings.ReadInt32("AircraftFormY", -1);
            int w = Settings.ReadInt32("AircraftFormW", Width);
            int h = Settings.ReadInt32("AircraftFormH", Height);

            // Ensure that the window can be found.
            if (x != -1 || y != -1)
            {
                // Check if a screen holds it.
                bool contained = true;
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(x, y, w, h)))
                    {
                        contained = false;
                    }
                }

                // If no screen holds it, restore to the default positioning.
                if (contained)
                {
                    StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    StartPosition = FormStartPosition.Manual;
                    Location      = new Point(x, y);
                    Width         = w;
                    Height        = h;
                }
            }

            // Include global aircraft into the aircraft list.
            globalUsersCheckBox.CheckState = Settings.ReadInt32("IncludeGlobalAircraft", 0) == 1 ? CheckState.Checked : CheckState.Unchecked;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Save the window's position.
            Settings.WriteInt32("AircraftFormX", Location.X);
            Settings.WriteInt32("AircraftFormY", Location.Y);
            Settings.WriteInt32("AircraftFormW", Width);
            Settings.WriteInt32("AircraftFormH", Height);

            // Hide from user, but don't terminate the application.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only closing by the user is turned into a hide, so the form can be shown again.
                // Shutdown or other close reasons still close it.
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// Shows the details of the selected aircraft and enables the buttons.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            PopulateAircraftFeatures(GetAircraftSelectedInForm());
            RefreshButtons();
        }

        /// <summary>
        /// Handles clicks on the weather, broadcast and record columns.
        /// </summary>
        private void OnAircraftListClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < aircraft.Count)
            {
                // Message output.
                string message = "";

                bool menuDialogResult = false;
                bool showDialog = false;
                string title = "";
                bool alreadyBroadcasting = false, isTacPack = false, savedTacPack = false, savedAutoBroadcast = false;

                // Retrieve the aircraft to which the row belongs.
                Bod rowAircraft = aircraft[e.RowIndex];

                // The lock is released before any dialog or message box is shown, so the modal UI
                // never blocks other holders of lockObject.
                lock (joiner)
                {
                    ðõä.éùáàöåÿõ simClient = GetActiveAircraft(rowAircraft);
                    switch (e.ColumnIndex)
                    {
                    // Column indexes 4 to 6 are the weather, broadcast and record check columns in
                    // the designer's column order.
                    case 4: // Weather observation.

                        if (simClient == null || simClient.owner != ðõä.ãúä.Owner.æãùúÿæë)
                        {
                            message = "You can only get weather observations from an aircraft on the network.";
                        }
                        else
                        {
                            // Set the weather aircraft or de-select.
                            if (joiner.sim.trackedAircraft == simClient)
                            {
                                joiner.sim.àèäìôüîëòïöàãÿîøèí(null);
                            }
                            else
                            {
                                joiner.sim.àèäìôüîëòïöàãÿîøèí(simClient);
                            }

                            menuDialogResult = true;
                        }

                        break;

                    case 5: // Broadcast

                        if (simClient == null || simClient.owner == ðõä.ãúä.Owner.æãùúÿæë)
                        {
                            message = "You can not broadcast aircraft that are already present on the network.";
                        }
                        else
                        {
                            title               = simClient.ìèÿþàñëòìü;

                            alreadyBroadcasting = simClient.åíîûîëâþú;
                            isTacPack           = joiner.log.ContainsRequestedCallsign(simClient.ìèÿþàñëòìü);
                            savedTacPack        = Settings.ReadInt32("BroadcastTacpack", 0) == 1;
                            savedAutoBroadcast  = Settings.ReadInt32("AutoBroadcast", 0) == 1;

                            showDialog = true;

                            menuDialogResult = true;
                        }

                        break;

                    case 6: // Record

                        if (simClient == null)
                        {
                            message = "You can not record an aircraft that is from a different hub.";
                        }
                        else if (simClient.owner == ðõä.ãúä.Owner.íîåìôçãü)
                        {
                            message = "You can not record an aircraft that is being played by the recorder.";
                        }
                        else
                        {
                            simClient.íûóèëÿ = !simClient.íûóèëÿ;
                            menuDialogResult = true;
                        }

                        break;
                    }
                }

                if (showDialog)
                {
                    // Display the options dialog.
                    AircraftMenuForm menu = new AircraftMenuForm(title, false,
                        alreadyBroadcasting, isTacPack, savedTacPack, savedAutoBroadcast);

                    DialogResult menuResult = menu.ShowDialog();

                    // Apply the changes.
                    if (menuResult == DialogResult.OK)
                    {
                        lock (joiner)
                        {
                            // The aircraft is looked up again after the dialog, because the object
                            // list may have changed while the lock was released.
                            ðõä.éùáàöåÿõ simClient = GetActiveAircraft(rowAircraft);
                            simClient.åíîûîëâþú = menu.broadcast;

                            if (menu.tacPack)
                            {
                                joiner.log.AddRequestedCallsign(simClient.ìèÿþàñëòìü);
                            }
                            else
                            {
                                joiner.log.RemoveRequestedCallsign(simClient.ìèÿþàñëòìü);
                            }
                        }

                        // These settings are saved whenever the user confirms, even if the
                        // aircraft lookup above found nothing.
                        Settings.WriteInt32("BroadcastTacpack", menu.broadcastTacPack ? 1 : 0);
                        Settings.WriteInt32("AutoBroadcast",    menu.autoBroadcast ? 1 : 0);
                    }
                }

                // A refresh runs only when something changed, so a rejected click just shows its
                // message.
                if (menuDialogResult)
                {
                    Refresh();
                }

                if (message.Length > 0)
                {
                    MessageBox.Show(message, "JoinFS: Aircraft");
                }
            }
        }

        /// <summary>
        /// Performs a refresh, overriding the auto setting.
        /// </summary>
        private void ClickRefreshButton(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Substitutes the model of the selected aircraft.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSubstituteClick(object sender, EventArgs e)
        {
            string title = "";
            int typeRole = 0;

            Bod selectedAircraft = GetAircraftSelectedInForm();
            lock (joiner)
            {
                ðõä.éùáàöåÿõ simClient = GetActiveAircraft(selectedAircraft);
                if (simClient != null && simClient.úäöñôãäå)
                {
                    title    = simClient.ìèÿþàñëòìü;
                    typeRole = simClient.çåøëâôèú;
                }
            }

            // Substitute is only tried when the aircraft has variables, since otherwise title
            // stays empty. The list refreshes only when the substitution reports success.
            if (title.Length > 0 && joiner.substitution.Substitute(title, typeRole))
            {
                Refresh();
            }
        }

        /// <summary>
        /// Follows the selected aircraft.
        /// </summary>
        private void OnFollowClick(object sender, EventArgs e)
        {
            Bod selectedAircraft = GetAircraftSelectedInForm();
            lock (joiner)
            {
                ðõä.éùáàöåÿõ simClient = GetActiveAircraft(selectedAircraft);
                if (simClient != null)
                {
                    joiner.sim.õìéüáÿãæøÿÿûÿì(simClient);
                }
            }
        }

        /// <summary>
        /// Enters or leaves a cockpit.
        /// </summary>
        private void OnEnterCockpitClick(object sender, EventArgs e)
        {
            Bod selectedAircraft = GetAircraftSelectedInForm();
            lock (joiner)
            {
                // If already in a cockpit, exit. Otherwise, enter the selected aircraft's cockpit.
                if (joiner.sim.flyingAircraft != null)
                {
                    joiner.sim.òöáûùâþøöàïôá();
                }
                else
                {
                    ðõä.éùáàöåÿõ simClient = GetActiveAircraft(selectedAircraft);
                    if (simClient != null)
                    {
                        // Entering a network aircraft's cockpit needs its owner's permission. The
                        // user's own aircraft is never entered.
                        if (simClient.owner == ðõä.ãúä.Owner.æãùúÿæë && !simClient.àîòöáçûéúùáïð)
                        {
                            joiner.MessageBoxAlert("The owner of the aircraft has not given permission for you to enter.", "JoinFS: Aircraft");
                        }
                        else if (simClient.owner != ðõä.ãúä.Owner.öø)
                        {
                            joiner.sim.øéóéúèéçíÿííá(simClient);
                        }
                    }
                }
            }
        }

        private void OnResize(object sender, EventArgs e)
        {
            // Resize the lists with the window.
            aircraftFeaturesGrid.Width = Width - resizableRightMargin;
            aircraftGrid.Height = Height - resizableBottomMargin;

            aircraftGrid.Width  = Width - resizableRightMargin;
        }

        /// <summary>
        /// Copies the weather of the selected aircraft.
        /// </summary>
        private void ClickCopyWeather(object sender, EventArgs e)
        {
            Bod selectedAircraft = GetAircraftSelectedInForm();
            lock (joiner)
            {
                ðõä.éùáàöåÿõ simClient = GetActiveAircraft(selectedAircraft);
                if (simClient != null)
                {
                    joiner.sim.íëöëàéøõëøôîðìûùìïòìö(simClient.ûõóëÿ);
                }
            }
        }

        /// <summary>
        /// Refreshes the aircraft list when ignored aircraft are shown or hidden.
        /// </summary>
        private void OnHideIgnoredCheckChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Toggles whether the selected aircraft is ignored.
        /// </summary>
        private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // If no aircraft is found, owner stays user, so a click on Ignore shows the "ignore
            // yourself" message.
            ðõä.ãúä.Owner owner = ðõä.ãúä.Owner.öø;
            ushort userKey = 0;
            string callsign = "";

            Bod selectedAircraft = GetAircraftSelectedInForm();
            lock (joiner)
            {
                ðõä.éùáàöåÿõ simClient = GetActiveAircraft(selectedAircraft);
                if (simClient != null)
                {
                    owner    = simClient.owner;
                    userKey  = simClient.îòõóçëéðö;
                    callsign = simClient.ñûþäàñðò;
                }
            }

            int columnIndex = e.ColumnIndex;
            // Index 11 is the Ignore column of the details grid. The lookup above runs first, but
            // any other column, or the column's header, returns before any action is taken.
            if (columnIndex != 11 || e.RowIndex < 0)
            {
                return;
            }

            switch (owner)
            {
            default:
                break;

            case ðõä.ãúä.Owner.öø:
                MessageBox.Show("You can not ignore yourself.", "JoinFS: Aircraft");
                break;

            case ðõä.ãúä.Owner.íîåìôçãü:
                MessageBox.Show("You can not ignore recorded aircraft.", "JoinFS: Aircraft");
                break;

            case ðõä.ãúä.Owner.æãùúÿæë:
            {
                // A network aircraft with a zero user key cannot be ignored, and the click does
                // nothing.
                if (userKey != 0)
                {
                    lock (joiner)
                    {
                        if (joiner.log.BlacklistContains(userKey))
                        {
                            joiner.log.BlacklistRemove(userKey);
                        }
                        else
                        {
                            joiner.log.BlacklistAdd(userKey);
                        }
                    }

                    Refresh();
                    return;
                }
                break;
            }

            case ðõä.ãúä.Owner.ðõä:
            {
                lock (joiner)
                {
                    if (joiner.log.ContainsBannedCallsign(callsign))
                    {
                        joiner.log.RemoveBannedCallsign(callsign);
                    }
                    else
                    {
                        joiner.log.AddBannedCallsign(callsign);
                    }
                }

                Refresh();
                break;
            }
            }
        }

        /// <summary>
        /// Sets the form to always on top based on a setting.
        /// </summary>
        private void OnActivate(object sender, EventArgs e)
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
        /// Sets the form to always on top based on a setting.
        /// </summary>
        private void OnDeactivate(object sender, EventArgs e)
        {
            // With AlwaysOnTop set, the form stays on top when it loses focus.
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
        /// Saves the setting on whether to show global aircraft.
        /// </summary>
        private void CheckGlobalUsersCheckedChange(object sender, EventArgs e)
        {
            Settings.WriteInt32("IncludeGlobalAircraft", globalUsersCheckBox.CheckState == CheckState.Checked ? 1 : 0);
            Refresh();
        }

        /// <summary>
        /// An aircraft as shown in the list.
        /// </summary>
        private class Bod
        {
            public ushort userID;
            public uint simObjectDataType;
            public uint requestID;
            public bool isWeatherAircraft;
            public bool isBroadcasting;
            public bool isRecorded;
            public bool isAtopGround;
            public bool isMultiplayerSpectator;
            public bool isIgnored;
            public Guid guid = Guid.Empty;
            public string callsign = "";
            public string simDistnz = "-";
            public string nickname = "";
            public string model = "";
            public string squawk = "-";
            public string com1 = "-";
            public string com2 = "-";
            public string rules = "-";
            public string from = "-";
            public string to = "-";
            public string simBearing = "-";
            public string simHeading = "-";
            public string simAlt = "-";
            public string knSpeed = "";
            public string wind = "-";

            public Bod(ushort userID, uint simObjectDataType, uint requestID)
            {
                this.userID = userID;
                this.simObjectDataType = simObjectDataType;
                this.requestID = requestID;
                guid = Guid.Empty;
            }

            /// <summary>
            /// Rows from other hubs have zero IDs, so GetActiveAircraft can only match them to
            /// objects with requestID 0. The click handlers otherwise treat them as not in the
            /// simulator.
            /// </summary>
            public Bod(ref Guid guid)
            {
                userID = 0;
                simObjectDataType = 0u;
                requestID = 0u;
                this.guid = guid;
            }
        }
    }
}
