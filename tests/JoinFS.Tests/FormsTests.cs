using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using JoinFS;
using Microsoft.FlightSimulator.SimConnect;
using Xunit;

namespace JoinFS.Tests
{
	/// <summary>
	/// The list windows of the View menu, opened from the menu of the shared main window and worked
	/// through their own buttons and grids on its UI thread, as a user would.
	/// </summary>
	public class FormsTests
	{
		// one minute of arc, in radians: one nautical mile north or south
		const double Minute = Math.PI / (180.0 * 60.0);

		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// Runs on the main window's UI thread, giving up after a while instead of hanging.
		/// </summary>
		static T OnUi<T>(Func<T> f)
		{
			MainForm main = TestHost.Main;
			IAsyncResult result = main.BeginInvoke(f);
			Assert.True(result.AsyncWaitHandle.WaitOne(30000), "the UI thread did not answer");
			return (T)main.EndInvoke(result);
		}

		/// <summary>
		/// The user's aircraft as the simulator has it now: its place and attitude, and its velocity over the ground.
		/// </summary>
		static void UserInSimulator(out ðõä.èåì position, out ðõä.ìâü velocity)
		{
			StandInObject user = SimConnect.StandInObjects[0];
			position = new ðõä.èåì
			{
				òôñïïûíã = user.Value("PLANE LATITUDE", null), âééÿûñüïû = user.Value("PLANE LONGITUDE", null), ôãëóíøúì = user.Value("PLANE ALTITUDE", null),
				ãèùåñ = (float)user.Value("PLANE PITCH DEGREES", null), ùùåú = (float)user.Value("PLANE BANK DEGREES", null), ëðççøøã = (float)user.Value("PLANE HEADING DEGREES TRUE", null)
			};
			velocity = new ðõä.ìâü { x = (float)user.Value("VELOCITY WORLD X", null), y = (float)user.Value("VELOCITY WORLD Y", null), z = (float)user.Value("VELOCITY WORLD Z", null) };
		}

		/// <summary>
		/// Puts the user's aircraft back as UserInSimulator read it, once the work thread no longer flies it for another user.
		/// </summary>
		static void PutBack(MainForm main, ðõä.èåì position, ðõä.ìâü velocity)
		{
			TestHost.WaitFor(() => main.sim.userAircraft == null || !main.sim.userAircraft.éáòììôîéóôÿàíåóüìüþ);
			lock (main)
			{
				if (main.sim.userAircraft == null)
				{
					return;
				}
				main.sim.UpdateObject(main.sim.userAircraft, position, velocity);
			}
			// until the simulator's next frame flies it on at that velocity
			StandInObject user = SimConnect.StandInObjects[0];
			TestHost.WaitFor(() => Math.Abs(user.Value("VELOCITY WORLD X", null) - velocity.x) + Math.Abs(user.Value("VELOCITY WORLD Z", null) - velocity.z) < 0.1, 2);
		}

		static void Menu(MainForm main, string item)
		{
			TestHost.Get<MenuItem>(main, item).PerformClick();
		}

		static void Click(Form form, string button)
		{
			TestHost.Get<Button>(form, button).PerformClick();
		}

		static void CellClick(Form form, string handler, int column, int row)
		{
			form.GetType().GetMethod(handler, Private).Invoke(form, new object[] { null, new DataGridViewCellEventArgs(column, row) });
		}

		static int Select(DataGridView grid, int column, string text)
		{
			int row = grid.Rows.Cast<DataGridViewRow>().First(r => text.Equals(r.Cells[column].Value)).Index;
			grid.ClearSelection();
			grid.Rows[row].Selected = true;
			return row;
		}


		/// <summary>
		/// Answers the next message box that has the given caption with the given button.
		/// </summary>
		static void AnswerMessage(string caption, DialogResult button, Action shown = null)
		{
			TestHost.Answer(f => f.Text == caption && f.GetType().Assembly != typeof(MainForm).Assembly, f =>
			{
				if (shown != null)
				{
					shown();
				}
				f.DialogResult = button;
			});
		}

		/// <summary>
		/// Lists an aircraft of the given user as the network layer does, at the given offsets (radians
		/// north, and radians of a great circle east) from the user's aircraft. Call under lock(main):
		/// the simulator delists the aircraft of an unknown user soon.
		/// </summary>
		static ðõä.éùáàöåÿõ Listed(MainForm main, ushort node, uint netId, double north, double east)
		{
			ðõä.èåì user = main.sim.userAircraft.õúääçãøçêïû;
			ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
			data.òôñïïûíã = user.òôñïïûíã + north;
			data.âééÿûñüïû = user.âééÿûñüïû + east / Math.Cos(user.òôñïïûíã);
			data.ôãëóíøúì = 1000;
			return main.sim.UpdateAircraft(node, netId, true, true, "NET" + netId, "Network Model", 1, main.CurrentTime, ref data, new ðõä.þôôæîéàîÿìøÿùêóùùåôîã());
		}

		/// <summary>
		/// Lists a network aircraft, shows View → Aircraft, selects its row and reads its distance
		/// and, from the details grid, its bearing. It is delisted before the simulator sees it.
		/// </summary>
		static string[] AircraftAt(MainForm main, uint netId, double north, double east)
		{
			return OnUi(() =>
			{
				lock (main)
				{
					Listed(main, 7, netId, north, east);
					try
					{
						Menu(main, "menuViewAircraft");
						DataGridView list = TestHost.Get<DataGridView>(main.aircraftForm, "aircraftGrid");
						int row = Select(list, 0, "NET" + netId);
						DataGridView details = TestHost.Get<DataGridView>(main.aircraftForm, "aircraftFeaturesGrid");
						return new[] { (string)list.Rows[row].Cells["ColDistance"].Value, (string)details.Rows[0].Cells["ColBearing"].Value };
					}
					finally
					{
						main.sim.DeleteObject((ushort)7, netId);
					}
				}
			});
		}

		[Fact]
		public void AircraftListsANetworkAircraftWithItsDistanceAndBearing()
		{
			MainForm main = TestHost.Connected();
			Assert.Equal(new[] { "1.00 nm", "000" }, AircraftAt(main, 61, Minute, 0));
			// a nautical mile west tells latitude and longitude apart
			Assert.Equal(new[] { "1.00 nm", "270" }, AircraftAt(main, 62, 0, -Minute));
		}

		[Fact]
		public void AircraftColumnsAndButtonsActOnTheirAircraft()
		{
			MainForm main = TestHost.Connected();
			const ushort node = 8;
			double target = 0;
			// follow gives the user's aircraft the target's place, heading and speed: it is put back at the end
			ðõä.èåì position;
			ðõä.ìâü velocity;
			UserInSimulator(out position, out velocity);
			try
			{
				object[] seen = OnUi(() =>
				{
					lock (main)
					{
						main.network.NodeInfo[node] = new Network.UserInfo { nickname = "Ann", guid = Guid.NewGuid() };
						ðõä.éùáàöåÿõ aircraft = Listed(main, node, 63, Minute, 0);
						target = aircraft.ïõèëõøáà.òôñïïûíã;
						bool userBroadcast = main.sim.userAircraft.åíîûîëâþú;
						try
						{
							Menu(main, "menuViewAircraft");
							AircraftForm form = main.aircraftForm;
							DataGridView list = TestHost.Get<DataGridView>(form, "aircraftGrid");
							Func<string, DataGridViewRow> row = callsign => list.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => callsign.Equals(r.Cells[0].Value));

							// weather source: the network aircraft's weather column
							CellClick(form, "OnAircraftListClick", 4, row("NET63").Index);
							bool weather = main.sim.trackedAircraft == aircraft && true.Equals(row("NET63").Cells[4].Value);

							// broadcast: refused for an aircraft of the network, set for the user's through its dialog
							bool refused = false;
							AnswerMessage("JoinFS: Aircraft", DialogResult.OK, () => refused = true);
							CellClick(form, "OnAircraftListClick", 5, row("NET63").Index);
							TestHost.Answer(f => f is AircraftMenuForm, f =>
							{
								TestHost.Get<CheckBox>(f, "checkBroadcast").Checked = !userBroadcast;
								f.AcceptButton.PerformClick();
							});
							CellClick(form, "OnAircraftListClick", 5, row("STANDIN").Index);
							bool broadcast = main.sim.userAircraft.åíîûîëâþú != userBroadcast && main.sim.IsBroadcast(main.sim.userAircraft).Equals(row("STANDIN").Cells[5].Value);

							// take over the cockpit: refused without its owner's permission
							Select(list, 0, "NET63");
							bool denied = false;
							AnswerMessage("JoinFS: Aircraft", DialogResult.OK, () => denied = true);
							Click(form, "enterCockpitButton");
							denied &= main.sim.flyingAircraft == null;

							// follow: the user's aircraft is put behind it
							Select(list, 0, "NET63");
							Click(form, "followButton");

							// ignore: the details grid's Ignore column; the aircraft leaves the list
							Select(list, 0, "NET63");
							CellClick(form, "OnCellContentClick", 11, 0);
							bool ignored = main.log.BlacklistContains(node) && row("NET63") == null;

							return new object[] { weather, refused, broadcast, denied, ignored };
						}
						finally
						{
							main.sim.userAircraft.åíîûîëâþú = userBroadcast;
							main.sim.àèäìôüîëòïöàãÿîøèí(null);
							main.log.BlacklistRemove(node);
							main.sim.DeleteObject(node, 63u);
							main.network.NodeInfo.Remove(node);
						}
					}
				});
				Assert.Equal(new object[] { true, true, true, true, true }, seen);
				// 80 m (FollowDistance) behind an aircraft heading north
				double behind = (target - 80.0 / 6371000.0) * 180.0 / Math.PI;
				Assert.True(TestHost.WaitFor(() => Math.Abs(Microsoft.FlightSimulator.SimConnect.SimConnect.StandInObjects[0].Latitude - behind) < 0.0003));
			}
			finally
			{
				PutBack(main, position, velocity);
			}
		}

		[Fact]
		public void ObjectsListsABoatWithItsKindDistanceAndBearing()
		{
			MainForm main = TestHost.Connected();
			string[] cells = OnUi(() =>
			{
				lock (main)
				{
					ðõä.éúçá boat = new ðõä.éúçá((ushort)7, 71u);
					ðõä.ùìøäîáôóïîúõíèóáùìøÿàù update = new ðõä.ùìøäîáôóïîúõíèóáùìøÿàù();
					update.òôñïïûíã = main.sim.userAircraft.õúääçãøçêïû.òôñïïûíã + Minute;
					update.âééÿûñüïû = main.sim.userAircraft.õúääçãøçêïû.âééÿûñüïû;
					main.sim.aircrafts.Add(boat);
					main.sim.UpdateObject(boat, "Ferry", 1);
					main.sim.UpdateObject(boat, main.CurrentTime, ref update);
					try
					{
						Menu(main, "menuViewObjects");
						DataGridView grid = TestHost.Get<DataGridView>(main.objectsForm, "objectGrid");
						DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => "Ferry".Equals(r.Cells[1].Value));
						return new[] { (string)row.Cells[2].Value, (string)row.Cells[3].Value, (string)row.Cells[4].Value };
					}
					finally
					{
						main.sim.aircrafts.Remove(boat);
					}
				}
			});
			Assert.Equal(new[] { "Boat", "1.00 nm", "000" }, cells);
		}

		[Fact]
		public void UsersListsAUserAndItsPermissionsDialogGrantsAndTheLogKeepsThem()
		{
			MainForm main = TestHost.Main;
			const ushort id = 51;
			// shared control hands the user's aircraft to Bob while it lasts: it is put back at the end
			ðõä.èåì position;
			ðõä.ìâü velocity;
			UserInSimulator(out position, out velocity);
			try
			{
				string permissions = OnUi(() =>
				{
					lock (main)
					{
						main.network.NodeInfo[id] = new Network.UserInfo { nickname = "Bob", guid = Guid.NewGuid() };
					}
					Menu(main, "menuViewUsers");
					DataGridView grid = TestHost.Get<DataGridView>(main.usersForm, "DataGrid_UserList");
					Assert.Equal("", grid.Rows[Select(grid, 0, "Bob")].Cells[4].Value);
					TestHost.Answer(f => f is UserPermissions, f =>
					{
						TestHost.Get<CheckBox>(f, "checkShare").Checked = true;
						TestHost.Get<CheckBox>(f, "checkControl").Checked = true;
						f.AcceptButton.PerformClick();
					});
					Click(main.usersForm, "Button_Permissions");
					// a click on the Ignore column's header ignores nobody
					Select(grid, 0, "Bob");
					CellClick(main.usersForm, "DataGrid_UserList_CellClick", 5, -1);
					return (string)grid.Rows.Cast<DataGridViewRow>().First(r => "Bob".Equals(r.Cells[0].Value)).Cells[4].Value;
				});
				Assert.Equal("CP", permissions);
				lock (main)
				{
					Assert.False(main.log.BlacklistContains(id));
					Assert.Equal(id, main.network.sharedNode1);
					// the log saves the grant: a log loaded afresh, as at the next start, holds it
					Log stored = new Log(main);
					stored.Load();
					Assert.True(stored.WhitelistContains(id));
				}
			}
			finally
			{
				lock (main)
				{
					main.log.WhitelistRemove(id);
					main.log.BlacklistRemove(id);
					main.log.Save();
					main.network.sharedNode1 = 0;
					main.network.NodeInfo.Remove(id);
				}
				PutBack(main, position, velocity);
			}
		}

		[Fact]
		public void HubsListsAnOnlineHubBookmarksItAndJoinsIt()
		{
			MainForm main = TestHost.Main;
			Network.PeerInfo hub = new Network.PeerInfo
			{
				name = "Hub A", online = true, onlineTime = main.CurrentTime + 600, lastSeen = DateTime.Now, guid = Guid.NewGuid(),
				addressString = "127.0.0.1:6258", address = new IPEndPoint(IPAddress.Loopback, 6258), port = 6258, users = 2
			};
			string joinAddress = Settings.ReadString("JoinAddress");
			try
			{
				object[] seen = OnUi(() =>
				{
					lock (main)
					{
						main.network.activePeers.Add(hub);
					}
					Menu(main, "menuViewHubs");
					DataGridView list = TestHost.Get<DataGridView>(main.hubsForm, "DataGrid_HubList");
					int row = Select(list, 0, "Hub A");
					// the bookmark cell of the details grid
					CellClick(main.hubsForm, "DataGrid_Hub_CellClick", 0, 0);
					object bookmarked = TestHost.Get<DataGridView>(main.hubsForm, "DataGrid_Hub").Rows[0].Cells[0].Value;
					Click(main.hubsForm, "Button_Join");
					return new object[] { list.Rows[row].Cells[1].Value, bookmarked };
				});
				Assert.Equal(new object[] { "Online", true }, seen);
				Assert.Equal("127.0.0.1:6258", Settings.ReadString("JoinAddress"));
				Assert.NotEqual(NetworkNode.State.Disconnected, main.network.core.NodeState);

				// the bookmark is stored with its address and port apart, as the bookmarks list keeps them
				Bookmarks stored = new Bookmarks(main);
				stored.Load();
				Bookmarks.Bookmark bookmark = stored.List.Single(b => b.name == "Hub A");
				Assert.Equal("127.0.0.1", bookmark.address);
				Assert.Equal(6258, bookmark.port);
			}
			finally
			{
				main.DisconnectNetwork();
				Settings.WriteString("JoinAddress", joinAddress);
				lock (main)
				{
					main.network.activePeers.Remove(hub);
					main.bookmarks.list.RemoveAll(b => b.name == "Hub A");
					main.bookmarks.Save();
				}
			}
		}

		[Fact]
		public void BookmarksAddsRefusesAnEmptyNameEditsJoinsAndRemoves()
		{
			MainForm main = TestHost.Main;
			IPEndPoint local = main.network.localEndPoint;
			string joinAddress = Settings.ReadString("JoinAddress");
			try
			{
				// add: the dialog offers this copy's own address and port
				OnUi(() =>
				{
					Menu(main, "menuViewBookmarks");
					TestHost.Answer(f => f is BookmarkForm, f =>
					{
						TestHost.Get<TextBox>(f, "Text_Name").Text = "Home";
						TestHost.Get<Button>(f, "Button_OK").PerformClick();
					});
					Click(main.bookmarksForm, "Button_Add");
					return 0;
				});
				Bookmarks stored = new Bookmarks(main);
				stored.Load();
				Bookmarks.Bookmark home = stored.List.Single(b => b.name == "Home");
				Assert.Equal(local.Address.ToString(), home.address);
				Assert.Equal(local.Port, home.port);

				// an edit with an empty name is refused with a message and changes nothing
				bool refused = false;
				string name = OnUi(() =>
				{
					Select(TestHost.Get<DataGridView>(main.bookmarksForm, "DataGrid_Bookmarks"), 0, "Home");
					TestHost.Answer(f => f is BookmarkForm, f =>
					{
						TestHost.Get<TextBox>(f, "Text_Name").Text = "";
						TestHost.Get<Button>(f, "Button_OK").PerformClick();
					});
					AnswerMessage("JoinFS: Bookmarks", DialogResult.OK, () => refused = true);
					Click(main.bookmarksForm, "Button_Edit");
					return main.bookmarks.List.Single(b => b.address == local.Address.ToString()).name;
				});
				Assert.True(refused);
				Assert.Equal("Home", name);

				// a valid edit is saved; join goes to its address and port
				OnUi(() =>
				{
					Select(TestHost.Get<DataGridView>(main.bookmarksForm, "DataGrid_Bookmarks"), 0, "Home");
					TestHost.Answer(f => f is BookmarkForm, f =>
					{
						TestHost.Get<TextBox>(f, "Text_Name").Text = "Home 2";
						TestHost.Get<TextBox>(f, "Text_Address").Text = "127.0.0.1";
						TestHost.Get<TextBox>(f, "Text_Port").Text = "6257";
						TestHost.Get<Button>(f, "Button_OK").PerformClick();
					});
					Click(main.bookmarksForm, "Button_Edit");
					Click(main.bookmarksForm, "Button_Join");
					return 0;
				});
				stored.Load();
				Assert.Equal(new[] { "Home 2=127.0.0.1:6257" }, stored.List.Select(b => b.name + "=" + b.address + ":" + b.port).ToArray());
				// the status checks go to the new address at once
				Assert.Equal(new IPEndPoint(IPAddress.Loopback, 6257), main.bookmarks.List.Single().endPoint);
				Assert.Equal("127.0.0.1:6257", Settings.ReadString("JoinAddress"));
				Assert.NotEqual(NetworkNode.State.Disconnected, main.network.core.NodeState);

				// remove, once confirmed
				OnUi(() =>
				{
					AnswerMessage("JoinFS: Bookmarks", DialogResult.Yes);
					Click(main.bookmarksForm, "Button_Remove");
					return 0;
				});
				stored.Load();
				Assert.Empty(stored.List);

				// a bookmark added to the emptied list can be joined, edited and removed
				Assert.True(OnUi(() =>
				{
					TestHost.Answer(f => f is BookmarkForm, f =>
					{
						TestHost.Get<TextBox>(f, "Text_Name").Text = "Home";
						TestHost.Get<Button>(f, "Button_OK").PerformClick();
					});
					Click(main.bookmarksForm, "Button_Add");
					return TestHost.Get<Button>(main.bookmarksForm, "Button_Join").Enabled;
				}));
			}
			finally
			{
				main.DisconnectNetwork();
				Settings.WriteString("JoinAddress", joinAddress);
				lock (main)
				{
					main.bookmarks.list.Clear();
					main.bookmarks.Save();
				}
			}
		}

		[Fact]
		public void MonitorShowsTheLinesTheMainWindowLogs()
		{
			MainForm main = TestHost.Main;
			string text = OnUi(() =>
			{
				Menu(main, "menuViewMonitor");
				main.LogLine("forms monitor line");
				// the main window's 5 s update
				main.monitorForm.UpdateDisplay();
				return TestHost.Get<TextBox>(main.monitorForm, "textLines").Text;
			});
			Assert.EndsWith("forms monitor line", text);
		}
	}
}
