/*
 * Runs this program's peer-to-peer session and its directory of hubs. It owns a NetworkNode
 * transport, turns simulator objects and status into versioned binary messages, and passes
 * incoming messages to the simulator, recorder, ATC list and bookmarks. Each outgoing message is
 * built in the same order: core.Begin, a short 10016 version, a short MessageId, the payload, then
 * core.Send or core.SendToAll. Receive reads the fields back in exactly the order they were
 * written. ReadMessages drives everything: it ticks the transport, consumes results left by the
 * web download callbacks, and runs timed jobs for node status, hellos, traffic snapshots, peer
 * polling and auto-join. Known hubs are kept in activePeers, saved to a binary file and dropped
 * after HubExpiryDays unseen, and work shared with the form and the callbacks is done under a lock
 * on the parent object.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using JoinFS.Resources;

namespace JoinFS
{
	public class Network
	{
		/// <summary>
		/// File name under parent.storageFolder that saveHubList writes and loadHubList reads.
		/// hubsFileVersion is written as the file's first ushort; loadHubList reads that value and
		/// discards it.
		/// </summary>
		private const string hubsFile = "hubs.dat";
		private const ushort hubsFileVersion = 10001;
		/// <summary>
		/// Length limits passed to Settings.ReadString when the address, nickname, hub name, about,
		/// VoIP and event settings are read.
		/// </summary>
		public const int MaxAddressLength = 40;
		public const int MaxNicknameLength = 20;
		public const int MaxCallsignLength = 12;
		public const int MaxHubNameLength = 25;
		public const int MaxAboutLength = 40;
		public const int MaxVoipLength = 40;
		public const int MaxEventLength = 30;
		/// <summary>
		/// Port used when a peer address carries no port of its own. It is also the local port
		/// unless the LocalPortEnabled setting is 1.
		/// </summary>
		public const ushort DefaultPort = 6112;
		/// <summary>
		/// Entries per HubList message and per TrafficReply message; longer lists are split, so 60
		/// hubs go out as 25, 25 and 10.
		/// </summary>
		public const int HubBatchSize = 25;
		public const int TrafficBatchSize = 10;
		/// <summary>
		/// Hubs whose lastSeen is more than this many whole days ago are dropped on the next hello
		/// cycle. TimeSpan.Days truncates, so a hub last seen 14 days and 23 hours ago is still
		/// kept.
		/// </summary>
		public const int HubExpiryDays = 14;
		/// <summary>
		/// These are added to parent.CurrentTime, so they share its units. Hubs and bookmarks stay
		/// online for HUB_ONLINE_TIME after their last Status. Node status goes out every
		/// POSITION_INTERVAL, a key request every HUB_REQUEST_INTERVAL and hellos every
		/// HELLO_INTERVAL. The local traffic snapshot is rebuilt every TRAFFIC_INTERVAL, one peer
		/// is polled every TRAFFIC_REQUEST_INTERVAL, and remote traffic is dropped TRAFFIC_TIMEOUT
		/// after its last reply.
		/// </summary>
		private const double HUB_ONLINE_TIME = 300.0;
		private const float POSITION_INTERVAL = 5f;
		private const float HUB_REQUEST_INTERVAL = 60f;
		private const float HELLO_INTERVAL = 120f;
		private const float TRAFFIC_INTERVAL = 10f;
		private const float TRAFFIC_REQUEST_INTERVAL = 1f;
		private const float TRAFFIC_TIMEOUT = 120f;

		/// <summary>
		/// Per-node details learned from NodeStatus messages. MemberAdded creates one with these
		/// defaults, which hold until that node's first NodeStatus arrives; the traffic snapshot
		/// and GetAtcCount read these values.
		/// </summary>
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

		/// <summary>
		/// One entry of a traffic list, kept in the compact form that SendTrafficReply sends:
		/// whole-number altitude, ground speed and heading, and float coordinates. purgeTime is
		/// only set on entries received from a peer.
		/// </summary>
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

			/// <summary>
			/// Converts simulator values to the wire form. Frequency, cruise, level and activity
			/// circle are cast without range checks, so they keep only the low bits of larger
			/// values.
			/// </summary>
			public TrafficInfo( Guid guid, bool isAtc, string displayString, string nickname, int frequency,
								double latitude, double longitude, double altitude, ðõä.ìâü velocity,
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
				// Altitude is clamped to 0..20000 before the cast, so 25000 becomes 20000 and -5
				// becomes 0.
				this.altitude = (ushort)Math.Max( 0.0, Math.Min( 20000.0, altitude ) );
				gs = 0;
				// A null velocity, as passed for ATC entries, leaves ground speed at zero.
				if ( velocity != null ) {
					// Ground speed is the horizontal magnitude of x and z (y is left out) times
					// the metres-per-second-to-knots factor. For example, x 3 and z 4 give 5,
					// times 1.9438 is 9.72, truncated to 9.
					gs = (ushort)( Math.Sqrt( (double)( velocity.x * velocity.x + velocity.z * velocity.z ) ) * 1.9438444925 );
				}
				this.callsign = callsign;
				this.departure = departure;
				this.destination = destination;
				this.cruise = (ushort)cruise;
				this.level = (byte)level;
				this.activityCircle = (byte)activityCircle;
				this.ifr = ifr;
				// Heading goes from radians to whole degrees: 1.5708 gives 90.0, stored as 90.
				this.heading = (ushort)( heading * 57.29577951308232 );
			}
		}

		/// <summary>
		/// A known hub. The fields written by saveHubList survive restarts. The counts, online flag
		/// and onlineTime come from the hub's latest Status reply, traffic comes from its
		/// TrafficReply messages, and weight is scratch space for AutoJoin.
		/// </summary>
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
			/// <summary>
			/// Default endpoint. loadHubList leaves an entry at this value when its saved address
			/// no longer resolves, because ResolvePeerAddress assigns it before trying.
			/// </summary>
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

		/// <summary>
		/// Message type written as a short after the version. These numbers are the wire format, so
		/// existing values must keep their numbers. Types with no case in Receive, such as Register
		/// and KeyRequest, are ignored there when received.
		/// </summary>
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

		/// <summary>
		/// Times, in parent.CurrentTime units, at which ReadMessages next runs each periodic job.
		/// nextHubRequestTime and nextHelloTime start at zero, so those jobs run on an early tick.
		/// </summary>
		double nextPositionTime;
		double nextHubRequestTime;
		double nextTrafficTime;
		double nextPeerTime;
		double nextHelloTime;
		/// <summary>
		/// Set when a Status reply changes a persisted hub field; ReadMessages then saves the hub
		/// list and clears the flag.
		/// </summary>
		bool hubListChanged;
		MainForm parent;
		public NetworkNode core;
		/// <summary>
		/// This machine's public endpoint, set once the IP lookup succeeds; until then AddPeer
		/// accepts nothing and no hellos are sent. vvvHubAddress is the server named on the second
		/// line of the vvv download and is used for Register and key requests.
		/// </summary>
		IPEndPoint externalAddress;
		IPEndPoint vvvHubAddress;

		/// <summary>
		/// Results handed from the download callbacks to ReadMessages, which consumes each one and
		/// sets it back to null. Each Canceled flag records that its one retry has already been
		/// started, so a second failure stores the fallback instead of retrying again.
		/// </summary>
		string[] seedhubsResult;
		bool seedHubsClientCanceled = false;
		string myipResult;
		bool myipClientCanceled = false;
		string[] vvvResult;
		bool vvvClientCanceled = false;
		string[] sidsResult;
		bool sidsClientCanceled = false;

		/// <summary>
		/// Counts hello cycles; every fourth cycle asks for hub lists. nextActivityPeerEntry is the
		/// round-robin index into activePeers for traffic requests.
		/// </summary>
		int holePunchTransmissions;
		int nextActivityPeerEntry;
		public bool autoJoin;
		/// <summary>
		/// When dnsResolveCache is next cleared, one day after the previous clear.
		/// </summary>
		DateTime dnsCacheExpiry;
		/// <summary>
		/// Node ids that share a cockpit with this user; zero means none. They set bits 2, 4 and 8
		/// in our NodeStatus share byte and decide which remote updates may drive the user
		/// aircraft. ConnectedToNetwork resets them.
		/// </summary>
		public ushort sharedNode1;
		public ushort sharedNode2;
		public ushort sharedNode3;
		public string usersText = "users";

		/// <summary>
		/// The endpoint peers should use to reach us: the public one once known, otherwise the
		/// adapter address chosen in the constructor with the transport's port.
		/// </summary>
		public IPEndPoint localEndPoint
		{
			get { return externalAddress != null ? externalAddress : new IPEndPoint( core.LocalAddress, core.port ); }
		}

		System.Net.WebClient seedhubsWebClient = new System.Net.WebClient();
		System.Net.WebClient myipWebClient = new System.Net.WebClient();
		System.Net.WebClient vvvWebClient = new System.Net.WebClient();
		System.Net.WebClient sidsWebClient = new System.Net.WebClient();

		/// <summary>
		/// The hub last passed to Join without an exception; AutoJoin compares against it so it
		/// does not rejoin the same hub.
		/// </summary>
		public IPEndPoint lobbyHubAddress = new IPEndPoint( 0, DefaultPort );
		/// <summary>
		/// Maps a host name to its address, including IPAddress.None for names that failed, so
		/// failures are not retried until the daily clear.
		/// </summary>
		private Dictionary<string, IPAddress> dnsResolveCache = new Dictionary<string, IPAddress>();
		/// <summary>
		/// Keyed by transport node id; MemberAdded adds entries and MemberRemoved removes them.
		/// </summary>
		public Dictionary<ushort, UserInfo> NodeInfo = new Dictionary<ushort, UserInfo>();
		/// <summary>
		/// Snapshot of this hub's users. It is rebuilt in hub mode every traffic interval and sent
		/// in TrafficReply, and its count is the user count in our Status message.
		/// </summary>
		public readonly List<TrafficInfo> localTraffic = new List<TrafficInfo>();
		public List<PeerInfo> activePeers = new List<PeerInfo>();
		/// <summary>
		/// Scratch list shared by the hello cycle, saveHubList and SendHubList. Each fills it and
		/// clears it before returning, so it is empty between calls.
		/// </summary>
		public List<PeerInfo> discardPeers = new List<PeerInfo>();
		/// <summary>
		/// Endpoints that AddPeer has pinged but that have not yet answered with a Status. The
		/// hello cycle resends to each one until the Status handler removes it.
		/// </summary>
		private Dictionary<IPEndPoint, bool> pendingResends = new Dictionary<IPEndPoint, bool>();

		/// <summary>
		/// Runs as the web client's completion callback, so it only stores the result under the
		/// lock for ReadMessages to consume. Cancellation, an error, an empty body or a body
		/// starting with '&lt;' counts as failure. The first failure restarts the same download;
		/// the second stores a single empty line, which AddPeer then rejects.
		/// </summary>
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

		/// <summary>
		/// Uses the same one-retry pattern, but the retry goes to a second lookup service and the
		/// final fallback is the MyIp value saved by an earlier success. A good result has trailing
		/// newlines trimmed and is saved to MyIp before being handed over.
		/// </summary>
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

		/// <summary>
		/// Uses the same one-retry pattern; the final fallback is a single empty line, which
		/// ReadMessages reports as a failed check.
		/// </summary>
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

		/// <summary>
		/// Uses the same one-retry pattern; the single empty line left after two failures makes
		/// ReadMessages skip the serial comparison.
		/// </summary>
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
		public Network( MainForm parent )
		{
			// The LocalPort setting is used only when LocalPortEnabled is 1; any other value keeps
			// DefaultPort.
			int localPort = Settings.ReadInt32( "LocalPortEnabled", 0 ) == 1 ? Settings.ReadInt32( "LocalPort", DefaultPort ) : DefaultPort;
			this.parent = parent;
			core = new NetworkNode( localPort );
			// The transport reports connection, membership changes, errors and incoming messages
			// through these delegates.
			core.connectComplete = new NetworkNode.ConnectComplete( ConnectedToNetwork );
			core.nodeJoin = new NetworkNode.NodeJoin( MemberAdded );
			core.nodeEstablished = new NetworkNode.NodeEstablished( MemberEstablished );
			core.nodeLeave = new NetworkNode.NodeLeave( MemberRemoved );
			core.nodeError = new NetworkNode.NodeError( parent.LogLine );
			core.receiveNotify = new NetworkNode.ReceiveNotify( Receive );

			// Each IPv4 address of this host is assigned in turn, so the last one in the list
			// becomes core.LocalAddress. If there is none, the transport keeps its own value.
			System.Net.IPHostEntry hostInfo = System.Net.Dns.GetHostEntry( System.Net.Dns.GetHostName() );
			foreach ( System.Net.IPAddress addr in hostInfo.AddressList ) {
				if ( addr.AddressFamily == AddressFamily.InterNetwork ) {
					core.LocalAddress = addr;
				}
			}

			// The position, traffic and peer jobs first run one interval after construction.
			nextPositionTime = parent.CurrentTime + POSITION_INTERVAL;
			nextTrafficTime = parent.CurrentTime + TRAFFIC_INTERVAL;
			nextPeerTime = parent.CurrentTime + TRAFFIC_REQUEST_INTERVAL;
			dnsCacheExpiry = DateTime.Now.AddDays( 1.0 );

			// Known hubs are loaded before any download starts, so seed hubs added later are
			// checked against them.
			loadHubList();

			// Downloads run in the background. A failure to start one is only logged, which leaves
			// its result null, so ReadMessages never handles it.
			try {
				myipWebClient.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler( myIpClient_DownloadStringCompleted );
				myipWebClient.DownloadStringAsync( new Uri( "http://ipv4.icanhazip.com/" ) );
				vvvWebClient.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler( vvvClient_DownloadStringCompleted );
				vvvWebClient.DownloadStringAsync( new Uri( Strings.private_vvv_text ) );
				seedhubsWebClient.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler( seedHubsClient_DownloadStringCompleted );
				seedhubsWebClient.DownloadStringAsync( new Uri( Strings.private_hubs_text ) );
			} catch ( Exception e ) {
				parent.LogLine( e.Message );
			}
		}

		/// <summary>
		/// Process queued up network messages.  Should be called quite regularly
		/// from a thread that doesn't do much else.
		/// </summary>
		public void ReadMessages()
		{
			// Ticks the transport first, then hands over download results, then runs the timed
			// jobs. Each job reschedules itself from the current time, so a late tick delays later
			// runs rather than bunching them.
			core.Tick();

			// The public IP arrives as text, and only a parseable address becomes externalAddress
			// and the transport's InternetAddress. If it does not parse, externalAddress stays
			// null and hellos and AddPeer stay disabled. Either way the client is disposed, so
			// this block runs once.
			if ( myipResult != null ) {
				IPAddress temp;
				if ( IPAddress.TryParse( myipResult, out temp ) ) {
					ResolvePeerAddress( myipResult, (ushort)core.port, out externalAddress );
					core.InternetAddress = externalAddress.Address;
				}
				myipResult = null;
				myipWebClient.Dispose();
				myipWebClient = null;
			}

			// the seed hubs wait for the external address, without which AddPeer takes none
			if ( seedhubsResult != null && externalAddress != null ) {
				if ( seedhubsResult.Length > 0 ) {
					// Each line is one peer address. A trailing carriage return is stripped, and
					// AddPeer ignores lines that don't resolve.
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
				// The first line must parse as an integer and give a nonzero D3DLink.NA result.
				// The empty fallback line fails TryParse and is logged.
				if ( vvvResult.Length < 1 || !Int32.TryParse( vvvResult[0], out res ) || D3DLink.NA( res ) == 0 ) {
					parent.LogLine( "Check failed." );
					parent.text3 = "";
				}
				// A second line names a server, at DefaultPort unless it carries its own port. If
				// it resolves, we register with it and the hub-request job later sends it key
				// requests; otherwise key requests stay off.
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

			// Disposal is guarded because this block can run on many ticks: when both keys are
			// zero the result is kept and checked again later.
			if ( sidsResult != null ) {
				if ( sidsWebClient != null ) {
					sidsWebClient.Dispose();
					sidsWebClient = null;
				}
				if ( parent.Key1 != 0 || parent.Key2 != 0 ) {
					// Each line is parsed as hexadecimal and compared with D3DLink.ESI of the two
					// keys. When no line matches, the stored keys are cleared, D3DLink.NA is
					// called with zero and text3 gets the private URL string. An empty first line
					// skips the comparison and keeps the keys.
					if ( sidsResult.Length > 0 && sidsResult[0].Length > 0 ) {
						uint cmp = D3DLink.ESI( parent.Key1, parent.Key2 );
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
							D3DLink.NA( 0 );
							parent.text3 = Strings.private_url_text;
						}
					}
					sidsResult = null;
				}
			}

			// While connected, our NodeStatus goes to every node in the session each position
			// interval. An exception for one node is logged and ends that round.
			if ( parent.CurrentTime > nextPositionTime ) {
				nextPositionTime = parent.CurrentTime + POSITION_INTERVAL;
				if ( core.IsConnected ) {
					try {
						ushort[] nodes = core.NodeIds();
						foreach ( ushort node in nodes ) {
							SendNodeStatus( node );
						}
					} catch ( Exception e ) {
						parent.LogLine( "Failed to write position/velocity message: " + e.Message );
					}
				}
			}

			if ( parent.CurrentTime > nextHubRequestTime ) {
				nextHubRequestTime = parent.CurrentTime + HUB_REQUEST_INTERVAL;
				if ( vvvHubAddress != null ) {
					SendKeyRequest( vvvHubAddress );
				}
			}

			if ( parent.CurrentTime > nextHelloTime && externalAddress != null ) {
				// A hello asks for hub lists only when we run as a hub or are not connected, and
				// even then only on every fourth cycle: counter values 0 and 4 ask, 1 to 3 do not.
				// WriteHelloMessage is called once, and core.Send is then called for each target
				// below.
				WriteHelloMessage( ( Settings.ReadInt32( "Hub", 0 ) == 1 || !core.IsConnected ) && ( holePunchTransmissions & 3 ) == 0 );
				holePunchTransmissions++;
				lock ( parent ) {
					// Bookmarks not marked online are resolved again each cycle. Those already
					// present in activePeers are skipped because the peer loop below sends to
					// them.
					foreach ( Bookmarks.Bookmark hub in parent.bookmarks.List ) {
						if ( hub.online || ResolvePeerAddress( hub.address, hub.port, out hub.endPoint ) ) {
							PeerInfo found = activePeers.Find( p => p.address.Address.Equals( hub.endPoint.Address ) );
							if ( found == null ) {
								core.Send( hub.endPoint );
							}
						}
						// A bookmark stays online until HUB_ONLINE_TIME after its last Status
						// reply.
						if ( parent.CurrentTime > hub.onlineTime ) {
							hub.online = false;
						}
					}
				}

				// Expired peers are collected and removed after the loop, because removing them
				// inside the foreach would invalidate the enumeration.
				foreach ( PeerInfo peer in activePeers ) {
					core.Send( peer.address );
					if ( ( DateTime.Now - peer.lastSeen ).Days > HubExpiryDays ) {
						discardPeers.Add( peer );
					}
					if ( parent.CurrentTime > peer.onlineTime ) {
						peer.online = false;
					}
				}

				foreach ( PeerInfo peer in discardPeers ) {
					activePeers.Remove( peer );
				}
				discardPeers.Clear();

				// Pending peers keep getting the hello until they answer with a Status.
				foreach ( KeyValuePair<IPEndPoint, bool> kvp in pendingResends ) {
					core.Send( kvp.Key );
				}

				nextHelloTime = parent.CurrentTime + HELLO_INTERVAL;
			}

			if ( hubListChanged ) {
				saveHubList();
				hubListChanged = false;
			}

			// Once a day the DNS cache, including its cached failures, is emptied so names are
			// looked up afresh.
			if ( DateTime.Now > dnsCacheExpiry ) {
				dnsResolveCache.Clear();
				dnsCacheExpiry = DateTime.Now.AddDays( 1.0 );
			}

			// In hub mode the snapshot is rebuilt from scratch: first our own entry, then one per
			// node. When we are ATC at an airport in the database, our entry sits at the airport's
			// coordinates clamped to ±90 and ±180. As ATC with an unknown airport we add no entry,
			// and the aircraft entry is used only when we are not ATC.
			if ( parent.CurrentTime > nextTrafficTime ) {
				nextTrafficTime = parent.CurrentTime + TRAFFIC_INTERVAL;
				if ( Settings.ReadInt32( "Hub", 0 ) == 1 ) {
					localTraffic.Clear();
					ðõä.éùáàöåÿõ userAircraft = parent.sim.userAircraft;
					string nickname = Settings.ReadString( "Nickname", MaxNicknameLength );
					string atcAirport = Settings.ReadString( "AtcAirport" );
					if ( Settings.ReadInt32( "Atc", 0 ) == 1 && atcAirport.Length > 0 ) {
						if ( parent.airportdatabase.ContainsKey( atcAirport ) ) {
							double latitude = Math.Min( 90.0, Math.Max( -90.0, (double)parent.airportdatabase[atcAirport].Latitude ) );
							double longitude = Math.Min( 180.0, Math.Max( -180.0, (double)parent.airportdatabase[atcAirport].Longitude ) );
							int atcLevel = Settings.ReadInt32( "AtcLevel", 2 );
							localTraffic.Add( new TrafficInfo( parent.guid, true, ðõä.FormatPilotRating( atcAirport, atcLevel ), nickname, Settings.ReadInt32( "AtcFrequncy", 22800 ), latitude, longitude, 0.0, null, "", atcAirport, "", 0, atcLevel, Settings.ReadInt32( "ActivityCircle", 40 ), true, 0f ) );
						}
					} else if ( userAircraft != null && userAircraft.ïõèëõøáà != null ) {
						// Latitude and longitude are multiplied by 180/π, so the simulator holds
						// them in radians and the entry stores degrees. IFR means any nonzero
						// flight plan rules value.
						localTraffic.Add( new TrafficInfo( parent.guid, false, userAircraft.ñûþäàñðò, nickname, 0,
							userAircraft.ïõèëõøáà.òôñïïûíã * 57.29577951308232, userAircraft.ïõèëõøáà.âééÿûñüïû * 57.29577951308232,
							userAircraft.ïõèëõøáà.ôãëóíøúì, userAircraft.ñùïòæèåçéáü, userAircraft.ñûþäàñðò,
							userAircraft.flightPlan.departure, userAircraft.flightPlan.destination, userAircraft.flightPlan.cruise,
							0, 0, userAircraft.flightPlan.rules != 0, userAircraft.ïõèëõøáà.ëðççøøã ) );
					}

					foreach ( KeyValuePair<ushort, UserInfo> node in NodeInfo ) {
						// A node's aircraft is the first simulator object owned by that node that
						// is of the aircraft type and has the flag tested here set.
						ðõä.éùáàöåÿõ aircraft = parent.sim.aircrafts.Find( o => o.îòõóçëéðö == node.Key && o is ðõä.éùáàöåÿõ && ( o as ðõä.éùáàöåÿõ ).ùâöþ ) as ðõä.éùáàöåÿõ;
						// A node reporting ATC at an airport missing from the database is skipped
						// entirely, with no aircraft entry either. A node reporting ATC with an
						// empty airport falls through to the aircraft entry.
						if ( node.Value.isAtc && node.Value.atcAirport.Length > 0 ) {
							if ( !parent.airportdatabase.ContainsKey( node.Value.atcAirport ) ) {
								continue;
							}
							double latitude = Math.Min( 90.0, Math.Max( -90.0, (double)parent.airportdatabase[node.Value.atcAirport].Latitude ) );
							double longitude = Math.Min( 180.0, Math.Max( -180.0, (double)parent.airportdatabase[node.Value.atcAirport].Longitude ) );
							localTraffic.Add( new TrafficInfo( node.Value.guid, true, ðõä.FormatPilotRating( node.Value.atcAirport, node.Value.atcLevel ), node.Value.nickname, node.Value.atcFrequency, latitude, longitude, 0.0, null, "", node.Value.atcAirport, "", 0, node.Value.atcLevel, (int)node.Value.activityCircle, true, 0f ) );
							continue;
						}
						if ( aircraft != null && aircraft.ïõèëõøáà != null ) {
							// When the aircraft has a remote flight plan, it replaces the
							// aircraft's own plan for departure, destination, cruise and rules.
							if ( aircraft.hasRemotePlan ) {
								localTraffic.Add( new TrafficInfo( node.Value.guid, false, aircraft.ñûþäàñðò, node.Value.nickname, 0,
									aircraft.ïõèëõøáà.òôñïïûíã * 57.29577951308232, aircraft.ïõèëõøáà.âééÿûñüïû * 57.29577951308232,
									aircraft.ïõèëõøáà.ôãëóíøúì, aircraft.ñùïòæèåçéáü, aircraft.ñûþäàñðò,
									aircraft.remotePlan.departure, aircraft.remotePlan.destination, aircraft.remotePlan.cruise,
									0, 0, aircraft.remotePlan.rules != 0, aircraft.ïõèëõøáà.ëðççøøã ) );
							} else {
								localTraffic.Add( new TrafficInfo( node.Value.guid, false, aircraft.ñûþäàñðò, node.Value.nickname, 0,
									aircraft.ïõèëõøáà.òôñïïûíã * 57.29577951308232, aircraft.ïõèëõøáà.âééÿûñüïû * 57.29577951308232,
									aircraft.ïõèëõøáà.ôãëóíøúì, aircraft.ñùïòæèåçéáü, aircraft.ñûþäàñðò,
									aircraft.flightPlan.departure, aircraft.flightPlan.destination, aircraft.flightPlan.cruise,
									0, 0, aircraft.flightPlan.rules != 0, aircraft.ïõèëõøáà.ëðççøøã ) );
							}
						}
					}
				}
			}

			// Each traffic-request interval, this drops remote traffic not refreshed within
			// TRAFFIC_TIMEOUT, reruns auto-join if enabled, and polls the next peer. With three
			// peers the index goes 1, 2, 0, 1. An offline peer's turn is skipped, and with no
			// peers nothing is sent.
			if ( parent.CurrentTime > nextPeerTime ) {
				nextPeerTime = parent.CurrentTime + TRAFFIC_REQUEST_INTERVAL;
				foreach ( PeerInfo peer in activePeers ) {
					peer.traffic.RemoveAll( t => parent.CurrentTime > t.purgeTime );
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

		/// <summary>
		/// Picks the hub to be in. With a user position, each peer scores the sum of
		/// 1/(d²+double.Epsilon) over its traffic, where d is D3DLink.GGD of the traffic position
		/// (converted from degrees to radians) and ours. Traffic at d 1 and 2 scores 1.25, and the
		/// epsilon keeps d 0 from dividing by zero. Without a position, the peer with the most
		/// users wins. Comparisons are strict, so the first peer wins a tie and a score of zero
		/// never wins, which leaves best null.
		/// </summary>
		public void AutoJoin()
		{
			foreach ( PeerInfo peer in activePeers ) {
				peer.weight = 0.0;
			}

			PeerInfo best = null;
			ðõä.èåì position = parent.sim.userAircraft != null ? parent.sim.userAircraft.ïõèëõøáà : null;
			if ( position != null ) {
				foreach ( PeerInfo peer in activePeers ) {
					foreach ( TrafficInfo traffic in peer.traffic ) {
						double distance = D3DLink.GGD( traffic.longitude * 0.017453292519943295, traffic.latitude * 0.017453292519943295, position.âééÿûñüïû, position.òôñïïûíã );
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
				// Rejoins only when not connected or when best is not lobbyHubAddress, so
				// rerunning this each traffic-request interval with an unchanged choice does
				// nothing.
				if ( !core.IsConnected || !lobbyHubAddress.Equals( best.address ) ) {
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
			// The out value starts as the default endpoint and keeps it on every failure. Text
			// after the first colon must be a port number, or resolution fails. A literal address
			// is used as is; anything else is looked up through ResolveHostName and its cache. A
			// host name followed by :7000 gives that host's address with port 7000, and a bare
			// name gets the given port.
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

		/// <summary>
		/// Turns a dotted IPv4 address, with an optional :port, into two five-digit groups. Octets
		/// 1, 2, 3 and 4 pack as (a&lt;&lt;24)|(b&lt;&lt;16)|(c&lt;&lt;8)|d into 0x01020304, and
		/// that value goes through D3DLink.EIP. The result's high and low 16 bits are printed as
		/// D5, so a result of 0x00010002 gives 00001 00002, and a port is appended after a space.
		/// Anything that isn't four octets of 0 to 255, such as a host name, is returned unchanged.
		/// </summary>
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
					uint code = D3DLink.EIP( (ip1 & 0xff) << 24 | (ip2 & 0xff) << 16 | (ip3 & 0xff) << 8 | (ip4 & 0xff) );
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

		/// <summary>
		/// Reverses EncodeIpAddress and accepts two forms: left-right with an optional :port, or
		/// the space-separated form with an optional third part as the port. Each half must be 0 to
		/// 65535. The halves combine as (left&lt;&lt;16)|right, since &amp; binds tighter than |,
		/// pass through D3DLink.DIP, and print as four dotted octets from the high byte down. Input
		/// matching neither form, including a plain dotted address, is returned unchanged.
		/// </summary>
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
					uint ip = D3DLink.DIP( left16 << 16 | right16 & 0xffff );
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
					uint ip = D3DLink.DIP( left << 16 | right & 0xffff );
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

		/// <summary>
		/// Starts contacting a possible hub. It does nothing unless the address resolves, our
		/// external address is known and differs from it, the text doesn't start with 192.168, and
		/// the endpoint is neither in activePeers nor already pending. Otherwise the endpoint is
		/// marked pending and sent a hello that asks for hubs. It becomes an active peer only when
		/// its Status reply arrives.
		/// </summary>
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

		/// <summary>
		/// Writes the hub file in the order loadHubList reads it: a ushort version, a ushort count,
		/// then for each hub the address string, port, lastSeen as ToBinary, 16 guid bytes, the
		/// version, name, about, VoIP, event and airport strings, and the int activity circle. Hubs
		/// blacklisted by address or guid are left out. Strings use BinaryWriter's length-prefixed
		/// form, and any change to the order must be made in both methods. Errors are logged.
		/// </summary>
		private void saveHubList()
		{
			try {
				BinaryWriter file = new BinaryWriter( System.IO.File.Create( parent.storageFolder + "\\" + hubsFile ) );

				if ( file != null ) {
					lock ( parent ) {
						foreach ( PeerInfo p in activePeers ) {
							if ( !parent.log.BlacklistContains( p.address.Address ) && !parent.log.BlacklistContains( ref p.guid ) ) {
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
				parent.LogLine( e.Message );
			}
		}

		/// <summary>
		/// Replaces activePeers with the file's contents when the file exists; the leading version
		/// is read and not checked. Any read error, such as a truncated file, logs the message and
		/// deletes the file, while hubs read up to that point stay in activePeers.
		/// </summary>
		private void loadHubList()
		{
			if ( File.Exists( parent.storageFolder + "\\" + hubsFile ) ) {
				activePeers.Clear();

				BinaryReader file = new BinaryReader( File.Open( parent.storageFolder + "\\" + hubsFile, FileMode.Open ) );
				try {
					file.ReadUInt16();

					ushort numPeers = file.ReadUInt16();
					for ( int i = 0; i < numPeers; i++ ) {
						PeerInfo peerInfo = new PeerInfo();
						peerInfo.addressString = file.ReadString();
						peerInfo.port = file.ReadUInt16();
						// An address that no longer resolves keeps the default endpoint rather
						// than failing the load.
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
					parent.LogLine( e.Message );
					File.Delete( parent.storageFolder + "\\" + hubsFile );
				}
			}
		}

		/// <summary>
		/// The low-bandwidth setting is copied into the transport before each join. lobbyHubAddress
		/// changes only when core.Join returns without an exception; an exception is logged
		/// instead.
		/// </summary>
		public void Join( IPEndPoint address )
		{
			core.lowBandwidth = Settings.ReadInt32( "LowBandwidth", 0 ) == 1;

			try {
				lock ( parent ) {
					core.Join( address );
				}
				parent.LogLine( "Joining network" );
				lobbyHubAddress = address;
			} catch ( Exception e ) {
				parent.LogLine( e.Message );
			}
		}

		/// <summary>
		/// None of the Write methods send, so the caller must follow each with core.Send. Receive
		/// reads this header back as a uint id, a string, a byte category and a double time before
		/// the ðõä.Read payload.
		/// </summary>
		public void WriteObjectMessage( ðõä.ãúä obj, ref ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Object );
			file.Write( obj.þÿôôø );
			file.Write( obj.ìèÿþàñëòìü );
			file.Write( (byte)obj.çåøëâôèú );
			file.Write( obj.ðáçéõøúöñÿöû );
			ðõä.Write( file, ref data );
		}

		/// <summary>
		/// Receive reads these back as net id, two booleans, two strings, a byte category and a
		/// double time. The second boolean is whether the aircraft is a ðõä.ôèëüÿ.
		/// </summary>
		public void WriteAircraftMessage( uint netId, ðõä.éùáàöåÿõ aircraft, ref ðõä.ñêúîèùüçòîêèçûüï data, ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Aircraft );
			file.Write( netId );
			file.Write( aircraft.ùâöþ );
			file.Write( aircraft is ðõä.ôèëüÿ );
			file.Write( aircraft.ñûþäàñðò );
			file.Write( aircraft.ìèÿþàñëòìü );
			file.Write( (byte)aircraft.çåøëâôèú );
			file.Write( aircraft.ðáçéõøúöñÿöû );
			ðõä.Write( file, ref data, extra );
		}

		/// <summary>
		/// The owner node precedes the net id. Receive applies updates for other aircraft to the
		/// given owner node, while the sender's node decides sharing when the net id is zero.
		/// </summary>
		public void WritePositionMessage( uint netId, ðõä.éùáàöåÿõ aircraft, ushort node, ref ðõä.çþàùþðÿíþë data, ðõä.çúâÿúãåéáãñâëìú extra )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Position );
			file.Write( node );
			file.Write( netId );
			ðõä.Write( file, ref data, extra );
		}

		/// <summary>
		/// Only the aircraft's id follows the header; the receiver pairs it with the sending node
		/// rather than an owner field.
		/// </summary>
		public void WriteMotionMessage( ðõä.éùáàöåÿõ aircraft, ref ðõä.õîóøûçáçùëàêãíâ data )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Motion );
			file.Write( aircraft.þÿôôø );
			ðõä.Write( file, ref data );
		}

		/// <summary>
		/// Two strings follow the ids; Receive stores them back on the aircraft after applying the
		/// control data.
		/// </summary>
		public void WriteControlsMessage( uint netId, ðõä.éùáàöåÿõ aircraft, ushort node, ref ðõä.éòäëúðÿðïñëðâ data, ðõä.éôåèéõõññòììáçóôÿï extra )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Controls );
			file.Write( node );
			file.Write( netId );
			file.Write( aircraft.ñûþäàñðò );
			file.Write( aircraft.ÿÿèüùùþ );
			ðõä.Write( file, ref data, extra );
		}

		public void WriteEnginesMessage( uint netId, ushort node, ref ðõä.åüøíçëêùñáîê data )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Engines );
			file.Write( node );
			file.Write( netId );
			ðõä.Write( file, ref data );
		}

		public void WriteRadioMessage( uint netId, ushort node, ref ðõä.ïïèåÿõèäâñôêâíö data )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Radio );
			file.Write( node );
			file.Write( netId );
			ðõä.Write( file, ref data );
		}

		/// <summary>
		/// Receive reads this payload into a four-element array.
		/// </summary>
		public void WriteVariablesMessage( uint netId, ushort node, ref uint[] variables )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Variables );
			file.Write( node );
			file.Write( netId );
			ðõä.Write( file, ref variables );
		}

		/// <summary>
		/// The weather request, weather, event, remove-object and register messages pass true as
		/// the second argument to core.Begin; all other messages here pass false.
		/// </summary>
		public void WriteWeatherRequestMessage( uint netId )
		{
			BinaryWriter file = core.Begin( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.WeatherRequest );
			file.Write( netId );
		}

		/// <summary>
		/// Sent in reply to a WeatherRequest. An empty string, used when there is no user aircraft,
		/// is ignored by receivers.
		/// </summary>
		public void WriteWeatherMessage( string weather )
		{
			BinaryWriter file = core.Begin( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Weather );
			file.Write( weather );
		}

		public void WriteWeatherUpdateMessage( string weather )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.WeatherUpdate );
			file.Write( weather );
		}

		/// <summary>
		/// Tells one node about us and what we share with it. Share bit 1 is set when the node is
		/// whitelisted or ShareCockpitEveryone is 1, and bits 2, 4 and 8 when it is sharedNode1, 2
		/// or 3, so a whitelisted sharedNode2 gets 5. The flags byte holds 1 for hub and 2 for ATC.
		/// Receive reads share, nickname, guid, flags, airport, level, frequency and activity
		/// circle in this order.
		/// </summary>
		public void SendNodeStatus( ushort node )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.NodeStatus );

			byte share = 0;
			lock ( parent ) {
				if ( parent.log.WhitelistContains( node ) || Settings.ReadInt32( "ShareCockpitEveryone", 0 ) == 1 ) {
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

		/// <summary>
		/// The first byte is our hub setting and the second asks the receiver to answer with its
		/// hub list. The receiver replies with Status either way.
		/// </summary>
		public void WriteHelloMessage( bool requestHubs )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Hello );
			file.Write( (byte)Settings.ReadInt32( "Hub", 0 ) );
			file.Write( (byte)( requestHubs ? 1 : 0 ) );
		}

		/// <summary>
		/// Describes this program for hub directories. Users is the localTraffic count, and the
		/// airport and level follow only when the ATC count is nonzero, matching how Receive reads
		/// them. Vehicles are counted by type among objects that have the owner value tested here
		/// or that the simulator broadcasts. Hub details follow only in hub mode, with HubAddress
		/// falling back to the saved public IP. An empty address makes the receiver use the
		/// sender's endpoint.
		/// </summary>
		public void WriteStatusMessage()
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Status );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );
			file.Write( parent.installedVersion );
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
				foreach ( ðõä.ãúä obj in parent.sim.aircrafts ) {
					if ( obj.owner == ðõä.ãúä.Owner.æãùúÿæë || parent.sim.IsBroadcast( obj ) ) {
						if ( obj is ðõä.ôèëüÿ ) {
							planes++;
						} else if ( obj is ðõä.ñãàèäàðñãà ) {
							helicopters++;
						} else if ( obj is ðõä.éúçá ) {
							boats++;
						} else if ( obj is ðõä.ùòõäöéô ) {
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
				file.Write( (ushort)core.port );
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
			BinaryWriter file = core.Begin( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Event );
			file.Write( netId );
			file.Write( eventId );
			file.Write( data );
		}

		/// <summary>
		/// The body is empty. A peer answers with SendTrafficReply to this endpoint only when it
		/// runs in hub mode.
		/// </summary>
		public void SendTrafficRequest( IPEndPoint ep )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.TrafficRequest );
			core.Send( ep );
		}

		/// <summary>
		/// Sends localTraffic in batches of TrafficBatchSize, each with its own count: 23 entries
		/// go as 10, 10 and 3, and an empty list sends nothing. Flag value 1 marks ATC and 2 marks
		/// IFR, and the field order is the one the TrafficReply case reads.
		/// </summary>
		public void SendTrafficReply( IPEndPoint ep )
		{
			lock ( parent ) {
				for ( int i = 0; i < localTraffic.Count; i += TrafficBatchSize ) {
					BinaryWriter file = core.Begin( 0, false );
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

		/// <summary>
		/// Sent to all nodes at once; receivers delete the object with this id owned by the sending
		/// node.
		/// </summary>
		public void SendRemoveObject( uint netId )
		{
			BinaryWriter file = core.Begin( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.RemoveObject );
			file.Write( netId );
			core.SendToAll();
		}

		/// <summary>
		/// Lists online, non-blacklisted hubs to one endpoint in batches of HubBatchSize, each
		/// entry an address string and a port. It uses discardPeers as scratch and empties it
		/// afterwards; with no such hubs nothing is sent.
		/// </summary>
		public void SendHubList( IPEndPoint ep )
		{
			lock ( parent ) {
				foreach ( PeerInfo info in activePeers ) {
					if ( info.online && !parent.log.BlacklistContains( info.address.Address ) && !parent.log.BlacklistContains( ref info.guid ) ) {
						discardPeers.Add( info );
					}
				}
			}

			for ( int i = 0; i < discardPeers.Count; i += HubBatchSize ) {
				BinaryWriter file = core.Begin( 0, false );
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

		/// <summary>
		/// Sent once to the server from the vvv download, carrying our version and guid.
		/// </summary>
		public void SendRegister( IPEndPoint ep )
		{
			BinaryWriter file = core.Begin( 0, true );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.Register );
			file.Write( parent.installedVersion );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );

			core.Send( ep );
		}

		/// <summary>
		/// Sent each hub-request interval while a vvv server is known. A KeyReply of 1 sets text3
		/// to the valid-key string, and anything else sets the invalid one.
		/// </summary>
		public void SendKeyRequest( IPEndPoint ep )
		{
			BinaryWriter file = core.Begin( 0, false );
			file.Write( (short)10016 );
			file.Write( (short)MessageId.KeyRequest );
			file.Write( parent.Key1 );
			file.Write( parent.Key2 );
			Guid myGuid = parent.guid;
			file.Write( myGuid.ToByteArray() );

			core.Send( ep );
		}

		/// <summary>
		/// Each new connection starts with no shared cockpit nodes.
		/// </summary>
		private void ConnectedToNetwork()
		{
			parent.LogLine( "Connected to network" );
			sharedNode1 = 0;
			sharedNode2 = 0;
			sharedNode3 = 0;
		}

		/// <summary>
		/// Each id is expected to join once before it leaves, since Dictionary.Add throws for an id
		/// already present.
		/// </summary>
		private void MemberAdded( ushort id, IPEndPoint ep )
		{
			NodeInfo.Add( id, new UserInfo() );
			parent.LogLine( "Added user " + id.ToString() );
		}

		private void MemberBus( ushort destination, ushort sender )
		{
			if ( destination == sender ) {
				parent.LogLine( "Routing direct to " + destination.ToString() );
			} else {
				parent.LogLine( "Routing " + destination.ToString() + " via " + sender.ToString() );
			}
		}

		/// <summary>
		/// A newly established member gets our NodeStatus at once instead of waiting for the next
		/// position interval.
		/// </summary>
		private void MemberEstablished( ushort id )
		{
			parent.LogLine( "Connection established " + id.ToString() );
			SendNodeStatus( id );
		}

		/// <summary>
		/// Drops the node's details and deletes its objects from the simulator.
		/// </summary>
		private void MemberRemoved( ushort id )
		{
			NodeInfo.Remove( id );

			lock ( parent ) {
				parent.sim.DeleteObject( id );
			}

			parent.LogLine( "Removed user " + id.ToString() );
		}

		private void Receive( IPEndPoint ep, ushort node, BinaryReader reader )
		{
			try {
				// Messages older than 10014 are dropped unread, and the version is passed on to
				// each ðõä.Read. Most types are handled only while connected; Status, HubList,
				// RemoveObject, TrafficReply and KeyReply are handled regardless. Only exceptions
				// of type ðõä.ùùôëÿøìàòðöûë are caught here.
				short version = reader.ReadInt16();
				if ( version >= 10014 ) {
					MessageId msgType = (MessageId)reader.ReadInt16();
					switch ( msgType ) {
						case MessageId.Object: {
								if ( core.IsConnected ) {
									uint objectId = reader.ReadUInt32();
									string model = reader.ReadString();
									int category = reader.ReadByte();
									double time = reader.ReadDouble();
									ðõä.ùìøäîáôóïîúõíèóáùìøÿàù data = new ðõä.ùìøäîáôóïîúõíèóáùìøÿàù();
									ðõä.Read( version, reader, ref data );
									lock ( parent ) {
										// Recording happens only when an object is returned,
										// D3DLink.IsNA1 is true, the recorder is running and the
										// object's flag tested here is set. The other cases gate
										// recording the same way, each with its own D3DLink check.
										ðõä.ãúä obj = parent.sim.UpdateObject( node, objectId, model, category, time, ref data );
										if ( obj != null && D3DLink.IsNA1() && parent.recorder.recording && obj.íûóèëÿ ) {
											lock ( parent ) {
												parent.recorder.Record( obj.öîÿïëþâöøíñ, time, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Aircraft: {
								if ( core.IsConnected ) {
									uint netId = reader.ReadUInt32();
									bool user = reader.ReadBoolean();
									bool plane = reader.ReadBoolean();
									string title = reader.ReadString();
									string model = reader.ReadString();
									int category = reader.ReadByte();
									double time = reader.ReadDouble();
									ðõä.ñêúîèùüçòîêèçûüï data = new ðõä.ñêúîèùüçòîêèçûüï();
									ðõä.þôôæîéàîÿìøÿùêóùùåôîã extra = new ðõä.þôôæîéàîÿìøÿùêóùùåôîã();
									ðõä.Read( version, reader, ref data, extra );
									lock ( parent ) {
										// A net id of zero targets our own user aircraft and is
										// applied only when the sender is sharedNode1.
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null && sharedNode1 == node ) {
												parent.sim.UpdateAircraft( parent.sim.userAircraft, time, ref data, extra );
											}
										} else {
											ðõä.éùáàöåÿõ aircraft = parent.sim.UpdateAircraft( node, netId, user, plane, title, model, category, time, ref data, extra );
											if ( aircraft != null && D3DLink.IsNA1() && parent.recorder.recording && aircraft.íûóèëÿ ) {
												lock ( parent ) {
													parent.recorder.Record( aircraft.öîÿïëþâöøíñ, time, ref data, extra );
												}
											}
										}
									}
								}
							}
							break;
						case MessageId.Position: {
								if ( core.IsConnected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									ðõä.çþàùþðÿíþë data = new ðõä.çþàùþðÿíþë();
									ðõä.çúâÿúãåéáãñâëìú extra = new ðõä.çúâÿúãåéáãñâëìú();
									ðõä.Read( version, reader, ref data, extra );
									lock ( parent ) {
										// For the user aircraft, each share flag requires the
										// sender to be whitelisted and equal to the matching
										// shared node. Updates to other aircraft pass all three
										// flags as true.
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												bool share1 = false;
												bool share2 = false;
												bool share3 = false;
												lock ( parent ) {
													share1 = parent.log.WhitelistContains( node ) && node == sharedNode1;
													share2 = parent.log.WhitelistContains( node ) && node == sharedNode2;
													share3 = parent.log.WhitelistContains( node ) && node == sharedNode3;
												}
												parent.sim.UpdateAircraft( parent.sim.userAircraft.îòõóçëéðö, parent.sim.userAircraft.þêðíñ, ref data, extra, share1, share2, share3 );
											}
										} else {
											ðõä.éùáàöåÿõ aircraft = parent.sim.UpdateAircraft( ownerNode, netId, ref data, extra, true, true, true );
											if ( aircraft != null && D3DLink.IsNA2() && parent.recorder.recording && aircraft.íûóèëÿ ) {
												lock ( parent ) {
													parent.recorder.Record( aircraft.öîÿïëþâöøíñ, ref data, extra );
												}
											}
										}
									}
								}
							}
							break;
						case MessageId.Motion: {
								if ( core.IsConnected ) {
									uint netId = reader.ReadUInt32();
									ðõä.õîóøûçáçùëàêãíâ data = new ðõä.õîóøûçáçùëàêãíâ();
									ðõä.Read( version, reader, ref data );
									lock ( parent ) {
										ðõä.éùáàöåÿõ aircraft = parent.sim.UpdateAircraft( node, netId, ref data );
										if ( aircraft != null && D3DLink.IsNA2() && parent.recorder.recording && aircraft.íûóèëÿ ) {
											lock ( parent ) {
												parent.recorder.Record( aircraft.öîÿïëþâöøíñ, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Controls: {
								if ( core.IsConnected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									string callsign = reader.ReadString();
									string airport = reader.ReadString();
									ðõä.éòäëúðÿðïñëðâ data = new ðõä.éòäëúðÿðïñëðâ();
									ðõä.éôåèéõõññòììáçóôÿï extra = new ðõä.éôåèéõõññòììáçóôÿï();
									ðõä.Read( version, reader, ref data, extra );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												bool share1 = false;
												bool share2 = false;
												bool share3 = false;
												lock ( parent ) {
													share1 = parent.log.WhitelistContains( node ) && node == sharedNode1;
													share2 = parent.log.WhitelistContains( node ) && node == sharedNode2;
													share3 = parent.log.WhitelistContains( node ) && node == sharedNode3;
												}
												lock ( parent ) {
													parent.sim.ñàéæüôãççìûèëå( parent.sim.userAircraft.îòõóçëéðö, parent.sim.userAircraft.þêðíñ, ref data, extra, share1, share2, share3 );
												}
											}
										} else {
											ðõä.éùáàöåÿõ aircraft = parent.sim.ñàéæüôãççìûèëå( ownerNode, netId, ref data, extra, true, true, true );
											if ( aircraft != null ) {
												if ( D3DLink.IsNA3() && parent.recorder.recording && aircraft.íûóèëÿ ) {
													parent.recorder.Record( aircraft.öîÿïëþâöøíñ, ref data, extra );
												}
												aircraft.ñûþäàñðò = callsign;
												aircraft.ÿÿèüùùþ = airport;
											}
										}
									}
								}
							}
							break;
						case MessageId.Engines: {
								if ( core.IsConnected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									ðõä.åüøíçëêùñáîê data = new ðõä.åüøíçëêùñáîê();
									ðõä.Read( version, reader, ref data );
									lock ( parent ) {
										// Engines, radio, event and variables updates to the user
										// aircraft need the sender to be whitelisted and to be
										// sharedNode1. Without that, variables are dropped
										// entirely, while the other types still call the simulator
										// with share false.
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.WhitelistContains( node ) && node == sharedNode1;
													parent.sim.ñàéæüôãççìûèëå( parent.sim.userAircraft.îòõóçëéðö, parent.sim.userAircraft.þêðíñ, ref data, share );
												}
											}
										} else {
											ðõä.éùáàöåÿõ aircraft = parent.sim.ñàéæüôãççìûèëå( ownerNode, netId, ref data, true );
											if ( aircraft != null && D3DLink.IsNA3() && parent.recorder.recording && aircraft.íûóèëÿ ) {
												parent.recorder.Record( aircraft.öîÿïëþâöøíñ, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Radio: {
								if ( core.IsConnected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									ðõä.ïïèåÿõèäâñôêâíö data = new ðõä.ïïèåÿõèäâñôêâíö();
									ðõä.Read( version, reader, ref data );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.WhitelistContains( node ) && node == sharedNode1;
													parent.sim.ñàéæüôãççìûèëå( parent.sim.userAircraft.îòõóçëéðö, parent.sim.userAircraft.þêðíñ, ref data, share );
												}
											}
										} else {
											ðõä.éùáàöåÿõ aircraft = parent.sim.ñàéæüôãççìûèëå( ownerNode, netId, ref data, true );
											if ( aircraft != null && D3DLink.IsNA3() && parent.recorder.recording && aircraft.íûóèëÿ ) {
												parent.recorder.Record( aircraft.öîÿïëþâöøíñ, ref data );
											}
										}
									}
								}
							}
							break;
						case MessageId.Event: {
								if ( core.IsConnected ) {
									uint netId = reader.ReadUInt32();
									uint eventId = reader.ReadUInt32();
									uint eventData = reader.ReadUInt32();
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.WhitelistContains( node ) && node == sharedNode1;
													parent.sim.ñàéæüôãççìûèëå( parent.sim.userAircraft.îòõóçëéðö, parent.sim.userAircraft.þêðíñ, eventId, eventData, share );
												}
											}
										} else {
											// Unlike the other update types, events use the
											// sending node as the owner.
											ðõä.éùáàöåÿõ aircraft = parent.sim.ñàéæüôãççìûèëå( node, netId, eventId, eventData, true );
											if ( aircraft != null && D3DLink.IsNA3() && parent.recorder.recording && aircraft.íûóèëÿ ) {
												parent.recorder.Record( aircraft.öîÿïëþâöøíñ, eventId, eventData );
											}
										}
									}
								}
							}
							break;
						case MessageId.Variables: {
								if ( core.IsConnected ) {
									ushort ownerNode = reader.ReadUInt16();
									uint netId = reader.ReadUInt32();
									uint[] variables = new uint[4];
									ðõä.Read( version, reader, ref variables );
									lock ( parent ) {
										if ( netId == 0 ) {
											if ( parent.sim.userAircraft != null ) {
												lock ( parent ) {
													bool share = parent.log.WhitelistContains( node ) && node == sharedNode1;
													if ( share ) {
														parent.sim.UpdateObject( parent.sim.userAircraft.îòõóçëéðö, parent.sim.userAircraft.þêðíñ, ref variables );
													}
												}
											}
										} else {
											ðõä.ãúä obj = parent.sim.UpdateObject( ownerNode, netId, ref variables );
											if ( obj != null && D3DLink.IsNA3() && parent.recorder.recording && obj.íûóèëÿ ) {
												parent.recorder.Record( obj.öîÿïëþâöøíñ, ref variables );
											}
										}
									}
								}
							}
							break;
						case MessageId.WeatherRequest: {
								if ( core.IsConnected ) {
									try {
										// The reply goes only to the requesting node.
										WriteWeatherMessage( parent.sim.userAircraft != null ? parent.sim.userAircraft.ûõóëÿ : "" );
										core.Send( node );
									} catch ( Exception e ) {
										parent.LogLine( "Failed to write weather request message: " + e.Message );
									}
								}
							}
							break;
						case MessageId.Weather: {
								if ( core.IsConnected ) {
									string weather = reader.ReadString();
									if ( D3DLink.IsNA5() && weather.Length > 0 ) {
										lock ( parent ) {
											parent.sim.íëöëàéøõëøôîðìûùìïòìö( weather );
										}
									}
								}
							}
							break;
						case MessageId.WeatherUpdate: {
								if ( core.IsConnected ) {
									string weather = reader.ReadString();
									if ( D3DLink.IsNA5() && weather.Length > 0 ) {
										lock ( parent ) {
											parent.sim.íëöëàéøõëøôîðìûùìïòìö( node, weather );
										}
									}
								}
							}
							break;
						case MessageId.NodeStatus: {
								if ( core.IsConnected ) {
									lock ( parent ) {
										// The share byte is applied before the node lookup, so an
										// unknown node still gets it and the rest of its message
										// is left unread.
										byte share = reader.ReadByte();
										parent.sim.çéõöàæçûûçöä( node, share );
										if ( NodeInfo.ContainsKey( node ) ) {
											UserInfo info = NodeInfo[node];
											string nickname = reader.ReadString();
											if ( !nickname.Equals( info.nickname ) ) {
												info.nickname = nickname;
												parent.sim.UpdateName( node );
											}
											info.guid = new Guid( reader.ReadBytes( 16 ) );
											byte flags = reader.ReadByte();
											bool isHub = ( flags & 1 ) != 0;
											// A node seen as a hub for the first time is added as
											// a possible peer at its transport address.
											if ( !info.isHub ) {
												IPEndPoint nodeAddress;
												if ( isHub && core.GetAddress( node, out nodeAddress ) ) {
													AddPeer( nodeAddress.Address + ":" + nodeAddress.Port );
												}
											}
											info.isHub = isHub;
											bool isAtc = ( flags & 2 ) != 0;
											// ATC changes reach the ATC list in a fixed order.
											// Leaving ATC removes the entry under the old airport,
											// level and frequency before they are overwritten, and
											// becoming ATC adds it under the new ones.
											if ( info.isAtc && !isAtc ) {
												lock ( parent ) {
													parent.atcList.Remove( info.atcAirport, info.atcLevel, info.atcFrequency );
												}
											}
											info.atcAirport = reader.ReadString();
											info.atcLevel = reader.ReadByte();
											info.atcFrequency = reader.ReadUInt16();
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
								if ( core.IsConnected ) {
									bool isHub = reader.ReadByte() != 0;
									bool requestHubs = reader.ReadByte() != 0;
									// A hub that says hello is contacted as a possible peer. Every
									// hello received while connected then gets our Status, plus
									// the hub list when asked.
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
										parent.LogLine( "Failed to write status reply message: " + e.Message );
									}
								}
							}
							break;
						case MessageId.Status: {
								// All common fields are read first, whatever the sender is, so the
								// reader is positioned at the hub fields when they follow.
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
									// A hub that advertises no address is taken at the endpoint
									// the message came from.
									if ( addressString.Length <= 0 ) {
										addressString = ep.ToString();
									}
									IPEndPoint hubAddress;
									// The hub is accepted only when its advertised address
									// resolves to the sender's IP and is not our own public IP.
									// Peers are matched by IP alone, so a port change updates the
									// existing entry.
									if ( externalAddress != null && ResolvePeerAddress( addressString, port, out hubAddress ) && hubAddress.Address.Equals( ep.Address ) && !hubAddress.Address.Equals( externalAddress.Address ) ) {
										if ( pendingResends.ContainsKey( hubAddress ) ) {
											pendingResends.Remove( hubAddress );
										}
										PeerInfo peer = activePeers.Find( p => p.address.Address.Equals( hubAddress.Address ) );
										if ( peer == null ) {
											peer = new PeerInfo();
											activePeers.Add( peer );
										}
										// Only persisted fields trigger a save; changes to the
										// counts alone do not.
										if ( !peer.guid.Equals( guid ) || !peer.versionString.Equals( versionString ) || !peer.addressString.Equals( addressString ) || peer.port != port || !peer.name.Equals( name ) || !peer.about.Equals( about ) || !peer.voip.Equals( voip ) || !peer.hubEvent.Equals( hubEvent ) || !peer.airport.Equals( airport ) || peer.activityCircle != activityCircle ) {
											hubListChanged = true;
										}
										peer.address = hubAddress;
										peer.lastSeen = DateTime.Now;
										peer.guid = guid;
										peer.versionString = versionString;
										peer.protocolVersion = (ushort)version;
										peer.online = true;
										// The hub counts as online for HUB_ONLINE_TIME from now,
										// after which the hello cycle marks it offline.
										peer.onlineTime = parent.CurrentTime + HUB_ONLINE_TIME;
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
									// A bookmark matching the sender's IP gets the live counts
									// whether or not the sender is a hub.
									Bookmarks.Bookmark hub = parent.bookmarks.List.Find( h => h.endPoint.Address.Equals( ep.Address ) );
									if ( hub != null ) {
										hub.online = true;
										hub.onlineTime = parent.CurrentTime + HUB_ONLINE_TIME;
										hub.hub = isHub;
										hub.users = users;
										hub.atc = atcCount;
										hub.atcAirport = atcAirport;
										hub.atcLevel = atcLevel;
										hub.planes = planes;
										hub.helicopters = helicopters;
										hub.carriers = boats;
										hub.vehicles = vehicles;
									}
								}
							}
							break;
						case MessageId.HubList: {
								// Each listed hub not already in activePeers with the same
								// endpoint goes through AddPeer, which applies its own checks.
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
									parent.sim.DeleteObject( node, reader.ReadUInt32() );
								}
							}
							break;
						case MessageId.TrafficRequest: {
								if ( core.IsConnected && Settings.ReadInt32( "Hub", 0 ) == 1 ) {
									try {
										SendTrafficReply( ep );
									} catch ( Exception e ) {
										parent.LogLine( "Failed to write user list message: " + e.Message );
									}
								}
							}
							break;
						case MessageId.TrafficReply: {
								// Replies are accepted only from a known peer, matched by IP.
								// Entries carrying our own guid are read into a throwaway object
								// so the reader stays aligned, and they are not stored. Each
								// stored entry is kept until TRAFFIC_TIMEOUT after its latest
								// reply.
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
										traffic.purgeTime = parent.CurrentTime + TRAFFIC_TIMEOUT;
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
			} catch ( ðõä.ùùôëÿøìàòðöûë e ) {
				parent.LogLine( e.Message );
			}
		}

		/// <summary>
		/// Answers from dnsResolveCache when the name is there, cached failures included. Otherwise
		/// it asks the resolver and caches the first returned address, or IPAddress.None when
		/// nothing comes back or the lookup throws. Names are cached by their exact string.
		/// </summary>
		public bool ResolveHostName( string hostname, out IPAddress address )
		{
			// an empty name is no host (the resolver would answer with this machine's addresses)
			if ( hostname.Trim().Length == 0 ) {
				address = IPAddress.None;
				return false;
			}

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
				parent.LogLine( e.Message );
				dnsResolveCache[hostname] = IPAddress.None;
				address = IPAddress.None;
				return false;
			}
		}

		/// <summary>
		/// Id 0 is this user. Known nodes give their nickname, which is empty until their first
		/// NodeStatus; other ids fall back to the transport address, then to an empty string.
		/// </summary>
		public string GetNodeDisplayString( ushort id )
		{
			if ( id == 0 ) {
				return Settings.ReadString( "Nickname", MaxNicknameLength );
			} else if ( NodeInfo.ContainsKey( id ) ) {
				return NodeInfo[id].nickname;
			}

			IPEndPoint ep;
			if ( core.GetAddress( id, out ep ) ) {
				return ep.ToString();
			}

			return "";
		}

		/// <summary>
		/// Id 0 gives our guid. Unknown ids, and known nodes with no NodeStatus yet, give
		/// Guid.Empty.
		/// </summary>
		public Guid GetNodeGuid( ushort id )
		{
			if ( id == 0 ) {
				return parent.guid;
			} else if ( NodeInfo.ContainsKey( id ) ) {
				return NodeInfo[id].guid;
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Id 0 reads our setting; unknown ids get the same default of 40.
		/// </summary>
		public int GetNodeActivityCircle( ushort id )
		{
			if ( id == 0 ) {
				return Settings.ReadInt32( "ActivityCircle", 40 );
			} else if ( NodeInfo.ContainsKey( id ) ) {
				return NodeInfo[id].activityCircle;
			}

			return 40;
		}

		/// <summary>
		/// Counts ATC positions that have an airport: ours when enabled, plus each such node. The
		/// airport and level returned come from the first one counted, ours first. With us not ATC
		/// and two ATC nodes, the first in NodeInfo's order supplies airport and level and the
		/// count is 2. With none, it returns 0, an empty airport and level 2.
		/// </summary>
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

		/// <summary>
		/// For id 0 the airport is filled in even when the result is false. For known nodes the
		/// stored values are returned whatever isAtc is. Unknown ids give an empty airport and
		/// level 0.
		/// </summary>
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

		/// <summary>
		/// Sum of remote traffic entries over all peers; expired entries drop out on the next
		/// traffic-request interval.
		/// </summary>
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

		// The transport (NetworkNode) asks these of the network layer; each lets the node do the
		// step it guards (the same steps the node protocol always does), and UID is the node's random id source.
		public static bool AnyLocalPeer()
		{
			return true;
		}

		public static bool AcceptsMessages()
		{
			return true;
		}

		public static bool LocalAdaptorRouting()
		{
			return true;
		}

		public static bool UseNetworkJitter()
		{
			return true;
		}

		public static bool AcceptsDirectConnect()
		{
			return true;
		}

		public static bool RelayAllMessages()
		{
			return true;
		}

		public static bool PingRoutesOnly()
		{
			return true;
		}

		public static uint UID()
		{
			return D3DLink.UID();
		}
	}
}
