/*
 * Runs a peer-to-peer mesh of nodes over one UDP socket, where each node has a 16-bit id and all
 * nodes share a session timestamp. A node either starts a session with Create, or calls Join on a
 * known endpoint; that peer assigns an id, replies with its node list, and spreads the newcomer to
 * the others with UpdateNode. Periodic Ping/Pong exchanges measure round-trip time and let nodes
 * offer themselves as relays when the direct path is worse. Every outgoing message is built in one
 * shared buffer: Begin or BeginControl writes the header, the caller writes the payload, then a
 * Send overload patches the destination and transmits. Reliable parts are acknowledged with Echo.
 * Tick must be called regularly to resend, receive, ping and expire state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;

namespace JoinFS
{
	public class NetworkNode
	{
		/// <summary>
		/// Seconds a node may go without its expiry being renewed before HasExpired; Tick only
		/// removes expired nodes when Network.RelayAllMessages() is true.
		/// </summary>
		const int NodeTimeout = 30;
		const int MaxRedirects = 10;
		/// <summary>
		/// Receivers live 240 s and queued messages 180 s; at one resend every 2 s, a message is
		/// sent about 90 times before it is dropped.
		/// </summary>
		const int ReceiverTimeout = 240;
		const int MessageTimeout = 180;

		/// <summary>
		/// Written as the first two bytes of every packet; HandleMessage ignores datagrams that do
		/// not start with it.
		/// </summary>
		const short PacketIdentity = 10010;

		#region Header Layout
		/// <summary>
		/// Offsets in the 12-byte header: identity (2), flags (1), message id (2), part index (1),
		/// part count (1), sender identity byte (1), source node id (2), destination node id (2);
		/// 2+1+2+1+1+1+2+2 = 12.
		/// </summary>
		const int HeaderIdentityOffset = 0;
		const int HeaderFlagsOffset = 2;
		const int HeaderMessageIdOffset = 3;
		const int HeaderPartOffset = 5;
		const int HeaderPartCountOffset = 6;
		const int HeaderSenderOffset = 7;
		const int HeaderSourceOffset = 8;
		const int HeaderDestOffset = 10;
		const int HeaderSize = 12;
		#endregion

		#region Node Messages
		/// <summary>
		/// Sent as an Int16 right after the header of control packets, so the member order fixes
		/// the values on the wire.
		/// </summary>
		enum ControlCode
		{
			Join,
			Create,
			UpdateNode,
			Leave,
			Ping,
			Pong,
			Echo,
		}
		#endregion
		#region Header Flags
		/// <summary>
		/// Control packets are handled inside this class instead of going to receiveNotify.
		/// Reliable makes the receiver Echo each part. Redirected is set by a relaying node so that
		/// a packet is relayed at most once.
		/// </summary>
		const byte HeaderControlMask = 0x01;
		const byte HeaderReliableMask = 0x02;
		const byte HeaderRedirectedMask = 0x04;

		/// <summary>
		/// Bit in the last byte of a Ping that tells the receiver the sender will not relay.
		/// </summary>
		const byte PingNoRelayFlag = 0x01;
		#endregion

		/// <summary>
		/// Payload bytes per part when a queued message is split; with its header copy, each part
		/// is at most 1012 bytes.
		/// </summary>
		const int MaxPartSize = 1000;
		/// <summary>
		/// Seconds a route stays valid without a Pong arriving through it.
		/// </summary>
		const int RouteTimeout = 10;

		public delegate void ConnectComplete();
		public ConnectComplete connectComplete;
		public delegate void NodeJoin(ushort ID, IPEndPoint address);
		public NodeJoin nodeJoin;
		public delegate void NodeRoute(ushort ID, ushort routeID);
		public NodeRoute nodeRoute;
		public delegate void NodeEstablished(ushort ID);
		public NodeEstablished nodeEstablished;
		public delegate void NodeLeave(ushort ID);
		public NodeLeave nodeLeave;
		public delegate void NodeError(string msg);
		public NodeError nodeError;
		/// <summary>
		/// One send buffer shared by every message being built; starting a new message discards an
		/// unsent one, so each Begin/BeginControl must be followed by its Send before anything else
		/// builds a message.
		/// </summary>
		MemoryStream sendStream;
		BinaryWriter sendWriter;
		/// <summary>
		/// Holds the current datagram; multi-part reassembly overwrites it with the joined message.
		/// </summary>
		MemoryStream recvStream;
		BinaryReader recvReader;

		/// <summary>
		/// Header state of the message being built; Send rewrites the destination field from
		/// outgoingNodeId on every call.
		/// </summary>
		ushort outgoingNodeId;
		bool sendReliable;
		ushort sendMessageId;

		public delegate void ReceiveNotify(IPEndPoint address, ushort ID, BinaryReader buffer);
		public ReceiveNotify receiveNotify;

		UdpClient udpClient;

		public int port;
		public bool noRelay;
		public bool lowBandwidth;
		public bool bLogIP;

		/// <summary>
		/// m_Timestamp identifies the session: Ping, Leave and UpdateNode carrying another
		/// timestamp are ignored. A value of 0 in either field means no session or no id yet.
		/// </summary>
		uint m_Timestamp;
		ushort m_NodeId;
		State currentState;
		DateTime lastPingTime;

		public enum State
		{
			Disconnected,
			Joining,
			Connected,
		}

		/// <summary>
		/// Record for one peer. address is the peer's own endpoint; routeAddress is where packets
		/// for it are sent, which differs only after a Pong through a relay was chosen.
		/// </summary>
		class InternalNode
		{
			public IPEndPoint address;
			public IPEndPoint routeAddress;
			public byte identity;
			public bool isLocal;
			public bool isRouted;
			public bool isConnected;
			//
			DateTime expireTime;
			DateTime routeExpireTime;
			public bool noRelay;
			public float ping;

			/// <summary>
			/// Compares only the IP, so a route through another port on the same host still counts
			/// as direct.
			/// </summary>
			public bool IsDirectRoute { get { return address.Address.Equals(routeAddress.Address); } }
			public bool HasExpired { get { return DateTime.UtcNow > expireTime; } }
			public bool RouteExpired { get { return DateTime.UtcNow > routeExpireTime; } }

			public InternalNode(IPEndPoint address, byte identity, bool isLocal, bool isConnected)
			{
				this.address = address; routeAddress = address;
				this.identity = identity;
				this.isLocal = isLocal;
				this.isConnected = isConnected;
				this.expireTime = DateTime.UtcNow.AddSeconds(NodeTimeout);
				this.routeExpireTime = DateTime.UtcNow.AddSeconds(RouteTimeout);
			}

			public void HandlePong()
			{
				this.isConnected = true;
				this.expireTime = DateTime.UtcNow.AddSeconds(NodeTimeout);
			}

			public void HandleRoute()
			{
				this.isRouted = true;
				this.routeExpireTime = DateTime.UtcNow.AddSeconds(RouteTimeout);
			}
		};
		/// <summary>
		/// Known peers keyed by node id; nextMessageId is seeded from Network.UID and wraps as a
		/// ushort.
		/// </summary>
		Dictionary<ushort, InternalNode> nodeList = new Dictionary<ushort, InternalNode>();
		ushort nextMessageId = 1;
		List<QueuedMessage> messageQueue = new List<QueuedMessage>();
		/// <summary>
		/// The remove lists collect entries found during enumeration and are cleared after use,
		/// because changing a collection inside its foreach throws.
		/// </summary>
		List<QueuedMessage> removeMessages = new List<QueuedMessage>();
		List<Receiver> receivers = new List<Receiver>();
		List<Receiver> removeReceivers = new List<Receiver>();
		List<ushort> removeNodes = new List<ushort>();
		/// <summary>
		/// The last byte of the local address is sent as the sender identity; peers on the same /24
		/// are reached by swapping that byte. It is 255 until LocalAddress is set.
		/// </summary>
		IPAddress localAddress = IPAddress.Loopback;
		byte localIdentity = 255;
		public IPAddress InternetAddress = IPAddress.None;
		/// <summary>
		/// Maps a relayed source id to the local time until which it counts against MaxRedirects;
		/// DoMessageQueue prunes it.
		/// </summary>
		Dictionary<ushort, DateTime> redirects = new Dictionary<ushort, DateTime>();
		List<ushort> removeRedirects = new List<ushort>();

		public ushort NodeId()
		{
			return m_NodeId;
		}

		public int NodeCount { get { return nodeList.Count; } }

		/// <summary>
		/// Returns a copy, so callers can iterate while nodes join or leave.
		/// </summary>
		public ushort[] NodeIds() 
		{
			var result = new ushort[NodeCount];
			nodeList.Keys.CopyTo(result, 0);
			return result;
		}

		public bool GetAddress(ushort ID, out IPEndPoint Address)
		{
			if (nodeList.ContainsKey(ID))
			{
				Address = nodeList[ID].address;
				return true;
			}
			Address = new IPEndPoint(0, 0);
			return false;
		}

		public bool GetRouteAddress(ushort ID, out IPEndPoint Address)
		{
			if (nodeList.ContainsKey(ID))
			{
				Address = nodeList[ID].routeAddress;
				return true;
			}
			Address = new IPEndPoint(0, 0);
			return false;
		}

		public ushort FindAddress(ushort ID)
		{
			IPEndPoint ipEndPoint;
			GetAddress(ID, out ipEndPoint);
			foreach (var pair in nodeList)
			{
				if (pair.Value.address.Equals(ipEndPoint))
					return pair.Key;
			}
			return 0;
		}

		public bool NodeIsConnected(ushort ID)
		{
			return nodeList.ContainsKey(ID) && nodeList[ID].isConnected;
		}

		public bool NodeIsRouted(ushort ID)
		{
			return nodeList.ContainsKey(ID) && nodeList[ID].isRouted;
		}

		public bool NodeNoRelay(ushort ID)
		{
			return nodeList.ContainsKey(ID) && nodeList[ID].noRelay;
		}

		public float NodePing(ushort ID)
		{
			if (nodeList.ContainsKey(ID))
				return nodeList[ID].ping;

			// 9999 marks an unknown node; known values are seconds measured by Pong and stay 0
			// until the first one.
			return 9999f;
		}

		/// <summary>
		/// Registers a peer, ignoring our own id. The UpdateNode broadcast goes out before the Add,
		/// so the new node itself is not among its recipients.
		/// </summary>
		private void AddNode(ushort nID, IPEndPoint endPoint, byte identity, bool connected)
		{
			if (nID != m_NodeId)
			{
				// if we already exist, then nothing is required.
				if (Network.AnyLocalPeer() && nodeList.ContainsKey(nID))
				{
					if (connected)
						nodeList[nID].HandlePong();

					return;
				}

				// tell the other nodes about the new node
				BeginControl(0, true);
				sendWriter.Write((Int16)ControlCode.UpdateNode);
				sendWriter.Write(m_Timestamp);
				sendWriter.Write(nID);
				// LAN peers are announced under the public address so that peers outside the LAN
				// can reach them.
				if (IsLocalAddress(endPoint.Address))
				{
					sendWriter.Write(InternetAddress.ToString());
				}
				else
				{
					sendWriter.Write(endPoint.Address.ToString());
				}
				sendWriter.Write(identity);
				sendWriter.Write(endPoint.Port);

				SendToAll();

				// Reverse of the announcement: the public address means the peer shares our LAN,
				// so it is stored under its LAN address. This changes the caller's endpoint
				// object.
				if (endPoint.Address.Equals(InternetAddress))
					endPoint.Address = MakeLocalAddress(identity);

				InternalNode node = new InternalNode(endPoint, identity, IsLocalAddress(endPoint.Address), connected);
				if (nodeList.ContainsKey(nID) && nodeError != null)
					nodeError("Duplicate network ID detected.");

				nodeList.Add(nID, node);

				// Pings at once so a Pong can set up a route before the next Tick.
				SendPing(nID, endPoint, nID);

				if (nodeJoin != null)
					nodeJoin(nID, endPoint);
			}
		}

		/// <summary>
		/// Builds a control header. A message id is drawn only for reliable sends when
		/// Network.AcceptsMessages() is true, otherwise 0. The part is 0 of 1, and the destination
		/// is a placeholder that Send overwrites.
		/// </summary>
		private void BeginControl(ushort inNodeId, bool reliable)
		{
			outgoingNodeId = inNodeId;
			sendReliable = reliable;
			byte nFlags;

			if (Network.AcceptsMessages() && reliable == true)
				sendMessageId = nextMessageId++;
			else
				sendMessageId = 0;

			sendStream.SetLength(0);
			{
				sendWriter.Write(PacketIdentity);

				nFlags = 0;
				nFlags |= HeaderControlMask;
				if (sendReliable)
					nFlags |= HeaderReliableMask;
				
				sendWriter.Write(nFlags);
				sendWriter.Write(sendMessageId);
				sendWriter.Write((byte)0);
				sendWriter.Write((byte)1);
				sendWriter.Write(localIdentity);
				sendWriter.Write(m_NodeId);
				sendWriter.Write(outgoingNodeId);
			}
		}

		/// <summary>
		/// Starts an application message and returns the shared writer for its payload, to be
		/// finished by a Send overload. A reliable call always takes a new id, but the Reliable
		/// flag is only set when Network.LocalAdaptorRouting() is true.
		/// </summary>
		public BinaryWriter Begin(ushort inNodeId, bool reliable)
		{
			outgoingNodeId = inNodeId;
			sendReliable = reliable;
			byte nFlags;

			if (reliable == true)
				sendMessageId = nextMessageId++;
			else
				sendMessageId = 0;

			sendStream.SetLength(0);
			{
				sendWriter.Write(PacketIdentity);

				nFlags = 0;
				if (Network.LocalAdaptorRouting() && sendReliable)
					nFlags |= HeaderReliableMask;

				sendWriter.Write(nFlags);
				sendWriter.Write(sendMessageId);
				sendWriter.Write((byte)0);
				sendWriter.Write((byte)1);
				sendWriter.Write(localIdentity);
				sendWriter.Write(m_NodeId);
				sendWriter.Write(outgoingNodeId);
			}
			return sendWriter;
		}

		private void Send(IPEndPoint endPoint, byte[] buf, int size)
		{
			// Buffers shorter than a header are dropped silently.
			if (size >= HeaderSize)
			{
				// When buf is sendStream's own array, as with SendToAll, this patches the
				// destination of the bytes about to be sent.
				sendStream.Position = HeaderDestOffset; // u16
				sendWriter.Write(outgoingNodeId);

				// In this mode a reliable packet is only queued; DoReceivers sends it on the next
				// Tick and every 2 s after until all parts are echoed.
				if (Network.UseNetworkJitter() && sendReliable)
				{
					IPEndPoint destPoint;
					if (outgoingNodeId != 0 && nodeList.ContainsKey(outgoingNodeId))
						destPoint = nodeList[outgoingNodeId].address;
					else
						destPoint = endPoint;

					messageQueue.Add(new QueuedMessage(sendMessageId, outgoingNodeId, destPoint, buf, size));
					return;
				}

				try
				{
					udpClient.Send(buf, size, endPoint);
				}
				catch (Exception ex)
				{
					if (nodeError != null)
						nodeError(ex.Message + ", " + endPoint.ToString());
				}
			}
		}

		public void Send(IPEndPoint endPoint)
		{
			// GetBuffer returns the whole backing array, which can be longer than the data, so the
			// length is passed separately.
			Send(endPoint, sendStream.GetBuffer(), (int)sendStream.Length);
		}

		/// <summary>
		/// Ids that are not known are dropped silently; known nodes are reached through their
		/// current route.
		/// </summary>
		public void Send(ushort nodeID)
		{
			// Send message directly to a connected node
			if (nodeList.ContainsKey(nodeID))
			{
				InternalNode node = nodeList[nodeID];
				outgoingNodeId = nodeID;
				Send(node.routeAddress);
			}
		}

		private void SendToAll(byte[] buf, int size)
		{
			// Send message all nodes connected to us
			foreach (var pair in nodeList)
			{
				// The destination is set for each node so every copy carries its own recipient id.
				outgoingNodeId = pair.Key;
				var node = pair.Value;
				Send(node.routeAddress, buf, size);
			}
		}

		public void SendToAll()
		{
			SendToAll(sendStream.GetBuffer(), (int)sendStream.Length);
		}

		/// <summary>
		/// Parses and acts on the datagram in recvStream. step records how far parsing got, for the
		/// error text.
		/// </summary>
		private void HandleMessage(IPEndPoint inEndPoint)
		{
			int step = 0;
			try
			{
				InternalNode sourceNode = null;

				if (recvReader.ReadInt16() != PacketIdentity) // u16
					return;

				byte flags = recvReader.ReadByte();
				ushort messageId = recvReader.ReadUInt16();
				byte partId = recvReader.ReadByte();
				byte numParts = recvReader.ReadByte();
				byte sender = recvReader.ReadByte();

				step = 1;
				ushort sourceNodeId = recvReader.ReadUInt16();
				ushort destNodeId = recvReader.ReadUInt16();
				step = 2;

				if (nodeList.ContainsKey(sourceNodeId))
				{
					sourceNode = nodeList[sourceNodeId];
				}

				if (inEndPoint.Address.Equals(InternetAddress))
					inEndPoint.Address = MakeLocalAddress(sender);

				// Routed sources are answered through their route, so Echo and Pong follow the
				// same path.
				if (sourceNode != null && sourceNode.isRouted)
					inEndPoint = sourceNode.routeAddress;

				// ignore our own messages
				if (m_NodeId != 0 && sourceNodeId == m_NodeId)
					return;

				// A packet for another node is never processed here. It is relayed once, to the
				// target's own address, only over a direct route, and only while fewer than 10
				// sources are being relayed unless this source already is one.
				if (destNodeId != m_NodeId && destNodeId != 0 && m_NodeId != 0)
				{
					if ((flags & HeaderRedirectedMask) == 0 // packet has not been relayed already
						&& noRelay == false // we are allowed to relay
						&& nodeList.ContainsKey(destNodeId) // we know the node we're redirecting to
						&& nodeList[destNodeId].IsDirectRoute // we have a direct route to the node
						&& (redirects.Count < MaxRedirects // we don't have too many recent redirects
						|| redirects.ContainsKey(sourceNodeId))) // or this source is already being redirected
					{
						outgoingNodeId = destNodeId;
						sendReliable = false;
						Byte[] buf = recvStream.GetBuffer();
						buf[HeaderFlagsOffset] |= HeaderRedirectedMask; // mark redirected
						Send(nodeList[destNodeId].address, buf, (int)recvStream.Length); // resend
						redirects[sourceNodeId] = DateTime.Now.AddSeconds(5);
					}
					return;
				}

				// Each reliable part is echoed before the duplicate check, so parts sent again
				// after a lost Echo are acknowledged again.
				if ((flags & HeaderReliableMask) != 0)
				{
					// acknowledge this part
					BeginControl(sourceNodeId, false);
					sendWriter.Write((Int16)ControlCode.Echo);
					sendWriter.Write(messageId);
					sendWriter.Write(partId);
					Send(inEndPoint);

					IPEndPoint compareEndPoint;

					// Parts are matched by the sender's known address, so parts that arrive direct
					// and parts that arrive relayed join the same Receiver.
					if (sourceNode != null)
						compareEndPoint = sourceNode.address;
					else
						compareEndPoint = inEndPoint;

					Receiver receiver = receivers.Find(delegate(Receiver r) { return r.endPoint.Equals(compareEndPoint) && r.identity == messageId; });

					if (receiver == null)
					{
						receiver = new Receiver(compareEndPoint, messageId, numParts);
						receivers.Add(receiver);
					}

					// A resolved Receiver is kept until it expires, so copies of a message already
					// handled are dropped.
					if (receiver.IsResolved)
						return;

					if (numParts == 1)
						receiver.Resolve();
					else
					{
						// save this part
						if (partId < receiver.segments.Length && receiver.segments[partId] == null)
							receiver.segments[partId] = new Receiver.Segment(recvStream.GetBuffer(), (int)recvStream.Length);

						if (receiver.IsComplete)
						{
							// Rebuilds one message: part 0's header, then each payload in part
							// order. A 2500-byte payload sent as 1000+1000+500 is joined back into
							// 2512 bytes, and parsing continues after the header.
							recvStream.SetLength(0);
							recvStream.Write(receiver.segments[0].buffer, 0, HeaderSize);
							foreach (Receiver.Segment segment in receiver.segments)
								recvStream.Write(segment.buffer, HeaderSize, segment.buffer.Length - HeaderSize);

							recvReader.BaseStream.Seek(HeaderSize, SeekOrigin.Begin);

							receiver.Resolve();
						}
						else
							return;
					}
				}

				// Application data goes to receiveNotify with the reader just past the header.
				if ((flags & HeaderControlMask) == 0) // not a control message (therefore, dealt with by the protocol)
				{
					if (receiveNotify != null)
					{
						step = 3;
						receiveNotify(inEndPoint, sourceNodeId, recvReader);
					}
				}
				else // control message (therefore dealt with by the node)
				{
					Int16 packetType = recvReader.ReadInt16(); // u16
					step = 4;

					switch ((ControlCode)packetType)
					{
						case ControlCode.Join:
							{
								// A joining node has no id, so sourceNodeId is 0 unless its
								// endpoint is already known, as on a rejoin.
								step = 5;
								// Search nodeList to see if we know this node already
								foreach (var pair in nodeList)
								{
									if (pair.Value.address.Equals(inEndPoint))
									{
										sourceNodeId = pair.Key;
										break;
									}
								}

								// Assign node ID if this is first time we've seen this guy
								if (sourceNodeId == 0)
								{
									// A new id starts at Network.UID and is moved past 0, our own
									// id and ids in use.
									sourceNodeId = (ushort)Network.UID();
									while (sourceNodeId == 0 || sourceNodeId == m_NodeId || nodeList.ContainsKey(sourceNodeId))
										sourceNodeId++;
								}

								// The Create reply lists every known peer except us and the
								// joiner, with LAN peers under the public address. The joiner
								// learns about us from the Ping that AddNode sends next.
								BeginControl(0, true);
								sendWriter.Write((Int16)ControlCode.Create);
								sendWriter.Write(m_Timestamp);
								sendWriter.Write(sourceNodeId);
								sendWriter.Write((Int16)nodeList.Count);

								foreach (var pair in nodeList)
								{
									sendWriter.Write(pair.Key);
									if (pair.Value.isLocal)
										sendWriter.Write(InternetAddress.ToString());
									else
										sendWriter.Write(pair.Value.address.Address.ToString());
									sendWriter.Write(pair.Value.identity);
									sendWriter.Write(pair.Value.address.Port);
								}

								Send(inEndPoint);
								AddNode(sourceNodeId, inEndPoint, sender, true);
								break;
							}
						case ControlCode.Create:
							{
								step = 6;
								// Adopts the session timestamp and the assigned id; each listed
								// node is added as not yet connected and pinged by AddNode.
								m_Timestamp = recvReader.ReadUInt32();
								step = 7;
								m_NodeId = recvReader.ReadUInt16();
								currentState = State.Connected;
								if (connectComplete != null)
									connectComplete();

								step = 8;
								Int16 count = recvReader.ReadInt16();
								for (int i = 0; i < count; i++)
								{
									ushort nID = recvReader.ReadUInt16();
									IPAddress address = IPAddress.Parse(recvReader.ReadString());
									byte identity = recvReader.ReadByte();
									Int32 port = recvReader.ReadInt32();

									if (nID != m_NodeId)
										AddNode(nID, new IPEndPoint(address, port), identity, false);
								}
							}
							break;
						case ControlCode.Leave:
							{
								step = 9;
								// A Leave from another session is ignored.
								UInt32 timestamp = recvReader.ReadUInt32();
								if (timestamp != m_Timestamp)
									break;

								if (sourceNode != null)
								{
									nodeList.Remove(sourceNodeId);
									redirects.Remove(sourceNodeId);
									if (nodeLeave != null)
										nodeLeave(sourceNodeId);

									foreach (QueuedMessage qm in messageQueue)
									{
										if (qm.nodeId == sourceNodeId)
											removeMessages.Add(qm);
									}
								}

								// Messages queued without a node id, such as a Join, are matched
								// by endpoint instead.
								foreach (QueuedMessage qm in messageQueue)
								{
									if (qm.nodeId == 0 && qm.endPoint.Equals(inEndPoint))
										removeMessages.Add(qm);
								}

								foreach (QueuedMessage qm in removeMessages)
									messageQueue.Remove(qm);

								removeMessages.Clear();
								break;
							}
						case ControlCode.UpdateNode:
							{
								step = 10;
								UInt32 timestamp = recvReader.ReadUInt32();
								step = 11;
								ushort nID = recvReader.ReadUInt16();
								IPAddress address = IPAddress.Parse(recvReader.ReadString());
								byte identity = recvReader.ReadByte();
								step = 12;
								Int32 port = recvReader.ReadInt32();

								// All fields are read before the timestamp check, which keeps the
								// read order fixed.
								if (timestamp != m_Timestamp)
									break;

								AddNode(nID, new IPEndPoint(address, port), identity, false);
								break;
							}
						case ControlCode.Ping:
							{
								step = 13;
								// The Stopwatch timestamp is the sender's own, sent back in the
								// Pong so the round trip is measured on one clock.
								UInt32 timestamp = recvReader.ReadUInt32();
								step = 14;
								ushort nID = recvReader.ReadUInt16();
								step = 15;
								long time = recvReader.ReadInt64();
								byte flag = recvReader.ReadByte();

								if (timestamp != m_Timestamp)
									break;

								if (sourceNode != null)
									sourceNode.noRelay = (flag & PingNoRelayFlag) != 0;

								// A Ping for us adds its sender; this is how a joiner learns about
								// the node that admitted it.
								if (nID == m_NodeId)
								{
									if (sourceNodeId != 0)
										AddNode(sourceNodeId, inEndPoint, sender, true);

									// Send a pong
									BeginControl(sourceNodeId, false);
									sendWriter.Write((Int16)ControlCode.Pong);
									sendWriter.Write(nID);
									sendWriter.Write(time);
									Send(inEndPoint);
									break;
								}

								// Otherwise we answer for nID when we have a direct, confirmed
								// route to it, offering ourselves as its relay.
								if (noRelay == false &&
									redirects.Count < MaxRedirects &&
									nodeList.ContainsKey(nID))
								{
									InternalNode node = nodeList[nID];

									if (node.isRouted && node.IsDirectRoute)
									{
										// offer ourselves as a route to the pinged node
										BeginControl(sourceNodeId, false);
										sendWriter.Write((Int16)ControlCode.Pong);
										sendWriter.Write(nID);
										sendWriter.Write(time);
										Send(inEndPoint);
									}
								}
							}
							break;
						case ControlCode.Pong:
							{
								step = 16;
								// sourceID is the node that was pinged; sourceNodeId is the node
								// that answered, either the node itself or a relay.
								ushort sourceID = recvReader.ReadUInt16();

								if (Network.AcceptsDirectConnect() && nodeList.ContainsKey(sourceID))
								{
									InternalNode nodeToUpdate = nodeList[sourceID];
									long time = recvReader.ReadInt64();
									// Ticks divided by Frequency gives seconds, e.g. 30000 ticks
									// at 10 MHz is 0.003 s.
									float ping2 = (float)(Stopwatch.GetTimestamp() - time) / Stopwatch.Frequency;
									// The route switches if none is confirmed, if the node
									// answered itself, or if the current route is a relay and this
									// one is faster (e.g. 0.08 s beats 0.12 s). A direct route is
									// never replaced by a relay.
									if (nodeToUpdate.isRouted == false ||
										sourceNodeId == sourceID ||
										(nodeToUpdate.IsDirectRoute == false && ping2 < nodeToUpdate.ping))
									{
										// we found a better route
										nodeToUpdate.routeAddress = inEndPoint;
										nodeToUpdate.ping = ping2;

										if (nodeRoute != null)
											nodeRoute(sourceID, sourceNodeId);

										// Fires when no route is confirmed yet, which can happen
										// again after a route expires.
										if (!nodeToUpdate.isRouted && nodeEstablished != null)
											nodeEstablished(sourceID);
									}
									// Every accepted Pong renews only the route timer; the node's
									// own expiry is renewed through HandlePong in AddNode.
									nodeToUpdate.HandleRoute();
								}
								break;
							}
						case ControlCode.Echo:
							{
								step = 17;
								UInt16 msgId = recvReader.ReadUInt16();
								step = 18;
								byte packetId = recvReader.ReadByte();

								// Acknowledgements are matched by message id plus the sender's id,
								// or by endpoint when the message was queued without a node id.
								int index = messageQueue.FindIndex(delegate(QueuedMessage m) { return m.id == msgId && (m.nodeId != 0 ? m.nodeId == sourceNodeId : m.endPoint.Equals(inEndPoint)); });

								if (index >= 0 && packetId < messageQueue[index].packets.Count)
								{
									messageQueue[index].packets[packetId].echoed = true;

									if (messageQueue[index].IsEchoed)
										messageQueue.RemoveAt(index);
								}
								break;
							}
					}
				}
			}
			catch (Exception ex)
			{
				// Truncated packets or bad address strings end up here instead of throwing out of
				// Tick.
				if (nodeError != null)
					nodeError("Node failed to read message: " + step + " " + ex.Message);
			}
		}

		public void Receive()
		{
			// Reads every datagram that is waiting, each copied into recvStream before it is
			// handled.
			while (udpClient.Available > 0)
			{
				IPEndPoint inEndPoint = new IPEndPoint(IPAddress.Any, 0);

				try
				{
					byte[] inBuff = udpClient.Receive(ref inEndPoint);
					recvStream.SetLength(0);
					recvStream.Write(inBuff, 0, inBuff.Length);
					recvReader.BaseStream.Seek(0, SeekOrigin.Begin);
				}
				catch (Exception ex)
				{
					if (nodeError != null)
						nodeError(ex.Message);
				}

				HandleMessage(inEndPoint);
			}
		}

		/// <summary>
		/// Resends due queued messages, only their unacknowledged parts, to the node's current
		/// route when it is known. A message past its lifetime gets one last send and is then
		/// removed. Expired Receivers are also removed.
		/// </summary>
		private void DoReceivers()
		{
			foreach (QueuedMessage qm in messageQueue)
			{
				if (DateTime.UtcNow >= qm.resendTime)
				{
					IPEndPoint endPoint;
					if (nodeList.ContainsKey(qm.nodeId))
						endPoint = nodeList[qm.nodeId].routeAddress;
					else
						endPoint = qm.endPoint;

					// resend all parts that have not been acknowledged
					foreach (QueuedMessage.Packet packet in qm.packets)
					{
						if (packet.echoed == false)
						{
							try
							{
								udpClient.Send(packet.buffer, packet.buffer.Length, endPoint);
							}
							catch (Exception ex)
							{
								if (nodeError != null)
									nodeError(ex.Message + ", " + endPoint.ToString());
							}
						}
					}

					qm.resendTime = DateTime.UtcNow.AddSeconds(2);

					if (qm.HasExpired)
						removeMessages.Add(qm);
				}
			}

			foreach (QueuedMessage qm in removeMessages)
				messageQueue.Remove(qm);
			removeMessages.Clear();

			foreach (Receiver receiver in receivers)
			{
				if (receiver.HasExpired)
					removeReceivers.Add(receiver);
			}

			foreach (Receiver receiver in removeReceivers)
				receivers.Remove(receiver);
			removeReceivers.Clear();
		}

		/// <summary>
		/// Order per call: resends, incoming packets, then, while in a session, pings, redirect
		/// pruning, route expiry and node expiry.
		/// </summary>
		public void Tick()
		{
			DoReceivers();

			Receive();

			if (currentState != State.Disconnected)
			{
				Ping();
				DoMessageQueue();
				foreach (var pair in nodeList)
				{
					if (Network.RelayAllMessages() && pair.Value.HasExpired)
						removeNodes.Add(pair.Key);

					if (pair.Value.RouteExpired)
					{
						// An expired route falls back to direct, and nodeRoute reports the node as
						// its own route.
						pair.Value.isRouted = false;
						pair.Value.routeAddress = pair.Value.address;

						if (nodeRoute != null)
							nodeRoute(pair.Key, pair.Key);
					}
				}

				foreach (ushort ID in removeNodes)
				{
					nodeList.Remove(ID);
					if (nodeLeave != null)
						nodeLeave(ID);
				}
				removeNodes.Clear();
			}
		}

		public NetworkNode(int port)
		{
			sendStream = new MemoryStream(1024);
			sendWriter = new BinaryWriter(sendStream);
			recvStream = new MemoryStream(1024);
			recvReader = new BinaryReader(recvStream);
			m_Timestamp = 0;
			m_NodeId = 0;
			// Message ids start from a random-looking value instead of 1.
			nextMessageId = (ushort)Network.UID();
			Open(port);
		}

		~NetworkNode()
		{
			if (udpClient != null)
				udpClient.Close();
		}

		public void Open(int port)
		{
			// Leave announces departure and clears session state through the old socket before it
			// is replaced; when nodeList is empty, as in the constructor, nothing is sent.
			Leave();
			if (udpClient != null)
				udpClient.Close();

			this.port = port;
			udpClient = new UdpClient(this.port, AddressFamily.InterNetwork);

			// stop remote connection resets from closing the socket
			uint IOC_IN = 0x80000000;
			uint IOC_VENDOR = 0x18000000;
			uint SIO_UDP_CONNRESET = IOC_IN | IOC_VENDOR | 12;
			try
			{
				udpClient.Client.IOControl((int)SIO_UDP_CONNRESET, new byte[] { Convert.ToByte(false) }, null);
			}
			catch (SocketException)
			{
				// the option is Windows-only; elsewhere a connection reset does not close a UDP socket
			}
		}

		public IPAddress LocalAddress
		{
			get { return localAddress; }
			set
			{
				localAddress = value;
				localIdentity = localAddress.GetAddressBytes()[3];
			}
		}

		private IPAddress MakeLocalAddress(byte identity)
		{
			byte[] bytes = localAddress.GetAddressBytes();
			bytes[3] = identity;
			return new IPAddress(bytes);
		}

		private bool IsLocalAddress(IPAddress address)
		{
			byte[] bytes = address.GetAddressBytes();
			byte[] local = LocalAddress.GetAddressBytes();
			// True when the first three bytes match LocalAddress, i.e. the same /24.
			return bytes[0] == local[0] && bytes[1] == local[1] && bytes[2] == local[2];
		}

		public State NodeState { get { return currentState; } }

		public bool IsConnected { get { return NodeState == State.Connected; } }

		/// <summary>
		/// Starts a session as its first node; the timestamp and id are moved off 0 because 0 means
		/// none.
		/// </summary>
		public void Create()
		{
			currentState = State.Connected;
			m_Timestamp = Network.UID();
			while (m_Timestamp == 0)
				m_Timestamp++;

			m_NodeId = (ushort)Network.UID();
			while (m_NodeId == 0)
				m_NodeId++;

			lastPingTime = DateTime.UtcNow.AddSeconds(pingInterval);
		}

		/// <summary>
		/// Sends Join with source and destination 0, so the peer assigns an id and does not relay
		/// it; the state becomes Connected when Create arrives. Ping does not run while Joining.
		/// </summary>
		public void Join(IPEndPoint endPoint)
		{
			currentState = State.Joining;
			m_Timestamp = 0;
			m_NodeId = 0;
			BeginControl(0, true);
			sendWriter.Write((Int16)ControlCode.Join);
			Send(endPoint);
			lastPingTime = DateTime.UtcNow.AddSeconds(pingInterval);
		}

		/// <summary>
		/// The Leave carries the timestamp so that only nodes of this session act on it; then all
		/// local state is dropped and nodeLeave fires for each node.
		/// </summary>
		public void Leave()
		{
			BeginControl(0, false);
			sendWriter.Write((Int16)ControlCode.Leave);
			sendWriter.Write(m_Timestamp);
			SendToAll();

			receivers.Clear();
			messageQueue.Clear();

			foreach (var pair in nodeList)
				removeNodes.Add(pair.Key);

			foreach (ushort ID in removeNodes)
			{
				nodeList.Remove(ID);
				if (nodeLeave != null)
					nodeLeave(ID);
			}
			removeNodes.Clear();

			m_Timestamp = 0;
			m_NodeId = 0;
			currentState = State.Disconnected;
		}

		private static int pingInterval = 1; // seconds
		/// <summary>
		/// With PingRoutesOnly and a confirmed route, a node is pinged through its route. Otherwise
		/// every directly reachable node, including the target, is asked about it, so 5 nodes give
		/// up to 25 pings per interval.
		/// </summary>
		private void Ping()
		{
			if (IsConnected && DateTime.UtcNow > lastPingTime)
			{
				foreach (var pair in nodeList)
				{
					if (Network.PingRoutesOnly() && pair.Value.isRouted)
						SendPing(pair.Key, pair.Value.routeAddress, pair.Key);
					else
					{
						foreach (var pair2 in nodeList)
						{
							if (pair2.Value.isRouted == false || pair2.Value.IsDirectRoute)
								SendPing(pair2.Key, pair2.Value.address, pair.Key);
						}
					}
				}
				lastPingTime = DateTime.UtcNow.AddSeconds(pingInterval);
			}
		}

		/// <summary>
		/// Only prunes expired redirect entries; it uses local time, like the relay code that sets
		/// them.
		/// </summary>
		private void DoMessageQueue()
		{
			foreach (var pair in redirects)
			{
				if (DateTime.Now > pair.Value)
					removeRedirects.Add(pair.Key);
			}

			foreach (ushort ID in removeRedirects)
				redirects.Remove(ID);

			removeRedirects.Clear();
		}

		/// <summary>
		/// destId goes in the header; nID is the node the Ping asks about.
		/// </summary>
		private void SendPing(ushort destId, IPEndPoint endPoint, ushort nID)
		{
			BeginControl(destId, false);
			sendWriter.Write((Int16)ControlCode.Ping);
			sendWriter.Write(m_Timestamp);
			sendWriter.Write(nID);
			sendWriter.Write(Stopwatch.GetTimestamp());
			byte flag = 0;
			flag = (byte)(flag | ((noRelay) ? PingNoRelayFlag : 0));
			sendWriter.Write(flag);
			Send(endPoint);
		}

		/// <summary>
		/// Copy of an outgoing reliable message, split into parts, kept until every part is echoed
		/// or it expires.
		/// </summary>
		class QueuedMessage
		{
			public int id;
			public DateTime resendTime;
			public ushort nodeId;
			public IPEndPoint endPoint;
			public List<Packet> packets = new List<Packet>();
			//
			DateTime expireTime;
			public bool HasExpired { get { return DateTime.UtcNow > expireTime; } }
			public bool IsEchoed
			{
				get
				{
					foreach (Packet packet in packets)
					{
						if (packet.echoed == false)
							return false;
					}
					return true;
				}
			}

			public QueuedMessage(ushort messageId, ushort nID, IPEndPoint endPoint, byte[] buff, int size)
			{
				id = messageId;
				// Due at once, so the first transmission happens on the next DoReceivers.
				resendTime = DateTime.UtcNow;
				this.nodeId = nID;
				this.endPoint = endPoint;

				int index = HeaderSize;
				// The payload after the header is cut into parts of up to 1000 bytes, e.g. size
				// 2512 gives 1000, 1000 and 500. A header-only message gives no parts, so nothing
				// is sent and it stays until it expires.
				while (index < size)
				{
					int l = Math.Min(size - index, MaxPartSize);
					packets.Add(new Packet(buff, index, l));
					index += l;
				}

				// Only split messages need the part index and part count patched; one part keeps
				// the 0 of 1 written by Begin. The count is one byte.
				if (packets.Count > 1)
				{
					for (int i = 0; i < packets.Count; i++)
					{
						using (MemoryStream header = new MemoryStream(packets[i].buffer))
						{
							using (BinaryWriter br = new BinaryWriter(header))
							{
								header.Position = HeaderPartOffset;
								br.Write((byte)i);

								header.Position = HeaderPartCountOffset;
								br.Write((byte)packets.Count);
							}
						}
					}
				}

				expireTime = DateTime.UtcNow.AddSeconds(MessageTimeout);
			}


			public class Packet
			{
				public byte[] buffer;
				public bool echoed;

				public Packet(byte[] buf, int offset, int size)
				{
					// Each part is a copy of the header followed by its slice of the payload.
					buffer = new byte[HeaderSize + size];
					Array.Copy(buf, buffer, HeaderSize);
					Array.Copy(buf, offset, buffer, HeaderSize, size);
				}
			}
		}


		/// <summary>
		/// Reassembly state for one message id from one endpoint; segments becomes null once the
		/// message is handled.
		/// </summary>
		class Receiver
		{
			public Segment[] segments;
			public IPEndPoint endPoint;
			public int identity;
			DateTime expireTime;

			public bool HasExpired { get { return DateTime.UtcNow > expireTime; } }

			public Receiver(IPEndPoint endPoint, int identity, int count)
			{
				this.endPoint = endPoint;
				this.identity = identity;

				segments = new Segment[count];

				expireTime = DateTime.UtcNow.AddSeconds(ReceiverTimeout);
			}

			public bool IsComplete
			{
				get
				{
					foreach (Segment segment in segments)
					{
						if (segment == null)
							return false;
					}

					return true;
				}
			}

			public bool IsResolved { get { return segments == null; } }

			public void Resolve()
			{
				segments = null;
			}

			public class Segment
			{
				public byte[] buffer;

				public Segment(byte[] buf, int size)
				{
					// Copies the bytes because the source is recvStream's buffer, which the next
					// datagram reuses.
					buffer = new byte[size];
					Array.Copy(buf, buffer, size);
				}
			}
		}
	}
}
