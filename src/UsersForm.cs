/*
 * Shows a grid of network users. It holds one row for this client when the network core is
 * connected, one row for each entry in the network's NodeInfo, and, when the global option is
 * checked, one row per traffic entry from active peers other than the lobby hub. UpdateNetwork
 * rebuilds the grid from scratch and keeps connectionIds parallel to the rows, so a selected row
 * index maps to a node id, with 0 for rows that cannot be acted on. Refreshes come from the
 * refresh button, option changes, ignore and permission edits, and ClockUpdated once nextRefresh
 * has passed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using JoinFS.Resources;

namespace JoinFS
{
	public partial class UsersForm : Form
	{
		/// <summary>
		/// Seconds between automatic refreshes, on the same clock as controller.CurrentTime.
		/// </summary>
		const double UPDATE_INTERVAL = 30;

		/// <summary>
		/// Most reads and all writes of its sim, network and log state lock on this object.
		/// </summary>
		MainForm controller;
		/// <summary>
		/// Point on controller.CurrentTime after which ClockUpdated treats the list as stale. Each
		/// UpdateNetwork sets it to now plus UPDATE_INTERVAL, so CurrentTime 100 gives 130.
		/// </summary>
		double nextRefresh;

		public UsersForm(MainForm controller)
		{
			this.controller = controller;
			// Must run before the margins below are measured, since it applies the form and grid
			// sizes from resources.
			InitializeComponent();

			// Calculate 'control heights'
			this.formHeightExLG = this.Height - this.DataGrid_UserList.Height;
			// Together with the height margin, lets UsersForm_Resize grow the grid by as much as
			// the form grows; for example, a form 800 wide with a grid 700 wide leaves 100.
			this.formWidthExLG = this.Width - this.DataGrid_UserList.Width;
		}

		/// <summary>
		/// Adds the row for this client itself. The callsign is the ATC rating when node 0 is ATC,
		/// otherwise the user aircraft's value, otherwise empty.
		/// </summary>
		void AddThisClient()
		{
			string callsign = "";
			int aircraftCount = 0, objectCount = 0;
			bool live = false;
			UInt16 localId = 0;
			string prefix;
			int number;

			lock ( controller )
			{
				if ( controller.network.IsNodeAtc( 0, out prefix, out number ) )
				{
					callsign = ðõä.FormatPilotRating( prefix, number );
				}
				else if ( controller.sim.userAircraft != null )
				{
					callsign = controller.sim.userAircraft.ñûþäàñðò;
				}

				// The first count takes only éùáàöåÿõ entries the sim broadcasts; the second takes
				// every other type whose owner is ðõä.ãúä.Owner.ðõä.
				aircraftCount = controller.sim.aircrafts.FindAll(delegate(ðõä.ãúä o)
				{
					return (o is ðõä.éùáàöåÿõ) && controller.sim.IsBroadcast(o);
				}).Count;
				objectCount = controller.sim.aircrafts.FindAll(delegate(ðõä.ãúä o)
				{
					return !(o is ðõä.éùáàöåÿõ) && o.owner == ðõä.ãúä.Owner.ðõä;
				}).Count;

				// Read under the same lock as the counts above.
				live = controller.network.core.IsConnected;
				localId = controller.network.core.NodeId();
			}

			// Cell order must match the eleven designer columns; cell 5 is the Ignore check box
			// and cell 9 is Connected, and UpdateNetwork and CellClick index these directly.
			DataGrid_UserList.Rows.Add(new object[] {
				Settings.ReadString( "Nickname", 20 ),
				callsign,
				aircraftCount.ToString(),
				objectCount.ToString(),
				"",
				false,
				"-",
				localId,
				"-",
				live ? "Yes" : "No",
				"-"
			} );

			// Id 0 keeps this row out of ignore and permission actions, even though its Id cell
			// shows localId.
			connectionIds.Add( 0 );
		}

		/// <summary>
		/// One node id per grid row, in row order. getSelectedConnectionId relies on this, so every
		/// Rows.Add must be paired with an Add here.
		/// </summary>
		List<UInt16> connectionIds = new List<UInt16>();
		/// <summary>
		/// Scratch list, filled and emptied within each global-users pass of UpdateNetwork.
		/// </summary>
		List<Network.TrafficInfo> globalUsers = new List<Network.TrafficInfo>();

		/// <summary>
		/// Builds the row for a remote node id. The callsign is the ATC rating when the node is
		/// ATC, otherwise taken from the first éùáàöåÿõ with a matching îòõóçëéðö whose ùâöþ is
		/// set.
		/// </summary>
		void AddConnection( UInt16 id, string nickname )
		{
			string callsign = "";
			int aircraftCount = 0, objectCount = 0;

			string permissions = "";
			bool ignored = false;
			bool connected = false;

			string port = "";
			string route = "";
			string latency = "";

			lock( controller )
			{
				// Callsign
				string prefix;
				int number;
				if ( controller.network.IsNodeAtc( id, out prefix, out number ) )
				{
					callsign = ðõä.FormatPilotRating( prefix, number );
				}
				else
				{
					ðõä.éùáàöåÿõ aircraft = controller.sim.aircrafts.Find(
						delegate(ðõä.ãúä o) { return o.îòõóçëéðö == id && o is ðõä.éùáàöåÿõ && ( o as ðõä.éùáàöåÿõ ).ùâöþ; } ) as ðõä.éùáàöåÿõ;
					if ( aircraft != null )
					{
						callsign = aircraft.ñûþäàñðò;
					}	
				}

				// Object counts
				aircraftCount = controller.sim.aircrafts.FindAll(
					delegate(ðõä.ãúä o) { return o.îòõóçëéðö == id && o is ðõä.éùáàöåÿõ; } ).Count;

				objectCount = controller.sim.aircrafts.FindAll(
					delegate(ðõä.ãúä o) { return o.îòõóçëéðö == id && !(o is ðõä.éùáàöåÿõ); } ).Count;	

				// Permissions
				if ( controller.log.WhitelistContains( id ) || Settings.ReadInt32( "ShareCockpitEveryone", 0 ) == 1 )
				{
					// "C" appears for whitelisted nodes, or for every node when
					// ShareCockpitEveryone is 1. Slot marks are only added inside this case: a
					// whitelisted node equal to sharedNode2 shows "C" followed by
					// Strings.PermRadio.
					permissions += "C";
					if ( controller.network.sharedNode1 == id )
						permissions += Strings.PermControl;

					if ( controller.network.sharedNode2 == id )
						permissions += Strings.PermRadio;

					if ( controller.network.sharedNode3 == id )
						permissions += Strings.PermRamp;
				}

				ignored = controller.log.BlacklistContains( id );

				// Port
				IPEndPoint endPoint;
				// Shows "-" when the core has no endpoint for this node.
				port = controller.network.core.GetAddress( id, out endPoint ) ? endPoint.Port.ToString() : "-";

				// Route
				UInt16 routeId = controller.network.core.FindAddress( id );
				// FindAddress gives the node used to reach id. A result of 0 means no route, id
				// itself means direct, and any other value is shown as the relaying node's id.
				route = routeId == 0 ? "Broken" : ( routeId == id ? "Direct" : routeId.ToString() );

				// Connected
				connected = controller.network.core.NodeIsRouted( id ) && controller.network.core.NodeIsConnected( id );

				// Latency
				float f = controller.network.core.NodePing( id ) * 1000;
				// NodePing is scaled by 1000 and rounded, so 0.0456 gives "46 ms".
				latency = f.ToString("N0") + " ms";
			}

			DataGrid_UserList.Rows.Add(new object[] {
				nickname,
				callsign,
				aircraftCount.ToString(),
				objectCount.ToString(),
				permissions,
				ignored,
				port,
				id,
				route,
				connected ? "Yes" : "No",
				latency
			} );

			connectionIds.Add( id );
		}

		/// <summary>
		/// Rebuilds the whole grid. The selected id is captured first because clearing the rows
		/// loses the selection; it is restored by matching connectionIds after the rebuild.
		/// </summary>
		public void UpdateNetwork()
		{
			// Remember what was selected...
			UInt16 currentSelectedAircraftId = getSelectedConnectionId();

			DataGrid_UserList.Rows.Clear();
			// Cleared together with the rows to keep the two index-aligned.
			connectionIds.Clear();

			// The local row appears only while connected, so row 0 is not always this client.
			if ( controller.network.core.IsConnected )
			{
				AddThisClient();
			}

			lock( controller )
			{
				foreach ( KeyValuePair<UInt16, Network.UserInfo> user in controller.network.NodeInfo )
				{
					AddConnection( user.Key, user.Value.nickname );
				}
			}

			if ( Check_GlobalUsers.Checked )
			{
				lock( controller )
				{
					foreach ( Network.PeerInfo gc in controller.network.activePeers )
					{
						// Traffic reported by the lobby hub peer is left out.
						if ( !gc.address.Equals( controller.network.lobbyHubAddress ) )
						{
							foreach ( Network.TrafficInfo user in gc.traffic )
							{
								globalUsers.Add( user );
							}
						}
					}
				}

				foreach ( Network.TrafficInfo user in globalUsers )
				{
					DataGrid_UserList.Rows.Add( new object[] {
						user.nickname,
						user.callsign,
						"-",
						"-",
						"-",
						false,
						"-",
						"-",
						"-",
						"-",
						"- ms"
					});

					// Global rows get id 0, so selecting one leaves the permissions button
					// disabled and CellClick refuses it.
					connectionIds.Add( 0 );
				}

				// Release all user info objects from the global user info cache
				globalUsers.Clear();
			}

			// Set the colour scheme for "connected" column
			for ( int i = 0; i < connectionIds.Count && i < DataGrid_UserList.Rows.Count; i++ )
			{
				// Colours cell 9, the Connected column: "Yes" is lime, "No" is red, and any other
				// string is orange, which includes the "-" in global rows.
				if ( DataGrid_UserList.Rows[ i ].Cells[ 9 ].Value is string )
				{
					string val = DataGrid_UserList.Rows[ i ].Cells[ 9 ].Value as string;
					if ( val.Equals( "Yes" ) )
					{
						DataGrid_UserList.Rows[ i ].Cells[ 9 ].Style.BackColor = System.Drawing.Color.Lime;
						DataGrid_UserList.Rows[ i ].Cells[ 9 ].Style.ForeColor = System.Drawing.SystemColors.ControlText;
					}
					else if ( val.Equals( "No" ) )
					{
						DataGrid_UserList.Rows[ i ].Cells[ 9 ].Style.BackColor = System.Drawing.Color.Red;
						DataGrid_UserList.Rows[ i ].Cells[ 9 ].Style.ForeColor = System.Drawing.SystemColors.HighlightText;
					}
					else
					{
						DataGrid_UserList.Rows[ i ].Cells[ 9 ].Style.BackColor = System.Drawing.Color.DarkOrange;
						DataGrid_UserList.Rows[ i ].Cells[ 9 ].Style.ForeColor = System.Drawing.SystemColors.HighlightText;
					}
				}

				// Reselects rows whose id equals the remembered one. When nothing was selected the
				// remembered id is 0, which matches id-0 rows.
				if ( connectionIds[ i ] == currentSelectedAircraftId )
				{
					DataGrid_UserList.Rows[ i ].Selected = true;
				}
			}

			// Runs after reselection so the button follows the restored row.
			updatePermissionsButton();

			// Reset the refresh button state
			Button_Refresh.BackColor = System.Drawing.SystemColors.ControlLight;

			// Determine when the next automatic refresh will occur
			nextRefresh = controller.CurrentTime + UPDATE_INTERVAL;
		}

		/// <summary>
		/// Enables the permissions button only when the selected row maps to a nonzero id, and
		/// writes the property only when it changes.
		/// </summary>
		void updatePermissionsButton()
		{
			bool enable = false;

			UInt16 id = getSelectedConnectionId();
			if ( id != 0 )
				enable = true;

			if ( Button_Permissions.Enabled != enable )
				Button_Permissions.Enabled = enable;

			// Hub user info needs no query here: the network layer asks the hubs for their
			// traffic by itself every few seconds.
		}

		/// <summary>
		/// The main window's rebuild (View menu).
		/// </summary>
		public void UpdateList()
		{
			UpdateNetwork();
		}

		/// <summary>
		/// The main window's periodic check (5 s timer).
		/// </summary>
		public void UpdateDisplay()
		{
			ClockUpdated();
		}

		/// <summary>
		/// Does nothing until CurrentTime passes nextRefresh. Only UpdateNetwork moves nextRefresh,
		/// so with auto refresh off the button stays yellow until a refresh runs.
		/// </summary>
		public void ClockUpdated()
		{
			if ( controller.CurrentTime > nextRefresh )
			{
				// Auto refresh panel:
				if ( Settings.ReadInt32( "AutoRefresh", 0 ) == 1 )
				{
					UpdateNetwork();
				}
				// Otherwise, display refresh pending:
				else
				{
					if ( Button_Refresh.BackColor != System.Drawing.Color.Yellow )
						Button_Refresh.BackColor = System.Drawing.Color.Yellow;
				}
			}
		}

		/// <summary>
		/// Saved bounds are used only when some screen's working area wholly contains them;
		/// otherwise the form takes the system default bounds. When both X and Y are missing (-1),
		/// the designer start position stays.
		/// </summary>
		private void UsersForm_Load( object sender, EventArgs e )
		{
			// Try and re-position form in its last position...
			int x = Settings.ReadInt32( "UsersFormX", -1 ), y = Settings.ReadInt32( "UsersFormY", -1 );
			int w = Settings.ReadInt32( "UsersFormW", Width ), h = Settings.ReadInt32( "UsersFormH", Height );
			if ( x != -1 || y != -1 )
			{
				bool invisible = true;
				foreach ( Screen screen in Screen.AllScreens )
				{
					if ( screen.WorkingArea.Contains( new System.Drawing.Rectangle( x, y, w, h ) ) )
						invisible = false;
				}

				if ( invisible )
					StartPosition = FormStartPosition.WindowsDefaultBounds;
				else
				{
					StartPosition = FormStartPosition.Manual;
					Location = new System.Drawing.Point( x, y );
					this.Width = w;
					this.Height = h;
				}
			}

			// Changing these check states raises CheckedChanged, which writes the setting back and
			// rebuilds the list.
			Check_ShareCockpit.CheckState = ( Settings.ReadInt32( "ShareCockpitEveryone", 0 ) == 1 ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked );

			Check_GlobalUsers.CheckState = ( Settings.ReadInt32( "IncludeGlobalUsers", 0 ) == 1 ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked );
		}

		/// <summary>
		/// Saves the bounds on every close. A user close is cancelled and the form is only hidden,
		/// so the same instance can be shown again; other close reasons let it close.
		/// </summary>
		private void UsersForm_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Remember where the form is so next time it can be re-positioned
			Settings.Write( "UsersFormX", Location.X );
			Settings.Write( "UsersFormY", Location.Y );
			Settings.Write( "UsersFormW", this.Width );
			Settings.Write( "UsersFormH", this.Height );

			if ( e.CloseReason == CloseReason.UserClosing )
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void DataGrid_UserList_SelectionChanged( object sender, EventArgs e )
		{
			updatePermissionsButton();
		}

		private void UsersForm_Resize( object sender, EventArgs e )
		{
			// Keeps the margins measured in the constructor fixed, so only the grid grows or
			// shrinks.
			DataGrid_UserList.Height = this.Height - this.formHeightExLG;
			DataGrid_UserList.Width = this.Width - this.formWidthExLG;

		}

		// Height excluding 'large grid'
		int formHeightExLG = 300;

		// Width excluding 'large grid'
		int formWidthExLG = 100;

		/// <summary>
		/// Maps the first selected row to its id through connectionIds. It returns 0 when nothing
		/// is selected or the index is beyond the list.
		/// </summary>
		private UInt16 getSelectedConnectionId()
		{
			UInt16 id = 0;
			if ( DataGrid_UserList.SelectedRows.Count > 0 )
			{
				int index = DataGrid_UserList.SelectedRows[ 0 ].Index;
				if ( index >= 0 && index < connectionIds.Count )
				{
					id = connectionIds[ index ];
				}
			}

			return id;
		}

		/// <summary>
		/// Column 5 is Ignore. Rows with id 0 are refused, with a message if the click was on
		/// Ignore. For other rows, an Ignore click toggles the blacklist entry and rebuilds the
		/// grid.
		/// </summary>
		private void DataGrid_UserList_CellClick( object sender, DataGridViewCellEventArgs e )
		{
			UInt16 selectedId = getSelectedConnectionId();
			if ( selectedId == 0 )
			{
				if ( e.ColumnIndex == 5 )
				{
					MessageBox.Show( "You can only ignore other connected users.", "JoinFS: Users" );
				}
				return;
			}

			if ( e.ColumnIndex == 5 && e.RowIndex >= 0 )
			{
				// Reverse current setting...
				lock ( controller )
				{
					if ( controller.log.BlacklistContains( selectedId ) )
						controller.log.BlacklistRemove( selectedId );
					else
						controller.log.BlacklistAdd( selectedId );
				}

				UpdateNetwork();
			}
		}

		private void Check_ShareCockpit_CheckedChanged( object sender, EventArgs e )
		{
			// A rebuild follows because the permissions column depends on this setting.
			Settings.Write( "ShareCockpitEveryone", ( Check_ShareCockpit.CheckState == System.Windows.Forms.CheckState.Checked ? 1 : 0 ) );
			UpdateNetwork();
		}

		private void UsersForm_Activated( object sender, EventArgs e )
		{
			// Reapplies AlwaysOnTop on each activation, so a changed setting takes effect without
			// reopening the form.
			if ( Settings.ReadInt32( "AlwaysOnTop", 0 ) == 1 )
			{
				TopMost = true;
			}
			else
			{
				TopMost = false;
			}
		}

		private void UsersForm_Deactivate( object sender, EventArgs e )
		{
			if ( Settings.ReadInt32( "AlwaysOnTop", 0 ) == 1 )
			{
				TopMost = true;
			}
			else
			{
				TopMost = false;
			}
		}

		private void Button_Refresh_Click( object sender, EventArgs e )
		{
			UpdateNetwork();
		}

		private void Button_Permissions_Click( object sender, EventArgs e )
		{
			UInt16 id = getSelectedConnectionId();
			if ( id != 0 )
			{
				// The dialog starts from the whitelist state and whether this id holds each of the
				// three shared slots. On OK, a slot is set to id when checked, or cleared to 0
				// only if id held it, so another node's slot is untouched; then SendNodeStatus(id)
				// runs under the same lock.
				UserPermissions dlg = new UserPermissions( controller.log.WhitelistContains( id ),
					controller.network.sharedNode1 == id, controller.network.sharedNode2 == id, controller.network.sharedNode3 == id );
				DialogResult res = dlg.ShowDialog();
				if ( res == DialogResult.OK )
				{
					lock ( controller )
					{
						if ( dlg.Share )
							controller.log.WhitelistAdd( id );
						else
							controller.log.WhitelistRemove( id );

						if ( dlg.Control )
							controller.network.sharedNode1 = id;
						else if ( controller.network.sharedNode1 == id )
							controller.network.sharedNode1 = 0;

						if ( dlg.Radio )
							controller.network.sharedNode2 = id;
						else if ( controller.network.sharedNode2 == id )
							controller.network.sharedNode2 = 0;

						if ( dlg.Ramp )
							controller.network.sharedNode3 = id;
						else if ( controller.network.sharedNode3 == id )
							controller.network.sharedNode3 = 0;

						controller.network.SendNodeStatus( id );
					}

					UpdateNetwork();
				}
			}
		}

		private void Check_GlobalUsers_CheckedChanged( object sender, EventArgs e )
		{
			Settings.Write( "IncludeGlobalUsers", ( Check_GlobalUsers.CheckState == System.Windows.Forms.CheckState.Checked ? 1 : 0 ) );
			// The rebuild adds or drops the global rows.
			UpdateNetwork();
		}
	}
}
