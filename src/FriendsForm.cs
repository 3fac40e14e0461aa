/*
 * Shows the parent JoinForm's friend list in a read-only grid and lets the user add, edit, remove
 * or join a friend from a context menu. RefreshContent copies each friend under the parent's
 * syncRoot lock into a local Entry, sorts the copies by the saved column choice, rebuilds the grid
 * rows, and reselects the row whose address was selected before. Load, header clicks, the Refresh
 * button and the add, edit and remove actions ask parent.Refresh_Friends for a refresh rather than
 * calling RefreshContent themselves. CheckAutoRefresh either triggers that refresh or turns the
 * Refresh button yellow once the delay has passed. A close by the user only hides the form, after
 * saving its bounds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace JoinFS
{
    public partial class FriendsForm : Form
    {
        private JoinForm parent;
        /// <summary>
        /// Display copy of one friend, so sorting and drawing work without holding the parent's
        /// lock. UserName holds the friend's Alias and Address holds the friend's UserName, which
        /// is why later lookups compare friend.UserName with Entry.Address.
        /// </summary>
        private class Entry
        {
            public string UserName = "";
            public string Address = "";
            public string Status = "";
            public bool Online;
            public int Users;
            /// <summary>
            /// Sum of the friend's ToAircraftState and ToUserState, shown in the aircraft column.
            /// </summary>
            public int ToAircraft;
            public string Parked = "";

            public Entry(string name, string address, string status, bool online,
                int users, int toAircraft, string parked)
            {
                UserName = name;
                Address = address;
                Status = status;
                Online = online;
                Users = users;
                ToAircraft = toAircraft;
                Parked = parked;
            }
        }

        /// <summary>
        /// Both defaults are replaced in the constructor by the gap between the form and grid
        /// sizes, so Resize keeps that margin fixed; e.g. form height 400 and grid height 300 give
        /// 100, and a resize to 600 makes the grid 500.
        /// </summary>
        private int borderHeight = 300;
        private int borderWidth = 100;
        private string formTitle = "";
        /// <summary>
        /// After RefreshContent its order matches the grid rows, which GetSelectedEntry relies on
        /// when it maps a row index to an entry.
        /// </summary>
        private List<Entry> entries = new List<Entry>();

        public FriendsForm(JoinForm parent)
        {
            InitializeComponent();
            this.parent = parent;
            borderHeight = Height - DataGrid_Friends.Height;
            borderWidth = Width - DataGrid_Friends.Width;
            // The bare title is kept so each refresh appends one count instead of stacking them.
            formTitle = Text;
        }

        /// <summary>
        /// Returns the entry of the selected row, or the first entry when no valid row is selected;
        /// null only when the list is empty, so Edit, Remove and Join act on the first friend if
        /// nothing is selected.
        /// </summary>
        private Entry GetSelectedEntry()
        {
            Entry e = null;
            if (DataGrid_Friends.SelectedRows.Count > 0)
            {
                int index = DataGrid_Friends.SelectedRows[0].Index;
                if (index >= 0 && index < entries.Count)
                {
                    e = entries[index];
                }
            }
            if (e == null && entries.Count > 0)
            {
                e = entries[0];
            }
            return e;
        }

        public void RefreshContent()
        {
            // The selection is read before the list is cleared and is matched later by address,
            // because sorting can move the friend to a different row index.
            Entry focused = GetSelectedEntry();
            string selectedAddress = (focused != null) ? focused.Address : "";

            entries.Clear();
            lock (parent.syncRoot)
            {
                foreach (Friends.Friend friend in parent.friends.Items)
                {
                    // Status becomes "Online", "Online Hub" for an online session, or "-".
                    string status = friend.Online ? "Online" : "-";
                    if (friend.Online && friend.IsSession)
                    {
                        status += " Hub";
                    }
                    Entry entry = new Entry(friend.Alias, friend.UserName,
                        status, friend.Online, friend.Users, 
                        friend.ToAircraftState +  friend.ToUserState,
                        friend.Parked);
                    entries.Add(entry);
                }
            }

            // Case 0 sorts by name ascending; cases 2 to 5 sort by their key descending with name
            // ascending as the tie-break. Column 1 and any other value leave the entries in the
            // parent list's order.
            int scolumn = Options.ReadInt32("SortBookmarksColumn", 0);
            switch (scolumn)
            {
                case 0: // name
                    entries.Sort(delegate(Entry x, Entry y)
                    {
                        return x.UserName.CompareTo(y.UserName);
                    });
                    break;
                case 2: // status
                    entries.Sort(delegate(Entry x, Entry y)
                    {
                        // Negating the comparison puts online first: true.CompareTo(false) is 1,
                        // negated to -1, so the online entry sorts ahead.
                        return x.Online.Equals(y.Online) ?
                            x.UserName.CompareTo(y.UserName) :
                            -x.Online.CompareTo(y.Online);
                    });
                    break;
                case 3: // users
                    entries.Sort(delegate(Entry x, Entry y)
                    {
                        return x.Users.Equals(y.Users) ?
                            x.UserName.CompareTo(y.UserName) :
                            -x.Users.CompareTo(y.Users);
                    });
                    break;
                case 4: // aircraft
                    entries.Sort(delegate(Entry x, Entry y)
                    {
                        return x.ToAircraft.Equals(y.ToAircraft) ?
                            x.UserName.CompareTo(y.UserName) :
                            -x.ToAircraft.CompareTo(y.ToAircraft);
                    });
                    break;
                case 5: // atc
                    entries.Sort(delegate(Entry x, Entry y)
                    {
                        // Parked is compared as a string, so the negated comparison gives reverse
                        // ordinal-culture string order, not numeric order.
                        return x.Parked.Equals(y.Parked) ?
                            x.UserName.CompareTo(y.UserName) :
                            -x.Parked.CompareTo(y.Parked);
                    });
                    break;
                default:
                    break;
            }

            // With three friends the title becomes the saved title followed by " (3)".
            Text = formTitle + " (" + entries.Count + ")";
            DataGrid_Friends.Rows.Clear();
            foreach (Entry entry in entries)
            {
                DataGrid_Friends.Rows.Add(new object[] {entry.UserName,
                    entry.Address, entry.Status, entry.Users,
                    entry.ToAircraft, entry.Parked });
            }

            // Only the status cell (column 2) is coloured, using the parent's online or offline
            // colours for background and text.
            for (int i = 0; i < entries.Count && i < DataGrid_Friends.Rows.Count; i++)
            {
                DataGrid_Friends.Rows[i].Cells[2].Style.
                    BackColor = entries[i].Online ? JoinForm.colour_online :
                    JoinForm.colour_offline;
                DataGrid_Friends.Rows[i].Cells[2].Style.
                    ForeColor = entries[i].Online ? JoinForm.colour_onlinetext :
                    JoinForm.colour_offlinetext;

                if (entries[i].Address.Equals(selectedAddress))
                {
                    DataGrid_Friends.Rows[i].Selected = true;
                }
            }

            // A refresh clears the yellow stale marker and schedules the next check REFRESH_DELAY
            // units of parent.TimeNow ahead.
            Button_Refresh.BackColor = SystemColors.ControlLight;
            nextautocheck = parent.TimeNow + REFRESH_DELAY;
        }

        const double REFRESH_DELAY = 30.0;
        double nextautocheck;

        /// <summary>
        /// forced skips the timer test. nextautocheck starts at 0, so the first call before any
        /// refresh finds the check due. When AutoRefresh is off, nextautocheck is not moved, so the
        /// button stays yellow until the next refresh.
        /// </summary>
        public void CheckAutoRefresh(bool forced)
        {
            if (forced || parent.TimeNow > nextautocheck)
            {
                if (Options.ReadInt32("AutoRefresh", 0) == 1)
                {
                    parent.Refresh_Friends();
                }
                else if (Button_Refresh.BackColor != Color.Yellow)
                {
                    Button_Refresh.BackColor = Color.Yellow;
                }
            }
        }

        /// <summary>
        /// Saved bounds are used only when the whole rectangle fits inside one screen's working
        /// area; otherwise the window takes Windows default bounds. With both coordinates at -1
        /// (nothing saved) the designer's placement is kept.
        /// </summary>
        private void FriendsForm_Load(object sender, EventArgs e)
        {
            int x = Options.ReadInt32("BookmarksFormX", -1);
            int y = Options.ReadInt32("BookmarksFormY", -1);
            int w = Options.ReadInt32("BookmarksFormW", Width);
            int h = Options.ReadInt32("BookmarksFormH", Height);
            if (x != -1 || y != -1)
            {
                bool outofvideo = true;
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(x, y, w, h)))
                    {
                        outofvideo = false;
                    }
                }
                if (outofvideo)
                {
                    StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    StartPosition = FormStartPosition.Manual;
                    Location = new Point(x, y);
                    Width = w;
                    Height = h;
                }
            }
            // Fills the grid as soon as the form loads.
            parent.Refresh_Friends();
        }

        /// <summary>
        /// Bounds are saved on every close. A user close is cancelled and the form hidden, so this
        /// instance can be shown again; other close reasons go ahead.
        /// </summary>
        private void FriendsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Options.Write("BookmarksFormX", Location.X);
            Options.Write("BookmarksFormY", Location.Y);
            Options.Write("BookmarksFormW", Width);
            Options.Write("BookmarksFormH", Height);
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void FriendsForm_Resize(object sender, EventArgs e)
        {
            DataGrid_Friends.Height = Height - borderHeight;
            DataGrid_Friends.Width = Width - borderWidth;
        }

        private void DataGrid_Friends_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 means a column header was clicked; clicks on data rows do nothing here.
            // The stored column index drives the switch in RefreshContent.
            if (e.RowIndex != -1) return;
            Options.Write("SortBookmarksColumn", e.ColumnIndex);
            parent.Refresh_Friends();
        }

        private void Button_Refresh_Click(object sender, EventArgs e)
        {
            parent.Refresh_Friends();
        }

        /// <summary>
        /// Re-reading the option on each activation lets a changed AlwaysOnTop setting take effect
        /// the next time the form is activated.
        /// </summary>
        private void FriendsForm_Activated(object sender, EventArgs e)
        {
            if (Options.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        /// <summary>
        /// With always-on-top set, the form stays topmost when it loses activation.
        /// </summary>
        private void FriendsForm_Deactivate(object sender, EventArgs e)
        {
            if (Options.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                TopMost = true;
            }
            else
            {
                TopMost = false;
            }
        }

        /// <summary>
        /// All three items are enabled exactly when GetSelectedEntry finds an entry, which with its
        /// first-entry fallback means whenever the list is not empty. Enabled is written only when
        /// it changes.
        /// </summary>
        private void Context_Friend_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lock (parent.syncRoot)
            {
                bool edit = false, remove = false, join = false;
                if (GetSelectedEntry() != null)
                {
                    edit = true;
                    remove = true;
                    join = true;
                }
                if (Context_Friend_Edit.Enabled != edit)
                {
                    Context_Friend_Edit.Enabled = edit;
                }
                if (Context_Friend_Remove.Enabled != remove)
                {
                    Context_Friend_Remove.Enabled = remove;
                }
                if (Context_Friend_Join.Enabled != join)
                {
                    Context_Friend_Join.Enabled = join;
                }
            }
        }

        /// <summary>
        /// The dialog's UserName field becomes the friend's Alias and its Address field becomes
        /// friend.UserName. If either is empty nothing is added, but the list is still refreshed.
        /// </summary>
        private void Context_Friend_Add_Click(object sender, EventArgs e)
        {
            EditFriendForm form = new EditFriendForm("", "");
            if (form.ShowDialog() == DialogResult.OK &&
                form.CheckInput())
            {
                bool exists = false;
                lock (parent.syncRoot)
                {
                    Friends.Friend friend = new Friends.Friend();
                    friend.Alias = form.UserName;
                    friend.UserName = form.Address;
                    if (friend.Alias.Length > 0 && friend.UserName.Length > 0)
                    {
                        // Friends are matched by the id derived from the address, so two spellings
                        // that give the same non-zero id count as one friend; an id of 0 is matched by name.
                        friend.UserId = Tools.GetUserId(friend.UserName);
                        if (parent.friends.Items.Find(delegate(Friends.Friend curr)
                        { return curr.UserId == friend.UserId && (friend.UserId != 0 || curr.UserName.Equals(friend.UserName)); }) != null)
                        {
                            exists = true;
                        }
                        else
                        {
                            // With no id and a dotted name, the host address is resolved through
                            // the hub on port 6112 and stored in ResolvedAddress before the friend
                            // is added.
                            if (friend.UserId == 0 && friend.UserName.Contains("."))
                            {
                                parent.hub.GetHostAddress(friend.UserName, 6112,
                                    out friend.ResolvedAddress);
                            }
                            // Adding and saving happen inside the lock, so readers of
                            // parent.friends never see the item before it is stored.
                            parent.friends.Items.Add(friend);
                            parent.friends.Save();
                        }
                    }
                }
                // The message is shown after the lock is released, so the modal box does not hold
                // syncRoot.
                if (exists)
                {
                    MessageBox.Show("Already a friend.", "JoinFS: Add Friend");
                }
                parent.Refresh_Friends();
            }
        }

        /// <summary>
        /// Finds the first friend whose UserName equals the entry's Address, overwrites alias and
        /// name, recomputes UserId and repeats the host lookup used by Add. If no friend matches,
        /// nothing is saved but the list is refreshed.
        /// </summary>
        private void Context_Friend_Edit_Click(object sender, EventArgs e)
        {
            Entry selected = GetSelectedEntry();
            if (selected != null)
            {
                EditFriendForm form = new EditFriendForm(selected.UserName, selected.Address);
                if (form.ShowDialog() == DialogResult.OK &&
                    form.CheckInput())
                {
                    lock (parent.syncRoot)
                    {
                        Friends.Friend friend = parent.friends.Items.Find(delegate(Friends.Friend curr)
                        { return curr.UserName.Equals(selected.Address); });
                        if (friend != null)
                        {
                            friend.Alias = form.UserName;
                            friend.UserName = form.Address;
                            friend.UserId = Tools.GetUserId(friend.UserName);
                            if (friend.UserId == 0 && friend.UserName.Contains("."))
                            {
                                parent.hub.GetHostAddress(friend.UserName, 6112,
                                    out friend.ResolvedAddress);
                            }
                            parent.friends.Save();
                        }
                    }
                    parent.Refresh_Friends();
                }
            }
        }

        /// <summary>
        /// Asks for confirmation using the alias, then removes the first friend whose UserName
        /// matches the entry's Address and saves the list.
        /// </summary>
        private void Context_Friend_Remove_Click(object sender, EventArgs e)
        {
            Entry selected = GetSelectedEntry();
            if (selected != null) 
            {
                if (MessageBox.Show("Remove '" + selected.UserName + "' from the list?",
                    "JoinFS: Friends", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    lock (parent.syncRoot)
                    {
                        Friends.Friend friend = parent.friends.Items.Find(delegate(Friends.Friend curr)
                        { return curr.UserName.Equals(selected.Address); });
                        if (friend != null)
                        {
                            parent.friends.Items.Remove(friend);
                            parent.friends.Save();
                        }
                    }
                    parent.Refresh_Friends();
                }
            }
        }

        /// <summary>
        /// Passes the friend's UserName, held in Entry.Address, to the parent's Join.
        /// </summary>
        private void Context_Friend_Join_Click(object sender, EventArgs e)
        {
            Entry selected = GetSelectedEntry();
            if (selected != null)
            {
                parent.Join(selected.Address);
            }
        }
    }
}
