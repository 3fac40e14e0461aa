/*
 * Shows the saved server bookmarks in a grid with each one's status and its counts of users, ATC,
 * planes, helicopters, carriers and vehicles, and lets the user add, edit, remove, sort and join
 * them. RefreshWindow copies the shared list from mainForm.bookmarks while holding a lock on
 * mainForm, rebuilds the grid rows alongside a parallel bookmarkList, and restarts a refresh
 * deadline. The main window calls UpdateDisplay periodically, and once the deadline passes
 * CheckRefresh either rebuilds the grid or marks the Refresh button, depending on the AutoRefresh
 * setting. Changes to the shared list are made under the same lock, saved, and followed by a
 * rebuild and UI_UpdateJoinCombo. The window's position and size persist through Settings, and a
 * close by the user only hides the window.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace JoinFS
{
	public class BookmarksForm : Form
	{
		/// <summary>
		/// Added to mainForm.CurrentTime to set refreshTime, so it is in the same units as
		/// CurrentTime.
		/// </summary>
		private const double RefreshInterval = 30;

		private MainForm mainForm;

		/// <summary>
		/// Deadline after which the grid counts as stale. RefreshWindow sets it and CheckRefresh
		/// compares against it.
		/// </summary>
		private double refreshTime;

		private System.ComponentModel.IContainer components = null;

		private DataGridView DataGrid_Bookmarks;

		private Button Button_Join;

		private Button Button_Remove;

		private Button Button_Edit;

		private Button Button_Add;

		private Button Button_Refresh;

		private DataGridViewTextBoxColumn ColBookmarkName;

		private DataGridViewTextBoxColumn ColAddress;

		private DataGridViewTextBoxColumn ColStatus;

		private DataGridViewTextBoxColumn ColUsers;

		private DataGridViewTextBoxColumn ColAtc;

		private DataGridViewTextBoxColumn ColPlanes;

		private DataGridViewTextBoxColumn ColHelicopters;

		private DataGridViewTextBoxColumn ColCarriers;

		private DataGridViewTextBoxColumn ColVehicles;

		/// <summary>
		/// Parallel to the grid rows, so row j shows bookmarkList[j]. It holds the same objects as
		/// mainForm.bookmarks.list, which is why Edit can change a bookmark in place.
		/// </summary>
		private List<Bookmarks.Bookmark> bookmarkList = new List<Bookmarks.Bookmark>();

		/// <summary>
		/// Margins between the form size and the grid size. The constructor replaces these defaults
		/// and Resize keeps the margins fixed. For example, a 600-high form with a 450-high grid
		/// gives 150, so resizing the form to 800 makes the grid 650.
		/// </summary>
		private int heightOffset = 300;

		private int widthOffset = 100;

		public BookmarksForm(MainForm mainForm)
		{
			InitializeComponent();
			this.mainForm = mainForm;
			// Must follow InitializeComponent, because the designer sizes are applied only there.
			heightOffset = Height - DataGrid_Bookmarks.Height;
			widthOffset = Width - DataGrid_Bookmarks.Width;
		}

		/// <summary>
		/// Resolves the selected row to its bookmark through bookmarkList. With no selection or an
		/// index out of range it falls back to the first bookmark, so it returns null only when the
		/// list is empty. Join, Edit and Remove therefore act on the first row when nothing is
		/// selected.
		/// </summary>
		private Bookmarks.Bookmark GetSelectedBookmark()
		{
			Bookmarks.Bookmark result = null;
			if (DataGrid_Bookmarks.SelectedRows.Count > 0)
			{
				int index = DataGrid_Bookmarks.SelectedRows[0].Index;
				if (index >= 0 && index < bookmarkList.Count)
				{
					result = bookmarkList[index];
				}
			}
			if (result == null && bookmarkList.Count > 0)
			{
				result = bookmarkList[0];
			}
			return result;
		}

		public void RefreshWindow()
		{
			Bookmarks.Bookmark selected = GetSelectedBookmark();
			// The selection is captured before the rows are cleared, and is restored on the
			// matching row below by comparing object references.
			DataGrid_Bookmarks.Rows.Clear();
			bookmarkList.Clear();
			Bookmarks.Bookmark[] copy;
			// The array copy is taken inside the lock, so the grid can be built from it after the
			// lock is released.
			lock (mainForm)
			{
				copy = mainForm.bookmarks.list.ToArray();
			}
			foreach (Bookmarks.Bookmark bookmark in copy)
			{
				// Produces "Online Hub", "Online" or "-".
				string value = bookmark.online ? "Online" : "-";
				if (bookmark.online && bookmark.hub)
				{
					value += " Hub";
				}
				DataGrid_Bookmarks.Rows.Add(bookmark.name, Network.EncodeIpAddress(bookmark.address) + ":" + bookmark.port, value, bookmark.users, bookmark.atc, bookmark.planes, bookmark.helicopters, bookmark.carriers, bookmark.vehicles);
				bookmarkList.Add(bookmark);
			}
			// Cells[2] is the status column (ColStatus): lime when online, dark orange otherwise.
			for (int j = 0; j < bookmarkList.Count && j < DataGrid_Bookmarks.Rows.Count; j++)
			{
				DataGrid_Bookmarks.Rows[j].Cells[2].Style.BackColor = (bookmarkList[j].online ? System.Drawing.Color.Lime : System.Drawing.Color.DarkOrange);
				DataGrid_Bookmarks.Rows[j].Cells[2].Style.ForeColor = (bookmarkList[j].online ? System.Drawing.SystemColors.ControlText : System.Drawing.SystemColors.HighlightText);
				if (bookmarkList[j] == selected)
				{
					DataGrid_Bookmarks.Rows[j].Selected = true;
				}
			}
			if (selected != null || bookmarkList.Count > 0)
			{
				UpdateButtons();
			}
			Button_Refresh.BackColor = System.Drawing.SystemColors.ControlLight;
			// Restarts the stale deadline and, on the line above, clears any yellow marking from
			// the Refresh button.
			refreshTime = mainForm.CurrentTime + RefreshInterval;
		}

		/// <summary>
		/// All three buttons go on or off together, and because of the fallback in
		/// GetSelectedBookmark they are on whenever the list has any bookmark. Each Enabled
		/// property is written only when its value changes.
		/// </summary>
		private void UpdateButtons()
		{
			bool canJoin = false;
			bool canEdit = false;
			bool canRemove = false;
			Bookmarks.Bookmark bookmark = GetSelectedBookmark();
			if (bookmark != null)
			{
				canJoin = true;
				canEdit = true;
				canRemove = true;
			}
			if (Button_Join.Enabled != canJoin)
			{
				Button_Join.Enabled = canJoin;
			}
			if (Button_Edit.Enabled != canEdit)
			{
				Button_Edit.Enabled = canEdit;
			}
			if (Button_Remove.Enabled != canRemove)
			{
				Button_Remove.Enabled = canRemove;
			}
		}

		public void CheckRefresh()
		{
			if (mainForm.CurrentTime > refreshTime)
			{
				// With AutoRefresh set to 1 the grid is rebuilt, which also restarts the deadline.
				// Otherwise the deadline stays expired, so each later call finds it still passed,
				// but the button colour is written only once.
				if (Settings.ReadInt32("AutoRefresh", 0) == 1)
				{
					RefreshWindow();
					return;
				}
				if (Button_Refresh.BackColor != System.Drawing.Color.Yellow)
				{
					Button_Refresh.BackColor = System.Drawing.Color.Yellow;
				}
			}
		}

		/// <summary>
		/// The main window's periodic check (5 s timer).
		/// </summary>
		public void UpdateDisplay()
		{
			CheckRefresh();
		}

		/// <summary>
		/// The main window's rebuild (View menu).
		/// </summary>
		public void UpdateList()
		{
			RefreshWindow();
		}

		/// <summary>
		/// A stored X and Y of -1 mean no saved position, which keeps the designer's start
		/// position. A saved rectangle must fit wholly inside one screen's working area. For
		/// example, x = 3000 on a single 1920-wide screen falls back to the default bounds.
		/// </summary>
		private void BookmarksForm_Load(object sender, EventArgs e)
		{
			int x = Settings.ReadInt32("BookmarksFormX", -1);
			int y = Settings.ReadInt32("BookmarksFormY", -1);
			int width = Settings.ReadInt32("BookmarksFormW", Width);
			int height = Settings.ReadInt32("BookmarksFormH", Height);
			if (x != -1 || y != -1)
			{
				bool offScreen = true;
				Screen[] allScreens = Screen.AllScreens;
				foreach (Screen screen in allScreens)
				{
					if (screen.WorkingArea.Contains(new System.Drawing.Rectangle(x, y, width, height)))
					{
						offScreen = false;
					}
				}
				if (offScreen)
				{
					StartPosition = FormStartPosition.WindowsDefaultBounds;
				}
				else
				{
					StartPosition = FormStartPosition.Manual;
					Location = new System.Drawing.Point(x, y);
					Width = width;
					Height = height;
				}
			}
			RefreshWindow();
		}

		/// <summary>
		/// Position and size are saved on every close. A user close is cancelled and the form
		/// hidden, so the same instance can be shown again; closes for any other reason go ahead.
		/// </summary>
		private void BookmarksForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			Settings.WriteInt32("BookmarksFormX", Location.X);
			Settings.WriteInt32("BookmarksFormY", Location.Y);
			Settings.WriteInt32("BookmarksFormW", Width);
			Settings.WriteInt32("BookmarksFormH", Height);
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void BookmarksForm_Resize(object sender, EventArgs e)
		{
			DataGrid_Bookmarks.Height = Height - heightOffset;
			DataGrid_Bookmarks.Width = Width - widthOffset;
		}

		/// <summary>
		/// Only header clicks (RowIndex -1) sort; clicks on cells return early. Sorting reorders
		/// mainForm.bookmarks.list itself. Column 1 has no case, so a click on its header only
		/// rebuilds the grid. Numeric columns sort in descending order with ties broken by name;
		/// for example, users 5, 2 and 5 named B, A and C give B, C, A.
		/// </summary>
		private void DataGrid_Bookmarks_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex != -1)
			{
				return;
			}
			lock (mainForm)
			{
				switch (e.ColumnIndex)
				{
				case 0:
					mainForm.bookmarks.list.Sort((Bookmarks.Bookmark x, Bookmarks.Bookmark y) => x.name.CompareTo(y.name));
					break;
				case 2:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.online.Equals(y.online))
						{
							return x.name.CompareTo(y.name);
						}
						// true.CompareTo(false) is 1, so negating it puts online bookmarks first.
						return -x.online.CompareTo(y.online);
					});
					break;
				case 3:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.users.Equals(y.users))
						{
							return x.name.CompareTo(y.name);
						}
						return -x.users.CompareTo(y.users);
					});
					break;
				case 4:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.atc.Equals(y.atc))
						{
							return x.name.CompareTo(y.name);
						}
						return -x.atc.CompareTo(y.atc);
					});
					break;
				case 5:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.planes.Equals(y.planes))
						{
							return x.name.CompareTo(y.name);
						}
						return -x.planes.CompareTo(y.planes);
					});
					break;
				case 6:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.helicopters.Equals(y.helicopters))
						{
							return x.name.CompareTo(y.name);
						}
						return -x.helicopters.CompareTo(y.helicopters);
					});
					break;
				case 7:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.carriers.Equals(y.carriers))
						{
							return x.name.CompareTo(y.name);
						}
						return -x.carriers.CompareTo(y.carriers);
					});
					break;
				case 8:
					mainForm.bookmarks.list.Sort(delegate(Bookmarks.Bookmark x, Bookmarks.Bookmark y)
					{
						if (x.vehicles.Equals(y.vehicles))
						{
							return x.name.CompareTo(y.name);
						}
						return -x.vehicles.CompareTo(y.vehicles);
					});
					break;
				}
			}
			RefreshWindow();
		}

		private void Button_Refresh_Click(object sender, EventArgs e)
		{
			RefreshWindow();
		}

		private void Button_Remove_Click(object sender, EventArgs e)
		{
			Bookmarks.Bookmark bookmark = GetSelectedBookmark();
			if (bookmark != null)
			{
				DialogResult dialogResult = MessageBox.Show("Remove '" + bookmark.name + "' from the list?", "JoinFS: Bookmarks", MessageBoxButtons.YesNo);
				if (dialogResult == DialogResult.Yes)
				{
					lock (mainForm)
					{
						// Removes the entry by reference and saves while the lock is still held.
						mainForm.bookmarks.list.Remove(bookmark);
						mainForm.bookmarks.Save();
					}
					RefreshWindow();
					mainForm.UI_UpdateJoinCombo();
				}
			}
		}

		private void Button_Add_Click(object sender, EventArgs e)
		{
			// Prefilled with an empty name and the local end point's address and port.
			BookmarkForm editBookmarkForm = new BookmarkForm("", mainForm.network.localEndPoint.Address.ToString(), mainForm.network.localEndPoint.Port.ToString());
			// Nothing changes unless the dialog returns OK and its values are valid.
			if (editBookmarkForm.ShowDialog() == DialogResult.OK && editBookmarkForm.AreValuesValid())
			{
				Bookmarks.Bookmark bookmark = new Bookmarks.Bookmark();
				bookmark.name = editBookmarkForm.BookmarkName;
				bookmark.address = editBookmarkForm.Address;
				// A port that does not parse falls back to the default port; a parsed value is cast to
				// ushort, so numbers outside 0 to 65535 wrap instead of failing.
				if (!int.TryParse(editBookmarkForm.Port, out int result))
				{
					bookmark.port = Network.DefaultPort;
				}
				else
				{
					bookmark.port = (ushort)result;
				}
				lock (mainForm)
				{
					// Appended at the end, with no check for duplicates.
					mainForm.bookmarks.list.Add(bookmark);
					mainForm.bookmarks.Save();
				}
				RefreshWindow();
				mainForm.UI_UpdateJoinCombo();
			}
		}

		private void Button_Edit_Click(object sender, EventArgs e)
		{
			Bookmarks.Bookmark bookmark = GetSelectedBookmark();
			if (bookmark != null)
			{
				BookmarkForm editBookmarkForm = new BookmarkForm(bookmark.name, bookmark.address, bookmark.port.ToString());
				if (editBookmarkForm.ShowDialog() == DialogResult.OK && editBookmarkForm.AreValuesValid())
				{
					bookmark.name = editBookmarkForm.BookmarkName;
					bookmark.address = editBookmarkForm.Address;
					if (!int.TryParse(editBookmarkForm.Port, out int result))
					{
						bookmark.port = Network.DefaultPort;
					}
					else
					{
						bookmark.port = (ushort)result;
					}
					// Edits change the Bookmark object in place, so only its end point is made anew
					// and the list saved here, unlike Add and Remove which also change the list.
					lock (mainForm)
					{
						// Writes a new endPoint, through the out parameter, from the updated
						// address and port.
						mainForm.network.ResolvePeerAddress(bookmark.address, bookmark.port, out bookmark.endPoint);
						mainForm.bookmarks.Save();
					}
					RefreshWindow();
					mainForm.UI_UpdateJoinCombo();
				}
			}
		}

		private void Button_Join_Click(object sender, EventArgs e)
		{
			Bookmarks.Bookmark bookmark = GetSelectedBookmark();
			if (bookmark != null)
			{
				// Disconnects before joining the bookmark's "address:port".
				mainForm.DisconnectNetwork();
				mainForm.Join(bookmark.address + ":" + bookmark.port);
			}
		}

		/// <summary>
		/// Reads AlwaysOnTop on each activation, so a change to the setting takes effect the next
		/// time the window gets focus.
		/// </summary>
		private void BookmarksForm_Activated(object sender, EventArgs e)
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

		private void BookmarksForm_Deactivate(object sender, EventArgs e)
		{
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				TopMost = true;
				// With always on top enabled, this window stays on top when it loses focus, until
				// the setting is turned off.
			}
			else
			{
				TopMost = false;
			}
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
		/// The nine columns are added in the order indexed 0 to 8. RefreshWindow's Rows.Add and
		/// Cells[2], and the column numbers in CellClick, depend on this order.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(BookmarksForm));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			DataGrid_Bookmarks = new System.Windows.Forms.DataGridView();
			Button_Join = new System.Windows.Forms.Button();
			Button_Remove = new System.Windows.Forms.Button();
			Button_Edit = new System.Windows.Forms.Button();
			Button_Add = new System.Windows.Forms.Button();
			Button_Refresh = new System.Windows.Forms.Button();
			ColBookmarkName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColAddress = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColUsers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColAtc = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColPlanes = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColHelicopters = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColCarriers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			ColVehicles = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)DataGrid_Bookmarks).BeginInit();
			SuspendLayout();
			componentResourceManager.ApplyResources(DataGrid_Bookmarks, "DataGrid_Bookmarks");
			DataGrid_Bookmarks.AllowUserToAddRows = false;
			DataGrid_Bookmarks.AllowUserToDeleteRows = false;
			DataGrid_Bookmarks.AllowUserToResizeColumns = false;
			DataGrid_Bookmarks.AllowUserToResizeRows = false;
			DataGrid_Bookmarks.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
			DataGrid_Bookmarks.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			DataGrid_Bookmarks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[9] { ColBookmarkName, ColAddress, ColStatus, ColUsers, ColAtc, ColPlanes, ColHelicopters, ColCarriers, ColVehicles });
			DataGrid_Bookmarks.MultiSelect = false;
			DataGrid_Bookmarks.Name = "DataGrid_Bookmarks";
			DataGrid_Bookmarks.ReadOnly = true;
			DataGrid_Bookmarks.RowHeadersVisible = false;
			DataGrid_Bookmarks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			DataGrid_Bookmarks.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(DataGrid_Bookmarks_CellClick);
			componentResourceManager.ApplyResources(Button_Join, "Button_Join");
			Button_Join.Name = "Button_Join";
			Button_Join.UseVisualStyleBackColor = true;
			Button_Join.Click += new System.EventHandler(Button_Join_Click);
			componentResourceManager.ApplyResources(Button_Remove, "Button_Remove");
			Button_Remove.Name = "Button_Remove";
			Button_Remove.UseVisualStyleBackColor = true;
			Button_Remove.Click += new System.EventHandler(Button_Remove_Click);
			componentResourceManager.ApplyResources(Button_Edit, "Button_Edit");
			Button_Edit.Name = "Button_Edit";
			Button_Edit.UseVisualStyleBackColor = true;
			Button_Edit.Click += new System.EventHandler(Button_Edit_Click);
			componentResourceManager.ApplyResources(Button_Add, "Button_Add");
			Button_Add.Name = "Button_Add";
			Button_Add.UseVisualStyleBackColor = true;
			Button_Add.Click += new System.EventHandler(Button_Add_Click);
			componentResourceManager.ApplyResources(Button_Refresh, "Button_Refresh");
			Button_Refresh.Name = "Button_Refresh";
			Button_Refresh.UseVisualStyleBackColor = true;
			Button_Refresh.Click += new System.EventHandler(Button_Refresh_Click);
			componentResourceManager.ApplyResources(ColBookmarkName, "ColBookmarkName");
			ColBookmarkName.MaxInputLength = 40;
			ColBookmarkName.Name = "ColBookmarkName";
			ColBookmarkName.ReadOnly = true;
			ColBookmarkName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColBookmarkName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColAddress.DefaultCellStyle = dataGridViewCellStyle;
			componentResourceManager.ApplyResources(ColAddress, "ColAddress");
			ColAddress.MaxInputLength = 40;
			ColAddress.Name = "ColAddress";
			ColAddress.ReadOnly = true;
			ColAddress.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColAddress.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColStatus.DefaultCellStyle = dataGridViewCellStyle2;
			componentResourceManager.ApplyResources(ColStatus, "ColStatus");
			ColStatus.MaxInputLength = 10;
			ColStatus.Name = "ColStatus";
			ColStatus.ReadOnly = true;
			ColStatus.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColUsers.DefaultCellStyle = dataGridViewCellStyle3;
			componentResourceManager.ApplyResources(ColUsers, "ColUsers");
			ColUsers.MaxInputLength = 5;
			ColUsers.Name = "ColUsers";
			ColUsers.ReadOnly = true;
			ColUsers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColUsers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColAtc.DefaultCellStyle = dataGridViewCellStyle4;
			componentResourceManager.ApplyResources(ColAtc, "ColAtc");
			ColAtc.Name = "ColAtc";
			ColAtc.ReadOnly = true;
			ColAtc.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColAtc.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColPlanes.DefaultCellStyle = dataGridViewCellStyle5;
			componentResourceManager.ApplyResources(ColPlanes, "ColPlanes");
			ColPlanes.MaxInputLength = 5;
			ColPlanes.Name = "ColPlanes";
			ColPlanes.ReadOnly = true;
			ColPlanes.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColPlanes.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColHelicopters.DefaultCellStyle = dataGridViewCellStyle6;
			componentResourceManager.ApplyResources(ColHelicopters, "ColHelicopters");
			ColHelicopters.MaxInputLength = 5;
			ColHelicopters.Name = "ColHelicopters";
			ColHelicopters.ReadOnly = true;
			ColHelicopters.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColHelicopters.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColCarriers.DefaultCellStyle = dataGridViewCellStyle7;
			componentResourceManager.ApplyResources(ColCarriers, "ColCarriers");
			ColCarriers.MaxInputLength = 5;
			ColCarriers.Name = "ColCarriers";
			ColCarriers.ReadOnly = true;
			ColCarriers.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColCarriers.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			ColVehicles.DefaultCellStyle = dataGridViewCellStyle8;
			componentResourceManager.ApplyResources(ColVehicles, "ColVehicles");
			ColVehicles.MaxInputLength = 5;
			ColVehicles.Name = "ColVehicles";
			ColVehicles.ReadOnly = true;
			ColVehicles.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			ColVehicles.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(Button_Refresh);
			base.Controls.Add(Button_Add);
			base.Controls.Add(Button_Edit);
			base.Controls.Add(Button_Remove);
			base.Controls.Add(Button_Join);
			base.Controls.Add(DataGrid_Bookmarks);
			base.Cursor = System.Windows.Forms.Cursors.Default;
			base.Name = "BookmarksForm";
			base.Activated += new System.EventHandler(BookmarksForm_Activated);
			base.Deactivate += new System.EventHandler(BookmarksForm_Deactivate);
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(BookmarksForm_FormClosing);
			base.Load += new System.EventHandler(BookmarksForm_Load);
			base.Resize += new System.EventHandler(BookmarksForm_Resize);
			((System.ComponentModel.ISupportInitialize)DataGrid_Bookmarks).EndInit();
			ResumeLayout(false);
		}
	}
}
