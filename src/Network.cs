using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

namespace JoinFS
{
	public class Network
	{
		private const string hubsFile = "hubs.dat";
		private const ushort hubsFileVersion = 10001;
		public const int MaxAddressLength = 40;
		public const int MaxNicknameLength = 20;
		public const int MaxCallsignLength = 12;
		public const int MaxHubNameLength = 25;
		public const int MaxAboutLength = 40;
		public const int MaxVoipLength = 40;
		public const int MaxEventLength = 30;
		public const ushort DefaultPort = 6112;
		public const int HubBatchSize = 25;
		public const int TrafficBatchSize = 10;
		public const int HubExpiryDays = 14;
		private const double HUB_ONLINE_TIME = 300.0;
		private const float POSITION_INTERVAL = 5f;
		private const float HUB_REQUEST_INTERVAL = 60f;
		private const float HELLO_INTERVAL = 120f;
		private const float TRAFFIC_INTERVAL = 10f;
		private const float TRAFFIC_REQUEST_INTERVAL = 1f;
		private const float TRAFFIC_TIMEOUT = 120f;

		public class UserInfo
		{
			public bool isHub;
			public bool isAtc;
			public string nickname = "";
			public Guid guid = Guid.Empty;
			public string atcAirport = "";
			public int atcLevel = 2;
			public int atcFrequency = 22800;
			public byte activityCircle = 40;

			public UserInfo()
			{
			}
		}

		public class TrafficInfo
		{
			public double purgeTime;
			public Guid guid;
			public bool isAtc;
			public string displayString;
			public string nickname;
			public ushort frequency;
			public float latitude;
			public float longitude;
			public ushort altitude;
			public ushort gs;
			public string callsign;
			public string departure;
			public string destination;
			public ushort cruise;
			public byte level;
			public byte activityCircle;
			public bool ifr;
			public ushort heading;

			public TrafficInfo()
			{
			}

			public TrafficInfo( Guid guid, bool isAtc, string displayString, string nickname, int frequency,
								double latitude, double longitude, double altitude, Sim.Velocity velocity,
								string callsign, string departure, string destination, int cruise,
								int level, int activityCircle, bool ifr, float heading )
			{
				this.guid = guid;
				this.isAtc = isAtc;
				this.displayString = displayString;
				this.nickname = nickname;
				this.frequency = (ushort)frequency;
				this.latitude = (float)latitude;
				this.longitude = (float)longitude;
				this.altitude = (ushort)Math.Max( 0.0, Math.Min( 20000.0, altitude ) );
				gs = 0;
				if ( velocity != null ) {
					gs = (ushort)( Math.Sqrt( (double)( velocity.x * velocity.x + velocity.z * velocity.z ) ) * 1.9438444925 );
				}
				this.callsign = callsign;
				this.departure = departure;
				this.destination = destination;
				this.cruise = (ushort)cruise;
				this.level = (byte)level;
				this.activityCircle = (byte)activityCircle;
				this.ifr = ifr;
				this.heading = (ushort)( heading * 57.29577951308232 );
			}
		}

		public class PeerInfo
		{
			public DateTime lastSeen;
			public ushort protocolVersion;
			public bool online;
			public double onlineTime;
			public ushort users;
			public ushort atcCount;
			public ushort planes;
			public ushort helicopters;
			public ushort boats;
			public ushort vehicles;
			public double weight;
			public IPEndPoint address = new IPEndPoint( 0, DefaultPort );
			public string addressString = "";
			public ushort port = DefaultPort;
			public Guid guid = Guid.Empty;
			public string versionString = "0.0.0";
			public string name = "";
			public string about = "";
			public string voip = "";
			public string hubEvent = "";
			public string airport = "";
			public int activityCircle = 40;
			public string atcAirport = "";
			public int atcLevel = 2;
			public List<TrafficInfo> traffic = new List<TrafficInfo>();

			public PeerInfo()
			{
			}
		}

		private enum MessageId : int
		{
			Object = 0,
			Aircraft = 1,
			Position = 2,
			Motion = 3,
			Controls = 4,
			Engines = 5,
			Radio = 6,
			Variables = 7,
			WeatherRequest = 8,
			Weather = 9,
			WeatherUpdate = 10,
			NodeStatus = 11,
			Hello = 12,
			Status = 13,
			HubList = 14,
			RemoveObject = 15,
			TrafficRequest = 16,
			TrafficReply = 17,
			Register = 18,
			Event = 19,
			KeyRequest = 20,
			KeyReply = 21,
		}

		double nextPositionTime;
		double nextHubRequestTime;
		double nextTrafficTime;
		double nextPeerTime;
		double nextHelloTime;
		bool hubListChanged;
		frmFlightSim parent;
		public _Network core;
		IPEndPoint externalAddress;
		IPEndPoint vvvHubAddress;

		string[] seedhubsResult;
		bool seedHubsClientCanceled = false;
		string myipResult;
		bool myipClientCanceled = false;
		string[] vvvResult;
		bool vvvClientCanceled = false;
		string[] sidsResult;
		bool sidsClientCanceled = false;

		int holePunchTransmissions;
		int nextActivityPeerEntry;
		public bool autoJoin;
		DateTime dnsCacheExpiry;
		public ushort sharedNode1;
		public ushort sharedNode2;
		public ushort sharedNode3;

		System.Net.WebClient seedhubsWebClient = new System.Net.WebClient();
		System.Net.WebClient myipWebClient = new System.Net.WebClient();
		System.Net.WebClient vvvWebClient = new System.Net.WebClient();
		System.Net.WebClient sidsWebClient = new System.Net.WebClient();

		public IPEndPoint lobbyHubAddress = new IPEndPoint( 0, DefaultPort );
		private Dictionary<string, IPAddress> dnsResolveCache = new Dictionary<string, IPAddress>();
		public Dictionary<ushort, UserInfo> NodeInfo = new Dictionary<ushort, UserInfo>();
		public readonly List<TrafficInfo> localTraffic = new List<TrafficInfo>();
		public List<PeerInfo> activePeers = new List<PeerInfo>();
		public List<PeerInfo> discardPeers = new List<PeerInfo>();
		private Dictionary<IPEndPoint, bool> pendingResends = new Dictionary<IPEndPoint, bool>();

		void seedHubsClient_DownloadStringCompleted( object sender, System.Net.DownloadStringCompletedEventArgs e )
		{
			lock ( parent ) {
				if ( e.Cancelled || ( e.Error != null ) || ( e.Result == null ) || ( e.Result.Length == 0 ) || ( e.Result[0] == '<' ) ) {
					// failed.  Retry it once, and if it fails again then give up
					if ( !seedHubsClientCanceled ) {
						seedhubsWebClient.DownloadStringAsync( new Uri( Strings.private_hubs_text ) );
						seedHubsClientCanceled = true;
					} else {
						seedhubsResult = new string[] { "" };
					}
				} else {
					seedhubsResult = e.Result.Split( '\n' );
				}
			}
		}

		void myIpClient_DownloadStringCompleted( object sender, System.Net.DownloadStringCompletedEventArgs e )
		{
			lock ( parent ) {
				if ( e.Cancelled || ( e.Error != null ) || ( e.Result == null ) || ( e.Result.Length == 0 ) || ( e.Result[0] == '<' ) ) {
					// failed.  Retry it once, and if it fails again then settle with the previous value
					if ( !myipClientCanceled ) {
						myipWebClient.DownloadStringAsync( new Uri( "http://ipv4.myexternalip.com/raw" ) );
						myipClientCanceled = true;
					} else {
						myipResult = Settings.ReadString( "MyIp", MaxAddressLength );
					}
				} else {
					string result = e.Result.TrimEnd( '\n' );
					Settings.WriteString( "MyIp", result );
					myipResult = result;
				}
			}
		}

		void vvvClient_DownloadStringCompleted( object sender, System.Net.DownloadStringCompletedEventArgs e )
		{
			lock ( parent ) {
				if ( e.Cancelled || ( e.Error != null ) || ( e.Result == null ) || ( e.Result.Length == 0 ) || ( e.Result[0] == '<' ) ) {
					// failed.  Retry it once, and if it fails again then give up
					if ( !vvvClientCanceled ) {
						vvvWebClient.DownloadStringAsync( new Uri( Strings.private_vvv_text ) );
						vvvClientCanceled = true;
					} else {
						vvvResult = new string[] { "" };
					}
				} else {
					vvvResult = e.Result.Split( '\n' );
				}
			}
		}

		void sidsClient_DownloadStringCompleted( object sender, System.Net.DownloadStringCompletedEventArgs e )
		{
			lock ( parent ) {
				if ( e.Cancelled || ( e.Error != null ) || ( e.Result == null ) || ( e.Result.Length == 0 ) || ( e.Result[0] == '<' ) ) {
					// failed.  Retry it once, and if it fails again then give up
					if ( !sidsClientCanceled ) {
						sidsWebClient.DownloadStringAsync( new Uri( Strings.private_url_text ) );
						sidsClientCanceled = true;
					} else {
						sidsResult = new string[] { "" };
					}
				} else {
					sidsResult = e.Result.Split( '\n' );
				}
			}
		}

		/// <summary>
		/// Create a new Network, and bind a socket to the local port.
		/// </summary>
		public Network( frmFlightSim parent )
		{
			int localPort = Settings.ReadInt32( "LocalPortEnabled", 0 ) == 1 ? Settings.ReadInt32( "LocalPort", DefaultPort ) : DefaultPort;
			this.parent = parent;
			core = new _Network( localPort );
			core.connectComplete = new _Network.ConnectComplete( ConnectedToNetwork );
			core.nodeJoin = new _Network.NodeJoin( MemberAdded );
			core.nodeEstablished = new _Network.NodeEstablished( MemberEstablished );
			core.nodeLeave = new _Network.NodeLeave( MemberRemoved );
			core.nodeError = new _Network.NodeError( parent.DisplayException );
			core.receiveNotify = new _Network.ReceiveNotify( Receive );

			System.Net.IPHostEntry hostInfo = System.Net.Dns.GetHostEntry( System.Net.Dns.GetHostName() );
			foreach ( System.Net.IPAddress addr in hostInfo.AddressList ) {
				if ( addr.AddressFamily == AddressFamily.InterNetwork ) {
					core.LocalAddress = addr;
				}
			}

			nextPositionTime = parent.SimTime + POSITION_INTERVAL;
			nextTrafficTime = parent.SimTime + TRAFFIC_INTERVAL;
			nextPeerTime = parent.SimTime + TRAFFIC_REQUEST_INTERVAL;
			dnsCacheExpiry = DateTime.Now.AddDays( 1.0 );

			loadHubList();

			try {
				myipWebClient.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler( myIpClient_DownloadStringCompleted );
				myipWebClient.DownloadStringAsync( new Uri( "http://ipv4.icanhazip.com/" ) );
				vvvWebClient.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler( vvvClient_DownloadStringCompleted );
				vvvWebClient.DownloadStringAsync( new Uri( Strings.private_vvv_text ) );
				seedhubsWebClient.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler( seedHubsClient_DownloadStringCompleted );
				seedhubsWebClient.DownloadStringAsync( new Uri( Strings.private_hubs_text ) );
			} catch ( Exception e ) {
				parent.DisplayException( e.Message );
			}
		}

		/// <summary>
		/// Process queued up network messages.  Should be called quite regularly
		/// from a thread that doesn't do much else.
		/// </summary>
		public void ReadMessages()
		{
			core.ReadMessages();

			if ( myipResult != null ) {
				IPAddress temp;
				if ( IPAddress.TryParse( myipResult, out temp ) ) {
					ResolvePeerAddress( myipResult, (ushort)core.LocalPort, out externalAddress );
					core.InternetAddress = externalAddress.Address;
				}
				myipResult = null;
				myipWebClient.Dispose();
				myipWebClient = null;
			}

			if ( seedhubsResult != null ) {
				if ( seedhubsResult.Length > 0 ) {
					foreach ( string ip in seedhubsResult ) {
						AddPeer( ip.TrimEnd( '\r' ) );
					}
				}
				seedhubsResult = null;
				seedhubsWebClient.Dispose();
				seedhubsWebClient = null;
			}

			if ( vvvResult != null ) {
				int res;
				if ( vvvResult.Length < 1 || !Int32.TryParse( vvvResult[0], out res ) || Native.NA( res ) == 0 ) {
					parent.DisplayException( "Check failed." );
					parent.text3 = "";
				}
				if ( vvvResult.Length > 1 ) {
					if ( ResolvePeerAddress( vvvResult[1], DefaultPort, out vvvHubAddress ) ) {
						SendRegister( vvvHubAddress );
					} else {
						vvvHubAddress = null;
					}
				}
				vvvResult = null;
				vvvWebClient.Dispose();
				vvvWebClient = null;
			}

			if ( sidsResult != null ) {
				if ( sidsWebClient != null ) {
					sidsWebClient.Dispose();
					sidsWebClient = null;
				}
				if ( parent.userAircraftID != 0 || parent.userAircraftSeed != 0 ) {
					if ( sidsResult.Length > 0 && sidsResult[0].Length > 0 ) {
						uint cmp = Native.ESI( parent.userAircraftID, parent.userAircraftSeed );
						bool found = false;
						foreach ( String line in sidsResult ) {
							uint serial;
							if ( UInt32.TryParse( line, System.Globalization.NumberStyles.HexNumber, null, out serial ) && serial == cmp ) {
								found = true;
								break;
							}
						}
						if ( !found ) {
							Settings.WriteInt32( "key1", 0 );
							Settings.WriteInt32( "key2", 0 );
							Native.NA( 0 );
							parent.text3 = Strings.private_url_text;
						}
					}
					sidsResult = null;
				}
			}

			if ( parent.SimTime > nextPositionTime ) {
				nextPositionTime = parent.SimTime + POSITION_INTERVAL;
				if ( core.Connected ) {
					try {
						ushort[] nodes = core.GetNodeList();
						foreach ( ushort node in nodes ) {
							SendNodeStatus( node );
						}
					} catch ( Exception e ) {
						parent.DisplayException( "Failed to write position/velocity message: " + e.Message );
					}
				}
			}

			if ( parent.SimTime > nextHubRequestTime ) {
				nextHubRequestTime = parent.SimTime + HUB_REQUEST_INTERVAL;
				if ( vvvHubAddress != null ) {
					SendKeyRequest( vvvHubAddress );
				}
			}

			if ( parent.SimTime > nextHelloTime && externalAddress != null ) {
				WriteHelloMessage( ( Settings.ReadInt32( "Hub", 0 ) == 1 || !core.Connected ) && ( holePunchTransmissions & 3 ) == 0 );
				holePunchTransmissions++;
				lock ( parent ) {
					foreach ( HubList.Hub hub in parent.hubList.hubs ) {
						if ( hub.online || ResolvePeerAddress( hub.hostName, hub.port, out hub.resolvedAddress ) ) {
							PeerInfo found = activePeers.Find( p => p.address.Address.Equals( hub.resolvedAddress.Address ) );
							if ( found == null ) {
								core.Send( hub.resolvedAddress );
							}
						}
						if ( parent.SimTime > hub.onlineTime ) {
							hub.online = false;
						}
					}
				}

				foreach ( PeerInfo peer in activePeers ) {
					core.Send( peer.address );
					if ( ( DateTime.Now - peer.lastSeen ).Days > HubExpiryDays ) {
						discardPeers.Add( peer );
					}
					if ( parent.SimTime > peer.onlineTime ) {
						peer.online = false;
					}
				}

				foreach ( PeerInfo peer in discardPeers ) {
					activePeers.Remove( peer );
				}
				discardPeers.Clear();

				foreach ( KeyValuePair<IPEndPoint, bool> kvp in pendingResends ) {
					core.Send( kvp.Key );
				}

				nextHelloTime = parent.SimTime + HELLO_INTERVAL;
			}

			if ( hubListChanged ) {
				saveHubList();
				hubListChanged = false;
			}

			if ( DateTime.Now > dnsCacheExpiry ) {
				dnsResolveCache.Clear();
				dnsCacheExpiry = DateTime.Now.AddDays( 1.0 );
			}

			if ( parent.SimTime > nextTrafficTime ) {
				nextTrafficTime = parent.SimTime + TRAFFIC_INTERVAL;
				if ( Settings.ReadInt32( "Hub", 0 ) == 1 ) {
					localTraffic.Clear();
					Sim.Aircraft userAircraft = parent.sim.userAircraft;
					string nickname = Settings.ReadString( "Nickname", MaxNicknameLength );
					string atcAirport = Settings.ReadString( "AtcAirport" );
					if ( Settings.ReadInt32( "Atc", 0 ) == 1 && atcAirport.Length > 0 ) {
						if ( parent.airportList.ContainsKey( atcAirport ) ) {
							double latitude = Math.Min( 90.0, Math.Max( -90.0, (double)parent.airportList[atcAirport].latitude ) );
							double longitude = Math.Min( 180.0, Math.Max( -180.0, (double)parent.airportList[atcAirport].longitude ) );
							int atcLevel = Settings.ReadInt32( "AtcLevel", 2 );
							localTraffic.Add( new TrafficInfo( parent.guid, true, Sim.AtcName( atcAirport, atcLevel ), nickname, Settings.ReadInt32( "AtcFrequncy", 22800 ), latitude, longitude, 0.0, null, "", atcAirport, "", 0, atcLevel, Settings.ReadInt32( "ActivityCircle", 40 ), true, 0f ) );
						}
					} else if ( userAircraft != null && userAircraft.position != null ) {
						localTraffic.Add( new TrafficInfo( parent.guid, false, userAircraft.title, nickname, 0,
							userAircraft.position.latitude * 57.29577951308232, userAircraft.position.longitude * 57.29577951308232,
							userAircraft.position.altitude, userAircraft.velocity, userAircraft.callsign,
							userAircraft.flightPlan.departure, userAircraft.flightPlan.destination, userAircraft.flightPlan.cruise,
							0, 0, userAircraft.flightPlan.rules != 0, userAircraft.position.heading ) );
					}

					foreach ( KeyValuePair<ushort, UserInfo> node in NodeInfo ) {
						Sim.Aircraft aircraft = parent.sim.objectList.Find( o => o.ownerNode == node.Key && o is Sim.Aircraft && ( o as Sim.Aircraft ).user ) as Sim.Aircraft;
						if ( node.Value.isAtc && node.Value.atcAirport.Length > 0 ) {
							if ( !parent.airportList.ContainsKey( node.Value.atcAirport ) ) {
								continue;
							}
							double latitude = Math.Min( 90.0, Math.Max( -90.0, (double)parent.airportList[node.Value.atcAirport].latitude ) );
							double longitude = Math.Min( 180.0, Math.Max( -180.0, (double)parent.airportList[node.Value.atcAirport].longitude ) );
							localTraffic.Add( new TrafficInfo( node.Value.guid, true, Sim.AtcName( node.Value.atcAirport, node.Value.atcLevel ), node.Value.nickname, node.Value.atcFrequency, latitude, longitude, 0.0, null, "", node.Value.atcAirport, "", 0, node.Value.atcLevel, (int)node.Value.activityCircle, true, 0f ) );
							continue;
						}
						if ( aircraft != null && aircraft.position != null ) {
							if ( aircraft.hasRemotePlan ) {
								localTraffic.Add( new TrafficInfo( node.Value.guid, false, aircraft.title, node.Value.nickname, 0,
									aircraft.position.latitude * 57.29577951308232, aircraft.position.longitude * 57.29577951308232,
									aircraft.position.altitude, aircraft.velocity, aircraft.callsign,
									aircraft.remotePlan.departure, aircraft.remotePlan.destination, aircraft.remotePlan.cruise,
									0, 0, aircraft.remotePlan.rules != 0, aircraft.position.heading ) );
							} else {
								localTraffic.Add( new TrafficInfo( node.Value.guid, false, aircraft.title, node.Value.nickname, 0,
									aircraft.position.latitude * 57.29577951308232, aircraft.position.longitude * 57.29577951308232,
									aircraft.position.altitude, aircraft.velocity, aircraft.callsign,
									aircraft.flightPlan.departure, aircraft.flightPlan.destination, aircraft.flightPlan.cruise,
									0, 0, aircraft.flightPlan.rules != 0, aircraft.position.heading ) );
							}
						}
					}
				}
			}

			if ( parent.SimTime > nextPeerTime ) {
				nextPeerTime = parent.SimTime + TRAFFIC_REQUEST_INTERVAL;
				foreach ( PeerInfo peer in activePeers ) {
					peer.traffic.RemoveAll( t => parent.SimTime > t.purgeTime );
				}
				if ( autoJoin ) {
					AutoJoin();
					UpdateAutoJoin();
				}
				nextActivityPeerEntry++;
				if ( nextActivityPeerEntry >= activePeers.Count ) {
					nextActivityPeerEntry = 0;
				}
				if ( nextActivityPeerEntry < activePeers.Count && activePeers[nextActivityPeerEntry].online ) {
					SendTrafficRequest( activePeers[nextActivityPeerEntry].address );
				}
			}
		}

		public void AutoJoin()
		{
			foreach ( PeerInfo peer in activePeers ) {
				peer.weight = 0.0;
			}

			PeerInfo best = null;
			Sim.Position position = parent.sim.userAircraft != null ? parent.sim.userAircraft.position : null;
			if ( position != null ) {
				foreach ( PeerInfo peer in activePeers ) {
					foreach ( TrafficInfo traffic in peer.traffic ) {
						double distance = Native.GGD( traffic.longitude * 0.017453292519943295, traffic.latitude * 0.017453292519943295, position.longitude, position.latitude );
						peer.weight += 1.0 / ( distance * distance + double.Epsilon );
					}
				}
				double maxWeight = 0.0;
				foreach ( PeerInfo peer in activePeers ) {
					if ( peer.weight > maxWeight ) {
						maxWeight = peer.weight;
						best = peer;
					}
				}
			} else {
				int maxUsers = 0;
				foreach ( PeerInfo peer in activePeers ) {
					if ( peer.users > maxUsers ) {
						maxUsers = peer.users;
						best = peer;
					}
				}
			}

			if ( best != null ) {
				if ( !core.Connected || !lobbyHubAddress.Equals( best.address ) ) {
					core.Leave();
					Join( best.address );
				}
			}
		}

		/// <summary>
		/// Convert an IP address or host name, with an optional port, to an end point.
		/// </summary>
		/// <param name="ipAddress">IP address or host name to resolve</param>
		/// <param name="port">Port to use if none is given</param>
		/// <param name="address">The resolved address plus port</param>
		/// <returns>True if resolution succeeded</returns>
		public bool ResolvePeerAddress( string ipAddress, ushort port, out IPEndPoint address )
		{
			address = new IPEndPoint( 0, DefaultPort );

			string[] parts = ipAddress.Split( ':' );
			if ( parts.Length <= 0 ) {
				return false;
			}

			int p = port;
			if ( parts.Length > 1 && !Int32.TryParse( parts[1], out p ) ) {
				return false;
			}

			IPAddress temp;
			if ( IPAddress.TryParse( parts[0], out temp ) ) {
				address = new IPEndPoint( temp, p );
			} else if ( ResolveHostName( parts[0], out temp ) ) {
				address = new IPEndPoint( temp, p );
			} else {
				return false;
			}

			return true;
		}

		public static String EncodeIpAddress( string ipAddress )
		{
			string result = "";
			string[] parts = ipAddress.Split( ':' );
			if ( parts.Length > 0 ) {
				string[] ipParts = parts[0].Split( '.' );
				uint ip1, ip2, ip3, ip4;
				if ( ipParts.Length == 4 &&
					  UInt32.TryParse( ipParts[0], out ip1 ) &&
					  UInt32.TryParse( ipParts[1], out ip2 ) &&
					  UInt32.TryParse( ipParts[2], out ip3 ) &&
					  UInt32.TryParse( ipParts[3], out ip4 ) &&
					  ip1 <= 0xff && ip2 <= 0xff && ip3 <= 0xff && ip4 <= 0xff
					) {
					uint code = Native.EIP( (ip1 & 0xff) << 24 | (ip2 & 0xff) << 16 | (ip3 & 0xff) << 8 | (ip4 & 0xff) );
					result = result + ((code >> 16).ToString( "D5" )) + " " + ((code & 0xffff).ToString( "D5" ));
					// Add port number
					if ( parts.Length > 1 ) {
						result = result + " " + parts[1];
					}
					return result;
				}
			}
			return ipAddress;
		}

		public static String DecodeIpAddress( string code )
		{
			string result = "";
			string[] codeParts = code.Split( ':' );
			if ( codeParts.Length > 0 )
			{
				string[] dashParts = codeParts[0].Split( '-' );
				uint left16, right16;
				if ( dashParts.Length == 2 &&
					  UInt32.TryParse( dashParts[0], out left16 ) &&
					  UInt32.TryParse( dashParts[1], out right16 ) &&
					  left16 <= 0xFFFF && right16 <= 0xFFFF
					)
				{
					uint ip = Native.DIP( left16 << 16 | right16 & 0xffff );
					result = result + ((ip >> 24).ToString()) + "." + ((ip >> 16) & 0xff).ToString() + "." + ((ip >> 8) & 0xff).ToString() + "." + ((ip) & 0xff).ToString();
					// Add port number
					if ( codeParts.Length > 1 )
					{
						result = result + ":" + codeParts[1];
					}
					return result;
				}
			}

			string[] parts = code.Split( ' ' );
			if ( parts.Length == 2 || parts.Length == 3 )
			{
				uint left, right;
				if ( UInt32.TryParse( parts[0], out left ) &&
					  UInt32.TryParse( parts[1], out right ) &&
					  left <= 0xffff && right <= 0xffff
					) {
					uint ip = Native.DIP( left << 16 | right & 0xffff );
					result = result + ((ip >> 24).ToString()) + "." + ((ip >> 16) & 0xff).ToString() + "." + ((ip >> 8) & 0xff).ToString() + "." + ((ip) & 0xff).ToString();
					// Add port number
					if ( parts.Length == 3 )
					{
						result = result + ":" + parts[2];
					}
					return result;
				}
			}
			return code;
		}

		public void AddPeer( string ipAddress )
		{
			IPEndPoint address;
			if ( ResolvePeerAddress( ipAddress, DefaultPort, out address ) && externalAddress != null && !address.Equals( externalAddress ) ) {
				if ( ipAddress.Length < 7 || !ipAddress.Substring( 0, 7 ).Equals( "192.168" ) ) {
					PeerInfo found = activePeers.Find( p => p.address.Equals( address ) );
					if ( found == null && !pendingResends.ContainsKey( address ) ) {
						// add the new peer and ping it
						pendingResends.Add( address, true );
						WriteHelloMessage( true );
						core.Send( address );
					}
				}
			}
		}

		private void saveHubList()
		{
			try {
				BinaryWriter file = new BinaryWriter( System.IO.File.Create( parent.settingsDirectory + "\\" + hubsFile ) );

				if ( file != null ) {
					lock ( parent ) {
						foreach ( PeerInfo p in activePeers ) {
							if ( !parent.log.IsWhiteListed( p.address.Address ) && !parent.log.IsWhiteListed( ref p.guid ) ) {
								discardPeers.Add( p );
							}
						}
					}

					file.Write( hubsFileVersion );
					file.Write( (ushort)discardPeers.Count );
					foreach ( PeerInfo p in discardPeers ) {
						file.Write( p.addressString );
						file.Write( p.port );
						file.Write( p.lastSeen.ToBinary() );
						file.Write( p.guid.ToByteArray() );
						file.Write( p.versionString );
						file.Write( p.name );
						file.Write( p.about );
						file.Write( p.voip );
						file.Write( p.hubEvent );
						file.Write( p.airport );
						file.Write( p.activityCircle );
					}
					file.Close();

					discardPeers.Clear();
				}
			} catch ( Exception e ) {
				parent.DisplayException( e.Message );
			}
		}

		private void loadHubList()
		{
			if ( File.Exists( parent.settingsDirectory + "\\" + hubsFile ) ) {
				activePeers.Clear();

				BinaryReader file = new BinaryReader( File.Open( parent.settingsDirectory + "\\" + hubsFile, FileMode.Open ) );
				try {
					file.ReadUInt16();

					ushort numPeers = file.ReadUInt16();
					for ( int i = 0; i < numPeers; i++ ) {
						PeerInfo peerInfo = new PeerInfo();
						peerInfo.addressString = file.ReadString();
						peerInfo.port = file.ReadUInt16();
						ResolvePeerAddress( peerInfo.addressString, peerInfo.port, out peerInfo.address );
						peerInfo.lastSeen = DateTime.FromBinary( file.ReadInt64() );
						peerInfo.guid = new Guid( file.ReadBytes( 16 ) );
						peerInfo.versionString = file.ReadString();
						peerInfo.name = file.ReadString();
						peerInfo.about = file.ReadString();
						peerInfo.voip = file.ReadString();
						peerInfo.hubEvent = file.ReadString();
						peerInfo.airport = file.ReadString();
						peerInfo.activityCircle = file.ReadInt32();

						activePeers.Add( peerInfo );
					}
					file.Close();
				} catch ( Exception e ) {
					file.Close();
					parent.DisplayException( e.Message );
					File.Delete( parent.settingsDirectory + "\\" + hubsFile );
				}
			}
		}

		public void Join( IPEndPoint address )
		{
			core.lowBandwidth = Settings.ReadInt32( "LowBandwidth", 0 ) == 1;

			try {
				lock ( this ) {
					core.Join( address );
				}
				parent.DisplayException( "Joining network" );
				lobbyHubAddress = address;
			} catch ( Exception e ) {
				parent.DisplayException( e.Message );
			}
		}

		public void WriteObjectMessage( Sim.Obj obj, ref Sim.ObjectData data )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Object );
			file.Write( obj.id );
			file.Write( obj.model );
			file.Write( (byte)obj.category );
			file.Write( obj.time );
			Sim.Write( file, ref data );
		}

		public void WriteAircraftMessage( uint netId, Sim.Aircraft aircraft, ref Sim.AircraftData data, Sim.AircraftExtra extra )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Aircraft );
			file.Write( netId );
			file.Write( aircraft.user );
			file.Write( aircraft is Sim.Plane );
			file.Write( aircraft.title );
			file.Write( aircraft.model );
			file.Write( (byte)aircraft.category );
			file.Write( aircraft.time );
			Sim.Write( file, ref data, extra );
		}

		public void WritePositionMessage( uint netId, Sim.Aircraft aircraft, ushort node, ref Sim.PositionData data, Sim.PositionExtra extra )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Position );
			file.Write( node );
			file.Write( netId );
			Sim.Write( file, ref data, extra );
		}

		public void WriteMotionMessage( Sim.Aircraft aircraft, ref Sim.MotionData data )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Motion );
			file.Write( aircraft.id );
			Sim.Write( file, ref data );
		}

		public void WriteControlsMessage( uint netId, Sim.Aircraft aircraft, ushort node, ref Sim.ControlsData data, Sim.ControlsExtra extra )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Controls );
			file.Write( node );
			file.Write( netId );
			file.Write( aircraft.callsign );
			file.Write( aircraft.airport );
			Sim.Write( file, ref data, extra );
		}

		public void WriteEnginesMessage( uint netId, ushort node, ref Sim.EnginesData data )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Engines );
			file.Write( node );
			file.Write( netId );
			Sim.Write( file, ref data );
		}

		public void WriteRadioMessage( uint netId, ushort node, ref Sim.RadioData data )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Radio );
			file.Write( node );
			file.Write( netId );
			Sim.Write( file, ref data );
		}

		public void WriteVariablesMessage( uint netId, ushort node, ref uint[] variables )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Variables );
			file.Write( node );
			file.Write( netId );
			Sim.Write( file, ref variables );
		}

		public void WriteWeatherRequestMessage( uint netId )
		{
			BinaryWriter file = core.NormalMessage( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.WeatherRequest );
			file.Write( netId );
		}

		public void WriteWeatherMessage( string weather )
		{
			BinaryWriter file = core.NormalMessage( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Weather );
			file.Write( weather );
		}

		public void WriteWeatherUpdateMessage( string weather )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.WeatherUpdate );
			file.Write( weather );
		}

		public void SendNodeStatus( ushort node )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.NodeStatus );

			byte share = 0;
			lock ( parent ) {
				if ( parent.log.ShareCockpit( node ) || Settings.ReadInt32( "ShareCockpitEveryone", 0 ) == 1 ) {
					share |= 1;
				}
			}
			if ( node == sharedNode1 ) {
				share |= 2;
			}
			if ( node == sharedNode2 ) {
				share |= 4;
			}
			if ( node == sharedNode3 ) {
				share |= 8;
			}
			file.Write( share );
			file.Write( Settings.ReadString( "Nickname", MaxNicknameLength ) );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );
			byte flags = 0;
			if ( Settings.ReadInt32( "Hub" ) != 0 ) {
				flags |= 1;
			}
			if ( Settings.ReadInt32( "Atc" ) != 0 ) {
				flags |= 2;
			}
			file.Write( flags );
			file.Write( Settings.ReadString( "AtcAirport", 4 ).ToUpper() );
			file.Write( (byte)Settings.ReadInt32( "AtcLevel", 2 ) );
			file.Write( (ushort)Settings.ReadInt32( "AtcFrequency", 2 ) );
			file.Write( (byte)Settings.ReadInt32( "ActivityCircle", 40 ) );
			core.Send( node );
		}

		public void WriteHelloMessage( bool requestHubs )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Hello );
			file.Write( (byte)Settings.ReadInt32( "Hub", 0 ) );
			file.Write( (byte)( requestHubs ? 1 : 0 ) );
		}

		public void WriteStatusMessage()
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Status );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );
			file.Write( parent.versionString );
			file.Write( (ushort)localTraffic.Count );
			string airport;
			int level;
			int atcCount = GetAtcCount( out airport, out level );
			file.Write( (ushort)atcCount );
			if ( atcCount > 0 ) {
				file.Write( airport );
				file.Write( (byte)level );
			}

			ushort planes = 0;
			ushort helicopters = 0;
			ushort boats = 0;
			ushort vehicles = 0;
			lock ( parent ) {
				foreach ( Sim.Obj obj in parent.sim.objectList ) {
					if ( obj.owner == Sim.Obj.Owner.Network || parent.sim.IsBroadcast( obj ) ) {
						if ( obj is Sim.Plane ) {
							planes++;
						} else if ( obj is Sim.Helicopter ) {
							helicopters++;
						} else if ( obj is Sim.Boat ) {
							boats++;
						} else if ( obj is Sim.Vehicle ) {
							vehicles++;
						}
					}
				}
			}
			file.Write( planes );
			file.Write( helicopters );
			file.Write( boats );
			file.Write( vehicles );

			bool isHub = Settings.ReadInt32( "Hub", 0 ) == 1;
			file.Write( isHub );
			if ( isHub ) {
				string hubAddress = Settings.ReadString( "HubAddress", MaxAddressLength );
				if ( hubAddress.Length == 0 ) {
					hubAddress = Settings.ReadString( "MyIp", MaxAddressLength );
				}
				file.Write( hubAddress );
				file.Write( (ushort)core.LocalPort );
				file.Write( Settings.ReadString( "HubName", MaxHubNameLength ) );
				file.Write( Settings.ReadString( "HubAbout", MaxAboutLength ) );
				file.Write( Settings.ReadString( "HubVoIP", MaxVoipLength ) );
				file.Write( Settings.ReadString( "HubEvent", MaxEventLength ) );
				file.Write( Settings.ReadInt32( "Atc", 0 ) == 1 ? Settings.ReadString( "AtcAirport", 4 ).ToUpper() : "" );
				file.Write( Settings.ReadInt32( "ActivityCircle", 40 ) );
			}
		}

		public void WriteEventMessage( uint netId, uint eventId, uint data )
		{
			BinaryWriter file = core.NormalMessage( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Event );
			file.Write( netId );
			file.Write( eventId );
			file.Write( data );
		}

		public void SendTrafficRequest( IPEndPoint ep )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.TrafficRequest );
			core.Send( ep );
		}

		public void SendTrafficReply( IPEndPoint ep )
		{
			lock ( parent ) {
				for ( int i = 0; i < localTraffic.Count; i += TrafficBatchSize ) {
					BinaryWriter file = core.NormalMessage( 0, false );
					file.Write( (short)10016 );
					file.Write( (short)MessageId.TrafficReply );
					int numRemaining = localTraffic.Count - i;
					if ( numRemaining > TrafficBatchSize ) {
						numRemaining = TrafficBatchSize;
					}

					file.Write( (ushort)numRemaining );
					for ( int j = i; j < i + numRemaining; j++ ) {
						TrafficInfo user = localTraffic[j];
						file.Write( user.guid.ToByteArray() );
						byte flags = 0;
						flags |= (byte)( user.isAtc ? 1 : 0 );
						flags |= (byte)( user.ifr ? 2 : 0 );
						file.Write( flags );
						file.Write( user.displayString );
						file.Write( user.nickname );
						file.Write( user.frequency );
						file.Write( user.latitude );
						file.Write( user.longitude );
						file.Write( user.altitude );
						file.Write( user.gs );
						file.Write( user.callsign );
						file.Write( user.departure );
						file.Write( user.destination );
						file.Write( user.cruise );
						file.Write( user.level );
						file.Write( user.activityCircle );
						file.Write( user.heading );
					}
					core.Send( ep );
				}
			}
		}

		public void SendRemoveObject( uint netId )
		{
			BinaryWriter file = core.NormalMessage( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.RemoveObject );
			file.Write( netId );
			core.ForceSend();
		}

		public void SendHubList( IPEndPoint ep )
		{
			lock ( parent ) {
				foreach ( PeerInfo info in activePeers ) {
					if ( info.online && !parent.log.IsWhiteListed( info.address.Address ) && !parent.log.IsWhiteListed( ref info.guid ) ) {
						discardPeers.Add( info );
					}
				}
			}

			for ( int i = 0; i < discardPeers.Count; i += HubBatchSize ) {
				BinaryWriter file = core.NormalMessage( 0, false );
				file.Write( (short)10016 );
				file.Write( (short)MessageId.HubList );
				int numRemaining = discardPeers.Count - i;
				if ( numRemaining > HubBatchSize ) {
					numRemaining = HubBatchSize;
				}

				file.Write( (ushort)numRemaining );
				for ( int j = i; j < i + numRemaining; j++ ) {
					file.Write( discardPeers[j].addressString );
					file.Write( discardPeers[j].port );
				}

				core.Send( ep );
			}

			discardPeers.Clear();
		}

		public void SendRegister( IPEndPoint ep )
		{
			BinaryWriter file = core.NormalMessage( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Register );
			file.Write( parent.versionString );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );

			core.Send( ep );
		}

		public void SendKeyRequest( IPEndPoint ep )
		{
			BinaryWriter file = core.NormalMessage( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.KeyRequest );
			file.Write( parent.userAircraftID );
			file.Write( parent.userAircraftSeed );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );

			core.Send( ep );
		}

		private void ConnectedToNetwork()
		{
			parent.DisplayException( "Connected to network" );
			sharedNode1 = 0;
			sharedNode2 = 0;
			sharedNode3 = 0;
		}

		private void MemberAdded( ushort id, IPEndPoint ep )
		{
			NodeInfo.Add( id, new UserInfo() );
			parent.DisplayException( "Added user " + id.ToString() );
		}

		private void MemberBus( ushort destination, ushort sender )
		{
			if ( destination == sender ) {
				parent.DisplayException( "Routing direct to " + destination.ToString() );
			} else {
				parent.DisplayException( "Routing " + destination.ToString() + " via " + sender.ToString() );
			}
		}

		private void MemberEstablished( ushort id )
		{
			parent.DisplayException( "Connection established " + id.ToString() );
			SendNodeStatus( id );
		}

		private void MemberRemoved( ushort id )
		{
			NodeInfo.Remove( id );

			lock ( parent ) {
				parent.sim.Remove( id );
			}

			parent.DisplayException( "Removed user " + id.ToString() );
		}

		private void Receive( IPEndPoint ep, ushort node, BinaryReader reader )
		{
			try {
				short version = reader.ReadInt16();
				if ( version >= 10014 ) {
					MessageId msgType = (MessageId)reader.ReadInt16();
					switch ( msgType ) {
						case MessageId.Object: {
								if ( core.Connected ) {
									uint objectId = reader.ReadUInt32();
									string model = reader.ReadString();
									int category = reader.ReadByte();
									double time = reader.ReadDouble();
									Sim.ObjectData data = new Sim.ObjectData();
									Sim.Read( version, reader, ref data );
									lock ( parent ) {
										Sim.Obj obj = parent.sim.ReceiveObject( node, objectId, model, category, time, ref data );
										if ( obj != null && Native.ObjectsEnabled() && parent.recorder.recording && obj.record ) {
											lock ( parent ) {
												parent.recorder.Record( obj.recordNetId, time, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Aircraft: {
								if ( core.Connected ) {
									uint netId = reader.ReadUInt32();
									bool user = reader.ReadBoolean();
									bool plane = reader.ReadBoolean();
									string title = reader.ReadString();
									string model = reader.ReadString();
									int category = reader.ReadByte();
									double time = reader.ReadDouble();
									Sim.AircraftData data = new Sim.AircraftData();
									Sim.AircraftExtra extra = new Sim.AircraftExtra();
									Sim.Read( version, reader, ref data, extra );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null && sharedNode1 == node ) {
												parent.sim.ReceiveAircraft( parent.sim.userAircraft, time, ref data, extra );
											}
										} else {
											Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( node, netId, user, plane, title, model, category, time, ref data, extra );
											if ( aircraft != null && Native.ObjectsEnabled() && parent.recorder.recording && aircraft.record ) {
												lock ( parent ) {
													parent.recorder.Record( aircraft.recordNetId, time, ref data, extra );
												}
											}
										}
									}
								}
							}
							break;
						case MessageId.Position: {
								if ( core.Connected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									Sim.PositionData data = new Sim.PositionData();
									Sim.PositionExtra extra = new Sim.PositionExtra();
									Sim.Read( version, reader, ref data, extra );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												bool share1 = false;
												bool share2 = false;
												bool share3 = false;
												lock ( parent ) {
													share1 = parent.log.ShareCockpit( node ) && node == sharedNode1;
													share2 = parent.log.ShareCockpit( node ) && node == sharedNode2;
													share3 = parent.log.ShareCockpit( node ) && node == sharedNode3;
												}
												parent.sim.ReceiveAircraft( parent.sim.userAircraft.ownerNode, parent.sim.userAircraft.netId, ref data, extra, share1, share2, share3 );
											}
										} else {
											Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( ownerNode, netId, ref data, extra, true, true, true );
											if ( aircraft != null && Native.PositionsEnabled() && parent.recorder.recording && aircraft.record ) {
												lock ( parent ) {
													parent.recorder.Record( aircraft.recordNetId, ref data, extra );
												}
											}
										}
									}
								}
							}
							break;
						case MessageId.Motion: {
								if ( core.Connected ) {
									uint netId = reader.ReadUInt32();
									Sim.MotionData data = new Sim.MotionData();
									Sim.Read( version, reader, ref data );
									lock ( parent ) {
										Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( node, netId, ref data );
										if ( aircraft != null && Native.PositionsEnabled() && parent.recorder.recording && aircraft.record ) {
											lock ( parent ) {
												parent.recorder.Record( aircraft.recordNetId, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Controls: {
								if ( core.Connected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									string callsign = reader.ReadString();
									string airport = reader.ReadString();
									Sim.ControlsData data = new Sim.ControlsData();
									Sim.ControlsExtra extra = new Sim.ControlsExtra();
									Sim.Read( version, reader, ref data, extra );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												bool share1 = false;
												bool share2 = false;
												bool share3 = false;
												lock ( parent ) {
													share1 = parent.log.ShareCockpit( node ) && node == sharedNode1;
													share2 = parent.log.ShareCockpit( node ) && node == sharedNode2;
													share3 = parent.log.ShareCockpit( node ) && node == sharedNode3;
												}
												lock ( parent ) {
													parent.sim.ReceiveAircraft( parent.sim.userAircraft.ownerNode, parent.sim.userAircraft.netId, ref data, extra, share1, share2, share3 );
												}
											}
										} else {
											Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( ownerNode, netId, ref data, extra, true, true, true );
											if ( aircraft != null ) {
												if ( Native.StatesEnabled() && parent.recorder.recording && aircraft.record ) {
													parent.recorder.Record( aircraft.recordNetId, ref data, extra );
												}
												aircraft.callsign = callsign;
												aircraft.airport = airport;
											}
										}
									}
								}
							}
							break;
						case MessageId.Engines: {
								if ( core.Connected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									Sim.EnginesData data = new Sim.EnginesData();
									Sim.Read( version, reader, ref data );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.ShareCockpit( node ) && node == sharedNode1;
													parent.sim.ReceiveAircraft( parent.sim.userAircraft.ownerNode, parent.sim.userAircraft.netId, ref data, share );
												}
											}
										} else {
											Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( ownerNode, netId, ref data, true );
											if ( aircraft != null && Native.StatesEnabled() && parent.recorder.recording && aircraft.record ) {
												parent.recorder.Record( aircraft.recordNetId, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Radio: {
								if ( core.Connected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									Sim.RadioData data = new Sim.RadioData();
									Sim.Read( version, reader, ref data );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.ShareCockpit( node ) && node == sharedNode1;
													parent.sim.ReceiveAircraft( parent.sim.userAircraft.ownerNode, parent.sim.userAircraft.netId, ref data, share );
												}
											}
										} else {
											Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( ownerNode, netId, ref data, true );
											if ( aircraft != null && Native.StatesEnabled() && parent.recorder.recording && aircraft.record ) {
												parent.recorder.Record( aircraft.recordNetId, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Event: {
								if ( core.Connected ) {
									uint netId = reader.ReadUInt32();
									uint eventId = reader.ReadUInt32();
									uint eventData = reader.ReadUInt32();
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.ShareCockpit( node ) && node == sharedNode1;
													parent.sim.ReceiveAircraft( parent.sim.userAircraft.ownerNode, parent.sim.userAircraft.netId, eventId, eventData, share );
												}
											}
										} else {
											Sim.Aircraft aircraft = parent.sim.ReceiveAircraft( node, netId, eventId, eventData, true );
											if ( aircraft != null && Native.StatesEnabled() && parent.recorder.recording && aircraft.record ) {
												parent.recorder.Record( aircraft.recordNetId, eventId, eventData );
											}
										}
									}
								}
							}
							break;
						case MessageId.Variables: {
								if ( core.Connected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									uint[] variables = new uint[4];
									Sim.Read( version, reader, ref variables );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.ShareCockpit( node ) && node == sharedNode1;
													if ( share ) {
														parent.sim.ReceiveObject( parent.sim.userAircraft.ownerNode, parent.sim.userAircraft.netId, ref variables );
													}
												}
											}
										} else {
											Sim.Obj obj = parent.sim.ReceiveObject( ownerNode, netId, ref variables );
											if ( obj != null && Native.StatesEnabled() && parent.recorder.recording && obj.record ) {
												parent.recorder.Record( obj.recordNetId, ref variables );
											}
										}
									}
								}
							}
							break;
						case MessageId.WeatherRequest: {
								if ( core.Connected ) {
									try {
										WriteWeatherMessage( parent.sim.weather );
										core.Send( node );
									} catch ( Exception e ) {
										parent.DisplayException( "Failed to write weather request message: " + e.Message );
									}
								}
							}
							break;
						case MessageId.Weather: {
								if ( core.Connected ) {
									string weather = reader.ReadString();
									if ( Native.WeatherEnabled() && weather.Length > 0 ) {
										lock ( parent ) {
											parent.sim.ReceiveWeather( weather );
										}
									}
								}
							}
							break;
						case MessageId.WeatherUpdate: {
								if ( core.Connected ) {
									string weather = reader.ReadString();
									if ( Native.WeatherEnabled() && weather.Length > 0 ) {
										lock ( parent ) {
											parent.sim.ReceiveWeather( node, weather );
										}
									}
								}
							}
							break;
						case MessageId.NodeStatus: {
								if ( core.Connected ) {
									lock ( parent ) {
										byte share = reader.ReadByte();
										parent.sim.ShareCockpit( node, share );
										if ( NodeInfo.ContainsKey( node ) ) {
											UserInfo info = NodeInfo[node];
											string nickname = reader.ReadString();
											if ( !nickname.Equals( info.nickname ) ) {
												info.nickname = nickname;
												parent.sim.UpdateNickname( node );
											}
											info.guid = new Guid( reader.ReadBytes( 16 ) );
											byte flags = reader.ReadByte();
											bool isHub = ( flags & 1 ) != 0;
											if ( !info.isHub ) {
												IPEndPoint nodeAddress;
												if ( isHub && core.GetIPEndPoint( node, out nodeAddress ) ) {
													AddPeer( nodeAddress.Address + ":" + nodeAddress.Port );
												}
											}
											info.isHub = isHub;
											bool isAtc = ( flags & 2 ) != 0;
											if ( info.isAtc && !isAtc ) {
												lock ( parent ) {
													parent.atcList.Remove( info.atcAirport, info.atcLevel, info.atcFrequency );
												}
											}
											info.atcAirport = reader.ReadString();
											info.atcLevel = reader.ReadByte();
											info.atcFrequency = reader.ReadInt16();
											if ( !info.isAtc ) {
												if ( isAtc ) {
													lock ( parent ) {
														parent.atcList.Add( info.atcAirport, info.atcLevel, info.atcFrequency );
													}
												}
											}
											info.isAtc = isAtc;
											info.activityCircle = reader.ReadByte();
										}
									}
								}
							}
							break;
						case MessageId.Hello: {
								if ( core.Connected ) {
									bool isHub = reader.ReadByte() != 0;
									bool requestHubs = reader.ReadByte() != 0;
									if ( isHub ) {
										AddPeer( ep.ToString() );
									}
									try {
										WriteStatusMessage();
										core.Send( ep );
										if ( requestHubs ) {
											SendHubList( ep );
										}
									} catch ( Exception e ) {
										parent.DisplayException( "Failed to write status reply message: " + e.Message );
									}
								}
							}
							break;
						case MessageId.Status: {
								Guid guid = new Guid( reader.ReadBytes( 16 ) );
								string versionString = reader.ReadString();
								ushort users = reader.ReadUInt16();
								ushort atcCount = reader.ReadUInt16();
								string atcAirport = atcCount > 0 ? reader.ReadString() : "";
								int atcLevel = atcCount > 0 ? reader.ReadByte() : 2;
								ushort planes = reader.ReadUInt16();
								ushort helicopters = reader.ReadUInt16();
								ushort boats = reader.ReadUInt16();
								ushort vehicles = reader.ReadUInt16();
								bool isHub = reader.ReadBoolean();
								if ( isHub ) {
									string addressString = reader.ReadString();
									ushort port = reader.ReadUInt16();
									string name = reader.ReadString();
									string about = reader.ReadString();
									string voip = reader.ReadString();
									string hubEvent = reader.ReadString();
									string airport = reader.ReadString();
									int activityCircle = reader.ReadInt32();
									if ( addressString.Length <= 0 ) {
										addressString = ep.ToString();
									}
									IPEndPoint hubAddress;
									if ( externalAddress != null && ResolvePeerAddress( addressString, port, out hubAddress ) && hubAddress.Address.Equals( ep.Address ) && !hubAddress.Address.Equals( externalAddress.Address ) ) {
										if ( pendingResends.ContainsKey( hubAddress ) ) {
											pendingResends.Remove( hubAddress );
										}
										PeerInfo peer = activePeers.Find( p => p.address.Address.Equals( hubAddress.Address ) );
										if ( peer == null ) {
											peer = new PeerInfo();
											activePeers.Add( peer );
										}
										if ( !peer.guid.Equals( guid ) || !peer.versionString.Equals( versionString ) || !peer.addressString.Equals( addressString ) || peer.port != port || !peer.name.Equals( name ) || !peer.about.Equals( about ) || !peer.voip.Equals( voip ) || !peer.hubEvent.Equals( hubEvent ) || !peer.airport.Equals( airport ) || peer.activityCircle != activityCircle ) {
											hubListChanged = true;
										}
										peer.address = hubAddress;
										peer.lastSeen = DateTime.Now;
										peer.guid = guid;
										peer.versionString = versionString;
										peer.protocolVersion = (ushort)version;
										peer.online = true;
										peer.onlineTime = parent.SimTime + HUB_ONLINE_TIME;
										peer.users = users;
										peer.atcCount = atcCount;
										peer.atcAirport = atcAirport;
										peer.atcLevel = atcLevel;
										peer.planes = planes;
										peer.helicopters = helicopters;
										peer.boats = boats;
										peer.vehicles = vehicles;
										peer.addressString = addressString;
										peer.port = port;
										peer.name = name;
										peer.about = about;
										peer.voip = voip;
										peer.hubEvent = hubEvent;
										peer.airport = airport;
										peer.activityCircle = activityCircle;
									}
								}
								lock ( parent ) {
									HubList.Hub hub = parent.hubList.hubs.Find( h => h.resolvedAddress.Address.Equals( ep.Address ) );
									if ( hub != null ) {
										hub.online = true;
										hub.onlineTime = parent.SimTime + HUB_ONLINE_TIME;
										hub.isHub = isHub;
										hub.users = users;
										hub.atcCount = atcCount;
										hub.atcAirport = atcAirport;
										hub.atcLevel = atcLevel;
										hub.planes = planes;
										hub.helicopters = helicopters;
										hub.boats = boats;
										hub.vehicles = vehicles;
									}
								}
							}
							break;
						case MessageId.HubList: {
								int count = reader.ReadUInt16();
								for ( int index = 0; index < count; index++ ) {
									string addressString = reader.ReadString();
									ushort port = reader.ReadUInt16();
									IPEndPoint hubAddress;
									if ( ResolvePeerAddress( addressString, port, out hubAddress ) ) {
										PeerInfo found = activePeers.Find( p => p.address.Equals( hubAddress ) );
										if ( found == null ) {
											AddPeer( hubAddress.ToString() );
										}
									}
								}
							}
							break;
						case MessageId.RemoveObject: {
								lock ( parent ) {
									parent.sim.Remove( node, reader.ReadUInt32() );
								}
							}
							break;
						case MessageId.TrafficRequest: {
								if ( core.Connected && Settings.ReadInt32( "Hub", 0 ) == 1 ) {
									try {
										SendTrafficReply( ep );
									} catch ( Exception e ) {
										parent.DisplayException( "Failed to write user list message: " + e.Message );
									}
								}
							}
							break;
						case MessageId.TrafficReply: {
								PeerInfo peer = activePeers.Find( p => p.address.Address.Equals( ep.Address ) );
								if ( peer != null ) {
									ushort count = reader.ReadUInt16();
									for ( int index = 0; index < count; index++ ) {
										Guid guid = new Guid( reader.ReadBytes( 16 ) );
										TrafficInfo traffic;
										if ( guid.Equals( parent.guid ) ) {
											traffic = new TrafficInfo();
										} else {
											traffic = peer.traffic.Find( t => t.guid.Equals( guid ) );
											if ( traffic == null ) {
												traffic = new TrafficInfo();
												traffic.guid = guid;
												peer.traffic.Add( traffic );
											}
										}
										traffic.purgeTime = parent.SimTime + TRAFFIC_TIMEOUT;
										byte flags = reader.ReadByte();
										traffic.isAtc = ( flags & 1 ) != 0;
										traffic.ifr = ( flags & 2 ) != 0;
										traffic.displayString = reader.ReadString();
										traffic.nickname = reader.ReadString();
										traffic.frequency = reader.ReadUInt16();
										traffic.latitude = reader.ReadSingle();
										traffic.longitude = reader.ReadSingle();
										traffic.altitude = reader.ReadUInt16();
										traffic.gs = reader.ReadUInt16();
										traffic.callsign = reader.ReadString();
										traffic.departure = reader.ReadString();
										traffic.destination = reader.ReadString();
										traffic.cruise = reader.ReadUInt16();
										traffic.level = reader.ReadByte();
										traffic.activityCircle = reader.ReadByte();
										traffic.heading = reader.ReadUInt16();
									}
								}
							}
							break;
						case MessageId.KeyReply: {
								int reply = reader.ReadInt32();
								if ( reply == 1 ) {
									parent.text3 = Strings.private_key_valid_text;
								} else {
									parent.text3 = Strings.private_key_invalid_text;
								}
							}
							break;
						default:
							break;
					}
				}
			} catch ( Sim.DataException e ) {
				parent.DisplayException( e.Message );
			}
		}

		public bool ResolveHostName( string hostname, out IPAddress address )
		{
			if ( dnsResolveCache.ContainsKey( hostname ) ) {
				address = dnsResolveCache[hostname];
				if ( !address.Equals( IPAddress.None ) ) {
					return true;
				} else {
					return false;
				}
			}

			// not in the cache, need to look it up
			try {
				IPAddress[] ips = Dns.GetHostAddresses( hostname );
				if ( ips.Length <= 0 ) {
					dnsResolveCache[hostname] = IPAddress.None;
					address = IPAddress.None;
					return false;
				}
				dnsResolveCache[hostname] = ips[0];
				address = ips[0];
				return true;
			} catch ( Exception e ) {
				parent.DisplayException( e.Message );
				dnsResolveCache[hostname] = IPAddress.None;
				address = IPAddress.None;
				return false;
			}
		}

		public string GetNodeDisplayString( ushort id )
		{
			if ( id == 0 ) {
				return Settings.ReadString( "Nickname", MaxNicknameLength );
			} else if ( NodeInfo.ContainsKey( id ) ) {
				return NodeInfo[id].nickname;
			}

			IPEndPoint ep;
			if ( core.GetIPEndPoint( id, out ep ) ) {
				return ep.ToString();
			}

			return "";
		}

		public Guid GetNodeGuid( ushort id )
		{
			if ( id == 0 ) {
				return parent.guid;
			} else if ( NodeInfo.ContainsKey( id ) ) {
				return NodeInfo[id].guid;
			}

			return Guid.Empty;
		}

		public int GetNodeActivityCircle( ushort id )
		{
			if ( id == 0 ) {
				return Settings.ReadInt32( "ActivityCircle", 40 );
			} else if ( NodeInfo.ContainsKey( id ) ) {
				return NodeInfo[id].activityCircle;
			}

			return 40;
		}

		public int GetAtcCount( out string airport, out int level )
		{
			int count = 0;

			airport = "";
			level = 2;

			if ( Settings.ReadInt32( "Atc", 0 ) == 1 && Settings.ReadString( "AtcAirport", 4 ).Length > 0 ) {
				if ( count == 0 ) {
					airport = Settings.ReadString( "AtcAirport", 4 ).ToUpper();
					level = Settings.ReadInt32( "AtcLevel", 2 );
				}

				count++;
			}

			foreach ( UserInfo node in NodeInfo.Values ) {
				if ( node.isAtc && node.atcAirport.Length > 0 ) {
					if ( count == 0 ) {
						airport = node.atcAirport.ToUpper();
						level = node.atcLevel;
					}

					count++;
				}
			}

			return count;
		}

		public bool IsNodeAtc( ushort id, out string airport, out int level )
		{
			airport = "";
			level = 0;

			if ( id == 0 ) {
				airport = Settings.ReadString( "AtcAirport", 4 ).ToUpper();
				if ( Settings.ReadInt32( "Atc", 0 ) == 1 && airport.Length > 0 ) {
					level = Settings.ReadInt32( "AtcLevel", 2 );
					return true;
				} else {
					return false;
				}
			} else if ( NodeInfo.ContainsKey( id ) ) {
				airport = NodeInfo[id].atcAirport;
				level = NodeInfo[id].atcLevel;
				return NodeInfo[id].isAtc;
			} else {
				return false;
			}
		}

		public void UpdateAutoJoin()
		{
		}

		public int TrafficCount
		{
			get
			{
				int count = 0;
				foreach ( PeerInfo peer in activePeers ) {
					count += peer.traffic.Count;
				}

				return count;
			}
		}
	}
}
