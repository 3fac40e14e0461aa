using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace JoinFS
{
	public class 
	Network
	{
		private const int				NodeTimeout = 30;
		private static int				contactInterval = 1;
		private const int				RouteTimeout = 10;
		/// <summary>
		/// ReceiveTimeout must stay longer than SendTimeout. A sender retries a reliable message
		/// for up to 180 s, and the receiver keeps the processed record for 240 s, so a late
		/// retransmit still finds the record and is dropped as a duplicate instead of being
		/// delivered twice.
		/// </summary>
		private const int				ReceiveTimeout = 240;
		private const int				SendTimeout = 180;		// for retransmit segments

		public delegate void			ErrorHandler(string message);
		public ErrorHandler				nodeError = null;

		public delegate void			RouteHandler(Id id, Id via);		// id,  id via
		public RouteHandler				nodeRoute = null;
		public delegate void			EstablishedHandler(Id id);				// id
		public EstablishedHandler		nodeEstablished = null;

		public delegate void			JoinHandler(Id id, IPEndPoint endPoint);	// id, address
		public JoinHandler				nodeJoin = null;

		public delegate void			LeaveHandler(Id id);						// id
		public LeaveHandler				nodeLeave = null;

		private const short				Magic = 21000;							// magic number


		private class 
		Node							// network client
		{
			public IPEndPoint			endPoint;						// the address from which the client sent a message
			public IPEndPoint			sendEndPoint;					// the address to which messages for the client are sent
			public bool					routed;							// we have established a route to this client
			public bool					joined;							// fully joined

			private DateTime			expireTime;						// last time heard from
			private DateTime			routeTime;						// last route confirmation
			public bool					noRelay;						// the client does not relay messages for others

			public float				ping;							// round trip time in seconds
			public bool Direct			// messages are sent to the address they are received from
			{
				// Only addresses are compared, not ports.
				get { return endPoint.Address.Equals(sendEndPoint.Address); }
			}
			public bool Expired
			{
				get { return DateTime.UtcNow > expireTime; }
			}
			public bool RouteExpired
			{
				get { return DateTime.UtcNow > routeTime; }
			}

			public Node
			(
				IPEndPoint			endPoint,
				bool 				joined
			)
			{
				this.endPoint = endPoint;
				this.sendEndPoint = endPoint;
				this.joined = joined;

				routeTime = DateTime.UtcNow.AddSeconds(RouteTimeout);
				expireTime = DateTime.UtcNow.AddSeconds(NodeTimeout);
			}

			public void Refresh()
			{
				joined = true;
				expireTime = DateTime.UtcNow.AddSeconds(NodeTimeout);
			}
			
			public void Route()
			{
				routed = true;
				routeTime = DateTime.UtcNow.AddSeconds(RouteTimeout);
			}
		}

		//
		// CONNECTIONS
		//
		private Dictionary<Id, Node>		nodes		= new Dictionary<Id, Node>();		// network client node IDs to connections
		private List<IPAddress>				servers				= new List<IPAddress>();				// registered server addresses
		private ushort						nextMessageId			= 1;								// used as a part of unique identifiers for packets



		private class OutgoingMessage		// holds udp messages that need to be reliably sent
		{
			public class Segment
			{
				public byte[]					data;
				public bool						acknowledged;

				public Segment(byte[] data, int offset, int length)
				{
					this.data = new byte[HeaderSize + length];
					Array.Copy(data, this.data, HeaderSize);
					// The first HeaderSize bytes of data are the header. Only the payload slice
					// differs between segments.
					Array.Copy(data, offset, this.data, HeaderSize, length);
				}
			}

			public int						id;				// unique id
			public DateTime					sendTime;		// when to send next
			public Id						nodeId;			// who to send them to
			public IPEndPoint				endPoint;		// address to which to send them

			public List<Segment>			segments = new List<Segment>();	// ordered

			DateTime						expireTime;		// when to give up


			public bool Expired		// time to give up
			{
				get { return DateTime.UtcNow > expireTime; }
			}

			public bool Acknowledged
			{
				get
				{
					foreach (Segment segment in segments)
						if (!segment.acknowledged)
							return false;
					return true;
				}
			}

			public OutgoingMessage(ushort id, Id nodeId, IPEndPoint endPoint, byte[] data, int length)
			{
				this.id = id;
				sendTime = DateTime.UtcNow;
				this.nodeId = nodeId;
				this.endPoint = endPoint;

				// The payload after the header is cut into chunks of up to SegmentSize, and each
				// chunk gets its own copy of the header. Example: length 2521 gives a 2500-byte
				// payload and segments of 1000, 1000 and 500.
				int		offset = HeaderSize;
				while (offset < length)
				{
					int		size = Math.Min(length - offset, SegmentSize);
					segments.Add(new OutgoingMessage.Segment(data, offset, size));
					offset += size;
				}

				// A single segment keeps index 0 and count 1 as written by BeginMessage. The index
				// and count are each stored in one byte.
				if (segments.Count > 1)
				{
					for (int i=0; i<segments.Count; i++)
					{
						using (MemoryStream stream = new MemoryStream(segments[i].data))
						{
							using (BinaryWriter segmentWriter = new BinaryWriter(stream))
							{
								stream.Position = SegmentOffset;		// segment index
								segmentWriter.Write((byte)i);

								stream.Position = CountOffset;		// segment count
								segmentWriter.Write((byte)segments.Count);
							}
						}
					}
				}

				expireTime = DateTime.UtcNow.AddSeconds(SendTimeout);
			}
		}


		private List<OutgoingMessage>		outgoing		= new List<OutgoingMessage>();
		private List<OutgoingMessage>		outgoingRemove	= new List<OutgoingMessage>();		// temp to avoid same-list deletion issues below



		//
		// MESSAGE FRAGMENTATION AND RETRANSMISSION
		//
		private class
		IncomingMessage		// fragmented message
		{
			public class Segment
			{
				public byte[]		data;

				public Segment(byte[] data, int length)
				{
					this.data = new byte[length];
					Array.Copy(data, this.data, length);
				}
			}

			public Segment[]			segments;
			public IPEndPoint		endPoint;
			public int				id;

			DateTime				expireTime;

			public bool Expired		// waited too long, discard
			{
				get { return DateTime.UtcNow > expireTime; }
			}
	
			public bool Complete
			{
				get
				{
					foreach (Segment s in segments)
						if (s == null)
							return false;
					return true;
				}
			}

			public bool Processed			// message has already been processed
			{
				get { return segments == null; }
			}

			public void SetProcessed()
			{
				segments = null;
			}

			public IncomingMessage(IPEndPoint endPoint, int id, int count)
			{
				segments = new IncomingMessage.Segment[count];

				this.endPoint = endPoint;
				this.id = id;
				expireTime = DateTime.UtcNow.AddSeconds(ReceiveTimeout);
			}
		}

		private List<IncomingMessage>	incoming		= new List<IncomingMessage>();					// reliable messages in progress
		private List<IncomingMessage>	incomingRemove		= new List<IncomingMessage>();					// avoid list modified issues above

		private List<Id>				nodeRemove			= new List<Id>();


		//
		// NETWORKING
		//
		private		IPAddress			localAddress		= IPAddress.Loopback;						// our local network ip address
		private		IPAddress			internetAddress		= IPAddress.None;							// our external router ip address

		private		DateTime			contactTime			= DateTime.UtcNow;							// next time to send route requests
		private		Dictionary<Id, DateTime>	relays		= new Dictionary<Id, DateTime>();			// nodes currently relayed and when the relay expires
		private		List<Id>			relayRemove			= new List<Id>();


		public struct Id				// network node id / endpoint
		{
			public uint			ip;			// for id 0, we need a valid address and port, it is not entirely unique
			public ushort		port;		// 0 if undefined
			public byte			local;		// 0 if only used knowing its the IP and port endpoints

			public Id(uint ip, ushort port, byte local)
			{
				this.ip = ip;
				this.port = port;
				this.local = local;
			}

			public Id(BinaryReader reader)			// reads from a stream to create an ID
			{
				ip = reader.ReadUInt32();
				port = reader.ReadUInt16();
				local = reader.ReadByte();
			}

			public void Write(BinaryWriter writer)		// writes an ID to a stream
			{
				writer.Write(ip);
				writer.Write(port);
				writer.Write(local);
			}

			public Id(IPEndPoint endPoint, byte local)
			{
				byte[] data = endPoint.Address.GetAddressBytes();
				ip = (uint)data[0] << 24 | (uint)data[1] << 16 | (uint)data[2] << 8 | data[3];
				port = (ushort)endPoint.Port;
				this.local = local;
			}

			public bool Invalid()			// is this an unused id
			{
				// A default Id has ip and port 0, so it is Invalid. It is used as "no specific
				// recipient".
				return ip == 0 || port == 0;
			}

			public bool Valid()
			{
				return !Invalid();
			}

			public IPEndPoint EndPoint()			// network endpoint
			{
				// Inverse of the packing in the IPEndPoint constructor.
				return new IPEndPoint(new IPAddress(new byte[] { (byte)(ip >> 24), (byte)(ip >> 16), (byte)(ip >> 8), (byte)ip }), port);
			}

			public override string ToString()
			{
				return ããõûôâë.òøôìêþâÿ(EndPoint().ToString());
			}
			public override bool Equals(object other)
			{
				return other is Id && this == (Id)other;
			}
			/// <summary>
			/// local is left out of the hash so that ids equal under the wildcard rule above land
			/// in the same dictionary bucket.
			/// </summary>
			public override int GetHashCode()
			{
				return ip.GetHashCode() ^ port.GetHashCode();
			}

			/// <summary>
			/// A local value of 0 on either side matches any local value. An id built only from an
			/// address and port therefore finds the node entry that has a local byte.
			/// </summary>
			public static bool operator == (Id x, Id y)
			{
				return x.ip==y.ip && x.port==y.port && (x.local==0 || y.local==0 || x.local==y.local);
			}
			public static bool operator != (Id x, Id y)
			{
				return !(x == y);
			}
		}

		private enum MessageType
		{
			Join = 0,
			JoinResponse = 1,
			Contact = 2,
			Leave = 3,
			RouteRequest = 4,
			RouteResponse = 5,
			Ack = 6,
			NodeList = 7,
		}

		public Id GetLocalId()
		{
			return localId;
		}

		public Id[] GetNodeList()
		{
			Id[] list = new Id[NodeCount];
			nodes.Keys.CopyTo(list, 0);
			return list;
		}

		/// <summary>
		/// Returns the address via which a node was last heard from
		/// </summary>
		/// <param name="id">Node id</param>
		/// <param name="endPoint">Out - last received address</param>
		/// <returns>True if the node is known</returns>
		public bool GetReceiveEndPoint(Id id, out IPEndPoint endPoint)		// get received address
		{
			if (nodes.ContainsKey(id))
			{
				endPoint = nodes[id].endPoint;
				return true;
			}
			endPoint = new IPEndPoint(0, 0);
			return false;
		}

		/// <summary>
		/// Returns the address to which data is sent to reach a node
		/// </summary>
		/// <param name="id">Node id</param>
		/// <param name="endPoint">Out - the address to which messages to this node are sent</param>
		/// <returns>True if the node is known</returns>
		public bool GetSendEndPoint(Id id, out IPEndPoint endPoint)		// get sending address
		{
			if (nodes.ContainsKey(id))
			{
				endPoint = nodes[id].sendEndPoint;
				return true;
			}
			endPoint = new IPEndPoint(0, 0);
			return false;
		}

		/// <summary>
		/// Searches the known node ids and returns the one matching the received endpoint
		/// </summary>
		public Id FindNode(Id id)		// find id from received address
		{
			IPEndPoint		endPoint;
			GetReceiveEndPoint(id, out endPoint);

			foreach (KeyValuePair<Id, Node> pair in nodes)
				if (pair.Value.endPoint.Equals(endPoint))
					return pair.Key;

			return new Id();
		}

		/// <summary>
		/// Has joined
		/// </summary>
		public bool IsJoined(Id id)
		{
			return nodes.ContainsKey(id) && nodes[id].joined;
		}

		/// <summary>
		/// A route has been established with a node
		/// </summary>
		public bool IsRouted(Id id)		// route established
		{
			return nodes.ContainsKey(id) && nodes[id].routed;
		}

		/// <summary>
		/// Node does not relay messages for others
		/// </summary>
		public bool IsNoRelay(Id id)
		{
			return nodes.ContainsKey(id) && nodes[id].noRelay;
		}

		/// <summary>
		/// Number of nodes
		/// </summary>
		public int NodeCount		// node count
		{
			get { return nodes.Count; }
		}

		/// <summary>
		/// Round trip delay to a node in seconds
		/// </summary>
		public float GetPing(Id id)
		{
			if (nodes.ContainsKey(id))
				return nodes[id].ping;
			// A large value stands in for an unknown node's round trip.
			return 9999;
		}


		/// <summary>
		/// Looks for/Updates send information for a node. Used for received messages.
		/// </summary>
		private void UpdateNode(Id id, bool joined)
		{
			if (id != localId)
			{
				bool sendContact = false;
				if (nodes.ContainsKey(id))
				{
					if (joined)
					{
						if (!nodes[id].joined)
						{
							sendContact = true;
						}
						// Refresh is the only thing that extends NodeTimeout. A node that never
						// sends a Join or a route request to us is removed after 30 s.
						nodes[id].Refresh();
					}
				}
				else
				{
					if (joined)
						sendContact = true;

					// Joined stays false for nodes learned second hand (Contact, NodeList,
					// JoinResponse) until a Join or a route request from that node arrives.
					Node node = new Node(GetEndPoint(id), joined);

					nodes.Add(id, node);
					// A new node gets a route request sent straight to it, naming itself as the
					// target.
					SendRouteRequest(id, node.endPoint, id);

					if (nodeJoin != null)
						nodeJoin(id, node.endPoint);
				}

				// Contact is broadcast only when a node first becomes joined, not on every
				// refresh.
				if (sendContact)		// tell all nodes about the new node
				{ 
					BeginSystemMessage(new Id(), true);
					writer.Write((short)MessageType.Contact);
					writer.Write(networkId);
					id.Write(writer);
					SendAll();
				}
			}
		}

		/// <summary>
		/// Starts writing a system message to the send stream.
		/// </summary>
		private void
			BeginSystemMessage(Id to, bool isReliable)
		{
			recipient = to;
			reliable = isReliable;

			if (isReliable)		// reliable
			{
				messageId = nextMessageId++;		// unique message id
			}
			else
			{
				messageId = 0;
			}

			sendStream.SetLength(0);
			writer.Write(Magic);
			byte flags = 0;		// flags
			byte count = 1;		// segment count
			flags |= FlagSystem;
			if (reliable)
				flags |= FlagReliable;
			writer.Write(flags);
			writer.Write(messageId);
			writer.Write((byte)0);			// segment number
			writer.Write(count);					// segment count

			localId.Write(writer);		// sender
			recipient.Write(writer);		// recipient
		}


		/// <summary>
		/// Starts writing a message to the send stream. Returns the writer for the message content.
		/// </summary>
		public BinaryWriter BeginMessage(Id to, bool isReliable)
		{
			recipient = to;
			reliable = isReliable;

			if (isReliable)		// reliable
			{
				messageId = nextMessageId++;		// unique message id
			}
			else
			{
				messageId = 0;
			}

			sendStream.SetLength(0);
			writer.Write(Magic);
			byte flags = 0;		// flags
			byte count = 1;		// segment count
			if (reliable)
				flags |= FlagReliable;
			writer.Write(flags);
			writer.Write(messageId);
			writer.Write((byte)0);			// segment number
			writer.Write(count);					// segment count

			localId.Write(writer);		// sender
			recipient.Write(writer);		// recipient

			return writer;
		}



		private void 
			Send(IPEndPoint endPoint, byte[] data, int length)
		{
			if (endPoint!=null && IsOpen && length>=HeaderSize)
			{
				// The recipient field is rewritten on every call because SendAll reuses one header
				// for every node. Each copy must name its own recipient.
				sendStream.Position = RecipientOffset;		// writes the id of the active recipient
				recipient.Write(writer);

				if (reliable)
				{
					IPEndPoint		destination;
					if (recipient.Valid() && nodes.ContainsKey(recipient))
						destination = nodes[recipient].endPoint;
					else
						destination = endPoint;

					// Reliable data is only queued here, not sent. UpdateMessages puts it on the
					// wire, because sendTime starts at now. The segments copy the buffer, so the
					// send stream may be reused at once.
					outgoing.Add(new OutgoingMessage(messageId, recipient, destination, data, length));			// queue a reliable message for transmission until we receive an acknowledgement
					return;
				}

				try			// not reliable? just send it and dont worry about it
				{
					udpClient.Send(data, length, endPoint);
				}
				catch (Exception e)
				{
					if (nodeError != null)
						nodeError(e.Message + ", " + endPoint.ToString());
				}
			}
		}


		public void 
			Send(IPEndPoint endPoint)
		{
			Send(endPoint, sendStream.GetBuffer(), (int)sendStream.Length);
		}

		public void 
			Send(Id id)
		{
			recipient = id;
			if (nodes.ContainsKey(id))
			{
				Send(nodes[id].sendEndPoint);
			}
			else
			{
				Send(GetEndPoint(id));
			}
		}

		/// <summary>
		/// Sends a message to all known nodes
		/// </summary>
		private void
			SendAll(byte[] data, int length)
		{
			foreach (KeyValuePair<Id, Node> pair in nodes)
			{
				recipient = pair.Key;
				
				// Each node gets the same buffer with its own recipient written in by Send.
				Send(pair.Value.sendEndPoint, data, length);
			}
		}


		public void
			SendAll()
		{
			SendAll(sendStream.GetBuffer(), (int)sendStream.Length);
		}



		public void AddServer(string address)		// register server address
		{
			IPAddress		serverAddress;

			if (IPAddress.TryParse(address, out serverAddress))
				servers.Add(serverAddress);
		}

		/// <summary>
		/// Processes received messages
		/// </summary>
		private void
			ProcessMessage(IPEndPoint endPoint)
		{
			int		stage = 0;		// debug stage

			try
			{
				// Packets without the magic number are ignored silently.
				if (reader.ReadInt16() == Magic)		// check for magic number
				{
					byte		flags = reader.ReadByte();		// flags
					ushort		id = reader.ReadUInt16();		// message id
					byte		segment = reader.ReadByte();		// segment id
					byte		count = reader.ReadByte();		// segments count

					stage = 1;
					
					Id		sender = new Id(reader);				// sender's (origin) id
					Id		target = new Id(reader);				// intended recipient id

					stage = 2;
					
					Node		node = null;
					if (nodes.ContainsKey(sender))
						node = nodes[sender];
					// Once routed, replies such as acks go back along the established route rather
					// than to the address the packet came from.
					if (node!=null && node.routed)
						endPoint = node.sendEndPoint;
					
					if (!localId.Valid() || !(sender == localId))		// not sent by ourselves
					{
						if (target != localId && target.Valid() && localId.Valid())		// intended for another node
						{
							// A relayed packet is never relayed again, so there is at most one
							// hop. The target must be reachable directly, and a sender already
							// holding a relay slot may reuse it when MaxRelays is reached.
							if ((flags & FlagRelayed) == 0
								&& !NoRelay
								&& nodes.ContainsKey(target)
								&& nodes[target].Direct
								&& (relays.Count < MaxRelays || relays.ContainsKey(sender))
								)
							{
								recipient = target;
								reliable = false;
								
								byte[]		buffer = receiveStream.GetBuffer();		// set relayed flag
								// The flag is set in the received buffer itself, so the next node
								// sees the packet as already relayed.
								buffer[FlagsOffset] |= FlagRelayed;

								Send(nodes[target].endPoint, buffer, (int)receiveStream.Length);	// relay message
								// Relay expiry uses local time, matching the DateTime.Now check in
								// UpdateRelays. Each relayed packet extends the sender's slot by 5
								// s.
								relays[sender] = DateTime.Now.AddSeconds(5);
							}
						}
						else
						{
							if ((flags & FlagReliable) != 0)		// a reliable message that needs an ack
							{
								IPEndPoint source;
								
								// The ack goes out before the duplicate check below, so a segment
								// resent because its earlier ack was lost is still acknowledged.
								// Acks are sent unreliable, so they are never acked themselves.
								BeginSystemMessage(sender, false);
								writer.Write((short)MessageType.Ack);
								writer.Write(id);
								writer.Write(segment);
								Send(endPoint);		// return ack

								if (node!=null)
									source = node.endPoint;
								else
									source = endPoint;

								IncomingMessage		message = incoming.Find(delegate(IncomingMessage m)
									{ return m.endPoint.Equals(source) && m.id==id; });

								if (message == null)		// did not find in list of reliable messages in progress
								{
									// The array size comes from the count in whichever segment
									// arrives first.
									message = new IncomingMessage(source, id, count);
									incoming.Add(message);
								}

								// Processed records are kept until ReceiveTimeout, so repeats
								// within that time stop here.
								if (message.Processed)		// already processed this message
									return;

								// A single-segment message is marked processed at once. The reader
								// already sits past the header.
								if (count==1)
								{
									message.SetProcessed();
								}
								else
								{
									// A segment index outside the array, or one already stored, is
									// ignored. Its ack has still been sent above.
									if (segment < message.segments.Length && message.segments[segment] == null)		// if segment is new and valid
										message.segments[segment] = new IncomingMessage.Segment(receiveStream.GetBuffer(), (int)receiveStream.Length);

									if (message.Complete)	// if we have all segments
									{
										// Reassembly: header of segment 0, then each payload in
										// index order. The reader is then left just past the
										// header, as for a single-segment message.
										receiveStream.SetLength(0);

										receiveStream.Write(message.segments[0].data, 0, HeaderSize);

										foreach (IncomingMessage.Segment part in message.segments)
											receiveStream.Write(part.data, HeaderSize, part.data.Length - HeaderSize);				// write segments into main buffer

										// The reader shares receiveStream, so seeking its base
										// stream repositions the rebuilt message.
										reader.BaseStream.Seek(HeaderSize, SeekOrigin.Begin);

										message.SetProcessed();
									}
									else
									{
										return;
									}
								}
							}

							if ((flags & FlagSystem) == 0)					// application message
							{
								if (receiveNotify != null)
								{
									stage = 3;
									receiveNotify(endPoint, sender, reader);
								}
							}
							else												// system message
							{
								short type = reader.ReadInt16();
								stage = 4;

								switch ((MessageType)type)
								{
								case MessageType.Join:							// join request, send network details

								{
									if (!IsConnected)
										break;
									
									stage = 5;
									Id			nodeId = new Id();

									// The response is sent reliable to a default Id, so its ack is
									// matched by address.
									BeginSystemMessage(nodeId, true);

									writer.Write((short)MessageType.JoinResponse);
									writer.Write(networkId);				// network id
									short joinedCount = 0;
									foreach (KeyValuePair<Id, Node> pair in nodes)
										if (pair.Value.joined)
											joinedCount++;
									writer.Write(joinedCount);			// node count
									foreach (KeyValuePair<Id, Node> pair in nodes)
									{
										if (pair.Value.joined)
										{
											nodeId = pair.Key;
											nodeId.Write(writer);
										}
									}

									Send(endPoint);				// send answer

									UpdateNode(sender, true);
									break;
								}

								case MessageType.JoinResponse:						// response to our join request

								{
									if (!started)
										break;
									
									stage = 6;
									uint		responseId = reader.ReadUInt32();

									stage = 7;

									// The first response after Join fixes the network id.
									// Responses from other networks are ignored after that.
									if (!IsConnected)		// first response, take the network id
									{
										networkId = responseId;
										if (connectComplete != null)
											connectComplete();
									}

									stage = 8;

									if (responseId != networkId)		// not for my network
										break;

									for (int nodeCount = reader.ReadInt16(), i = 0; i < nodeCount; i++)
									{
										Id		nodeId = new Id(reader);				// read their id

										if (nodeId != localId)
											UpdateNode(nodeId, false);
									}
									break;
								}

								case MessageType.Leave:						// another node quitting

								{
									if (!IsConnected)
										break;

									stage = 9;
									if (reader.ReadUInt32() != networkId)		// from another session?
										break;

									if (node!=null)
									{
										nodes.Remove(sender);
										relays.Remove(sender);

										if (nodeLeave != null)
											nodeLeave(sender);

										// Queued reliable messages for the leaving node are
										// dropped, along with those sent only to its address, so
										// they are not retried for SendTimeout.
										foreach (OutgoingMessage message in outgoing)	// remove all pending reliable messages for the node
											if (message.nodeId == sender)
												outgoingRemove.Add(message);
									}

									foreach (OutgoingMessage message in outgoing)	// remove all pending reliable messages sent to the address
										if (message.nodeId.Invalid() && message.endPoint.Equals(endPoint))
											outgoingRemove.Add(message);

									foreach (OutgoingMessage message in outgoingRemove)
										outgoing.Remove(message);

									outgoingRemove.Clear();
									break;
								}

								case MessageType.Contact:				// contact via another node

								{
									if (!IsConnected)
										break;
									
									stage = 10;
									if (reader.ReadUInt32() != networkId)		// from another session?
										break;
									
									stage = 11;

									Id		contactId = new Id(reader);		// id

									stage = 12;

									UpdateNode(contactId, false);		// if needed
									break;
								}

								case MessageType.RouteRequest:						// route request

								{
									if (!IsConnected)
										break;
									
									stage = 13;
									uint		requestNetwork = reader.ReadUInt32();		// received session id
									
									stage = 14;
									Id		routeTarget = new Id(reader);			// node the route is requested to
									
									stage = 15;
									long		timestamp = reader.ReadInt64();				// timestamp
									byte		routeFlags = reader.ReadByte();

									if (requestNetwork != networkId)		// from another session?
										break;

									// Records whether the requester will relay for others.
									if (node!=null)
										node.noRelay = (routeFlags & RouteFlagNoRelay) != 0;

									// A request naming us is answered with the echoed timestamp,
									// so the requester can measure the round trip.
									if (routeTarget == localId)		// if for me, send back response
									{
										if (sender.Valid())
											UpdateNode(sender, true);
										
										BeginSystemMessage(sender, false);

										writer.Write((short)MessageType.RouteResponse);
										routeTarget.Write(writer);
										writer.Write(timestamp);			// original timestamp

										Send(endPoint);
										break;
									}

									// We offer ourselves as a relay only when relaying is allowed,
									// slots are free, and our own route to the target is direct.
									if (NoRelay || relays.Count >= MaxRelays || !nodes.ContainsKey(routeTarget))
										break;

									Node		targetNode = nodes[routeTarget];
									if (!targetNode.routed || !targetNode.Direct)
										break;

									BeginSystemMessage(sender, false);

									writer.Write((short)MessageType.RouteResponse);
									routeTarget.Write(writer);
									writer.Write(timestamp);			// original timestamp

									Send(endPoint);
									break;
								}

								case MessageType.RouteResponse:						// route response

								{
									if (!IsConnected)
										break;

									stage = 16;
									Id		routeId = new Id(reader);
									if (!nodes.ContainsKey(routeId))
										break;

									Node		routeNode = nodes[routeId];
									long		timestamp = reader.ReadInt64();
									// The timestamp is our own Stopwatch value echoed back, so no
									// clock sync is needed. Example: a difference of 1,500,000
									// ticks at a Frequency of 10,000,000 gives 0.15 s.
									float		ping = (float)(Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency;

									// && binds tighter than ||. A route is taken if none exists
									// yet, or if the answer came from the target itself (direct
									// beats relayed), or if the current route is relayed and this
									// one has a shorter round trip.
									if (!routeNode.routed || sender == routeId || !routeNode.Direct && ping < routeNode.ping)
									{
										routeNode.sendEndPoint = endPoint;
										routeNode.ping = ping;

										if (nodeRoute != null)
											nodeRoute(routeId, sender);

										if (!routeNode.routed && nodeEstablished != null)
											nodeEstablished(routeId);
									}

									// The route timer is refreshed on every response from this
									// node, even when the route above was kept.
									routeNode.Route();
									break;
								}
								
								case MessageType.Ack:

								{
									stage = 17;
									ushort		ackId = reader.ReadUInt16();		// message id
									stage = 18;
									byte		ackSegment = reader.ReadByte();		// index of segment in message

									// Messages sent to a default Id, such as Join and
									// JoinResponse, have no node to match. Their ack is matched by
									// the address instead. SendAll queues one copy per node under
									// the same message id, and each copy is told apart by nodeId.
									int		index = outgoing.FindIndex(delegate(OutgoingMessage m) { return m.id == ackId && (m.nodeId.Valid() ? m.nodeId == sender : m.endPoint.Equals(endPoint)); });		// find message
									if (index < 0 || ackSegment >= outgoing[index].segments.Count)		// message not found
										break;

									outgoing[index].segments[ackSegment].acknowledged = true;
									if (!outgoing[index].Acknowledged)		// still need more segments of this message
										break;

									outgoing.RemoveAt(index);

									break;
								}

								case MessageType.NodeList:

									if (IsConnected)
									{
										stage = 10;
										if (reader.ReadUInt32() == networkId)
										{
											for (int nodeCount = reader.ReadInt16(), i = 0; i < nodeCount; i++)
											{
												Id		listId = new Id(reader);		// id
												if (listId != localId)
													UpdateNode(listId, false);		// update if needed
											}
										}
									}
									break;
								}
							}
						}
					}
				}

			}
			catch (Exception e)
			{
				// Stage shows how far parsing got. A truncated packet throws on a read and is
				// reported here instead of escaping DoWork.
				if (nodeError != null)
					nodeError("Node failed to read message: " + stage.ToString() + " " + e.Message);
			}
		}

		/// <summary>
		/// Receives and then processes available messages
		/// </summary>
		public void Receive()
		{
			// Drains every datagram already queued on the socket in one call.
			while (IsOpen && udpClient.Available > 0)
			{
				IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
				try
				{
					byte[] data = udpClient.Receive(ref endPoint);
					receiveStream.SetLength(0);
					receiveStream.Write(data, 0, data.Length);
					reader.BaseStream.Seek(0, SeekOrigin.Begin);
				}
				catch (Exception e)
				{
					if (nodeError != null)
						nodeError(e.Message);
				}
				ProcessMessage(endPoint);
			}
		}

		/// <summary>
		/// Resends unacknowledged reliable messages and discards expired messages
		/// </summary>
		private void UpdateMessages()
		{
			// for each message, send out currently missing segments
			foreach (OutgoingMessage message in outgoing)
			{
				if (DateTime.UtcNow >= message.sendTime)
				{
					IPEndPoint		destination;

					if (nodes.ContainsKey(message.nodeId))
						destination = nodes[message.nodeId].sendEndPoint;		// send to the node's address if known
					else
						destination = message.endPoint;						// otherwise send to the address as specified

					foreach (OutgoingMessage.Segment segment in message.segments)
					{
						if (!segment.acknowledged)
						{
							try
							{
								udpClient.Send(segment.data, segment.data.Length, destination);
							}
							catch (Exception e)
							{
								if (nodeError != null)
									nodeError(e.Message + ", " + destination.ToString());
							}
						}
					}

					// Unacked segments are resent every 2 s. Within SendTimeout that is about 90
					// attempts.
					message.sendTime = DateTime.UtcNow.AddSeconds(2);

					// Expiry is only checked when a resend is due. Removal goes through
					// outgoingRemove because outgoing is being enumerated.
					if (message.Expired)	// discard a stale, unacknowledged reliable message
						outgoingRemove.Add(message);
				}
			}

			foreach (OutgoingMessage message in outgoingRemove)
				outgoing.Remove(message);
			outgoingRemove.Clear();

			// for each in-process reliable message, check if timed out
			foreach (IncomingMessage message in incoming)
				if (message.Expired)
					incomingRemove.Add(message);

			foreach (IncomingMessage message in incomingRemove)
				incoming.Remove(message);
			incomingRemove.Clear();
		}

		/// <summary>
		/// Main work method, should be called regularly
		/// </summary>
		public void DoWork()
		{
			if (IsOpen)
			{
				UpdateMessages();

				// process messages in queue
				Receive();

				if (CurrentState != State.Idle)
				{
					UpdateContacts();
					UpdateRelays();

					foreach (KeyValuePair<Id, Node> pair in nodes)
					{
						if (pair.Value.Expired)		// not heard from for too long
							nodeRemove.Add(pair.Key);

						// A route not confirmed within RouteTimeout falls back to the address the
						// node was last heard from. This is reported as a route via the node
						// itself.
						if (pair.Value.RouteExpired)
						{
							pair.Value.routed = false;
							pair.Value.sendEndPoint = pair.Value.endPoint;
							
							if (nodeRoute != null)
								nodeRoute(pair.Key, pair.Key);
						}
					}
					// Removal happens after the loop because nodes cannot change while being
					// enumerated.
					foreach (Id id in nodeRemove)
					{
						nodes.Remove(id);
						if (nodeLeave != null)
							nodeLeave(id);
					}
						
					nodeRemove.Clear();
				}
			}
		}



		public Network()
		{
			sendStream				= new MemoryStream(1024);
			writer			= new BinaryWriter(sendStream);
			receiveStream				= new MemoryStream(1024);
			reader				= new BinaryReader(receiveStream);

			nextMessageId		= (ushort)ãüòñøêáû.UID();

			// The loop keeps overwriting, so the last IPv4 address in the host entry wins. Its
			// last octet becomes the local byte of our id.
			foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					localAddress = address;
					localId.local = localAddress.GetAddressBytes()[3];
				}
			}
		}


		private MemoryStream	sendStream;
		private BinaryWriter	writer;
		private MemoryStream	receiveStream;
		private BinaryReader	reader;

		//
		// MESSAGE HEADER
		//
		private const int	MagicOffset = 0;
		private const int	FlagsOffset = 2;
		private const int	IdOffset = 3;
		private const int	SegmentOffset = 5;
		private const int	CountOffset = 6;
		private const int	SenderOffset = 7;
		private const int	RecipientOffset = 14;
		/// <summary>
		/// 2 (magic) + 1 (flags) + 2 (message id) + 1 (segment) + 1 (count) + 7 (sender) + 7
		/// (recipient) = 21. An Id takes 4 + 2 + 1 bytes.
		/// </summary>
		private const int	HeaderSize = 21;

		private const byte	FlagSystem = 0x01;
		private const byte	FlagReliable = 0x02;
		private const byte	FlagRelayed = 0x04;

		private const byte	RouteFlagNoRelay = 0x01;

		private Id					recipient;							// sent to
		private bool								reliable;							// reliable?
		private ushort								messageId;						// message id


		private const int			MaxRelays = 10;

		public ReceiveHandler		receiveNotify = null;
		public delegate void		ReceiveHandler(IPEndPoint endPoint, Id id, BinaryReader reader);

		public delegate void	ConnectHandler();
		public ConnectHandler		connectComplete = null;

		UdpClient					udpClient;
		private int					port;

		/// <summary>
		/// The port on which to listen for udp packets
		/// </summary>
		public int Port
		{
			get { return port; }
			set
			{
				port = value;

				// Keeps the port inside localId in step with the listening port.
				localId.port = (ushort)port;
			}
		}

		private const int SegmentSize = 1000;			// udp message segment size

		public bool NoRelay;													// do not relay messages for other nodes


		private uint					networkId;													// network id
		public uint NetworkId
		{
			get { return networkId; }
		}
		private Id					localId;												// our id
		private bool				started;												// create or join has been requested

		public IPAddress LocalAddress
		{
			get { return localAddress; }
		}

		public IPEndPoint GetEndPoint(Id id)		// converts an id to a network end point
		{
			IPEndPoint endPoint = id.EndPoint();
			// A peer behind the same public address is reached on the local network instead.
			if (endPoint.Address.Equals(InternetAddress))
				endPoint.Address = MakeLocalAddress(id.local);		// same router, use the local network address

			return endPoint;
		}

		private IPAddress MakeLocalAddress(byte local)
		{
			byte[] data = localAddress.GetAddressBytes();
			data[3] = local;
			return new IPAddress(data);
		}

		/// <summary>
		/// Compares our ip address with that of another to determine if we are on the same network
		/// </summary>
		public bool IsLocalNetwork(IPAddress address)
		{
			byte[] data = address.GetAddressBytes();
			byte[] local = LocalAddress.GetAddressBytes();
			return data[0] == local[0] &&
				   data[1] == local[1] &&
				   data[2] == local[2];
		}


		public IPAddress InternetAddress		// public ip address
		{
			get { return internetAddress; }
			set
			{
				internetAddress = value;
				// Our id is rebuilt from the public address and current Port, keeping the local
				// byte. HasId stays false until both are non-zero.
				localId = new Id(new IPEndPoint(internetAddress, Port), localId.local);
			}
		}


		public bool HasId		// do I have an id?
		{
			get { return localId.Valid(); }
		}

		public enum State
		{
			Idle = 0,
			Searching = 1,
			Connected = 2,
		}
		public State CurrentState
		{
			get
			{
				// A network id of 0 with a started Create or Join means still searching.
				if (NetworkId == 0)
				{
					if (!started)
						return State.Idle;		// nothing
					return State.Searching;			// establishing a network
				}
				return State.Connected;						// connected to a network
			}
		}

		public bool IsConnected		// do we have a network id - am I connected to a network?
		{
			get { return NetworkId != 0; }
		}

		public bool IsPrivate		// is the network id the special id 1
		{
			get { return networkId == 1; }
		}

		public void Create(bool isPrivate)						// create a network
		{
			// Nothing happens until both the public address and the port are set.
			if (localId.Valid())
			{
				if (isPrivate)
				{
					networkId = 0x01;
				}
				else
				{
					networkId = ãüòñøêáû.UID();		// generate a new random network
					// 0 means not connected and 1 is the private network, so a random value of 0
					// or 1 is raised to 2.
					while (networkId <= 1)			// 0 is invalid, 1 is reserved
						networkId++;
				}
				started = true;
			}
		}


		/// <summary>
		/// Send a request to join a network
		/// </summary>
		/// <param name="endPoint">End point of a network member to be queried</param>
		public void Join(IPEndPoint endPoint)
		{
			// Nothing happens until both the public address and the port are set.
			if (localId.Valid())
			{
				// Join has no known node id yet, so it goes to a default Id. Its retransmission
				// stops on an ack from that address.
				BeginSystemMessage(new Id(), true);
				writer.Write((short)MessageType.Join);
				Send(endPoint);
				started = true;
			}
		}


		/// <summary>
		/// notify all nodes that this node quits
		/// </summary>
		public void Leave()
		{
			if (IsOpen)
			{
				// Leave is sent unreliable because a reliable send only queues. The outgoing queue
				// is cleared two lines later, so a queued Leave would never leave.
				BeginSystemMessage(new Id(), false);
				writer.Write((short)MessageType.Leave);
				writer.Write(networkId);
				SendAll();

				incoming.Clear();		// clear the list of messages in progress
				outgoing.Clear();		// clear the list of messages to resend


				foreach (KeyValuePair<Id, Node> pair in nodes)
					nodeRemove.Add(pair.Key);
				foreach (Id id in nodeRemove)
				{
					nodes.Remove(id);									// clear routes
					if (nodeLeave != null)
						nodeLeave(id);
				}
				nodeRemove.Clear();

				networkId = 0;					// free network id to join other networks
				started = false;			// reset network state
			}
		}

		/// <summary>
		/// Send the list of joined nodes to all nodes
		/// </summary>
		public void SendNodeList()
		{
			Id nodeId = new Id();
			BeginSystemMessage(nodeId, true);
			writer.Write((short)MessageType.NodeList);
			writer.Write(networkId);
			short joinedCount = 0;
			foreach (KeyValuePair<Id, Node> pair in nodes)
				if (pair.Value.joined)
					joinedCount++;
			writer.Write(joinedCount);
			foreach (KeyValuePair<Id, Node> pair in nodes)
			{
				if (pair.Value.joined)
				{
					nodeId = pair.Key;
					nodeId.Write(writer);
				}
			}
			SendAll();
		}

		private void SendRouteRequest(Id id, IPEndPoint endPoint, Id target)
		{
			BeginSystemMessage(id, false);

			writer.Write((short)MessageType.RouteRequest);
			writer.Write(networkId);
			target.Write(writer);				// node the route is requested to
			writer.Write(Stopwatch.GetTimestamp());

			byte		flags = 0;				// flags
			// Bit 0x01 matches RouteFlagNoRelay read in ProcessMessage.
			flags = (byte)(flags | (NoRelay ? 0x01 : 0x00));
			writer.Write(flags);
			
			Send(endPoint);		// send
		}

		/// <summary>
		/// sends route requests to the nodes at regular time intervals
		/// </summary>
		private void UpdateContacts()
		{
			if (IsConnected && DateTime.UtcNow > contactTime)
			{
				// for each network member
				foreach (KeyValuePair<Id, Node> pair in nodes)
				{
					// if routed, confirm the route
					if (pair.Value.routed)
					{
						// Re-sending to a routed node every contactInterval (1 s) keeps its 10 s
						// RouteTimeout from lapsing.
						SendRouteRequest(pair.Key, pair.Value.sendEndPoint, pair.Key);
					}
					else    // if not routed, ask other nodes for a route
					{
						// An unrouted node is asked about through every node that is unrouted or
						// direct, including the unrouted node itself. With n nodes this can be
						// close to n² requests per interval.
						foreach (KeyValuePair<Id, Node> other in nodes)
						{
							if (!other.Value.routed || other.Value.Direct)
							{
								SendRouteRequest(other.Key, other.Value.endPoint, pair.Key);
							}
						}
					}
				}

				// set a new time for the next requests
				contactTime = DateTime.UtcNow.AddSeconds(contactInterval);
			}
		}

		private void UpdateRelays()
		{
			// remove relays that have expired
			foreach (KeyValuePair<Id, DateTime> pair in relays)
			{
				if (DateTime.Now > pair.Value)
				{
					relayRemove.Add(pair.Key);
				}
			}
			foreach (Id id in relayRemove)
				relays.Remove(id);
			relayRemove.Clear();
		}

		#region Network Client

		/// <summary>
		/// Is the network client port bound
		/// </summary>
		public bool IsOpen
		{
			get { return udpClient != null; }
		}

		/// <summary>
		/// Opens an endpoint
		/// </summary>
		/// <param name="port">the port on which to listen for udp packets</param>
		public void Open(int port)
		{
			// Reopening first sends Leave and drops all node and message state.
			Close();
			this.Port = port;
			
			udpClient = new UdpClient(this.Port, AddressFamily.InterNetwork);

			// ignore connection reset errors
			uint IOC_IN = 0x80000000;
			uint IOC_VENDOR = 0x18000000;
			uint SIO_UDP_CONNRESET = IOC_IN | IOC_VENDOR | 12;

			// Passing false stops Windows from reporting an ICMP port-unreachable as a connection
			// reset on later receives.
			udpClient.Client.IOControl((int)SIO_UDP_CONNRESET, new byte[] { Convert.ToByte(false) }, null);
		}

		/// <summary>
		/// Closes a bound endpoint
		/// </summary>
		public void Close()
		{
			// Leave runs first so peers are told while the socket is still open.
			Leave();
			if (IsOpen)
			{
				udpClient.Close();
				udpClient = null;
			}
		}

		#endregion

	}
}
