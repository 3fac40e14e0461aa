/*
 * Shows the local node, every entry in the network's user table and, optionally, users reported by
 * other hubs in one grid. Refresh rebuilds the users list under serverForm.lockObject, then
 * UpdateGridRows copies it into grid rows in the same order, colours the Connected cells, restores
 * the selected row and sets the next refresh deadline. The public RefreshTimeCheck compares
 * serverForm.total_tick against that deadline and either refreshes or turns the Refresh button
 * yellow. Grid row i always shows users[i], and the selection and click handlers depend on that.
 * Window position and size are saved in Preferences, and a close by the user only hides the form.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using Microsoft.Win32;

namespace JoinFS
{
    public class UsersForm : Form
    {
        /// <summary>
        /// Snapshot of one grid row, mostly as preformatted strings, built by AddMe, Add or the
        /// global-user loop in Refresh; rows for global users carry clientId 0.
        /// </summary>
        private class User
        {
            public ushort clientId;
            public string nickname;
            public string version;
            public string simulator;
            public string callsign;
            public int aircraftCount;
            public int objectCount;
            public string permissions;
            public bool ignored;
            public string port;
            public string route;
            public bool connected;
            public string latency;

            public User(ushort clientId, string nickname, string version, string simulator, string callsign, int aircraftCount, int objectCount, string permissions, bool ignored, string port, string route, bool connected, string latency)
            {
                this.clientId = clientId;
                this.nickname = nickname;
                this.version = version;
                this.simulator = simulator;
                this.callsign = callsign;
                this.aircraftCount = aircraftCount;
                this.objectCount = objectCount;
                this.permissions = permissions;
                this.ignored = ignored;
                this.port = port;
                this.route = route;
                this.connected = connected;
                this.latency = latency;
            }
        }

        // Fields
        const double tickTimeToRefreshIfNot = 30.0;
        private ServerForm serverForm;
        /// <summary>
        /// Deadline in serverForm.total_tick units, set by every UpdateGridRows to total_tick +
        /// tickTimeToRefreshIfNot; for example, total_tick 100 gives 130.
        /// </summary>
        private double refreshTickTime;

        // Components
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dg_Users;
        private System.Windows.Forms.CheckBox checkBox_shareCockpit;
        private System.Windows.Forms.Button button_Permissions;
        private System.Windows.Forms.CheckBox check_GlobalUsers;
        private System.Windows.Forms.Button btn_Refresh;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColNickname;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColCallsign;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColConnected;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColLatency;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColIgnore;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPermissions;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColAircraft;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColObjects;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPort;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColRoute;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColVersion;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColSimulator;

        // Selected user
        private User GetSelectedUser()
        {
            // Maps the first selected grid row back to users by index. If nothing is selected or
            // the index is out of range, it falls back to users[0], so it returns null only when
            // users is empty. Refresh replaces users before the grid is rebuilt, so the result is
            // whatever user now sits at the old row position, not the same person.
            User user = null;
            if (dg_Users.SelectedRows.Count > 0)
            {
                int index = dg_Users.SelectedRows[0].Index;
                if (index >= 0 && index < users.Count)
                {
                    user = users[index];
                }
            }
            if (user == null && users.Count > 0)
            {
                user = users[0];
            }
            return user;
        }

        // User table
        List<User> users = new List<User>();
        /// <summary>
        /// Placeholder values; the constructor overwrites both with the form-to-grid margins.
        /// </summary>
        int minimumHeight = 300;
        int minimumWidth = 100;

        // Global users
        List<Network.GlobalUser> _NotFarFromAnotherUsers = new List<Network.GlobalUser>();

        /// <summary>
        /// After InitializeComponent, stores how much larger the form is than the grid so Resize
        /// can keep those margins. For example, a 500-high form with a 400-high grid gives a margin
        /// of 100, so resizing the form to 700 makes the grid 600.
        /// </summary>
        public UsersForm(ServerForm serverForm)
        {
            this.serverForm = serverForm;
            InitializeComponent();

            minimumHeight = this.Height - dg_Users.Height;
            minimumWidth = this.Width - dg_Users.Width;
        }

        /// <summary>
        /// Builds the row for the local node. The callsign comes from the network's callsign parts
        /// for id 0, then from the user aircraft, and otherwise stays empty. Aircraft counts only
        /// broadcast aircraft, and objects counts non-aircraft owned by Sim. Port, route and
        /// latency are shown as "-". Refresh calls this only while localNode is connected.
        /// </summary>
        private void AddMe()
        {
            string callsign = "";
            int aircraftCount = 0;
            int objectCount = 0;
            bool connected = false;
            ushort nodeId = 0;

            string name;
            int number;

            if (serverForm.network.GetCallsignParts(0, out name, out number))
            {
                callsign = Sim.MakeCallsign(name, number);
            }
            else if (serverForm.sim.userAircraft != null)
            {
                callsign = serverForm.sim.userAircraft.callsign;
            }
            aircraftCount = serverForm.sim.objectList.FindAll(o => o is Sim.Aircraft && serverForm.sim.IsBroadcast(o)).Count;
            objectCount = serverForm.sim.objectList.FindAll(o => !(o is Sim.Aircraft) && o.owner == Sim.Obj.Owner.Sim).Count;
            connected = serverForm.network.localNode.Connected;
            nodeId = serverForm.network.localNode.GetLocalNodeId();

            User user = new User(nodeId, Preferences.ReadString("Nickname", 20), serverForm.version, serverForm.sim.GetSimulatorName(), callsign, aircraftCount, objectCount, "", false, "-", "-", connected, "-");
            users.Add(user);
        }

        /// <summary>
        /// Builds the row for one remote node by querying network, sim and log for clientId; it
        /// must run inside the caller's lock on serverForm.lockObject.
        /// </summary>
        private void Add(ushort clientId, string nickname)
        {
            string version = "";
            string simulator = "";
            string callsign = "";
            int aircraftCount = 0;
            int objectCount = 0;
            string permissions = "";
            bool ignored = false;
            bool connected = false;
            string port = "";
            string route = "";
            string latency = "";

            version = serverForm.network.GetNodeVersion(clientId);
            simulator = serverForm.network.GetNodeSimulator(clientId);

            string name;
            int number;
            // With no callsign parts, it falls back to the first object that this node owns and
            // that is flagged as its user aircraft, and otherwise leaves the callsign empty.
            if (serverForm.network.GetCallsignParts(clientId, out name, out number))
            {
                callsign = Sim.MakeCallsign(name, number);
            }
            else
            {
                List<Sim.Obj> objectList = serverForm.sim.objectList;
                Sim.Aircraft aircraft = objectList.Find(delegate(Sim.Obj o)
                {
                    return o.ownerNode == clientId && o is Sim.Aircraft && (o as Sim.Aircraft).isUser;
                }) as Sim.Aircraft;
                if (aircraft != null)
                {
                    callsign = aircraft.callsign;
                }
            }

            // Counts every object this node owns, split by whether it is an aircraft, with no
            // broadcast or owner-type filter as AddMe uses.
            aircraftCount = serverForm.sim.objectList.FindAll(o => o.ownerNode == clientId && o is Sim.Aircraft).Count;
            objectCount = serverForm.sim.objectList.FindAll(o => o.ownerNode == clientId && !(o is Sim.Aircraft)).Count;

            // Permissions start with "C" when the cockpit is shared with this node or the
            // share-with-everyone preference is 1, followed by a tag for each primary, secondary
            // or tertiary role the node holds. For example, shared plus primary gives "C" followed
            // by PrimaryTag. Role tags are added only inside this block, so without cockpit
            // sharing the cell stays empty whatever roles the node holds.
            if (serverForm.log.IsCockpitShared(clientId) || Preferences.ReadInt32("ShareCockpitEveryone", 0) == 1)
            {
                permissions += "C";
                if (serverForm.network.primaryNode == clientId)
                {
                    permissions += Resources.Strings.PrimaryTag;
                }
                if (serverForm.network.secondaryNode == clientId)
                {
                    permissions += Resources.Strings.SecondaryTag;
                }
                if (serverForm.network.tertiaryNode == clientId)
                {
                    permissions += Resources.Strings.TertiaryTag;
                }
            }

            ignored = serverForm.log.IsIgnored(clientId);
            IPEndPoint endPoint;
            // The port shows as "-" when the local node has no endpoint for this client.
            port = serverForm.network.localNode.GetNodeEndPoint(clientId, out endPoint) ? endPoint.Port.ToString() : "-";
            ushort routeNode = serverForm.network.localNode.GetRoute(clientId);
            // A route node of 0 shows "Broken", the client's own id shows "Direct", and any other
            // id is the relaying node's number. For example, client 5 routed through 7 shows "7".
            route = (routeNode == 0) ? "Broken" : ((routeNode == clientId) ? "Direct" : routeNode.ToString());
            connected = serverForm.network.localNode.IsKnown(clientId) && serverForm.network.localNode.IsConnected(clientId);
            // Scales the value by 1000 and rounds with N0, so 0.0426 becomes "43 ms".
            latency = (serverForm.network.localNode.GetLatency(clientId) * 1000f).ToString("N0") + " ms";
            User user = new User(clientId, nickname, version, simulator, callsign, aircraftCount, objectCount, permissions, ignored, port, route, connected, latency);
            users.Add(user);
        }

        /// <summary>
        /// Order matters here: the list is cleared first, the local row goes first, then the user
        /// table, then global users. All of this runs under the lock, and the grid update runs
        /// after the lock is released.
        /// </summary>
        public void Refresh()
        {
            users.Clear();
            lock (serverForm.lockObject)
            {
                if (serverForm.network.localNode.Connected)
                {
                    AddMe();
                }
                foreach (KeyValuePair<ushort, Network.UserInfo> userInfo in serverForm.network.userTable)
                {
                    Add(userInfo.Key, userInfo.Value.nickname);
                }
                // Global users come from every hub whose address differs from network.hubAddress.
                // They are gathered into the temporary list, added as placeholder rows with
                // clientId 0, and the list is then cleared so the next refresh does not add them
                // twice.
                if (check_GlobalUsers.Checked)
                {
                    foreach (Network.Hub hub in serverForm.network.hubList)
                    {
                        if (!hub.address.Equals(serverForm.network.hubAddress))
                        {
                            foreach (Network.GlobalUser p in hub.userList)
                                _NotFarFromAnotherUsers.Add( p );
                        }
                    }
                    foreach (Network.GlobalUser p in _NotFarFromAnotherUsers)
                    {
                        User user = new User(0, p.nickname, "", "", p.callsign, 0, 0, "-", false, "-", "-", false, "- ms");
                        users.Add(user);
                    }
                    _NotFarFromAnotherUsers.Clear();
                }
            }

            UpdateGridRows();
        }

        /// <summary>
        /// Captures the selection before clearing rows so it can be restored by position. The
        /// object array must follow the column order set in InitializeComponent, where cell 2 is
        /// Connected and cell 4 is Ignore.
        /// </summary>
        public void UpdateGridRows()
        {
            User selectedUser = GetSelectedUser();

            dg_Users.Rows.Clear();
            foreach (User user in users)
            {
                dg_Users.Rows.Add(new object[]
                {
                    user.nickname,
                    user.callsign,
                    user.connected ? "Yes" : "No",
                    user.latency,
                    user.ignored,
                    user.permissions,
                    user.aircraftCount.ToString(),
                    user.objectCount.ToString(),
                    user.port,
                    user.clientId,
                    user.route,
                    user.version,
                    user.simulator
                });
            }

            // Colours the Connected cell: "Yes" uses the good colours, "No" the bad colours, and
            // any other string the warn colours.
            for (int i = 0; i < users.Count && i < dg_Users.Rows.Count; i++)
            {
                if (dg_Users.Rows[i].Cells[2].Value is string)
                {
                    string value = dg_Users.Rows[i].Cells[2].Value as string;
                    if (value.Equals("Yes"))
                    {
                        dg_Users.Rows[i].Cells[2].Style.BackColor = ServerForm.goodBackColour;
                        dg_Users.Rows[i].Cells[2].Style.ForeColor = ServerForm.goodForeColour;
                    }
                    else if (value.Equals("No"))
                    {
                        dg_Users.Rows[i].Cells[2].Style.BackColor = ServerForm.badBackColour;
                        dg_Users.Rows[i].Cells[2].Style.ForeColor = ServerForm.badForeColour;
                    }
                    else
                    {
                        dg_Users.Rows[i].Cells[2].Style.BackColor = ServerForm.warnBackColour;
                        dg_Users.Rows[i].Cells[2].Style.ForeColor = ServerForm.warnForeColour;
                    }
                }

                if (users[i] == selectedUser)
                {
                    dg_Users.Rows[i].Selected = true;
                }
            }

            // Resetting the button colour clears the yellow stale flag that RefreshTimeCheck sets,
            // and the deadline moves 30 ticks ahead.
            enableDisableButtons();
            btn_Refresh.BackColor = SystemColors.ControlLight;

            refreshTickTime = serverForm.total_tick + tickTimeToRefreshIfNot;
        }

        /// <summary>
        /// Enables Permissions only when a row exists and its clientId is not the local node id, so
        /// it stays disabled for the local row and for an empty grid. It also sends a user-list
        /// request to the network under the lock whenever global users are included, which happens
        /// on every selection change and every grid update.
        /// </summary>
        private void enableDisableButtons()
        {
            bool button_Permissions_Enable = false;
            User selectedUser = GetSelectedUser();
            if (selectedUser != null && selectedUser.clientId != serverForm.network.localNode.GetLocalNodeId())
            {
                button_Permissions_Enable = true;
            }
            if (button_Permissions.Enabled != button_Permissions_Enable)
            {
                button_Permissions.Enabled = button_Permissions_Enable;
            }

            // Find all connected users
            if (check_GlobalUsers.Checked)
            {
                lock (serverForm.lockObject)
                {
                    serverForm.network.RequestUserList();
                }
            }
        }

        /// <summary>
        /// Once total_tick passes the deadline, AutoRefresh 1 rebuilds the grid, which also moves
        /// the deadline. Otherwise the deadline stays passed, so every later call matches again,
        /// and the colour check stops it from reassigning the button colour each time.
        /// </summary>
        public void RefreshTimeCheck()
        {
            if (serverForm.total_tick > refreshTickTime)
            {
                if (Preferences.ReadInt32("AutoRefresh", 0) == 1)
                {
                    // Do refresh automatically
                    Refresh();
                }
                else
                {
                    // Notification only
                    if (btn_Refresh.BackColor != Color.Yellow)
                    {
                        btn_Refresh.BackColor = Color.Yellow;
                    }
                }
            }
        }

        private void UsersForm_Load(object sender, EventArgs e)
        {
            // A value of -1 means no position was saved. Width and height default to the current
            // size.
            int locationX = Preferences.ReadInt32("UsersFormX", -1);
            int locationY = Preferences.ReadInt32("UsersFormY", -1);
            int width     = Preferences.ReadInt32("UsersFormW", this.Width);
            int height    = Preferences.ReadInt32("UsersFormH", this.Height);
            // The saved rectangle is used only if it fits entirely inside the working area of some
            // screen. For example, a position on a monitor that is no longer attached matches no
            // screen, so Windows default bounds are used instead.
            if (locationX != -1 || locationY != -1)
            {
                bool reset = true;
                foreach (var screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle( locationX, locationY, width, height )))
                    {
                        reset = false;
                    }
                }
                if (reset)
                {
                    this.StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = new Point(locationX, locationY);
                    this.Width = width;
                    this.Height = height;
                }
            }

            // Update permission informations
            this.checkBox_shareCockpit.CheckState = Preferences.ReadInt32("ShareCockpitEveryone", 0) == 1 ? CheckState.Checked : CheckState.Unchecked;
            // If these assignments change the check state, CheckedChanged fires, which writes the
            // preference back and calls Refresh.
            this.check_GlobalUsers.CheckState = Preferences.ReadInt32("IncludeGlobalUsers", 0) == 1 ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Geometry is saved on every close. Only a close by the user is cancelled and turned into
        /// Hide, so this instance can be shown again; other close reasons let the form close.
        /// </summary>
        private void UsersForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Preferences.WriteInteger("UsersFormX", this.Location.X);
            Preferences.WriteInteger("UsersFormY", this.Location.Y);
            Preferences.WriteInteger("UsersFormW", this.Width);
            Preferences.WriteInteger("UsersFormH", this.Height);

            // if the user is closing us from the X box or from the task bar...
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancel the Closing event from closing the form.
                e.Cancel = true;
                // Hide this form
                this.Hide();
            }
        }

        private void dg_Users_SelectionChanged(object sender, EventArgs e)
        {
            enableDisableButtons();
        }

        /// <summary>
        /// Keeps the grid filling the form with the margins recorded in the constructor.
        /// </summary>
        private void UsersForm_Resize(object sender, EventArgs e)
        {
            dg_Users.Height = this.Height - minimumHeight;
            dg_Users.Width = this.Width - minimumWidth;
        }

        /// <summary>
        /// Column 4 is the read-only Ignore column, so the toggle happens here: the log's ignore
        /// state for the selected user's clientId is flipped and the list is rebuilt. Header clicks
        /// have RowIndex -1 and are skipped. A null selection only happens when users is empty.
        /// </summary>
        private void dg_Users_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            User selectedUser = GetSelectedUser();
            if (selectedUser == null)
            {
                if (e.ColumnIndex == 4)
                {
                    MessageBox.Show("You can only ignore other connected users.", "JoinFS: Users");
                }
                return;
            }

            if (e.ColumnIndex == 4 && e.RowIndex >= 0)
            {
                lock (serverForm.lockObject)
                {
                    if (serverForm.log.IsIgnored(selectedUser.clientId))
                    {
                        serverForm.log.Unignore(selectedUser.clientId);
                    }
                    else
                    {
                        serverForm.log.Ignore(selectedUser.clientId);
                    }
                }
                Refresh();
            }
        }

        private void checkBox_shareCockpit_CheckedChanged(object sender, EventArgs e)
        {
            // Add reads this preference when building permissions, so a refresh follows the write.
            Preferences.WriteInteger("ShareCockpitEveryone", checkBox_shareCockpit.CheckState == CheckState.Checked ? 1 : 0);
            Refresh();
        }

        private void UsersForm_Activated(object sender, EventArgs e)
        {
            // TopMost follows the AlwaysOnTop preference on each activation, so a changed
            // preference takes effect the next time focus changes.
            if (Preferences.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        private void UsersForm_Deactivate(object sender, EventArgs e)
        {
            // With always-on-top set, this window stays on top when it loses focus.
            if (Preferences.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        // btn_Refresh
        private void btn_Refresh_Click(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Reads the user's current cockpit and role state under the lock, shows the modal dialog
        /// outside it, then applies the result under the lock again.
        /// </summary>
        private void button_Permissions_Click(object sender, EventArgs e)
        {
            User selectedUser = GetSelectedUser();
            if (selectedUser != null)
            {
                bool shareCockpit;
                bool primary;
                bool secondary;
                bool tertiary;
                lock (serverForm.lockObject)
                {
                    shareCockpit = serverForm.log.IsCockpitShared(selectedUser.clientId);
                    primary = serverForm.network.primaryNode == selectedUser.clientId;
                    secondary = serverForm.network.secondaryNode == selectedUser.clientId;
                    tertiary = serverForm.network.tertiaryNode == selectedUser.clientId;
                }
                PermissionsForm permissionsForm = new PermissionsForm(shareCockpit, primary, secondary, tertiary);
                if (permissionsForm.ShowDialog() == DialogResult.OK)
                {
                    lock (serverForm.lockObject)
                    {
                        if (permissionsForm.ShareCockpit)
                        {
                            serverForm.log.ShareCockpit(selectedUser.clientId);
                        }
                        else
                        {
                            serverForm.log.UnshareCockpit(selectedUser.clientId);
                        }
                        // Choosing a role moves it to this node from whichever node held it.
                        // Clearing a role resets it to 0 only if this node currently holds it, so
                        // other nodes' roles are left alone. SendPermissions then tells this node,
                        // and Refresh redraws the grid.
                        if (permissionsForm.Primary)
                        {
                            serverForm.network.primaryNode = selectedUser.clientId;
                        }
                        else if (serverForm.network.primaryNode == selectedUser.clientId)
                        {
                            serverForm.network.primaryNode = 0;
                        }
                        if (permissionsForm.Secondary)
                        {
                            serverForm.network.secondaryNode = selectedUser.clientId;
                        }
                        else if (serverForm.network.secondaryNode == selectedUser.clientId)
                        {
                            serverForm.network.secondaryNode = 0;
                        }
                        if (permissionsForm.Tertiary)
                        {
                            serverForm.network.tertiaryNode = selectedUser.clientId;
                        }
                        else if (serverForm.network.tertiaryNode == selectedUser.clientId)
                        {
                            serverForm.network.tertiaryNode = 0;
                        }
                        serverForm.network.SendPermissions(selectedUser.clientId);
                    }
                    Refresh();
                }
            }
        }

        private void check_GlobalUsers_CheckedChanged(object sender, EventArgs e)
        {
            // Persists the choice before Refresh, which reads the checkbox to decide whether to
            // include global users.
            Preferences.WriteInteger("IncludeGlobalUsers", check_GlobalUsers.CheckState == CheckState.Checked ? 1 : 0);
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order in AddRange sets the cell indices used by UpdateGridRows and
        /// dg_Users_CellClick. MultiSelect off with FullRowSelect makes SelectedRows[0] the only
        /// selection, and the read-only Ignore column changes only through the log on refresh.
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dg_Users = new System.Windows.Forms.DataGridView();
            this.checkBox_shareCockpit = new System.Windows.Forms.CheckBox();
            this.button_Permissions = new System.Windows.Forms.Button();
            this.check_GlobalUsers = new System.Windows.Forms.CheckBox();
            this.btn_Refresh = new System.Windows.Forms.Button();
            this.ColNickname = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColCallsign = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColConnected = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColLatency = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColIgnore = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColPermissions = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColAircraft = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColObjects = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColPort = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColRoute = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColVersion = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColSimulator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dg_Users)).BeginInit();
            this.SuspendLayout();
            // 
            // dg_Users
            // 
            resources.ApplyResources(this.dg_Users, "DataGrid_UserList");
            this.dg_Users.AllowUserToAddRows = false;
            this.dg_Users.AllowUserToDeleteRows = false;
            this.dg_Users.AllowUserToResizeColumns = false;
            this.dg_Users.AllowUserToResizeRows = false;
            this.dg_Users.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dg_Users.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dg_Users.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColNickname,
            this.ColCallsign,
            this.ColConnected,
            this.ColLatency,
            this.ColIgnore,
            this.ColPermissions,
            this.ColAircraft,
            this.ColObjects,
            this.ColPort,
            this.ColId,
            this.ColRoute,
            this.ColVersion,
            this.ColSimulator});
            this.dg_Users.MultiSelect = false;
            this.dg_Users.Name = "DataGrid_UserList";
            this.dg_Users.RowHeadersVisible = false;
            this.dg_Users.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dg_Users.ShowCellToolTips = false;
            this.dg_Users.ShowEditingIcon = false;
            this.dg_Users.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dg_Users_CellClick);
            this.dg_Users.SelectionChanged += new System.EventHandler(this.dg_Users_SelectionChanged);
            // 
            // checkBox_shareCockpit
            // 
            resources.ApplyResources(this.checkBox_shareCockpit, "Check_ShareCockpit");
            this.checkBox_shareCockpit.Name = "Check_ShareCockpit";
            this.checkBox_shareCockpit.UseVisualStyleBackColor = true;
            this.checkBox_shareCockpit.CheckedChanged += new System.EventHandler(this.checkBox_shareCockpit_CheckedChanged);
            // 
            // button_Permissions
            // 
            resources.ApplyResources(this.button_Permissions, "Button_Permissions");
            this.button_Permissions.Name = "Button_Permissions";
            this.button_Permissions.UseVisualStyleBackColor = true;
            this.button_Permissions.Click += new System.EventHandler(this.button_Permissions_Click);
            // 
            // check_GlobalUsers
            // 
            resources.ApplyResources(this.check_GlobalUsers, "Check_GlobalUsers");
            this.check_GlobalUsers.Name = "Check_GlobalUsers";
            this.check_GlobalUsers.UseVisualStyleBackColor = true;
            this.check_GlobalUsers.CheckedChanged += new System.EventHandler(this.check_GlobalUsers_CheckedChanged);
            // 
            // btn_Refresh
            // 
            resources.ApplyResources(this.btn_Refresh, "Button_Refresh");
            this.btn_Refresh.Name = "Button_Refresh";
            this.btn_Refresh.UseVisualStyleBackColor = true;
            this.btn_Refresh.Click += new System.EventHandler(this.btn_Refresh_Click);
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
            // ColConnected
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColConnected.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.ColConnected, "ColConnected");
            this.ColConnected.MaxInputLength = 5;
            this.ColConnected.Name = "ColConnected";
            this.ColConnected.ReadOnly = true;
            this.ColConnected.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColConnected.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColLatency
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.ColLatency.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(this.ColLatency, "ColLatency");
            this.ColLatency.MaxInputLength = 10;
            this.ColLatency.Name = "ColLatency";
            this.ColLatency.ReadOnly = true;
            this.ColLatency.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColLatency.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColIgnore
            // 
            resources.ApplyResources(this.ColIgnore, "ColIgnore");
            this.ColIgnore.Name = "ColIgnore";
            this.ColIgnore.ReadOnly = true;
            this.ColIgnore.Resizable = System.Windows.Forms.DataGridViewTriState.False;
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
            // ColAircraft
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColAircraft.DefaultCellStyle = dataGridViewCellStyle6;
            resources.ApplyResources(this.ColAircraft, "ColAircraft");
            this.ColAircraft.MaxInputLength = 10;
            this.ColAircraft.Name = "ColAircraft";
            this.ColAircraft.ReadOnly = true;
            this.ColAircraft.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColAircraft.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColObjects
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColObjects.DefaultCellStyle = dataGridViewCellStyle7;
            resources.ApplyResources(this.ColObjects, "ColObjects");
            this.ColObjects.MaxInputLength = 10;
            this.ColObjects.Name = "ColObjects";
            this.ColObjects.ReadOnly = true;
            this.ColObjects.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColObjects.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColPort
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColPort.DefaultCellStyle = dataGridViewCellStyle8;
            resources.ApplyResources(this.ColPort, "ColPort");
            this.ColPort.MaxInputLength = 5;
            this.ColPort.Name = "ColPort";
            this.ColPort.ReadOnly = true;
            this.ColPort.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColPort.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColId
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColId.DefaultCellStyle = dataGridViewCellStyle9;
            resources.ApplyResources(this.ColId, "ColId");
            this.ColId.MaxInputLength = 10;
            this.ColId.Name = "ColId";
            this.ColId.ReadOnly = true;
            this.ColId.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColId.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColRoute
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.ColRoute.DefaultCellStyle = dataGridViewCellStyle10;
            resources.ApplyResources(this.ColRoute, "ColRoute");
            this.ColRoute.MaxInputLength = 10;
            this.ColRoute.Name = "ColRoute";
            this.ColRoute.ReadOnly = true;
            this.ColRoute.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColRoute.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColVersion
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.ColVersion.DefaultCellStyle = dataGridViewCellStyle11;
            resources.ApplyResources(this.ColVersion, "ColVersion");
            this.ColVersion.MaxInputLength = 10;
            this.ColVersion.Name = "ColVersion";
            this.ColVersion.ReadOnly = true;
            this.ColVersion.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColVersion.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColSimulator
            // 
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.ColSimulator.DefaultCellStyle = dataGridViewCellStyle12;
            resources.ApplyResources(this.ColSimulator, "ColSimulator");
            this.ColSimulator.MaxInputLength = 64;
            this.ColSimulator.Name = "ColSimulator";
            this.ColSimulator.ReadOnly = true;
            this.ColSimulator.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColSimulator.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // UsersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_Refresh);
            this.Controls.Add(this.check_GlobalUsers);
            this.Controls.Add(this.button_Permissions);
            this.Controls.Add(this.checkBox_shareCockpit);
            this.Controls.Add(this.dg_Users);
            this.Name = "UsersForm";
            this.Activated += new System.EventHandler(this.UsersForm_Activated);
            this.Deactivate += new System.EventHandler(this.UsersForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UsersForm_FormClosing);
            this.Load += new System.EventHandler(this.UsersForm_Load);
            this.Resize += new System.EventHandler(this.UsersForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.dg_Users)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
