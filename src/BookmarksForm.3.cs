/*
 * Shows bookmarked servers in a grid and lets the user join, add, edit, remove and sort them.
 * UpdateBookmarks copies each server in appMain.servers into m_Data under appMain.httpLock.
 * LoadDataSorted then rebuilds the grid rows in that same order, keeps the selected row index,
 * colours the status cells and pushes the expiry time forward. CheckStale, once that time passes,
 * either refreshes or turns the refresh button yellow. Header clicks sort the shared server list
 * itself. Add, edit and remove change that list under the same lock, save it, re-read it and call
 * appMain.OnBookmarksChanged.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JoinFS
{
	/// <summary>
	/// Dialog box to manage server bookmarks.
	/// </summary>
	public partial class BookmarksForm : Form
	{
		ApplicationMain appMain;
		/// <summary>
		/// Expiry moment in appMain.utcTimer units, set to the current timer plus ms_CacheTime; a
		/// refresh at timer 100 gives 130.
		/// </summary>
		double lastAccess;
		const double ms_CacheTime = 30.0;
		// Space around the list, kept when the window is resized.
		int minHeight = 300;
		/// <summary>
		/// Both values are recomputed in the constructor from the designer layout, so these initial
		/// numbers are replaced before any resize.
		/// </summary>
		int minWidth = 100;

		/// <summary>
		/// Per-row snapshot of one server's display values, so the grid can be rebuilt without
		/// holding appMain.httpLock.
		/// </summary>
		private class Entry
		{
			public string		name = "";
			public string		address = "";
			public string		status = "";
			public bool			enabled;
			public int			atcCount;
			public string		atcType = "";
			public int			userCount;
			public int			planeCount;
			public int			heliCount;
			public int			carrierCount;
			
			public Entry(string n, string a, string s, bool e, int atc,
				string type, int users, int planes, int helicopters, int carriers)
			{
				name = n;
				address = a;
				status = s;
				enabled = e;
				atcCount = atc;
				atcType = type;
				userCount = users;
				planeCount = planes;
				heliCount = helicopters;
				carrierCount = carriers;
			}
		}
		/// <summary>
		/// Row i of the grid always shows m_Data[i]; selection lookups and cell colouring rely on
		/// this index match.
		/// </summary>
		List<Entry> m_Data = new List<Entry>();

		public BookmarksForm(ApplicationMain appmain)
		{
			InitializeComponent();
			this.appMain = appmain;
			// With a 400-high form and a 300-high grid, minHeight is 100, so resizing the form to
			// 500 makes the grid 400.
			minHeight = this.Height - DataGrid_Bookmarks.Height;
			minWidth = this.Width - DataGrid_Bookmarks.Width;
        }

		/// <summary>
		/// Maps the grid's selected row index onto m_Data; with no valid selection it falls back to
		/// the first entry, and returns null only when m_Data is empty.
		/// </summary>
		private Entry LoadSelection()
		{
			Entry result = null;
			if (DataGrid_Bookmarks.SelectedRows.Count > 0)
			{
				int index = DataGrid_Bookmarks.SelectedRows[0].Index;
				if (index >= 0 && index < m_Data.Count)
					result = m_Data[index];
			}
			if (result == null && m_Data.Count > 0)
				result = m_Data[0];
			return result;
		}

		/// <summary>
    	/// Update the list of bookmarks.
    	/// </summary>
        public void UpdateBookmarks()
        {
        	// The grid still holds the old rows here, so LoadSelection in LoadDataSorted maps the
        	// old selected index onto the new entries.
        	m_Data.Clear();
        	lock (appMain.httpLock)
        	{
				foreach (JfsServer server in appMain.servers.List)
				{
					// Status text is "Online", "Online Hub" or "-".
					string status = server.online ? "Online" : "-";
					if (server.online && server.hub)
						status += " Hub";
	        		Entry e = new Entry(server.name, server.address, status, server.online,
	        			server.AtcCount, server.AtcType, server.PilotCount, server.Planes,
	        			server.Helicopters, server.Carriers);
	        		m_Data.Add(e);
        		}
        	}
        	
			LoadDataSorted();
		}

		public void LoadDataSorted()
		{
			// Read before Rows.Clear, which drops the grid selection. If nothing was selected, the
			// first entry becomes the selection and its row is selected below.
			Entry selection = LoadSelection();
			DataGrid_Bookmarks.Rows.Clear();
			foreach (Entry entry in m_Data)
				DataGrid_Bookmarks.Rows.Add(new object[] {entry.name, entry.address, entry.status, entry.atcCount,
					entry.atcType, entry.userCount, entry.planeCount, entry.heliCount, entry.carrierCount});
			
			// Cell 2 is the status column; the colour follows the online flag, not the status
			// text.
			for (int i = 0; i < m_Data.Count && i < DataGrid_Bookmarks.Rows.Count; ++i)
			{
				DataGrid_Bookmarks.Rows[i].Cells[2].Style.BackColor =
					m_Data[i].enabled ? ApplicationMain.onlineBackColor : ApplicationMain.offlineBackColor;
				DataGrid_Bookmarks.Rows[i].Cells[2].Style.ForeColor =
					m_Data[i].enabled ? ApplicationMain.onlineForeColor : ApplicationMain.offlineForeColor;
				if (object.ReferenceEquals(m_Data[i], selection))
					DataGrid_Bookmarks.Rows[i].Selected = true;
			}
			if (selection != null)
				UpdateButtonEnables();
			// Clears the yellow stale highlight that CheckStale sets.
			Button_Refresh.BackColor = System.Drawing.SystemColors.ControlLight;
			lastAccess = appMain.utcTimer + ms_CacheTime;
		}

		void UpdateButtonEnables()
		{
			// Join, Edit and Remove are enabled together whenever LoadSelection finds any entry.
			bool enabled = false;
			bool refreshEnabled = false;
			bool editEnabled = false;

			Entry e = LoadSelection();
			if (e != null)
			{
				enabled = true;
				refreshEnabled = true;
				editEnabled = true;
			}
			if (Button_Join.Enabled != enabled)	Button_Join.Enabled = enabled;
			if (Button_Edit.Enabled != editEnabled)	Button_Edit.Enabled = editEnabled;
			if (Button_Remove.Enabled != refreshEnabled) Button_Remove.Enabled = refreshEnabled;
		}

    	/// <summary>
    	/// Check whether the cache has expired and a refresh is needed.
    	/// </summary>
		public void CheckStale()
		{
			// Unless a refresh moves lastAccess forward, this stays true on every later call, so
			// with AutoRefresh off the button just stays yellow.
			if (appMain.utcTimer > lastAccess)
			{
				if (Settings.ReadInt32("AutoRefresh", 0) == 1)
				{
					UpdateBookmarks();
				}
				else
				{
					if (Button_Refresh.BackColor != Color.Yellow)
						Button_Refresh.BackColor = Color.Yellow;
				}
			}
		}

		void FormLoad(object sender, EventArgs e)
		{
			int x = Settings.ReadInt32("BookmarksFormX", -1);
			int y = Settings.ReadInt32("BookmarksFormY", -1);
			int w = Settings.ReadInt32("BookmarksFormW", this.Width);
			int h = Settings.ReadInt32("BookmarksFormH", this.Height);
			// A stored -1 for both x and y means no saved position. A saved rectangle must fit
			// wholly inside some screen's working area, or the window opens at default bounds.
			if (x != -1 || y != -1)
			{
				bool default_location = true;
				foreach (Screen scr in Screen.AllScreens)
				{
					if (scr.WorkingArea.Contains(new Rectangle(x, y, w, h)))
						default_location = false;
				}
				if (default_location)
					StartPosition = FormStartPosition.WindowsDefaultBounds;
				else
				{
					StartPosition = FormStartPosition.Manual;
					Location = new Point(x, y);
					Width = w;
					Height = h;
				}
			}
			LoadDataSorted();
		}

		void HandleFormClosing(object sender, FormClosingEventArgs e)
		{
			Settings.WriteInt32("BookmarksFormX", Location.X);
			Settings.WriteInt32("BookmarksFormY", Location.Y);
			Settings.WriteInt32("BookmarksFormW", this.Width);
			Settings.WriteInt32("BookmarksFormH", this.Height);
			// A user close is cancelled and the form is hidden, so the same instance and its data
			// can be shown again; other close reasons go ahead.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		void HandleResize(object sender, EventArgs e)
		{
			DataGrid_Bookmarks.Height = this.Height - minHeight;
			DataGrid_Bookmarks.Width = this.Width - minWidth;
		}

		void DataGridCellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Row index -1 is the header row. Column 1 has no case, so it only re-reads the list
			// without sorting.
			if (e.RowIndex == -1)
			{
				lock (appMain.httpLock)
				{
					switch (e.ColumnIndex)
					{
						case 0:	// Name
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) { return o1.name.CompareTo(o2.name); } );
							break;
						case 2:	// Status
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								// Negating the comparison puts true before false, so online
								// servers come first. Ties are ordered by name, and the count
								// cases below sort largest first the same way.
								return o1.online.Equals(o2.online) ? o1.name.CompareTo(o2.name) : -o1.online.CompareTo(o2.online); } );
							break;
						case 3:	// ATC
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								return o1.AtcCount.Equals(o2.AtcCount) ? o1.name.CompareTo(o2.name) : -o1.AtcCount.CompareTo(o2.AtcCount); } );
							break;
						case 4:	// ATC Type
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								return o1.AtcType.Equals(o2.AtcType) ? o1.name.CompareTo(o2.name) : -o1.AtcType.CompareTo(o2.AtcType); } );
							break;
						case 5:	// Users
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								return o1.PilotCount.Equals(o2.PilotCount) ? o1.name.CompareTo(o2.name) : -o1.PilotCount.CompareTo(o2.PilotCount); } );
							break;
						case 6:	// Planes
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								return o1.Planes.Equals(o2.Planes) ? o1.name.CompareTo(o2.name) : -o1.Planes.CompareTo(o2.Planes); } );
							break;
						case 7: // Helicopters
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								return o1.Helicopters.Equals(o2.Helicopters) ? o1.name.CompareTo(o2.name) : -o1.Helicopters.CompareTo(o2.Helicopters); } );
							break;
						case 8:	// Carriers
							appMain.servers.List.Sort(delegate(JfsServer o1, JfsServer o2) {
								return o1.Carriers.Equals(o2.Carriers) ? o1.name.CompareTo(o2.name) : -o1.Carriers.CompareTo(o2.Carriers); } );
							break;
					}
				}
				// Only the order changes, so the kept row index may now point at a different
				// server.
				UpdateBookmarks();
			}
		}
		
		void target_Refresh(object sender, EventArgs e)
		{
			UpdateBookmarks();
		}

		void target_Remove(object sender, EventArgs e)
		{
			Entry select = LoadSelection();
			if (select != null)
			{
				DialogResult answer = MessageBox.Show("Remove '" + select.name + "' from the list?", "JoinFS: Bookmarks", MessageBoxButtons.YesNo);
				if (answer == DialogResult.Yes)
				{
					JfsServer original;
					lock (appMain.httpLock)
					{
						// Entries carry no link to their server, so the first server with the same
						// address is taken as the match.
						original = appMain.servers.List.Find(delegate(JfsServer b) { return b.address.Equals(select.address); });
						if (original != null)
						{
							appMain.servers.List.Remove(original);
							appMain.servers.Save();
						}
					}
					UpdateBookmarks();
					appMain.OnBookmarksChanged();
				}
			}
		}

		void target_Add(object sender, EventArgs e)
		{
			string defAddress = "";
			lock (appMain.httpLock)
			{
				// Prefills the dialog from the current join endpoint, adding the port after a
				// space only when it differs from 6112; port 7000 gives the address followed by "
				// 7000".
				defAddress = Network.NormalizeAddress(appMain.connectionWindow.joinEndpoint.Address.ToString());
				if (appMain.connectionWindow.joinEndpoint.Port != 6112)
					defAddress += " " + appMain.connectionWindow.joinEndpoint.Port;
			}
			NewBookmark bk = new NewBookmark("", defAddress);
			if (bk.ShowDialog() == DialogResult.OK && bk.ValidateEntry())
			{
				lock (appMain.httpLock)
				{
					JfsServer server = new JfsServer();
					server.name = bk.bookmarkName;
					server.address = Network.NormalizeAddress(bk.bookmarkAddress);
					// An empty name or address skips the add, but the list is still re-read and
					// the change is still signalled.
					if (server.name.Length > 0 && server.address.Length > 0)
					{
						// Fills the endpoint from the address, taking 6112 when it gives no port.
						appMain.connectionWindow.ParseHostPort(server.address, 6112, out server.endpoint);
						appMain.servers.List.Add(server);
						appMain.servers.Save();
					}
				}
				UpdateBookmarks();
				appMain.OnBookmarksChanged();
			}
		}

		void target_EditProperties(object sender, EventArgs e)
		{
			Entry select = LoadSelection();
			if (select != null)
			{
				NewBookmark bk = new NewBookmark(select.name, select.address);
				if (bk.ShowDialog() == DialogResult.OK && bk.ValidateEntry())
				{
					lock (appMain.httpLock)
					{
						List<JfsServer> list = appMain.servers.List;
						// Looked up by the address from before the edit, since the dialog may have
						// changed it.
						JfsServer server = list.Find(delegate(JfsServer b) { return b.address.Equals(select.address); });
						if (server != null)
						{
							server.name = bk.bookmarkName;
							server.address = Network.NormalizeAddress(bk.bookmarkAddress);
							appMain.connectionWindow.ParseHostPort(server.address, 6112, out server.endpoint);
							appMain.servers.Save();
						}
					}
					UpdateBookmarks();
					appMain.OnBookmarksChanged();
				}
			}
		}

		void target_Join(object sender, EventArgs e)
		{
			Entry select = LoadSelection();
			// The port part of the stored address is stripped before joining.
			if (select != null)
				appMain.Join(Network.GetAddressNoPort(select.address));
		}

		void target_Activated(object sender, EventArgs e)
		{
			// The setting is read on each activation, so a change to it takes effect the next time
			// the window gains focus.
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
				TopMost = true;
			else
				TopMost = false;
		}

		/// <summary>
		/// With always-on-top set, losing focus keeps the window topmost so it stays in front
		/// without taking the focus back.
		/// </summary>
		void target_Deactivate(object sender, EventArgs e)
		{
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				TopMost = true;
			}
			else
				TopMost = false;
		}
	}
}
