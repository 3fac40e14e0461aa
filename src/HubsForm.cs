using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace JoinFS
{
	/// <summary>
	/// Window containing all discoverd hubs.
	/// </summary>
	public partial class HubsForm : Form
	{
		#region Variables

		/// <summary>
		/// Main form.
		/// </summary>
		private JFS mainForm;

		/// <summary>
		/// Hub list entry.
		/// </summary>
		private class HubEntry
		{
			public string name;
			public Guid guid;
			public string status;
			public bool online;
			public string host;
			public IPEndPoint endpoint;
			public int actorCount;
			public string addresses;
			public int userCount;
			public int atc;
			public int planeCount;
			public int heliCount;
			public string ev;
			public string voip;
			public string about;
			public string version;

			public HubEntry(string name, Guid guid, string status, bool online, string host, IPEndPoint endpoint, int actorCount, string addresses, int userCount, int atc, int planeCount, int heliCount, string eventStr, string voip, string about, string version)
			{
				this.name = name;
				this.guid = guid;
				this.status = status;
				this.online = online;
				this.host = host;
				this.endpoint = endpoint;
				this.actorCount = actorCount;
				this.addresses = addresses;
				this.userCount = userCount;
				this.atc = atc;
				this.planeCount = planeCount;
				this.heliCount = heliCount;
				this.ev = eventStr;
				this.voip = voip;
				this.about = about;
				this.version = version;
			}
		}

		/// <summary>
		/// Rebuilt from scratch by UpdateList and reordered only by the header-click sorts;
		/// AddHubsToWindow must be called after any change so the grid rows match again.
		/// </summary>
		private List<HubEntry> hubList = new List<HubEntry>();

		/// <summary>
		/// Time of the next refresh.
		/// </summary>
		private double refreshTimer;

		/// <summary>
		/// Delay between refreshes.
		/// </summary>
		private const double refreshDelay = 30d;

		#endregion

		#region Dimensions

		/// <summary>
		/// Height not taken by the hub list.
		/// </summary>
		private int heightMax = 300;

		/// <summary>
		/// Width not taken by the hub list.
		/// </summary>
		private int widthMax = 100;

		#endregion

		#region Form1 Members

		private string defaultText = "";

		/// <summary>
		/// Constructor.
		/// </summary>
		public HubsForm(JFS mainForm)
		{
			this.mainForm = mainForm;

			InitializeComponent();

			// Taken after InitializeComponent so these margins reflect the designed layout;
			// OnHubsFormResize keeps them fixed while the grids stretch.
			heightMax = this.Height - dataGrid_HubList.Height;
			widthMax = this.Width - dataGrid_HubList.Width;

			defaultText = this.Text;
		}

		/// <summary>
		/// Expand window on resize.
		/// </summary>
		private void OnHubsFormResize(object sender, EventArgs e)
		{
			// Only the hub list grows in height; the detail grid keeps its designed height and
			// only widens.
			dataGrid_Hub.Width = this.Width - widthMax;
			dataGrid_HubList.Height = this.Height - heightMax;
			dataGrid_HubList.Width = this.Width - widthMax;
		}

		/// <summary>
		/// Toggle list of ignored hubs.
		/// </summary>
		private void OnCheckListIgnoredHubsCheckedChanged(object sender, EventArgs e)
		{
			UpdateList();
		}

		/// <summary>
		/// Call the refresh method.
		/// </summary>
		private void OnRefreshClick(object sender, EventArgs e)
		{
			UpdateList();
		}

		/// <summary>
		/// Join the selected hub.
		/// </summary>
		private void OnButtonJoinClick(object sender, EventArgs e)
		{
			HubEntry hub = GetSelectedHub();
			// The local hub entry has no endpoint, so it can never be joined from here. ToString
			// gives "address:port".
			if (hub != null && hub.endpoint != null)
				mainForm.Join(hub.endpoint.ToString());
		}

		/// <summary>
		/// View the map where all hubs are displayed.
		/// </summary>
		private void OnViewMapButtonClick(object sender, EventArgs e)
		{
			// Opens the map in the default browser through the shell.
			Process.Start("http://hubmap.example/jfs/map");
		}

		/// <summary>
		/// Make the window top most or not top most.
		/// </summary>
		private void OnHubsFormActivated(object sender, EventArgs e)
		{
			if (Config.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				this.TopMost = true;
			}
			else
			{
				this.TopMost = false;
			}
		}

		/// <summary>
		/// Make the window top most or not top most.
		/// </summary>
		private void OnHubsFormDeactivate(object sender, EventArgs e)
		{
			if (Config.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				this.TopMost = true;
				// Keeps this window on top while always-on-top is configured, so losing
				// activation does not leave it behind another window.
			}
			else
			{
				this.TopMost = false;
			}
		}

		/// <summary>
		/// Restore hub window position and size.
		/// </summary>
		private void OnHubsFormLoad(object sender, EventArgs e)
		{
			// -1 means no position has been saved yet; the designed start position is then left as
			// it is.
			int x = Config.ReadInt32("HubsFormX", -1);
			int y = Config.ReadInt32("HubsFormY", -1);
			int width = Config.ReadInt32("HubsFormW", this.Width);
			int height = Config.ReadInt32("HubsFormH", this.Height);
			if (x != -1 || y != -1)
			{
				// check if form lies outside of screen
				bool notFound = true;
				foreach (Screen screen in Screen.AllScreens)
				{
					// The saved rectangle must fit wholly inside one screen's working area. A
					// window spanning two monitors, or one on a monitor that is now gone, falls
					// back to default bounds.
					if (screen.WorkingArea.Contains(new Rectangle(x, y, width, height)))
						notFound = false;
				}

				if (notFound)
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

			// Empty hubs are listed by default when the setting has never been written.
			checklistEmptyHubs.CheckState = Config.ReadInt32("ListEmptyHubs", 1) == 1 ? CheckState.Checked : CheckState.Unchecked;

			UpdateList();
		}

		/// <summary>
		/// Save hub window position and size.
		/// </summary>
		private void OnHubsFormFormClosing(object sender, FormClosingEventArgs e)
		{
			// Position is saved on every close, including the hide-only close below.
			Config.WriteInt32("HubsFormX", this.Location.X);
			Config.WriteInt32("HubsFormY", this.Location.Y);
			Config.WriteInt32("HubsFormW", this.Width);
			Config.WriteInt32("HubsFormH", this.Height);

			if (e.CloseReason == CloseReason.UserClosing)
			{
				// A user close only hides the window so mainForm can keep using and reshowing this
				// instance; other close reasons let the form close.
				e.Cancel = true; // Cancel form close when the user attempts to close the form
				this.Hide();
			}
		}

		/// <summary>
		/// Toggle list of offline hubs
		/// </summary>
		private void OnCheckListEmptyHubsCheckedChanged(object sender, EventArgs e)
		{
			Config.WriteInt32("ListEmptyHubs", checklistEmptyHubs.CheckState == CheckState.Checked ? 1 : 0);
			UpdateList();
		}

		/// <summary>
		/// Request a new list of hubs.
		/// </summary>
		private void OnFindHubsClick(object sender, EventArgs e)
		{
			// The flag is set before the request so the server side sees it when RequestHubs runs.
			mainForm.teaServer.hubRequest = true;
			mainForm.teaServer.RequestHubs();
			mainForm.UpdateStatus();
		}

		#endregion

		#region Hub Methods

		/// <summary>
		/// Return the currently selected hub.
		/// </summary>
		private HubEntry GetSelectedHub()
		{
			// Returns null only when hubList is empty.
			HubEntry hubEntry = null;
			
			// first try and get the one that is selected in the list
			if (dataGrid_HubList.SelectedRows.Count > 0)
			{
				int sel = dataGrid_HubList.SelectedRows[0].Index;
				// Guards against the grid and hubList being briefly out of step while rows are
				// rebuilt.
				if (sel >= 0 && sel < hubList.Count)
					hubEntry = hubList[sel];
			}

			// if nothing selected then try and return first hub in list.
			if (hubEntry == null && hubList.Count > 0)
				hubEntry = hubList[0];

			return hubEntry;
		}

		/// <summary>
		/// Display selected hub in window.
		/// </summary>
		private void ShowSelectedHub(HubEntry entry)
		{
			dataGrid_Hub.Rows.Clear();

			// Without an endpoint this is the local hub, whose details come from the configuration
			// instead.
			if (entry != null && entry.endpoint != null)
			{
				// create the 'ignore' and 'bookmark' icons
				bool ignoredHub;
				bool bookmarkedHub;
				lock (mainForm.lockObject)
				{
					// A hub counts as ignored if either its guid or its address is in the log,
					// matching the filter in UpdateList.
					ignoredHub = mainForm.log.Contains(ref entry.guid) || mainForm.log.Contains(entry.endpoint.Address);
					// Bookmarks are matched by address only, so a bookmark on another port of the
					// same host also marks this hub.
					bookmarkedHub = mainForm.bookmarksForm.Bookmarks.Find(delegate(BookmarksForm.BookmarkEntry b) { return b.endpoint.Address.Equals(entry.endpoint.Address); }) != null;
				}

				dataGrid_Hub.Rows.Add(new object[] { bookmarkedHub, ignoredHub, entry.voip, entry.about, entry.ev});
			}
			else
			{
				if (Config.ReadInt32("Hub", 0) == 1)
				{
					dataGrid_Hub.Rows.Add(new object[] { false, false, Config.ReadString("HubVoIP", 40), Config.ReadString("HubAbout", 40), Config.ReadString("HubEvent", 30) });
				}
			}

			// The link font is copied from the hub list's first row, so styling needs at least one
			// row there too.
			if (dataGrid_Hub.Rows.Count > 0 && dataGrid_HubList.Rows.Count > 0)
			{
				// create links if there is a url inside the text
				if (JFS.ContainsURL(dataGrid_Hub.Rows[0].Cells["ColVoIP"].Value.ToString()))
				{
					dataGrid_Hub.Rows[0].Cells["ColVoIP"].Style.Font = new Font(dataGrid_HubList.Rows[0].Cells["ColUsers"].InheritedStyle.Font, FontStyle.Underline);
					dataGrid_Hub.Rows[0].Cells["ColVoIP"].Style.ForeColor = System.Drawing.Color.DodgerBlue;
				}
				if (JFS.ContainsURL(dataGrid_Hub.Rows[0].Cells["ColAbout"].Value.ToString()))
				{
					dataGrid_Hub.Rows[0].Cells["ColAbout"].Style.Font = new Font(dataGrid_HubList.Rows[0].Cells["ColAtc"].InheritedStyle.Font, FontStyle.Underline);
					dataGrid_Hub.Rows[0].Cells["ColAbout"].Style.ForeColor = System.Drawing.Color.DodgerBlue;
				}
				if (JFS.ContainsURL(dataGrid_Hub.Rows[0].Cells["ColNextEvent"].Value.ToString()))
				{
					dataGrid_Hub.Rows[0].Cells["ColNextEvent"].Style.Font = new Font(dataGrid_HubList.Rows[0].Cells["ColPlanes"].InheritedStyle.Font, FontStyle.Underline);
					dataGrid_Hub.Rows[0].Cells["ColNextEvent"].Style.ForeColor = System.Drawing.Color.DodgerBlue;
				}
			}

			// deselect all cells
			dataGrid_Hub.ClearSelection();
		}

		/// <summary>
		/// Add all hubs discoved to the list of, if enabled, the local hub.
		/// </summary>
		public void UpdateList()
		{
			// Cleared outside the lock; the list is only touched on the UI thread here.
			hubList.Clear();

			lock (mainForm.lockObject)
			{
				// see if we need to add the local hub
				if (Config.ReadInt32("Hub", 0) == 1)
				{
					// Counts only actors that are connected or owned by the hub, so local-only
					// actors are left out.
					ushort totalUsers = 0;
					ushort totalAtc = 0;
					ushort totalPlanes = 0;
					ushort totalHelis = 0;
					foreach (Sim.Actor actor in mainForm.sim.Actors)
					{
						if (mainForm.sim.IsConnected(actor) || actor.owner == Sim.Actor.Owner.Hub)
						{
							if (actor is Sim.User)
								totalUsers++;
							else if (actor is Sim.ATC)
								totalAtc++;
							else if (actor is Sim.Plane)
								totalPlanes++;
							else if (actor is Sim.Helicopter)
								totalHelis++;
						}
					}
					int hubPort;
					string addr;
					mainForm.teaServer.GetLocalAddress(out addr, out hubPort);
					string hubStatus = mainForm.teaServer.localHub.global ? "Global" : "Online";
					// The extra 1 in the actor count includes this machine alongside its connected
					// clients. The null endpoint marks this entry as the local hub everywhere else
					// in the form.
					HubEntry hubEntry = new HubEntry(Config.ReadString("HubName", 25), mainForm.guid, hubStatus, true, "", null, mainForm.teaServer.localHub.clientCount + 1, addr, totalUsers, totalAtc, totalPlanes, totalHelis, Config.ReadString("HubEvent"), Config.ReadString("HubVoip"), Config.ReadString("HubAbout"), mainForm.version);
					hubList.Add(hubEntry);
				}

				// add any discovered hubs
				foreach (TeaServer.Hub hub in mainForm.teaServer.hubs)
				{
					// Hubs that have not yet sent any data are not listed.
					if (hub.received.HasValue())
					{
						// The ignored filter and the empty filter apply independently; a hub must
						// pass both.
						if (checklistIgnoredHubs.CheckState == CheckState.Checked || !(mainForm.log.Contains(hub.endpoint.Address) || mainForm.log.Contains(ref hub.guid)))	// see if we need to list the ignored hubs
						{
							if (checklistEmptyHubs.CheckState == CheckState.Checked || hub.online)	// see if we need to list empty hubs
							{
								// Offline hubs show "-" rather than a status.
								string hubStatus = "-";
								if (hub.online)
								{
									hubStatus = hub.global ? "Global" : "Online";
								}
								HubEntry entry = new HubEntry(hub.name, hub.guid, hubStatus, hub.online, hub.host, hub.endpoint, hub.actorCount, hub.addresses, hub.userCount, hub.atc, hub.planeCount, hub.heliCount, hub.ev, hub.voip, hub.about, hub.version);
								hubList.Add(entry);
							}
						}
					}
				}
			}

			// add the current selected item to the window
			this.Text = defaultText + " (" + hubList.Count + ")";
			AddHubsToWindow();
		}

		/// <summary>
		/// Add all current hubs to the window's datagrid.
		/// </summary>
		public void AddHubsToWindow()
		{
			// Read before the rows are cleared, since clearing the grid drops the selection.
			HubEntry selectedHub = GetSelectedHub();

			// add all these hubs to a listview and sort
			dataGrid_HubList.Rows.Clear();
			foreach (HubEntry hubEntry in hubList)
			{
				dataGrid_HubList.Rows.Add(new object[] { hubEntry.name, hubEntry.status, hubEntry.actorCount, hubEntry.addresses, hubEntry.userCount, hubEntry.atc, hubEntry.planeCount, hubEntry.heliCount, hubEntry.version });
			}
			for (int i = 0; i < hubList.Count && i < dataGrid_HubList.Rows.Count; i++)
			{
				// first set offline hub colors to offline
				dataGrid_HubList.Rows[i].Cells["ColStatus"].Style.BackColor = hubList[i] == null || hubList[i].online ? JFS.OnlineBackColor : JFS.OfflineBackColor;
				dataGrid_HubList.Rows[i].Cells["ColStatus"].Style.ForeColor = hubList[i] == null || hubList[i].online ? JFS.OnlineForeColor : JFS.OfflineForeColor;

				// reselect previous if it still exists
				if (hubList[i] == selectedHub)
					dataGrid_HubList.Rows[i].Selected = true;
			}

			// now that all the hubs have been retrieved, add the currently selected to the window
			ShowSelectedHub(selectedHub);
			UpdateHubsFormJoinButton();

			// force refresh list to disable check button
			btnRefresh.BackColor = SystemColors.ControlLight;

			// set next refresh timer
			refreshTimer = mainForm.counter + refreshDelay;
		}

		/// <summary>
		/// Check if join button should be disabled.
		/// </summary>
		private void UpdateHubsFormJoinButton()
		{
			// only activate the Join button when a hub is available
			bool enabled = false;
			HubEntry hubEntry = GetSelectedHub();
			if (hubEntry != null)
			{
				if (hubEntry.online)
				{
					enabled = true;
				}
			}
			if (btnJoin.Enabled != enabled)
				btnJoin.Enabled = enabled;
		}

		/// <summary>
		/// Little routine that checks if the list of hubs should refresh.
		/// </summary>
		public void CheckRefreshHubs(bool force)
		{
			// With auto refresh off, the list is left alone and only the refresh button turns
			// yellow to prompt the user.
			if (force || mainForm.counter > refreshTimer)
			{
				// check for auto refresh
				if (Config.ReadInt32("AutoRefresh", 0) == 1)
				{
					UpdateList();
				}
				else
				{
					// update refresh button to show user list of hubs has changed
					if (btnRefresh.BackColor != System.Drawing.Color.Yellow)
						btnRefresh.BackColor = System.Drawing.Color.Yellow;
				}
			}
		}

		/// <summary>
		/// Update window when another hub was selected in list.
		/// </summary>
		private void OnHubsFormSelectionChanged(object sender, EventArgs e)
		{
			ShowSelectedHub(GetSelectedHub());
			UpdateHubsFormJoinButton();
		}

		/// <summary>
		/// Hubs header clicked.
		/// </summary>
		private void OnHubsFormCellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Row index -1 is a header click; the grid columns are marked not sortable so the
			// order is kept in hubList and redrawn.
			if (e.RowIndex == -1)
			{
				lock (mainForm.lockObject)
				{
					// Name and status sort ascending; the count, address and version columns sort
					// descending, with ties broken by name ascending.
					switch (e.ColumnIndex)
					{
						// hub name
						case 0: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.name.CompareTo(entry2.name); }); break;

						// hub status
						case 1: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.status.Equals(entry2.status) ? entry1.name.CompareTo(entry2.name) : entry1.status.CompareTo(entry2.status); }); break;

						// hub actors
						case 2: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.actorCount.Equals(entry2.actorCount) ? entry1.name.CompareTo(entry2.name) : -entry1.actorCount.CompareTo(entry2.actorCount); }); break;

						// hub addresses
						case 3: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { if (!entry1.addresses.Length.Equals(entry2.addresses.Length)) return -entry1.addresses.Length.CompareTo(entry2.addresses.Length); return entry1.name.CompareTo(entry2.name); }); break;

						// user count
						case 4: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.userCount.Equals(entry2.userCount) ? entry1.name.CompareTo(entry2.name) : -entry1.userCount.CompareTo(entry2.userCount); }); break;

						// atc count
						case 5: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.atc.Equals(entry2.atc) ? entry1.name.CompareTo(entry2.name) : -entry1.atc.CompareTo(entry2.atc); }); break;

						// plane count
						case 6: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.planeCount.Equals(entry2.planeCount) ? entry1.name.CompareTo(entry2.name) : -entry1.planeCount.CompareTo(entry2.planeCount); }); break;

						// heli count
						case 7: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.heliCount.Equals(entry2.heliCount) ? entry1.name.CompareTo(entry2.name) : -entry1.heliCount.CompareTo(entry2.heliCount); }); break;

						// version
						case 8: hubList.Sort(delegate(HubEntry entry1, HubEntry entry2) { return entry1.version.Equals(entry2.version) ? entry1.name.CompareTo(entry2.name) : -entry1.version.CompareTo(entry2.version); }); break;
					}
				}
				AddHubsToWindow();
			}
		}

		/// <summary>
		/// Handle a click on the details of the selected hub.
		/// </summary>
		private void OnHubCellClick(object sender, DataGridViewCellEventArgs e)
		{
			HubEntry hubEntry = GetSelectedHub();
			if (hubEntry != null && e.RowIndex >= 0)
			{
				int column = e.ColumnIndex;
				switch (column)
				{
					// Clicking the ignore cell toggles: an already ignored hub is unignored at
					// once without asking, by both guid and address.
					case 1:			// display ignored hubs
						{
							if (hubEntry.endpoint == null)
							{
								MessageBox.Show("You can not ignore this hub", "JoinFS: Hubs");
							}
							else
							{
								bool bGuid;
								bool bIp;
								lock (mainForm.lockObject)
								{
									bGuid = mainForm.log.Contains(ref hubEntry.guid);
									bIp = mainForm.log.Contains(hubEntry.endpoint.Address);
								}
								if (bGuid || bIp)
								{
									lock (mainForm.lockObject)
									{
										mainForm.log.Remove(ref hubEntry.guid);
										mainForm.log.Remove(hubEntry.endpoint.Address);
									}
								}
								else if (MessageBox.Show("Ignore the selected Hub?", "JoinFS: Hubs", MessageBoxButtons.YesNo) == DialogResult.Yes)
								{
									lock (mainForm.lockObject)
									{
										mainForm.log.Add(ref hubEntry.guid);
										mainForm.log.Add(hubEntry.endpoint.Address);
									}
								}
								UpdateList();
							}
						}
						break;

					// display bookmarked hubs
					case 0:
						{
							if (hubEntry.endpoint == null)
							{
								MessageBox.Show("You can not bookmark this hub", "JoinFS: Hubs");
							}
							else
							{
								List<BookmarksForm.BookmarkEntry> bookmarks = null;
								lock (mainForm.lockObject)
								{
									// Matched by address only, like the bookmark check in
									// ShowSelectedHub; each match is offered for removal
									// separately.
									bookmarks = mainForm.bookmarksForm.Bookmarks.FindAll(delegate(BookmarksForm.BookmarkEntry b) { return b.endpoint.Address.Equals(hubEntry.endpoint.Address); });
								}
								if (bookmarks != null && bookmarks.Count > 0)
								{
									foreach (BookmarksForm.BookmarkEntry bookmark in bookmarks)
									{
										if (MessageBox.Show("Remove '" + bookmark.name + "' from the bookmark list?", "JoinFS: Bookmarks", MessageBoxButtons.YesNo) == DialogResult.Yes)
										{
											lock (mainForm.lockObject)
											{
												mainForm.bookmarksForm.Bookmarks.Remove(bookmark);
												mainForm.bookmarksForm.Save();
											}
											ShowSelectedHub(hubEntry);
											mainForm.BookmarkListUpdated();
											if (mainForm.hubsForm.Visible)
											{
												// Redraws through the main form's reference, which
												// refills rows in the current hubList order.
												mainForm.hubsForm.AddHubsToWindow();
											}
										}
									}
								}
								else
								{
									lock (mainForm.lockObject)
									{
										BookmarksForm.BookmarkEntry entry = new BookmarksForm.BookmarkEntry();
										entry.name = hubEntry.name;
										entry.fqdn = TeaServer.GetFQDN(hubEntry.host);
										// A bookmark is stored only when both the name and the
										// resolved domain name are non-empty; otherwise nothing is
										// added but the view is still refreshed.
										if (entry.name.Length > 0 && entry.fqdn.Length > 0)
										{
											// 6112 is the port given to the bookmark's endpoint,
											// not the port of the listed hub.
											mainForm.teaServer.GetAddressFromFQDN(entry.fqdn, 6112, out entry.endpoint);
											mainForm.bookmarksForm.Bookmarks.Add(entry);
											mainForm.bookmarksForm.Save();
										}
									}
									ShowSelectedHub(hubEntry);
									mainForm.BookmarkListUpdated();
									if (mainForm.hubsForm.Visible)
									{
										mainForm.hubsForm.AddHubsToWindow();
									}
								}
							}
						}
						break;

					// display VoiceChat url
					case 2: 
						{
							// Columns 2 to 4 hand the stored text to JFS.CheckWebPage; whether it
							// is a link is decided there.
							JFS.CheckWebPage(hubEntry.voip);
							break;
						}

					// display info url
					case 3: 
						{ 
							JFS.CheckWebPage(hubEntry.about);
							break;
						}

					// display event url
					case 4:
						{
							JFS.CheckWebPage(hubEntry.ev);
							break;
						}
				}
			}
		}

		#endregion
	}
}
