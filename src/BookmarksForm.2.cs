/*
 * Shows the shared bookmark list as a sortable grid and lets the user add, edit, remove and join
 * bookmarks. RefreshWindow copies each bookmark into a row snapshot under main.sync, sorts the
 * snapshot by the saved column, rebuilds the grid in that order and reselects the previous row by
 * address. CheckRefresh is called from outside with the current time; it either rebuilds at once
 * or marks the Refresh button yellow, depending on the AutoRefresh setting. Menu actions change
 * main.bookmarks under the same lock, save it, then refresh both this window and the main form.
 * Window position, size and sort column persist through Settings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace JoinFS
{
    // Bookmarks Form
    public class BookmarksForm : Form
    {
        private MainForm main;

        // View refresh detection
        private double refreshTime = 0;
        /// <summary>
        /// Added to main.time on each rebuild, in whatever unit main.time uses.
        /// </summary>
        private const double RefreshDelay = 30;

        // Form border sizes
        private int heightBorder = 300;
        private int widthBorder = 100;

        /// <summary>
        /// Title without the count suffix, so each refresh builds "title (n)" from it instead of
        /// appending to the last suffix.
        /// </summary>
        private string baseTitle = "";

        /// <summary>
        /// Snapshot of bookmarks in grid order; row index i in the grid is element i here, which
        /// GetSelectedBookmark relies on.
        /// </summary>
        private List<BookmarkRow> bookmarkList = new List<BookmarkRow>();

        // Designer components
        private System.ComponentModel.IContainer components;
        private DataGridView DataGrid_Bookmarks;
        private Button Button_Refresh;
        private Label label1;
        private DataGridViewTextBoxColumn ColBookmarkName;
        private DataGridViewTextBoxColumn ColAddress;
        private DataGridViewTextBoxColumn ColStatus;
        private DataGridViewTextBoxColumn ColUsers;
        private DataGridViewTextBoxColumn ColAircraft;
        private DataGridViewTextBoxColumn ColAtc;
        private ContextMenuStrip Context_Bookmark;
        private ToolStripMenuItem Context_Bookmark_Add;
        private ToolStripMenuItem Context_Bookmark_Edit;
        private ToolStripMenuItem Context_Bookmark_Remove;
        private ToolStripMenuItem Context_Bookmark_Join;
        private Label label2;
        private Label label3;
        private ToolStripSeparator toolStripSeparator1;

        /// <summary>
        /// Display copy of one bookmark, so the grid can be built and sorted outside the lock on
        /// main.sync.
        /// </summary>
        private class BookmarkRow
        {
            public string name = "";
            public string address = "";
            public string status = "";
            public bool online = false;
            public int users = 0;
            public int aircraft = 0;
            public string atc = "";

            public BookmarkRow(string name, string address, string status, bool online, int users, int aircraft, string atc)
            {
                this.name = name;
                this.address = address;
                this.status = status;
                this.online = online;
                this.users = users;
                this.aircraft = aircraft;
                this.atc = atc;
            }
        }

        // Class constructor
        public BookmarksForm(MainForm main)
        {
            // Must run before the grid is measured below, since the grid does not exist until
            // then.
            InitializeComponent();

            this.main = main;

            // Calculate form border sizes
            heightBorder = this.Height - this.DataGrid_Bookmarks.Height;
            widthBorder = this.Width - this.DataGrid_Bookmarks.Width;

            baseTitle = this.Text;
        }

        /// <summary>
        /// Maps the first selected grid row to its snapshot entry by index; with no valid selection
        /// it falls back to the first row, so Edit, Remove and Join act on the top bookmark when
        /// nothing is selected, and it returns null only when the list is empty.
        /// </summary>
        private BookmarkRow GetSelectedBookmark()
        {
            BookmarkRow selected = null;

            if (DataGrid_Bookmarks.SelectedRows.Count > 0)
            {
                int index = DataGrid_Bookmarks.SelectedRows[0].Index;
                if (index >= 0 && index < bookmarkList.Count)
                {
                    selected = bookmarkList[index];
                }
            }

            if (selected == null && bookmarkList.Count > 0)
            {
                selected = bookmarkList[0];
            }

            return selected;
        }

        public void RefreshWindow()
        {
            // Address is kept because the row objects are discarded below, and the address is what
            // reselects the same bookmark after sorting.
            BookmarkRow selected = GetSelectedBookmark();
            string selectedAddress = (selected != null) ? selected.address : "";

            bookmarkList.Clear();

            // The shared list is only read while main.sync is held; everything after works on the
            // private snapshot.
            lock (main.sync)
            {
                foreach (Bookmarks.Bookmark bookmark in main.bookmarks.list)
                {
                    string status = (bookmark.online) ? "Online" : "-";
                    if (bookmark.online && bookmark.hub)
                    {
                        status += " Hub";
                    }

                    // The Aircraft column shows the bookmark's aircraft plus objects; status is
                    // "-", "Online" or "Online Hub".
                    BookmarkRow row = new BookmarkRow(bookmark.name, bookmark.address, status, bookmark.online, bookmark.users, bookmark.aircraft + bookmark.objects, bookmark.atc);
                    bookmarkList.Add(row);
                }
            }

            // Column index saved by a header click; 0 sorts by name ascending, 2 to 5 sort
            // descending with name as the tie break, and any other value (such as 1, the address
            // column) leaves the list in bookmark order.
            int sortColumn = Settings.ReadInt32("SortBookmarksColumn", 0);
            switch (sortColumn)
            {
                case 0:
                    bookmarkList.Sort(delegate(BookmarkRow left, BookmarkRow right)
                    {
                        return left.name.CompareTo(right.name);
                    });
                    break;

                case 2:
                    bookmarkList.Sort(delegate(BookmarkRow left, BookmarkRow right)
                    {
                        // Negating CompareTo makes online rows come first: true vs false gives
                        // -(1) = -1.
                        return (left.online.Equals(right.online)) ? (left.name.CompareTo(right.name)) : (-left.online.CompareTo(right.online));
                    });
                    break;

                case 3:
                    bookmarkList.Sort(delegate(BookmarkRow left, BookmarkRow right)
                    {
                        // Descending by users, e.g. 5 vs 3 gives -(1) = -1 so 5 comes first; equal
                        // counts fall back to name order.
                        return (left.users.Equals(right.users)) ? (left.name.CompareTo(right.name)) : (-left.users.CompareTo(right.users));
                    });
                    break;

                case 4:
                    bookmarkList.Sort(delegate(BookmarkRow left, BookmarkRow right)
                    {
                        return (left.aircraft.Equals(right.aircraft)) ? (left.name.CompareTo(right.name)) : (-left.aircraft.CompareTo(right.aircraft));
                    });
                    break;

                case 5:
                    bookmarkList.Sort(delegate(BookmarkRow left, BookmarkRow right)
                    {
                        // String compare negated, so ATC text sorts in reverse alphabetical order.
                        return (left.atc.Equals(right.atc)) ? (left.name.CompareTo(right.name)) : (-left.atc.CompareTo(right.atc));
                    });
                    break;
            }

            this.Text = baseTitle + " (" + bookmarkList.Count + ")";
            this.DataGrid_Bookmarks.Rows.Clear();

            foreach (BookmarkRow row in bookmarkList)
            {
                // Argument order must match the column order set in InitializeComponent; the
                // status text lands in cell 2.
                DataGrid_Bookmarks.Rows.Add(row.name, row.address, row.status, row.users, row.aircraft, row.atc);
            }

            // Colours and selection use the same index in snapshot and grid, which holds because
            // rows were added in snapshot order.
            for (int i = 0; i < bookmarkList.Count && i < DataGrid_Bookmarks.Rows.Count; i++)
            {
                DataGrid_Bookmarks.Rows[i].Cells[2].Style.BackColor = (bookmarkList[i].online) ? MainForm.goodBackColor : MainForm.badBackColor;
                DataGrid_Bookmarks.Rows[i].Cells[2].Style.ForeColor = (bookmarkList[i].online) ? MainForm.goodForeColor : MainForm.badForeColor;

                // If several bookmarks share the previous address, each of them is selected in
                // turn; with MultiSelect off, the last one keeps the selection.
                if (bookmarkList[i].address.Equals(selectedAddress))
                {
                    DataGrid_Bookmarks.Rows[i].Selected = true;
                }
            }

            // Clears any yellow stale marker set by CheckRefresh.
            Button_Refresh.BackColor = SystemColors.ControlLight;
            refreshTime = main.time + RefreshDelay;
        }

        /// <summary>
        /// A forced call or an elapsed delay either rebuilds immediately or only flags the button;
        /// refreshTime is not advanced in the flag case, so later calls keep finding the view stale
        /// until a rebuild happens.
        /// </summary>
        public void CheckRefresh(bool force)
        {
            if (force || main.time > refreshTime)
            {
                if (Settings.ReadInt32("AutoRefresh", 0) == 1)
                {
                    this.RefreshWindow();
                }
                else
                {
                    // Compared first so BackColor is set only on the change to yellow and not on
                    // every call.
                    if (Button_Refresh.BackColor != Color.Yellow)
                    {
                        Button_Refresh.BackColor = Color.Yellow;
                    }
                }
            }
        }

        // Form has loaded
        private void BookmarksForm_Load(object sender, EventArgs e)
        {
            int x = Settings.ReadInt32("BookmarksFormX", -1);
            int y = Settings.ReadInt32("BookmarksFormY", -1);
            int width = Settings.ReadInt32("BookmarksFormW", this.Width);
            int height = Settings.ReadInt32("BookmarksFormH", this.Height);

            // Saved geometry is applied only if the whole rectangle fits inside some screen's
            // working area, so a window saved on a since-removed monitor opens at default bounds.
            if (x != -1 || y != -1)
            {
                bool offScreen = true;

                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.WorkingArea.Contains(new Rectangle(x, y, width, height)))
                    {
                        offScreen = false;
                    }
                }

                if (offScreen)
                {
                    this.StartPosition = FormStartPosition.WindowsDefaultBounds;
                }
                else
                {
                    this.StartPosition = FormStartPosition.Manual;
                    this.Location = new Point(x, y);
                    this.Width = width;
                    this.Height = height;
                }
            }

            // Fills the grid on first show.
            this.RefreshWindow();
        }

        // Form is closing
        private void BookmarksForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Geometry is saved on every close so that BookmarksForm_Load can restore it.
            Settings.WriteInt32("BookmarksFormX", this.Location.X);
            Settings.WriteInt32("BookmarksFormY", this.Location.Y);
            Settings.WriteInt32("BookmarksFormW", this.Width);
            Settings.WriteInt32("BookmarksFormH", this.Height);

            // Check close reason
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // A user close only hides the form, keeping this instance and its state for reuse;
                // closes for other reasons go ahead.
                e.Cancel = true;
                this.Hide();
            }
        }

        // Try to resize the data grid
        private void BookmarksForm_Resize(object sender, EventArgs e)
        {
            // Applies the margins measured in the constructor, e.g. 300 margin and a form resized
            // to 800 gives a 500 high grid.
            this.DataGrid_Bookmarks.Height = this.Height - heightBorder;
            this.DataGrid_Bookmarks.Width = this.Width - widthBorder;
        }

        // Sort data grid if user clicks on column header
        private void DataGrid_Bookmarks_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Row index -1 is the header row, so only header clicks change the sort; the columns
            // are NotSortable, leaving sorting to RefreshWindow.
            if (e.RowIndex == -1)
            {
                Settings.WriteInt32("SortBookmarksColumn", e.ColumnIndex);
                this.RefreshWindow();
            }
        }

        // Refresh button
        private void Button_Refresh_Click(object sender, EventArgs e)
        {
            this.RefreshWindow();
        }

        // Form has been activated
        private void BookmarksForm_Activated(object sender, EventArgs e)
        {
            // TopMost follows the AlwaysOnTop setting each time the form is activated.
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                this.TopMost = true;
            }
            else
            {
                this.TopMost = false;
            }
        }

        // Form has been deactivated
        private void BookmarksForm_Deactivate(object sender, EventArgs e)
        {
            // With AlwaysOnTop set, the form stays on top when it loses activation.
            if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
            {
                this.TopMost = true;
            }
            else
            {
                this.TopMost = false;
            }
        }

        // Context menu opening
        private void Context_Bookmark_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Join is enabled only for a row whose snapshot says online; Edit and Remove need any
            // row, and GetSelectedBookmark's fallback means any non-empty list enables them.
            lock (main.sync)
            {
                bool canEdit = false;
                bool canRemove = false;
                bool canJoin = false;

                BookmarkRow selected = GetSelectedBookmark();
                if (selected != null)
                {
                    canEdit = true;
                    canRemove = true;

                    if (selected.online)
                    {
                        canJoin = true;
                    }
                }

                if (Context_Bookmark_Edit.Enabled != canEdit) Context_Bookmark_Edit.Enabled = canEdit;
                if (Context_Bookmark_Remove.Enabled != canRemove) Context_Bookmark_Remove.Enabled = canRemove;
                if (Context_Bookmark_Join.Enabled != canJoin) Context_Bookmark_Join.Enabled = canJoin;
            }
        }

        // Adding a new bookmark
        private void Context_Bookmark_Add_Click(object sender, EventArgs e)
        {
            string localAddress = "";

            lock (main.sync)
            {
                // Suggests the local address and port, separated by a space, as the initial
                // address for the new bookmark.
                localAddress = main.network.localAddress.ToString() + " " + main.network.localPort.ToString();
            }

            BookmarkEditForm editForm = new BookmarkEditForm("", localAddress);
            if (editForm.ShowDialog() == DialogResult.OK)
            {
                // A bookmark is stored only when the dialog is accepted, passes IsValid, and both
                // name and cleaned address are non-empty.
                if (editForm.IsValid())
                {
                    lock (main.sync)
                    {
                        Bookmarks.Bookmark bookmark = new Bookmarks.Bookmark();

                        bookmark.name = editForm.name;
                        bookmark.address = Network.CleanAddress(editForm.address);
                        if (bookmark.name.Length > 0 && bookmark.address.Length > 0)
                        {
                            // Endpoint is built from the cleaned address before the bookmark joins
                            // the list and is saved.
                            main.network.MakeEndPoint(bookmark.address, 6112, out bookmark.endPoint);

                            main.bookmarks.list.Add(bookmark);
                            main.bookmarks.Save();
                        }
                    }

                    this.RefreshWindow();

                    // Update main form list
                    main.RefreshBookmarks();
                }
            }
        }

        // Editing a bookmark
        private void Context_Bookmark_Edit_Click(object sender, EventArgs e)
        {
            BookmarkRow selected = GetSelectedBookmark();
            if (selected != null)
            {
                BookmarkEditForm editForm = new BookmarkEditForm(selected.name, selected.address);
                if (editForm.ShowDialog() == DialogResult.OK)
                {
                    if (editForm.IsValid())
                    {
                        lock (main.sync)
                        {
                            // Rows are copies, so the live bookmark is found again by its address;
                            // the first bookmark with that address is the one changed.
                            Bookmarks.Bookmark bookmark = main.bookmarks.list.Find(delegate(Bookmarks.Bookmark item)
                            {
                                return item.address.Equals(selected.address);
                            });

                            if (bookmark != null)
                            {
                                bookmark.name = editForm.name;
                                bookmark.address = Network.CleanAddress(editForm.address);
                                // Endpoint is rebuilt because the address may have changed.
                                main.network.MakeEndPoint(bookmark.address, 6112, out bookmark.endPoint);

                                main.bookmarks.Save();
                            }
                        }

                        this.RefreshWindow();

                        // Update main form list
                        main.RefreshBookmarks();
                    }
                }
            }
        }

        // Remove a bookmark
        private void Context_Bookmark_Remove_Click(object sender, EventArgs e)
        {
            BookmarkRow selected = GetSelectedBookmark();
            if (selected != null)
            {
                if (MessageBox.Show("Remove '" + selected.name + "' from the list?", "JoinFS: Bookmarks", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {

                    lock (main.sync)
                    {
                        // Looks up the live entry by address as Edit does; if it has already gone,
                        // nothing is removed but both views still refresh.
                        Bookmarks.Bookmark bookmark = main.bookmarks.list.Find(delegate(Bookmarks.Bookmark item)
                        {
                            return item.address.Equals(selected.address);
                        });

                        if (bookmark != null)
                        {
                            main.bookmarks.list.Remove(bookmark);
                            main.bookmarks.Save();
                        }
                    }

                    this.RefreshWindow();

                    // Update main form list
                    main.RefreshBookmarks();
                }
            }
        }

        // Join a bookmark
        private void Context_Bookmark_Join_Click(object sender, EventArgs e)
        {
            BookmarkRow selected = GetSelectedBookmark();
            if (selected != null)
            {
                // The stored address text is resolved before being passed to main.Join.
                main.Join(Network.ResolveAddress(selected.address));
            }
        }

        // Clean up any resources being used
        protected override void Dispose(bool disposing)
        {
            // Releases the container that owns the context menu.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the grid, button, labels and context menu, takes text and layout from the form's
        /// resources, and wires every event handler used above. The grid is read-only with single
        /// full-row selection, and its column order (name, address, status, users, aircraft, ATC)
        /// must match the Rows.Add call and the status cell index in RefreshWindow.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BookmarksForm));
            DataGridViewCellStyle addressStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle statusStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle usersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle aircraftStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle atcStyle = new DataGridViewCellStyle();
            this.DataGrid_Bookmarks = new DataGridView();
            this.Button_Refresh = new Button();
            this.label1 = new Label();
            this.ColBookmarkName = new DataGridViewTextBoxColumn();
            this.ColAddress = new DataGridViewTextBoxColumn();
            this.ColStatus = new DataGridViewTextBoxColumn();
            this.ColUsers = new DataGridViewTextBoxColumn();
            this.ColAircraft = new DataGridViewTextBoxColumn();
            this.ColAtc = new DataGridViewTextBoxColumn();
            this.Context_Bookmark = new ContextMenuStrip(this.components);
            this.Context_Bookmark_Add = new ToolStripMenuItem();
            this.Context_Bookmark_Edit = new ToolStripMenuItem();
            this.Context_Bookmark_Remove = new ToolStripMenuItem();
            this.Context_Bookmark_Join = new ToolStripMenuItem();
            this.label2 = new Label();
            this.label3 = new Label();
            this.toolStripSeparator1 = new ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(this.DataGrid_Bookmarks)).BeginInit();
            this.Context_Bookmark.SuspendLayout();
            this.SuspendLayout();
            // 
            // DataGrid_Bookmarks
            // 
            this.DataGrid_Bookmarks.AllowUserToAddRows = false;
            this.DataGrid_Bookmarks.AllowUserToDeleteRows = false;
            this.DataGrid_Bookmarks.AllowUserToResizeColumns = false;
            this.DataGrid_Bookmarks.AllowUserToResizeRows = false;
            this.DataGrid_Bookmarks.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.DataGrid_Bookmarks.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DataGrid_Bookmarks.Columns.AddRange(new DataGridViewColumn[] {
            this.ColBookmarkName,
            this.ColAddress,
            this.ColStatus,
            this.ColUsers,
            this.ColAircraft,
            this.ColAtc});
            this.DataGrid_Bookmarks.ContextMenuStrip = this.Context_Bookmark;
            resources.ApplyResources(this.DataGrid_Bookmarks, "DataGrid_Bookmarks");
            this.DataGrid_Bookmarks.MultiSelect = false;
            this.DataGrid_Bookmarks.Name = "DataGrid_Bookmarks";
            this.DataGrid_Bookmarks.ReadOnly = true;
            this.DataGrid_Bookmarks.RowHeadersVisible = false;
            this.DataGrid_Bookmarks.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.DataGrid_Bookmarks.CellClick += new DataGridViewCellEventHandler(this.DataGrid_Bookmarks_CellClick);
            // 
            // Button_Refresh
            // 
            resources.ApplyResources(this.Button_Refresh, "Button_Refresh");
            this.Button_Refresh.Name = "Button_Refresh";
            this.Button_Refresh.UseVisualStyleBackColor = true;
            this.Button_Refresh.Click += new EventHandler(this.Button_Refresh_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ColBookmarkName
            // 
            resources.ApplyResources(this.ColBookmarkName, "ColBookmarkName");
            this.ColBookmarkName.MaxInputLength = 40;
            this.ColBookmarkName.Name = "ColBookmarkName";
            this.ColBookmarkName.ReadOnly = true;
            this.ColBookmarkName.Resizable = DataGridViewTriState.False;
            this.ColBookmarkName.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColAddress
            // 
            addressStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColAddress.DefaultCellStyle = addressStyle;
            resources.ApplyResources(this.ColAddress, "ColAddress");
            this.ColAddress.MaxInputLength = 40;
            this.ColAddress.Name = "ColAddress";
            this.ColAddress.ReadOnly = true;
            this.ColAddress.Resizable = DataGridViewTriState.False;
            this.ColAddress.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColStatus
            // 
            statusStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColStatus.DefaultCellStyle = statusStyle;
            resources.ApplyResources(this.ColStatus, "ColStatus");
            this.ColStatus.MaxInputLength = 10;
            this.ColStatus.Name = "ColStatus";
            this.ColStatus.ReadOnly = true;
            this.ColStatus.Resizable = DataGridViewTriState.False;
            this.ColStatus.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColUsers
            // 
            usersStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColUsers.DefaultCellStyle = usersStyle;
            resources.ApplyResources(this.ColUsers, "ColUsers");
            this.ColUsers.MaxInputLength = 5;
            this.ColUsers.Name = "ColUsers";
            this.ColUsers.ReadOnly = true;
            this.ColUsers.Resizable = DataGridViewTriState.False;
            this.ColUsers.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColAircraft
            // 
            aircraftStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColAircraft.DefaultCellStyle = aircraftStyle;
            resources.ApplyResources(this.ColAircraft, "ColAircraft");
            this.ColAircraft.MaxInputLength = 5;
            this.ColAircraft.Name = "ColAircraft";
            this.ColAircraft.ReadOnly = true;
            this.ColAircraft.Resizable = DataGridViewTriState.False;
            this.ColAircraft.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ColAtc
            // 
            atcStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ColAtc.DefaultCellStyle = atcStyle;
            resources.ApplyResources(this.ColAtc, "ColAtc");
            this.ColAtc.Name = "ColAtc";
            this.ColAtc.ReadOnly = true;
            this.ColAtc.Resizable = DataGridViewTriState.False;
            this.ColAtc.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Context_Bookmark
            // 
            this.Context_Bookmark.Items.AddRange(new ToolStripItem[] {
            this.Context_Bookmark_Join,
            this.toolStripSeparator1,
            this.Context_Bookmark_Add,
            this.Context_Bookmark_Edit,
            this.Context_Bookmark_Remove});
            this.Context_Bookmark.Name = "Context_Bookmark";
            resources.ApplyResources(this.Context_Bookmark, "Context_Bookmark");
            this.Context_Bookmark.Opening += new System.ComponentModel.CancelEventHandler(this.Context_Bookmark_Opening);
            // 
            // Context_Bookmark_Add
            // 
            this.Context_Bookmark_Add.Name = "Context_Bookmark_Add";
            resources.ApplyResources(this.Context_Bookmark_Add, "Context_Bookmark_Add");
            this.Context_Bookmark_Add.Click += new EventHandler(this.Context_Bookmark_Add_Click);
            // 
            // Context_Bookmark_Edit
            // 
            this.Context_Bookmark_Edit.Name = "Context_Bookmark_Edit";
            resources.ApplyResources(this.Context_Bookmark_Edit, "Context_Bookmark_Edit");
            this.Context_Bookmark_Edit.Click += new EventHandler(this.Context_Bookmark_Edit_Click);
            // 
            // Context_Bookmark_Remove
            // 
            this.Context_Bookmark_Remove.Name = "Context_Bookmark_Remove";
            resources.ApplyResources(this.Context_Bookmark_Remove, "Context_Bookmark_Remove");
            this.Context_Bookmark_Remove.Click += new EventHandler(this.Context_Bookmark_Remove_Click);
            // 
            // Context_Bookmark_Join
            // 
            this.Context_Bookmark_Join.Name = "Context_Bookmark_Join";
            resources.ApplyResources(this.Context_Bookmark_Join, "Context_Bookmark_Join");
            this.Context_Bookmark_Join.Click += new EventHandler(this.Context_Bookmark_Join_Click);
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
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // BookmarksForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Button_Refresh);
            this.Controls.Add(this.DataGrid_Bookmarks);
            this.Cursor = Cursors.Default;
            this.Name = "BookmarksForm";
            this.Activated += new EventHandler(this.BookmarksForm_Activated);
            this.Deactivate += new EventHandler(this.BookmarksForm_Deactivate);
            this.FormClosing += new FormClosingEventHandler(this.BookmarksForm_FormClosing);
            this.Load += new EventHandler(this.BookmarksForm_Load);
            this.Resize += new EventHandler(this.BookmarksForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.DataGrid_Bookmarks)).EndInit();
            this.Context_Bookmark.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
