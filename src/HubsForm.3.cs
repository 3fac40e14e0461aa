/*
 * Shows the hubs the network knows of, plus this instance's own hub when hosting, and lets the
 * user filter, sort, join, ignore and bookmark them. RefreshList copies peer data into hubs under
 * a lock on the main window. RefreshWindow then rebuilds the grid rows from hubs in the same
 * order, so a row index is also a hubs index. Selecting a row fills the details grid and sets the
 * Join button through GetSelectedHub. CheckRefresh, called from the main window, compares the main
 * clock with refreshTime, which each RefreshWindow pushes forward by REFRESH_INTERVAL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace JoinFS
{
	public partial class HubsForm : Form
	{
		private const double REFRESH_INTERVAL = 30d;

		private MainForm main = null;

		private double refreshTime = 0d;

		public HubsForm(MainForm main)
		{
			this.main = main;

			InitializeComponent();

			// Measured after InitializeComponent so the resource sizes apply. HubsForm_Resize
			// keeps these gaps between the form edges and the list, and they replace the field
			// defaults.
			listHeightMargin = Height - DataGrid_HubList.Height;
			listWidthMargin = Width - DataGrid_HubList.Width;
		}

		/// <summary>
		/// Maps the selected grid row to the hubs entry at the same index. With no selection, or an
		/// index outside hubs, it falls back to the first hub, and it returns null only when hubs
		/// is empty.
		/// </summary>
		private HubInfo GetSelectedHub()
		{
			HubInfo hubInfo = null;

			if (DataGrid_HubList.SelectedRows.Count > 0)
			{
				int index = DataGrid_HubList.SelectedRows[0].Index;

				if (index >= 0 && index < hubs.Count)
				{
					hubInfo = hubs[index];
				}
			}

			if (hubInfo == null && hubs.Count > 0)
			{
				hubInfo = hubs[0];
			}

			return hubInfo;
		}

		/// <summary>
		/// Refills the one-row details grid with the bookmark and ignore flags and the VoIP and
		/// about text. For a null hub, or one with no endpoint (the hosted entry), it shows the
		/// local hosting settings with both flags false, but only while hosting; otherwise the grid
		/// stays empty.
		/// </summary>
		private void UpdateHubDetails(HubInfo hubInfo)
		{
			bool ignored, bookmarked;

			DataGrid_Hub.Rows.Clear();

			if (hubInfo != null && hubInfo.endPoint != null)
			{
				// The blacklist and bookmarks are shared with the main window, so they are read
				// under its lock. A hub counts as ignored if either its guid or its address is
				// listed, and bookmarks match on the address alone, whatever the port.
				lock (main)
				{
					ignored = main.log.BlacklistContains(ref hubInfo.guid) || main.log.BlacklistContains(hubInfo.endPoint.Address);
					bookmarked = main.bookmarks.list.Find(delegate(Bookmarks.Bookmark bookmark)
					{
						return bookmark.endPoint.Address.Equals(hubInfo.endPoint.Address);
					}) != null;
				}

				DataGrid_Hub.Rows.Add(
					bookmarked,
					ignored,
					hubInfo.voip,
					hubInfo.about);
			}
			else if (Settings.ReadInt32("Hub", 0) == 1)
			{
				DataGrid_Hub.Rows.Add(
					false,
					false,
					Settings.ReadString("HubVoIP", 40),
					Settings.ReadString("HubAbout", 40));
			}

			// Cells 2 and 3 hold the VoIP and about text. When they contain a link they are drawn
			// underlined in blue, and DataGrid_Hub_CellClick opens them.
			if (DataGrid_Hub.Rows.Count > 0 && DataGrid_HubList.Rows.Count > 0)
			{
				if (MainForm.ContainsUrl(DataGrid_Hub.Rows[0].Cells[2].Value.ToString()))
				{
					DataGrid_Hub.Rows[0].Cells[2].Style.Font =
						new Font(DataGrid_HubList.Rows[0].Cells[2].InheritedStyle.Font, FontStyle.Underline);
					DataGrid_Hub.Rows[0].Cells[2].Style.ForeColor = Color.DodgerBlue;
				}

				if (MainForm.ContainsUrl(DataGrid_Hub.Rows[0].Cells[3].Value.ToString()))
				{
					DataGrid_Hub.Rows[0].Cells[3].Style.Font =
						new Font(DataGrid_HubList.Rows[0].Cells[3].InheritedStyle.Font, FontStyle.Underline);
					DataGrid_Hub.Rows[0].Cells[3].Style.ForeColor = Color.DodgerBlue;
				}
			}

			DataGrid_Hub.ClearSelection();
		}

		/// <summary>
		/// Rebuilds hubs from the local hosting entry and the network hub list under
		/// the main window's lock, then redraws. The order of hubs decides the row order.
		/// </summary>
		public void RefreshList()
		{
			// Clearing first means each call rebuilds from scratch. The hosted entry, when
			// present, is added first, so it always takes row 0, ahead of any sort of the peer
			// list.
			hubs.Clear();

			ushort planes, helicopters, boats, vehicles;
			String atc;
			int atcLevel;

			HubInfo hubInfo;

			lock (main)
			{
				// Add an entry for the hub that we are hosting.

				if (Settings.ReadInt32("Hub", 0) == 1)
				{
					planes = 0;
					helicopters = 0;
					boats = 0;
					vehicles = 0;

					// Counts, by type, the objects that pass IsBroadcast or have the owner value
					// shown; objects of any other type are not counted.
					foreach (ðõä.ãúä obj in main.sim.aircrafts)
					{
						if (main.sim.IsBroadcast(obj) || obj.owner == ðõä.ãúä.Owner.æãùúÿæë)
						{
							if (obj is ðõä.ôèëüÿ)
							{
								planes++;
							}
							else if (obj is ðõä.ñãàèäàðñãà)
							{
								helicopters++;
							}
							else if (obj is ðõä.éúçá)
							{
								boats++;
							}
							else if (obj is ðõä.ùòõäöéô)
							{
								vehicles++;
							}
						}
					}

					main.network.GetAtcCount(out atc, out atcLevel);

					// The null endpoint marks this entry as the hosted hub elsewhere in the form.
					// Users is the node count plus one, so 3 nodes give 4.
					hubInfo = new HubInfo(
						Settings.ReadString("HubName", 25),
						main.guid,
						"Online",
						true,	
						"",
						null,
						main.network.core.NodeCount + 1,
						atc,
						planes,
						helicopters,
						boats,
						vehicles,
						Settings.ReadString("HubEvent"),
						Settings.ReadString("HubVoip"),
						Settings.ReadString("HubAbout"));

					hubs.Add(hubInfo);
				}

				foreach (Network.PeerInfo hub in main.network.activePeers)
				{
					// A peer is listed only if it passes both filters: it must not be blacklisted
					// by address or guid unless ignored hubs are shown, and it must be online
					// unless offline hubs are shown. For example, an offline blacklisted peer
					// needs both boxes checked.
					if (Check_ListIgnoredHubs.CheckState == CheckState.Checked || !(main.log.BlacklistContains(hub.address.Address) || main.log.BlacklistContains(ref hub.guid)))
					{
						if (Check_ListOfflineHubs.CheckState == CheckState.Checked || hub.online)
						{
							hubInfo = new HubInfo(
								hub.name,
								hub.guid,
								hub.online ? "Online" : "-",
								hub.online,
								hub.addressString,
								hub.address,
								hub.users,
								hub.atcAirport,
								hub.planes,
								hub.helicopters,
								hub.boats,
								hub.vehicles,
								hub.hubEvent,
								hub.voip,
								hub.about);

							hubs.Add(hubInfo);
						}
					}					
				}
			}

			RefreshWindow();
		}

		public void RefreshWindow()
		{
			// Read before the rows are cleared. Because hubs has already been rebuilt, this picks
			// the new entry at the old row position, so the selection is kept by position rather
			// than by hub.
			HubInfo selected = GetSelectedHub();

			DataGrid_HubList.Rows.Clear();

			foreach (HubInfo hubInfo in hubs)
			{
				DataGrid_HubList.Rows.Add(
					hubInfo.name,
					hubInfo.status,
					hubInfo.users,
					hubInfo.atc,
					hubInfo.planes,
					hubInfo.helicopters,
					hubInfo.boats,
					hubInfo.vehicles,
					hubInfo.hubEvent);
			}

			// Loops over the shorter of hubs and rows, and a null entry is coloured as online.
			for (int index = 0; index < hubs.Count && index < DataGrid_HubList.Rows.Count; index++)
			{
				// Indicate online/offline.

				DataGrid_HubList.Rows[index].Cells[1].Style.BackColor = hubs[index] == null || hubs[index].online ? Colours.onlineBackColor : Colours.offlineBackColor;
				DataGrid_HubList.Rows[index].Cells[1].Style.ForeColor = hubs[index] == null || hubs[index].online ? Colours.onlineForeColor : Colours.offlineForeColor;

				// Make links clickable.

				if (hubs[index] != null && MainForm.ContainsUrl(hubs[index].hubEvent))
				{
					DataGrid_HubList.Rows[index].Cells[8].Style.Font =
						new Font(DataGrid_HubList.Rows[index].Cells[8].InheritedStyle.Font, FontStyle.Underline);
					DataGrid_HubList.Rows[index].Cells[8].Style.ForeColor = Color.DodgerBlue;
				}

				// Show the previously selected hub as selected.

				if (hubs[index] == selected)
				{
					DataGrid_HubList.Rows[index].Selected = true;
				}
			}

			UpdateHubDetails(selected);

			UpdateJoinButton();

			// Clears the yellow due marker and schedules the next check; for example, a
			// CurrentTime of 100 gives a refreshTime of 130.
			Button_Refresh.BackColor = SystemColors.ControlLight;
			refreshTime = main.CurrentTime + REFRESH_INTERVAL;
		}

		/// <summary>
		/// Sets the hub status on the Join button.
		/// </summary>
		private void UpdateJoinButton()
		{
			bool enabled = false;

			HubInfo hubInfo = GetSelectedHub();

			// Check that an online hub is selected.

			if (hubInfo != null && hubInfo.online)
			{
				// We can join this hub.

				enabled = true;
			}

			// Writes Enabled only when it actually changes.
			if (Button_Join.Enabled != enabled)
			{
				Button_Join.Enabled = enabled;
			}
		}

		/// <summary>
		/// Called repeatedly from outside this form. Once the interval passes, the list either
		/// refreshes itself or marks the Refresh button yellow, depending on AutoRefresh.
		/// </summary>
		/// <summary>
		/// The main window's rebuild (View menu).
		/// </summary>
		public void UpdateList()
		{
			RefreshList();
		}

		/// <summary>
		/// The main window's periodic check (5 s timer).
		/// </summary>
		public void UpdateDisplay()
		{
			CheckRefresh();
		}

		/// <summary>
		/// Does nothing until main.CurrentTime passes refreshTime. After that, with AutoRefresh set
		/// to 1 it rebuilds the list, which also moves refreshTime on. Otherwise it turns the
		/// Refresh button yellow, and the list stays due until the user refreshes.
		/// </summary>
		public void CheckRefresh()
		{
			if (main.CurrentTime > refreshTime)
			{
				if (Settings.ReadInt32("AutoRefresh", 0) == 1)
				{
					RefreshList();
				}
				else if (Button_Refresh.BackColor != Color.Yellow)
				{
					Button_Refresh.BackColor = Color.Yellow;
				}
			}
		}

		private void HubsForm_Load(object sender, EventArgs e)
		{
			// A value of -1 means no position was saved, and the saved size defaults to the
			// designer size.
			int x = Settings.ReadInt32("HubsFormX", -1);
			int y = Settings.ReadInt32("HubsFormY", -1);
			int width = Settings.ReadInt32("HubsFormW", Width);
			int height = Settings.ReadInt32("HubsFormH", Height);

			// Saved bounds are used only if the whole rectangle lies inside one screen's working
			// area; otherwise the window opens at the default bounds.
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
					StartPosition = FormStartPosition.WindowsDefaultBounds;
				}
				else
				{
					StartPosition = FormStartPosition.Manual;

					Location = new Point(x, y);
					Width = width;
					Height = height;
				}
			}

			// Reflect that we show empty hubs.

			Check_ListOfflineHubs.CheckState =
				Settings.ReadInt32("ListEmptyHubs", 1) == 1 ?
				CheckState.Checked :
				CheckState.Unchecked;

			// Changing the check state above raises CheckedChanged, which writes the setting back
			// and rebuilds the list. This call covers the case where the state did not change.
			RefreshList();
		}

		private void HubsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			Settings.Write("HubsFormX", Location.X);
			Settings.Write("HubsFormY", Location.Y);
			Settings.Write("HubsFormW", Width);
			Settings.Write("HubsFormH", Height);

			// Position and size are saved on every close. A close by the user is cancelled and the
			// form is hidden so the same instance can be shown again, while other close reasons
			// let the form close.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;

				Hide();
			}
		}

		private void DataGrid_HubList_SelectionChanged(object sender, EventArgs e)
		{
			UpdateHubDetails(GetSelectedHub());
			UpdateJoinButton();
		}

		private void DataGrid_HubList_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			HubInfo hubInfo;

			// Row -1 is the header, and clicking a column there sorts the network peer list
			// itself, under the main lock, then rebuilds. Counts and text sort descending, with
			// name ascending as the tie-break: for users 5 and 3, -(5.CompareTo(3)) is -1, so 5
			// comes first. Status puts online hubs first, and the hosted entry is not in this
			// list, so it stays on top.
			if (e.RowIndex == -1)
			{
				// order by...

				lock (main)
				{
					switch (e.ColumnIndex)
					{
						case 0:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.name.CompareTo(b.name);
						});

							break;
						case 1:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.online.Equals(b.online) ? a.name.CompareTo(b.name) : -a.online.CompareTo(b.online);
						});

							break;
						case 2:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.users.Equals(b.users) ? a.name.CompareTo(b.name) : -a.users.CompareTo(b.users);
						});

							break;
						case 3:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.atcAirport.Equals(b.atcAirport) ? a.name.CompareTo(b.name) : -a.atcAirport.CompareTo(b.atcAirport);
						});

							break;
						case 4:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.planes.Equals(b.planes) ? a.name.CompareTo(b.name) : -a.planes.CompareTo(b.planes);
						});

							break;
						case 5:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.helicopters.Equals(b.helicopters) ? a.name.CompareTo(b.name) : -a.helicopters.CompareTo(b.helicopters);
						});

							break;
						case 6:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.boats.Equals(b.boats) ? a.name.CompareTo(b.name) : -a.boats.CompareTo(b.boats);
						});

							break;
						case 7:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.vehicles.Equals(b.vehicles) ? a.name.CompareTo(b.name) : -a.vehicles.CompareTo(b.vehicles);
						});

							break;
						case 8:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.hubEvent.Equals(b.hubEvent) ? a.name.CompareTo(b.name) : -a.hubEvent.CompareTo(b.hubEvent);
						});

							break;
						case 9:
							main.network.activePeers.Sort(delegate(Network.PeerInfo a, Network.PeerInfo b)
						{
							return a.versionString.Equals(b.versionString) ? a.name.CompareTo(b.name) : -a.versionString.CompareTo(b.versionString);
						});

							break;
					}
				}

				RefreshList();
			}
			else
			{
				// On a data row, only the event column (8) acts, by opening its link.
				hubInfo = GetSelectedHub();

				if (hubInfo != null)
				{
					switch (e.ColumnIndex)
					{
						case 8:
							MainForm.OpenUrl(hubInfo.hubEvent);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Acts on the selected hub rather than the clicked row, because the details grid has one
		/// row. Column 1 toggles ignore, column 0 toggles bookmark, and columns 2 and 3 open links.
		/// </summary>
		private void DataGrid_Hub_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			HubInfo hubInfo = GetSelectedHub();

			if (hubInfo != null && e.RowIndex >= 0)
			{
				switch (e.ColumnIndex)
				{
					case 1:
						{
							// The hosted entry has no endpoint, so it can be neither ignored nor
							// bookmarked.
							if (hubInfo.endPoint == null)
							{
								MessageBox.Show("You can not ignore this hub", "JoinFS: Hubs");

								break;
							}

							bool guidIgnored;
							bool addressIgnored;

							lock (main)
							{
								guidIgnored = main.log.BlacklistContains(ref hubInfo.guid);
								addressIgnored = main.log.BlacklistContains(hubInfo.endPoint.Address);
							}

							// Un-ignoring removes both the guid and the address entries, whichever
							// matched. Ignoring asks first and then adds both, and either entry
							// alone is enough to hide the hub from the list.
							if (guidIgnored || addressIgnored)
							{
								// Hub is currently ignored, so remove it.

								lock (main)
								{
									main.log.BlacklistRemove(ref hubInfo.guid);
									main.log.BlacklistRemove(hubInfo.endPoint.Address);
								}
							}
							else
							{
								// Hub is currently listed, so ignore it.

								DialogResult result = MessageBox.Show("Ignore the selected Hub?", "JoinFS: Hubs", MessageBoxButtons.YesNo);

								if (result == DialogResult.Yes)
								{
									lock (main)
									{
										main.log.BlacklistAdd(ref hubInfo.guid);
										main.log.BlacklistAdd(hubInfo.endPoint.Address);
									}
								}
							}

							RefreshList();

							break;
						}

					case 0:
						{
							if (hubInfo.endPoint == null)
							{
								MessageBox.Show("You can not bookmark this hub", "JoinFS: Hubs");

								break;
							}

							List<Bookmarks.Bookmark> found;

							lock (main)
							{
								// Matches on the address only, so several bookmarks with different
								// ports can be found, and each one is offered for removal with its
								// own prompt.
								found = main.bookmarks.list.FindAll(delegate(Bookmarks.Bookmark bookmark)
								{
									return bookmark.endPoint.Address.Equals(hubInfo.endPoint.Address);
								});
							}

							if (found != null && found.Count > 0)
							{
								foreach (Bookmarks.Bookmark bookmark in found)
								{
									// Server is currently bookmarked, so delete it.

									DialogResult result = MessageBox.Show("Remove '" + bookmark.name + "' from the bookmark list?", "JoinFS: Bookmarks", MessageBoxButtons.YesNo);

									if (result == DialogResult.Yes)
									{
										lock (main)
										{
											main.bookmarks.list.Remove(bookmark);
											main.bookmarks.Save();
										}

										UpdateHubDetails(hubInfo);
										main.UI_UpdateJoinCombo();

										// Notify the bookmarks form of the change.

										if (main.bookmarksForm.Visible)
										{
											main.bookmarksForm.RefreshWindow();
										}
									}
								}
							}
							else
							{
								// Server is not bookmarked, so add it.

								lock (main)
								{
									// Add the bookmark.

									Bookmarks.Bookmark bookmark = new Bookmarks.Bookmark();

									bookmark.name = hubInfo.name;
									bookmark.address = Network.DecodeIpAddress(hubInfo.address);

									// Nothing is added when the name or the decoded address is
									// empty, but the details and the join list are still refreshed
									// afterwards.
									if (bookmark.name.Length > 0 && bookmark.address.Length > 0)
									{
										// The default port is used when the address does not give
										// one.
										main.network.ResolvePeerAddress(bookmark.address, Network.DefaultPort, out bookmark.endPoint);

										// A hub's address carries its port; the bookmark keeps the
										// port apart, as the bookmarks list and Join read it.
										bookmark.address = bookmark.address.Split(':')[0];
										bookmark.port = (ushort)bookmark.endPoint.Port;

										main.bookmarks.list.Add(bookmark);
										main.bookmarks.Save();
									}
								}

								UpdateHubDetails(hubInfo);
								main.UI_UpdateJoinCombo();

								// Notify the bookmarks form of the change.

								if (main.bookmarksForm.Visible)
								{
									main.bookmarksForm.RefreshWindow();
								}
							}

							break;
						}
					case 2:
						MainForm.OpenUrl(hubInfo.voip);
						break;
					case 3:
						MainForm.OpenUrl(hubInfo.about);
						break;
				}
			}
		}


		#region class HubInfo

		/// <summary>
		/// Stores important attributes of a hub. Used for sorting the list of hubs.
		/// </summary>
		private class HubInfo
		{
			public string name;
			public Guid guid;
			public string status;
			public bool online;
			public string address;
			/// <summary>
			/// Null for the hosted entry; the details grid, ignore, bookmark and Join each test it.
			/// </summary>
			public IPEndPoint endPoint;
			public int users;
			public string atc;
			public int planes;
			public int helicopters;
			public int boats;
			public int vehicles;
			public string hubEvent;
			public string voip;
			public string about;

			public HubInfo(string name,
				Guid guid,
				string status,
				bool online,
				string address,
				IPEndPoint endPoint,
				int users,
				string atc,
				int planes,
				int helicopters,
				int boats,
				int vehicles,
				string hubEvent,
				string voip,
				string about)
			{
				this.name = name;
				this.guid = guid;
				this.status = status;
				this.online = online;
				this.address = address;
				this.endPoint = endPoint;
				this.users = users;
				this.atc = atc;
				this.planes = planes;
				this.helicopters = helicopters;
				this.boats = boats;
				this.vehicles = vehicles;
				this.hubEvent = hubEvent;
				this.voip = voip;
				this.about = about;
			}
		}
		#endregion

		// contains all displayed hubs
		private List<HubInfo> hubs = new List<HubInfo>();

		/// <summary>
		/// These are defaults only; the constructor replaces both with the measured gaps.
		/// </summary>
		private int listHeightMargin = 300;
		private int listWidthMargin = 100;

		#region Resize

		/// <summary>
		/// Keeps both grids' gaps to the form edges constant: a form 800 wide with a margin of 100
		/// gives a list 700 wide. Only the list grows in height.
		/// </summary>
		private void HubsForm_Resize(object sender, EventArgs e)
		{
			DataGrid_Hub.Width = Width - listWidthMargin;
			DataGrid_HubList.Height = Height - listHeightMargin;
			DataGrid_HubList.Width = Width - listWidthMargin;
		}

		#endregion

		private void Check_ListIgnoredHubs_CheckedChanged(object sender, EventArgs e)
		{
			RefreshList();
		}

		private void Button_Refresh_Click(object sender, EventArgs e)
		{
			RefreshList();
		}

		private void Button_Join_Click(object sender, EventArgs e)
		{
			HubInfo hubInfo = GetSelectedHub();

			// The hosted entry has no endpoint, so it cannot be joined from here; for other hubs
			// the endpoint text is passed to main.Join.
			if (hubInfo != null && hubInfo.endPoint != null)
			{
				main.Join(hubInfo.endPoint.ToString());
			}
		}

		private void Button_ViewMap_Click(object sender, EventArgs e)
		{
			// Open the online map.

			Process.Start("http://map.example/jfs/map");
		}

		/// <summary>
		/// The setting is read on every activation and deactivation, so a change to AlwaysOnTop
		/// takes effect the next time the form gains or loses focus.
		/// </summary>
		private void HubsForm_Activated(object sender, EventArgs e)
		{
			// When AlwaysOnTop is set, this form is kept topmost, also when it is deactivated.
			if (Settings.ReadInt32("AlwaysOnTop", 0) == 1)
			{
				TopMost = true;
			}
			else
			{
				TopMost = false;
			}
		}

		private void HubsForm_Deactivate(object sender, EventArgs e)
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

		private void Check_ListOfflineHubs_CheckedChanged(object sender, EventArgs e)
		{
			// Stored as 1 or 0, and read back by HubsForm_Load with 1 as the default.
			Settings.Write("ListEmptyHubs", Check_ListOfflineHubs.CheckState == CheckState.Checked ? 1 : 0);
			RefreshList();
		}
	}
}
