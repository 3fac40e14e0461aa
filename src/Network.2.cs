/*
 * Runs the peer-to-peer session on top of LocalNode. The constructor opens the socket, wires
 * LocalNode callbacks and starts web downloads; their completion handlers store results under
 * main.peekSync, and the repeatedly called task() consumes them. task() also acts on flags set by
 * the Schedule* methods and fires timers kept as absolute main.ElapsedTime deadlines for status
 * broadcasts, hub polling, user lists and note subscriptions. Each outgoing message is written
 * into the writer from localNode.PrepareMessage as PROTOCOL_VERSION, then a MessageId, then fields
 * that Network_ReceiveNotify reads back in the same order. Known hubs persist in a versioned
 * binary file that is loaded at construction and rewritten when hubsListDirty is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace JoinFS
{
    public class Network
    {
        /// <summary>
        /// Joined to main.storagePath with a backslash by both saveHubsList and loadHubsList.
        /// </summary>
        const string HUBS_FILENAME = "hubs.dat";
        /// <summary>
        /// Written as the first ushort of the hubs file. On load, a node ip field is read only when
        /// the stored version is at least 10003, and a node index only when it is at least 10002.
        /// Older files instead rebuild the node from the address string through GetEndPoint.
        /// </summary>
        const ushort HUBS_VERSION = 10003;

        /// <summary>
        /// Maximum lengths passed to Settings.ReadString when reading the matching settings, so
        /// each string written into a message is capped at these sizes.
        /// </summary>
        public const int MAX_ADDRESS_LENGTH = 40;
        public const int MAX_NICKNAME_LENGTH = 20;
        public const int MAX_CALLSIGN_LENGTH = 12;
        public const int MAX_HUB_NAME_LENGTH = 25;
        public const int MAX_HUB_ABOUT_LENGTH = 40;
        public const int MAX_HUB_VOIP_LENGTH = 40;
        public const int MAX_HUB_EVENT_LENGTH = 30;
        /// <summary>
        /// Used when an address string carries no port, when the LocalPortEnabled setting is not 1,
        /// and as the reset value for routePort.
        /// </summary>
        public const ushort DEFAULT_PORT = 6112;
        /// <summary>
        /// SendHubList splits its hubs into messages of this size. For example, 60 eligible hubs go
        /// out as three messages holding 25, 25 and 10 entries.
        /// </summary>
        public const int HUBS_PER_MESSAGE = 25;
        /// <summary>
        /// SendUserList splits users into messages of this size. For example, 23 users go out as
        /// 10, 10 and 3.
        /// </summary>
        public const int USERS_PER_MESSAGE = 10;
        /// <summary>
        /// Compared with TimeSpan.Days, which counts whole days. A hub last seen 14 days and 23
        /// hours ago is kept; it is dropped once 15 whole days have passed.
        /// </summary>
        public const int HUB_MAX_AGE = 14;                             /* days */

        /// <summary>
        /// Written as a short at the start of every message. The receiver ignores any message whose
        /// version is below 10014 and uses the version to decide whether optional fields are
        /// present.
        /// </summary>
        const short PROTOCOL_VERSION = 21000;
        /// <summary>
        /// A StatusReply sets a hub's or address book entry's expiry to now plus this value. Expiry
        /// is only checked on the hub broadcast pass, so a hub can stay marked online up to
        /// HUB_BROADCAST_INTERVAL past its deadline.
        /// </summary>
        const double HUB_EXPIRY = 300;                                 /* seconds */
        /// <summary>
        /// Every interval below is added to main.ElapsedTime to form a countdown field's next
        /// deadline; task runs the matching work once ElapsedTime exceeds that deadline.
        /// </summary>
        const double POSITION_INTERVAL = 5;                            /* seconds */
        const double INSTANCE_INTERVAL = 60;                           /* seconds */
        /// <summary>
        /// Users in a hub's userList are dropped once this long passes without a UserList refresh.
        /// Hubs are polled one per HUBS_INTERVAL in rotation, so with 30 hubs each one is asked
        /// every 30 s, well inside this limit.
        /// </summary>
        const double USER_EXPIRY = 120;                                /* seconds */
        const double USERS_INTERVAL = 10;                              /* seconds */
        const double HUBS_INTERVAL = 1;                                /* seconds */
        const double SUBSCRIBERS_INTERVAL = 10;                        /* seconds */
        const double NOTE_HUBS_INTERVAL = 120;                         /* seconds */
        /// <summary>
        /// An endpoint that sent NotesSubscribe is dropped after this long. Subscribers renew well
        /// inside it through SelectNoteHubs, which runs every NOTE_HUBS_INTERVAL while notes are
        /// open.
        /// </summary>
        const double SUBSCRIBER_EXPIRY = 180;                          /* seconds */
        const double REFRESH_INTERVAL = 60;                            /* seconds */
        const double HUB_BROADCAST_INTERVAL = 120;                     /* seconds */
        /// <summary>
        /// Simulator positions and headings are in radians, while User fields, airport coordinates
        /// and the wire user list are in degrees.
        /// </summary>
        const double RAD_TO_DEG = 57.29577951308232;
        const double DEG_TO_RAD = 0.017453292519943295;
        /// <summary>
        /// Converts metres per second to knots. For example, 51.44 m/s becomes about 100 knots.
        /// </summary>
        const double MPS_TO_KNOTS = 1.9438444925;

        /// <summary>
        /// The constructor sets most countdowns, but instanceCountdown and hubBroadcastCountdown
        /// start at 0. Those two therefore fire on the first task() call.
        /// </summary>
        double positionCountdown;
        double instanceCountdown;
        double usersCountdown;
        double hubsCountdown;
        double subscribersCountdown;
        double noteHubsCountdown;
        double refreshCountdown;
        double hubBroadcastCountdown;
        /// <summary>
        /// Set whenever a hub is added, removed or has a persisted field changed. task() saves the
        /// file once and clears the flag, so several changes in one pass cause a single write.
        /// </summary>
        bool hubsListDirty;
        /// <summary>
        /// Join sets this to 3. Each newly established node consumes one while notes are open, so
        /// at most three peers are asked for their notes after each join.
        /// </summary>
        int notesRequests;
        Main main;
        public LocalNode localNode;
        /// <summary>
        /// Resolved from the second line of the downloaded vvv text. It receives one Announce when
        /// set and an Instance message every INSTANCE_INTERVAL after that.
        /// </summary>
        IPEndPoint vvvEndPoint;
        /// <summary>
        /// Each download result field below is null while nothing is pending. A completion handler
        /// fills it on the WebClient's thread under main.peekSync, and task() consumes it and sets
        /// it back to null. Each paired retry flag allows exactly one second attempt.
        /// </summary>
        string[] seedHubs;
        bool seedHubsRetry;
        string myIp;
        bool myIpRetry;
        string[] vvvLines;
        bool vvvRetry;
        string[] validClients;
        bool sidsRetry;
        string[] bannedIpAddresses;
        bool banlistRetry;
        /// <summary>
        /// Counts hub broadcast passes. Its low two bits gate the hub list request, so the list is
        /// asked for on every fourth pass.
        /// </summary>
        int hubStatusCount;
        /// <summary>
        /// Rotating index into hubs, advanced once per HUBS_INTERVAL so that one hub at a time is
        /// polled for its user list.
        /// </summary>
        int hubPollIndex;
        public bool autoJoin;
        /// <summary>
        /// The volatile flags and the joinEndPoint slot are set by Schedule* calls, which may come
        /// from other threads, and are acted on and cleared inside task().
        /// </summary>
        volatile bool joinBestHubPending;
        /// <summary>
        /// Single-slot queue filled by ScheduleRouteToHub. A new request is ignored while the slot
        /// holds a valid node, and task() frees the slot after routing.
        /// </summary>
        LocalNode.NodeId routeNode;
        /// <summary>
        /// The node id of the hub last joined, compared by JoinBestHub to avoid rejoining the same
        /// hub.
        /// </summary>
        public LocalNode.NodeId joinedHubNode;
        volatile IPEndPoint joinEndPoint;
        volatile bool createGlobalPending;
        volatile bool leavePending;
        volatile bool createPending;
        /// <summary>
        /// Single-slot queue filled by ScheduleNodeStatus and drained by task().
        /// </summary>
        LocalNode.NodeId statusNode;
        DateTime dnsFlushTime;
        /// <summary>
        /// Each of these three fields holds the peer that currently has flight, engine or systems
        /// control of the shared cockpit. SendNodeStatus reports the matching bits to peers, and
        /// incoming control messages for the local aircraft are applied only from the holder.
        /// Network_ConnectComplete resets all three.
        /// </summary>
        public LocalNode.NodeId flightControlNode;
        public LocalNode.NodeId engineControlNode;
        public LocalNode.NodeId systemsControlNode;
        /// <summary>
        /// Up to two hubs used to fetch and publish hub notes. SelectNoteHubs or a StatusReply
        /// fills them, and CloseNotes clears them.
        /// </summary>
        Hub primaryHub;
        Hub secondaryHub;
        bool notesOpen;

        /// <summary>
        /// Accepts the download only when it is non-empty and does not start with '&lt;', which
        /// rejects an HTML page. Otherwise it retries once, and after a second failure it stores a
        /// non-null array so task() still runs its consuming block and disposes the client. The
        /// same pattern is used by the other completion handlers.
        /// </summary>
        private void SeedHubs_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Holds main.peekSync while writing the shared result field read by task().
            lock (main.peekSync)
            {
                if (!e.Cancelled && e.Error == null && e.Result != null && e.Result.Length > 0 && e.Result[0] != '<')
                {
                    seedHubs = e.Result.Split('\n');
                }
                else
                {
                    if (!seedHubsRetry)
                    {
                        // The retry starts a new request from this handler and returns early,
                        // leaving seedHubs null so task() keeps waiting for the second result.
                        seedhubsWebClient.DownloadStringAsync(new Uri(Program.MiddleString("/N]8u0|0QM7C0" + "H3~0<`47l0" + "I0`0OJ{0H0" + "J>u<z/000" + "0000000" + "00000000R0" + "00000H01~0" + "^a1;0~0!}0" + "a0}60y}0ï¿½P000Q00~270<0};_c37l0?", false, 1234)));
                        seedHubsRetry = true;
                        return;
                    }
                    seedHubs = new[] { "" };
                }
            }
        }

        /// <summary>
        /// On success, stores the trimmed address both in the MyIp setting and in myIp for task()
        /// to apply. If the retry also fails, it falls back to the address saved by an earlier run.
        /// </summary>
        private void MyIp_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            lock (main.peekSync)
            {
                if (!e.Cancelled && e.Error == null && e.Result != null && e.Result.Length > 0 && e.Result[0] != '<')
                {
                    // Only trailing newlines are trimmed before the text is saved and later parsed
                    // by IPAddress.TryParse.
                    string ip = e.Result.TrimEnd('\n');
                    Settings.WriteString("MyIp", ip);
                    myIp = ip;
                }
                else
                {
                    if (!myIpRetry)
                    {
                        // The retry asks a different public address echo service than the
                        // constructor's first request.
                        myipWebClient.DownloadStringAsync(new Uri("http://ipv4.myexternalip.com/raw"));
                        myIpRetry = true;
                        return;
                    }
                    // A non-null value here still lets task() apply the address and dispose the
                    // client, even if the stored setting is empty.
                    myIp = Settings.ReadString("MyIp", MAX_ADDRESS_LENGTH);
                }
            }
        }

        /// <summary>
        /// Stores the downloaded text split into lines. task() uses only the line at index 1 as an
        /// address.
        /// </summary>
        private void Vvv_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            lock (main.peekSync)
            {
                if (!e.Cancelled && e.Error == null && e.Result != null && e.Result.Length > 0 && e.Result[0] != '<')
                {
                    vvvLines = e.Result.Split('\n');
                }
                else
                {
                    if (!vvvRetry)
                    {
                        vvvWebClient.DownloadStringAsync(new Uri(Program.MiddleString("/N]8u0|0QM7C0" + "H3~0<`47l0" + "I0`0OJ{0H0" + "J>u<z/000" + "0000000" + "00000000R0" + "00000H01~0" + "^a1;0~0!}0" + "a0}60y}0ï¿½P000Q00~270<0};_c37l0?", false, 1234)));
                        vvvRetry = true;
                        return;
                    }
                    vvvLines = new[] { "" };
                }
            }
        }

        /// <summary>
        /// The downloaded lines are hexadecimal values that task() compares against a value
        /// computed from main.instanceLow and main.instanceHigh.
        /// </summary>
        private void Sids_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            lock (main.peekSync)
            {
                if (!e.Cancelled && e.Error == null && e.Result != null && e.Result.Length > 0 && e.Result[0] != '<')
                {
                    validClients = e.Result.Split('\n');
                }
                else
                {
                    if (!sidsRetry)
                    {
                        sidsWebClient.DownloadStringAsync(new Uri(Program.MiddleString("/N]8u0|0QM7C0" + "H3~0<`47l0" + "I0`0OJ{0H0" + "J>u<z/000" + "0000000" + "00000000R0" + "00000H01~0" + "^a1;0~0!}0" + "a0}60y}0ï¿½P000Q00~270<0};_c37l0?", false, 1234)));
                        sidsRetry = true;
                        return;
                    }
                    validClients = new[] { "" };
                }
            }
        }

        /// <summary>
        /// Each downloaded line is later passed unchanged to localNode.Ban by task().
        /// </summary>
        private void Banlist_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            lock (main.peekSync)
            {
                if (!e.Cancelled && e.Error == null && e.Result != null && e.Result.Length > 0 && e.Result[0] != '<')
                {
                    bannedIpAddresses = e.Result.Split('\n');
                }
                else
                {
                    if (!banlistRetry)
                    {
                        banlistWebClient.DownloadStringAsync(new Uri(Program.MiddleString("/N]8u0|0QM7C0" + "H3~0<`47l0" + "I0`0OJ{0H0" + "J>u<z/000" + "0000000" + "00000000R0" + "00000H01~0" + "^a1;0~0!}0" + "a0}60y}0ï¿½P000Q00~270<0};_c37l0?", false, 1234)));
                        banlistRetry = true;
                        return;
                    }
                    bannedIpAddresses = new[] { "" };
                }
            }
        }

        /// <summary>
        /// Each client serves a single download plus at most one retry. task() disposes it and sets
        /// the field to null once its result has been consumed.
        /// </summary>
        WebClient seedhubsWebClient = new WebClient();
        WebClient myipWebClient = new WebClient();
        WebClient vvvWebClient = new WebClient();
        WebClient sidsWebClient = new WebClient();
        WebClient banlistWebClient = new WebClient();
        /// <summary>
        /// Port paired with routeNode in the single-slot route queue. It is reset to DEFAULT_PORT
        /// after each use.
        /// </summary>
        ushort routePort = DEFAULT_PORT;
        public ushort hubPort = DEFAULT_PORT;
        /// <summary>
        /// Maps a host name to its resolved address. IPAddress.None records a failed lookup, so a
        /// failing name is not looked up again until the daily flush in task().
        /// </summary>
        Dictionary<string, IPAddress> dnsCache = new Dictionary<string, IPAddress>();
        /// <summary>
        /// Per-peer state keyed by node id. It is added on NodeJoin, filled by NodeStatus messages
        /// and removed on NodeLeave; the GetNode* methods read from it.
        /// </summary>
        public Dictionary<LocalNode.NodeId, Connection> connections = new Dictionary<LocalNode.NodeId, Connection>();
        /// <summary>
        /// Rebuilt every USERS_INTERVAL while this instance runs as a hub. It is served by
        /// SendUserList, and its count is reported in StatusReply.
        /// </summary>
        public readonly List<User> users = new List<User>();
        public List<Hub> hubs = new List<Hub>();
        /// <summary>
        /// Scratch list shared by the broadcast pass, saveHubsList and SendHubList. Each clears it
        /// when done, so none of them may run while another is still using it.
        /// </summary>
        public List<Hub> tempHubs = new List<Hub>();
        /// <summary>
        /// Nodes sent a status request but not yet confirmed as hubs, with the port to reach them.
        /// The broadcast pass probes them again until a hub StatusReply removes them.
        /// </summary>
        Dictionary<LocalNode.NodeId, ushort> routeNodes = new Dictionary<LocalNode.NodeId, ushort>();
        /// <summary>
        /// Maps a subscriber endpoint to the ElapsedTime at which its subscription lapses.
        /// </summary>
        Dictionary<IPEndPoint, double> noteSubscribers = new Dictionary<IPEndPoint, double>();
        /// <summary>
        /// Collects expired keys so they can be removed after the dictionary has been enumerated;
        /// removing during foreach would throw.
        /// </summary>
        List<IPEndPoint> expiredSubscribers = new List<IPEndPoint>();

        public Network(Main main)
        {
            // The LocalPort setting is used only when LocalPortEnabled is 1; any other value falls
            // back to DEFAULT_PORT.
            int port = Settings.ReadInt32("LocalPortEnabled", 0) == 1 ? Settings.ReadInt32("LocalPort", DEFAULT_PORT) : DEFAULT_PORT;
            this.main = main;
            localNode = new LocalNode();
            // The node is opened before its callbacks are assigned on the following lines.
            localNode.Open(port);
            localNode.connectComplete = new LocalNode.ConnectCompleteDelegate(Network_ConnectComplete);
            localNode.nodeJoin = new LocalNode.NodeJoinDelegate(Network_NodeJoin);
            localNode.nodeEstablished = new LocalNode.NodeEstablishedDelegate(Network_NodeEstablished);
            localNode.nodeLeave = new LocalNode.NodeLeaveDelegate(Network_NodeLeave);
            localNode.nodeError = new LocalNode.NodeErrorDelegate(main.MonitorEvent);
            localNode.receiveNotify = new LocalNode.ReceiveNotifyDelegate(Network_ReceiveNotify);
            IPAddress ip;
            // Applies the address saved by an earlier run right away. task() replaces it if the
            // fresh download succeeds.
            if (IPAddress.TryParse(Settings.ReadString("MyIp", MAX_ADDRESS_LENGTH), out ip))
                localNode.InternetAddress = ip;
            // Deadlines are absolute ElapsedTime values. For example, at ElapsedTime 100 the first
            // position status is due after 105.
            positionCountdown = main.ElapsedTime + POSITION_INTERVAL;
            usersCountdown = main.ElapsedTime + USERS_INTERVAL;
            hubsCountdown = main.ElapsedTime + HUBS_INTERVAL;
            subscribersCountdown = main.ElapsedTime + SUBSCRIBERS_INTERVAL;
            noteHubsCountdown = main.ElapsedTime + NOTE_HUBS_INTERVAL;
            refreshCountdown = main.ElapsedTime + REFRESH_INTERVAL;
            dnsFlushTime = DateTime.Now.AddDays(1);
            // Loads the saved hubs before the seed download starts. RouteToHub therefore skips
            // seed addresses whose ip already belongs to a loaded hub.
            loadHubsList();
            // A failure to start either download is only logged, so the constructor still
            // completes with the node open.
            try
            {
                myipWebClient.DownloadStringCompleted += MyIp_DownloadStringCompleted;
                myipWebClient.DownloadStringAsync(new Uri("http://ipv4.icanhazip.com/"));

                seedhubsWebClient.DownloadStringCompleted += SeedHubs_DownloadStringCompleted;
                seedhubsWebClient.DownloadStringAsync(new Uri(Program.MiddleString("/N]8u0|0QM7C0" + "H3~0<`47l0" + "I0`0OJ{0H0" + "J>u<z/000" + "0000000" + "00000000R0" + "00000H01~0" + "^a1;0~0!}0" + "a0}60y}0ï¿½P000Q00~270<0};_c37l0?", false, 1234)));
            }
            catch (Exception ex)
            {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Drives the session once per call. It first acts on scheduled requests, then pumps
        /// localNode.task, then consumes finished downloads, then runs each timer whose deadline
        /// has passed. Every scheduled flag or slot is cleared after its action, so each request is
        /// handled once.
        /// </summary>
        public void task()
        {
            // Routes the queued node, then frees the slot so the next ScheduleRouteToHub call is
            // accepted.
            if (routeNode.IsValid())
            {
                RouteToHub(routeNode, routePort);
                routeNode = default(LocalNode.NodeId);
                routePort = DEFAULT_PORT;
            }
            if (leavePending)
            {
                Leave();
                leavePending = false;
            }
            // Create, join and global create wait for an open node. While it is closed their flags
            // stay set and are retried on the next call.
            if (localNode.isOpen && createPending)
            {
                Create(false);
                createPending = false;
            }
            if (localNode.isOpen && joinEndPoint != null)
            {
                Join(joinEndPoint);
                joinEndPoint = null;
            }
            // After creating a global network, joins every known hub that reported itself as
            // global.
            if (localNode.isOpen && createGlobalPending)
            {
                Create(true);
                foreach (Hub hub in hubs)
                {
                    if (hub.isGlobal)
                    {
                        localNode.Join(hub.endPoint);
                    }
                }
                createGlobalPending = false;
            }
            if (localNode.isOpen && joinBestHubPending)
            {
                JoinBestHub();
                joinBestHubPending = false;
            }
            if (statusNode.IsValid())
            {
                SendNodeStatus(statusNode);
                statusNode = default(LocalNode.NodeId);
            }
            // Pumps the underlying node, which may invoke the receive and node callbacks on this
            // thread.
            localNode.task();
            // The address is applied once. The field is then cleared and the client disposed, so
            // this block runs a single time.
            if (myIp != null)
            {
                IPAddress ip;
                if (IPAddress.TryParse(myIp, out ip))
                    localNode.InternetAddress = ip;
                myIp = null;
                myipWebClient.Dispose();
                myipWebClient = null;
            }
            // Each seed line has a trailing '\r' removed, is resolved with the default port, and
            // is routed as a node with index 0. Lines that fail to resolve are skipped.
            if (seedHubs != null)
            {
                if (seedHubs.Length > 0)
                {
                    foreach (string seedHub in seedHubs)
                    {
                        IPEndPoint endPoint;
                        if (GetEndPoint(seedHub.TrimEnd('\r'), DEFAULT_PORT, out endPoint))
                        {
                            RouteToHub(new LocalNode.NodeId(endPoint.Address, 0), (ushort)endPoint.Port);
                        }
                    }
                }
                seedHubs = null;
                seedhubsWebClient.Dispose();
                seedhubsWebClient = null;
            }
            // After every line has gone to localNode.Ban, the result and its client are released.
            if (bannedIpAddresses != null)
            {
                if (bannedIpAddresses.Length > 0)
                {
                    foreach (string bannedIp in bannedIpAddresses)
                    {
                        localNode.Ban(bannedIp);
                    }
                }
                bannedIpAddresses = null;
                banlistWebClient.Dispose();
                banlistWebClient = null;
            }
            // Only the second line is used. If it resolves, an Announce is sent at once and the
            // endpoint is kept for Instance messages; otherwise vvvEndPoint is cleared.
            if (vvvLines != null)
            {
                if (vvvLines.Length > 1)
                {
                    if (GetEndPoint(vvvLines[1], DEFAULT_PORT, out vvvEndPoint))
                    {
                        SendAnnounce(vvvEndPoint);
                    }
                    else
                    {
                        vvvEndPoint = null;
                    }
                }
                vvvLines = null;
                vvvWebClient.Dispose();
                vvvWebClient = null;
            }
            // The client is disposed as soon as the list arrives, but the check itself waits until
            // main.instanceLow or main.instanceHigh is nonzero. Until then validClients stays set
            // and this block is entered again on every call.
            if (validClients != null)
            {
                if (sidsWebClient != null)
                {
                    sidsWebClient.Dispose();
                    sidsWebClient = null;
                }
                if (main.instanceLow != 0 || main.instanceHigh != 0)
                {
                    // An empty first line skips the check; a download that failed twice stores
                    // exactly that.
                    if (validClients.Length > 0 && validClients[0].Length > 0)
                    {
                        // Each line is parsed as hexadecimal and compared with the value
                        // Native.ESI returns for the instance pair. A single match sets valid, and
                        // lines that fail to parse are skipped.
                        uint sid = Native.ESI(main.instanceLow, main.instanceHigh);
                        bool valid = false;
                        foreach (string sids in validClients)
                        {
                            uint check;
                            if (uint.TryParse(sids, System.Globalization.NumberStyles.HexNumber, null, out check) && check == sid)
                            {
                                valid = true;
                                break;
                            }
                        }
                        // Without a match, the key1 and key2 settings are zeroed, Native.NA(0) is
                        // called and main.editionName is replaced.
                        if (!valid)
                        {
                            Settings.WriteInt32("key1", 0);
                            Settings.WriteInt32("key2", 0);
                            Native.NA(0);
                            main.editionName = Program.MiddleString("/N]8u0|0QM7C0" + "H3~0<`47l0" + "I0`0OJ{0H0" + "J>u<z/000" + "0000000" + "00000000R0" + "00000H01~0" + "^a1;0~0!}0" + "a0}60y}0ï¿½P000Q00~270<0};_c37l0?", false, 1234);
                        }
                    }
                    validClients = null;
                }
            }
            // Every POSITION_INTERVAL while connected, sends the node status message to each node
            // from localNode.GetNodeList(). An exception stops the loop for this pass and is
            // logged.
            if (main.ElapsedTime > positionCountdown)
            {
                positionCountdown = main.ElapsedTime + POSITION_INTERVAL;
                if (localNode.Connected)
                {
                    try
                    {
                        foreach (LocalNode.NodeId node in localNode.GetNodeList())
                        {
                            SendNodeStatus(node);
                        }
                    }
                    catch (Exception ex)
                    {
                        main.MonitorEvent("Failed to write position/velocity message: " + ex.Message);
                    }
                }
            }
            // Sends an Instance message to vvvEndPoint every INSTANCE_INTERVAL, but only once that
            // endpoint has been resolved.
            if (main.ElapsedTime > instanceCountdown)
            {
                instanceCountdown = main.ElapsedTime + INSTANCE_INTERVAL;
                if (vvvEndPoint != null)
                {
                    SendInstance(vvvEndPoint);
                }
            }
            // Runs every HUB_BROADCAST_INTERVAL while the node is open. It probes address book
            // entries, known hubs and pending route nodes, and it ages out hubs.
            if (localNode.isOpen && main.ElapsedTime > hubBroadcastCountdown)
            {
                // The hub list is requested only when this instance is a hub or unconnected, and
                // only when hubStatusCount modulo 4 is 0. Counts 0, 4 and 8 qualify, which is once
                // every 480 s. The request is prepared once here, ahead of the Send calls in the
                // loops below.
                PrepareStatusRequest((Settings.ReadInt32("Hub", 0) == 1 || !localNode.Connected) && (hubStatusCount & 3) == 0);
                hubStatusCount++;
                foreach (AddressBook.Entry entry in main.addressBook.entries)
                {
                    // An entry already online reuses its stored endpoint; any other entry is
                    // resolved again into entry.endPoint. Addresses that belong to a known hub are
                    // skipped because the hub loop sends to them.
                    if (entry.online || GetEndPoint(entry.address, DEFAULT_PORT, out entry.endPoint))
                    {
                        if (hubs.Find(h => h.endPoint.Address.Equals(entry.endPoint.Address)) == null)
                        {
                            localNode.Send(entry.endPoint);
                        }
                    }
                    // An entry that has had no StatusReply since its expiry is marked offline but
                    // kept in the book.
                    if (main.ElapsedTime > entry.expiresAt)
                    {
                        entry.online = false;
                    }
                }
                // Sends the request to each hub with a valid node. It also collects hubs older
                // than HUB_MAX_AGE for removal and marks expired hubs offline; if one of the note
                // hubs expires, the note hubs are chosen again.
                foreach (Hub hub in hubs)
                {
                    if (hub.node.IsValid())
                    {
                        localNode.Send(hub.endPoint);
                    }
                    if ((DateTime.Now - hub.timestamp).Days > HUB_MAX_AGE)
                    {
                        tempHubs.Add(hub);
                    }
                    if (main.ElapsedTime > hub.expiresAt)
                    {
                        hub.online = false;
                        if (hub == primaryHub || hub == secondaryHub)
                        {
                            SelectNoteHubs();
                        }
                    }
                }
                // Removal happens after the loop because removing from hubs inside its own foreach
                // would throw.
                foreach (Hub hub in tempHubs)
                {
                    hubs.Remove(hub);
                    hubsListDirty = true;
                }
                tempHubs.Clear();
                // Pending route nodes are probed again every pass until a hub StatusReply removes
                // them.
                foreach (KeyValuePair<LocalNode.NodeId, ushort> route in routeNodes)
                {
                    localNode.Send(localNode.GetEndPoint(route.Key, route.Value));
                }
                hubBroadcastCountdown = main.ElapsedTime + HUB_BROADCAST_INTERVAL;
            }
            // At most one file write per task() call, however many hub changes happened.
            if (hubsListDirty)
            {
                saveHubsList();
                hubsListDirty = false;
            }
            // Clears the DNS cache at most once a day so that both cached failures and stale
            // addresses get resolved again.
            if (DateTime.Now > dnsFlushTime)
            {
                dnsCache.Clear();
                dnsFlushTime = DateTime.Now.AddDays(1);
            }
            // In hub mode, rebuilds users every USERS_INTERVAL: first the local entry, then one
            // entry per connected peer.
            if (main.ElapsedTime > usersCountdown)
            {
                usersCountdown = main.ElapsedTime + USERS_INTERVAL;
                if (Settings.ReadInt32("Hub", 0) == 1)
                {
                    users.Clear();
                    Sim.Aircraft aircraft = main.sim.userAircraft;
                    string nickname = Settings.ReadString("Nickname", MAX_NICKNAME_LENGTH);
                    string atcAirport = Settings.ReadString("AtcAirport");

                    // When ATC is enabled with an airport the local entry is the ATC position. If
                    // that airport is missing from main.airports no local entry is added at all,
                    // because the aircraft branch is an else-if.
                    if (Settings.ReadInt32("Atc", 0) == 1 && atcAirport.Length > 0)
                    {
                        if (main.airports.ContainsKey(atcAirport))
                        {
                            // Airport coordinates are already in degrees and are clamped to valid
                            // latitude and longitude ranges. Aircraft positions below are in
                            // radians and converted instead.
                            double latitude = Math.Min(90.0, Math.Max(-90.0, main.airports[atcAirport].latitude));
                            double longitude = Math.Min(180.0, Math.Max(-180.0, main.airports[atcAirport].longitude));
                            int atcLevel = Settings.ReadInt32("AtcLevel", 2);
                            // An ATC entry has altitude 0 and a null velocity, which gives speed
                            // 0. Its frequency comes from settings with a default of 22800.
                            users.Add(new User(main.guid, true, Sim.AtcCallsign(atcAirport, atcLevel), nickname, Settings.ReadInt32("AtcFrequency", 22800), latitude, longitude, 0, null, "", atcAirport, "", 0, atcLevel, Settings.ReadInt32("ActivityCircle", 40), true, 0));
                        }
                    }
                    else if (aircraft != null && aircraft.position != null)
                    {
                        users.Add(new User(main.guid, false, aircraft.callsign, nickname, 0, aircraft.position.latitude * RAD_TO_DEG, aircraft.position.longitude * RAD_TO_DEG, aircraft.position.altitude, aircraft.velocity, aircraft.title, aircraft.flightPlan.origin, aircraft.flightPlan.destination, aircraft.flightPlan.cruise, 0, 0, aircraft.flightPlan.ifr != 0, aircraft.position.heading));
                    }

                    foreach (KeyValuePair<LocalNode.NodeId, Connection> remote in connections)
                    {
                        // Finds the user aircraft owned by this peer among the simulator objects.
                        // The result is null when the peer has none.
                        aircraft = main.sim.objectList.Find(o => o.ownerNode == remote.Key && o is Sim.Aircraft && (o as Sim.Aircraft).isUser) as Sim.Aircraft;
                        // A peer's ATC role takes precedence over its aircraft, as for the local
                        // entry, and an unknown ATC airport again yields no entry.
                        if (remote.Value.atcActive && remote.Value.atcAirport.Length > 0)
                        {
                            if (main.airports.ContainsKey(remote.Value.atcAirport))
                            {
                                double latitude = Math.Min(90.0, Math.Max(-90.0, main.airports[remote.Value.atcAirport].latitude));
                                double longitude = Math.Min(180.0, Math.Max(-180.0, main.airports[remote.Value.atcAirport].longitude));
                                users.Add(new User(remote.Value.guid, true, Sim.AtcCallsign(remote.Value.atcAirport, remote.Value.atcLevel), remote.Value.nickname, remote.Value.atcFrequency, latitude, longitude, 0, null, "", remote.Value.atcAirport, "", 0, remote.Value.atcLevel, remote.Value.activityCircle, true, 0));
                            }
                        }
                        else if (aircraft != null && aircraft.position != null)
                        {
                            // When the aircraft is flagged for it, the remote flight plan supplies
                            // origin, destination, cruise and IFR instead of the local flight
                            // plan.
                            if (aircraft.useRemoteFlightPlan)
                                users.Add(new User(remote.Value.guid, false, aircraft.callsign, remote.Value.nickname, 0, aircraft.position.latitude * RAD_TO_DEG, aircraft.position.longitude * RAD_TO_DEG, aircraft.position.altitude, aircraft.velocity, aircraft.title, aircraft.remoteFlightPlan.origin, aircraft.remoteFlightPlan.destination, aircraft.remoteFlightPlan.cruise, 0, 0, aircraft.remoteFlightPlan.ifr != 0, aircraft.position.heading));
                            else
                                users.Add(new User(remote.Value.guid, false, aircraft.callsign, remote.Value.nickname, 0, aircraft.position.latitude * RAD_TO_DEG, aircraft.position.longitude * RAD_TO_DEG, aircraft.position.altitude, aircraft.velocity, aircraft.title, aircraft.flightPlan.origin, aircraft.flightPlan.destination, aircraft.flightPlan.cruise, 0, 0, aircraft.flightPlan.ifr != 0, aircraft.position.heading));
                        }
                    }
                }
            }

            // Runs every HUBS_INTERVAL. It drops expired users from every hub, runs auto join when
            // enabled, and asks one hub in rotation for its user list.
            if (main.ElapsedTime > hubsCountdown)
            {
                hubsCountdown = main.ElapsedTime + HUBS_INTERVAL;
                foreach (Hub hub in hubs)
                {
                    hub.userList.RemoveAll(u => main.ElapsedTime > u.expiresAt);
                }
                if (autoJoin)
                {
                    JoinBestHub();
                    AutoJoinUpdate();
                }
                // The index advances before the wrap check; with 3 hubs the polled order is 1, 2,
                // 0, 1 and so on. With no hubs the index becomes 0 and the bounds check below
                // skips the request.
                hubPollIndex++;
                if (hubPollIndex >= hubs.Count)
                {
                    hubPollIndex = 0;
                }
                // Offline hubs keep their turn in the rotation but are not asked.
                if (hubPollIndex < hubs.Count && hubs[hubPollIndex].online)
                {
                    SendUserListRequest(hubs[hubPollIndex].endPoint);
                }
            }
            // Expired subscribers are removed in a second loop because the dictionary cannot be
            // changed while it is being enumerated.
            if (main.ElapsedTime > subscribersCountdown)
            {
                subscribersCountdown = main.ElapsedTime + SUBSCRIBERS_INTERVAL;
                foreach (KeyValuePair<IPEndPoint, double> subscriber in noteSubscribers)
                {
                    if (main.ElapsedTime > subscriber.Value)
                    {
                        expiredSubscribers.Add(subscriber.Key);
                    }
                }
                foreach (IPEndPoint endPoint in expiredSubscribers)
                {
                    noteSubscribers.Remove(endPoint);
                }
                expiredSubscribers.Clear();
            }
            // While notes are open, chooses note hubs again every NOTE_HUBS_INTERVAL, which also
            // renews the subscriptions with them.
            if (main.ElapsedTime > noteHubsCountdown)
            {
                noteHubsCountdown = main.ElapsedTime + NOTE_HUBS_INTERVAL;
                if (NotesOpen())
                {
                    SelectNoteHubs();
                }
            }
        }

        /// <summary>
        /// Only sets a flag; task() performs the join once the node is open.
        /// </summary>
        public void ScheduleJoinBestHub()
        {
            joinBestHubPending = true;
        }

        /// <summary>
        /// Does nothing when this instance is a hub. With a known aircraft position, each hub
        /// scores the sum of 1/d² over its users, where d is Native.GGD between each user and the
        /// aircraft. For example, users at d=1 and d=2 give 1.25, while one user at d=0.5 gives 4,
        /// so nearness outweighs headcount. Without a position, the hub with the highest reported
        /// userCount wins.
        /// </summary>
        public void JoinBestHub()
        {
            if (Settings.ReadInt32("Hub", 0) == 0)
            {
                Hub best;
                Sim.Position position;
                foreach (Hub hub in hubs)
                {
                    // Scores are reset first because they accumulate across calls.
                    hub.score = 0;
                }
                best = null;
                position = main.sim.userAircraft != null ? main.sim.userAircraft.position : null;
                if (position != null)
                {
                    foreach (Hub hub in hubs)
                    {
                        foreach (User user in hub.userList)
                        {
                            // User coordinates are stored in degrees and converted to radians to
                            // match the aircraft position.
                            double distance = Native.GGD(user.longitude * DEG_TO_RAD, user.latitude * DEG_TO_RAD, position.longitude, position.latitude);
                            hub.score += 1.0 / (distance * distance + double.Epsilon);
                        }
                    }
                    double highest = 0;
                    foreach (Hub hub in hubs)
                    {
                        // The strict comparison keeps the first hub on ties and never picks a hub
                        // that scores 0. If no hub has users, best stays null and nothing is
                        // joined.
                        if (hub.score > highest)
                        {
                            highest = hub.score;
                            best = hub;
                        }
                    }
                }
                else
                {
                    int most = 0;
                    foreach (Hub hub in hubs)
                    {
                        if (hub.userCount > most)
                        {
                            most = hub.userCount;
                            best = hub;
                        }
                    }
                }
                if (best != null)
                {
                    // Rejoins only when unconnected or when the best hub differs from the joined
                    // one, leaving the current network first.
                    if (localNode.state == LocalNode.State.Unconnected || joinedHubNode != best.node)
                    {
                        localNode.Leave();
                        Join(best.endPoint);
                    }
                }
            }
        }

        public bool GetEndPoint(string address, ushort port, out IPEndPoint endPoint)
        {
            address = id_to_ip(address);
            endPoint = new IPEndPoint(0L, DEFAULT_PORT);
            string[] parts = address.Split(':');
            if (parts.Length == 0)
            {
                return false;
            }
            int endPointPort = port;
            if (parts.Length > 1 && !int.TryParse(parts[1], out endPointPort))
            {
                return false;
            }
            IPAddress ip;
            if (IPAddress.TryParse(parts[0], out ip))
            {
                endPoint = new IPEndPoint(ip, endPointPort);
            }
            else if (DnsLookup(parts[0], out ip))
            {
                endPoint = new IPEndPoint(ip, endPointPort);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns "a.b.c.d[:port]" into two space-separated five-digit groups taken from Native.EIP
        /// of the packed address, followed by the port if one was given. Any input that is not four
        /// octets within 0..255 is returned unchanged.
        /// </summary>
        public static string ip_to_id(string ip)
        {
            string result = "";
            string[] parts = ip.Split(':');
            if (parts.Length == 0) return ip;
            string[] octets = parts[0].Split('.');
            if (octets.Length != 4) return ip;
            uint s1, s2, s3, s4;
            if (!uint.TryParse(octets[0], out s1)) return ip;
            if (!uint.TryParse(octets[1], out s2)) return ip;
            if (!uint.TryParse(octets[2], out s3)) return ip;
            if (!uint.TryParse(octets[3], out s4)) return ip;
            if (s1 > 255 || s2 > 255 || s3 > 255 || s4 > 255) return ip;
            uint nr = Native.EIP((s1 << 24) | (s2 << 16) | (s3 << 8) | s4);
            // Both 16-bit halves fit in five digits because each is at most 65535; zero padding
            // keeps the width fixed, so 42 becomes 00042.
            result += (nr >> 16).ToString("D5") + " " + (nr & 0xFFFF).ToString("D5");
            if (parts.Length > 1)
            {
                result += " " + parts[1];
            }
            return result;
        }

        /// <summary>
        /// Reverses ip_to_id. It accepts "X-Y[:port]" or "X Y [port]" with each group at most
        /// 65535, packs the groups as (X&lt;&lt;16)|Y, passes the result through Native.DIP and
        /// prints the four bytes as a dotted address. Any other text is returned unchanged, which
        /// lets GetEndPoint pass ordinary addresses and names through.
        /// </summary>
        public static string id_to_ip(string ip)
        {
            string result = "";
            string[] parts = ip.Split(':');
            if (parts.Length == 0) return ip;
            string[] octets = parts[0].Split('-');
            if (octets.Length == 2)
            {
                uint s1, s2;
                if (uint.TryParse(octets[0], out s1) && uint.TryParse(octets[1], out s2) && s1 <= 65535 && s2 <= 65535)
                {
                    uint nr = Native.DIP((s1 << 16) | (s2 & 0xffff));
                    // Unpacks the most significant byte first; for example, 0xC0A8010A prints as
                    // 192.168.1.10.
                    result = result + (nr >> 24).ToString() + "." + ((nr >> 16) & 0xFF) + "." + ((nr >> 8) & 0xFF) + "." + (nr & 0xFF).ToString();
                    if (parts.Length > 1)
                    {
                        result += ":" + parts[1];
                    }
                    return result;
                }
            }
            // The space form is split from the whole string, so its optional third group is the
            // port.
            octets = ip.Split(' ');
            if (octets.Length == 2 || octets.Length == 3)
            {
                uint s1, s2;
                if (uint.TryParse(octets[0], out s1) && uint.TryParse(octets[1], out s2) && s1 <= 65535 && s2 <= 65535)
                {
                    uint nr = Native.DIP((s1 << 16) | (s2 & 0xffff));
                    result = result + (nr >> 24).ToString() + "." + ((nr >> 16) & 0xFF) + "." + ((nr >> 8) & 0xFF) + "." + (nr & 0xFF).ToString();
                    if (octets.Length == 3)
                    {
                        result += ":" + octets[2];
                    }
                    return result;
                }
            }
            return ip;
        }

        /// <summary>
        /// Single slot: a request is accepted only while no earlier one is waiting for task().
        /// </summary>
        public void ScheduleRouteToHub(LocalNode.NodeId node, ushort port)
        {
            if (routeNode.IsInvalid())
            {
                routeNode = node;
                routePort = port;
            }
        }

        /// <summary>
        /// Probes a node as a possible hub. It skips the local node, any node whose ip matches a
        /// known hub, and nodes already waiting in routeNodes. Otherwise it records the node,
        /// prepares a status request that asks for the hub list and sends it to the node's
        /// endpoint. Because the match is on ip alone, another index at a known hub's ip is
        /// skipped.
        /// </summary>
        public void RouteToHub(LocalNode.NodeId node, ushort port)
        {
            if (node != localNode.GetLocalNode() && hubs.Find(h => h.node.ip == node.ip) == null && !routeNodes.ContainsKey(node))
            {
                routeNodes.Add(node, port);
                PrepareStatusRequest(true);
                localNode.Send(localNode.GetEndPoint(node, port));
            }
        }

        private void saveHubsList()
        {
            try
            {
                // File.Create truncates any existing file, so the file always holds only the
                // current hub list.
                BinaryWriter writer = new BinaryWriter(File.Create(main.storagePath + "\\" + HUBS_FILENAME));
                if (writer != null)
                {
                    // Blocked hubs, matched by address or guid, are left out of the file but stay
                    // in memory.
                    foreach (Hub hub in hubs)
                    {
                        if (!main.log.IsBlocked(hub.endPoint.Address) && !main.log.IsBlocked(ref hub.guid))
                        {
                            tempHubs.Add(hub);
                        }
                    }
                    // The header is the version followed by a ushort count; loadHubsList reads the
                    // fields below in exactly this order.
                    writer.Write(HUBS_VERSION);
                    writer.Write((ushort)tempHubs.Count);
                    foreach (Hub hub in tempHubs)
                    {
                        writer.Write(hub.address);
                        writer.Write(hub.node.ip);
                        writer.Write(hub.port);
                        writer.Write(hub.node.index);
                        writer.Write(hub.timestamp.ToBinary());
                        writer.Write(hub.guid.ToByteArray());
                        writer.Write(hub.version);
                        writer.Write(hub.name);
                        writer.Write(hub.about);
                        writer.Write(hub.voip);
                        writer.Write(hub.eventText);
                        writer.Write(hub.airport);
                        writer.Write(hub.activityCircle);
                        writer.Write(hub.isGlobal);
                    }
                    writer.Close();
                    tempHubs.Clear();
                }
            }
            catch (Exception ex)
            {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Replaces hubs with the saved list only if the file exists. Fields are read in the order
        /// saveHubsList writes them, with node ip and index gated by the stored version. Hubs whose
        /// ip repeats an earlier entry are dropped. Any read error, such as a truncated file,
        /// closes and deletes the file so the next start begins empty.
        /// </summary>
        private void loadHubsList()
        {
            if (File.Exists(main.storagePath + "\\" + HUBS_FILENAME))
            {
                hubs.Clear();
                BinaryReader reader = new BinaryReader(File.Open(main.storagePath + "\\" + HUBS_FILENAME, FileMode.Open));
                try
                {
                    ushort version = reader.ReadUInt16();
                    ushort count = reader.ReadUInt16();
                    for (int index = 0; index < count; index++)
                    {
                        Hub hub = new Hub();
                        hub.address = reader.ReadString();
                        hub.node.ip = version >= 10003 ? reader.ReadUInt32() : 0;
                        hub.port = reader.ReadUInt16();
                        hub.node.index = version >= 10002 ? reader.ReadByte() : (byte)0;
                        hub.timestamp = DateTime.FromBinary(reader.ReadInt64());
                        hub.guid = new Guid(reader.ReadBytes(16));
                        hub.version = reader.ReadString();
                        hub.name = reader.ReadString();
                        hub.about = reader.ReadString();
                        hub.voip = reader.ReadString();
                        hub.eventText = reader.ReadString();
                        hub.airport = reader.ReadString();
                        hub.activityCircle = reader.ReadInt32();
                        hub.isGlobal = reader.ReadBoolean();
                        // Older files have no stored ip, so the node is rebuilt from the address
                        // string, which may need a DNS lookup.
                        if (version < 10003)
                        {
                            GetEndPoint(hub.address, hub.port, out hub.endPoint);
                            hub.node = new LocalNode.NodeId(hub.endPoint.Address, hub.node.index);
                        }
                        else
                        {
                            hub.endPoint = hub.node.ToEndPoint(hub.port);
                        }
                        if (hubs.Find(h => h.node.ip == hub.node.ip) == null)
                        {
                            hubs.Add(hub);
                        }
                    }
                    reader.Close();
                }
                catch (Exception ex)
                {
                    reader.Close();
                    main.MonitorEvent(ex.Message);
                    File.Delete(main.storagePath + "\\" + HUBS_FILENAME);
                }
            }
        }

        /// <summary>
        /// The first endpoint wins; later requests are ignored until task() consumes the slot.
        /// </summary>
        public void ScheduleJoin(IPEndPoint endPoint)
        {
            if (joinEndPoint == null)
            {
                joinEndPoint = endPoint;
            }
        }

        public void ScheduleCreateGlobal()
        {
            createGlobalPending = true;
        }

        private void Join(IPEndPoint endPoint)
        {
            localNode.lowBandwidth = Settings.ReadInt32("LowBandwidth", 0) == 1;
            notesRequests = 3;
            try
            {
                localNode.Join(endPoint);
                main.MonitorEvent("Joining network");
                if (localNode.IsPrivateAddress(endPoint.Address))
                {
                    joinedHubNode = new LocalNode.NodeId(localNode.InternetAddress, endPoint.Address.GetAddressBytes()[3]);
                    hubPort = (ushort)endPoint.Port;
                }
                else
                {
                    joinedHubNode = new LocalNode.NodeId(endPoint.Address, 0);
                    hubPort = (ushort)endPoint.Port;
                }
                main.ScheduleUpdateTitle();
                main.ScheduleUpdateMenu();
                main.ScheduleUpdateToolbar();
            }
            catch (Exception ex)
            {
                main.MonitorEvent(ex.Message);
            }
        }

        public void ScheduleLeave()
        {
            leavePending = true;
        }

        /// <summary>
        /// Does nothing while unconnected. A failing localNode.Leave is shown to the user, but the
        /// leave is still logged and the UI refresh still scheduled.
        /// </summary>
        public void Leave()
        {
            if (localNode.state != LocalNode.State.Unconnected)
            {
                try
                {
                    localNode.Leave();
                }
                catch (Exception ex)
                {
                    main.ShowMessage(ex.Message);
                }
                main.MonitorEvent("Leave network");
                main.ScheduleUpdateTitle();
                main.ScheduleUpdateMenu();
                main.ScheduleUpdateToolbar();
            }
        }

        public void ScheduleCreate()
        {
            createPending = true;
        }

        /// <summary>
        /// Reads LowBandwidth before creating, as Join does. Errors are shown to the user rather
        /// than only logged.
        /// </summary>
        public void Create(bool isGlobal)
        {
            try
            {
                localNode.lowBandwidth = Settings.ReadInt32("LowBandwidth", 0) == 1;
                localNode.Create(isGlobal);
                main.MonitorEvent("Create network");
                main.ScheduleUpdateTitle();
                main.ScheduleUpdateMenu();
                main.ScheduleUpdateToolbar();
            }
            catch (Exception ex)
            {
                main.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Each Prepare* method fills the message that localNode.PrepareMessage starts and leaves
        /// sending to its caller. Here the layout is ownerId, model, type-role byte, a flags byte
        /// whose bit 0 is frozen, netTime, then the position block; the ObjectPosition case reads
        /// it in the same order.
        /// </summary>
        public void PrepareObjectPosition(Sim.Obj obj, ref Sim.ObjectPosition position)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.ObjectPosition);
            writer.Write(obj.id);
            writer.Write(obj.model);
            writer.Write((byte)obj.typerole);
            byte flags = (byte)(obj.frozen ? 1 : 0);
            writer.Write(flags);
            writer.Write(obj.netTime);
            Sim.Write(writer, ref position);
        }

        /// <summary>
        /// Like the object layout, but isUser, isPlane and callsign come before the model. The
        /// receiver reads isUser early so it can reject non-user aircraft before reading the rest.
        /// </summary>
        public void PrepareAircraftPosition(uint ownerId, Sim.Aircraft aircraft, ref Sim.AircraftPosition position)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.AircraftPosition);
            writer.Write(ownerId);
            writer.Write(aircraft.isUser);
            writer.Write(aircraft is Sim.Plane);
            writer.Write(aircraft.callsign);
            writer.Write(aircraft.model);
            writer.Write((byte)aircraft.typerole);
            byte flags = (byte)(aircraft.frozen ? 1 : 0);
            writer.Write(flags);
            writer.Write(aircraft.netTime);
            Sim.Write(writer, ref position);
        }

        /// <summary>
        /// The owner node id comes before ownerId, so receivers can find aircraft owned by a third
        /// node. An ownerId of uint.MaxValue addresses the receiver's own user aircraft.
        /// </summary>
        public void PrepareFlightControls(uint ownerId, Sim.Aircraft aircraft, LocalNode.NodeId ownerNode, ref Sim.FlightControls controls)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.FlightControls);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            Sim.Write(writer, ref controls);
        }

        public void PrepareLights(uint ownerId, Sim.Aircraft aircraft, LocalNode.NodeId ownerNode, ref Sim.Lights lights)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Lights);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            Sim.Write(writer, ref lights);
        }

        public void PrepareAvionics(uint ownerId, Sim.Aircraft aircraft, LocalNode.NodeId ownerNode, ref Sim.Avionics avionics)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Avionics);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            // Title and airport are written ahead of the avionics block, and the receiver reads
            // them first to stay aligned.
            writer.Write(aircraft.title);
            writer.Write(aircraft.airport);
            Sim.Write(writer, ref avionics);
        }

        public void PrepareEngine(uint ownerId, Sim.Aircraft aircraft, LocalNode.NodeId ownerNode, int index, ref Sim.Engine engine)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Engine);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            // The engine index is sent as one byte, so only indexes 0 to 255 survive.
            writer.Write((byte)index);
            Sim.Write(writer, ref engine);
        }

        public void PrepareFuelTank(uint ownerId, Sim.Aircraft aircraft, LocalNode.NodeId ownerNode, int index, ref Sim.FuelTank tank)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.FuelTank);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            writer.Write((byte)index);
            Sim.Write(writer, ref tank);
        }

        public void PrepareGear(uint ownerId, LocalNode.NodeId ownerNode, ref Sim.Gear gear)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Gear);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            Sim.Write(writer, ref gear);
        }

        public void PreparePayload(uint ownerId, LocalNode.NodeId ownerNode, ref Sim.Payload payload)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Payload);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            Sim.Write(writer, ref payload);
        }

        /// <summary>
        /// The receiver reads this block into a fresh array of 4 values.
        /// </summary>
        public void PrepareVariables(uint ownerId, LocalNode.NodeId ownerNode, ref uint[] variables)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Variables);
            ownerNode.Write(writer);
            writer.Write(ownerId);
            Sim.Write(writer, ref variables);
        }

        public void PrepareWeatherRequest(uint ownerId)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.WeatherRequest);
            writer.Write(ownerId);
        }

        public void PrepareWeatherReply(string weather)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.WeatherReply);
            writer.Write(weather);
        }

        public void PrepareWeatherUpdate(string weather)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.WeatherUpdate);
            writer.Write(weather);
        }

        /// <summary>
        /// Single slot: a node is accepted only while no earlier one is waiting for task().
        /// </summary>
        public void ScheduleNodeStatus(LocalNode.NodeId node)
        {
            if (statusNode.IsInvalid())
            {
                statusNode = node;
            }
        }

        /// <summary>
        /// The share byte is built from bits: 1 when the cockpit is shared with this node, 2, 4 and
        /// 8 when the node holds flight, engine or systems control. For example, a shared peer with
        /// flight control gets 3. The flags byte marks hub (1), ATC (2) and simulator connected
        /// (4). The NodeStatus case reads the fields in this order.
        /// </summary>
        public void SendNodeStatus(LocalNode.NodeId node)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.NodeStatus);
            byte share = 0;
            if (main.log.SharedCockpit(node) || Settings.ReadInt32("ShareCockpitEveryone", 0) == 1)
            {
                share |= 1;
            }
            if (node == flightControlNode)
            {
                share |= 2;
            }
            if (node == engineControlNode)
            {
                share |= 4;
            }
            if (node == systemsControlNode)
            {
                share |= 8;
            }
            writer.Write(share);
            writer.Write(Settings.ReadString("Nickname", MAX_NICKNAME_LENGTH));
            writer.Write(main.guid.ToByteArray());
            byte flags = 0;
            if (Settings.ReadInt32("Hub") != 0)
            {
                flags |= 1;
            }
            if (Settings.ReadInt32("Atc") != 0)
            {
                flags |= 2;
            }
            if (main.sim.Connected)
            {
                flags |= 4;
            }
            writer.Write(flags);
            // The ATC airport is read with a 4-character limit and upper-cased before being
            // written.
            writer.Write(Settings.ReadString("AtcAirport", 4).ToUpper());
            writer.Write((byte)Settings.ReadInt32("AtcLevel", 2));
            // The frequency is cast to ushort and the activity circle to one byte, matching the
            // receiver's ReadUInt16 and ReadByte.
            writer.Write((ushort)Settings.ReadInt32("AtcFrequency", 22800));
            writer.Write((byte)Settings.ReadInt32("ActivityCircle", 40));
            writer.Write(main.version);
            writer.Write(main.sim.GetSimulatorName());
            localNode.Send(node);
        }

        /// <summary>
        /// Writes this instance's hub setting and whether the hub list is wanted. A receiver routes
        /// to the sender when the first byte is nonzero, and replies only if it is itself a hub.
        /// </summary>
        public void PrepareStatusRequest(bool requestHubList)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.StatusRequest);
            writer.Write((byte)Settings.ReadInt32("Hub", 0));
            writer.Write((byte)(requestHubList ? 1 : 0));
        }

        /// <summary>
        /// The ATC airport and level are present only when the ATC count is positive. Four ushort
        /// object counts follow, then a hub flag and, for a hub, its published details. The
        /// StatusReply case reads the same layout.
        /// </summary>
        public void PrepareStatusReply()
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.StatusReply);
            writer.Write(main.guid.ToByteArray());
            writer.Write(main.version);
            writer.Write((ushort)users.Count);
            string airport;
            int level;
            int atcCount = GetAtcAirport(out airport, out level);
            writer.Write((ushort)atcCount);
            if (atcCount > 0)
            {
                writer.Write(airport);
                writer.Write((byte)level);
            }
            ushort planes = 0;
            ushort helicopters = 0;
            ushort boats = 0;
            ushort vehicles = 0;
            // Counts only objects owned by the network or shared, tested as plane, helicopter,
            // boat, then vehicle; objects of any other kind are not counted.
            foreach (Sim.Obj obj in main.sim.objectList)
            {
                if (obj.owner == Sim.Obj.Owner.Network || main.sim.IsShared(obj))
                {
                    if (obj is Sim.Plane)
                    {
                        planes++;
                    }
                    else if (obj is Sim.Helicopter)
                    {
                        helicopters++;
                    }
                    else if (obj is Sim.Boat)
                    {
                        boats++;
                    }
                    else if (obj is Sim.Vehicle)
                    {
                        vehicles++;
                    }
                }
            }
            writer.Write(planes);
            writer.Write(helicopters);
            writer.Write(boats);
            writer.Write(vehicles);
            bool isHub = Settings.ReadInt32("Hub", 0) == 1;
            writer.Write(isHub);
            if (isHub)
            {
                // An empty HubAddress falls back to the saved MyIp. If that is empty too, the
                // receiver substitutes the endpoint the reply came from.
                string address = Settings.ReadString("HubAddress", MAX_ADDRESS_LENGTH);
                if (address.Length == 0)
                {
                    address = Settings.ReadString("MyIp", MAX_ADDRESS_LENGTH);
                }
                writer.Write(address);
                writer.Write((ushort)localNode.port);
                writer.Write(Settings.ReadString("HubName", MAX_HUB_NAME_LENGTH));
                writer.Write(Settings.ReadString("HubAbout", MAX_HUB_ABOUT_LENGTH));
                writer.Write(Settings.ReadString("HubVoIP", MAX_HUB_VOIP_LENGTH));
                writer.Write(Settings.ReadString("HubEvent", MAX_HUB_EVENT_LENGTH));
                writer.Write(Settings.ReadInt32("Atc", 0) == 1 ? Settings.ReadString("AtcAirport", 4).ToUpper() : "");
                writer.Write(Settings.ReadInt32("ActivityCircle", 40));
                // Bit 2 marks a global network; the receiver reads this byte only from protocol
                // version 10025 on.
                byte flags = 0;
                if (localNode.isGlobal)
                {
                    flags |= 2;
                }
                writer.Write(flags);
            }
        }

        public void PrepareTransponder(uint ownerId, uint code, uint mode)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Transponder);
            writer.Write(ownerId);
            writer.Write(code);
            writer.Write(mode);
        }

        public void SendUserListRequest(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.UserListRequest);
            localNode.Send(endPoint);
        }

        /// <summary>
        /// Sends users in chunks of USERS_PER_MESSAGE, each starting with its entry count. With no
        /// users nothing is sent at all. The per-user field order must match the UserList case.
        /// </summary>
        public void SendUserList(IPEndPoint endPoint)
        {
            for (int start = 0; start < users.Count; start += USERS_PER_MESSAGE)
            {
                BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
                writer.Write(PROTOCOL_VERSION);
                writer.Write((short)MessageId.UserList);
                int count = users.Count - start;
                if (count > USERS_PER_MESSAGE)
                {
                    count = USERS_PER_MESSAGE;
                }
                writer.Write((ushort)count);
                for (int index = start; index < start + count; index++)
                {
                    User user = users[index];
                    writer.Write(user.guid.ToByteArray());
                    byte flags = 0;
                    // User flags: bit 1 is ATC and bit 2 is IFR.
                    flags |= (byte)(user.atc ? 1 : 0);
                    flags |= (byte)(user.ifr ? 2 : 0);
                    writer.Write(flags);
                    writer.Write(user.callsign);
                    writer.Write(user.nickname);
                    writer.Write(user.frequency);
                    writer.Write(user.latitude);
                    writer.Write(user.longitude);
                    writer.Write(user.altitude);
                    writer.Write(user.speed);
                    writer.Write(user.title);
                    writer.Write(user.origin);
                    writer.Write(user.destination);
                    writer.Write(user.cruise);
                    writer.Write(user.level);
                    writer.Write(user.circle);
                    writer.Write(user.heading);
                }
                localNode.Send(endPoint);
            }
        }

        /// <summary>
        /// The removal message is broadcast to the whole network rather than sent to one endpoint.
        /// </summary>
        public void BroadcastRemoveObject(uint ownerId)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.RemoveObject);
            writer.Write(ownerId);
            localNode.Broadcast();
        }

        /// <summary>
        /// Sends only online hubs that are not blocked, as node id plus port, in chunks of
        /// HUBS_PER_MESSAGE. The scratch list is cleared at the end. With no eligible hubs no
        /// message is sent.
        /// </summary>
        public void SendHubList(IPEndPoint endPoint)
        {
            foreach (Hub hub in hubs)
            {
                if (hub.online && !main.log.IsBlocked(hub.endPoint.Address) && !main.log.IsBlocked(ref hub.guid))
                {
                    tempHubs.Add(hub);
                }
            }
            for (int start = 0; start < tempHubs.Count; start += HUBS_PER_MESSAGE)
            {
                BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
                writer.Write(PROTOCOL_VERSION);
                writer.Write((short)MessageId.HubList);
                int count = tempHubs.Count - start;
                if (count > HUBS_PER_MESSAGE)
                {
                    count = HUBS_PER_MESSAGE;
                }
                writer.Write((ushort)count);
                for (int index = start; index < start + count; index++)
                {
                    tempHubs[index].node.Write(writer);
                    writer.Write((ushort)tempHubs[index].endPoint.Port);
                }
                localNode.Send(endPoint);
            }
            tempHubs.Clear();
        }

        public void SendAnnounce(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Announce);
            writer.Write(main.version);
            writer.Write(main.guid.ToByteArray());
            localNode.Send(endPoint);
        }

        public void SendInstance(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), false);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Instance);
            writer.Write(main.instanceLow);
            writer.Write(main.instanceHigh);
            writer.Write(main.guid.ToByteArray());
            localNode.Send(endPoint);
        }

        public void RequestNodeNotes(LocalNode.NodeId node)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.NodeNotesRequest);
            localNode.Send(node);
        }

        /// <summary>
        /// Notes layout: a 0 byte before each author, then guid, nickname and callsign. Each note
        /// follows as a 0 byte, id, format 0, a ushort 10, a size, the age as a float, the type and
        /// the text. A 1 byte ends each author's notes and a final 1 byte ends the message. This
        /// sends only notes with nonzero type.
        /// </summary>
        public void SendNodeNotes(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Notes);
            foreach (KeyValuePair<Guid, Notes.Author> author in main.notes.authors)
            {
                writer.Write((byte)0);
                writer.Write(author.Key.ToByteArray());
                writer.Write(author.Value.nickname);
                writer.Write(author.Value.callsign);
                foreach (KeyValuePair<uint, Notes.Note> note in author.Value.notes)
                {
                    if (note.Value.type != 0)
                    {
                        writer.Write((byte)0);
                        writer.Write(note.Key);
                        writer.Write((ushort)0);
                        writer.Write((ushort)10);
                        // The size field is 7 plus the text length; for example, "abc" gives 10.
                        // The receiver uses size only to skip notes with a nonzero format.
                        writer.Write((ushort)(7 + note.Value.text.Length));
                        // The age is the time since the note was recorded, sent instead of an
                        // absolute time because each peer has its own ElapsedTime.
                        writer.Write((float)(main.ElapsedTime - note.Value.time));
                        writer.Write(note.Value.type);
                        writer.Write(note.Value.text);
                    }
                }
                writer.Write((byte)1);
            }
            writer.Write((byte)1);
            localNode.Send(endPoint);
        }

        public void RequestHubNotes(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.HubNotesRequest);
            localNode.Send(endPoint);
        }

        /// <summary>
        /// Same layout as SendNodeNotes, but only type 0 notes, which SendNote routes through hubs.
        /// </summary>
        public void SendHubNotes(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Notes);
            foreach (KeyValuePair<Guid, Notes.Author> author in main.notes.authors)
            {
                writer.Write((byte)0);
                writer.Write(author.Key.ToByteArray());
                writer.Write(author.Value.nickname);
                writer.Write(author.Value.callsign);
                foreach (KeyValuePair<uint, Notes.Note> note in author.Value.notes)
                {
                    if (note.Value.type == 0)
                    {
                        writer.Write((byte)0);
                        writer.Write(note.Key);
                        writer.Write((ushort)0);
                        writer.Write((ushort)10);
                        writer.Write((ushort)(7 + note.Value.text.Length));
                        writer.Write((float)(main.ElapsedTime - note.Value.time));
                        writer.Write(note.Value.type);
                        writer.Write(note.Value.text);
                    }
                }
                writer.Write((byte)1);
            }
            writer.Write((byte)1);
            localNode.Send(endPoint);
        }

        public void SubscribeNotes(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.NotesSubscribe);
            localNode.Send(endPoint);
        }

        /// <summary>
        /// Wraps a single note in the Notes layout with one author and one note. Type 0 notes go
        /// through hubs: in hub mode to every online hub at protocol 10020 or later and to every
        /// subscriber, otherwise to the chosen primary and secondary hubs. Other types are
        /// broadcast on the joined network.
        /// </summary>
        public void SendNote(Guid guid, string nickname, string callsign, uint noteId, float age, ushort type, string text)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Notes);
            writer.Write((byte)0);
            writer.Write(guid.ToByteArray());
            writer.Write(nickname);
            writer.Write(callsign);
            writer.Write((byte)0);
            writer.Write(noteId);
            writer.Write((ushort)0);
            writer.Write((ushort)10);
            writer.Write((ushort)(7 + text.Length));
            writer.Write(age);
            writer.Write(type);
            writer.Write(text);
            writer.Write((byte)1);
            writer.Write((byte)1);
            if (type == 0)
            {
                if (Settings.ReadInt32("Hub", 0) == 1)
                {
                    foreach (Hub hub in hubs)
                    {
                        if (hub.online && hub.protocolVersion >= 10020)
                        {
                            localNode.Send(hub.endPoint);
                        }
                    }
                    foreach (KeyValuePair<IPEndPoint, double> subscriber in noteSubscribers)
                    {
                        localNode.Send(subscriber.Key);
                    }
                }
                else
                {
                    if (primaryHub != null)
                    {
                        localNode.Send(primaryHub.endPoint);
                    }
                    if (secondaryHub != null)
                    {
                        localNode.Send(secondaryHub.endPoint);
                        return;
                    }
                }
            }
            else
            {
                localNode.Broadcast();
            }
        }

        /// <summary>
        /// Sends every note regardless of type. Here the size field is 2 + length + 2, so "abc"
        /// gives 7.
        /// </summary>
        public void SendAllNotes(IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Notes);
            foreach (KeyValuePair<Guid, Notes.Author> author in main.notes.authors)
            {
                writer.Write((byte)0);
                writer.Write(author.Key.ToByteArray());
                writer.Write(author.Value.nickname);
                writer.Write(author.Value.callsign);
                foreach (KeyValuePair<uint, Notes.Note> note in author.Value.notes)
                {
                    writer.Write((byte)0);
                    writer.Write(note.Key);
                    writer.Write((ushort)0);
                    writer.Write((ushort)10);
                    writer.Write((ushort)(2 + note.Value.text.Length + 2));
                    writer.Write((float)(main.ElapsedTime - note.Value.time));
                    writer.Write(note.Value.type);
                    writer.Write(note.Value.text);
                }
                writer.Write((byte)1);
            }
            writer.Write((byte)1);
            localNode.Send(endPoint);
        }

        /// <summary>
        /// Only filter 0 writes the author list. Any other filter sends just the version and
        /// message id.
        /// </summary>
        public void SendAllNotes(ushort filter, IPEndPoint endPoint)
        {
            BinaryWriter writer = localNode.PrepareMessage(default(LocalNode.NodeId), true);
            writer.Write(PROTOCOL_VERSION);
            writer.Write((short)MessageId.Notes);
            if (filter == 0)
            {
                foreach (KeyValuePair<Guid, Notes.Author> author in main.notes.authors)
                {
                    writer.Write((byte)0);
                    writer.Write(author.Key.ToByteArray());
                    writer.Write(author.Value.nickname);
                    writer.Write(author.Value.callsign);
                    foreach (KeyValuePair<uint, Notes.Note> note in author.Value.notes)
                    {
                        writer.Write((byte)0);
                        writer.Write(note.Key);
                        writer.Write((ushort)0);
                        writer.Write((ushort)10);
                        writer.Write((ushort)(2 + note.Value.text.Length + 2));
                        writer.Write((float)(main.ElapsedTime - note.Value.time));
                        writer.Write(note.Value.type);
                        writer.Write(note.Value.text);
                    }
                    writer.Write((byte)1);
                }
                writer.Write((byte)1);
            }
            localNode.Send(endPoint);
        }

        /// <summary>
        /// Clears all three cockpit control roles so no peer keeps control from an earlier session.
        /// </summary>
        private void Network_ConnectComplete()
        {
            main.MonitorEvent("Connected to network");
            flightControlNode = default(LocalNode.NodeId);
            engineControlNode = default(LocalNode.NodeId);
            systemsControlNode = default(LocalNode.NodeId);
        }

        /// <summary>
        /// Dictionary.Add throws if the node is already present, so each node must join at most
        /// once between leaves.
        /// </summary>
        private void Network_NodeJoin(LocalNode.NodeId node, IPEndPoint endPoint)
        {
            connections.Add(node, new Connection());
            main.MonitorEvent("Added user " + node.ToString() + " " + endPoint.Port);
        }

        /// <summary>
        /// Logs whether a node is reached directly or through another node.
        /// </summary>
        private void Node_Route(LocalNode.NodeId node, LocalNode.NodeId routeNode)
        {
            if (node == routeNode)
            {
                main.MonitorEvent("Routing direct to " + node.ToString());
                return;
            }
            main.MonitorEvent("Routing " + node.ToString() + " via " + routeNode.ToString());
        }

        /// <summary>
        /// Sends this node's status at once instead of waiting for the next position pass, and
        /// spends one of the three note requests while notes are open.
        /// </summary>
        private void Network_NodeEstablished(LocalNode.NodeId node)
        {
            main.MonitorEvent("Connection established " + node.ToString());
            SendNodeStatus(node);
            if (NotesOpen() && notesRequests > 0)
            {
                RequestNodeNotes(node);
                notesRequests--;
            }
        }

        /// <summary>
        /// Removes the peer's state and its simulator objects together.
        /// </summary>
        private void Network_NodeLeave(LocalNode.NodeId node)
        {
            connections.Remove(node);
            main.sim.RemoveObjects(node);
            main.MonitorEvent("Removed user " + node.ToString());
        }

        /// <summary>
        /// Reads the sender's protocol version and ignores the message if it is below 10014.
        /// Otherwise it dispatches on the message id, and each case reads fields in the order its
        /// matching Prepare or Send method writes them. Most cases require a connected node;
        /// status, hub list and notes traffic does not. Only Sim.ReadException is caught and
        /// logged; any other exception reaches the caller.
        /// </summary>
        private void Network_ReceiveNotify(IPEndPoint endPoint, LocalNode.NodeId node, BinaryReader reader)
        {
            try
            {
                short version = reader.ReadInt16();
                if (version >= 10014)
                {
                    MessageId id = (MessageId)reader.ReadInt16();
                    switch (id)
                    {
                        case MessageId.ObjectPosition:
                            {
                                // Plain objects are accepted only from nodes allowed multiple
                                // objects, either per the log or through the everyone setting.
                                if (localNode.Connected && (main.log.MultipleObjects(node) || Settings.ReadInt32("MultipleObjectsEveryone", 0) == 1))
                                {
                                    uint ownerId = reader.ReadUInt32();
                                    string model = reader.ReadString();
                                    int typerole = reader.ReadByte();
                                    byte flags = reader.ReadByte();
                                    double netTime = reader.ReadDouble();
                                    Sim.ObjectPosition position = default(Sim.ObjectPosition);
                                    Sim.Read(version, reader, ref position);
                                    Sim.Obj obj = main.sim.UpdateObject(node, ownerId, model, typerole, netTime, ref position);
                                    if (obj != null)
                                    {
                                        obj.frozen = (flags & 1) != 0;
                                        if (main.recorder.recording && obj.record)
                                        {
                                            main.recorder.Record(obj.recordId, netTime, ref position);
                                        }
                                    }
                                }
                                break;
                            }
                        // User aircraft are always accepted, while other aircraft need the
                        // multiple-objects permission. The check happens right after isUser so the
                        // rest is not parsed needlessly.
                        case MessageId.AircraftPosition:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                uint ownerId = reader.ReadUInt32();
                                bool isUser = reader.ReadBoolean();
                                if (!isUser && !main.log.MultipleObjects(node) && Settings.ReadInt32("MultipleObjectsEveryone", 0) != 1)
                                {
                                    break;
                                }
                                bool isPlane = reader.ReadBoolean();
                                string callsign = reader.ReadString();
                                string model = reader.ReadString();
                                int typerole = reader.ReadByte();
                                byte flags = reader.ReadByte();
                                double netTime = reader.ReadDouble();
                                Sim.AircraftPosition position = default(Sim.AircraftPosition);
                                Sim.Read(version, reader, ref position);
                                // An ownerId of uint.MaxValue means the position is for this
                                // instance's user aircraft. It is applied only when it comes from
                                // the node that holds flight control.
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null && node == flightControlNode)
                                    {
                                        main.sim.UpdateAircraft(main.sim.userAircraft, netTime, ref position);
                                    }
                                    break;
                                }
                                string nickname = isUser ? main.network.GetNodeName(node) : "";
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(node, ownerId, isUser, isPlane, callsign, nickname, model, typerole, netTime, ref position);
                                if (aircraft != null)
                                {
                                    aircraft.frozen = (flags & 1) != 0;
                                    if (main.recorder.recording && aircraft.record)
                                    {
                                        main.recorder.Record(aircraft.recordId, netTime, ref position);
                                    }
                                }
                                break;
                            }
                        // For the local aircraft, each of flight, engines and systems is applied
                        // only if the log shares the cockpit with the sender and the sender holds
                        // that role. Remote aircraft are updated with all three allowed.
                        case MessageId.FlightControls:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                Sim.FlightControls controls = default(Sim.FlightControls);
                                Sim.Read(version, reader, ref controls);
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        bool engines = main.log.SharedCockpit(node) && node == engineControlNode;
                                        bool systems = main.log.SharedCockpit(node) && node == systemsControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, ref controls, flight, engines, systems);
                                    }
                                    break;
                                }
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, ref controls, true, true, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, ref controls);
                                }
                                break;
                            }
                        // Lights have no special case for uint.MaxValue, so they always go to a
                        // remote aircraft.
                        case MessageId.Lights:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                Sim.Lights lights = default(Sim.Lights);
                                Sim.Read(version, reader, ref lights);
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, ref lights, true, true, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, ref lights);
                                }
                                break;
                            }
                        case MessageId.Avionics:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                string title = reader.ReadString();
                                string airport = reader.ReadString();
                                Sim.Avionics avionics = default(Sim.Avionics);
                                Sim.Read(version, reader, ref avionics);
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        bool engines = main.log.SharedCockpit(node) && node == engineControlNode;
                                        bool systems = main.log.SharedCockpit(node) && node == systemsControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, ref avionics, flight, engines, systems);
                                    }
                                    break;
                                }
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, ref avionics, true, true, true);
                                // Title and airport are applied only to aircraft that
                                // UpdateAircraft found.
                                if (aircraft != null)
                                {
                                    if (main.recorder.recording && aircraft.record)
                                    {
                                        main.recorder.Record(aircraft.recordId, ref avionics);
                                    }
                                    aircraft.title = title;
                                    aircraft.airport = airport;
                                }
                                break;
                            }
                        case MessageId.Engine:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                int index = reader.ReadByte();
                                Sim.Engine engine = default(Sim.Engine);
                                Sim.Read(version, reader, ref engine);
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        bool engines = main.log.SharedCockpit(node) && node == engineControlNode;
                                        bool systems = main.log.SharedCockpit(node) && node == systemsControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, index, ref engine, flight, engines, systems);
                                    }
                                    break;
                                }
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, index, ref engine, true, true, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, index, ref engine);
                                }
                                break;
                            }
                        case MessageId.FuelTank:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                int index = reader.ReadByte();
                                Sim.FuelTank tank = default(Sim.FuelTank);
                                Sim.Read(version, reader, ref tank);
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        bool engines = main.log.SharedCockpit(node) && node == engineControlNode;
                                        bool systems = main.log.SharedCockpit(node) && node == systemsControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, index, ref tank, flight, engines, systems);
                                    }
                                    break;
                                }
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, index, ref tank, true, true, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, index, ref tank);
                                }
                                break;
                            }
                        // Gear takes only the flight permission, unlike engines and tanks, which
                        // take all three.
                        case MessageId.Gear:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                Sim.Gear gear = default(Sim.Gear);
                                Sim.Read(version, reader, ref gear);
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, ref gear, flight);
                                    }
                                    break;
                                }
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, ref gear, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, ref gear);
                                }
                                break;
                            }
                        case MessageId.Payload:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                Sim.Payload payload = default(Sim.Payload);
                                Sim.Read(version, reader, ref payload);
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, ref payload, flight);
                                    }
                                    break;
                                }
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(ownerNode, ownerId, ref payload, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, ref payload);
                                }
                                break;
                            }
                        case MessageId.Transponder:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                uint ownerId = reader.ReadUInt32();
                                uint code = reader.ReadUInt32();
                                uint mode = reader.ReadUInt32();
                                if (ownerId == uint.MaxValue)
                                {
                                    if (main.sim.userAircraft != null)
                                    {
                                        bool flight = main.log.SharedCockpit(node) && node == flightControlNode;
                                        main.sim.UpdateAircraft(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, code, mode, flight);
                                    }
                                    break;
                                }
                                // Transponder messages carry no owner node, so the aircraft is
                                // looked up under the sending node.
                                Sim.Aircraft aircraft = main.sim.UpdateAircraft(node, ownerId, code, mode, true);
                                if (aircraft != null && main.recorder.recording && aircraft.record)
                                {
                                    main.recorder.Record(aircraft.recordId, code, mode);
                                }
                                break;
                            }
                        case MessageId.Variables:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                LocalNode.NodeId ownerNode = new LocalNode.NodeId(reader);
                                uint ownerId = reader.ReadUInt32();
                                uint[] variables = new uint[4];
                                Sim.Read(version, reader, ref variables);
                                if (ownerId == uint.MaxValue)
                                {
                                    // Variables for the local aircraft require both a shared
                                    // cockpit and flight control.
                                    if (main.sim.userAircraft != null && main.log.SharedCockpit(node) && node == flightControlNode)
                                    {
                                        main.sim.UpdateObject(main.sim.userAircraft.ownerNode, main.sim.userAircraft.ownerId, ref variables);
                                    }
                                    break;
                                }
                                Sim.Obj obj = main.sim.UpdateObject(ownerNode, ownerId, ref variables);
                                if (obj != null && main.recorder.recording && obj.record)
                                {
                                    main.recorder.Record(obj.recordId, ref variables);
                                }
                                break;
                            }
                        case MessageId.WeatherRequest:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                // Replies only to the requesting node, and only when a weather
                                // report exists; the ownerId the request carries is not read.
                                try
                                {
                                    if (main.sim.weatherReport != null)
                                    {
                                        PrepareWeatherReply(main.sim.weatherReport);
                                        localNode.Send(node);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    main.MonitorEvent("Failed to write weather request message: " + ex.Message);
                                }
                                break;
                            }
                        case MessageId.WeatherReply:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                string weather = reader.ReadString();
                                if (weather.Length > 0)
                                {
                                    main.sim.ProcessWeather(weather);
                                }
                                break;
                            }
                        case MessageId.WeatherUpdate:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                string weather = reader.ReadString();
                                if (weather.Length > 0)
                                {
                                    // Unlike a reply, an update passes the sending node along with
                                    // the weather text.
                                    main.sim.ProcessWeather(node, weather);
                                }
                                break;
                            }
                        case MessageId.NodeStatus:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                // The share byte is applied before the connection check, so it
                                // takes effect even for a node without a Connection entry.
                                byte share = reader.ReadByte();
                                main.sim.SharedCockpit(node, share);
                                if (!connections.ContainsKey(node))
                                {
                                    break;
                                }
                                Connection connection = connections[node];
                                connection.protocolVersion = (ushort)version;
                                string nickname = reader.ReadString();
                                if (!nickname.Equals(connection.nickname))
                                {
                                    connection.nickname = nickname;
                                    main.sim.UpdateNodeName(node);
                                    if (NotesOpen())
                                    {
                                        main.notesChanged = true;
                                    }
                                }
                                connection.guid = new Guid(reader.ReadBytes(16));
                                byte flags = reader.ReadByte();
                                bool hub = (flags & 1) != 0;
                                // A peer that has just become a hub is probed as one on the port
                                // it sent from.
                                if (!connection.hub && hub)
                                {
                                    RouteToHub(node, (ushort)endPoint.Port);
                                }
                                connection.hub = hub;
                                bool atc = (flags & 2) != 0;
                                // When ATC turns off, the controller is removed using the old
                                // airport, level and frequency, which must happen before they are
                                // overwritten below. When ATC turns on, it is added with the new
                                // values.
                                if (connection.atcActive && !atc)
                                {
                                    main.atc.RemoveController(connection.atcAirport, connection.atcLevel, connection.atcFrequency);
                                }
                                connection.atcAirport = reader.ReadString();
                                connection.atcLevel = reader.ReadByte();
                                connection.atcFrequency = reader.ReadUInt16();
                                if (!connection.atcActive && atc)
                                {
                                    main.atc.AddController(connection.atcAirport, connection.atcLevel, connection.atcFrequency);
                                }
                                connection.atcActive = atc;
                                connection.activityCircle = reader.ReadByte();
                                // Version and simulator strings exist only from protocol 10019.
                                // Peers below 10024 send no simulator flag and are treated as
                                // connected.
                                connection.version = version >= 10019 ? reader.ReadString() : "";
                                connection.simulator = version >= 10019 ? reader.ReadString() : "";
                                connection.simConnected = version < 10024 || (flags & 4) != 0;
                                break;
                            }
                        case MessageId.StatusRequest:
                            {
                                if (!localNode.Connected)
                                {
                                    break;
                                }
                                // Both bytes are read before any early exit so that a hub sender
                                // is always probed, even when this instance is not a hub.
                                bool isHub = reader.ReadByte() != 0;
                                bool requestHubList = reader.ReadByte() != 0;
                                if (isHub)
                                {
                                    RouteToHub(node, (ushort)endPoint.Port);
                                }
                                if (Settings.ReadInt32("Hub", 0) != 1)
                                {
                                    break;
                                }
                                try
                                {
                                    PrepareStatusReply();
                                    localNode.Send(endPoint);
                                    if (requestHubList)
                                    {
                                        SendHubList(endPoint);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    main.MonitorEvent("Failed to write status reply message: " + ex.Message);
                                }
                                break;
                            }
                        // Not gated on being connected, because probes are answered while this
                        // instance is still unconnected. Common fields are read first; the hub
                        // block follows only when the sender says it is a hub.
                        case MessageId.StatusReply:
                            {
                                Guid guid = new Guid(reader.ReadBytes(16));
                                string hubVersion = reader.ReadString();
                                ushort userCount = reader.ReadUInt16();
                                ushort atcCount = reader.ReadUInt16();
                                string atcAirport = atcCount > 0 ? reader.ReadString() : "";
                                int atcLevel = atcCount > 0 ? reader.ReadByte() : 2;
                                ushort planeCount = reader.ReadUInt16();
                                ushort helicopterCount = reader.ReadUInt16();
                                ushort boatCount = reader.ReadUInt16();
                                ushort vehicleCount = reader.ReadUInt16();
                                bool isHub = reader.ReadBoolean();
                                if (isHub)
                                {
                                    string address = reader.ReadString();
                                    ushort port = reader.ReadUInt16();
                                    string name = reader.ReadString();
                                    string about = reader.ReadString();
                                    string voip = reader.ReadString();
                                    string eventText = reader.ReadString();
                                    string airport = reader.ReadString();
                                    int activityCircle = reader.ReadInt32();
                                    int hubFlags = version < 10025 ? 0 : reader.ReadByte();
                                    bool isGlobal = (hubFlags & 2) != 0;
                                    // An empty published address is replaced by the endpoint the
                                    // reply came from.
                                    if (address.Length == 0)
                                    {
                                        address = endPoint.ToString();
                                    }
                                    // The node is confirmed as a hub, so it leaves the pending
                                    // route probes.
                                    if (routeNodes.ContainsKey(node))
                                    {
                                        routeNodes.Remove(node);
                                    }
                                    // Hubs are matched by node ip, and an unknown one is added.
                                    Hub hub = hubs.Find(h => h.node.ip == node.ip);
                                    if (hub == null)
                                    {
                                        hub = new Hub();
                                        hubs.Add(hub);
                                    }
                                    // Compares the persisted fields with their previous values
                                    // before they are overwritten below. Runtime fields such as
                                    // counts, online status and expiry never mark the file for
                                    // saving.
                                    if (!hub.guid.Equals(guid) || !hub.version.Equals(hubVersion) || !hub.address.Equals(address) || hub.port != port || !hub.name.Equals(name) || !hub.about.Equals(about) || !hub.voip.Equals(voip) || !hub.eventText.Equals(eventText) || !hub.airport.Equals(airport) || hub.activityCircle != activityCircle || hub.isGlobal != isGlobal)
                                    {
                                        hubsListDirty = true;
                                    }
                                    // While running a global network, joins a known hub at the
                                    // moment it first reports itself as global.
                                    if (localNode.isGlobal && !hub.isGlobal && isGlobal)
                                    {
                                        localNode.Join(endPoint);
                                    }
                                    hub.node = node;
                                    hub.endPoint = endPoint;
                                    hub.timestamp = DateTime.Now;
                                    hub.guid = guid;
                                    hub.version = hubVersion;
                                    hub.protocolVersion = (ushort)version;
                                    hub.online = true;
                                    hub.expiresAt = main.ElapsedTime + HUB_EXPIRY;
                                    hub.userCount = userCount;
                                    hub.atcCount = atcCount;
                                    hub.atcAirport = atcAirport;
                                    hub.atcLevel = atcLevel;
                                    hub.planeCount = planeCount;
                                    hub.helicopterCount = helicopterCount;
                                    hub.boatCount = boatCount;
                                    hub.vehicleCount = vehicleCount;
                                    hub.address = address;
                                    hub.port = port;
                                    hub.name = name;
                                    hub.about = about;
                                    hub.voip = voip;
                                    hub.eventText = eventText;
                                    hub.airport = airport;
                                    hub.activityCircle = activityCircle;
                                    hub.isGlobal = isGlobal;
                                    // A non-hub instance fills its empty note hub slots from
                                    // replies at protocol 10020 or later, first primary then
                                    // secondary, and fetches and subscribes to each at once.
                                    if (Settings.ReadInt32("Hub", 0) == 0 && version >= 10020)
                                    {
                                        if (primaryHub == null)
                                        {
                                            primaryHub = hub;
                                            RequestHubNotes(primaryHub.endPoint);
                                            SubscribeNotes(primaryHub.endPoint);
                                        }
                                        else if (secondaryHub == null)
                                        {
                                            secondaryHub = hub;
                                            RequestHubNotes(secondaryHub.endPoint);
                                            SubscribeNotes(secondaryHub.endPoint);
                                        }
                                    }
                                }
                                // The address book entry is matched by address alone and refreshed
                                // for hubs and non-hubs alike.
                                AddressBook.Entry entry = main.addressBook.entries.Find(b => b.endPoint.Address.Equals(endPoint.Address));
                                if (entry != null)
                                {
                                    entry.online = true;
                                    entry.expiresAt = main.ElapsedTime + HUB_EXPIRY;
                                    entry.hub = isHub;
                                    entry.userCount = userCount;
                                    entry.atcCount = atcCount;
                                    entry.atcAirport = atcAirport;
                                    entry.atcLevel = atcLevel;
                                    entry.planeCount = planeCount;
                                    entry.helicopterCount = helicopterCount;
                                    entry.boatCount = boatCount;
                                    entry.vehicleCount = vehicleCount;
                                }
                                break;
                            }
                        case MessageId.HubList:
                            {
                                ushort count = reader.ReadUInt16();
                                for (int index = 0; index < count; index++)
                                {
                                    LocalNode.NodeId listedNode = new LocalNode.NodeId(reader);
                                    ushort port = reader.ReadUInt16();
                                    // Listed nodes that are not known hubs are probed; RouteToHub
                                    // also skips nodes that are already pending.
                                    if (hubs.Find(h => h.node == listedNode) == null)
                                    {
                                        RouteToHub(listedNode, port);
                                    }
                                }
                                break;
                            }
                        case MessageId.RemoveObject:
                            {
                                main.sim.RemoveObject(node, reader.ReadUInt32());
                                break;
                            }
                        case MessageId.UserListRequest:
                            {
                                // Only a connected hub answers, because only hubs maintain users.
                                if (!localNode.Connected || Settings.ReadInt32("Hub", 0) != 1)
                                {
                                    break;
                                }
                                try
                                {
                                    SendUserList(endPoint);
                                }
                                catch (Exception ex)
                                {
                                    main.MonitorEvent("Failed to write user list message: " + ex.Message);
                                }
                                break;
                            }
                        case MessageId.UserList:
                            {
                                // The sender is matched to a known hub by address. Lists from
                                // unknown senders are ignored and the rest of the message is not
                                // read.
                                Hub hub = hubs.Find(h => h.endPoint.Address.Equals(endPoint.Address));
                                if (hub == null)
                                {
                                    break;
                                }
                                ushort count = reader.ReadUInt16();
                                for (int index = 0; index < count; index++)
                                {
                                    Guid guid = new Guid(reader.ReadBytes(16));
                                    User user;
                                    // Entries are keyed by guid and updated in place. An entry
                                    // with this instance's own guid is parsed into a discarded
                                    // User so the reader stays aligned without listing itself.
                                    if (!guid.Equals(main.guid))
                                    {
                                        user = hub.userList.Find(u => u.guid.Equals(guid));
                                        if (user == null)
                                        {
                                            user = new User();
                                            user.guid = guid;
                                            hub.userList.Add(user);
                                        }
                                    }
                                    else
                                    {
                                        user = new User();
                                    }
                                    // Each refresh extends the user's life by USER_EXPIRY, and the
                                    // hubs timer removes users not refreshed in time.
                                    user.expiresAt = main.ElapsedTime + USER_EXPIRY;
                                    byte flags = reader.ReadByte();
                                    user.atc = (flags & 1) != 0;
                                    user.ifr = (flags & 2) != 0;
                                    user.callsign = reader.ReadString();
                                    user.nickname = reader.ReadString();
                                    user.frequency = reader.ReadUInt16();
                                    user.latitude = reader.ReadSingle();
                                    user.longitude = reader.ReadSingle();
                                    user.altitude = reader.ReadUInt16();
                                    user.speed = reader.ReadUInt16();
                                    user.title = reader.ReadString();
                                    user.origin = reader.ReadString();
                                    user.destination = reader.ReadString();
                                    user.cruise = reader.ReadUInt16();
                                    user.level = reader.ReadByte();
                                    user.circle = reader.ReadByte();
                                    user.heading = reader.ReadUInt16();
                                }
                                break;
                            }
                        case MessageId.InstanceReply:
                            {
                                if (reader.ReadInt32() == 1)
                                {
                                    main.editionName = Program.MiddleString("", false, 1234);
                                    break;
                                }
                                main.editionName = Program.MiddleString("", false, 1234);
                                break;
                            }
                        case MessageId.NodeNotesRequest:
                            {
                                // Note requests are answered without checking the connection
                                // state.
                                SendNodeNotes(endPoint);
                                break;
                            }
                        case MessageId.HubNotesRequest:
                            {
                                SendHubNotes(endPoint);
                                break;
                            }
                        case MessageId.NotesSubscribe:
                            {
                                // A new subscriber is added with a placeholder value that is
                                // immediately replaced by its expiry; repeated subscribes just
                                // extend it.
                                if (!noteSubscribers.ContainsKey(endPoint))
                                {
                                    noteSubscribers.Add(endPoint, 0);
                                }
                                noteSubscribers[endPoint] = main.ElapsedTime + SUBSCRIBER_EXPIRY;
                                break;
                            }
                        case MessageId.Notes:
                            {
                                // A 0 marker byte means another author or note follows and any
                                // other value ends the list. Format 0 notes are parsed; other
                                // formats are skipped by their size. The second ushort is read and
                                // discarded.
                                for (byte more = reader.ReadByte(); more == 0; more = reader.ReadByte())
                                {
                                    Guid authorGuid = new Guid(reader.ReadBytes(16));
                                    string nickname = reader.ReadString();
                                    string callsign = reader.ReadString();
                                    for (byte moreNotes = reader.ReadByte(); moreNotes == 0; moreNotes = reader.ReadByte())
                                    {
                                        uint noteId = reader.ReadUInt32();
                                        ushort format = reader.ReadUInt16();
                                        reader.ReadUInt16();
                                        ushort size = reader.ReadUInt16();
                                        if (format == 0)
                                        {
                                            float age = reader.ReadSingle();
                                            ushort type = reader.ReadUInt16();
                                            string text = reader.ReadString();
                                            main.notes.AddNote(ref authorGuid, nickname, callsign, noteId, age, type, text);
                                        }
                                        else
                                        {
                                            reader.ReadBytes(size);
                                        }
                                    }
                                }
                                // The notes view is flagged once per message rather than once per
                                // note.
                                if (NotesOpen())
                                {
                                    main.notesChanged = true;
                                }
                                break;
                            }
                    }
                }
            }
            catch (Sim.ReadException ex)
            {
                main.MonitorEvent(ex.Message);
            }
        }

        /// <summary>
        /// Served from the cache when possible, where IPAddress.None marks a lookup that failed
        /// before. Otherwise it takes the first address from Dns.GetHostAddresses, whatever its
        /// family. Empty results and exceptions are cached as IPAddress.None and reported as false.
        /// </summary>
        public bool DnsLookup(string host, out IPAddress address)
        {
            if (dnsCache.ContainsKey(host))
            {
                address = dnsCache[host];
                if (!address.Equals(IPAddress.None))
                {
                    return true;
                }
                return false;
            }
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(host);
                if (addresses.Length == 0)
                {
                    dnsCache[host] = IPAddress.None;
                    address = IPAddress.None;
                    return false;
                }
                dnsCache[host] = addresses[0];
                address = addresses[0];
                return true;
            }
            catch (Exception ex)
            {
                main.MonitorEvent(ex.Message);
                dnsCache[host] = IPAddress.None;
                address = IPAddress.None;
                return false;
            }
        }

        /// <summary>
        /// An invalid node id stands for the local user, as in the other GetNode* methods. A
        /// connected peer gives its nickname, a node known only to localNode gives its endpoint
        /// text, and anything else gives an empty string.
        /// </summary>
        public string GetNodeName(LocalNode.NodeId node)
        {
            if (node.IsInvalid())
            {
                return Settings.ReadString("Nickname", MAX_NICKNAME_LENGTH);
            }
            if (connections.ContainsKey(node))
            {
                return connections[node].nickname;
            }
            IPEndPoint endPoint;
            if (localNode.GetNodeEndPoint(node, out endPoint))
            {
                return endPoint.ToString();
            }
            return "";
        }

        /// <summary>
        /// Guid.Empty is returned for a node with no Connection entry.
        /// </summary>
        public Guid GetNodeGuid(LocalNode.NodeId node)
        {
            if (node.IsInvalid())
            {
                return main.guid;
            }
            if (connections.ContainsKey(node))
            {
                return connections[node].guid;
            }
            return Guid.Empty;
        }

        public int GetNodeActivityCircle(LocalNode.NodeId node)
        {
            if (node.IsInvalid())
            {
                return Settings.ReadInt32("ActivityCircle", 40);
            }
            if (connections.ContainsKey(node))
            {
                return connections[node].activityCircle;
            }
            // Unknown nodes get 40, the same default a new Connection starts with.
            return 40;
        }

        /// <summary>
        /// Counts ATC positions, the local one first and then each connected peer. The airport and
        /// level come from the first one found, in that order. For example, no local ATC and two
        /// remote controllers give 2 with the first remote's airport. With none, it returns 0, an
        /// empty airport and level 2.
        /// </summary>
        public int GetAtcAirport(out string airport, out int level)
        {
            int result = 0;
            airport = "";
            level = 2;
            if (Settings.ReadInt32("Atc", 0) == 1 && Settings.ReadString("AtcAirport", 4).Length > 0)
            {
                if (result == 0)
                {
                    airport = Settings.ReadString("AtcAirport", 4).ToUpper();
                    level = Settings.ReadInt32("AtcLevel", 2);
                }
                result++;
            }
            foreach (Connection connection in connections.Values)
            {
                if (connection.atcActive && connection.atcAirport.Length > 0)
                {
                    if (result == 0)
                    {
                        airport = connection.atcAirport.ToUpper();
                        level = connection.atcLevel;
                    }
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// For the local node the airport is upper-cased and returned even when ATC is off, but the
        /// level stays 0 then. For a peer, the stored airport and level are returned with its
        /// active flag as the result.
        /// </summary>
        public bool GetNodeAtcAirport(LocalNode.NodeId node, out string airport, out int level)
        {
            airport = "";
            level = 0;
            if (node.IsInvalid())
            {
                airport = Settings.ReadString("AtcAirport", 4).ToUpper();
                if (Settings.ReadInt32("Atc", 0) == 1 && airport.Length > 0)
                {
                    level = Settings.ReadInt32("AtcLevel", 2);
                    return true;
                }
                return false;
            }
            if (connections.ContainsKey(node))
            {
                airport = connections[node].atcAirport;
                level = connections[node].atcLevel;
                return connections[node].atcActive;
            }
            return false;
        }

        public string GetNodeVersion(LocalNode.NodeId node)
        {
            if (node.IsInvalid())
            {
                return main.version;
            }
            if (connections.ContainsKey(node))
            {
                return connections[node].version;
            }
            return "";
        }

        public string GetNodeSimulator(LocalNode.NodeId node)
        {
            if (node.IsInvalid())
            {
                return main.sim.GetSimulatorName();
            }
            if (connections.ContainsKey(node))
            {
                return connections[node].simulator;
            }
            return "";
        }

        public bool IsNodeSimConnected(LocalNode.NodeId node)
        {
            if (node.IsInvalid())
            {
                return main.sim.Connected;
            }
            // A node without a Connection entry counts as not connected to a simulator.
            return connections.ContainsKey(node) && connections[node].simConnected;
        }

        public bool NotesOpen()
        {
            return notesOpen;
        }

        /// <summary>
        /// Chooses note hubs, which also subscribes to them, then requests their hub notes and
        /// opens the notes view. notesOpen is set last.
        /// </summary>
        public void OpenNotes()
        {
            SelectNoteHubs();
            if (primaryHub != null)
            {
                RequestHubNotes(primaryHub.endPoint);
            }
            if (secondaryHub != null)
            {
                RequestHubNotes(secondaryHub.endPoint);
            }
            main.notes.ShowNotes(0, "");
            notesOpen = true;
        }

        /// <summary>
        /// Forgets the note hubs and stops the periodic reselection in task().
        /// </summary>
        public void CloseNotes()
        {
            primaryHub = null;
            secondaryHub = null;
            notesOpen = false;
        }

        /// <summary>
        /// In hub mode no hubs are chosen. Otherwise the scan starts at a random hub and wraps
        /// around, taking the first two online hubs at protocol 10020 or later. For example, with 5
        /// hubs and a start of 3 the order is 3, 4, 0, 1, 2. Each chosen hub is sent a subscribe,
        /// which renews the subscription on every reselection.
        /// </summary>
        private void SelectNoteHubs()
        {
            primaryHub = null;
            secondaryHub = null;
            if (Settings.ReadInt32("Hub", 0) == 0)
            {
                // Random.Next never returns a negative number, so the modulo below always gives a
                // valid index.
                int start = new Random().Next();
                for (int offset = 0; offset < hubs.Count; offset++)
                {
                    int index = (start + offset) % hubs.Count;
                    if (hubs[index].online && hubs[index].protocolVersion >= 10020)
                    {
                        if (primaryHub == null)
                        {
                            primaryHub = hubs[index];
                        }
                        else if (secondaryHub == null)
                        {
                            secondaryHub = hubs[index];
                        }
                    }
                }
            }
            if (primaryHub != null)
            {
                SubscribeNotes(primaryHub.endPoint);
            }
            if (secondaryHub != null)
            {
                SubscribeNotes(secondaryHub.endPoint);
            }
        }

        public void AutoJoinUpdate()
        {
        }

        /// <summary>
        /// Sums the user entries currently held for every hub; the hubs timer has already dropped
        /// expired ones.
        /// </summary>
        public int GlobalUserCount
        {
            get
            {
                int count = 0;
                foreach (Hub hub in hubs)
                {
                    count += hub.userList.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Per-peer state with defaults used until the peer's first NodeStatus arrives.
        /// </summary>
        public class Connection
        {
            public ushort protocolVersion;
            public bool hub;
            public bool atcActive;
            public bool simConnected;
            public string nickname = "";
            public Guid guid = Guid.Empty;
            public string atcAirport = "";
            public int atcLevel = 2;
            public int atcFrequency = 22800;
            public byte activityCircle = 40;
            public string version = "";
            public string simulator = "";
        }

        /// <summary>
        /// Built either from a UserList message, through the empty constructor with fields set
        /// directly, or locally through the full constructor, which converts simulator values to
        /// wire sizes.
        /// </summary>
        public class User
        {
            public double expiresAt;
            public Guid guid;
            public bool atc;
            public string callsign;
            public string nickname;
            public ushort frequency;
            public float latitude;
            public float longitude;
            public ushort altitude;
            public ushort speed;
            public string title;
            public string origin;
            public string destination;
            public ushort cruise;
            public byte level;
            public byte circle;
            public bool ifr;
            public ushort heading;

            public User()
            {
            }

            public User(Guid guid, bool atc, string callsign, string nickname, int frequency, double latitude, double longitude, double altitude, Sim.Velocity velocity, string title, string origin, string destination, int cruise, int level, int circle, bool ifr, float heading)
            {
                this.guid = guid;
                this.atc = atc;
                this.callsign = callsign;
                this.nickname = nickname;
                this.frequency = (ushort)frequency;
                this.latitude = (float)latitude;
                this.longitude = (float)longitude;
                // Altitude is clamped to 0..20000 before the ushort cast; for example, 35000
                // becomes 20000.
                this.altitude = (ushort)Math.Max(0.0, Math.Min(20000.0, altitude));
                speed = 0;
                if (velocity != null)
                {
                    // Only the x and z velocity components count. For example, x=30 and z=40 give
                    // 50 m/s, which becomes 97 knots after truncation.
                    speed = (ushort)(Math.Sqrt(velocity.x * velocity.x + velocity.z * velocity.z) * MPS_TO_KNOTS);
                }
                this.title = title;
                this.origin = origin;
                this.destination = destination;
                this.cruise = (ushort)cruise;
                this.level = (byte)level;
                this.circle = (byte)circle;
                this.ifr = ifr;
                // Heading in radians becomes whole degrees; for example, π/2 becomes 90.
                this.heading = (ushort)(heading * RAD_TO_DEG);
            }
        }

        /// <summary>
        /// Fields written by saveHubsList persist across runs; online state, expiry, counts, score
        /// and users are runtime only.
        /// </summary>
        public class Hub
        {
            public LocalNode.NodeId node;
            public DateTime timestamp;
            public ushort protocolVersion;
            public bool online;
            public double expiresAt;
            public ushort userCount;
            public ushort atcCount;
            public ushort planeCount;
            public ushort helicopterCount;
            public ushort boatCount;
            public ushort vehicleCount;
            public double score;
            public bool isGlobal;
            public IPEndPoint endPoint = new IPEndPoint(0L, DEFAULT_PORT);
            public string address = "";
            public ushort port = DEFAULT_PORT;
            public Guid guid = Guid.Empty;
            public string version = "0.0.0";
            public string name = "";
            public string about = "";
            public string voip = "";
            public string eventText = "";
            public string airport = "";
            public int activityCircle = 40;
            public string atcAirport = "";
            public int atcLevel = 2;
            public List<User> userList = new List<User>();
        }

        /// <summary>
        /// Each value is sent as a short right after the protocol version, so existing numbers must
        /// stay as they are for peers to understand each other.
        /// </summary>
        private enum MessageId
        {
            ObjectPosition = 0,
            AircraftPosition = 1,
            FlightControls = 2,
            Lights = 3,
            Avionics = 4,
            Engine = 5,
            FuelTank = 6,
            Gear = 7,
            Payload = 8,
            Variables = 9,
            WeatherRequest = 10,
            WeatherReply = 11,
            WeatherUpdate = 12,
            NodeStatus = 13,
            StatusRequest = 14,
            StatusReply = 15,
            HubList = 16,
            RemoveObject = 17,
            UserListRequest = 18,
            UserList = 19,
            Announce = 20,
            Transponder = 21,
            Instance = 22,
            InstanceReply = 23,
            NodeNotesRequest = 24,
            HubNotesRequest = 25,
            NotesSubscribe = 26,
            Reserved = 27,
            Notes = 28,
        }
    }
}
