/*
 * Runs a peer-to-peer session over one UDP socket, where each node is identified by a NodeId built
 * from its public IPv4 address plus the last octet of its LAN address. Outgoing messages are
 * assembled in one shared writeStream. A Begin call writes the 17-byte header, the caller appends
 * the payload, and a Send or Broadcast call either transmits the datagram at once or, if it is
 * reliable, queues it as an AckWaiter. Update must be called repeatedly: it expires silent nodes,
 * broadcasts Alive and RouteRequest probes, resends unacknowledged segments and drains the socket
 * into Parse. Parse checks the header, relays, acknowledges and reassembles reliable segments,
 * then either hands the payload to receiveNotify or handles the system message code.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.FlightSimulator.SimConnect;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace JoinFS
{
    /// <summary>
    /// Not thread-safe: the write and read streams, toNodeId, sendReliable and writeGeneration are
    /// shared by every send and by Parse. All calls are expected to come from the same loop that
    /// calls Update.
    /// </summary>
    public class JoinFS
    {
        #region 定数
        /// <summary>
        /// A participant is dropped once this many seconds pass without EstablishComplete
        /// refreshing its expiry. Only AliveReply and RouteReply handling refresh it.
        /// </summary>
        const int NODE_TIMEOUT_SEC = 30;
        const int MAX_RESENDS = 3;
        /// <summary>
        /// Receivers keep reassembly and duplicate records for 240 s. Because this exceeds the 180
        /// s resend window, a record outlives every resend of its generation.
        /// </summary>
        const int SEGMENT_TIMEOUT_SEC = 240;
        /// <summary>
        /// An AckWaiter keeps resending, every 2 s, until all its segments are acknowledged or this
        /// many seconds pass.
        /// </summary>
        const int RESEND_TIMEOUT_SEC = 180;
        private const short MSG_BEGIN = 21002;

        /// <summary>
        /// Header byte offsets: 2-byte marker, 1-byte flags, 2-byte generation, 1-byte segment
        /// index, 1-byte segment total, then two 5-byte NodeIds (from and to). That puts the
        /// payload at offset 17.
        /// </summary>
        private const int POS_BEGIN          =  0;
        private const int POS_FLAGS          =  2;
        private const int POS_GEN            =  3;
        private const int POS_SEQ            =  5;
        private const int POS_SEQTOTAL       =  6;
        private const int POS_FROM           =  7;
        private const int POS_TO             = 12;
        private const int POS_PAYLOAD        = 17;
        /// <summary>
        /// Flag bits in the header byte at POS_FLAGS. Relayed marks a datagram forwarded by another
        /// node, so it is never forwarded a second time.
        /// </summary>
        private const byte FLAGS_SYSTEM      = 0x01;
        private const byte FLAGS_RELIABLE    = 0x02;
        private const byte FLAGS_RELAYED     = 0x04;
        /// <summary>
        /// Bit in the flags byte that ends an Alive payload; it tells peers that this node refuses
        /// to relay.
        /// </summary>
        private const byte ALIVE_NO_RELAY    = 0x01;

        /// <summary>
        /// Largest payload chunk per reliable segment. Bigger reliable payloads are split by
        /// AckWaiter and rebuilt by SegmentPacket.
        /// </summary>
        const int MAX_BUFFER_SIZE = 1000;
        /// <summary>
        /// Caps how many NodeIds one RouteRequest lists.
        /// </summary>
        const int MAX_CHECK_NODES = 100;
        /// <summary>
        /// Caps how many distinct senders this node relays for at once, and also limits which relay
        /// offers a RouteReply makes.
        /// </summary>
        const int MAX_RELAYS = 10;
        /// <summary>
        /// Used with Socket.IOControl to switch off the Windows behaviour where an ICMP
        /// port-unreachable reply makes later UDP receives fail with a connection reset.
        /// </summary>
        const int SIO_UDP_CONNRESET = unchecked((int)0x9800000C);

        /// <summary>
        /// Alive messages go out every second and route checks every five seconds, measured from
        /// the previous round.
        /// </summary>
        private static int aliveIntervalSec = 1;
        private static int checkIntervalSec = 5;
        #endregion

        #region メンバ
        /// <summary>
        /// Optional callbacks; each is null-checked before it is invoked.
        /// </summary>
        public ConnectedCallback connectComplete;
        public NodeJoinedCallback nodeJoin;
        public NodeRouteCallback nodeRoute;
        public NodeEstablishedCallback nodeEstablished;
        public NodeLeaveCallback nodeLeave;
        public NodeErrorCallback nodeError;
        public ReceiveCallback receiveNotify;

        /// <summary>
        /// Shared buffer for the message being built. It is reset by each Begin call and
        /// overwritten in place when Send patches the destination.
        /// </summary>
        private MemoryStream writeStream;
        private BinaryWriter writer;

        private MemoryStream readStream;
        private BinaryReader reader;

        /// <summary>
        /// State of the message being built. It is set by the Begin calls, and toNodeId is changed
        /// per target by Send(NodeId) and BroadcastMessage before Send patches the header.
        /// </summary>
        private NodeId toNodeId;
        private bool sendReliable;
        /// <summary>
        /// Generation stamped on the current reliable message; it is 0 for unreliable ones.
        /// </summary>
        private ushort writeGeneration;

        private UdpClient udpClient;
        public int port;
        public bool noRelay;
        /// <summary>
        /// 0 means no session, 1 is the fixed session and any other value is a random session
        /// created by Create or adopted from a Present reply.
        /// </summary>
        private uint sessionId;
        private NodeId localNodeId;
        /// <summary>
        /// Set by Create and Join. Present replies are only accepted while this is true.
        /// </summary>
        private bool joining;
        /// <summary>
        /// Counts route-check rounds, so every eighth round can probe more widely.
        /// </summary>
        private int checkCounter;

        private Dictionary<NodeId, Participant> nodes = new Dictionary<NodeId, Participant>(); // 参加しているノード
        /// <summary>
        /// Datagrams whose source address is in this list are dropped before parsing.
        /// </summary>
        private List<IPAddress> blackAddress = new List<IPAddress>();
        private ushort generation = 1;
        /// <summary>
        /// Reliable messages waiting for acknowledgement. Removal during iteration is staged
        /// through removeWaiters, removePackets and removeNodes, because a List or Dictionary
        /// cannot change while it is being enumerated.
        /// </summary>
        private List<AckWaiter> ackWaiters = new List<AckWaiter>();
        private List<AckWaiter> removeWaiters = new List<AckWaiter>();
        /// <summary>
        /// Per-sender reassembly and duplicate records for received reliable messages.
        /// </summary>
        private List<SegmentPacket> segmentPackets = new List<SegmentPacket>();
        private List<SegmentPacket> removePackets = new List<SegmentPacket>();
        private List<NodeId> removeNodes = new List<NodeId>();
        private IPAddress localAddress = IPAddress.Loopback;
        private IPAddress internetAddress = IPAddress.None;
        private DateTime aliveTime = DateTime.UtcNow;
        private DateTime checkTime = DateTime.UtcNow;
        /// <summary>
        /// Maps each sender this node relays for to the local time its relay slot lapses (5 s after
        /// the last forwarded datagram).
        /// </summary>
        private Dictionary<NodeId, DateTime> relays = new Dictionary<NodeId, DateTime>();
        private List<NodeId> removeRelays = new List<NodeId>();
        #endregion

        /// <summary>
        /// Sets up the reusable streams and starts the reliable generation at a random value. It
        /// takes the LAN address from the host's IPv4 addresses; the loop keeps overwriting, so the
        /// last IPv4 entry wins, and its last octet becomes the local NodeId Subnet.
        /// </summary>
        public JoinFS()
        {
            writeStream = new MemoryStream(1024);
            writer = new BinaryWriter(writeStream);
            readStream = new MemoryStream(1024);
            reader = new BinaryReader(readStream);
            // The cast keeps only the low 16 bits of Rand.UID(), which gives the first generation
            // number.
            generation = (ushort)Rand.UID();
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    localAddress = address;
                    localNodeId.Subnet = localAddress.GetAddressBytes()[3];
                }
            }
        }

        #region ノード情報
        public NodeId GetLocalNodeId()
        {
            return localNodeId;
        }

        public int NodeCount { get { return nodes.Count; } }

        /// <summary>
        /// Returns a snapshot array, so callers can iterate it while nodes changes.
        /// </summary>
        public NodeId[] GetNodeList()
        {
            NodeId[] getList = new NodeId[NodeCount];
            nodes.Keys.CopyTo(getList, 0);
            return getList;
        }

        public bool GetNodeInfo(NodeId id, out IPEndPoint outPoint)
        {
            if (nodes.ContainsKey(id))
            {
                outPoint = nodes[id].ipEndPoint;
                return true;
            }
            else
            {
                outPoint = new IPEndPoint(0, 0);
                return false;
            }
        }

        public bool GetNaturalEndPoint(NodeId id, out IPEndPoint outPoint)
        {
            if (nodes.ContainsKey(id))
            {
                outPoint = nodes[id].naturalEndPoint;
                return true;
            }
            else
            {
                outPoint = new IPEndPoint(0, 0);
                return false;
            }
        }

        /// <summary>
        /// Looks up the endpoint stored for id and returns the first key, in dictionary order,
        /// whose endpoint is equal to it. It returns a default (null) NodeId when nothing matches.
        /// </summary>
        public NodeId GetNodeIdByAddress(NodeId id)
        {
            IPEndPoint ipEndPoint;
            GetNodeInfo(id, out ipEndPoint);
            foreach (KeyValuePair<NodeId, Participant> p in nodes)
            {
                if (p.Value.ipEndPoint.Equals(ipEndPoint))
                {
                    return p.Key;
                }
            }
            return default(NodeId);
        }

        /// <summary>
        /// These queries all return false for unknown ids instead of throwing.
        /// </summary>
        public bool NodeJoined(NodeId id)
        {
            return (nodes.ContainsKey(id) && nodes[id].joinFlag);
        }

        public bool NodeEstablished(NodeId id)
        {
            return (nodes.ContainsKey(id) && nodes[id].establishFlag);
        }

        public bool SameInternetLocalAddress(NodeId id)
        {
            return (nodes.ContainsKey(id) && nodes[id].SameInternetLocalAddress);
        }

        public bool NodeNoRelay(NodeId id)
        {
            return (nodes.ContainsKey(id) && nodes[id].noRelay);
        }

        /// <summary>
        /// Returns the last measured round-trip time in seconds, or 9999 for an unknown node.
        /// </summary>
        public float CheckPing(NodeId id)
        {
            if (nodes.ContainsKey(id))
            {
                return nodes[id].ping;
            }
            else
            {
                return 9999;
            }
        }
        #endregion

        #region 参加処理
        /// <summary>
        /// Adds or updates a participant, ignoring null ids and the local id. Only joinFlag=true
        /// can change an existing entry: it marks the entry joined and, for datagrams that were not
        /// relayed, replaces the port with the one actually observed. A node that becomes joined
        /// for the first time is announced through nodeJoin and a reliable Joined broadcast.
        /// </summary>
        void UpdateNode(NodeId id, ushort port, bool joinFlag, bool direct)
        {
            if (id.IsValid() && id != localNodeId)
            {
                bool isOnJoin = false;
                // Hearsay entries (from Present, Joined or NodeList) arrive with joinFlag=false,
                // so they never overwrite data about a node that is already known.
                if (nodes.ContainsKey(id))
                {
                    if (joinFlag)
                    {
                        if (!nodes[id].joinFlag)
                        {
                            isOnJoin = true;
                        }
                        nodes[id].Join();
                        // Only a direct datagram shows the node's real source port. A relayed one
                        // carries the relay's source. The new Participant's ipEndPoint and
                        // naturalEndPoint start as the same object, so until naturalEndPoint is
                        // reassigned this port change moves both.
                        if (direct)
                        {
                            nodes[id].ipEndPoint.Port = port;
                        }
                    }
                }
                else
                {
                    if (joinFlag)
                    {
                        isOnJoin = true;
                    }
                    // CalcIPEndPoint swaps in a LAN address when the node shares this host's
                    // public address.
                    Participant participant = new Participant(CalcIPEndPoint(id, port), joinFlag);
                    if (nodes.ContainsKey(id) && nodeError != null)
                    {
                        nodeError("Duplicate network ID detected.");
                    }
                    nodes.Add(id, participant);
                }
                // The Joined broadcast also reaches the new node, since it was added to nodes
                // above. It carries the session id, the node's id and its port, so peers that
                // receive it can add the node.
                if (isOnJoin)
                {
                    if (nodeJoin != null)
                    {
                        nodeJoin(id, nodes[id].ipEndPoint);
                    }
                    // 新規ノード通知
                    BeginSystemMessage(default(NodeId), true);
                    writer.Write((short)MessageCode.Joined);
                    writer.Write(sessionId);
                    id.Write(writer);
                    writer.Write((ushort)nodes[id].ipEndPoint.Port);

                    BroadcastMessage();
                }
            }
        }
        #endregion

        #region メッセージ送信
        /// <summary>
        /// Starts a system message; it has the same layout as BeginSendMessage but with
        /// FLAGS_SYSTEM set. Reliable messages take the next generation and unreliable ones use 0.
        /// A NodeId with UID 0 as the destination means the message is not addressed to one node.
        /// </summary>
        private void BeginSystemMessage(NodeId ipEndPoint, bool reliable)
        {
            toNodeId = ipEndPoint;
            sendReliable = reliable;
            if (reliable)
            {
                // The generation wraps from 65535 back to 0 without an overflow exception. A
                // reliable message that gets generation 0 is still tracked by AckWaiter, since the
                // ack is matched on the value.
                unchecked
                {
                    writeGeneration = generation++;
                }
            }
            else
            {
                writeGeneration = 0;
            }
            // Truncates the previous message, so anything not yet sent from this buffer is lost.
            writeStream.SetLength(0);

            writer.Write(MSG_BEGIN);
            byte flags = 0;
            flags |= FLAGS_SYSTEM;
            if (sendReliable)
            {
                flags |= FLAGS_RELIABLE;
            }
            writer.Write(flags);

            // The segment index and total are written as 0 of 1 here. AckWaiter rewrites them in
            // its own copies when the payload needs several segments.
            writer.Write(writeGeneration);
            writer.Write((byte)0);      // segment number
            writer.Write((byte)1);      // segment total

            // The destination field is provisional; Send overwrites it at POS_TO with toNodeId for
            // each target.
            localNodeId.Write(writer);
            ipEndPoint.Write(writer);
        }

        /// <summary>
        /// Public counterpart for application data: the returned writer is positioned at offset 17,
        /// so the caller appends its payload. Then it calls Send or BroadcastMessage before any
        /// other Begin call reuses the buffer.
        /// </summary>
        public BinaryWriter BeginSendMessage(NodeId ipEndPoint, bool reliable)
        {
            toNodeId = ipEndPoint;
            sendReliable = reliable;
            if (reliable)
            {
                unchecked
                {
                    writeGeneration = generation++;
                }
            }
            else
            {
                writeGeneration = 0;
            }
            writeStream.SetLength(0);

            writer.Write(MSG_BEGIN);
            byte flags = 0;
            if (sendReliable)
            {
                flags |= FLAGS_RELIABLE;
            }
            writer.Write(flags);

            writer.Write(writeGeneration);
            writer.Write((byte)0);      // segment number
            writer.Write((byte)1);      // segment total

            localNodeId.Write(writer);
            ipEndPoint.Write(writer);

            return writer;
        }

        /// <summary>
        /// Datagrams shorter than the header, or sent while the socket is closed, are silently
        /// ignored. The header's To field is rewritten first, so a broadcast can send the same
        /// buffer to several nodes with the right destination each time.
        /// </summary>
        private void Send(IPEndPoint ipEndPoint, byte[] buffer, int length)
        {
            if (ipEndPoint != null && Active && length >= POS_PAYLOAD)
            {
                writeStream.Position = POS_TO;
                toNodeId.Write(writer);

                // Reliable messages are not transmitted here. The AckWaiter copies the bytes and
                // is due at once, so the next TimeoutWaitMessages pass sends it.
                if (sendReliable)
                {
                    IPEndPoint save;
                    // The waiter stores the node's current route when the destination is known.
                    // TimeoutWaitMessages looks the route up again on every resend anyway.
                    if (toNodeId.IsValid() && nodes.ContainsKey(toNodeId))
                    {
                        save = nodes[toNodeId].naturalEndPoint;
                    }
                    else
                    {
                        save = ipEndPoint;
                    }
                    ackWaiters.Add(new AckWaiter(writeGeneration, toNodeId, save, buffer, length));
                }
                else
                {
                    // Send failures are reported through nodeError and never thrown to the caller.
                    try
                    {
                        udpClient.Send(buffer, length, ipEndPoint);
                    }
                    catch (Exception e)
                    {
                        if (nodeError != null)
                        {
                            nodeError(e.Message + ", " + ipEndPoint.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the message currently built in writeStream. GetBuffer may be larger than the data,
        /// so the stream length limits the bytes sent.
        /// </summary>
        public void Send(IPEndPoint ipEndPoint)
        {
            Send(ipEndPoint, writeStream.GetBuffer(), (int)writeStream.Length);
        }

        /// <summary>
        /// Known nodes are reached through naturalEndPoint, which may be a relay. Unknown ids use
        /// their computed address and this node's own listening port.
        /// </summary>
        public void Send(NodeId id)
        {
            toNodeId = id;
            if (nodes.ContainsKey(id))
            {
                Send(nodes[id].naturalEndPoint);
            }
            else
            {
                Send(CalcIPEndPoint(id, port));
            }
        }

        /// <summary>
        /// Each participant gets the message at its current route. For a reliable message each one
        /// gets a separate AckWaiter, because toNodeId is set before every Send.
        /// </summary>
        void BroadcastMessage(byte[] buffer, int length)
        {
            foreach (KeyValuePair<NodeId, Participant> pair in nodes)
            {
                toNodeId = pair.Key;
                Send(pair.Value.naturalEndPoint, buffer, length);
            }
        }

        public void BroadcastMessage()
        {
            BroadcastMessage(writeStream.GetBuffer(), (int)writeStream.Length);
        }

        /// <summary>
        /// Strings that do not parse as an IP address are ignored.
        /// </summary>
        public void AddBlackAddress(String addr)
        {
            IPAddress blackAddress;
            if (IPAddress.TryParse(addr, out blackAddress))
            {
                this.blackAddress.Add(blackAddress);
            }
        }
        #endregion

        #region メッセージ受信
        /// <summary>
        /// Decodes the datagram currently in readStream. begin records how far decoding got, so a
        /// read exception can be reported with that step number through nodeError instead of
        /// propagating.
        /// </summary>
        private void Parse(IPEndPoint sender)
        {
            int begin = 0;
            if (blackAddress.Find(delegate (IPAddress a) {
                return a.Equals(sender.Address);
            }) != null)
            {
                return;
            }
            try
            {
                // Datagrams that do not start with the marker are ignored without an error.
                if (reader.ReadInt16() == MSG_BEGIN)
                {
                    byte flags = reader.ReadByte();
                    // A datagram without the relayed bit came straight from its sender. Only such
                    // datagrams may update ports, be relayed onward or trigger route replies.
                    bool direct = ((flags & FLAGS_RELAYED) == 0);
                    ushort generation = reader.ReadUInt16();
                    byte seq = reader.ReadByte();
                    byte seqTotal = reader.ReadByte();
                    begin = 1;
                    NodeId fromId = new NodeId(reader);
                    NodeId destId = new NodeId(reader);
                    begin = 2;

                    Participant fromParticipant = null;
                    if (nodes.ContainsKey(fromId))
                    {
                        fromParticipant = nodes[fromId];
                    }

                    // For an established node, replies go to its chosen route rather than to the
                    // raw source address.
                    if (fromParticipant != null && fromParticipant.establishFlag)
                    {
                        sender = fromParticipant.naturalEndPoint;
                    }
                    // Datagrams carrying the local id as sender are dropped (for example echoes).
                    // While the local id is still null, anything is accepted.
                    if (localNodeId.IsNull() || fromId != localNodeId)
                    {
                        // A datagram addressed to another specific node is never processed
                        // locally. It is either forwarded or dropped.
                        if (destId != localNodeId && destId.IsValid() && localNodeId.IsValid())
                        {
                            // 他ノード宛てのメッセージを中継する
                            if (direct && !noRelay && nodes.ContainsKey(destId) && nodes[destId].SameInternetLocalAddress && (relays.Count < MAX_RELAYS || relays.ContainsKey(fromId)))
                            {
                                // Forwarding needs a direct datagram, relaying enabled, a
                                // destination reached directly, and a free relay slot unless the
                                // sender already has one. The relayed bit is then set in the
                                // received bytes and the datagram is sent unreliably to the
                                // destination's direct endpoint.
                                toNodeId = destId;
                                sendReliable = false;
                                byte[] relayBuffer = readStream.GetBuffer();
                                relayBuffer[POS_FLAGS] |= FLAGS_RELAYED;
                                Send(nodes[destId].ipEndPoint, relayBuffer, (int)readStream.Length);
                                // Refreshing the slot on every forwarded datagram keeps it alive
                                // while traffic flows; CheckRoutes frees it 5 s after the last
                                // one.
                                relays[fromId] = DateTime.Now.AddSeconds(5);
                            }
                        }
                        else
                        {
                            // Every copy of a reliable datagram is acknowledged, duplicates
                            // included, so a sender whose ack was lost stops resending.
                            if ((flags & FLAGS_RELIABLE) != 0)
                            {
                                IPEndPoint rawIPEndPoint;

                                // The ack uses the shared write buffer, which is fine because the
                                // received bytes live in readStream.
                                BeginSystemMessage(fromId, false);
                                writer.Write((short)MessageCode.Received);
                                writer.Write(generation);
                                writer.Write(seq);
                                Send(sender);

                                // Duplicate records are keyed on the node's direct endpoint when
                                // the sender is known, so a message is still recognised when
                                // resends arrive via a different route.
                                if (fromParticipant != null)
                                {
                                    rawIPEndPoint = fromParticipant.ipEndPoint;
                                }
                                else
                                {
                                    rawIPEndPoint = sender;
                                }
                                // The record matches on the sender and the generation;
                                // SegmentPacket.seq holds the generation, not a segment index.
                                SegmentPacket segmentPacket = segmentPackets.Find(delegate (SegmentPacket g) { return g.ipEndPoint.Equals(rawIPEndPoint) && g.seq == generation; });
                                if (segmentPacket == null)
                                {
                                    segmentPacket = new SegmentPacket(rawIPEndPoint, generation, seqTotal);
                                    segmentPackets.Add(segmentPacket);
                                }

                                // A record that was already nulled means this generation was
                                // delivered, so the repeated copy is discarded.
                                if (segmentPacket.isNull)
                                {
                                    return;
                                }

                                // Single-segment messages are delivered at once, and the record is
                                // nulled to suppress later resends.
                                if (seqTotal == 1)
                                {
                                    segmentPacket.SetNull();
                                }
                                else
                                {
                                    // Out-of-range indexes and repeated segments are ignored. Each
                                    // stored segment is a full copy of the datagram, header
                                    // included.
                                    if (seq < segmentPacket.segments.Length && segmentPacket.segments[seq] == null)
                                    {
                                        segmentPacket.segments[seq] = new SegmentPacket.Segment(readStream.GetBuffer(), (int)readStream.Length);
                                    }

                                    // For example, a 2500-byte payload arrives as segments of
                                    // 1000, 1000 and 500 bytes. Once all three are present, the
                                    // stream holds the first header followed by 2500 payload
                                    // bytes, and reading resumes at offset 17.
                                    if (segmentPacket.isCompleted)
                                    {
                                        readStream.SetLength(0);
                                        readStream.Write(segmentPacket.segments[0].buffer, 0, POS_PAYLOAD);
                                        foreach (SegmentPacket.Segment segment in segmentPacket.segments)
                                        {
                                            readStream.Write(segment.buffer, POS_PAYLOAD, segment.buffer.Length - POS_PAYLOAD);
                                        }
                                        // This leaves the reader exactly where an unsegmented
                                        // message would have it: at the start of the payload.
                                        reader.BaseStream.Seek(POS_PAYLOAD, SeekOrigin.Begin);
                                        segmentPacket.SetNull();
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                            // Application messages go to receiveNotify with the reader at the
                            // payload, and the sender is the route endpoint resolved above.
                            if ((flags & FLAGS_SYSTEM) == 0)
                            {
                                if (receiveNotify != null)
                                {
                                    begin = 3;
                                    receiveNotify(sender, fromId, reader);
                                }
                            }
                            else
                            {
                                // System payloads start with a 16-bit MessageCode. Unknown codes
                                // are ignored.
                                short msgCode = reader.ReadInt16();
                                begin = 4;
                                switch ((MessageCode)msgCode)
                                {
                                // A member of a session answers Join with a reliable Present that
                                // lists every joined node, then records the requester as joined.
                                case MessageCode.Join:
                                    {
                                        if (!InSession)
                                        {
                                            break;
                                        }
                                        begin = 5;
                                        NodeId id;
                                        BeginSystemMessage(default(NodeId), true);
                                        writer.Write((short)MessageCode.Present);
                                        writer.Write(sessionId);
                                        // The count is not known until the loop ends, so a zero
                                        // placeholder is written and later overwritten at the
                                        // saved position.
                                        long save = writeStream.Position;
                                        ushort num = 0;
                                        writer.Write(num);
                                        foreach (KeyValuePair<NodeId, Participant> pair in nodes)
                                        {
                                            if (pair.Value.joinFlag)
                                            {
                                                id = pair.Key;
                                                id.Write(writer);
                                                writer.Write((ushort)pair.Value.ipEndPoint.Port);
                                                num++;
                                            }
                                        }
                                        writeStream.Position = save;
                                        writer.Write(num);
                                        Send(sender);
                                        UpdateNode(fromId, (ushort)sender.Port, true, direct);
                                        break;
                                    }
                                case MessageCode.Present:
                                    {
                                        // Present is only accepted while joining. The first one
                                        // received outside a session supplies the session id and
                                        // fires connectComplete; lists for any other session are
                                        // ignored.
                                        if (!joining)
                                        {
                                            break;
                                        }
                                        begin = 6;
                                        uint nId = reader.ReadUInt32();
                                        begin = 7;
                                        if (!InSession)
                                        {
                                            sessionId = nId;
                                            if (connectComplete != null)
                                            {
                                                connectComplete();
                                            }
                                        }
                                        begin = 8;
                                        if (nId != sessionId)
                                        {
                                            break;
                                        }
                                        // Listed nodes are added as not yet joined. The Present
                                        // sender itself is marked joined with its observed port.
                                        for (int num2 = reader.ReadInt16(), i = 0; i < num2; i++)
                                        {
                                            NodeId id2 = new NodeId(reader);
                                            ushort uId = reader.ReadUInt16();
                                            if (id2 != localNodeId)
                                            {
                                                UpdateNode(id2, uId, false, false);
                                            }
                                        }
                                        UpdateNode(fromId, (ushort)sender.Port, true, direct);
                                        break;
                                    }
                                case MessageCode.Joined:
                                    {
                                        // Joined announces a node that another member accepted. It
                                        // is only recorded as known, and joins locally when its
                                        // own Alive messages arrive.
                                        if (!InSession)
                                        {
                                            break;
                                        }
                                        begin = 10;
                                        if (reader.ReadUInt32() != sessionId)
                                        {
                                            break;
                                        }
                                        begin = 11;
                                        NodeId joinedId = new NodeId(reader);
                                        ushort joinedPort = reader.ReadUInt16();
                                        begin = 12;
                                        UpdateNode(joinedId, joinedPort, false, false);
                                        break;
                                    }
                                // Removal is only queued here; Update performs it, and CheckRoutes
                                // drops the relay slot.
                                case MessageCode.Leave:
                                    {
                                        if (!InSession)
                                        {
                                            break;
                                        }
                                        begin = 9;
                                        if (reader.ReadUInt32() != sessionId)
                                        {
                                            break;
                                        }
                                        removeNodes.Add(fromId);
                                        removeRelays.Add(fromId);
                                        break;
                                    }
                                // Alive from a session member refreshes its noRelay setting and
                                // joined state. The timestamp is echoed back unchanged in an
                                // unreliable AliveReply, so the sender can measure the round trip.
                                case MessageCode.Alive:
                                    {
                                        if (!InSession)
                                        {
                                            break;
                                        }
                                        begin = 13;
                                        uint aliveSession = reader.ReadUInt32();
                                        begin = 14;
                                        long time = reader.ReadInt64();
                                        byte aliveFlags = reader.ReadByte();
                                        if (aliveSession != sessionId)
                                        {
                                            break;
                                        }
                                        // The noRelay setting is only updated for nodes that are
                                        // already known. UpdateNode below adds unknown senders.
                                        if (fromParticipant != null)
                                        {
                                            fromParticipant.noRelay = (aliveFlags & ALIVE_NO_RELAY) != 0;
                                        }
                                        UpdateNode(fromId, (ushort)sender.Port, true, direct);
                                        BeginSystemMessage(fromId, false);
                                        writer.Write((short)MessageCode.AliveReply);
                                        writer.Write(time);
                                        Send(sender);
                                        break;
                                    }
                                // Replies from unknown nodes are ignored. A known node gets its
                                // ping and expiry refreshed.
                                case MessageCode.AliveReply:
                                    {
                                        if (!InSession)
                                        {
                                            break;
                                        }
                                        begin = 16;

                                        if (!nodes.ContainsKey(fromId))
                                        {
                                            break;
                                        }
                                        long recvBaseValue = reader.ReadInt64();
                                        Participant participant = nodes[fromId];
                                        // The ping is in seconds. For example, a 150,000-tick
                                        // difference at a Stopwatch.Frequency of 10,000,000 gives
                                        // 0.015 s.
                                        participant.ping = (float)(Stopwatch.GetTimestamp() - recvBaseValue) / (float)Stopwatch.Frequency;
                                        UpdateNode(fromId, (ushort)sender.Port, true, direct);
                                        // nodeEstablished fires only on the first reply, because
                                        // the flag is checked before EstablishComplete sets it.
                                        if (!participant.establishFlag && nodeEstablished != null)
                                        {
                                            nodeEstablished(fromId);
                                        }
                                        participant.EstablishComplete();
                                        break;
                                    }
                                // An ack names a generation and a segment index. The waiter is
                                // matched by node id when it has one, and otherwise by the
                                // endpoint it was sent to.
                                case MessageCode.Received:
                                    {
                                        begin = 17;
                                        ushort ackSeq = reader.ReadUInt16();
                                        begin = 18;
                                        byte ackSegment = reader.ReadByte();
                                        int num3 = ackWaiters.FindIndex(delegate (AckWaiter g) { return g.seq == ackSeq && (g.id.IsValid() ? g.id == fromId : g.ipEndPoint.Equals(sender)); });
                                        // Acks for unknown waiters or out-of-range segments are
                                        // ignored. This covers late acks after the waiter was
                                        // completed or expired.
                                        if (num3 < 0 || ackSegment >= ackWaiters[num3].segments.Count)
                                        {
                                            break;
                                        }
                                        ackWaiters[num3].segments[ackSegment].ack = true;
                                        if (!ackWaiters[num3].isCompleted)
                                        {
                                            break;
                                        }
                                        // Once every segment is acknowledged, the waiter is
                                        // removed and resending stops.
                                        ackWaiters.RemoveAt(num3);
                                        break;
                                    }
                                // NodeList adds the listed nodes as known but not joined, the same
                                // way Present does, but without adopting a session.
                                case MessageCode.NodeList:
                                    {
                                        if (!InSession)
                                        {
                                            break;
                                        }
                                        begin = 10;
                                        if (reader.ReadUInt32() != sessionId)
                                        {
                                            break;
                                        }
                                        for (int num4 = reader.ReadInt16(), j = 0; j < num4; j++)
                                        {
                                            NodeId id3 = new NodeId(reader);
                                            ushort uId2 = reader.ReadUInt16();
                                            if (id3 != localNodeId)
                                            {
                                                UpdateNode(id3, uId2, false, false);
                                            }
                                        }
                                        break;
                                    }
                                // Route probing happens only between directly connected nodes.
                                // Relayed requests are ignored.
                                case MessageCode.RouteRequest:
                                    {
                                        // The sender is marked joined with its observed port
                                        // before the reply is built.
                                        if (!(InSession & direct))
                                        {
                                            break;
                                        }
                                        begin = 10;
                                        if (reader.ReadUInt32() != sessionId)
                                        {
                                            break;
                                        }
                                        UpdateNode(fromId, (ushort)sender.Port, true, direct);
                                        // The reply lists the requested ids this node can serve.
                                        // That is the node itself, plus peers it has established
                                        // directly while relay capacity remains, counting slots
                                        // already in use and those offered in this reply.
                                        int len = reader.ReadInt16();
                                        BeginSystemMessage(default(NodeId), false);
                                        writer.Write((short)MessageCode.RouteReply);
                                        writer.Write(sessionId);
                                        long save2 = writeStream.Position;
                                        ushort num5 = 0;
                                        writer.Write(num5);
                                        for (int m = 0; m < len; m++)
                                        {
                                            NodeId id4 = new NodeId(reader);
                                            if (id4 == localNodeId)
                                            {
                                                id4.Write(writer);
                                                num5++;
                                            }
                                            else if (nodes.ContainsKey(id4) && nodes[id4].establishFlag && nodes[id4].SameInternetLocalAddress && relays.Count + num5 < MAX_RELAYS)
                                            {
                                                id4.Write(writer);
                                                num5++;
                                            }
                                        }
                                        // Nothing is sent when no requested id can be served.
                                        if (num5 <= 0)
                                        {
                                            break;
                                        }
                                        writeStream.Position = save2;
                                        writer.Write(num5);
                                        Send(sender);
                                        break;
                                    }
                                // Each id in a direct RouteReply becomes established. The replier
                                // itself gets its direct endpoint; any other node gets the replier
                                // as its relay, unless it already has a route.
                                case MessageCode.RouteReply:
                                    {
                                        if (InSession & direct)
                                        {
                                            begin = 10;
                                            if (reader.ReadUInt32() == sessionId)
                                            {
                                                UpdateNode(fromId, (ushort)sender.Port, true, direct);
                                                for (int num6 = reader.ReadInt16(), n = 0; n < num6; n++)
                                                {
                                                    NodeId id5 = new NodeId(reader);
                                                    if (nodes.ContainsKey(id5))
                                                    {
                                                        if (id5 == fromId)
                                                        {
                                                            // A direct route makes naturalEndPoint equal
                                                            // ipEndPoint, which is what SameInternetLocalAddress
                                                            // checks.
                                                            nodes[id5].naturalEndPoint = nodes[id5].ipEndPoint;
                                                            nodes[id5].EstablishComplete();
                                                        }
                                                        else if (!nodes[id5].establishFlag)
                                                        {
                                                            // Routing through the replier sets naturalEndPoint
                                                            // to a different address, so
                                                            // SameInternetLocalAddress becomes false. The
                                                            // eighth-round probe in CheckRoutes then retries a
                                                            // direct route.
                                                            nodes[id5].naturalEndPoint = sender;
                                                            nodes[id5].EstablishComplete();
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    }
                                default:
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e3)
            {
                // Any read past the end of a short datagram lands here, with the step number from
                // begin.
                if (nodeError != null)
                {
                    nodeError("Node failed to read message: " + begin + " " + e3.Message);
                }
            }
        }

        // 受信振り分け
        public void CustomReceive()
        {
            // Reads every datagram already queued, so one Update can process a burst. Each
            // datagram replaces readStream's contents and is parsed from offset 0.
            while (Active && udpClient.Available > 0)
            {
                // Receive fills in the datagram's real source through the ref argument.
                IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    byte[] buffer = udpClient.Receive(ref sender);
                    readStream.SetLength(0);
                    readStream.Write(buffer, 0, buffer.Length);
                    reader.BaseStream.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception e)
                {
                    if (nodeError != null)
                    {
                        nodeError(e.Message);
                    }
                }
                Parse(sender);
            }
        }
        #endregion

        #region 定期的なメッセージ交換
        /// <summary>
        /// Due waiters resend all their unacknowledged segments to the node's current route, or to
        /// the stored endpoint if the node is gone. They are due again after 2 s and are dropped
        /// once their 180 s lifetime ends.
        /// </summary>
        void TimeoutWaitMessages()
        {
            foreach (AckWaiter waiter in ackWaiters)
            {
                if (DateTime.UtcNow >= waiter.nextSendTime)
                {
                    // The current route is looked up on every resend, so a route change made after
                    // queuing still applies.
                    IPEndPoint targetEP;
                    if (nodes.ContainsKey(waiter.id))
                    {
                        targetEP = nodes[waiter.id].naturalEndPoint;
                    }
                    else
                    {
                        targetEP = waiter.ipEndPoint;
                    }
                    foreach (AckWaiter.Segment segment in waiter.segments)
                    {
                        if (!segment.ack)
                        {
                            try
                            {
                                udpClient.Send(segment.buffer, segment.buffer.Length, targetEP);
                            }
                            catch (Exception e)
                            {
                                if (nodeError != null)
                                {
                                    nodeError(e.Message + ", " + targetEP.ToString());
                                }
                            }
                        }
                    }
                    // Expiry is only checked on a resend pass, so a waiter can outlive its 180 s
                    // by up to about 2 s.
                    waiter.nextSendTime = DateTime.UtcNow.AddSeconds(2);
                    if (waiter.Expire)
                    {
                        removeWaiters.Add(waiter);
                    }
                }
            }

            // Expired reassembly and duplicate records are collected and removed afterwards,
            // because the lists cannot change during foreach.
            foreach (SegmentPacket packet in segmentPackets)
            {
                if (packet.Expire)
                {
                    removePackets.Add(packet);
                }
            }

            foreach (AckWaiter removeWaiter in removeWaiters)
            {
                ackWaiters.Remove(removeWaiter);
            }
            removeWaiters.Clear();

            foreach (SegmentPacket removePacket in removePackets)
            {
                segmentPackets.Remove(removePacket);
            }
            removePackets.Clear();
        }

        /// <summary>
        /// Once per aliveIntervalSec while in a session, it broadcasts an unreliable Alive with the
        /// session id, a Stopwatch timestamp and this node's no-relay flag.
        /// </summary>
        private void SendAlive()
        {
            if (InSession && DateTime.UtcNow > aliveTime)
            {
                BeginSystemMessage(default(NodeId), false);
                writer.Write((short)MessageCode.Alive);
                writer.Write(sessionId);
                // The raw timestamp is compared with the local clock when the reply comes back, so
                // the peer's clock never matters.
                writer.Write(Stopwatch.GetTimestamp());
                byte aliveFlags = 0;
                aliveFlags = (byte)(aliveFlags | (noRelay ? ALIVE_NO_RELAY : 0));
                writer.Write(aliveFlags);
                BroadcastMessage();
                aliveTime = DateTime.UtcNow.AddSeconds(aliveIntervalSec);
            }
        }

        /// <summary>
        /// Every checkIntervalSec it asks peers for routes to nodes that are not yet established.
        /// Every eighth round (about every 40 s) it also probes established nodes reached only
        /// through a relay. Expired relay slots are freed on every call.
        /// </summary>
        private void CheckRoutes()
        {
            if (InSession)
            {
                if (DateTime.UtcNow > checkTime)
                {
                    checkCounter++;
                    // checkCounter & 7 is 0 on rounds 8, 16, 24 and so on.
                    bool checkAll = ((checkCounter & 7) == 0);
                    BeginSystemMessage(default(NodeId), false);
                    writer.Write((short)MessageCode.RouteRequest);
                    writer.Write(sessionId);
                    long save = writeStream.Position;
                    ushort num = 0;
                    writer.Write(num);
                    // At most MAX_CHECK_NODES ids are listed; the rest wait for later rounds.
                    foreach (KeyValuePair<NodeId, Participant> p in nodes)
                    {
                        if (!p.Value.establishFlag || (checkAll && !p.Value.SameInternetLocalAddress))
                        {
                            p.Key.Write(writer);
                            num++;
                            if (num >= MAX_CHECK_NODES)
                            {
                                break;
                            }
                        }
                    }
                    writeStream.Position = save;
                    writer.Write(num);
                    // A request with no ids is not sent. Normal rounds go only to directly
                    // established peers, which can relay. Eighth rounds go to every node's direct
                    // endpoint, so unreached nodes can answer for themselves.
                    if (num > 0)
                    {
                        foreach (KeyValuePair<NodeId, Participant> p in nodes)
                        {
                            if (checkAll || p.Value.establishFlag && p.Value.SameInternetLocalAddress)
                            {
                                Send(p.Value.ipEndPoint);
                            }
                        }
                    }
                    checkTime = DateTime.UtcNow.AddSeconds(checkIntervalSec);
                }

                // Relay expiry times use local time, the same clock Parse uses when it sets them.
                foreach (KeyValuePair<NodeId, DateTime> p in relays)
                {
                    if (DateTime.Now > p.Value)
                    {
                        removeRelays.Add(p.Key);
                    }
                }

                // Leave handling also queues ids here, so entries that are already gone are
                // checked before removal.
                foreach (NodeId id in removeRelays)
                {
                    if (relays.ContainsKey(id))
                    {
                        relays.Remove(id);
                    }
                }
                removeRelays.Clear();
            }
        }

        // パケット処理
        public void Update()
        {
            // One processing step. Expired nodes and those that sent Leave are removed, then Alive
            // and route probes go out. Resends and receiving run even when offline, so a pending
            // Join can still be answered.
            if (Active)
            {
                if (ActiveState != State.Offline)
                {
                    // A participant expires 30 s after its last EstablishComplete, or after it was
                    // created if it never became established.
                    foreach (KeyValuePair<NodeId, Participant> p in nodes)
                    {
                        if (p.Value.Expire)
                        {
                            removeNodes.Add(p.Key);
                        }
                    }
                    foreach (NodeId removeNode in removeNodes)
                    {
                        if (nodes.ContainsKey(removeNode))
                        {
                            // Nodes that were routed through the departing node fall back to their
                            // direct endpoint and unestablished state, so CheckRoutes looks for a
                            // new route.
                            foreach (KeyValuePair<NodeId, Participant> k in nodes)
                            {
                                if (k.Value.naturalEndPoint.Equals(nodes[removeNode].ipEndPoint))
                                {
                                    k.Value.establishFlag = false;
                                    k.Value.naturalEndPoint = k.Value.ipEndPoint;
                                }
                            }
                            // Waiters addressed to the node by id, or by its endpoint when they
                            // have no id, are staged for removal. TimeoutWaitMessages removes them
                            // on this same Update.
                            foreach (AckWaiter waiter in ackWaiters)
                            {
                                if (waiter.id.IsNull() && waiter.ipEndPoint.Equals(nodes[removeNode].ipEndPoint))
                                {
                                    removeWaiters.Add(waiter);
                                }
                                else if (waiter.id == removeNode)
                                {
                                    removeWaiters.Add(waiter);
                                }
                            }
                            nodes.Remove(removeNode);
                            if (nodeLeave != null)
                            {
                                nodeLeave(removeNode);
                            }
                        }
                    }
                    removeNodes.Clear();

                    SendAlive();
                    CheckRoutes();
                }
                // Resending runs before receiving, so waiters due in this step are sent before any
                // new acks are read.
                TimeoutWaitMessages();
                CustomReceive();
            }
        }
        #endregion

        #region サービス制御
        /// <summary>
        /// The socket exists only between Open and Close; every send and receive path checks this
        /// first.
        /// </summary>
        public bool Active { get { return udpClient != null; } }

        /// <summary>
        /// Reopening closes the previous socket first, and that also leaves any session. It returns
        /// false and reports through nodeError if the port cannot be bound.
        /// </summary>
        public bool Open(int port)
        {
            Close();
            this.port = port;
            try
            {
                udpClient = new UdpClient(this.port, AddressFamily.InterNetwork);
                // The single false byte is the input buffer for the control code and turns the
                // connection-reset reporting off.
                udpClient.Client.IOControl(SIO_UDP_CONNRESET, new byte[] { Convert.ToByte(false) }, null);
                return true;
            }
            catch (Exception e)
            {
                if (nodeError != null)
                {
                    nodeError(e.Message + ": port=" + port);
                }
                return false;
            }
        }

        /// <summary>
        /// Leave runs first, while the socket still exists, so the Leave broadcast can be sent.
        /// </summary>
        public void Close()
        {
            Leave();
            if (Active)
            {
                udpClient.Close();
                udpClient = null;
            }
        }
        #endregion

        #region アドレス
        public uint SessionId { get { return sessionId; } }

        public IPAddress LocalAddress { get { return localAddress; } }

        /// <summary>
        /// Peers behind the same public address cannot usually reach each other through that
        /// address. In that case the address becomes the local LAN prefix plus the node's Subnet
        /// octet; for example, local a.b.c.20 and Subnet 34 give a.b.c.34.
        /// </summary>
        public IPEndPoint CalcIPEndPoint(NodeId id, int port)
        {
            IPEndPoint ipEndPoint = id.ipEndPoint(port);
            if (ipEndPoint.Address.Equals(InternetAddress))
            {
                ipEndPoint.Address = MakeLocalAddress(id.Subnet);
            }
            return ipEndPoint;
        }

        /// <summary>
        /// Keeps the first three octets of the local IPv4 address and replaces the last one.
        /// </summary>
        private IPAddress MakeLocalAddress(byte v)
        {
            byte[] bytes = localAddress.GetAddressBytes();
            bytes[3] = v;
            return new IPAddress(bytes);
        }

        /// <summary>
        /// Compares only the first three octets, as a /24 network check.
        /// </summary>
        public bool isSameSegment(IPAddress address)
        {
            byte[] addressBytes = address.GetAddressBytes();
            byte[] localBytes = LocalAddress.GetAddressBytes();
            return addressBytes[0] == localBytes[0] && addressBytes[1] == localBytes[1] && addressBytes[2] == localBytes[2];
        }

        /// <summary>
        /// Setting the public address rebuilds the local NodeId from it and keeps the Subnet octet
        /// from the constructor. This must happen before Create or Join, which need a valid id.
        /// </summary>
        public IPAddress InternetAddress
        {
            get { return internetAddress; }
            set
            {
                internetAddress = value;
                localNodeId = new NodeId(internetAddress, localNodeId.Subnet);
            }
        }

        public bool isInternet
        {
            get { return localNodeId.IsValid(); }
        }
        #endregion

        #region セッション
        /// <summary>
        /// A non-zero session id wins over joining, so after Create the state is Started at once.
        /// </summary>
        public State ActiveState
        {
            get
            {
                if (SessionId != 0)
                {
                    return State.Started;
                }
                else if (joining)
                {
                    return State.Entering;
                }
                else
                {
                    return State.Offline;
                }
            }
        }

        public bool InSession { get { return SessionId != 0; } }

        /// <summary>
        /// Session id 1 is reserved for the fixed session. Random ids are forced to 2 or more.
        /// </summary>
        public bool IsFixedSession { get { return sessionId == 1; } }

        /// <summary>
        /// Starts a session as its first member. Nothing happens until InternetAddress has given
        /// the local NodeId a non-zero UID.
        /// </summary>
        public void Create(bool fixedSession)
        {
            if (localNodeId.IsValid())
            {
                if (fixedSession)
                {
                    sessionId = 1;
                }
                else
                {
                    sessionId = Rand.UID();
                    // Raises 0 or 1 to 2, so a random id is never confused with "no session" or
                    // with the fixed session.
                    while (sessionId <= 1)
                    {
                        sessionId++;
                    }
                }
                joining = true;
            }
        }

        /// <summary>
        /// Sends a reliable Join to the given endpoint (resent by TimeoutWaitMessages until
        /// acknowledged) and starts accepting Present replies.
        /// </summary>
        public void Join(IPEndPoint ipEndPoint)
        {
            if (localNodeId.IsValid())
            {
                BeginSystemMessage(default(NodeId), true);
                writer.Write((short)MessageCode.Join);
                Send(ipEndPoint);
                joining = true;
            }
        }

        /// <summary>
        /// Broadcasts an unreliable Leave, discards pending reliable traffic and reassembly state,
        /// and reports every node as left. Then it returns to the offline state.
        /// </summary>
        public void Leave()
        {
            if (Active)
            {
                BeginSystemMessage(default(NodeId), false);
                writer.Write((short)MessageCode.Leave);
                writer.Write(sessionId);
                BroadcastMessage();
                segmentPackets.Clear();
                ackWaiters.Clear();

                if (nodeLeave != null)
                {
                    foreach (KeyValuePair<NodeId, Participant> pair in nodes)
                    {
                        nodeLeave(pair.Key);
                    }
                }
                nodes.Clear();

                sessionId = 0;
                joining = false;
            }
        }

        /// <summary>
        /// Reliably rebroadcasts the joined-node list with ports, so peers can learn about nodes
        /// they missed; nothing is sent when no node has joined.
        /// </summary>
        public void SendNodeList()
        {
            long save;
            ushort num;
            NodeId fromId;

            fromId = default(NodeId);

            BeginSystemMessage(fromId, true);
            writer.Write((short)MessageCode.NodeList);
            writer.Write(sessionId);
            save = writeStream.Position;
            num = 0;

            writer.Write(num);
            foreach (KeyValuePair<NodeId, Participant> p in nodes)
            {
                if (p.Value.joinFlag)
                {
                    fromId = p.Key;
                    fromId.Write(writer);
                    writer.Write((ushort)p.Value.ipEndPoint.Port);
                    num++;
                }
            }
            if (num > 0)
            {
                writeStream.Position = save;
                writer.Write(num);
                BroadcastMessage();
            }
        }
        #endregion

        #region クラス
        /// <summary>
        /// Per-node state. ipEndPoint is the node's own address and port, while naturalEndPoint is
        /// where traffic is actually sent, which is either that address or a relay.
        /// </summary>
        private class Participant
        {
            public IPEndPoint ipEndPoint;
            public IPEndPoint naturalEndPoint;
            public bool establishFlag;
            public bool joinFlag;
            private DateTime expireTime;
            public bool noRelay;
            public float ping;

            /// <summary>
            /// Compares addresses only, so a node is treated as directly reached whenever its
            /// route's address is its own, whatever the ports are.
            /// </summary>
            public bool SameInternetLocalAddress { get { return ipEndPoint.Address.Equals(naturalEndPoint.Address); } }

            public bool Expire { get { return DateTime.UtcNow > expireTime; } }

            public Participant(IPEndPoint ipEndPoint, bool joinFlag)
            {
                this.ipEndPoint = ipEndPoint;
                // Both fields start as the same IPEndPoint object until a route assignment
                // replaces naturalEndPoint.
                this.naturalEndPoint = ipEndPoint;
                this.joinFlag = joinFlag;
                expireTime = DateTime.UtcNow.AddSeconds(NODE_TIMEOUT_SEC);
            }

            public void Join()
            {
                joinFlag = true;
            }

            /// <summary>
            /// Marks the node reachable and pushes its expiry 30 s into the future; this is the
            /// only place a participant's lifetime is extended.
            /// </summary>
            public void EstablishComplete()
            {
                establishFlag = true;
                expireTime = DateTime.UtcNow.AddSeconds(NODE_TIMEOUT_SEC);
            }
        }

        // 応答待ちのメッセージを保持
        private class AckWaiter
        {
            /// <summary>
            /// Holds the generation of the reliable message being waited on.
            /// </summary>
            public int seq;
            public DateTime nextSendTime;
            public NodeId id;
            public IPEndPoint ipEndPoint;
            private DateTime expireTime;

            public bool Expire { get { return DateTime.UtcNow > expireTime; } }

            /// <summary>
            /// True when every segment has been acknowledged. It is also true for an empty list.
            /// </summary>
            public bool isCompleted
            {
                get
                {
                    foreach (Segment sg in segments)
                    {
                        if (!sg.ack)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }

            public List<Segment> segments = new List<Segment>();

            /// <summary>
            /// Splits the payload after the 17-byte header into chunks of at most 1000 bytes, each
            /// stored with its own copy of the header. For example, a length of 2517 gives chunks
            /// of 1000, 1000 and 500.
            /// </summary>
            public AckWaiter(ushort seq, NodeId id, IPEndPoint ipEndPoint, byte[] buffer, int length)
            {
                this.seq = seq;
                nextSendTime = DateTime.UtcNow;
                this.id = id;
                this.ipEndPoint = ipEndPoint;

                int pos = POS_PAYLOAD;
                while (pos < length)
                {
                    int size = Math.Min(length - pos, MAX_BUFFER_SIZE);
                    segments.Add(new Segment(buffer, pos, size));
                    pos += size;
                }
                // Only multi-segment messages get their index and total patched. The three chunks
                // above become 0/3, 1/3 and 2/3, and a single segment keeps the 0/1 written by the
                // Begin calls.
                if (segments.Count > 1)
                {
                    for (int seg = 0; seg < segments.Count; seg++)
                    {
                        using (MemoryStream ms = new MemoryStream(segments[seg].buffer))
                        using (BinaryWriter bw = new BinaryWriter(ms))
                        {
                            ms.Position = POS_SEQ;
                            bw.Write((byte)seg);

                            ms.Position = POS_SEQTOTAL;
                            bw.Write((byte)segments.Count);
                        }
                    }
                }
                // The waiter gives up 180 s after creation, whether or not it was ever
                // acknowledged.
                expireTime = DateTime.UtcNow.AddSeconds(RESEND_TIMEOUT_SEC);
            }

            public class Segment
            {
                public byte[] buffer;
                public bool ack;

                /// <summary>
                /// Builds a standalone datagram: the header from the start of the source buffer,
                /// followed by length bytes taken from offset.
                /// </summary>
                public Segment(byte[] buffer, int offset, int length)
                {
                    this.buffer = new byte[POS_PAYLOAD + length];
                    Array.Copy(buffer, this.buffer, POS_PAYLOAD);
                    Array.Copy(buffer, offset, this.buffer, POS_PAYLOAD, length);
                }
            }
        }

        // 分割受信中のメッセージ
        private class SegmentPacket
        {
            /// <summary>
            /// Indexed by segment number and sized by the total in the first datagram received;
            /// null slots are still missing. The whole array becomes null once the message has been
            /// delivered.
            /// </summary>
            public Segment[] segments;
            public IPEndPoint ipEndPoint;
            /// <summary>
            /// Holds the message generation; Parse matches on it together with the sender endpoint.
            /// </summary>
            public int seq;
            private DateTime expireTime;

            public bool Expire { get { return DateTime.UtcNow > expireTime; } }

            public SegmentPacket(IPEndPoint ipEndPoint, int seq, int seqTotal)
            {
                this.ipEndPoint = ipEndPoint;
                this.seq = seq;
                segments = new Segment[seqTotal];
                expireTime = DateTime.UtcNow.AddSeconds(SEGMENT_TIMEOUT_SEC);
            }

            public bool isCompleted
            {
                get
                {
                    foreach (Segment sg in segments)
                    {
                        if (sg == null)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }

            /// <summary>
            /// A nulled record means the generation has already been delivered, so later copies are
            /// treated as duplicates until the record expires.
            /// </summary>
            public bool isNull { get { return (segments == null); } }

            public void SetNull()
            {
                segments = null;
            }

            public class Segment
            {
                public byte[] buffer;

                /// <summary>
                /// Copies only the datagram's length, because the source is readStream's reusable
                /// buffer, which the next receive overwrites.
                /// </summary>
                public Segment(byte[] buffer, int length)
                {
                    this.buffer = new byte[length];
                    Array.Copy(buffer, this.buffer, length);
                }
            }
        }

        /// <summary>
        /// ノード識別子
        /// </summary>
        public struct NodeId
        {
            /// <summary>
            /// UID is the public IPv4 address as a big-endian number; 0 means null. Subnet is the
            /// last octet of the node's LAN address. On the wire it takes 5 bytes: a uint, then a
            /// byte.
            /// </summary>
            public uint UID;
            public byte Subnet;

            public NodeId(uint UID, byte Subnet)
            {
                this.UID = UID;
                this.Subnet = Subnet;
            }

            public NodeId(BinaryReader reader)
            {
                UID = reader.ReadUInt32();
                Subnet = reader.ReadByte();
            }

            public void Write(BinaryWriter writer)
            {
                writer.Write(UID);
                writer.Write(Subnet);
            }

            public NodeId(IPAddress ipAdress, byte Subnet)
            {
                byte[] uidByte = ipAdress.GetAddressBytes();
                // For example, address bytes 10, 0, 0, 1 give UID 0x0A000001.
                UID = (((uint)uidByte[0]) << 24) | (uint)(uidByte[1] << 16) | (uint)(uidByte[2] << 8) | (uint)(uidByte[3]);
                this.Subnet = Subnet;
            }
            public bool IsNull()
            {
                return UID == 0;
            }
            public bool IsValid()
            {
                return !IsNull();
            }
            /// <summary>
            /// Reverses the packing, so ToAddress returns the address the UID was built from.
            /// </summary>
            public IPAddress ToAddress()
            {
                return new IPAddress(new byte[] { (byte)(UID >> 24), (byte)(UID >> 16), (byte)(UID >> 8), (byte)(UID >> 0) });
            }
            public IPEndPoint ipEndPoint(int port)
            {
                return new IPEndPoint(ToAddress(), port);
            }
            /// <summary>
            /// Formats the address through Privacy.MaskAddress instead of returning it as it is.
            /// </summary>
            public override string ToString()
            {
                return Privacy.MaskAddress(ToAddress().ToString());
            }
            public override bool Equals(object obj)
            {
                return (obj is NodeId) && (this == (NodeId)obj);
            }
            public override int GetHashCode()
            {
                return UID.GetHashCode() ^ Subnet.GetHashCode();
            }
            /// <summary>
            /// A Subnet of 0 on either side acts as a wildcard, so ids with equal UIDs compare
            /// equal when one has no Subnet; otherwise both fields must match.
            /// </summary>
            public static bool operator ==(NodeId x, NodeId y)
            {
                return (x.UID == y.UID) && ((x.Subnet == 0) || (y.Subnet == 0) || (x.Subnet == y.Subnet));
            }
            public static bool operator !=(NodeId x, NodeId y)
            {
                return !(x == y);
            }
        }

        public enum State
        {
            Offline, // stop
            Entering, // start connect or host
            Started, // established all connections
        }

        /// <summary>
        /// Written as a 16-bit value after the header of every system message; the values follow
        /// declaration order, from 0 upwards.
        /// </summary>
        private enum MessageCode
        {
            Join,
            Present,
            Joined,
            Leave,
            Alive,
            AliveReply,
            Received,
            NodeList,
            RouteRequest,
            RouteReply,
        }
        #endregion

        #region デリゲート
        /// <summary>
        /// For ReceiveCallback, the reader is positioned at the first payload byte, and the
        /// endpoint is the sender's current route when it is established.
        /// </summary>
        public delegate void ReceiveCallback(IPEndPoint ipEndPoint, NodeId id, BinaryReader reader);
        public delegate void NodeErrorCallback(string msg);
        public delegate void NodeLeaveCallback(NodeId id);
        public delegate void NodeJoinedCallback(NodeId id, IPEndPoint point);
        public delegate void NodeRouteCallback(NodeId id, NodeId routeId);
        public delegate void NodeEstablishedCallback(NodeId id);
        public delegate void ConnectedCallback();
        #endregion
    }
}
