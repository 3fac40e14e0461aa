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
		/// Seconds between automatic refreshes, on the same clock as controller.Time.
		/// </summary>
		const double UPDATE_INTERVAL = 30;

		UsersFormController controller;
		/// <summary>
		/// Starts at zero, so the first clock tick with a positive time triggers a refresh or marks
		/// one as pending.
		/// </summary>
		double nextRefresh;

		public UsersForm(UsersFormController controller)
		{
			this.controller = controller;
			InitializeComponent();

			// Calculate 'control heights'
			this.formHeightExLG = this.Height - this.DataGrid_UserList.Height;
			this.formWidthExLG = this.Width - this.DataGrid_UserList.Width;
		}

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
				if ( controller.network.GetCallsign( 0, out prefix, out number ) )
				{
					callsign = Sim.MakeCallsign( prefix, number );
				}
				else if ( controller.sim.userAircraft != null )
				{
					callsign = controller.sim.userAircraft.callsign;
				}

				aircraftCount = controller.sim.objectList.FindAll(delegate(Sim.Obj o)
				{
					return (o is Sim.Aircraft) && controller.sim.IsBroadcast(o);
				}).Count;
				objectCount = controller.sim.objectList.FindAll(delegate(Sim.Obj o)
				{
					return !(o is Sim.Aircraft) && o.owner == Sim.Obj.Owner.Sim;
				}).Count;

				live = controller.network.localNode.IsActive;
				localId = controller.network.localNode.GetLocalId();
			}

			DataGrid_UserList.Rows.Add(new object[] {
				AppSettings.ReadString( "Nickname", 20 ),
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

			connectionIds.Add( 0 );
		}

		/// <summary>
		/// Parallel to the grid rows: entry i is the user id of row i. Id 0 marks rows that are not
		/// remote session users (this client and hub users), and nothing can be ignored or granted
		/// for them.
		/// </summary>
		List<UInt16> connectionIds = new List<UInt16>();
		List<Network.GlobalUser> globalUsers = new List<Network.GlobalUser>();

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
				if ( controller.network.GetCallsign( id, out prefix, out number ) )
				{
					callsign = Sim.MakeCallsign( prefix, number );
				}
				else
				{
					Sim.Aircraft aircraft = controller.sim.objectList.Find(
						delegate(Sim.Obj o) { return o.ownerNode == id && o is Sim.Aircraft && ( o as Sim.Aircraft ).active; } ) as Sim.Aircraft;
					if ( aircraft != null )
					{
						callsign = aircraft.callsign;
					}	
				}

				// Object counts
				aircraftCount = controller.sim.objectList.FindAll(
					delegate(Sim.Obj o) { return o.ownerNode == id && o is Sim.Aircraft; } ).Count;

				objectCount = controller.sim.objectList.FindAll(
					delegate(Sim.Obj o) { return o.ownerNode == id && !(o is Sim.Aircraft); } ).Count;	

				// Permissions
				if ( controller.log.ReceiveShareCockpit( id ) || AppSettings.ReadInt32( "ShareCockpitEveryone", 0 ) == 1 )
				{
					permissions += "C";
					if ( controller.network.localUserId == id )
						permissions += StringTable.PermControl;

					if ( controller.network.localPermActive == id )
						permissions += StringTable.PermRadio;

					if ( controller.network.localPermRamp == id )
						permissions += StringTable.PermRamp;
				}

				ignored = controller.log.ReceiveIgnored( id );

				// Port
				IPEndPoint endPoint;
				port = controller.network.localNode.GetUserEndPoint( id, out endPoint ) ? endPoint.Port.ToString() : "-";

				// Route
				UInt16 routeId = controller.network.localNode.GetUserRoute( id );
				// Route id 0 means no route, the user's own id means a direct link, and any other
				// value is the id of the user relaying the traffic.
				route = routeId == 0 ? "Broken" : ( routeId == id ? "Direct" : routeId.ToString() );

				// Connected
				connected = controller.network.localNode.IsUserActive( id ) && controller.network.localNode.HasConnection( id );

				// Latency
				float f = controller.network.localNode.GetLatency( id ) * 1000;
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

		public void UpdateNetwork()
		{
			// Remember what was selected...
			UInt16 currentSelectedAircraftId = getSelectedConnectionId();

			DataGrid_UserList.Rows.Clear();
			connectionIds.Clear();

			if ( controller.network.localNode.IsActive )
			{
				AddThisClient();
			}

			// Monitor locks are reentrant, so AddConnection taking the same lock inside this one
			// does not block.
			lock( controller )
			{
				foreach ( KeyValuePair<UInt16, Network.SessionUser> user in controller.network.sessionUsers )
				{
					AddConnection( user.Key, user.Value.nickname );
				}
			}

			if ( Check_GlobalUsers.Checked )
			{
				lock( controller )
				{
					foreach ( Network.GlobalConnection gc in controller.network.globalConnections )
					{
						// Skips the connection whose endpoint matches globalEndPoint.
						if ( !gc.endPoint.Equals( controller.network.globalEndPoint ) )
						{
							foreach ( Network.GlobalUser user in gc.users )
							{
								globalUsers.Add( user );
							}
						}
					}
				}

				// Users are copied under the lock and rows are added after it is released.
				foreach ( Network.GlobalUser user in globalUsers )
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

					connectionIds.Add( 0 );
				}

				// Release all user info objects from the global user info cache
				globalUsers.Clear();
			}

			// Set the colour scheme for "connected" column
			for ( int i = 0; i < connectionIds.Count && i < DataGrid_UserList.Rows.Count; i++ )
			{
				// Cell 9 is ColConnected, so this index depends on the column order set in the
				// designer.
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

				if ( connectionIds[ i ] == currentSelectedAircraftId )
				{
					DataGrid_UserList.Rows[ i ].Selected = true;
				}
			}

			updatePermissionsButton();

			// Reset the refresh button state
			Button_Refresh.BackColor = System.Drawing.SystemColors.ControlLight;

			// Determine when the next automatic refresh will occur
			nextRefresh = controller.Time + UPDATE_INTERVAL;
		}

		void updatePermissionsButton()
		{
			bool enable = false;

			UInt16 id = getSelectedConnectionId();
			if ( id != 0 )
				enable = true;

			// Compared before assigning, so an unchanged state is not written again.
			if ( Button_Permissions.Enabled != enable )
				Button_Permissions.Enabled = enable;

			// Ask for info on users if detail view is enabled and updated information required
			if ( Check_GlobalUsers.Checked )
			{
				// Asks for fresh hub user info whenever hub users are included.
				controller.network.emitInfoQuery();
			}
		}

		public void ClockUpdated()
		{
			if ( controller.Time > nextRefresh )
			{
				// Auto refresh panel:
				if ( AppSettings.ReadInt32( "AutoRefresh", 0 ) == 1 )
				{
					UpdateNetwork();
				}
				// Otherwise, display refresh pending:
				else
				{
					// Yellow tells the user a refresh is due; UpdateNetwork resets the colour.
					if ( Button_Refresh.BackColor != System.Drawing.Color.Yellow )
						Button_Refresh.BackColor = System.Drawing.Color.Yellow;
				}
			}
		}

		private void UsersForm_Load( object sender, EventArgs e )
		{
			// Try and re-position form in its last position...
			int x = AppSettings.ReadInt32( "UsersFormX", -1 ), y = AppSettings.ReadInt32( "UsersFormY", -1 );
			int w = AppSettings.ReadInt32( "UsersFormW", Width ), h = AppSettings.ReadInt32( "UsersFormH", Height );
			// A value of -1 means no position has been saved yet.
			if ( x != -1 || y != -1 )
			{
				bool invisible = true;
				foreach ( Screen screen in Screen.AllScreens )
				{
					// The saved bounds are restored only if the whole rectangle fits inside one
					// screen's working area. Otherwise Windows picks the bounds, so the form
					// cannot open off-screen.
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

			Check_ShareCockpit.CheckState = ( AppSettings.ReadInt32( "ShareCockpitEveryone", 0 ) == 1 ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked );

			Check_GlobalUsers.CheckState = ( AppSettings.ReadInt32( "IncludeGlobalUsers", 0 ) == 1 ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked );
		}

		private void UsersForm_FormClosing( object sender, FormClosingEventArgs e )
		{
			// Remember where the form is so next time it can be re-positioned
			AppSettings.Write( "UsersFormX", Location.X );
			AppSettings.Write( "UsersFormY", Location.Y );
			AppSettings.Write( "UsersFormW", this.Width );
			AppSettings.Write( "UsersFormH", this.Height );

			// A user close only hides the form so it can be shown again; other close reasons let
			// it close. The position is saved in every case.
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
			DataGrid_UserList.Height = this.Height - this.formHeightExLG;
			DataGrid_UserList.Width = this.Width - this.formWidthExLG;

		}

		// Height excluding 'large grid'
		int formHeightExLG = 300;

		// Width excluding 'large grid'
		int formWidthExLG = 100;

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

		private void DataGrid_UserList_CellClick( object sender, DataGridViewCellEventArgs e )
		{
			UInt16 selectedId = getSelectedConnectionId();
			if ( selectedId == 0 )
			{
				// Column 5 is ColIgnore. That column is read-only, so clicking it goes through
				// this handler instead of the checkbox editing itself.
				if ( e.ColumnIndex == 5 )
				{
					MessageBox.Show( "You can only ignore other connected users.", "JoinFS: Users" );
				}
				return;
			}

			if ( e.ColumnIndex == 5 )
			{
				// Reverse current setting...
				lock ( controller )
				{
					if ( controller.log.ReceiveIgnored( selectedId ) )
						controller.log.RemoveIgnored( selectedId );
					else
						controller.log.AddIgnored( selectedId );
				}

				UpdateNetwork();
			}
		}

		private void Check_ShareCockpit_CheckedChanged( object sender, EventArgs e )
		{
			AppSettings.Write( "ShareCockpitEveryone", ( Check_ShareCockpit.CheckState == System.Windows.Forms.CheckState.Checked ? 1 : 0 ) );
			UpdateNetwork();
		}

		private void UsersForm_Activated( object sender, EventArgs e )
		{
			if ( AppSettings.ReadInt32( "AlwaysOnTop", 0 ) == 1 )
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
			if ( AppSettings.ReadInt32( "AlwaysOnTop", 0 ) == 1 )
			{
				TopMost = true;
				Activate();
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
				UserPermissions dlg = new UserPermissions( controller.log.ReceiveShareCockpit( id ),
					controller.network.localUserId == id, controller.network.localPermActive == id, controller.network.localPermRamp == id );
				DialogResult res = dlg.ShowDialog();
				if ( res == DialogResult.OK )
				{
					lock ( controller )
					{
						// Each permission is applied separately. Granting one takes it from
						// whichever user held it. Revoking clears the field only if this user
						// holds it, so another user's grant is left untouched.
						if ( dlg.Share )
							controller.log.SendShareCockpit( id );
						else
							controller.log.StopShareCockpit( id );

						if ( dlg.Control )
							controller.network.localUserId = id;
						else if ( controller.network.localUserId == id )
							controller.network.localUserId = 0;

						if ( dlg.Radio )
							controller.network.localPermActive = id;
						else if ( controller.network.localPermActive == id )
							controller.network.localPermActive = 0;

						if ( dlg.Ramp )
							controller.network.localPermRamp = id;
						else if ( controller.network.localPermRamp == id )
							controller.network.localPermRamp = 0;

						// Sent after every field is updated, so the user receives the final
						// combined state.
						controller.network.SendPermissions( id );
					}

					UpdateNetwork();
				}
			}
		}

		private void Check_GlobalUsers_CheckedChanged( object sender, EventArgs e )
		{
			AppSettings.Write( "IncludeGlobalUsers", ( Check_GlobalUsers.CheckState == System.Windows.Forms.CheckState.Checked ? 1 : 0 ) );
			UpdateNetwork();
		}
	}
}
