/*
 * Runs the peer-to-peer protocol layer on top of a ClientNode. The constructor opens the socket,
 * connects the ClientNode callbacks to the handlers here and starts background downloads; the
 * owner then calls Update repeatedly. Update first carries out requests queued through the
 * Network* methods, then drives the node, uses finished downloads, and runs timers that send user
 * state, poll hubs for status and user lists, expire stale entries and pick relay hubs for notes.
 * Each outgoing packet is built by PrepareWrite, then protocol version, packet type and fields,
 * then a Send to a node, an endpoint or all nodes. onReceiveFromNetwork reads the same layouts
 * back and updates users, hubs, the address book, the model and notes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

namespace JoinFS {
    /// <summary>
    /// Processes the network protocol and manages network users and hubs.
    /// </summary>
    public class NetJoinFS {

        /// <summary>
        /// Filename of the stored hub list.
        /// </summary>
        private const String SEEDHUBS_FILENAME = "hubs.dat";

        /// <summary>
        /// Magic number of the stored hub list.
        /// </summary>
        private const UInt16 SEEDHUBS_MAGIC = 10001;

        /// <summary>
        /// Length limit passed to Settings.ReadString whenever the nickname is read: for outgoing
        /// UserState packets, for the local entry of the hub user list and for getHostNameByNode on
        /// node 0.
        /// </summary>
        public const Int32 CALLSIGN_MAX = 20;

        public const Int32 USER_STATUS_MAX = 40;

        public const Int32 USER_IVAOID_MAX = 12;

        public const Int32 USER_AIRLINE_MAX = 25;

        public const Int32 USER_AIRCRAFT_MAX = 40;

        public const Int32 USER_DEPART_MAX = 40;

        /// <summary>
        /// Maximum length of the hub event string.
        /// </summary>
        public const Int32 EVENT_QUERY_MAX = 30;

        /// <summary>
        /// Default network port.
        /// </summary>
        public const ushort DEFAULT_PORT = 0x17E0;

        public const Int32 ICAO_CODE_MAX = 25;

        public const Int32 CITY_LENGTH_MAX = 10;

        public const Int32 STATE_LENGTH_MAX = 14;

        /// <summary>
        /// Time in seconds before a hub is considered offline
        /// </summary>
        private const double hubTimeout = 300;

        //
        // Update intervals in seconds
        //
        private const float upd_PositionVelocity = 5.0F;
        /// <summary>
        /// Interval of the SendKey timer in Update, which sends only while serverEndPoint is set.
        /// </summary>
        private const float upd_HubInformation = 60.0F;
        /// <summary>
        /// Interval between status rounds, in which address book entries, known hubs and
        /// not-yet-answered hubs each get a HubStatusRequest.
        /// </summary>
        private const float upd_UserInfoReply = 120.0F;
        /// <summary>
        /// Interval at which a node running as a hub rebuilds nodeStates, the user list it serves
        /// to others.
        /// </summary>
        private const float upd_ExpireTime = 10.0F;
        /// <summary>
        /// Interval of the hub scan step, which expires user list entries, runs auto join and asks
        /// one hub for its user list. Hubs are asked in turn, so with 12 hubs each one is asked
        /// about every 12 seconds.
        /// </summary>
        private const float upd_BearingUpdate = 1.0F;
        /// <summary>
        /// Interval at which clients registered through NotesRegister are checked for expiry.
        /// </summary>
        private const float upd_CockpitInfoReply = 10.0F;
        /// <summary>
        /// Interval at which relay hubs are chosen again while notes are enabled.
        /// </summary>
        private const float upd_AtcHubStatus = 120.0F;
        private const float upd_ScanForObjects = 180.0F;
        private const float upd_SeedUpdater = 120;

        //
        // Protocol versions
        //
        private const short PROTOCOL_VERSION = 10022;
        /// <summary>
        /// A packet whose leading version is below this is dropped in onReceiveFromNetwork before
        /// its type is read.
        /// </summary>
        private const short MIN_PROTOCOL_VERSION = 10014;
        /// <summary>
        /// From this version on, UserState ends with the app version and simulator strings; for
        /// older senders both are stored as empty strings.
        /// </summary>
        private const short USER_INFO_VERSION = 10019;
        /// <summary>
        /// Hubs whose last HubStatus came at this protocol version or later can relay notes; used
        /// when choosing relay hubs and when a hub forwards kind-zero notes.
        /// </summary>
        private const short RELAY_VERSION = 10020;

        /// <summary>
        /// 180/π. Model positions and headings are in radians and are converted with this before
        /// going into a user list.
        /// </summary>
        private const double RAD_TO_DEG = 57.29577951308232;
        /// <summary>
        /// π/180. Converts the degree coordinates of hub user lists back to radians for the
        /// distance call in JoinBest.
        /// </summary>
        private const double DEG_TO_RAD = 0.017453292519943295;
        /// <summary>
        /// Metres per second to knots: a horizontal speed of 100 m/s is about 194.4 knots and is
        /// stored as 194 after the ushort cast.
        /// </summary>
        private const double MPS_TO_KNOTS = 1.9438444925;

        /// <summary>
        /// Next main.ElapsedTime at which Update sends UserState to every node. Each timer field
        /// below is compared with main.ElapsedTime and moved forward by its interval when it fires.
        /// </summary>
        private double mTimeNextUserStateSend;
        /// <summary>
        /// Left at zero by the constructor, so it fires on the first Update; if serverEndPoint is
        /// still null then, the next attempt comes a full interval later.
        /// </summary>
        private double mTimeNextKeySend;
        /// <summary>
        /// Next rebuild of nodeStates.
        /// </summary>
        private double mTimeNextUserList;
        /// <summary>
        /// Next hub scan step.
        /// </summary>
        private double mTimeNextHubScan;
        /// <summary>
        /// Next check for expired notes registrations.
        /// </summary>
        private double mTimeNextPingExpire;
        /// <summary>
        /// Next relay hub selection.
        /// </summary>
        private double mTimeNextRelaySelect;
        /// <summary>
        /// Also left at zero, so the first status round runs on the first Update after
        /// internetAddress is set from the external IP download.
        /// </summary>
        private double mTimeNextHubStatus;

        /// <summary>
        /// Set when a HubStatus reply changes hub details that are saved to disk; Update then
        /// writes the hub file once and clears the flag.
        /// </summary>
        private bool hubsChanged;
        /// <summary>
        /// Set to 3 by Join; OnNodeEstablishedCallback uses one per newly established node, so only
        /// the first three nodes after a join are asked for notes.
        /// </summary>
        private int notesRequestsRemaining;

        /// <summary>
        /// Owner of the settings-backed state, model, log, notes, address book and the sync object
        /// that the download handlers lock.
        /// </summary>
        private Main main;
        public ClientNode clientNode;
        /// <summary>
        /// Our public address with the local port, built from the external IP download. AddHub and
        /// the HubStatus handler use it to ignore ourselves, and status rounds do not start until
        /// it is set.
        /// </summary>
        private IPEndPoint internetAddress;
        /// <summary>
        /// Built from the second line of the vvv download; gets one Register when set and a Key on
        /// every key timer while non-null.
        /// </summary>
        private IPEndPoint serverEndPoint;
        /// <summary>
        /// Lines of the hub list download. The completion handler sets it under main.sync and
        /// Update uses and clears it; after two failed attempts it holds a single empty line so
        /// that Update still runs its cleanup.
        /// </summary>
        private String[] seedhubs;
        /// <summary>
        /// Each download gets one retry; these flags make the second failure final.
        /// </summary>
        private Boolean seedhubsRetried;
        /// <summary>
        /// External address text from the download, or the stored MyIp setting when both attempts
        /// fail; Update parses it once and sets it back to null.
        /// </summary>
        private String myip;
        private Boolean myipRetried;
        /// <summary>
        /// Lines of the vvv download: Update reads the first as an integer for NativeCode.NA and
        /// the second as the server address.
        /// </summary>
        private String[] vvv;
        private Boolean vvvRetried;
        /// <summary>
        /// Entries parsed as hexadecimal and compared with the value NativeCode.ESI returns for the
        /// two keys.
        /// </summary>
        private String[] sids;
        private Boolean sidsRetried;
        /// <summary>
        /// Counts status rounds; the status request asks peers for their hub list only when the low
        /// two bits are zero, so on rounds 0, 4, 8 and so on.
        /// </summary>
        private int hubStatusCounter;
        /// <summary>
        /// Round-robin position in hubs for the next user list request; wraps to 0 when it reaches
        /// hubs.Count.
        /// </summary>
        private int hubRequestIndex;
        /// <summary>
        /// While true, every hub scan step calls JoinBest.
        /// </summary>
        public bool autoJoin;
        /// <summary>
        /// Request fields set by the Network* methods and carried out by the next Update; volatile
        /// so that writes made on another thread are seen by the thread running Update.
        /// </summary>
        private volatile bool joinBestNeeded;
        /// <summary>
        /// Holds one pending hub at a time: NetworkAddHub ignores new names while one is waiting.
        /// </summary>
        private string hubToAdd;
        private volatile IPEndPoint networkJoining;
        private volatile bool networkLeaveNeeded;
        private volatile bool networkCreateNeeded;
        /// <summary>
        /// Zero means no pending request, so node 0 cannot be queued through NetworkSendUserState.
        /// </summary>
        private volatile ushort userStateNode;
        /// <summary>
        /// Once passed, Update clears hostNameDnsCache and sets this one day ahead.
        /// </summary>
        private DateTime hostNameDnsFlushTime;
        /// <summary>
        /// Nodes holding the shared cockpit seats. SendUserState sets flag bits 2, 4 and 8 for
        /// them, and packets that address our own user aircraft are accepted according to the seat
        /// of the sender. All three are reset to 0 on each connect.
        /// </summary>
        public ushort cockpitCenterUser;
        public ushort cockpitLeftUser;
        public ushort cockpitRightUser;
        /// <summary>
        /// Up to two hubs that a non-hub uses to pass kind-zero notes on. They are set by
        /// SelectRelayHubs or by the first RELAY_VERSION hubs to report status, and cleared by
        /// StopNotes.
        /// </summary>
        private NetHub relayHub1;
        private NetHub relayHub2;
        /// <summary>
        /// Read through IsNotesEnabled; switched by StartNotes and StopNotes.
        /// </summary>
        private bool notesEnabled;

        /// <summary>
        /// Invoked when the hub list download has completed (or failed).
        /// </summary>
        private void OnDownloadStringCompleted_seedhubsWebClient(object sender, DownloadStringCompletedEventArgs e) {
            // The WebClient raises this on its own thread, so the shared fields are set under
            // main.sync. A cancelled or failed download, an empty result or text beginning with
            // '<' (as a markup page would) counts as a failure.
            lock (main.sync) {
                if (e.Cancelled == true || e.Error != null || e.Result == null || e.Result.Length == 0 || e.Result[0] == '<') {
                    if (seedhubsRetried == false) {
                        // First failure: a single retry at the address returned by Program.Decode.
                        // Update sees no result until this attempt completes.
                        seedhubsWebClient.DownloadStringAsync(new Uri(Program.Decode("http://www.vvflightsim.net/ivao/joinfs/getip.php", false, 1234)));
                        seedhubsRetried = true;
                    } else {
                        // Second failure: a single empty line, so Update still disposes the client
                        // and clears the field.
                        seedhubs = new String[] { "" };
                    }
                } else {
                    // One hub address per line; Update trims a trailing carriage return from each
                    // one.
                    seedhubs = e.Result.Split('\n');
                }
            }
        }

        /// <summary>
        /// Same retry rule as the hub list handler.
        /// </summary>
        private void OnDownloadStringCompleted_myipWebClient(object sender, DownloadStringCompletedEventArgs e) {
            lock (main.sync) {
                if (e.Cancelled == true || e.Error != null || e.Result == null || e.Result.Length == 0 || e.Result[0] == '<') {
                    if (myipRetried == false) {
                        myipWebClient.DownloadStringAsync(new Uri("http://ipv4.myexternalip.com/raw"));
                        myipRetried = true;
                    } else {
                        // After a second failure, falls back to the MyIp value saved by an earlier
                        // successful download, limited to 40 characters.
                        myip = Settings.ReadString("MyIp", 40);
                    }
                } else {
                    // Only trailing newlines are removed; Update drops the value if it does not
                    // parse as an IP address.
                    String newMyIp = e.Result.TrimEnd('\n');
                    // Saved so that a later run whose attempts both fail can still use it, and so
                    // that SendHubStatus can advertise it when HubAddress is empty.
                    Settings.WriteString("MyIp", newMyIp);
                    myip = newMyIp;
                }
            }
        }

        /// <summary>
        /// Same pattern for the vvv download, whose lines Update reads by position.
        /// </summary>
        private void OnDownloadStringCompleted_vvvWebClient(object sender, DownloadStringCompletedEventArgs e) {
            lock (main.sync) {
                if (e.Cancelled == true || e.Error != null || e.Result == null || e.Result.Length == 0 || e.Result[0] == '<') {
                    if (vvvRetried == false) {
                        vvvWebClient.DownloadStringAsync(new Uri(Program.Decode("", false, 1234)));
                        vvvRetried = true;
                    } else {
                        // Second failure: a single empty line, which fails the integer check in
                        // Update and has no second line for a server address.
                        vvv = new String[] { "" };
                    }
                } else {
                    vvv = e.Result.Split('\n');
                }
            }
        }

        /// <summary>
        /// Same pattern for the sids download.
        /// </summary>
        private void OnDownloadStringCompleted_sidsWebClient(object sender, DownloadStringCompletedEventArgs e) {
            lock (main.sync) {
                if (e.Cancelled == true || e.Error != null || e.Result == null || e.Result.Length == 0 || e.Result[0] == '<') {
                    if (sidsRetried == false) {
                        sidsWebClient.DownloadStringAsync(new Uri(Program.Decode("http://www.vvflightsim.net/ivao/joinfs/getip.php", false, 1234)));
                        sidsRetried = true;
                    } else {
                        // Second failure: a single empty line, which Update treats as no list and
                        // so skips the key comparison.
                        sids = new String[] { "" };
                    }
                } else {
                    // One hexadecimal entry per line.
                    sids = e.Result.Split('\n');
                }
            }
        }

        /// <summary>
        /// Each client is created with the object; Update disposes it and sets the field to null
        /// once its result has been used, so a finished download is handled once.
        /// </summary>
        private System.Net.WebClient seedhubsWebClient = new System.Net.WebClient();
        private System.Net.WebClient myipWebClient = new System.Net.WebClient();
        private System.Net.WebClient vvvWebClient = new System.Net.WebClient();
        private System.Net.WebClient sidsWebClient = new System.Net.WebClient();

        /// <summary>
        /// End point of the network that was last joined.
        /// </summary>
        public IPEndPoint joinEndPoint = new IPEndPoint((Int64)0, DEFAULT_PORT);

        /// <summary>
        /// Cache for IP address lookups
        /// </summary>
        private Dictionary<String, IPAddress> hostNameDnsCache = new Dictionary<string, IPAddress>();

        /// <summary>
        /// Set of all known users, indexed by node.
        /// </summary>
        public Dictionary<ushort, NetUser> users = new Dictionary<ushort, NetUser>();

        /// <summary>
        /// User list sent by this hub
        /// </summary>
        public readonly List<NetNodeState> nodeStates = new List<NetNodeState>();

        /// <summary>
        /// List of all known hubs
        /// </summary>
        public List<NetHub> hubs = new List<NetHub>();

        /// <summary>
        /// Temporary hub list.
        /// </summary>
        public List<NetHub> hubs2 = new List<NetHub>();

        /// <summary>
        /// Hubs we are connecting to.
        /// </summary>
        private Dictionary<IPEndPoint, bool> connectingClients = new Dictionary<IPEndPoint, bool>();

        /// <summary>
        /// Clients registered for notes, with their expiry time.
        /// </summary>
        private Dictionary<IPEndPoint, double> NodeAlivePingClients = new Dictionary<IPEndPoint, double>();

        /// <summary>
        /// Clients to remove from the registered list
        /// </summary>
        private List<IPEndPoint> NodeAlivePingClientsRemove = new List<IPEndPoint>();

        /// <summary>
        /// Initializes the network, sets up the callback handlers
        /// and starts the downloads.
        /// </summary>
        public NetJoinFS(Main main) {

            //
            // Determine local port to use
            //
            Int32 port = Settings.ReadInt32("LocalPortEnabled", 0) == 1 ? Settings.ReadInt32("LocalPort", NetJoinFS.DEFAULT_PORT) : NetJoinFS.DEFAULT_PORT;
            // main is needed by everything below: LoadHubList reads main.documentsPath and the
            // timers read main.ElapsedTime. The port comes from LocalPort only when
            // LocalPortEnabled is 1, otherwise DEFAULT_PORT.
            this.main = main;

            //
            // Open the network
            //
            clientNode = new ClientNode();
            // The listeners are attached after Open and before the first Update drives the node.
            clientNode.Open(port);
            clientNode.connectComplete = new ClientNode.ConnectCompleteListener(OnConnectCompleteCallback);
            clientNode.nodeJoin = new ClientNode.NodeJoinListener(OnNodeJoinCallback);
            clientNode.nodeEstablished = new ClientNode.NodeEstablishedListener(OnNodeEstablishedCallback);
            clientNode.nodeLeave = new ClientNode.NodeLeaveListener(OnNodeLeaveCallback);
            // Node errors go straight to the monitor log.
            clientNode.nodeError = new ClientNode.NodeErrorListener(main.MonitorEvent);
            // Every received packet goes to onReceiveFromNetwork with its source endpoint, node
            // index and a reader positioned at the packet data.
            clientNode.receiveNotify = new ClientNode.ReceiveNotifyListener(onReceiveFromNetwork);

            //
            // Determine our local IP address (assumes we have one network interface!).
            //
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            // Each IPv4 address overwrites the previous one, so the last IPv4 address listed by
            // DNS becomes the local address.
            foreach (IPAddress ip in host.AddressList) {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                    clientNode.LocalAddress = ip;
                }
            }

            //
            // Set update times
            //
            mTimeNextUserStateSend = main.ElapsedTime + upd_PositionVelocity;
            // Each first deadline uses the same interval as its repeats; for example the first
            // user list build is upd_ExpireTime seconds after start.
            mTimeNextUserList = main.ElapsedTime + upd_ExpireTime;
            mTimeNextHubScan = main.ElapsedTime + upd_BearingUpdate;
            mTimeNextPingExpire = main.ElapsedTime + upd_CockpitInfoReply;
            mTimeNextRelaySelect = main.ElapsedTime + upd_AtcHubStatus;
            // The DNS cache is first cleared one day after start.
            hostNameDnsFlushTime = DateTime.Now.AddDays(1);
            // Loaded before the downloads start, so seed hubs that arrive later are checked
            // against the stored list by AddHub. Loaded hubs stay offline until a HubStatus reply
            // refreshes them.
            LoadHubList();

            //
            // Download files used by the program
            //
            try {
                // Each handler is attached before its DownloadStringAsync so the completion cannot
                // be missed. An exception while starting one download is logged and the downloads
                // after it in this block are not started.
                myipWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(OnDownloadStringCompleted_myipWebClient);
                myipWebClient.DownloadStringAsync(new Uri("http://ipv4.icanhazip.com/"));

                vvvWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(OnDownloadStringCompleted_vvvWebClient);
                vvvWebClient.DownloadStringAsync(new Uri(Program.Decode("http://www.vvflightsim.net/ivao/joinfs/getserveraddr.php", false, 1234)));

                seedhubsWebClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(OnDownloadStringCompleted_seedhubsWebClient);
                seedhubsWebClient.DownloadStringAsync(new Uri(Program.Decode("http://www.vvflightsim.net/ivao/joinfs/hubsindex.php", false, 1234)));
            } catch (Exception ex) {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Processes pending requests, downloads and timed network messages.
        /// </summary>
        public void Update() {

            //
            // Pending requests
            //
            if (hubToAdd != null) {
                // Queued requests run here, on the thread calling Update, in a fixed order: add
                // hub, leave, create, join, join best, then user state. A leave and a join queued
                // together therefore leave first and then join.
                AddHub(hubToAdd);
                hubToAdd = null;
            }
            if (networkLeaveNeeded) {
                Leave();
                networkLeaveNeeded = false;
            }
            if (networkCreateNeeded) {
                Create();
                networkCreateNeeded = false;
            }
            if (networkJoining != null) {
                Join(networkJoining);
                networkJoining = null;
            }
            if (joinBestNeeded) {
                JoinBest();
                joinBestNeeded = false;
            }
            if (userStateNode != 0) {
                SendUserState(userStateNode);
                userStateNode = 0;
            }

            clientNode.Update();

            //
            // Finished downloads
            //
            if (myip != null) {
                // A result that is not an IP address is dropped without retry, leaving
                // internetAddress null, which keeps AddHub and the status rounds from running.
                IPAddress address;
                if (IPAddress.TryParse(myip, out address)) {
                    AddressStringToEndPoint(myip, (ushort)clientNode.Port, out internetAddress);
                    clientNode.InternetAddress = internetAddress.Address;
                }
                myip = null;
                // The client is disposed and the field set to null once the result is used, so
                // this block does not run again.
                myipWebClient.Dispose();
                myipWebClient = null;
            }

            if (seedhubs != null) {
                // Every line goes through AddHub, which drops text that does not resolve, text
                // starting with 192.168 and hubs already known or already being contacted.
                if (seedhubs.Length > 0) {
                    foreach (String line in seedhubs) {
                        AddHub(line.TrimEnd('\r'));
                    }
                }
                seedhubs = null;
                seedhubsWebClient.Dispose();
                seedhubsWebClient = null;
            }

            if (vvv != null) {
                int check;
                // The check fails when there is no first line, when it is not an integer, or when
                // NativeCode.NA returns zero for it; SseAddress is then cleared.
                if (vvv.Length < 1 || !int.TryParse(vvv[0], out check) || NativeCode.NA(check) == 0) {
                    main.MonitorEvent("Check failed.");
                    main.SseAddress = "";
                }
                if (vvv.Length > 1) {
                    //
                    // second line holds the server address
                    //
                    if (AddressStringToEndPoint(vvv[1], NetJoinFS.DEFAULT_PORT, out serverEndPoint)) {
                        SendRegister(serverEndPoint);
                    } else {
                        serverEndPoint = null;
                    }
                }
                vvv = null;
                vvvWebClient.Dispose();
                vvvWebClient = null;
            }

            if (sids != null) {
                // Guarded because the client may already have been disposed.
                if (sidsWebClient != null) {
                    sidsWebClient.Dispose();
                    sidsWebClient = null;
                }
                // The comparison runs only when at least one of the two keys is non-zero, and only
                // when the list has a non-empty first line.
                if (main.key1 != 0 || main.key2 != 0) {
                    if (sids.Length > 0 && sids[0].Length > 0) {
                        // Each line is parsed as hexadecimal and compared with the value
                        // NativeCode.ESI returns for the two keys; the first match ends the
                        // search.
                        UInt32 apiKey = NativeCode.ESI(main.key1, main.key2);
                        bool foundSimMatch = false;
                        foreach (String sid in sids) {
                            UInt32 n;
                            if (UInt32.TryParse(sid, System.Globalization.NumberStyles.HexNumber, null, out n) && n == apiKey) {
                                foundSimMatch = true;
                                break;
                            }
                        }
                        // Without a match the stored keys are set to zero, NativeCode.NA is called
                        // with 0 and SseAddress is replaced with the address returned by
                        // Program.Decode.
                        if (foundSimMatch == false) {
                            Settings.WriteInt32("key1", 0);
                            Settings.WriteInt32("key2", 0);
                            NativeCode.NA(0);
                            main.SseAddress = Program.Decode("aHR0cDovL3d3dy5qb2luZnMuY29tLw==", false, 1234);
                        }
                    }
                    sids = null;
                }
            }

            //
            // Send user state to all nodes
            //
            if (main.ElapsedTime > mTimeNextUserStateSend) {
                // The next deadline is set before sending, so the interval holds even when a send
                // throws.
                mTimeNextUserStateSend = main.ElapsedTime + upd_PositionVelocity;

                if (clientNode.Connected == true) {
                    try {
                        // Each node gets its own UserState because its share flags depend on the
                        // receiving node.
                        ushort[] nodes = clientNode.GetNodeList();
                        foreach (ushort node in nodes) {
                            SendUserState(node);
                        }
                    } catch (Exception ex) {
                        main.MonitorEvent("Failed to write position/velocity message: " + ex.Message);
                    }
                }
            }

            // Runs every upd_HubInformation seconds; the deadline moves forward even when there is
            // no server endpoint yet.
            if (main.ElapsedTime > mTimeNextKeySend) {
                mTimeNextKeySend = main.ElapsedTime + upd_HubInformation;
                if (serverEndPoint != null) {
                    SendKey(serverEndPoint);
                }
            }

            //
            // Request status from address book entries, hubs and connecting hubs
            //
            if (main.ElapsedTime > mTimeNextHubStatus && internetAddress != null) {
                // Prepares one status request, which each Send below transmits. Its first byte
                // tells receivers whether we are a hub; the argument, the second byte, asks them
                // to send back their hub list, and is true only on every fourth round and only
                // when we are a hub or not connected. A connected non-hub therefore never asks.
                SendHubStatusRequest((Settings.ReadInt32("Hub", 0) == 1 || clientNode.Connected == false) && (hubStatusCounter & 0x03) == 0);
                hubStatusCounter++;

                // An entry is contacted when it is online or its address resolves into
                // entry.endPoint, and its address is not already a known hub.
                foreach (AddressBook.Entry entry in main.addressBook.entryList) {
                    if (entry.online || AddressStringToEndPoint(entry.address, NetJoinFS.DEFAULT_PORT, out entry.endPoint)) {
                        // Matched by IP address only, so a known hub on another port still counts
                        // as found.
                        NetHub foundHub = hubs.Find(h => h.endPoint.Address.Equals(entry.endPoint.Address));
                        if (foundHub == null) {
                            clientNode.Send(entry.endPoint);
                        }
                    }
                    // An entry stays online until its expiry, which each HubStatus reply from it
                    // pushes hubTimeout (300 s) ahead.
                    if (main.ElapsedTime > entry.onlineExpire) {
                        entry.online = false;
                    }
                }

                foreach (NetHub hub in hubs) {
                    clientNode.Send(hub.endPoint);
                    // Hubs not seen for more than 14 days are collected in hubs2 and removed after
                    // the loop, since removing from hubs inside its foreach would throw.
                    if ((DateTime.Now - hub.lastSeen).Days > 14) {
                        hubs2.Add(hub);
                    }
                    // A hub goes offline 300 s after its last HubStatus; if it was a relay hub,
                    // relay hubs are chosen again.
                    if (main.ElapsedTime > hub.onlineExpire) {
                        hub.online = false;
                        if (hub == relayHub1 || hub == relayHub2) {
                            SelectRelayHubs();
                        }
                    }
                }
                foreach (NetHub hub in hubs2) {
                    hubs.Remove(hub);
                }
                hubs2.Clear();

                // Hubs added by AddHub but not yet answered get the request every round until
                // their HubStatus reply removes them from connectingClients.
                foreach (KeyValuePair<IPEndPoint, bool> p in connectingClients) {
                    clientNode.Send(p.Key);
                }
                mTimeNextHubStatus = main.ElapsedTime + upd_UserInfoReply;
            }

            // All changes since the last update are written in one SaveHubList call.
            if (hubsChanged) {
                SaveHubList();
                hubsChanged = false;
            }

            // Failed lookups are cached as IPAddress.None too, so this daily clear is what lets a
            // failed name be tried again.
            if (DateTime.Now > hostNameDnsFlushTime) {
                hostNameDnsCache.Clear();
                hostNameDnsFlushTime = DateTime.Now.AddDays(1);
            }

            //
            // Build the user list of this hub
            //
            if (main.ElapsedTime > mTimeNextUserList) {
                mTimeNextUserList = main.ElapsedTime + upd_ExpireTime;
                // Only a node running as a hub builds a user list, and it rebuilds the list from
                // scratch each time.
                if (Settings.ReadInt32("Hub", 0) == 1) {
                    nodeStates.Clear();
                    Sim.Aircraft aircraft = main.model.userAircraft;
                    String nickname = Settings.ReadString("Nickname", CALLSIGN_MAX);
                    String atcAirportId = Settings.ReadString("AtcAirport");
                    // As a controller with an airport set, the local entry is placed at that
                    // airport, and an airport missing from airportList adds no local entry.
                    // Otherwise the user aircraft is listed when it has a position.
                    if (Settings.ReadInt32("Atc", 0) == 1 && atcAirportId.Length > 0) {
                        if (main.airportList.ContainsKey(atcAirportId) == true) {
                            // Coordinates are clamped to valid ranges; for example a stored
                            // latitude of 91 becomes 90.
                            Double lat = Math.Min(90, Math.Max(-90, (double)main.airportList[atcAirportId].latitude));
                            Double lon = Math.Min(180, Math.Max(-180, (double)main.airportList[atcAirportId].longitude));
                            int atcType = Settings.ReadInt32("AtcLevel", 2);
                            nodeStates.Add(new NetNodeState(main.guid, true, Sim.CombineIcaoType(atcAirportId, atcType), nickname,
                                Settings.ReadInt32("AtcFrequncy", 22800), lat, lon, 0, null, "", atcAirportId, "", 0, atcType, Settings.ReadInt32("ActivityCircle", 40), true, 0));
                        }
                    } else if (aircraft != null && aircraft.position != null) {
                        // Model latitude and longitude are radians and are converted to degrees;
                        // rules is true for any non-zero flight plan rules value.
                        nodeStates.Add(new NetNodeState(main.guid, false, aircraft.callsign, nickname, 0,
                            aircraft.position.latitude * RAD_TO_DEG, aircraft.position.longitude * RAD_TO_DEG, aircraft.position.altitude,
                            aircraft.velocity, aircraft.typerole, aircraft.flightPlan.departure, aircraft.flightPlan.destination,
                            aircraft.flightPlan.cruiseAltitude, 0, 0, !(aircraft.flightPlan.rules == 0), aircraft.position.heading));
                    }

                    // Then each connected user: a controller whose airport is known is listed at
                    // that airport, a controller whose airport is unknown is skipped, and a
                    // controller with no airport or any other user is listed from their user
                    // aircraft in the model, if it has a position.
                    foreach (KeyValuePair<ushort, NetUser> p in users) {
                        // Finds the object of this node that is an aircraft marked as a user
                        // aircraft.
                        aircraft = main.model.objectList.Find(o => o.node == p.Key && o is Sim.Aircraft && (o as Sim.Aircraft).user) as Sim.Aircraft;
                        if (p.Value.atc == true) {
                            if (p.Value.atcAirport.Length > 0) {
                                if (main.airportList.ContainsKey(p.Value.atcAirport) == false) {
                                    continue;
                                }
                                Double lat = Math.Min(90, Math.Max(-90, (double)main.airportList[p.Value.atcAirport].latitude));
                                Double lon = Math.Min(180, Math.Max(-180, (double)main.airportList[p.Value.atcAirport].longitude));
                                nodeStates.Add(new NetNodeState(p.Value.guid, true, Sim.CombineIcaoType(p.Value.atcAirport, p.Value.atcLevel),
                                    p.Value.nickname, p.Value.atcFrequency, lat, lon, 0, null, "", p.Value.atcAirport, "", 0,
                                    p.Value.atcLevel, (int)p.Value.activityCircle, true, 0));
                                continue;
                            }
                        }

                        if (aircraft != null && aircraft.position != null) {
                            // useSimFlightPlan chooses which flight plan supplies departure,
                            // destination, cruise altitude and rules.
                            if (aircraft.useSimFlightPlan) {
                                nodeStates.Add(new NetNodeState(p.Value.guid, false, aircraft.callsign, p.Value.nickname, 0,
                                    aircraft.position.latitude * RAD_TO_DEG, aircraft.position.longitude * RAD_TO_DEG, aircraft.position.altitude,
                                    aircraft.velocity, aircraft.typerole, aircraft.simFlightPlan.departure, aircraft.simFlightPlan.destination,
                                    aircraft.simFlightPlan.cruiseAltitude, 0, 0, !(aircraft.simFlightPlan.rules == 0), aircraft.position.heading));
                            } else {
                                nodeStates.Add(new NetNodeState(p.Value.guid, false, aircraft.callsign, p.Value.nickname, 0,
                                    aircraft.position.latitude * RAD_TO_DEG, aircraft.position.longitude * RAD_TO_DEG, aircraft.position.altitude,
                                    aircraft.velocity, aircraft.typerole, aircraft.flightPlan.departure, aircraft.flightPlan.destination,
                                    aircraft.flightPlan.cruiseAltitude, 0, 0, !(aircraft.flightPlan.rules == 0), aircraft.position.heading));
                            }
                        }
                    }
                }
            }

            //
            // Expire hub user lists and request the next hub's user list
            //
            if (main.ElapsedTime > mTimeNextHubScan) {
                // Runs every upd_BearingUpdate seconds.
                mTimeNextHubScan = main.ElapsedTime + upd_BearingUpdate;

                foreach (NetHub hub in hubs) {
                    // Entries are removed 120 s after the last UserList that contained them.
                    hub.userList.RemoveAll(u => main.ElapsedTime > u.expireTime);
                }

                // JoinBest reruns on every scan while autoJoin is set, but rejoins only when
                // disconnected or when a different hub comes out best.
                if (autoJoin) {
                    JoinBest();
                    AutoJoinUpdated();
                }

                // The index advances before use, so with several hubs the first request after
                // start goes to hubs[1]. A hub that is offline is skipped for its turn, not
                // replaced by the next one.
                hubRequestIndex++;
                if (hubRequestIndex >= hubs.Count) {
                    hubRequestIndex = 0;
                }
                // The bound check covers an empty list, where the index has been reset to 0 and
                // nothing is sent.
                if (hubRequestIndex < hubs.Count && hubs[hubRequestIndex].online == true) {
                    SendUserListRequest(hubs[hubRequestIndex].endPoint);
                }
            }

            //
            // Expire registered clients
            //
            if (main.ElapsedTime > mTimeNextPingExpire) {
                mTimeNextPingExpire = main.ElapsedTime + upd_CockpitInfoReply;

                // Expired keys are gathered first and removed afterwards, because a Dictionary
                // cannot be changed while it is enumerated.
                foreach (KeyValuePair<IPEndPoint, double> p in NodeAlivePingClients) {
                    if (main.ElapsedTime > p.Value) {
                        NodeAlivePingClientsRemove.Add(p.Key);
                    }
                }
                foreach (IPEndPoint p in NodeAlivePingClientsRemove) {
                    NodeAlivePingClients.Remove(p);
                }
                NodeAlivePingClientsRemove.Clear();
            }

            // While notes are enabled, relay hubs are chosen again, which also refreshes the
            // registration with them.
            if (main.ElapsedTime > mTimeNextRelaySelect) {
                mTimeNextRelaySelect = main.ElapsedTime + upd_AtcHubStatus;

                if (IsNotesEnabled()) {
                    SelectRelayHubs();
                }
            }
        }

        /// <summary>
        /// Only sets a flag; JoinBest runs on the next Update.
        /// </summary>
        public void NetworkJoinBest() {
            joinBestNeeded = true;
        }

        /// <summary>
        /// Joins the hub closest to our position, or else the hub with the most users.
        /// </summary>
        public void JoinBest() {
            // Scores are reset first because they accumulate. With a user position, each hub
            // scores the sum of 1/(d²+ε) over its listed users, d being the value NativeCode.GGD
            // returns for that user and our position; one user at d=2 gives 0.25, as do four users
            // at d=4. At d=0 the score becomes positive infinity.
            foreach (NetHub hub in hubs) {
                hub.score = 0.0;
            }

            NetHub selectedHub = null;
            Sim.Position position = main.model.userAircraft != null ? main.model.userAircraft.position : null;

            if (position != null) {
                foreach (NetHub hub in hubs) {
                    foreach (NetNodeState other in hub.userList) {
                        Double distance = NativeCode.GGD(other.longitude * DEG_TO_RAD, other.latitude * DEG_TO_RAD, position.longitude, position.latitude);
                        hub.score += 1.0 / (distance * distance + Double.Epsilon);
                    }
                }
                // Only a positive score can win, so when no hub lists any user none is chosen and
                // nothing happens; on equal scores the earlier hub wins.
                Double max_strength = 0.0;
                foreach (NetHub hub in hubs) {
                    if (hub.score > max_strength) {
                        max_strength = hub.score;
                        selectedHub = hub;
                    }
                }
            } else {
                // Without a position, the hub reporting the most users wins; a hub reporting zero
                // users is never picked.
                Int32 maxUsers = 0;
                foreach (NetHub hub in hubs) {
                    if (hub.users > maxUsers) {
                        maxUsers = hub.users;
                        selectedHub = hub;
                    }
                }
            }

            if (selectedHub != null) {
                // Rejoins only when disconnected or when the best hub differs from the endpoint
                // last joined, so repeated calls with the same winner do nothing.
                if (clientNode.Connected == false || !joinEndPoint.Equals(selectedHub.endPoint)) {
                    clientNode.Leave();
                    Join(selectedHub.endPoint);
                }
            }
        }

        /// <summary>
        /// Accepts "host", "host:port" or the encoded forms that TransformAddress decodes; a port
        /// in the text overrides the port argument. On success ipEndPoint holds the parsed or
        /// resolved address; on failure it is left at address zero with DEFAULT_PORT. For example
        /// "name:7000" resolves name and uses 7000, while "name:x" fails.
        /// </summary>
        public bool AddressStringToEndPoint(string hostName, ushort port, out IPEndPoint ipEndPoint) {
            hostName = TransformAddress(hostName);

            ipEndPoint = new IPEndPoint(0, NetJoinFS.DEFAULT_PORT);
            String[] sAddrPort = hostName.Split(':');

            if (sAddrPort.Length <= 0) {
                return false;
            }

            Int32 port2 = port;
            // TryParse sets port2 to 0 when it fails, but the method returns at once in that case.
            if (sAddrPort.Length > 1 && Int32.TryParse(sAddrPort[1], out port2) == false) {
                return false;
            }

            IPAddress ipAddress;
            // A literal IP skips DNS; anything else goes through the cached resolver.
            if (IPAddress.TryParse(sAddrPort[0], out ipAddress)) {
                ipEndPoint = new IPEndPoint(ipAddress, port2);
            } else if (ResolveHostName(sAddrPort[0], out ipAddress)) {
                ipEndPoint = new IPEndPoint(ipAddress, port2);
            } else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Encodes an IP address as two numbers, keeping any port.
        /// </summary>
        public static string EncodeAddress(String input) {
            // Turns "a.b.c.d" or "a.b.c.d:port" into two five-digit numbers, the high and low 16
            // bits of the value NativeCode.EIP returns for the packed address, separated by a
            // space and followed by the port after another space. If EIP returned 0x00010002 the
            // text would be "00001 00002". Input that is not four numbers from 0 to 255 is
            // returned unchanged.
            String output = "";
            String[] split = input.Split(':');

            if (split.Length > 0) {
                String[] userAddr = split[0].Split('.');
                UInt32 n1, n2, n3, n4;
                if (userAddr.Length == 4 && UInt32.TryParse(userAddr[0], out n1) && UInt32.TryParse(userAddr[1], out n2) &&
                    UInt32.TryParse(userAddr[2], out n3) && UInt32.TryParse(userAddr[3], out n4) &&
                    n1 <= 255 && n2 <= 255 && n3 <= 255 && n4 <= 255) {
                    UInt32 xResult = NativeCode.EIP(((n1 & 0xFF) << 24) + ((n2 & 0xFF) << 16) + ((n3 & 0xFF) << 8) + (n4 & 0xFF));

                    output += (xResult >> 16).ToString("D5") + " " + (xResult & 0xFFFF).ToString("D5");
                    // The port goes after a space, which TransformAddress reads as the third
                    // field.
                    if (split.Length > 1)
                        output += " " + split[1];
                    return output;
                }
            }
            return input;
        }

        /// <summary>
        /// Decodes an address encoded as two numbers back to an IP address.
        /// </summary>
        public static string TransformAddress(String input) {
            // Accepts "n1-n2", "n1-n2:port", "n1 n2" or "n1 n2 port", each number at most 65535.
            // The numbers are combined as (n1<<16)+n2, so n1=1 and n2=2 give 0x00010002 before
            // NativeCode.DIP, and the result is printed as a dotted address with any port after a
            // colon. Anything else, including plain host names and IPs, is returned unchanged.
            String output = "";
            String[] split = input.Split(':');

            if (split.Length > 0) {
                String[] sSplit0 = split[0].Split('-');
                if (sSplit0.Length == 2) {
                    UInt32 n1, n2;
                    if (UInt32.TryParse(sSplit0[0], out n1) && UInt32.TryParse(sSplit0[1], out n2) && n1 <= 65535 && n2 <= 65535) {
                        UInt32 xResult = NativeCode.DIP((n1 << 16) + ((n2) & 0xFFFF));

                        // Bytes are printed most significant first: a result of 0x01020304 prints
                        // as 1.2.3.4.
                        output += (xResult >> 24).ToString();
                        output += "." + ((xResult >> 16) & 0xFF).ToString();
                        output += "." + ((xResult >> 8) & 0xFF).ToString();
                        output += "." + (xResult & 0xFF).ToString();
                        if (split.Length > 1)
                            output += ":" + split[1];
                        return output;
                    }
                }
            }
            // The space form is tried on the whole input, after the dash form has failed to match.
            String[] sSplit1 = input.Split(' ');
            if (sSplit1.Length == 2 || sSplit1.Length == 3) {
                UInt32 n1, n2;
                if (UInt32.TryParse(sSplit1[0], out n1) && UInt32.TryParse(sSplit1[1], out n2) && n1 <= 65535 && n2 <= 65535) {
                    UInt32 xResult = NativeCode.DIP((n1 << 16) + ((n2) & 0xFFFF));

                    output += (xResult >> 24).ToString();
                    output += "." + ((xResult >> 16) & 0xFF).ToString();
                    output += "." + ((xResult >> 8) & 0xFF).ToString();
                    output += "." + (xResult & 0xFF).ToString();
                    if (sSplit1.Length == 3)
                        output += ":" + sSplit1[2];
                    return output;
                }
            }

            return input;
        }

        /// <summary>
        /// Queues one hub name for the next Update; while one is pending, further names are
        /// dropped, not queued.
        /// </summary>
        public void NetworkAddHub(string hostName) {
            if (hubToAdd == null) {
                hubToAdd = hostName;
            }
        }

        /// <summary>
        /// The text must resolve, our public address must be known and the result must differ from
        /// our own endpoint; text starting with 192.168 is ignored. A hub already in hubs with the
        /// same address and port, or already in connectingClients, is skipped; otherwise it is
        /// added there and sent a status request. It becomes a NetHub only when its HubStatus reply
        /// arrives.
        /// </summary>
        public void AddHub(String hostInformation) {
            //
            // Check if we're us, or if we already
            // know about this hub.
            //
            IPEndPoint hubEndPoint;
            if (AddressStringToEndPoint(hostInformation, NetJoinFS.DEFAULT_PORT, out hubEndPoint)
                && internetAddress != null && !hubEndPoint.Equals(internetAddress)) {
                if (hostInformation.Length < 7 || !hostInformation.Substring(0, 7).Equals("192.168")) {
                    NetHub foundHub = hubs.Find(h => h.endPoint.Equals(hubEndPoint));
                    if (foundHub == null && !connectingClients.ContainsKey(hubEndPoint)) {
                        connectingClients.Add(hubEndPoint, true);
                        // The true argument asks the hub to send back its hub list with its
                        // status.
                        SendHubStatusRequest(true);
                        clientNode.Send(hubEndPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the hub file from hubs, leaving out hubs whose address or guid main.log reports
        /// as banned. Layout: magic, UInt16 count, then per hub the address, port, lastSeen as a
        /// DateTime.ToBinary value, 16 guid bytes, the string fields and activityCircle.
        /// LoadHubList reads the same order, so both must change together.
        /// </summary>
        private void SaveHubList() {
            try {
                BinaryWriter bw = new BinaryWriter(File.Create(main.documentsPath + "\\" + NetJoinFS.SEEDHUBS_FILENAME));
                if (bw != null) {
                    foreach (NetHub hub in hubs) {
                        // hubs2 holds the hubs to write and is cleared after writing.
                        if (!main.log.Banned(hub.endPoint.Address) && !main.log.Banned(ref hub.guid)) hubs2.Add(hub);
                    }

                    bw.Write(NetJoinFS.SEEDHUBS_MAGIC);
                    bw.Write((UInt16)hubs2.Count);
                    foreach (NetHub hub in hubs2) {
                        bw.Write(hub.address);
                        bw.Write(hub.port);
                        bw.Write(hub.lastSeen.ToBinary());
                        bw.Write(hub.guid.ToByteArray());
                        bw.Write(hub.version);
                        bw.Write(hub.name);
                        bw.Write(hub.about);
                        bw.Write(hub.voip);
                        bw.Write(hub.eventString);
                        bw.Write(hub.icao);
                        bw.Write(hub.activityCircle);
                    }
                    bw.Close();
                    hubs2.Clear();
                }
            } catch (Exception ex) {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Replaces hubs with the stored list when the file exists. Each entry's endPoint is
        /// rebuilt from its address and port, which may do a DNS lookup; on failure it stays at
        /// address zero with DEFAULT_PORT. A read error logs the message and deletes the file,
        /// keeping the hubs read before the error.
        /// </summary>
        private void LoadHubList() {
            if (File.Exists(main.documentsPath + "\\" + NetJoinFS.SEEDHUBS_FILENAME) == false) {
                return;
            }

            hubs.Clear();

            //
            // Read hubs from disk
            //
            BinaryReader br = new BinaryReader(File.Open(main.documentsPath + "\\" + NetJoinFS.SEEDHUBS_FILENAME, FileMode.Open));
            try {
                // Read magic number (not checked)
                br.ReadUInt16();
                UInt16 count = br.ReadUInt16();

                for (Int32 i = 0; i < count; ++i) {
                    NetHub newHub = new NetHub();
                    newHub.address = br.ReadString();
                    newHub.port = br.ReadUInt16();
                    // The parse result is not checked, so an unresolvable entry is kept with the
                    // default endpoint.
                    AddressStringToEndPoint(newHub.address, newHub.port, out newHub.endPoint);
                    newHub.lastSeen = DateTime.FromBinary(br.ReadInt64());
                    newHub.guid = new Guid(br.ReadBytes(16));
                    newHub.version = br.ReadString();
                    newHub.name = br.ReadString();
                    newHub.about = br.ReadString();
                    newHub.voip = br.ReadString();
                    newHub.eventString = br.ReadString();
                    newHub.icao = br.ReadString();
                    newHub.activityCircle = br.ReadInt32();
                    hubs.Add(newHub);
                }
                br.Close();

            } catch (Exception ex) {
                // The reader is closed before the delete, since the open file could not be deleted
                // otherwise.
                br.Close();
                main.MonitorEvent(ex.Message);
                File.Delete(main.documentsPath + "\\" + NetJoinFS.SEEDHUBS_FILENAME);
            }
        }

        /// <summary>
        /// Queues a join for the next Update; ignored while another join is pending.
        /// </summary>
        public void HostNameJoin(IPEndPoint networkJoining) {
            if (this.networkJoining == null) {
                this.networkJoining = networkJoining;
            }
        }

        /// <summary>
        /// Applies the LowBandwidth setting before joining and allows three notes requests for this
        /// session.
        /// </summary>
        public void Join(IPEndPoint networkJoining) {
            clientNode.lowBandwidth = (Settings.ReadInt32("LowBandwidth", 0) == 1);
            notesRequestsRemaining = 3;

            try {
                clientNode.Join(networkJoining);
                main.MonitorEvent("Joining network");
                // joinEndPoint changes only when clientNode.Join returns without throwing; a
                // failure is logged and the last joined endpoint is kept.
                joinEndPoint = networkJoining;
                main.LogPrintUserActivity();
                main.LogPrintWeatherActivity();
                main.LogPrintNetActivity();
            } catch (Exception ex) {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Only sets a flag; Leave runs on the next Update.
        /// </summary>
        public void NetworkLeave() {
            networkLeaveNeeded = true;
        }

        /// <summary>
        /// Does nothing when the node is Idle. Otherwise it leaves, logs an error as a warning, and
        /// still reports the leave and prints the activity logs.
        /// </summary>
        public void Leave() {
            if (clientNode.state != ClientNode.State.Idle) {
                try {
                    clientNode.Leave();
                } catch (Exception ex) {
                    main.MonitorWarning(ex.Message);
                }
                main.MonitorEvent("Leave network");
                main.LogPrintUserActivity();
                main.LogPrintWeatherActivity();
                main.LogPrintNetActivity();
            }
        }

        /// <summary>
        /// Only sets a flag; Create runs on the next Update.
        /// </summary>
        public void NetworkCreate() {
            networkCreateNeeded = true;
        }

        /// <summary>
        /// Starts a new network with the LowBandwidth setting; failures are logged as warnings.
        /// </summary>
        public void Create() {
            try {
                clientNode.lowBandwidth = (Settings.ReadInt32("LowBandwidth", 0) == 1);
                clientNode.Create();
                main.MonitorEvent("Create network");
                main.LogPrintUserActivity();
                main.LogPrintWeatherActivity();
                main.LogPrintNetActivity();
            } catch (Exception ex) {
                main.MonitorWarning(ex.Message);
            }
        }

        /// <summary>
        /// The packet is written but not sent here; delivery is left to the caller. Field order
        /// must match the ObjectPosition case of onReceiveFromNetwork: id, model, category byte,
        /// time, then the position from Sim.Write.
        /// </summary>
        public void SendObjectPosition(Sim.Obj obj, ref Sim.ObjectPosition position) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.ObjectPosition);
            bw.Write(obj.netId);
            bw.Write(obj.model);
            bw.Write((byte)obj.category);
            bw.Write(obj.time);
            Sim.Write(bw, ref position);
        }

        /// <summary>
        /// Read back by the AircraftPosition case: id, user flag, plane flag, callsign, model,
        /// category, time, position. An id of UInt32.MaxValue is applied by receivers to their own
        /// user aircraft, and only when we hold their center seat.
        /// </summary>
        public void SendAircraftPosition(uint id, Sim.Aircraft aircraft, ref Sim.AircraftPosition position) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.AircraftPosition);
            bw.Write(id);
            bw.Write(aircraft.user);
            bw.Write(aircraft is Sim.Plane);
            bw.Write(aircraft.callsign);
            bw.Write(aircraft.model);
            bw.Write((byte)aircraft.category);
            bw.Write(aircraft.time);
            Sim.Write(bw, ref position);
        }

        /// <summary>
        /// Unlike the position packets, this carries the owning node before the id; receivers look
        /// the aircraft up by that node rather than by the sender.
        /// </summary>
        public void SendAircraftState(uint id, Sim.Aircraft aircraft, ushort node, ref Sim.AircraftState state) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.AircraftState);
            bw.Write(node);
            bw.Write(id);
            Sim.Write(bw, ref state);
        }

        /// <summary>
        /// Same layout as AircraftState, with an object state payload.
        /// </summary>
        public void SendObjectState(uint id, Sim.Aircraft aircraft, ushort node, ref Sim.ObjectState state) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.ObjectState);
            bw.Write(node);
            bw.Write(id);
            Sim.Write(bw, ref state);
        }

        /// <summary>
        /// Typerole and ICAO strings come before the info payload; receivers copy them onto the
        /// aircraft.
        /// </summary>
        public void SendAircraftInfo(uint id, Sim.Aircraft aircraft, ushort node, ref Sim.AircraftInfo state) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.AircraftInfo);
            bw.Write(node);
            bw.Write(id);
            bw.Write(aircraft.typerole);
            bw.Write(aircraft.icao);
            Sim.Write(bw, ref state);
        }

        /// <summary>
        /// count is sent as a single byte, so a count above 255 wraps.
        /// </summary>
        public void SendIntegerVariables(uint id, Sim.Aircraft aircraft, ushort node, int count, ref Sim.IntegerVariables state) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.IntegerVariables);
            bw.Write(node);
            bw.Write(id);
            bw.Write((byte)count);
            Sim.Write(bw, ref state);
        }

        /// <summary>
        /// Same layout as IntegerVariables, with float values.
        /// </summary>
        public void SendFloatVariables(uint id, Sim.Aircraft aircraft, ushort node, int count, ref Sim.FloatVariables state) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.FloatVariables);
            bw.Write(node);
            bw.Write(id);
            bw.Write((byte)count);
            Sim.Write(bw, ref state);
        }

        /// <summary>
        /// Node, id, then the payload from Sim.Write.
        /// </summary>
        public void SendStringVariables(uint id, ushort node, ref Sim.StringVariables variables) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.StringVariables);
            bw.Write(node);
            bw.Write(id);
            Sim.Write(bw, ref variables);
        }

        /// <summary>
        /// Node, id, then the payload from Sim.Write.
        /// </summary>
        public void SendExtraVariables(uint id, ushort node, ref Sim.ExtraVariables payload) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.ExtraVariables);
            bw.Write(node);
            bw.Write(id);
            Sim.Write(bw, ref payload);
        }

        /// <summary>
        /// Receivers read the values into a four-element array.
        /// </summary>
        public void SendArrayVariables(uint id, ushort node, ref uint[] values) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.ArrayVariables);
            bw.Write(node);
            bw.Write(id);
            Sim.Write(bw, ref values);
        }

        /// <summary>
        /// A receiver that has weather answers with a Weather packet sent back to the requesting
        /// node.
        /// </summary>
        public void SendWeatherRequest(uint id) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.WeatherRequest);
            bw.Write(id);
        }

        /// <summary>
        /// Receivers apply non-empty weather through main.model.ApplyWeather.
        /// </summary>
        public void SendWeather(string weather) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Weather);
            bw.Write(weather);
        }

        /// <summary>
        /// Receivers pass it to ApplyWeather with the sending node, unlike Weather, which is
        /// applied without a node.
        /// </summary>
        public void SendNodeWeather(string weather) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.NodeWeather);
            bw.Write(weather);
        }

        /// <summary>
        /// Queues one node for a UserState on the next Update; a second request is dropped while
        /// one is waiting.
        /// </summary>
        public void NetworkSendUserState(ushort node) {
            if (userStateNode == 0) {
                userStateNode = node;
            }
        }

        /// <summary>
        /// shareFlags depends on the receiving node: bit 1 when main.log allows that node to share
        /// the cockpit or ShareCockpitEveryone is set, bits 2, 4 and 8 when it holds the center,
        /// left or right seat. A left-seat node that is allowed sharing gets 1|4 = 5. The second
        /// flags byte marks hub (1) and controller (2).
        /// </summary>
        public void SendUserState(ushort node) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.UserState);
            byte shareFlags = 0;
            if (main.log.ShareCockpit(node) || Settings.ReadInt32("ShareCockpitEveryone", 0) == 1) {
                shareFlags |= 1;
            }
            if (node == cockpitCenterUser) {
                shareFlags |= 2;
            }
            if (node == cockpitLeftUser) {
                shareFlags |= 4;
            }
            if (node == cockpitRightUser) {
                shareFlags |= 8;
            }
            bw.Write(shareFlags);
            bw.Write(Settings.ReadString("Nickname", CALLSIGN_MAX));
            bw.Write(main.guid.ToByteArray());
            byte flags = 0;
            if (Settings.ReadInt32("Hub") != 0) {
                flags |= 1;
            }
            if (Settings.ReadInt32("Atc") != 0) {
                flags |= 2;
            }
            bw.Write(flags);
            // The airport is limited to 4 characters and upper-cased; level and activity circle go
            // out as single bytes.
            bw.Write(Settings.ReadString("AtcAirport", 4).ToUpper());
            bw.Write((byte)Settings.ReadInt32("AtcLevel", 2));
            bw.Write((ushort)Settings.ReadInt32("AtcFrequency", 2));
            bw.Write((byte)Settings.ReadInt32("ActivityCircle", 40));
            bw.Write(main.appVersion);
            bw.Write(main.model.GetSimulatorName());
            clientNode.Send(node);
        }

        /// <summary>
        /// Written but not sent; callers follow with Send. The first byte tells the receiver to add
        /// us as a hub, the second asks for its hub list, matching the HubStatusRequest case.
        /// </summary>
        public void SendHubStatusRequest(bool addHub) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.HubStatusRequest);
            bw.Write((byte)Settings.ReadInt32("Hub", 0));
            bw.Write((byte)(addHub ? 1 : 0));
        }

        /// <summary>
        /// Written for the caller to send: guid, version, nodeStates.Count (which only a hub
        /// fills), the controller count with the first controller's airport and level when
        /// non-zero, counts of shared objects by class and, when we are a hub, our advertised
        /// address, port and hub details. Field order must match the HubStatus case.
        /// </summary>
        public void SendHubStatus() {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.HubStatus);
            bw.Write(main.guid.ToByteArray());
            bw.Write(main.appVersion);
            bw.Write((ushort)nodeStates.Count);
            String atcIcao;
            int atcLevel;
            int atcCount = GetAtcCount(out atcIcao, out atcLevel);
            bw.Write((ushort)atcCount);
            if (atcCount > 0) {
                bw.Write(atcIcao);
                bw.Write((byte)atcLevel);
            }

            //
            // Count the objects that are shared
            //
            ushort planes = 0;
            ushort helicopters = 0;
            ushort boats = 0;
            ushort vehicles = 0;
            foreach (Sim.Obj obj in main.model.objectList) {
                // Counts objects received from the network or broadcast by the model.
                if (obj.owner == Sim.Obj.Owner.Network || main.model.IsBroadcast(obj)) {
                    if (obj is Sim.Plane) {
                        planes++;
                    } else if (obj is Sim.Helicopter) {
                        helicopters++;
                    } else if (obj is Sim.Boat) {
                        boats++;
                    } else if (obj is Sim.Vehicle) {
                        vehicles++;
                    }
                }
            }
            bw.Write(planes);
            bw.Write(helicopters);
            bw.Write(boats);
            bw.Write(vehicles);

            bool hub = Settings.ReadInt32("Hub", 0) == 1;
            bw.Write(hub);
            if (hub) {
                String address = Settings.ReadString("HubAddress", 40);
                // An empty HubAddress falls back to the stored external IP; receivers use the
                // sender's endpoint when the address is still empty.
                if (address.Length == 0) {
                    address = Settings.ReadString("MyIp", 40);
                }
                bw.Write(address);
                bw.Write((ushort)clientNode.Port);
                bw.Write(Settings.ReadString("HubName", 25));
                bw.Write(Settings.ReadString("HubAbout", 40));
                bw.Write(Settings.ReadString("HubVoIP", 40));
                bw.Write(Settings.ReadString("HubEvent", EVENT_QUERY_MAX));
                bw.Write(Settings.ReadInt32("Atc", 0) == 1 ? Settings.ReadString("AtcAirport", 4).ToUpper() : "");
                // activityCircle goes out as an Int32 here, while user lists carry it as a single
                // byte.
                bw.Write(Settings.ReadInt32("ActivityCircle", 40));
            }
        }

        /// <summary>
        /// Written but not sent here; receivers apply value1 and value2 to the object with that id
        /// from the sender.
        /// </summary>
        public void SendObjectControl(uint id, uint value1, uint value2) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.ObjectControl);
            bw.Write(id);
            bw.Write(value1);
            bw.Write(value2);
        }

        /// <summary>
        /// Only a connected hub answers this, with SendUserList.
        /// </summary>
        public void SendUserListRequest(IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.UserListRequest);
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Sends nodeStates in packets of at most 10 entries, so 23 entries go as 10, 10 and 3; an
        /// empty list sends nothing. Entry layout must match the UserList case: coordinates as
        /// floats, altitude, speed, cruise altitude and heading as UInt16, level and activity
        /// circle as bytes.
        /// </summary>
        public void SendUserList(IPEndPoint endPoint) {
            for (int start = 0; start < nodeStates.Count; start += 10) {
                BinaryWriter bw = clientNode.PrepareWrite(0, false);
                bw.Write(PROTOCOL_VERSION);
                bw.Write((short)PacketType.UserList);
                int count = nodeStates.Count - start;
                if (count > 10) {
                    count = 10;
                }
                bw.Write((ushort)count);
                for (int i = start; i < start + count; i++) {
                    NetNodeState state = nodeStates[i];
                    bw.Write(state.guid.ToByteArray());
                    byte flags = 0;
                    flags |= (byte)(state.atc ? 1 : 0);
                    flags |= (byte)(state.rules ? 2 : 0);
                    bw.Write(flags);
                    bw.Write(state.callsign);
                    bw.Write(state.nickname);
                    bw.Write(state.frequency);
                    bw.Write(state.latitude);
                    bw.Write(state.longitude);
                    bw.Write(state.altitude);
                    bw.Write(state.speed);
                    bw.Write(state.typerole);
                    bw.Write(state.departure);
                    bw.Write(state.destination);
                    bw.Write(state.cruiseAltitude);
                    bw.Write(state.level);
                    bw.Write(state.activityCircle);
                    bw.Write(state.heading);
                }
                clientNode.Send(endPoint);
            }
        }

        /// <summary>
        /// Goes to all nodes with SendAll; receivers remove the object with this id from the
        /// sending node.
        /// </summary>
        public void SendRemoveObject(uint id) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.RemoveObject);
            bw.Write(id);
            clientNode.SendAll();
        }

        /// <summary>
        /// Lists online hubs not banned by address or guid, 25 per packet, each as address text and
        /// port; 60 hubs go as 25, 25 and 10. hubs2 holds the selection and is cleared at the end,
        /// and with no qualifying hub nothing is sent.
        /// </summary>
        public void SendHubList(IPEndPoint endPoint) {
            foreach (NetHub hub in hubs) {
                if (hub.online && !main.log.Banned(hub.endPoint.Address) && !main.log.Banned(ref hub.guid)) {
                    hubs2.Add(hub);
                }
            }
            for (int start = 0; start < hubs2.Count; start += 25) {
                BinaryWriter bw = clientNode.PrepareWrite(0, false);
                bw.Write(PROTOCOL_VERSION);
                bw.Write((short)PacketType.HubList);
                int count = hubs2.Count - start;
                if (count > 25) {
                    count = 25;
                }
                bw.Write((ushort)count);
                for (int i = start; i < start + count; i++) {
                    bw.Write(hubs2[i].address);
                    bw.Write(hubs2[i].port);
                }
                clientNode.Send(endPoint);
            }
            hubs2.Clear();
        }

        /// <summary>
        /// Carries our app version and guid.
        /// </summary>
        public void SendRegister(IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Register);
            bw.Write(main.appVersion);
            bw.Write(main.guid.ToByteArray());
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Carries both key values and our guid.
        /// </summary>
        public void SendKey(IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, false);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Key);
            bw.Write(main.key1);
            bw.Write(main.key2);
            bw.Write(main.guid.ToByteArray());
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Sent to a node; the receiver answers with SendUserNotes.
        /// </summary>
        public void SendNotesRequest(ushort node) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.NotesRequest);
            clientNode.Send(node);
        }

        /// <summary>
        /// Sends all notes of a non-zero kind.
        /// </summary>
        public void SendUserNotes(IPEndPoint endPoint) {
            // Layout: for each user a 0 byte, guid, nickname and callsign, then for each entry a 0
            // byte, id, type 0, the UInt16 15, a length, age in seconds as a float, kind and text;
            // a 1 byte ends each user's entries and a final 1 ends the users. Users with no
            // matching entries are still sent as empty blocks.
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Notes);
            foreach (KeyValuePair<Guid, Notes.User> user in main.notes.users) {
                bw.Write((byte)0);
                bw.Write(user.Key.ToByteArray());
                bw.Write(user.Value.nickname);
                bw.Write(user.Value.callsign);
                foreach (KeyValuePair<uint, Notes.Entry> entry in user.Value.entries) {
                    if (entry.Value.kind != 0) {
                        bw.Write((byte)0);
                        bw.Write(entry.Key);
                        bw.Write((ushort)0);
                        bw.Write((ushort)15);
                        // The length field is 7 plus the text length, so a 10-character text gives
                        // 17; readers use it only to skip entries of non-zero type.
                        bw.Write((ushort)(7 + entry.Value.text.Length));
                        bw.Write((float)(main.ElapsedTime - entry.Value.time));
                        bw.Write(entry.Value.kind);
                        bw.Write(entry.Value.text);
                    }
                }
                // Marks the end of this user's entries.
                bw.Write((byte)1);
            }
            bw.Write((byte)1);
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Asks a hub for its kind-zero notes; the receiver answers with SendHubNotes.
        /// </summary>
        public void SendHubNotesRequest(IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.HubNotesRequest);
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Sends all notes of kind zero.
        /// </summary>
        public void SendHubNotes(IPEndPoint endPoint) {
            // Same layout as SendUserNotes, filtered to kind zero.
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Notes);
            foreach (KeyValuePair<Guid, Notes.User> user in main.notes.users) {
                bw.Write((byte)0);
                bw.Write(user.Key.ToByteArray());
                bw.Write(user.Value.nickname);
                bw.Write(user.Value.callsign);
                foreach (KeyValuePair<uint, Notes.Entry> entry in user.Value.entries) {
                    if (entry.Value.kind == 0) {
                        bw.Write((byte)0);
                        bw.Write(entry.Key);
                        bw.Write((ushort)0);
                        bw.Write((ushort)15);
                        bw.Write((ushort)(7 + entry.Value.text.Length));
                        bw.Write((float)(main.ElapsedTime - entry.Value.time));
                        bw.Write(entry.Value.kind);
                        bw.Write(entry.Value.text);
                    }
                }
                bw.Write((byte)1);
            }
            bw.Write((byte)1);
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// The receiver keeps our endpoint for 180 s; SelectRelayHubs resends this every relay
        /// interval of 120 s while notes are on, which keeps the registration from expiring.
        /// </summary>
        public void SendNotesRegister(IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.NotesRegister);
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Builds a single-entry Notes packet in the same layout as SendUserNotes.
        /// </summary>
        public void SendNote(Guid guid, string nickname, string callsign, uint id, float age, ushort kind, string text) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Notes);
            bw.Write((byte)0);
            bw.Write(guid.ToByteArray());
            bw.Write(nickname);
            bw.Write(callsign);
            bw.Write((byte)0);
            bw.Write(id);
            bw.Write((ushort)0);
            bw.Write((ushort)15);
            bw.Write((ushort)(7 + text.Length));
            bw.Write(age);
            bw.Write(kind);
            bw.Write(text);
            bw.Write((byte)1);
            bw.Write((byte)1);
            // Kind zero is routed: a hub sends it to every online hub at RELAY_VERSION or later
            // and to each registered client, while a non-hub sends it to its relay hubs. Any other
            // kind goes to all nodes with SendAll.
            if (kind == 0) {
                if (Settings.ReadInt32("Hub", 0) == 1) {
                    foreach (NetHub hub in hubs) {
                        if (hub.online && hub.protocolVersion >= RELAY_VERSION) {
                            clientNode.Send(hub.endPoint);
                        }
                    }
                    foreach (KeyValuePair<IPEndPoint, double> p in NodeAlivePingClients) {
                        clientNode.Send(p.Key);
                    }
                } else {
                    if (relayHub1 != null) {
                        clientNode.Send(relayHub1.endPoint);
                    }
                    if (relayHub2 != null) {
                        clientNode.Send(relayHub2.endPoint);
                        return;
                    }
                }
            } else {
                clientNode.SendAll();
            }
        }

        /// <summary>
        /// Sends every entry of every user, whatever its kind.
        /// </summary>
        public void SendAllNotes(IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Notes);
            foreach (KeyValuePair<Guid, Notes.User> user in main.notes.users) {
                bw.Write((byte)0);
                bw.Write(user.Key.ToByteArray());
                bw.Write(user.Value.nickname);
                bw.Write(user.Value.callsign);
                foreach (KeyValuePair<uint, Notes.Entry> entry in user.Value.entries) {
                    bw.Write((byte)0);
                    bw.Write(entry.Key);
                    bw.Write((ushort)0);
                    bw.Write((ushort)15);
                    bw.Write((ushort)(2 + entry.Value.text.Length + 2));
                    bw.Write((float)(main.ElapsedTime - entry.Value.time));
                    bw.Write(entry.Value.kind);
                    bw.Write(entry.Value.text);
                }
                bw.Write((byte)1);
            }
            bw.Write((byte)1);
            clientNode.Send(endPoint);
        }

        public void SendAllNotes(ushort kind, IPEndPoint endPoint) {
            BinaryWriter bw = clientNode.PrepareWrite(0, true);
            bw.Write(PROTOCOL_VERSION);
            bw.Write((short)PacketType.Notes);
            if (kind == 0) {
                foreach (KeyValuePair<Guid, Notes.User> user in main.notes.users) {
                    bw.Write((byte)0);
                    bw.Write(user.Key.ToByteArray());
                    bw.Write(user.Value.nickname);
                    bw.Write(user.Value.callsign);
                    foreach (KeyValuePair<uint, Notes.Entry> entry in user.Value.entries) {
                        bw.Write((byte)0);
                        bw.Write(entry.Key);
                        bw.Write((ushort)0);
                        bw.Write((ushort)15);
                        bw.Write((ushort)(2 + entry.Value.text.Length + 2));
                        bw.Write((float)(main.ElapsedTime - entry.Value.time));
                        bw.Write(entry.Value.kind);
                        bw.Write(entry.Value.text);
                    }
                    bw.Write((byte)1);
                }
                bw.Write((byte)1);
            }
            clientNode.Send(endPoint);
        }

        /// <summary>
        /// Callback invoked by Create/Join if we successfully connect to a network.
        /// </summary>
        private void OnConnectCompleteCallback() {
            // Clears all three cockpit seats so they never refer to nodes of an earlier session.
            main.MonitorEvent("Connected to network");
            cockpitCenterUser = 0;
            cockpitLeftUser = 0;
            cockpitRightUser = 0;
        }

        /// <summary>
        /// Callback invoked when a node joins the network.
        /// </summary>
        private void OnNodeJoinCallback(ushort index, IPEndPoint address) {
            // Adds a blank NetUser that the first UserState fills in; Dictionary.Add throws when
            // the index is already present.
            users.Add(index, new NetUser());
            main.MonitorEvent("Added user " + index);
        }

        /// <summary>
        /// Only logs: direct routing when index equals via, otherwise the relaying node.
        /// </summary>
        private void OnNodeForwardCallback(ushort index, ushort via) {
            if (index == via) {
                main.MonitorEvent("Routing direct to " + index);
                return;
            }
            main.MonitorEvent("Routing " + index + " via " + via);
        }

        /// <summary>
        /// Each newly established node gets our UserState at once rather than at the next periodic
        /// send, and, while notes are on, one of the notes requests allowed per join.
        /// </summary>
        private void OnNodeEstablishedCallback(ushort index) {
            main.MonitorEvent("Connection established " + index);
            SendUserState(index);

            if (IsNotesEnabled() == true && notesRequestsRemaining > 0) {
                SendNotesRequest(index);
                notesRequestsRemaining--;
            }
        }

        /// <summary>
        /// Drops the user and passes the node to main.model.RemoveObject.
        /// </summary>
        private void OnNodeLeaveCallback(ushort index) {
            users.Remove(index);
            main.model.RemoveObject(index);
            main.MonitorEvent("Removed user " + index);
        }

        /// <summary>
        /// Invoked by the client node to notify us about incoming
        /// network data.  Dispatches the packet by its type.
        /// </summary>
        /// <param name="ep">The source IPEndPoint</param>
        /// <param name="index">The source network node index</param>
        /// <param name="stream">The BinaryReader stream positioned at the
        /// start of the packet data.</param>
        private void onReceiveFromNetwork(IPEndPoint ep, ushort index, BinaryReader stream) {
            // Only Sim.PacketException is caught here; other exceptions, such as the
            // EndOfStreamException from reading past the end of a short packet, leave this method.
            try {
                short version = stream.ReadInt16();

                // The version is also passed to Sim.Read and checked for optional fields, so
                // payloads can follow the sender's version.
                if (version >= MIN_PROTOCOL_VERSION) {
                    PacketType command = (PacketType)stream.ReadInt16();
                    switch (command) {
                        case PacketType.ObjectPosition: {
                            // Object and user packets are ignored while not connected; HubStatus,
                            // HubList, RemoveObject, UserList, KeyResponse and the notes packets
                            // are handled regardless.
                            if (clientNode.Connected == false) break;

                            uint id = stream.ReadUInt32();
                            String model = stream.ReadString();
                            Int32 category = stream.ReadByte();
                            double time = stream.ReadDouble();
                            Sim.ObjectPosition position = default(Sim.ObjectPosition);
                            Sim.Read(version, stream, ref position);
                            // The object is keyed by the sending node and its id; recording also
                            // needs NativeCode.CheckPositions, an active recording and the
                            // object's record flag.
                            Sim.Obj obj = main.model.UpdateObject(index, id, model, category, time, ref position);
                            if (obj != null && NativeCode.CheckPositions() && main.recorder.recording && obj.record) {
                                main.recorder.Record(obj.recordId, time, ref position);
                            }
                            break;
                        }
                        case PacketType.AircraftPosition: {
                            if (clientNode.Connected == false) break;

                            uint id = stream.ReadUInt32();
                            bool user = stream.ReadBoolean();
                            bool plane = stream.ReadBoolean();
                            String callsign = stream.ReadString();
                            String model = stream.ReadString();
                            Int32 category = stream.ReadByte();
                            double time = stream.ReadDouble();
                            Sim.AircraftPosition position = default(Sim.AircraftPosition);
                            Sim.Read(version, stream, ref position);
                            // id UInt32.MaxValue addresses our own user aircraft and is accepted
                            // only from the node in the center seat; otherwise the packet is
                            // dropped.
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null || cockpitCenterUser != index) break;
                                main.model.UpdateAircraft(main.model.userAircraft, time, ref position);
                                break;
                            }
                            // User aircraft are named after the sender's nickname.
                            String nickname = user ? main.network.getHostNameByNode(index) : "";
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(index, id, user, plane, callsign, nickname, model, category, time, ref position);
                            if (aircraft != null && NativeCode.CheckPositions() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, time, ref position);
                            }
                            break;
                        }
                        case PacketType.AircraftState: {
                            if (clientNode.Connected == false) break;

                            // The node comes from the packet, not from the sender index.
                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            Sim.AircraftState state = default(Sim.AircraftState);
                            Sim.Read(version, stream, ref state);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                // For our user aircraft, a seat counts only when main.log allows
                                // the sender to share the cockpit; a left-seat sender gives center
                                // false, left true, right false.
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                bool left = main.log.ShareCockpit(index) && index == cockpitLeftUser;
                                bool right = main.log.ShareCockpit(index) && index == cockpitRightUser;
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, ref state, center, left, right);
                                break;
                            }
                            // Remote aircraft get all three seat flags set.
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, ref state, true, true, true);
                            if (aircraft != null && NativeCode.CheckStates() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, ref state);
                            }
                            break;
                        }
                        case PacketType.ObjectState: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            Sim.ObjectState state = default(Sim.ObjectState);
                            Sim.Read(version, stream, ref state);
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, ref state, true, true, true);
                            if (aircraft != null && NativeCode.CheckStates() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, ref state);
                            }
                            break;
                        }
                        case PacketType.AircraftInfo: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            String typerole = stream.ReadString();
                            String icao = stream.ReadString();
                            Sim.AircraftInfo info = default(Sim.AircraftInfo);
                            Sim.Read(version, stream, ref info);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                bool left = main.log.ShareCockpit(index) && index == cockpitLeftUser;
                                bool right = main.log.ShareCockpit(index) && index == cockpitRightUser;
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, ref info, center, left, right);
                                break;
                            }
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, ref info, true, true, true);
                            // Typerole and ICAO are copied only when the aircraft exists.
                            if (aircraft == null) break;
                            if (NativeCode.CheckVariables() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, ref info);
                            }
                            aircraft.typerole = typerole;
                            aircraft.icao = icao;
                            break;
                        }
                        case PacketType.IntegerVariables: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            // Read as a single byte, matching the sender.
                            Int32 count = stream.ReadByte();
                            Sim.IntegerVariables variables = default(Sim.IntegerVariables);
                            Sim.Read(version, stream, ref variables);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                bool left = main.log.ShareCockpit(index) && index == cockpitLeftUser;
                                bool right = main.log.ShareCockpit(index) && index == cockpitRightUser;
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, count, ref variables, center, left, right);
                                break;
                            }
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, count, ref variables, true, true, true);
                            if (aircraft != null && NativeCode.CheckVariables() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, count, ref variables);
                            }
                            break;
                        }
                        case PacketType.FloatVariables: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            Int32 count = stream.ReadByte();
                            Sim.FloatVariables variables = default(Sim.FloatVariables);
                            Sim.Read(version, stream, ref variables);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                bool left = main.log.ShareCockpit(index) && index == cockpitLeftUser;
                                bool right = main.log.ShareCockpit(index) && index == cockpitRightUser;
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, count, ref variables, center, left, right);
                                break;
                            }
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, count, ref variables, true, true, true);
                            if (aircraft != null && NativeCode.CheckVariables() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, count, ref variables);
                            }
                            break;
                        }
                        case PacketType.StringVariables: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            Sim.StringVariables variables = default(Sim.StringVariables);
                            Sim.Read(version, stream, ref variables);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                // String variables take only the center seat flag.
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, ref variables, center);
                                break;
                            }
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, ref variables, true);
                            if (aircraft != null && NativeCode.CheckVariables() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, ref variables);
                            }
                            break;
                        }
                        case PacketType.ExtraVariables: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            Sim.ExtraVariables variables = default(Sim.ExtraVariables);
                            Sim.Read(version, stream, ref variables);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, ref variables, center);
                                break;
                            }
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(node, id, ref variables, true);
                            if (aircraft != null && NativeCode.CheckVariables() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, ref variables);
                            }
                            break;
                        }
                        case PacketType.ObjectControl: {
                            if (clientNode.Connected == false) break;

                            uint id = stream.ReadUInt32();
                            uint value1 = stream.ReadUInt32();
                            uint value2 = stream.ReadUInt32();
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                main.model.UpdateAircraft(main.model.userAircraft.node, main.model.userAircraft.id, value1, value2, center);
                                break;
                            }
                            // ObjectControl has no node field, so the object is looked up by the
                            // sender index.
                            Sim.Aircraft aircraft = main.model.UpdateAircraft(index, id, value1, value2, true);
                            if (aircraft != null && NativeCode.CheckVariables() && main.recorder.recording && aircraft.record) {
                                main.recorder.Record(aircraft.recordId, value1, value2);
                            }
                            break;
                        }
                        case PacketType.ArrayVariables: {
                            if (clientNode.Connected == false) break;

                            ushort node = stream.ReadUInt16();
                            uint id = stream.ReadUInt32();
                            uint[] values = new uint[4];
                            Sim.Read(version, stream, ref values);
                            if (id == UInt32.MaxValue) {
                                if (main.model.userAircraft == null) break;
                                bool center = main.log.ShareCockpit(index) && index == cockpitCenterUser;
                                // Array variables for our own aircraft are applied only from the
                                // center seat; other senders are dropped.
                                if (center == false) break;
                                main.model.UpdateObject(main.model.userAircraft.node, main.model.userAircraft.id, ref values);
                                break;
                            }
                            Sim.Obj obj = main.model.UpdateObject(node, id, ref values);
                            if (obj != null && NativeCode.CheckVariables() && main.recorder.recording && obj.record) {
                                main.recorder.Record(obj.recordId, ref values);
                            }
                            break;
                        }
                        case PacketType.WeatherRequest: {
                            if (clientNode.Connected == false) break;

                            try {
                                // The reply goes only to the requesting node and only when the
                                // model has weather; SendWeather prepares it and Send delivers it.
                                if (main.model.weather != null) {
                                    SendWeather(main.model.weather);
                                    clientNode.Send(index);
                                }
                            } catch (Exception ex) {
                                main.MonitorEvent("Failed to write weather request message: " + ex.Message);
                            }
                            break;
                        }
                        case PacketType.Weather: {
                            if (clientNode.Connected == false) break;

                            string weather = stream.ReadString();
                            // Applied only when NativeCode.CheckWeather passes and the text is
                            // non-empty.
                            if (NativeCode.CheckWeather() && weather.Length > 0) {
                                main.model.ApplyWeather(weather);
                            }
                            break;
                        }
                        case PacketType.NodeWeather: {
                            if (clientNode.Connected == false) break;

                            string weather = stream.ReadString();
                            if (NativeCode.CheckWeather() && weather.Length > 0) {
                                main.model.ApplyWeather(index, weather);
                            }
                            break;
                        }
                        case PacketType.UserState: {
                            if (clientNode.Connected == false) break;

                            // shareFlags is read and handed to the model before the user lookup,
                            // so it applies even for a sender not in users.
                            byte shareFlags = stream.ReadByte();
                            main.model.ShareCockpit(index, shareFlags);
                            if (users.ContainsKey(index) == false) break;

                            NetUser nodeInfo = users[index];
                            // The packet version is stored as the user's protocol version.
                            nodeInfo.protocolVersion = (ushort)version;
                            String fNickname = stream.ReadString();
                            // A nickname change notifies the model and, while notes are on, asks
                            // for a notes refresh.
                            if (fNickname.Equals(nodeInfo.nickname) == false) {
                                nodeInfo.nickname = fNickname;
                                main.model.NicknameChange(index);
                                if (IsNotesEnabled()) {
                                    main.notesRefresh = true;
                                }
                            }
                            nodeInfo.guid = new Guid(stream.ReadBytes(16));
                            byte flags = stream.ReadByte();
                            bool fHub = (flags & 1) != 0;
                            // A node that becomes a hub is passed to AddHub with its node
                            // endpoint, once, on the change from non-hub.
                            if (nodeInfo.hub == false) {
                                IPEndPoint ep2;
                                if (fHub && clientNode.GetNodeEndPoint(index, out ep2)) {
                                    AddHub(ep2.Address + ":" + ep2.Port);
                                }
                            }
                            nodeInfo.hub = fHub;
                            bool fAtc = (flags & 2) != 0;
                            // Going offline is reported with the old airport, level and frequency
                            // before they are overwritten; coming online is reported with the new
                            // values after.
                            if (nodeInfo.atc && fAtc == false) {
                                main.atcMonitor.Offline(nodeInfo.atcAirport, nodeInfo.atcLevel, nodeInfo.atcFrequency);
                            }
                            nodeInfo.atcAirport = stream.ReadString();
                            nodeInfo.atcLevel = stream.ReadByte();
                            nodeInfo.atcFrequency = stream.ReadUInt16();
                            if (nodeInfo.atc == false && fAtc) {
                                main.atcMonitor.Online(nodeInfo.atcAirport, nodeInfo.atcLevel, nodeInfo.atcFrequency);
                            }
                            nodeInfo.atc = fAtc;
                            nodeInfo.activityCircle = stream.ReadByte();
                            // Senders below USER_INFO_VERSION do not send these strings, so
                            // nothing more is read for them.
                            nodeInfo.appVersion = (version >= USER_INFO_VERSION) ? stream.ReadString() : "";
                            nodeInfo.simulator = (version >= USER_INFO_VERSION) ? stream.ReadString() : "";
                            break;
                        }
                        case PacketType.HubStatusRequest: {
                            if (clientNode.Connected == false) break;

                            // Mirrors SendHubStatusRequest: the first byte asks us to add the
                            // sender as a hub, the second asks for our hub list.
                            bool addHub = stream.ReadByte() != 0;
                            bool sendHubList = stream.ReadByte() != 0;
                            if (addHub) {
                                // The sender's endpoint text is parsed back by AddHub.
                                AddHub(ep.ToString());
                            }
                            try {
                                SendHubStatus();
                                // The status reply goes to the sender's endpoint; the hub list
                                // follows in its own packets.
                                clientNode.Send(ep);
                                if (sendHubList) {
                                    SendHubList(ep);
                                }
                            } catch (Exception ex) {
                                main.MonitorEvent("Failed to write status reply message: " + ex.Message);
                            }
                            break;
                        }
                        case PacketType.HubStatus: {
                            // Read in SendHubStatus order; controller airport and level are
                            // present only when the count is non-zero, otherwise they are empty
                            // and 2.
                            Guid guid = new Guid(stream.ReadBytes(16));
                            String hubVersion = stream.ReadString();
                            ushort userCount = stream.ReadUInt16();
                            ushort atcCount = stream.ReadUInt16();
                            String atcAirport = atcCount > 0 ? stream.ReadString() : "";
                            Int32 atcLevel = atcCount > 0 ? stream.ReadByte() : 2;
                            ushort planes = stream.ReadUInt16();
                            ushort helicopters = stream.ReadUInt16();
                            ushort boats = stream.ReadUInt16();
                            ushort vehicles = stream.ReadUInt16();
                            bool isHub = stream.ReadBoolean();
                            if (isHub) {
                                String address = stream.ReadString();
                                ushort port = stream.ReadUInt16();
                                String name = stream.ReadString();
                                String about = stream.ReadString();
                                String voip = stream.ReadString();
                                String eventString = stream.ReadString();
                                String icao = stream.ReadString();
                                Int32 activityCircle = stream.ReadInt32();
                                // An empty advertised address falls back to the sender's endpoint
                                // text, whose port then overrides the advertised port in the
                                // parse.
                                if (address.Length <= 0) {
                                    address = ep.ToString();
                                }
                                IPEndPoint hubEndPoint;
                                // The advertised address must resolve to the sender's own IP (the
                                // port may differ) and must not be our internet address. Nothing
                                // here runs until internetAddress is known.
                                if (internetAddress != null && AddressStringToEndPoint(address, port, out hubEndPoint) && hubEndPoint.Address.Equals(ep.Address) && !hubEndPoint.Address.Equals(internetAddress.Address)) {
                                    // The hub has answered, so it is no longer retried as a
                                    // connecting client.
                                    if (connectingClients.ContainsKey(hubEndPoint)) {
                                        connectingClients.Remove(hubEndPoint);
                                    }
                                    // Hubs are matched by IP address only, so one entry is kept
                                    // per address.
                                    NetHub hub = hubs.Find(h => h.endPoint.Address.Equals(hubEndPoint.Address));
                                    if (hub == null) {
                                        hub = new NetHub();
                                        hubs.Add(hub);
                                    }
                                    // Only a change in the details saved to disk sets hubsChanged;
                                    // counts and online state change with every reply and are not
                                    // saved.
                                    if (!hub.guid.Equals(guid) || !hub.version.Equals(hubVersion) || !hub.address.Equals(address) || hub.port != port || !hub.name.Equals(name) || !hub.about.Equals(about) || !hub.voip.Equals(voip) || !hub.eventString.Equals(eventString) || !hub.icao.Equals(icao) || hub.activityCircle != activityCircle) {
                                        hubsChanged = true;
                                    }
                                    hub.endPoint = hubEndPoint;
                                    hub.lastSeen = DateTime.Now;
                                    hub.guid = guid;
                                    hub.version = hubVersion;
                                    hub.protocolVersion = (ushort)version;
                                    hub.online = true;
                                    // Online for hubTimeout (300 s) from this reply.
                                    hub.onlineExpire = main.ElapsedTime + hubTimeout;
                                    hub.users = userCount;
                                    hub.atcCount = atcCount;
                                    hub.atcAirport = atcAirport;
                                    hub.atcLevel = atcLevel;
                                    hub.planes = planes;
                                    hub.helicopters = helicopters;
                                    hub.boats = boats;
                                    hub.vehicles = vehicles;
                                    hub.address = address;
                                    hub.port = port;
                                    hub.name = name;
                                    hub.about = about;
                                    hub.voip = voip;
                                    hub.eventString = eventString;
                                    hub.icao = icao;
                                    hub.activityCircle = activityCircle;
                                    // A non-hub fills empty relay slots with the first
                                    // RELAY_VERSION hubs that report, in arrival order, asking
                                    // each for its kind-zero notes and registering with it.
                                    if (Settings.ReadInt32("Hub", 0) == 0 && version >= RELAY_VERSION) {
                                        if (relayHub1 == null) {
                                            relayHub1 = hub;
                                            SendHubNotesRequest(relayHub1.endPoint);
                                            SendNotesRegister(relayHub1.endPoint);
                                        } else if (relayHub2 == null) {
                                            relayHub2 = hub;
                                            SendHubNotesRequest(relayHub2.endPoint);
                                            SendNotesRegister(relayHub2.endPoint);
                                        }
                                    }
                                }
                            }
                            // Apart from the hub checks, an address book entry with the sender's
                            // IP is marked online for 300 s and takes the reported counts.
                            AddressBook.Entry entry = main.addressBook.entryList.Find(e => e.endPoint.Address.Equals(ep.Address));
                            if (entry == null) break;
                            entry.online = true;
                            entry.onlineExpire = main.ElapsedTime + hubTimeout;
                            entry.hub = isHub;
                            entry.users = userCount;
                            entry.atcCount = atcCount;
                            entry.atcAirport = atcAirport;
                            entry.atcLevel = atcLevel;
                            entry.planes = planes;
                            entry.helicopters = helicopters;
                            entry.boats = boats;
                            entry.vehicles = vehicles;
                            break;
                        }
                        case PacketType.HubList: {
                            // Each listed hub not already known by its exact endpoint is passed to
                            // AddHub, which contacts it.
                            int count = stream.ReadUInt16();
                            for (int i = 0; i < count; i++) {
                                String address = stream.ReadString();
                                ushort port = stream.ReadUInt16();
                                IPEndPoint hubEndPoint;
                                if (AddressStringToEndPoint(address, port, out hubEndPoint)) {
                                    NetHub foundHub = hubs.Find(h => h.endPoint.Equals(hubEndPoint));
                                    if (foundHub == null) {
                                        AddHub(hubEndPoint.ToString());
                                    }
                                }
                            }
                            break;
                        }
                        case PacketType.RemoveObject: {
                            // Removes the object with that id from the sending node.
                            main.model.RemoveObject(index, stream.ReadUInt32());
                            break;
                        }
                        case PacketType.UserListRequest: {
                            // Only a connected node running as a hub answers user list requests.
                            if (clientNode.Connected == false || Settings.ReadInt32("Hub", 0) != 1) break;

                            try {
                                SendUserList(ep);
                            } catch (Exception ex) {
                                main.MonitorEvent("Failed to write user list message: " + ex.Message);
                            }
                            break;
                        }
                        case PacketType.UserList: {
                            // Lists are accepted only from addresses already in hubs and are
                            // merged into that hub's userList by guid.
                            NetHub hub = hubs.Find(h => h.endPoint.Address.Equals(ep.Address));
                            if (hub == null) break;

                            ushort count = stream.ReadUInt16();
                            for (int i = 0; i < count; i++) {
                                Guid guid = new Guid(stream.ReadBytes(16));
                                // An entry with our own guid is read into a new object that is not
                                // stored, so we never appear in a hub's list while the stream
                                // still moves past the entry.
                                NetNodeState nodeInfo2 = guid.Equals(main.guid) ? new NetNodeState() : hub.userList.Find(u => u.guid.Equals(guid));
                                if (nodeInfo2 == null) {
                                    nodeInfo2 = new NetNodeState();
                                    nodeInfo2.guid = guid;
                                    hub.userList.Add(nodeInfo2);
                                }
                                // Each entry seen lives another 120 s; the hub scan step removes
                                // expired ones.
                                nodeInfo2.expireTime = main.ElapsedTime + 120.0;
                                Byte flags2 = stream.ReadByte();
                                nodeInfo2.atc = (flags2 & 1) != 0;
                                nodeInfo2.rules = (flags2 & 2) != 0;
                                nodeInfo2.callsign = stream.ReadString();
                                nodeInfo2.nickname = stream.ReadString();
                                nodeInfo2.frequency = stream.ReadUInt16();
                                nodeInfo2.latitude = stream.ReadSingle();
                                nodeInfo2.longitude = stream.ReadSingle();
                                nodeInfo2.altitude = stream.ReadUInt16();
                                nodeInfo2.speed = stream.ReadUInt16();
                                nodeInfo2.typerole = stream.ReadString();
                                nodeInfo2.departure = stream.ReadString();
                                nodeInfo2.destination = stream.ReadString();
                                nodeInfo2.cruiseAltitude = stream.ReadUInt16();
                                nodeInfo2.level = stream.ReadByte();
                                nodeInfo2.activityCircle = stream.ReadByte();
                                nodeInfo2.heading = stream.ReadUInt16();
                            }
                            break;
                        }
                        case PacketType.KeyResponse: {
                            Int32 code1 = stream.ReadInt32();
                            if (code1 == 1) {
                                main.SseAddress = Program.Decode("aHR0cDovL3d3dy5qb2luZnMuY29tLw==", false, 1234);
                                break;
                            }
                            main.SseAddress = Program.Decode("aHR0cDovL3d3dy5qb2luZnMuY29tLw==", false, 1234);
                            break;
                        }
                        // Answers with the sender's notes of non-zero kind.
                        case PacketType.NotesRequest: {
                            SendUserNotes(ep);
                            break;
                        }
                        case PacketType.HubNotesRequest: {
                            // Answers with the kind-zero notes.
                            SendHubNotes(ep);
                            break;
                        }
                        case PacketType.NotesRegister: {
                            // Adds the sender or refreshes it for 180 s; the expiry check in
                            // Update drops it after that unless it registers again.
                            if (NodeAlivePingClients.ContainsKey(ep) == false) {
                                NodeAlivePingClients.Add(ep, 0.0);
                            }
                            NodeAlivePingClients[ep] = main.ElapsedTime + 180.0;
                            break;
                        }
                        case PacketType.Notes: {
                            // Reads user blocks until a non-zero marker, and entry blocks within
                            // each user the same way. Entries of non-zero type are skipped by
                            // their length field, so entry types this reader does not know still
                            // pass without breaking the stream.
                            for (byte more = stream.ReadByte(); more == 0; more = stream.ReadByte()) {
                                Guid guid = new Guid(stream.ReadBytes(16));
                                String nickname = stream.ReadString();
                                String callsign = stream.ReadString();

                                for (byte entryMore = stream.ReadByte(); entryMore == 0; entryMore = stream.ReadByte()) {
                                    uint id = stream.ReadUInt32();
                                    ushort type = stream.ReadUInt16();
                                    // Read and discarded; senders write 15 here.
                                    stream.ReadUInt16();
                                    ushort length = stream.ReadUInt16();

                                    if (type == 0) {
                                        float age = stream.ReadSingle();
                                        ushort kind = stream.ReadUInt16();
                                        String text = stream.ReadString();
                                        main.notes.Add(ref guid, nickname, callsign, id, age, kind, text);
                                    } else {
                                        stream.ReadBytes(length);
                                    }
                                }
                            }
                            if (IsNotesEnabled()) {
                                main.notesRefresh = true;
                            }
                            break;
                        }
                        // Unknown packet types are ignored.
                        default: {
                            break;
                        }
                    }
                }
            } catch (Sim.PacketException ex) {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Results are cached, failures included as IPAddress.None, so a name is looked up once
        /// until Update clears the cache daily. The first address DNS returns is used, which may be
        /// IPv6, and lookup errors are logged.
        /// </summary>
        public Boolean ResolveHostName(string hostName, out IPAddress address) {
            if (hostNameDnsCache.ContainsKey(hostName)) {
                address = hostNameDnsCache[hostName];
                if (address.Equals(IPAddress.None)) return false;
                return true;
            }
            try {
                IPAddress[] x = Dns.GetHostAddresses(hostName);
                if (x.Length > 0) {
                    hostNameDnsCache[hostName] = x[0];
                    address = x[0];
                    return true;
                }

                hostNameDnsCache[hostName] = IPAddress.None;
                address = IPAddress.None;
                return false;
            } catch (Exception ex) {
                main.MonitorEvent(ex.Message);
                hostNameDnsCache[hostName] = IPAddress.None;
                address = IPAddress.None;
                return false;
            }
        }

        /// <summary>
        /// Index 0 is this machine and returns our nickname; other nodes return the user's
        /// nickname, then the node endpoint text, then an empty string.
        /// </summary>
        public String getHostNameByNode(ushort index) {
            if (index == 0) {
                return Settings.ReadString("Nickname", CALLSIGN_MAX);
            }
            if (users.ContainsKey(index) == true) {
                return users[index].nickname;
            }
            IPEndPoint ipEndPoint;
            if (clientNode.GetNodeEndPoint(index, out ipEndPoint)) {
                return ipEndPoint.ToString();
            }
            return "";
        }

        /// <summary>
        /// Index 0 gives our guid; an unknown node gives Guid.Empty.
        /// </summary>
        public Guid GetNodeGuid(ushort index) {
            if (index == 0) {
                return main.guid;
            }
            if (users.ContainsKey(index) == true) {
                return users[index].guid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Index 0 reads the setting; an unknown node gives the default of 40.
        /// </summary>
        public Int32 GetNodeActivityCircle(ushort index) {
            if (index == 0) {
                return Settings.ReadInt32("ActivityCircle", 40);
            }
            if (users.ContainsKey(index) == true) {
                return users[index].activityCircle;
            }
            return 40;
        }

        /// <summary>
        /// Counts controllers with an airport set, ourselves first, then users in dictionary order;
        /// icao and level come from the first one counted, otherwise empty and 2. Us plus two user
        /// controllers gives 3 with our airport and level.
        /// </summary>
        public Int32 GetAtcCount(out String icao, out int level) {
            Int32 total = 0;
            icao = "";
            level = 2;
            if (Settings.ReadInt32("Atc", 0) == 1 && Settings.ReadString("AtcAirport", 4).Length > 0) {
                if (total == 0) {
                    icao = Settings.ReadString("AtcAirport", 4).ToUpper();
                    level = Settings.ReadInt32("AtcLevel", 2);
                }
                total++;
            }
            foreach (NetUser ni in users.Values) {
                if (ni.atc == true && ni.atcAirport.Length > 0) {
                    if (total == 0) {
                        icao = ni.atcAirport.ToUpper();
                        level = ni.atcLevel;
                    }
                    total++;
                }
            }
            return total;
        }

        /// <summary>
        /// For index 0, icao is filled even when we are not a controller, and true is returned only
        /// with Atc on and an airport set. For users the stored airport and level are returned with
        /// their controller flag.
        /// </summary>
        public bool GetNodeAtc(ushort index, out String icao, out int level) {
            icao = "";
            level = 0;
            if (index == 0) {
                icao = Settings.ReadString("AtcAirport", 4).ToUpper();
                if (Settings.ReadInt32("Atc", 0) == 1 && icao.Length > 0) {
                    level = Settings.ReadInt32("AtcLevel", 2);
                    return true;
                }
                return false;
            }
            if (users.ContainsKey(index) == true) {
                icao = users[index].atcAirport;
                level = users[index].atcLevel;
                return users[index].atc;
            }
            return false;
        }

        /// <summary>
        /// Index 0 gives our version; an unknown node gives an empty string.
        /// </summary>
        public string GetNodeVersion(ushort index) {
            if (index == 0) {
                return main.appVersion;
            }
            if (users.ContainsKey(index) == true) {
                return users[index].appVersion;
            }
            return "";
        }

        public string GetNodeSimulator(ushort index) {
            if (index == 0) {
                return main.model.GetSimulatorName();
            }
            if (users.ContainsKey(index) == true) {
                return users[index].simulator;
            }
            return "";
        }

        /// <summary>
        /// Set by StartNotes and cleared by StopNotes.
        /// </summary>
        public bool IsNotesEnabled() {
            return notesEnabled;
        }

        /// <summary>
        /// Chooses relay hubs, which also registers with them, asks them for kind-zero notes,
        /// resets the note store through main.notes.Reset, then turns notes on.
        /// </summary>
        public void StartNotes() {
            SelectRelayHubs();
            if (relayHub1 != null) {
                SendHubNotesRequest(relayHub1.endPoint);
            }
            if (relayHub2 != null) {
                SendHubNotesRequest(relayHub2.endPoint);
            }
            main.notes.Reset(0, "");
            notesEnabled = true;
        }

        /// <summary>
        /// Clears the relays without telling them, so their registrations lapse after 180 s.
        /// </summary>
        public void StopNotes() {
            relayHub1 = null;
            relayHub2 = null;
            notesEnabled = false;
        }

        /// <summary>
        /// Picks up to two online hubs at random to relay notes.
        /// </summary>
        private void SelectRelayHubs() {
            // Only a non-hub picks relays; a hub keeps none and forwards kind-zero notes to hubs
            // itself. The scan starts at a random index and wraps, taking the first two online
            // hubs at RELAY_VERSION or later: with 5 hubs and a start of 3 the order is 3, 4, 0,
            // 1, 2. With no hubs the loop does not run, so the modulo never divides by zero.
            relayHub1 = null;
            relayHub2 = null;
            if (Settings.ReadInt32("Hub", 0) == 0) {
                int start = new Random().Next();
                for (int i = 0; i < hubs.Count; i++) {
                    int hubIndex = (start + i) % hubs.Count;
                    if (hubs[hubIndex].online && hubs[hubIndex].protocolVersion >= RELAY_VERSION) {
                        if (relayHub1 == null) {
                            relayHub1 = hubs[hubIndex];
                        } else if (relayHub2 == null) {
                            relayHub2 = hubs[hubIndex];
                        }
                    }
                }
            }
            // Registering again refreshes the 180 s registration with each chosen hub.
            if (relayHub1 != null) {
                SendNotesRegister(relayHub1.endPoint);
            }
            if (relayHub2 != null) {
                SendNotesRegister(relayHub2.endPoint);
            }
        }

        public void AutoJoinUpdated() {
        }

        /// <summary>
        /// Total number of users listed by all hubs.
        /// </summary>
        public int HubUserCount {
            // Sums the cached user lists, which the hub scan trims to unexpired entries; a user
            // listed by two hubs is counted twice.
            get {
                int total = 0;
                foreach (NetHub hub in hubs) {
                    total += hub.userList.Count;
                }
                return total;
            }
        }

        /// <summary>
        /// A user connected to the network.
        /// </summary>
        public class NetUser {
            /// <summary>
            /// Version of the last UserState from this user.
            /// </summary>
            public ushort protocolVersion;
            public bool hub;
            public bool atc;
            public string nickname = "";
            public Guid guid = Guid.Empty;
            public string atcAirport = "";
            /// <summary>
            /// Defaults match those used when settings are absent: level 2, frequency 22800,
            /// activity circle 40.
            /// </summary>
            public int atcLevel = 2;
            public int atcFrequency = 22800;
            public byte activityCircle = 40;
            public string appVersion = "";
            public string simulator = "";
        }

        /// <summary>
        /// An entry of a hub's user list.
        /// </summary>
        public class NetNodeState {
            /// <summary>
            /// main.ElapsedTime after which the hub scan removes the entry from a hub's list.
            /// </summary>
            public double expireTime;
            public Guid guid;
            public bool atc;
            public string callsign;
            public string nickname;
            public ushort frequency;
            public float latitude;
            public float longitude;
            public ushort altitude;
            public ushort speed;
            public string typerole;
            public string departure;
            public string destination;
            public ushort cruiseAltitude;
            public byte level;
            public byte activityCircle;
            public bool rules;
            public ushort heading;

            /// <summary>
            /// Used when reading user lists, where the fields are set one by one.
            /// </summary>
            public NetNodeState() {
            }

            /// <summary>
            /// Narrows values for the wire: altitude is clamped to 0–20000 before the ushort cast
            /// (25000 becomes 20000, -50 becomes 0), speed is the horizontal size of velocity in
            /// knots, 0 when there is no velocity, and heading goes from radians to whole degrees,
            /// so π/2 gives 90. Frequency, cruise altitude, level and activity circle are cast
            /// without clamping.
            /// </summary>
            public NetNodeState(Guid guid, bool atc, string callsign, string nickname, int frequency, double latitude, double longitude, double altitude, Sim.Velocity velocity, string typerole, string departure, string destination, int cruiseAltitude, int level, int activityCircle, bool rules, float heading) {
                this.guid = guid;
                this.atc = atc;
                this.callsign = callsign;
                this.nickname = nickname;
                this.frequency = (ushort)frequency;
                this.latitude = (float)latitude;
                this.longitude = (float)longitude;
                this.altitude = (ushort)Math.Max(0.0, Math.Min(20000.0, altitude));
                speed = 0;
                if (velocity != null) {
                    // Only x and z count: x=3 and z=4 m/s give 5 m/s, about 9.7 knots, stored as
                    // 9.
                    speed = (ushort)(Math.Sqrt((double)(velocity.x * velocity.x + velocity.z * velocity.z)) * MPS_TO_KNOTS);
                }
                this.typerole = typerole;
                this.departure = departure;
                this.destination = destination;
                this.cruiseAltitude = (ushort)cruiseAltitude;
                this.level = (byte)level;
                this.activityCircle = (byte)activityCircle;
                this.rules = rules;
                this.heading = (ushort)(heading * RAD_TO_DEG);
            }
        }

        /// <summary>
        /// A known hub.
        /// </summary>
        public class NetHub {
            /// <summary>
            /// Set by each HubStatus and saved to disk; hubs unseen for more than 14 days are
            /// dropped in the status round.
            /// </summary>
            public DateTime lastSeen;
            /// <summary>
            /// Packet version of the last HubStatus; zero for hubs loaded from disk until they
            /// reply, so they cannot become relays before that.
            /// </summary>
            public ushort protocolVersion;
            public bool online;
            public double onlineExpire;
            public ushort users;
            public ushort atcCount;
            public ushort planes;
            public ushort helicopters;
            public ushort boats;
            public ushort vehicles;
            /// <summary>
            /// Working value for JoinBest, reset at each call.
            /// </summary>
            public double score;
            /// <summary>
            /// Address zero with DEFAULT_PORT until an address is resolved.
            /// </summary>
            public IPEndPoint endPoint = new IPEndPoint((Int64)0, DEFAULT_PORT);
            public string address = "";
            public ushort port = DEFAULT_PORT;
            public Guid guid = Guid.Empty;
            public string version = "0.0.0";
            public string name = "";
            public string about = "";
            public string voip = "";
            public string eventString = "";
            public string icao = "";
            public int activityCircle = 40;
            public string atcAirport = "";
            public int atcLevel = 2;
            /// <summary>
            /// Users reported by this hub, merged by guid from UserList packets and expired by the
            /// hub scan.
            /// </summary>
            public List<NetNodeState> userList = new List<NetNodeState>();
        }

        /// <summary>
        /// Values go on the wire as Int16 right after the version, so every peer must use the same
        /// numbers; existing values cannot be renumbered or reused.
        /// </summary>
        private enum PacketType : int {
            ObjectPosition = 0,
            AircraftPosition = 1,
            AircraftState = 2,
            ObjectState = 3,
            AircraftInfo = 4,
            IntegerVariables = 5,
            FloatVariables = 6,
            StringVariables = 7,
            ExtraVariables = 8,
            ArrayVariables = 9,
            WeatherRequest = 10,
            Weather = 11,
            NodeWeather = 12,
            UserState = 13,
            HubStatusRequest = 14,
            HubStatus = 15,
            HubList = 16,
            RemoveObject = 17,
            UserListRequest = 18,
            UserList = 19,
            Register = 20,
            ObjectControl = 21,
            Key = 22,
            KeyResponse = 23,
            NotesRequest = 24,
            HubNotesRequest = 25,
            NotesRegister = 26,
            Reserved = 27,
            Notes = 28,
        }
    }
}
