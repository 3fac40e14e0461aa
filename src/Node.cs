/*
 * Runs a small peer-to-peer network over one UDP socket: one node starts a network with Create,
 * others enter it through a known member with Join, and members tell each other about peers with
 * Add messages. Outgoing messages are built in one shared buffer behind a 12-byte header
 * (preamble, flags, message index, segment number and count, sender's last address byte, sender
 * id, destination id). A caller starts one with BeginMessage, writes the body, then calls a Send
 * overload. Reliable messages are kept in BroadcastHistory, split into MTU-sized segments and
 * resent until acknowledged, and incoming segments are reassembled in BufferedMessage. Process
 * must be called repeatedly: it retransmits, drains the socket through ProcessMessage, pings peers
 * to pick direct or relayed routes, and drops expired peers and relay counters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;

namespace JoinFS
{
    public class Node
    {
        /// <summary>
        /// Moves to Joining on Join and to Active on a Start reply or Create, then back to Idle on
        /// Leave.
        /// </summary>
        public enum State
        {
            Idle,    // Not joined to any network, not accepting connections
            Joining, // Attempting to join a network
            Active   // Joined to network and accepting connections
        };

        /// <summary>
        /// Written as an int16 right after the header of messages flagged MESSAGE_FLAG_NODE; the
        /// member order gives the wire values, so reordering changes the protocol.
        /// </summary>
        private enum Command
        {
            Join,
            Start,
            Add,
            Leave,
            Ping,
            Pong,
            Ack
        };

        /// <summary>
        /// Lifetimes in seconds: a peer is dropped 30 s after its last confirmed contact, a direct
        /// route lapses 10 s after its last Pong, partial received messages last 240 s and
        /// unacknowledged reliable sends 180 s.
        /// </summary>
        private const int CONNECTION_EXPIRE_TIME = 30;
        private const int ROUTE_EXPIRE_TIME = 10;
        private const int RECEIVE_EXPIRE_TIME = 240;
        private const int SEND_EXPIRE_TIME = 180;
        /// <summary>
        /// Every packet starts with this value; ProcessMessage ignores packets whose first int16
        /// differs.
        /// </summary>
        private const short MESSAGE_PREAMBLE = 20000;

        /// <summary>
        /// Byte offsets of the header fields as BinaryWriter writes them (little-endian). Each
        /// segment carries its own copy of the header; the segment fields are patched by
        /// BroadcastHistory and the destination by Send.
        /// </summary>
        private const int MESSAGE_PREAMBLE_LOC = 0;       // int16
        private const int MESSAGE_FLAGS_LOC = 2;          // uint8
        private const int MESSAGE_INDEX_LOC = 3;          // uint16
        private const int MESSAGE_SEGMENT_LOC = 5;        // uint8
        private const int MESSAGE_NUMSEGMENTS_LOC = 6;    // uint8
        private const int MESSAGE_LOCAL_LOC = 7;          // uint8
        private const int MESSAGE_FROM_LOC = 8;           // uint16
        private const int MESSAGE_TO_LOC = 10;            // uint16
        private const int HEADER_SIZE = 12;

        /// <summary>
        /// NODE marks internal commands rather than application data, RELIABLE asks for an Ack and
        /// buffering, and TUN marks a packet that has already been relayed once so no node relays
        /// it again.
        /// </summary>
        private const byte MESSAGE_FLAG_NODE = 1;
        private const byte MESSAGE_FLAG_RELIABLE = 2;
        private const byte MESSAGE_FLAG_TUN = 4;

        /// <summary>
        /// Set in a Ping body when the sender has world set; the receiver copies it into that
        /// peer's Connection.world.
        /// </summary>
        private const byte PING_FLAG_WORLD = 1;

        /// <summary>
        /// MTU is the largest body, header excluded, per reliable segment; MAX_ROUTES limits how
        /// many distinct origins this node relays for, counted through routeTimes.
        /// </summary>
        private const int MTU = 1000;
        private const int MAX_ROUTES = 10;

        /// <summary>
        /// Seconds between ping rounds, shared by every Node instance.
        /// </summary>
        private static int pingPeriod = 1;

        /// <summary>
        /// Callbacks run synchronously from Process, Receive or the public calls, each checked for
        /// null first: completion of a join, a new peer, a route change, a first direct route, a
        /// departure, an error text and an application payload.
        /// </summary>
        public connectCompleteHandler connectComplete;
        public joinedHandler nodeJoin;
        public routeHandler nodeRoute;
        public startHandler nodeEstablished;
        public leftHandler nodeLeave;
        public errorHandler nodeError;
        public messageHandler receiveNotify;

        /// <summary>
        /// buffer and writer hold the one outgoing message being built; receiveBuffer and reader
        /// hold the current incoming packet. Command handling builds replies in the same buffer, so
        /// a message begun by a caller has to be sent before Process runs again.
        /// </summary>
        private System.IO.MemoryStream buffer;
        private System.IO.BinaryWriter writer;
        private System.IO.MemoryStream receiveBuffer;
        private System.IO.BinaryReader reader;

        /// <summary>
        /// Describe the message now in buffer; Send reads them, and SendAll and Send(ushort)
        /// overwrite messageTo for each destination.
        /// </summary>
        private ushort messageTo;
        private bool reliable;
        private ushort messageId;

        /// <summary>
        /// world stops this node from relaying or answering pings on behalf of other peers, and it
        /// is announced to peers through the ping flag.
        /// </summary>
        private UdpClient udpClient;
        public int port;
        public bool world;
        /// <summary>
        /// uid is the network id shared by members, 0 outside a network; localId is this node's id
        /// within it, 0 until assigned. Leave, Add and Ping messages with another uid are ignored.
        /// </summary>
        private uint uid;
        private ushort localId;
        private State currentState;
        /// <summary>
        /// Earliest time for the next ping round.
        /// </summary>
        private DateTime pingTime;

        /// <summary>
        /// Known peers keyed by node id.
        /// </summary>
        private Dictionary<ushort, Connection> connections = new Dictionary<ushort, Connection>();
        private List<IPAddress> beaconAddresses = new List<IPAddress>();

        /// <summary>
        /// Index for the next reliable message, seeded in the constructor and incremented for each
        /// one; unreliable messages use index 0.
        /// </summary>
        private ushort messageIndex = 1;
        /// <summary>
        /// Reliable messages awaiting acknowledgement. broadcastFree collects entries to remove
        /// afterwards, because a List cannot change while foreach runs over it.
        /// </summary>
        private List<BroadcastHistory> broadcasts = new List<BroadcastHistory>();
        private List<BroadcastHistory> broadcastFree = new List<BroadcastHistory>();

        /// <summary>
        /// Reassembly state keyed by sender endpoint and message index. Delivered entries stay,
        /// emptied, so retransmitted copies are recognised until the entry expires; receivedExpire
        /// is the removal scratch list.
        /// </summary>
        private List<BufferedMessage> receiveMessages = new List<BufferedMessage>();
        private List<BufferedMessage> receivedExpire = new List<BufferedMessage>();

        /// <summary>
        /// Scratch list of peer ids removed after a pass over connections.
        /// </summary>
        private List<ushort> removedExpire = new List<ushort>();

        /// <summary>
        /// The last byte of this host's IPv4 address goes into every header, so a peer that sees
        /// the packet arrive from the shared public address can rebuild the sender's LAN address.
        /// </summary>
        private IPAddress localAddress = IPAddress.Loopback;
        private byte localAddressEnd = 255;

        /// <summary>
        /// This host's public address. It is advertised in place of LAN peers' addresses, and
        /// packets arriving from it are taken to come from the LAN host named by the header's last
        /// byte.
        /// </summary>
        public IPAddress InternetAddress = IPAddress.None;

        /// <summary>
        /// For each origin whose packets this node relayed, the time five seconds after the last
        /// one; CleanupRoutes drops stale entries, and the count limits relaying to MAX_ROUTES
        /// origins.
        /// </summary>
        private Dictionary<ushort, DateTime> routeTimes = new Dictionary<ushort, DateTime>();
        private List<ushort> expiredRouteTimes = new List<ushort>();

        /// <summary>
        /// Both streams start with 1024 bytes of capacity and grow as needed; the cast keeps the
        /// low 16 bits of Common.UID for the first message index.
        /// </summary>
        public Node()
        {
            buffer = new MemoryStream(1024);
            writer = new BinaryWriter(buffer);
            receiveBuffer = new MemoryStream(1024);
            reader = new BinaryReader(receiveBuffer);

            uid = 0;
            localId = 0;

            messageIndex = (ushort)Common.UID();
        }

        /// <summary>
        /// True from Open until Close.
        /// </summary>
        public bool connected { get { return udpClient != null; } }

        /// <summary>
        /// Closes any earlier socket, which also leaves the network, then binds a new IPv4 UDP
        /// socket on port.
        /// </summary>
        public void Open(int port)
        {
            Close();
            this.port = port;
            udpClient = new UdpClient(this.port, AddressFamily.InterNetwork);

            // Disable connection reset on sends to unreachable ports
            uint IOC_IN = 0x80000000;
            uint IOC_VENDOR = 0x18000000;
            uint SIO_UDP_CONNRESET_FIXED = IOC_IN | IOC_VENDOR | 12;
            udpClient.Client.IOControl((int)SIO_UDP_CONNRESET_FIXED, new byte[] { Convert.ToByte(false) }, null);
        }

        /// <summary>
        /// Leave runs first because it needs the open socket to tell peers about the departure.
        /// </summary>
        public void Close()
        {
            Leave();
            if (connected)
            {
                udpClient.Close();
                udpClient = null;
            }
        }

        public uint identifier { get { return uid; } }

        /// <summary>
        /// The setter reads byte index 3, so the value is expected to be an IPv4 address.
        /// </summary>
        public System.Net.IPAddress LocalAddress
        {
            get { return localAddress; }
            set
            {
                localAddress = value;
                // Cache for fast message sending
                localAddressEnd = localAddress.GetAddressBytes()[3];
            }
        }

        public State state
        {
            get { return currentState; }
        }

        public bool active
        {
            get { return state == State.Active; }
        }

        public delegate void connectCompleteHandler();
        public delegate void joinedHandler(ushort id, IPEndPoint addr);
        public delegate void routeHandler(ushort id, ushort destination);
        public delegate void leftHandler(ushort id);
        public delegate void startHandler(ushort id);
        public delegate void errorHandler(string reason);
        public delegate void messageHandler(IPEndPoint source, ushort id, BinaryReader message);

        private IPAddress MakeLocalAddress(byte end)
        {
            byte[] addr = localAddress.GetAddressBytes();
            addr[3] = end;
            return new IPAddress(addr);
        }

        private bool SameNetwork(IPAddress addr)
        {
            byte[] addrBytes = addr.GetAddressBytes();
            byte[] localBytes = LocalAddress.GetAddressBytes();
            return addrBytes[0] == localBytes[0] && addrBytes[1] == localBytes[1] && addrBytes[2] == localBytes[2];
        }

        /// <summary>
        /// This node's id within the network, 0 when not joined.
        /// </summary>
        public ushort ConnectionAddress()
        {
            return localId;
        }

        public int connectionCount
        {
            get { return connections.Count; }
        }
        /// <summary>
        /// A copy of the current peer ids, unaffected by later changes to connections.
        /// </summary>
        public ushort[] GetConnections()
        {
            ushort[] conns = new ushort[connectionCount];
            connections.Keys.CopyTo(conns, 0);
            return conns;
        }
        public bool ConnectionAddress(ushort id, out IPEndPoint addr)
        {
            if (connections.ContainsKey(id))
            {
                addr = connections[id].address;
                return true;
            }
            addr = new IPEndPoint(0, 0);
            return false;
        }
        /// <summary>
        /// uplink is the endpoint that packets for this peer are actually sent to: the peer itself,
        /// or a relay chosen from Pong replies.
        /// </summary>
        public bool ConnectionUplink(ushort id, out IPEndPoint addr)
        {
            if (connections.ContainsKey(id))
            {
                addr = connections[id].uplink;
                return true;
            }
            addr = new IPEndPoint(0, 0);
            return false;
        }
        /// <summary>
        /// The given id shares its own address, so a known id always finds a match, possibly
        /// itself; 0 is returned when nothing matches.
        /// </summary>
        public ushort ConnectionFromAddress(ushort remoteAddress)
        ///< Search for the first id which shares the address of this id
        {
            IPEndPoint addr;
            ConnectionAddress(remoteAddress, out addr);
            foreach (KeyValuePair<ushort, Connection> entry in connections)
            {
                if (entry.Value.address.Equals(addr))
                {
                    return entry.Key;
                }
            }
            return 0;
        }
        /// <summary>
        /// tunnel is true once the peer has confirmed itself through its own Join or a Ping
        /// addressed to us (see AddConnection and Reset).
        /// </summary>
        public bool ConnectionTunneled(ushort id)
        {
            return connections.ContainsKey(id) && connections[id].tunnel;
        }
        /// <summary>
        /// direct becomes true when a Pong about the peer arrives, and Process clears it when
        /// routeExpires passes.
        /// </summary>
        public bool ConnectionDirect(ushort id)
        {
            return connections.ContainsKey(id) && connections[id].direct;
        }
        /// <summary>
        /// Holds the world flag from the peer's last Ping.
        /// </summary>
        public bool ConnectionWorld(ushort id)
        {
            return connections.ContainsKey(id) && connections[id].world;
        }
        /// <summary>
        /// Round trip in seconds of the chosen route, measured in Pong handling; 0 until one is
        /// measured and 9999 for unknown ids.
        /// </summary>
        public float ConnectionProximity(ushort id)
        {
            if (connections.ContainsKey(id))
            {
                return connections[id].time;
            }
            return 9999.0f;
        }

        /// <summary>
        /// Adds a peer or refreshes it. A new peer is first announced to every existing connection
        /// with a reliable Add, before it is inserted so it is not told about itself, then stored,
        /// pinged and reported through nodeJoin. confirmed means the packet came from the peer
        /// itself; for a known peer it only resets the expiry.
        /// </summary>
        private void AddConnection(ushort id, IPEndPoint addr, byte end, bool confirmed)
        {
            // Ignore yourself
            if (id == localId)
            {
                return;
            }
            // Already known?
            if (connections.ContainsKey(id))
            {
                if (confirmed)
                {
                    // Ensure this is up to date
                    connections[id].Reset();
                }
            }
            else
            {
                // Introduce the new connection to the existing ones
                BeginNodeMessage(0, true);

                writer.Write((short)Command.Add);
                writer.Write(uid);
                writer.Write(id);
                // A peer on our /24 is advertised as our public address plus its last octet, so
                // remote nodes reach it through the shared address and LAN nodes rebuild its local
                // address from the end byte.
                if (SameNetwork(addr.Address))
                {
                    writer.Write(InternetAddress.ToString());
                }
                else
                {
                    writer.Write(addr.Address.ToString());
                }
                writer.Write(end);
                writer.Write(addr.Port);
                SendAll();

                // Ensure message has correct address for new connection
                if (addr.Address.Equals(InternetAddress))
                {
                    // The reverse case: an endpoint given as our own public address is a LAN host,
                    // so its local address is stored instead.
                    addr.Address = MakeLocalAddress(end);
                }

                Connection c = new Connection(addr, end, SameNetwork(addr.Address), confirmed);
                if (connections.ContainsKey(id) && nodeError != null)
                {
                    nodeError.Invoke("Duplicate network ID detected.");
                }
                connections.Add(id, c);

                // Send ping
                SendPing(id, addr, id);

                // Notify node
                if (nodeJoin != null)
                {
                    nodeJoin.Invoke(id, addr);
                }
            }
        }
        /// <summary>
        /// Builds the same header as BeginMessage but with MESSAGE_FLAG_NODE set; it resets the
        /// shared buffer, so any message a caller was building is lost.
        /// </summary>
        private void BeginNodeMessage(ushort to, bool reliable)
        {
            messageTo = to;
            this.reliable = reliable;
            if (reliable)
            {
                // A reliable message takes the next index. Unreliable ones use 0 and are never
                // acknowledged, because RELIABLE stays clear.
                messageId = messageIndex++;
            }
            else
            {
                messageId = 0;
            }
            buffer.SetLength(0);
            // The write order must match the *_LOC offsets: preamble 0, flags 2, index 3, segment
            // 5, count 6, last byte 7, sender 8, destination 10.
            writer.Write(MESSAGE_PREAMBLE);
            byte flags = 0;
            flags |= MESSAGE_FLAG_NODE;
            if (this.reliable)
            {
                flags |= MESSAGE_FLAG_RELIABLE;
            }

            writer.Write(flags);
            writer.Write(messageId);
            writer.Write((byte)0);           // segment index
            writer.Write((byte)1);           // num segments
            writer.Write(localAddressEnd);
            writer.Write(localId);
            writer.Write(messageTo);
        }
        /// <summary>
        /// Starts an application message and returns the shared writer for its body; the caller
        /// then calls Send(IPEndPoint), Send(ushort) or SendAll. NODE stays clear, so the receiver
        /// hands the body to receiveNotify.
        /// </summary>
        public BinaryWriter BeginMessage(ushort to, bool reliable)
        {
            messageTo = to;
            this.reliable = reliable;
            if (reliable)
            {
                messageId = messageIndex++;
            }
            else
            {
                messageId = 0;
            }
            buffer.SetLength(0);
            writer.Write(MESSAGE_PREAMBLE);
            byte flags = 0;
            if (this.reliable)
            {
                flags |= MESSAGE_FLAG_RELIABLE;
            }

            writer.Write(flags);
            writer.Write(messageId);
            writer.Write((byte)0);           // segment index
            writer.Write((byte)1);           // num segments
            writer.Write(localAddressEnd);
            writer.Write(localId);
            writer.Write(messageTo);
            return writer;
        }
        /// <summary>
        /// Writes messageTo into buffer at the destination offset, then either queues a reliable
        /// copy in broadcasts, which Retransmit sends on its next pass, or sends the data at once.
        /// </summary>
        private void Send(IPEndPoint addr, byte[] data, int size)
        {
            // A missing endpoint, a closed socket or a packet shorter than a header is dropped
            // without notice.
            if (addr == null || !connected || size < HEADER_SIZE)
            {
                // Bad message
                return;
            }
            // Fill in destination id
            buffer.Position = MESSAGE_TO_LOC;
            writer.Write(messageTo);

            if (reliable)
            {    // Buffer for retransmission
                // For a known id the record keeps the peer's own address; Retransmit looks up its
                // current uplink again on each attempt, and Ack matching compares the stored
                // address only for unaddressed records.
                IPEndPoint send;
                // Route message
                if (messageTo != 0 && connections.ContainsKey(messageTo))
                {
                    send = connections[messageTo].address;
                }
                else
                {
                    send = addr;
                }
                broadcasts.Add(new BroadcastHistory(messageId, messageTo, send, data, size));
            }
            else
            {
                try
                {
                    // Socket errors are reported through nodeError with the endpoint and are not
                    // rethrown.
                    udpClient.Send(data, size, addr);
                }
                catch (Exception ex)
                {
                    if (nodeError != null)
                    {
                        nodeError.Invoke(ex.Message + ", " + addr.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Uses buffer.Length as the size, because GetBuffer returns the whole backing array, which
        /// can be longer than the message.
        /// </summary>
        public void Send(IPEndPoint addr)
        {
            Send(addr, buffer.GetBuffer(), (int)buffer.Length);
        }
        /// <summary>
        /// Sends nothing for an unknown id; otherwise addresses the header to the id and sends
        /// through its uplink, which may be a relay.
        /// </summary>
        public void Send(ushort address)
        {
            if (connections.ContainsKey(address))
            {
                Connection c = connections[address];
                messageTo = address;
                Send(c.uplink);
            }
        }
        /// <summary>
        /// Sends one copy per connection with that peer's id patched into the header, so a reliable
        /// SendAll creates one BroadcastHistory per peer.
        /// </summary>
        private void SendAll(byte[] data, int size)
        {
            foreach (KeyValuePair<ushort, Connection> entry in connections)
            {
                messageTo = entry.Key;
                Send(entry.Value.uplink, data, size);
            }
        }
        public void SendAll()
        {
            SendAll(buffer.GetBuffer(), (int)buffer.Length);
        }
        /// <summary>
        /// Strings that do not parse as an IP address are ignored.
        /// </summary>
        public void AddBeacon(string addstr)
        {
            IPAddress addr;
            if (IPAddress.TryParse(addstr, out addr))
            {
                beaconAddresses.Add(addr);
            }
        }
        /// <summary>
        /// Decodes the packet in receiveBuffer, reading from the reader's position, which Receive
        /// sets to 0. It relays packets meant for other ids, acknowledges and reassembles reliable
        /// ones, hands application data to receiveNotify and carries out node commands. step
        /// records how far decoding got and goes into the nodeError text when a read throws.
        /// </summary>
        private void ProcessMessage(IPEndPoint source)
        {
            int step = 0;

            // Guard against unavoidable malformed messages
            try
            {
                // Packets with another preamble are ignored without an error.
                if (reader.ReadInt16() == MESSAGE_PREAMBLE)
                {
                    byte flags = reader.ReadByte();
                    ushort index = reader.ReadUInt16();
                    byte locIndex = reader.ReadByte();
                    byte numSegments = reader.ReadByte();
                    byte end = reader.ReadByte();
                    step = 1;
                    ushort origin = reader.ReadUInt16();
                    ushort destination = reader.ReadUInt16();
                    step = 2;

                    // Update source entry
                    Connection sc = null;
                    if (connections.ContainsKey(origin))
                    {
                        sc = connections[origin];
                    }

                    // A packet from our own public address comes from a host behind the same
                    // address, so its LAN address is rebuilt from the header's last byte.
                    if (source.Address.Equals(InternetAddress))
                    {
                        source.Address = MakeLocalAddress(end);
                    }

                    // For a peer with a direct route, replies go to its chosen uplink rather than
                    // to whoever delivered the packet.
                    if (sc != null && sc.direct)
                    {
                        source = sc.uplink;
                    }

                    // Ignore own messages
                    if (localId != 0 && origin == localId)
                    {
                        return;
                    }

                    // Destination 0 means an unaddressed message and is handled here; until a
                    // local id is assigned, every packet is handled here.
                    if (destination != localId && destination != 0 && localId != 0)
                    {
                        // Forward messages for other nodes
                        if ((flags & MESSAGE_FLAG_TUN) == 0 && !world &&
                            connections.ContainsKey(destination) &&
                            connections[destination].Symmetric &&
                            (routeTimes.Count < MAX_ROUTES || routeTimes.ContainsKey(origin)))
                        {
                            // Relays only when the packet was not relayed before, world is off,
                            // the target is known and reached at its own IP, and fewer than
                            // MAX_ROUTES origins are relayed or this origin already is. The raw
                            // packet is resent unreliably with TUN set and is not acknowledged
                            // here.
                            messageTo = destination;
                            reliable = false;
                            byte[] sendbuffer = receiveBuffer.GetBuffer();
                            sendbuffer[MESSAGE_FLAGS_LOC] |= MESSAGE_FLAG_TUN;

                            Send(connections[destination].address, sendbuffer,
                                (int)receiveBuffer.Length);

                            // Measure message rate
                            routeTimes[origin] = DateTime.Now.AddSeconds(5);
                        }
                        // Packets for other ids are never processed locally, whether they were
                        // relayed or dropped.
                        return;
                    }

                    // Every reliable segment is acknowledged with its index and segment number,
                    // duplicates included, because an earlier Ack may have been lost.
                    if ((flags & MESSAGE_FLAG_RELIABLE) != 0)
                    {
                        // Acknowledge the segment
                        BeginNodeMessage(origin, false);
                        writer.Write((short)Command.Ack);
                        writer.Write(index);
                        writer.Write(locIndex);
                        Send(source);

                        // Reassembly is keyed by the peer's stored address when the sender is
                        // known, otherwise by the packet's source, together with the message
                        // index.
                        IPEndPoint send;
                        if (sc != null)
                        {
                            send = sc.address;
                        }
                        else
                        {
                            send = source;
                        }

                        // Accumulate partial messages
                        BufferedMessage mess = receiveMessages.Find(delegate(BufferedMessage b) { return b.source.Equals(send) && b.id == index; });

                        // The segment count in the first segment to arrive sizes the slot array.
                        if (mess == null)
                        {
                            mess = new BufferedMessage(send, index, numSegments);
                            receiveMessages.Add(mess);
                        }

                        // Already received this message
                        if (mess.received)
                        {
                            // An emptied entry means this index from this sender was already
                            // delivered; it stays until expiry to filter retransmissions.
                            return;
                        }

                        // A single-segment message is delivered straight from receiveBuffer, and
                        // clearing the entry marks it delivered.
                        if (numSegments == 1)
                        {
                            mess.Clear();
                        }
                        else
                        {
                            // Retain this segment
                            if (locIndex < mess.segments.Length && mess.segments[locIndex] == null)
                            {
                                // Each stored segment keeps its header; out-of-range or repeated
                                // segment numbers are ignored.
                                mess.segments[locIndex] = new BufferedMessage.FragmentBuffer(receiveBuffer.GetBuffer(), (int)receiveBuffer.Length);
                            }

                            // Once every slot is filled, receiveBuffer becomes the first segment's
                            // header followed by each body in order: segments of 1012, 1012 and
                            // 512 bytes give 12 + 1000 + 1000 + 500 = 2512 bytes, and reading
                            // resumes right after the header.
                            if (mess.complete)
                            {
                                // Build a new message from multiple segments
                                receiveBuffer.SetLength(0);
                                receiveBuffer.Write(mess.segments[0].buffer, 0, HEADER_SIZE);
                                foreach (BufferedMessage.FragmentBuffer part in mess.segments)
                                {
                                    receiveBuffer.Write(part.buffer, HEADER_SIZE,
                                        part.buffer.Length - HEADER_SIZE);
                                }

                                // Skip past header - continue processing
                                reader.BaseStream.Seek(HEADER_SIZE, SeekOrigin.Begin);
                                mess.Clear();
                            }
                            else
                            {
                                // Waits for the remaining segments.
                                return;
                            }
                        }
                    }

                    // Without the NODE flag the body belongs to the application, and the reader
                    // already points at its start.
                    if ((flags & MESSAGE_FLAG_NODE) == 0)
                    {
                        // Pass user messages on
                        if (receiveNotify != null)
                        {
                            // Exceptions thrown by the handler are also caught below and reported
                            // as read failures.
                            step = 3;
                            receiveNotify.Invoke(source, origin, reader);
                        }
                        return;
                    }

                    // Get the message command to process
                    short command = reader.ReadInt16();
                    step = 4;
                    // Unknown command values reach default and are ignored.
                    switch ((Command)command)
                    {
                        // Runs on an existing member. The joiner gets an id, reusing one already
                        // bound to its endpoint, and a Start reply with the network id, its new id
                        // and every known peer; it is then added, which announces it to the
                        // others.
                        case Command.Join:
                            {
                                step = 5;

                                // Reuse the id of a known address
                                foreach (KeyValuePair<ushort, Connection> entry in connections)
                                {
                                    if (entry.Value.address.Equals(source))
                                    {
                                        origin = entry.Key;
                                        break;
                                    }
                                }
                                // Pick a unique id
                                if (origin == 0)
                                {
                                    // Starts from a random 16-bit value and steps past 0, our own
                                    // id and ids in use: if 0x1234 and 0x1235 are taken, the
                                    // joiner gets 0x1236.
                                    origin = (ushort)(Common.UID() & 0xffff);
                                    while (origin == 0 || origin == localId || connections.ContainsKey(origin))
                                    {
                                        origin++;
                                    }
                                }

                                // Start is reliable but addressed to id 0, so the joiner's Ack is
                                // matched by endpoint.
                                BeginNodeMessage(0, true);
                                writer.Write((short)Command.Start);
                                writer.Write(uid);
                                writer.Write(origin);
                                writer.Write((short)connections.Count);
                                foreach (KeyValuePair<ushort, Connection> entry in connections)
                                {
                                    writer.Write(entry.Key);
                                    // LAN peers are listed as our public address plus their own
                                    // last byte, the same encoding AddConnection uses for Add.
                                    if (entry.Value.lan)
                                    {
                                        writer.Write(InternetAddress.ToString());
                                    }
                                    else
                                    {
                                        writer.Write(entry.Value.address.Address.ToString());
                                    }
                                    writer.Write(entry.Value.localAddressEnd);
                                    writer.Write(entry.Value.address.Port);
                                }
                                Send(source);

                                // Add new entry
                                AddConnection(origin, source, end, true);
                                break;
                            }

                        // Accepted only while joining, so retransmitted copies arriving after
                        // activation are ignored, though they are still acknowledged above.
                        case Command.Start:
                            {
                                if (state != State.Joining)
                                {
                                    break;
                                }

                                step = 6;
                                // Record the network id
                                uid = reader.ReadUInt32();

                                step = 7;
                                // Receive id from host
                                localId = reader.ReadUInt16();
                                // The node becomes Active before the peer list is read, so
                                // connectComplete fires even if a later read fails.
                                currentState = State.Active;
                                // Notify of completion
                                if (connectComplete != null)
                                {
                                    connectComplete.Invoke();
                                }

                                step = 8;
                                // Add each connection
                                int num = reader.ReadInt16();
                                // Each entry is an id, an address string, a last byte and a port,
                                // in the order the Join case writes them; listed peers are added
                                // unconfirmed.
                                for (int i = 0; i < num; ++i)
                                {
                                    ushort id = reader.ReadUInt16();
                                    IPAddress removeAddress = IPAddress.Parse(reader.ReadString());
                                    byte connectionEnd = reader.ReadByte();
                                    int getStreamPort = reader.ReadInt32();

                                    if (id != localId)
                                    {
                                        AddConnection(id, new IPEndPoint(removeAddress, getStreamPort), connectionEnd, false);
                                    }
                                }
                                break;
                            }

                        // Ignored unless the network id matches. Removes the sender's connection
                        // and relay counter, then drops pending reliable messages addressed to
                        // that id or sent unaddressed to the sender's endpoint.
                        case Command.Leave:
                            {
                                // Other node is leaving
                                step = 9;
                                if (reader.ReadUInt32() != uid)
                                {
                                    break;
                                }

                                if (sc != null)
                                {
                                    connections.Remove(origin);

                                    routeTimes.Remove(origin);

                                    // Notify node
                                    if (nodeLeave != null)
                                    {
                                        nodeLeave.Invoke(origin);
                                    }

                                    // Remove messages waiting for it
                                    foreach (BroadcastHistory b in broadcasts)
                                    {
                                        if (b.to == origin)
                                        {
                                            broadcastFree.Add(b);
                                        }
                                    }
                                }

                                // Remove any unaddressed messages to its address
                                foreach (BroadcastHistory b in broadcasts)
                                {
                                    if (b.to == 0 && b.addr.Equals(source))
                                    {
                                        broadcastFree.Add(b);
                                    }
                                }

                                // Removal comes after the scans, because broadcasts is being
                                // enumerated above.
                                foreach (BroadcastHistory b in broadcastFree)
                                {
                                    broadcasts.Remove(b);
                                }
                                broadcastFree.Clear();
                                break;
                            }

                        // Introduces a peer that another member learned about; it is added
                        // unconfirmed, and only when the network id matches.
                        case Command.Add:
                            {
                                // New node introduced
                                step = 10;
                                uint testuid = reader.ReadUInt32();

                                step = 11;
                                ushort newid = reader.ReadUInt16();
                                IPAddress newaddr = IPAddress.Parse(reader.ReadString());
                                byte newend = reader.ReadByte();
                                step = 12;

                                int newStreamPort = reader.ReadInt32();

                                if (testuid != uid)
                                {
                                    break;
                                }

                                AddConnection(newid, new IPEndPoint(newaddr, newStreamPort), newend, false);
                                break;
                            }

                        // Either the ping targets this node, so the sender is confirmed as a peer
                        // and gets a Pong echoing the target and timestamp, or it asks whether
                        // this node can reach the target, and a direct peer reached at its own IP
                        // is answered for so the asker may route through us.
                        case Command.Ping:
                            {
                                step = 13;
                                uint testuid = reader.ReadUInt32();

                                step = 14;
                                ushort id = reader.ReadUInt16();
                                step = 15;
                                long timestamp = reader.ReadInt64();
                                byte pingFlags = reader.ReadByte();
                                if (testuid != uid)
                                {
                                    break;
                                }

                                // The world flag is recorded only for senders that are already
                                // known.
                                if (sc != null)
                                {
                                    sc.world = (pingFlags & PING_FLAG_WORLD) != 0;
                                }

                                if (id == localId)
                                {
                                    // A sender without an id (origin 0) gets the Pong but is not
                                    // added.
                                    if (origin != 0)
                                    {
                                        AddConnection(origin, source, end, true);
                                    }

                                    // Send a pong back
                                    BeginNodeMessage(origin, false);
                                    writer.Write((short)Command.Pong);
                                    writer.Write(id);
                                    writer.Write(timestamp);
                                    Send(source);
                                    break;
                                }

                                // Answer on behalf of a directly reachable node
                                if (world || routeTimes.Count >= MAX_ROUTES || !connections.ContainsKey(id))
                                {
                                    break;
                                }

                                // Refused in world mode, at the relay limit or for unknown
                                // targets; the target must also be direct and reached at its own
                                // IP.
                                Connection entry = connections[id];
                                if (!entry.direct || !entry.Symmetric)
                                {
                                    break;
                                }

                                BeginNodeMessage(origin, false);
                                writer.Write((short)Command.Pong);
                                writer.Write(id);
                                writer.Write(timestamp);
                                Send(source);
                                break;
                            }

                        // The timestamp is the asker's own Stopwatch value echoed back, so elapsed
                        // ticks over Stopwatch.Frequency give the round trip: 5,000,000 ticks at
                        // 10,000,000 per second is 0.5 s.
                        case Command.Pong:
                            {
                                step = 16;
                                ushort id = reader.ReadUInt16();

                                if (!connections.ContainsKey(id))
                                {
                                    // Ignore unknown ids
                                    break;
                                }
                                Connection entry = connections[id];
                                long timestamp = reader.ReadInt64();

                                // Measure proximity to allow routing optimization
                                float time = (float)(Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency;

                                // The Pong's sender becomes the uplink when no direct route exists
                                // yet, when the target answered for itself, or when the current
                                // route goes through a relay and this one is faster; && binds
                                // tighter than ||.
                                if (!entry.direct || origin == id || !entry.Symmetric && time < entry.time)
                                {
                                    // Use this route
                                    entry.uplink = source;
                                    entry.time = time;

                                    // Notify node of new route
                                    if (nodeRoute != null)
                                    {
                                        nodeRoute.Invoke(id, origin);
                                    }

                                    // nodeEstablished fires only for a Pong that finds the route
                                    // not yet direct, because SetDirect runs after this check.
                                    if (!entry.direct && nodeEstablished != null)
                                    {
                                        nodeEstablished.Invoke(id);
                                    }
                                }

                                entry.SetDirect();
                                break;
                            }

                        // Finds the pending message by index and by the acking peer's id for
                        // addressed sends, or by its endpoint for unaddressed ones.
                        case Command.Ack:
                            {
                                step = 17;
                                ushort ackIndex = reader.ReadUInt16();
                                step = 18;
                                byte fill = reader.ReadByte();

                                int j = broadcasts.FindIndex(delegate(BroadcastHistory b) { return b.id == ackIndex && (b.to != 0 ? b.to == origin : b.addr.Equals(source)); });

                                // Remove fully acknowledged messages
                                if (j >= 0 && fill < broadcasts[j].fragments.Count)
                                {
                                    // fill is the acknowledged segment number, and out-of-range
                                    // numbers are ignored; the record is dropped once every
                                    // segment is acknowledged.
                                    broadcasts[j].fragments[fill].received = true;

                                    if (broadcasts[j].received)
                                    {
                                        broadcasts.RemoveAt(j);
                                    }
                                }
                                break;
                            }

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Reads past the end of a short packet end up here and are reported with the step
                // reached; the rest of the packet is discarded.
                if (nodeError != null)
                {
                    nodeError.Invoke("Node failed to read message: " + step + " " + e.Message);
                }
            }
        }
        /// <summary>
        /// Drains only the datagrams already queued, so it does not block; each one is copied into
        /// receiveBuffer and processed before the next is read.
        /// </summary>
        public void Receive()
        {
            while (connected && udpClient.Available > 0)
            {
                // Receive fills this in with the datagram's sender.
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);

                try
                {
                    // Read bytes from socket
                    byte[] receiveBytes = udpClient.Receive(ref remote);
                    receiveBuffer.SetLength(0);
                    receiveBuffer.Write(receiveBytes, 0, receiveBytes.Length);
                    reader.BaseStream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception ex)
                {
                    if (nodeError != null)
                    {
                        nodeError.Invoke(ex.Message);
                    }
                }

                ProcessMessage(remote);
            }
        }
        /// <summary>
        /// Every 2 s per record, resends the unacknowledged segments of each pending reliable
        /// message, to the current uplink of its target id or else to its stored endpoint; records
        /// older than 180 s are dropped after that attempt. Also discards partial received messages
        /// past their lifetime.
        /// </summary>
        private void Retransmit()
        {
            foreach (BroadcastHistory b in broadcasts)
            {
                if (DateTime.UtcNow >= b.lastSend)
                {
                    IPEndPoint addr;

                    if (connections.ContainsKey(b.to))
                    {
                        addr = connections[b.to].uplink;
                    }
                    else
                    {
                        addr = b.addr;
                    }
                    foreach (BroadcastHistory.Fragment fdata in b.fragments)
                    {
                        if (!fdata.received)
                        {
                            // Segment not yet acknowledged
                            try
                            {
                                udpClient.Send(fdata.buffer, fdata.buffer.Length, addr);
                            }
                            catch (Exception ex)
                            {
                                if (nodeError != null)
                                {
                                    nodeError.Invoke(ex.Message + ", " + addr.ToString());
                                }
                            }
                        }
                    }

                    // Next attempt in 2 s.
                    b.lastSend = DateTime.UtcNow.AddSeconds(2);
                    if (b.expired)
                    {
                        broadcastFree.Add(b);
                    }
                }
            }
            foreach (BroadcastHistory b in broadcastFree)
            {
                broadcasts.Remove(b);
            }
            broadcastFree.Clear();

            // Remove expired received messages
            foreach (BufferedMessage m in receiveMessages)
            {
                if (m.expired)
                {
                    receivedExpire.Add(m);
                }
            }
            foreach (BufferedMessage r in receivedExpire)
            {
                receiveMessages.Remove(r);
            }
            receivedExpire.Clear();
        }
        /// <summary>
        /// Order: send pending reliable data, handle incoming packets, then, unless Idle, ping,
        /// expire relay counters and check peers. Expired peers are removed and reported through
        /// nodeLeave; a peer whose direct route lapsed falls back to its own address and is
        /// reported through nodeRoute with itself as the route.
        /// </summary>
        public void Process()
        {
            // Deal with received messages, and service timers
            if (connected)
            {
                Retransmit();
                Receive();

                if (currentState != State.Idle)
                {
                    Ping();
                    CleanupRoutes();

                    foreach (KeyValuePair<ushort, Connection> connection in connections)
                    {
                        if (connection.Value.Expired)
                        {
                            removedExpire.Add(connection.Key);
                        }
                        if (connection.Value.Unroutable)
                        {
                            // Route has expired - fall back to the connection address
                            connection.Value.direct = false;
                            connection.Value.uplink = connection.Value.address;

                            // Notify of missing link
                            if (nodeRoute != null)
                            {
                                nodeRoute.Invoke(connection.Key, connection.Key);
                            }
                        }
                    }
                    foreach (ushort rem in removedExpire)
                    {
                        // Connection has expired
                        connections.Remove(rem);
                        if (nodeLeave != null)
                        {
                            nodeLeave.Invoke(rem);
                        }
                    }
                    removedExpire.Clear();
                }
            }
        }
        /// <summary>
        /// Starts a new network as its first member, with a random nonzero network id and local id,
        /// and becomes active at once.
        /// </summary>
        public void Create()
        {
            currentState = State.Active;
            uid = Common.UID();
            while (uid == 0)
            {
                uid++;
            }
            localId = (ushort)(Common.UID() & 0xffff);
            while (localId == 0)
            {
                localId++;
            }
            pingTime = DateTime.UtcNow.AddSeconds(pingPeriod);
        }
        /// <summary>
        /// Sends a reliable Join to a member's endpoint with sender id 0; the Start reply handled
        /// in ProcessMessage supplies uid and localId.
        /// </summary>
        public void Join(IPEndPoint addr)
        {
            currentState = State.Joining;
            uid = 0;
            localId = 0;
            BeginNodeMessage(0, true);
            writer.Write((short)Command.Join);
            Send(addr);
            pingTime = DateTime.UtcNow.AddSeconds(pingPeriod);
        }
        /// <summary>
        /// Does nothing while the socket is closed. Otherwise sends an unreliable Leave to every
        /// peer, drops pending and partial messages, removes each connection with a nodeLeave
        /// callback, and returns to Idle.
        /// </summary>
        public void Leave()
        {
            if (connected)
            {
                BeginNodeMessage(0, false);
                writer.Write((short)Command.Leave);
                writer.Write(uid);
                SendAll();

                receiveMessages.Clear();
                broadcasts.Clear();

                foreach (KeyValuePair<ushort, Connection> connection in connections)
                {
                    removedExpire.Add(connection.Key);
                }
                foreach (ushort rem in removedExpire)
                {
                    connections.Remove(rem);
                    if (nodeLeave != null)
                    {
                        nodeLeave.Invoke(rem);
                    }
                }
                removedExpire.Clear();

                uid = 0;
                localId = 0;
                currentState = State.Idle;
            }
        }
        /// <summary>
        /// to is the header destination, addr the endpoint actually used and target the id whose
        /// reachability is asked; the Pong echoes the Stopwatch timestamp for timing.
        /// </summary>
        private void SendPing(ushort to, IPEndPoint addr, ushort target)
        {
            BeginNodeMessage(to, false);
            writer.Write((short)Command.Ping);
            writer.Write(uid);
            writer.Write(target);
            writer.Write(Stopwatch.GetTimestamp());
            byte flags = 0;
            if (world)
            {
                flags |= PING_FLAG_WORLD;
            }
            writer.Write(flags);
            Send(addr);
        }
        /// <summary>
        /// At most once per pingPeriod while active. Direct peers are pinged through their uplink;
        /// for a peer without a direct route, each other peer that is not direct, or is reached at
        /// its own IP, is asked at its own address whether it can reach it.
        /// </summary>
        private void Ping()
        {
            if (active && DateTime.UtcNow > pingTime)
            {
                foreach (KeyValuePair<ushort, Connection> entry in connections)
                {
                    if (entry.Value.direct)
                    {
                        SendPing(entry.Key, entry.Value.uplink, entry.Key);
                    }
                    else
                    {
                        // Ask every other node for a route
                        foreach (KeyValuePair<ushort, Connection> other in connections)
                        {
                            if (!other.Value.direct || other.Value.Symmetric)
                            {
                                SendPing(other.Key, other.Value.address, entry.Key);
                            }
                        }
                    }
                }
                pingTime = DateTime.UtcNow.AddSeconds(pingPeriod);
            }
        }
        /// <summary>
        /// Drops relay counters whose five-second window has passed, freeing slots under
        /// MAX_ROUTES; it compares local time, as ProcessMessage does when writing them.
        /// </summary>
        private void CleanupRoutes()
        {
            foreach (KeyValuePair<ushort, DateTime> entry in routeTimes)
            {
                if (DateTime.Now > entry.Value)
                {
                    expiredRouteTimes.Add(entry.Key);
                }
            }
            foreach (ushort rem in expiredRouteTimes)
            {
                routeTimes.Remove(rem);
            }
            expiredRouteTimes.Clear();
        }

        /// <summary>
        /// Per-peer state: address is the peer's own endpoint, uplink where packets for it go
        /// (itself or a relay), localAddressEnd its LAN last byte, and lan whether it shares our
        /// /24. Reset pushes expires back on confirmed contact, and SetDirect pushes routeExpires
        /// back on each Pong.
        /// </summary>
        private class Connection
        {
            public IPEndPoint address;
            public IPEndPoint uplink;
            public byte localAddressEnd;
            public bool lan;
            public bool direct;
            public bool tunnel;
            private DateTime expires;
            private DateTime routeExpires;
            public bool world;
            public float time;

            /// <summary>
            /// True when packets to the peer go to its own IP rather than through a relay; only IPs
            /// are compared, not ports.
            /// </summary>
            public bool Symmetric
            {
                get { return address.Address.Equals(uplink.Address); }
            }

            public bool Expired
            {
                get { return DateTime.UtcNow > expires; }
            }

            public bool Unroutable
            {
                get { return DateTime.UtcNow > routeExpires; }
            }

            public Connection(IPEndPoint address, byte localAddressEnd, bool lan, bool tunnel)
            {
                this.address = address;
                uplink = address;
                this.localAddressEnd = localAddressEnd;
                this.lan = lan;
                this.tunnel = tunnel;
                expires = DateTime.UtcNow.AddSeconds(CONNECTION_EXPIRE_TIME);
                routeExpires = DateTime.UtcNow.AddSeconds(ROUTE_EXPIRE_TIME);
            }

            /// <summary>
            /// Called when the peer itself contacts us; marks it confirmed and extends its life by
            /// 30 s.
            /// </summary>
            public void Reset()
            {
                tunnel = true;
                expires = DateTime.UtcNow.AddSeconds(CONNECTION_EXPIRE_TIME);
            }

            /// <summary>
            /// Each Pong about the peer keeps its direct route alive for another 10 s.
            /// </summary>
            public void SetDirect()
            {
                direct = true;
                routeExpires = DateTime.UtcNow.AddSeconds(ROUTE_EXPIRE_TIME);
            }
        }
        /// <summary>
        /// One pending reliable message to one destination, kept as header-prefixed segments with
        /// an acknowledgement flag per segment.
        /// </summary>
        private class BroadcastHistory
        {
            public int id;
            public DateTime lastSend;
            public ushort to;
            public IPEndPoint addr;
            private DateTime expires;
            public bool expired
            {
                get { return DateTime.UtcNow > expires; }
            }
            public bool received
            {
                get
                {
                    foreach (Fragment f in fragments)
                    {
                        if (!f.received)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            public List<Fragment> fragments = new List<Fragment>();
            /// <summary>
            /// Bodies larger than MTU are split: a 2512-byte buffer (12 header + 2500 body) gives
            /// segments with 1000, 1000 and 500 body bytes, each with its own copy of the header.
            /// </summary>
            public BroadcastHistory(ushort id, ushort to, IPEndPoint sendAddr, byte[] buffer, int size)
            {
                this.id = id;
                lastSend = DateTime.UtcNow;
                this.to = to;
                addr = sendAddr;

                // Split up the message for transmission
                int ofs = HEADER_SIZE;
                while (ofs < size)
                {
                    int send = Math.Min(size - ofs, MTU);

                    fragments.Add(new Fragment(buffer, ofs, send));

                    ofs += send;
                }

                // Set segment indexes for reassembly
                if (fragments.Count > 1)
                {
                    // Segment numbers are written into each copy's header; a single-segment
                    // message keeps the 0 and 1 written by Begin*Message.
                    for (int i = 0; i < fragments.Count; ++i)
                    {
                        using (var frg = new MemoryStream(fragments[i].buffer))
                        {
                            using (var frb = new BinaryWriter(frg))
                            {
                                frg.Position = MESSAGE_SEGMENT_LOC;
                                frb.Write((byte)i);
                                frg.Position = MESSAGE_NUMSEGMENTS_LOC;
                                frb.Write((byte)fragments.Count);
                            }
                        }
                    }
                }

                expires = DateTime.UtcNow.AddSeconds(SEND_EXPIRE_TIME);
            }
            public class Fragment
            {
                public byte[] buffer;
                public bool received;
                /// <summary>
                /// Copies the shared header, then size body bytes starting at ofs.
                /// </summary>
                public Fragment(byte[] buffer, int ofs, int size)
                {
                    // Header followed by this part of the message
                    this.buffer = new byte[HEADER_SIZE + size];
                    Array.Copy(buffer, this.buffer, HEADER_SIZE);
                    Array.Copy(buffer, ofs, this.buffer, HEADER_SIZE, size);
                }
            }
        }
        /// <summary>
        /// ProcessMessage checks received before touching segments, because Clear sets segments to
        /// null.
        /// </summary>
        private class BufferedMessage        // An in-progress received fragmented message
        {
            public FragmentBuffer[] segments;
            public IPEndPoint source;
            public int id;
            private DateTime expires;     // Expiration time for the buffer
            public bool expired
            {
                get { return DateTime.UtcNow > expires; }
            }
            public BufferedMessage(IPEndPoint source, int id, int numSegments)
            {
                this.source = source;
                this.id = id;
                segments = new FragmentBuffer[numSegments];
                expires = DateTime.UtcNow.AddSeconds(RECEIVE_EXPIRE_TIME);
            }
            public bool complete
            {
                get
                {
                    foreach (FragmentBuffer s in segments)
                    {
                        if (s == null)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            public bool received
            {
                get { return segments == null; }
            }
            public void Clear()
            {
                segments = null;
            }
            public class FragmentBuffer
            {
                public byte[] buffer;         // Received bytes of the segment
                /// <summary>
                /// Copies only the datagram's length, not the longer backing array of
                /// receiveBuffer.
                /// </summary>
                public FragmentBuffer(byte[] buffer, int size)
                {
                    this.buffer = new byte[size];
                    Array.Copy(buffer, this.buffer, size);
                }
            }
        }
    }
}
