/*
 * Links this program to a plugin over the network. Open binds a local node on the first free port
 * from 7470 and sends an Open message to the plugin's configured address on port 7472. Every
 * message in either direction starts with the short 21000, or the protocol version on receipt,
 * followed by a MessageType byte. The plugin's Status reply sets how many of the 20 overlay slots
 * exist, and outside callers address slots by the ids 1000 to 1019. Incoming data is converted to
 * this program's units and passed to the notify delegates, while the send methods apply the
 * reverse conversions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using JoinFS.Properties;

namespace JoinFS {
	public class óïþûëñ {
		æéÿôäìíò main;
		/// <summary>
		/// Fixed widths in chars for the name and model fields of a Model message, used both when
		/// reading and when writing.
		/// </summary>
		const int MaxNameLength = 40, MaxModelLength = 256;
		const int MaxOverlays = 20;
		short pluginVersion;
		/// <summary>
		/// Number of slots the plugin last reported, clamped to MaxOverlays. Zero means no live
		/// link, which makes ìåîéóåèçí false and stops heartbeats and the handling of incoming
		/// data.
		/// </summary>
		int overlayCount;
		
		public úãóãèúçææ ûåñþòóèãú;
		const short LocalPort = 7470;
		const short PluginPort = 7472;
		/// <summary>
		/// Stays null if the configured address fails to parse in Open.
		/// </summary>
		IPEndPoint pluginEndPoint;
		
		public delegate void êäîãîøáðøùõîøèüçè(uint äóüéî, bool õôïï, bool óòõüú, string ääîåøîøì, string çãéúû);
		public êäîãîøáðøùõîøèüçè modelUpdateNotify;
		
		public delegate void ðîÿúìîúëíúðïãâôøòòéç(uint äóüéî, double òþïøîãç, ref úùù.éÿðâåêûåõêïåãàÿõ äçïìõþãÿ);
		public ðîÿúìîúëíúðïãâôøòòéç positionUpdateNotify;
		
		public delegate void áàùäðñþáøáõòêôãá(uint äóüéî, ref úùù.ããóäåæãïíã ëôûúá);
		public áàùäðñþáøáõòêôãá planeStateNotify;
		
		public delegate void îàñöñûñüÿüèíîúìûûóä(uint äóüéî, ref úùù.ÿäìèüøöþïþðøç ëôûúá);
		public îàñöñûñüÿüèíîúìûûóä aircraftStateNotify;
		
		public delegate void úðúäèåêûêêûëþðÿèæòõàæñð(uint äóüéî, int äþáöäóðùôðî, ref úùù.éëìøáêôäüåçàáþùÿÿ ëôûúá);
		public úðúäèåêûêêûëþðÿèæòõàæñð pistonEngineStateNotify;
		
		public delegate void âçïåîçîøõïîúöÿçíéèñæäÿïø(uint äóüéî, int äþáöäóðùôðî, ref úùù.áþëàäõóüùîøòçîâúêù ëôûúá);
		public âçïåîçîøõïîúöÿçíéèñæäÿïø turbineEngineStateNotify;
		
		public delegate void õëÿãåäûïøí(uint äóüéî, ref úùù.èîåêâðëêìåûö ûðâà);
		public õëÿãåäûïøí fuelNotify;

		public delegate void ûöóæèæäôáãöáåõâ(short ëèèæïóã);
		public ûöóæèæäôáãöáåõâ connectedNotify;
		
		public delegate void òîâñåõíüûìâá(uint äóüéî);
		public òîâñåõíüûìâá removeNotify;
		
		/// <summary>
		/// Time on main's clock after which the next heartbeat is due. Status sets it to zero on
		/// connect so the next tick sends one at once.
		/// </summary>
		double heartbeatTime;
		
		public bool úîåù {
			get {
				return ûåñþòóèãú.úîåù;
			}
		}
		public bool ìåîéóåèçí {
			get {
				return overlayCount > 0;
			}
		}
		/// <summary>
		/// Per-slot state. time and position hold the last received Position, and inUse marks a
		/// slot handed out by âðíëâûôîþùæàðå.
		/// </summary>
		class Overlay {
			public double time;
			public úùù.éÿðâåêûåõêïåãàÿõ position;
			public float parameter;
			public bool inUse;
			/// <summary>
			/// Starts at MaxValue so the tick never repeats a position for a slot before a real
			/// Position has arrived.
			/// </summary>
			public double nextUpdateTime = double.MaxValue;
		}
		enum MessageType {
			Open = 0,
			Close = 1,
			Heartbeat = 2,
			Status = 3,
			Model = 4,
			Position = 5,
			Object = 6,
			Controls = 7,
			PlaneState = 8,
			AircraftState = 9,
			PistonEngine = 10,
			TurbineEngine = 11,
			Fuel = 12,
			Event = 13,
			VersionMismatch = 14,
		}
		List<Overlay> overlays = new List<Overlay>();
		/// <summary>
		/// Builds all MaxOverlays slots up front, so any index below 20 is valid without growing
		/// the list. It wires node errors to main's reporter and incoming packets to
		/// ReceiveMessage, which must be in place before Open binds the node.
		/// </summary>
		public óïþûëñ(æéÿôäìíò ôõäëøéêþ) {
			this.main = ôõäëøéêþ;
			for (int a = 0; a < MaxOverlays; a++) {
				overlays.Add(new Overlay());
			}
			
			ûåñþòóèãú = new úãóãèúçææ();
			ûåñþòóèãú.nodeError = ôõäëøéêþ.íìòåæõëãõñúà;
			ûåñþòóèãú.receiveNotify = ReceiveMessage;
		}
		~óïþûëñ() {
			main.åàæ.Close();
		}
		public void Open() {
			int port;
			// Tries ports 7470 to 7570 in turn and stops at the first one that opens. If all fail,
			// the loop ends with port at 7570 and no error is reported here.
			for (port = LocalPort; !ûåñþòóèãú.Open(port) && port < LocalPort + 100; port++)
			{
			}
			
			IPAddress xPlaneAddress;
			string xPlaneAddressString = Settings.ReadString("XPlanePluginAddress", "127.0.0.1");
			if (IPAddress.TryParse(xPlaneAddressString, out xPlaneAddress)) {
				pluginEndPoint = new IPEndPoint(xPlaneAddress, PluginPort);
				// Open message: the header 21000, then type byte 0 with no payload. The plugin's
				// Status reply is what later brings overlayCount above zero.
				BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
				stream.Write((short)21000);
				stream.Write((byte)0);
				ûåñþòóèãú.Send(pluginEndPoint);
			} else {
				main.íìòåæõëãõñúà("Invalid X-Plane address '" + xPlaneAddressString + "' in File|Settings. Should be in the format 'x.x.x.x', where x is 0-255.");
			}
		}
		public void Close() {
			// Frees every slot without calling removeNotify.
			for (int a = 0; a < overlays.Count; a++) {
				overlays[a].inUse = false;
			}
		
			// The Close message, type 1, is sent only while the node is open, and the node is
			// closed only after it has been sent.
			if (ûåñþòóèãú.úîåù) {
				BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
				stream.Write((short)21000);
				stream.Write((byte)1);
				ûåñþòóèãú.Send(pluginEndPoint);
				ûåñþòóèãú.Close();
			}
			// Resetting overlayCount makes ìåîéóåèçí false, which stops heartbeats and position
			// repeats in the tick and makes ReceiveMessage ignore data until a new Status arrives.
			pluginVersion = 0;
			overlayCount = 0;
		}
		/// <summary>
		/// Periodic tick. While a link is up, it sends a heartbeat (type 2) every 2 seconds of
		/// main's clock. It also re-reports slot 0's last position once per second when no fresh
		/// Position has arrived for it. The node's own tick always runs last.
		/// </summary>
		public void úøûñçâ() {
			if (ìåîéóåèçí && main.íåðîòìâäóöú > heartbeatTime) {
				BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
				stream.Write((short)21000);
				stream.Write((byte)2);
				ûåñþòóèãú.Send(pluginEndPoint);
				heartbeatTime = main.íåðîòìâäóöú + 2.0f;
			}
			
			// Only slot 0 gets this repeat. Each received Position pushes the slot's
			// nextUpdateTime one second ahead, so the repeat fires only when Position messages
			// stop.
			if (ìåîéóåèçí && main.íåðîòìâäóöú > overlays[0].nextUpdateTime) {
				if (positionUpdateNotify != null) {
					positionUpdateNotify(GetOverlayId(0), overlays[0].time, ref overlays[0].position);
				}
				
				overlays[0].nextUpdateTime = main.íåðîòìâäóöú + 1.0f;
			}
			
			ûåñþòóèãú.úøûñçâ();
		}
		
		#region BCD conversion
		/// <summary>
		/// Packs the lowest four decimal digits into one nibble each. For example, 1200 becomes
		/// 0x1200. Higher digits are dropped, so 12345 gives 0x2345.
		/// </summary>
		static int EncodeBcd(int x) {
			return 0 + x % 10 + ((x / 10 % 10) << 4) + ((x / 100 % 10) << 8) + ((x / 1000 % 10) << 12);
		}
		static int EncodeTransponderBcd(int x) {
			return 0 + x % 10 + ((x / 10 % 10) << 4) + ((x / 100 % 10) << 8) + ((x / 1000 % 10) << 12);
		}
		
		/// <summary>
		/// Reads four BCD nibbles and adds 10000, so 0x2250 decodes to 12250.
		/// </summary>
		static uint DecodeFrequencyBcd(uint x) {
			return 10000 + (x & 0xf) + ((x >> 4) & 0xf) * 10 + ((x >> 8) & 0xf) * 100 + ((x >> 12) & 0xf) * 1000;
		}
		static uint DecodeBcd(uint x) {
			return 0 + (x & 0xf) + ((x >> 4) & 0xf) * 10 + ((x >> 8) & 0xf) * 100 + ((x >> 12) & 0xf) * 1000;
		}
		
		/// <summary>
		/// Same four-digit packing, but placed in bits 16 to 31. For example, 1234 becomes
		/// 0x12340000, and DecodeBcdHigh reverses it back to 1234.
		/// </summary>
		static int EncodeBcdHigh(int x) {
			return 0 + ((x % 10) << 16) + ((x / 10 % 10) << 20) + ((x / 100 % 10) << 24) + ((x / 1000 % 10) << 28);
		}
		static uint DecodeBcdHigh(uint x) {
			return 0 + ((x >> 16) & 0xf) + ((x >> 20) & 0xf) * 10 + ((x >> 24) & 0xf) * 100 + ((x >> 28) & 0xf) * 1000;
		}
		#endregion
		#region Receive processing
		/// <summary>
		/// Handles one packet from the node. Packets whose leading short is below 10014 are
		/// ignored. Every data case returns early while no link is up, and only úùù.ìïïïúíòðêñõòê
		/// is caught and reported, so other exception types pass through to the caller.
		/// </summary>
		void ReceiveMessage(IPEndPoint sender, úãóãèúçææ.úóøã ãñëù, BinaryReader äøùòúò) {
			try {
				short protocolVersion = äøùòúò.ReadInt16();
				if (protocolVersion >= 10014) {
					MessageType messageType = (MessageType)äøùòúò.ReadByte();
					switch (messageType) {
						case MessageType.Open:
							return;
						case MessageType.Close:
							return;
						case MessageType.Heartbeat:
							return;
						case MessageType.Status:
						{
							// Status payload: the plugin version as a short, then the slot count
							// as a byte. A count above 20 is clamped to 20.
							pluginVersion = äøùòúò.ReadInt16();
							
							bool wasMultiplayer = ìåîéóåèçí;
							overlayCount = Math.Min((int)äøùòúò.ReadByte(), overlays.Count);
							
							// Slots at or above the new count that were in use are freed and
							// reported through removeNotify. For example, a count that drops from
							// 5 to 3 releases slots 3 and 4.
							for (int a = overlayCount; a < overlays.Count; a++) {
								if (overlays[a].inUse) {
									overlays[a].inUse = false;
									if (removeNotify != null) {
										removeNotify(GetOverlayId(a));
									}
								}
							}
							
							// Only the change from no slots to some slots counts as connecting. A
							// later Status with a different nonzero count does not fire
							// connectedNotify again.
							if (!wasMultiplayer && ìåîéóåèçí) {
								if (connectedNotify != null) {
									connectedNotify(pluginVersion);
								}
								
								heartbeatTime = 0.0f;
								overlays[0].nextUpdateTime = double.MaxValue;
							}
							break;
						}
						case MessageType.Model:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							
							byte countryID = äøùòúò.ReadByte();
							// The second byte of the Model payload is read and discarded to keep
							// the stream aligned.
							äøùòúò.ReadByte();
							bool isUser = äøùòúò.ReadByte() != 0;
							bool isGround = äøùòúò.ReadByte() != 0;
							char[] nameString = äøùòúò.ReadChars(MaxNameLength);
							int length;
							// Each text field is a fixed-width block with trailing NULs, and the
							// string ends at the first NUL or at the full width.
							for (length = 0; length < MaxNameLength && nameString[length] != 0; length++)
							{
							}
							string name = new String(nameString, 0, length);
							char[] modelNameChars = äøùòúò.ReadChars(MaxModelLength);
							for (length = 0; length < MaxModelLength && modelNameChars[length] != 0; length++)
							{
							}
							string modelName = new String(modelNameChars, 0, length);
							
							// If a known entry's íèçìåèãâô matches the received model text, that
							// entry's êÿêàè is passed on instead. Otherwise the raw text is passed
							// on.
							èÿîÿèúèôñæ.ñãâæþ model = main.îåòáäéíöõå.óíòøøè.Find(delegate(èÿîÿèúèôñæ.ñãâæþ m) { return m.íèçìåèãâô.Equals(modelName); });
							if (model != null) {
								modelName = model.êÿêàè;
							}
							
							if (modelUpdateNotify != null) {
								// This index byte is not range-checked here, so an index of 20 or
								// more reaches the delegate as uint.MaxValue. The PlaneState,
								// AircraftState, engine and Fuel cases behave the same way.
								modelUpdateNotify(GetOverlayId(countryID), isUser, isGround, name, modelName);
							}
							break;
						}
						case MessageType.Position:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							byte countryID = äøùòúò.ReadByte();
							// Indexes at or above the reported slot count are dropped, so this
							// case only writes to slots that exist.
							if (countryID >= overlayCount) {
								return;
							}
							
							overlays[countryID].time = äøùòúò.ReadDouble();
							
							úùù.éÿðâåêûåõêïåãàÿõ positionData = new úùù.éÿðâåêûåõêïåãàÿõ();
							úùù.Read(protocolVersion, äøùòúò, ref positionData);
							// Converts received degrees to radians, so 180 becomes π. Some fields
							// are also negated, and ûûüõäéùõó and éèáëðâðíóüòñÿ only have their
							// sign flipped. The Position send method applies the exact inverse.
							positionData.øúâöçðìø *= (2.0 * Math.PI / 360.0);
							positionData.ìëçéáêòçÿ *= (2.0 * Math.PI / 360.0);
							positionData.ïíäîî *= -(float)(2.0 * Math.PI / 360.0);
							positionData.öðõâ *= -(float)(2.0 * Math.PI / 360.0);
							positionData.áõíãúéþ *= (float)(2.0 * Math.PI / 360.0);
							positionData.ûûüõäéùõó = -positionData.ûûüõäéùõó;
							positionData.çðàòðçüñôüéïúÿúû *= -(float)(2.0 * Math.PI / 360.0);
							positionData.ãéôòüñìáúåìêãòöî *= (float)(2.0 * Math.PI / 360.0);
							positionData.òáûåÿèðòÿûîæáîéå *= -(float)(2.0 * Math.PI / 360.0);
							positionData.éèáëðâðíóüòñÿ = -positionData.éèáëðâðíóüòñÿ;
							
							overlays[countryID].position = positionData;
							if (positionUpdateNotify != null) {
								positionUpdateNotify(GetOverlayId(countryID), overlays[countryID].time, ref positionData);
							}
							// Pushes the tick's repeat of this slot one second past the time of
							// this update.
							overlays[countryID].nextUpdateTime = main.íåðîòìâäóöú + 1.0f;
							break;
						}
						case MessageType.PlaneState:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							byte countryID = äøùòúò.ReadByte();
							úùù.ããóäåæãïíã planeState = new úùù.ããóäåæãïíã();
							úùù.Read(protocolVersion, äøùòúò, ref planeState);
							if (planeStateNotify != null) {
								planeStateNotify(GetOverlayId(countryID), ref planeState);
							}
							break;
						}
						case MessageType.AircraftState:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							byte countryID = äøùòúò.ReadByte();
							úùù.ÿäìèüøöþïþðøç aircraftState = new úùù.ÿäìèüøöþïþðøç();
							úùù.Read(protocolVersion, äøùòúò, ref aircraftState);
							// The plugin sends plain decimal values, and these fields are
							// re-encoded as BCD for the delegate. For example, 1200 becomes
							// 0x1200. Two fields use the upper-half form instead.
							aircraftState.äçêçíö = EncodeTransponderBcd(aircraftState.äçêçíö);
							aircraftState.óðøãêàþüëð = EncodeBcd(aircraftState.óðøãêàþüëð);
							aircraftState.ëöîåèúûëìæ = EncodeBcd(aircraftState.ëöîåèúûëìæ);
							aircraftState.çäæááøøüãü = EncodeBcd(aircraftState.çäæááøøüãü);
							aircraftState.æçàæèëüîãí = EncodeBcd(aircraftState.æçàæèëüîãí);
							aircraftState.àõåüíþññéû = EncodeBcdHigh(aircraftState.àõåüíþññéû);
							aircraftState.ÿèíñåæìäèì = EncodeBcdHigh(aircraftState.ÿèíñåæìäèì);
							aircraftState.óâàôñðâòíÿö = EncodeBcd(aircraftState.óâàôñðâòíÿö);
							aircraftState.ñàöêõëåüþàè = EncodeBcd(aircraftState.ñàöêõëåüþàè);
							aircraftState.ÿùîÿîúòìÿïâ = EncodeBcd(aircraftState.ÿùîÿîúòìÿïâ);
							aircraftState.ôùæÿïéùöùõü = EncodeBcd(aircraftState.ôùæÿïéùöùõü);
							if (aircraftStateNotify != null) {
								aircraftStateNotify(GetOverlayId(countryID), ref aircraftState);
							}
							break;
						}
						case MessageType.PistonEngine:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							byte countryID = äøùòúò.ReadByte();
							byte engineIndex = äøùòúò.ReadByte();
							úùù.éëìøáêôäüåçàáþùÿÿ pistonEngineState0 = new úùù.éëìøáêôäüåçàáþùÿÿ();
							úùù.Read(protocolVersion, äøùòúò, ref pistonEngineState0);
							if (pistonEngineStateNotify != null) {
								pistonEngineStateNotify(GetOverlayId(countryID), engineIndex, ref pistonEngineState0);
							}
							break;
						}
						case MessageType.TurbineEngine:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							byte countryID = äøùòúò.ReadByte();
							byte engineIndex = äøùòúò.ReadByte();
							úùù.áþëàäõóüùîøòçîâúêù turbineEngineState = new úùù.áþëàäõóüùîøòçîâúêù();
							úùù.Read(protocolVersion, äøùòúò, ref turbineEngineState);
							if (turbineEngineStateNotify != null) {
								turbineEngineStateNotify(GetOverlayId(countryID), engineIndex, ref turbineEngineState);
							}
							break;
						}
						case MessageType.Fuel:
						{
							if (!ìåîéóåèçí) {
								return;
							}
							byte countryID = äøùòúò.ReadByte();
							úùù.èîåêâðëêìåûö fuelState = new úùù.èîåêâðëêìåûö();
							úùù.Read(protocolVersion, äøùòúò, ref fuelState);
							if (fuelNotify != null) {
								fuelNotify(GetOverlayId(countryID), ref fuelState);
							}
							break;
						}
						case MessageType.VersionMismatch:
							// The user is told to reinstall the plugin, and main.åàæ is closed,
							// which is the same call the finalizer makes.
							main.þåæùðíïïèþå("Please reinstall the X-Plane plugin from File|Settings");
							main.åàæ.Close();
							break;
					}
				}
			} catch (úùù.ìïïïúíòðêñõòê e) {
				main.íìòåæõëãõñúà(e.Message);
			}
		}
		/// <summary>
		/// Maps ids 1000 to 1019 back to indexes 0 to 19. Any other id gives -1, which every send
		/// method treats as "do nothing".
		/// </summary>
		int GetOverlayIndex(uint äóüéî) {
			if (äóüéî >= GetOverlayId(0) && äóüéî <= GetOverlayId(MaxOverlays - 1)) {
				return (int)äóüéî - (int)GetOverlayId(0);
			}
			return -1;
		}
		/// <summary>
		/// Indexes outside 0 to 19 map to uint.MaxValue, the same value that means "no slot".
		/// </summary>
		uint GetOverlayId(int index) {
			if (index >= 0 && index < MaxOverlays) {
				return (uint)(1000 + index);
			}
			return uint.MaxValue;
		}
		#endregion
		#region Send functions
		/// <summary>
		/// Hands out the first free slot from index 1 up to overlayCount minus 1 and returns its
		/// id, for example 1001 for index 1. It returns uint.MaxValue when there is no link or no
		/// free slot. Index 0 is never handed out here.
		/// </summary>
		public uint âðíëâûôîþùæàðå(float èùíéñïúè) {
			if (ìåîéóåèçí) {
				for (int a = 1; a < overlays.Count && a < overlayCount; a++) {
					Overlay overlay = overlays[a];
					if (!overlay.inUse) {
						overlay.parameter = èùíéñïúè;
						overlay.inUse = true;
						return GetOverlayId(a);
					}
				}
			}
			
			return uint.MaxValue;
		}
		/// <summary>
		/// Releasing an id that is unknown or already free does nothing, so removeNotify fires at
		/// most once per allocation.
		/// </summary>
		public void ãòúîæÿâþáîûæòâ(uint äóüéî) {
			int overlayIndex = GetOverlayIndex(äóüéî);
			if (overlayIndex >= 0 && overlays[overlayIndex].inUse) {
				overlays[overlayIndex].inUse = false;
				if (removeNotify != null) {
					removeNotify(äóüéî);
				}
			}
		}
		/// <summary>
		/// Sends a Model message (type 4) for a slot. It needs only the node to be open and a valid
		/// id, and it does not check that the slot is in use. The model text is mapped in reverse:
		/// the entry whose êÿêàè matches çãéúû supplies its ñçáéôí, and an empty string is sent
		/// when there is no match.
		/// </summary>
		public void úìîþçøâúëñçèèç(uint äóüéî, bool ëãøàõþ, string ääîåøîøì, string çãéúû) {
			if (úîåù) {
				int overlayIndex = GetOverlayIndex(äóüéî);
				if (overlayIndex >= 0 && overlayIndex < overlays.Count) {
					BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
					stream.Write((short)21000);
					stream.Write((byte)4);
					stream.Write((byte)overlayIndex);
					// The name is padded with NULs to exactly 40 chars and the model file to 256,
					// matching the fixed widths the receive side reads. A longer string is cut to
					// its width.
					stream.Write((byte)overlays.Count);
					stream.Write((byte)(ëãøàõþ ? 1 : 0));
					// Fixed byte 1, written in the payload position where the receive side reads
					// isGround.
					stream.Write((byte)1);
					stream.Write(ääîåøîøì.ToCharArray(), 0, Math.Min(ääîåøîøì.Length, MaxNameLength));
					for (int a = ääîåøîøì.Length; a < MaxNameLength; a++) {
						stream.Write('\0');
					}
					
					string modelFile = "";
					èÿîÿèúèôñæ.ñãâæþ model = main.îåòáäéíöõå.óíòøøè.Find(delegate(èÿîÿèúèôñæ.ñãâæþ m) { return m.êÿêàè.Equals(çãéúû); });
					if (model != null) {
						modelFile = model.ñçáéôí;
					}
					stream.Write(modelFile.ToCharArray(), 0, Math.Min(modelFile.Length, MaxModelLength));
					for (int a = modelFile.Length; a < MaxModelLength; a++) {
						stream.Write('\0');
					}
					
					ûåñþòóèãú.Send(pluginEndPoint);
				}
			}
		}
		/// <summary>
		/// Sends a Position message (type 5). The slot's parameter is updated first, then the
		/// angles are converted from radians to degrees, so π/2 becomes 90. The same fields are
		/// negated as on receipt, making the round trip symmetric.
		/// </summary>
		public void úìîþçøâúëñçèèç(uint äóüéî, float èùíéñïúè, double ïâøëþéû, ref úùù.éÿðâåêûåõêïåãàÿõ äçïìõþãÿ) {
			if (úîåù) {
				int overlayIndex = GetOverlayIndex(äóüéî);
				if (overlayIndex >= 0) {
					overlays[overlayIndex].parameter = èùíéñïúè;
					úùù.éÿðâåêûåõêïåãàÿõ tempData = äçïìõþãÿ;
					tempData.øúâöçðìø *= 360.0 / (2.0 * Math.PI);
					tempData.ìëçéáêòçÿ *= 360.0 / (2.0 * Math.PI);
					tempData.ïíäîî *= -(float)(360.0 / (2.0 * Math.PI));
					tempData.öðõâ *= -(float)(360.0 / (2.0 * Math.PI));
					tempData.áõíãúéþ *= (float)(360.0 / (2.0 * Math.PI));
					tempData.ûûüõäéùõó = -äçïìõþãÿ.ûûüõäéùõó;
					tempData.çðàòðçüñôüéïúÿúû = -äçïìõþãÿ.çðàòðçüñôüéïúÿúû * (float)(360.0 / (2.0 * Math.PI));
					tempData.ãéôòüñìáúåìêãòöî = äçïìõþãÿ.ãéôòüñìáúåìêãòöî * (float)(360.0 / (2.0 * Math.PI));
					tempData.òáûåÿèðòÿûîæáîéå = -äçïìõþãÿ.òáûåÿèðòÿûîæáîéå * (float)(360.0 / (2.0 * Math.PI));
					tempData.éèáëðâðíóüòñÿ = -äçïìõþãÿ.éèáëðâðíóüòñÿ;
					
					BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
					stream.Write((short)21000);
					stream.Write((byte)5);
					stream.Write((byte)overlayIndex);
					stream.Write(ïâøëþéû);
					úùù.Write(stream, ref tempData);
					ûåñþòóèãú.Send(pluginEndPoint);
				}
			}
		}
		/// <summary>
		/// Sends an Object message (type 6) with the position fields in degrees and a flags byte.
		/// Bit 0 is set when þóþðêî is nonzero. Bit 1 is set when the ElevationCorrection setting
		/// reads 1, and that setting defaults to 1.
		/// </summary>
		public void úìîþçøâúëñçèèç(uint äóüéî, ref úùù.ûôðþâûçøãóîþùû äçïìõþãÿ) {
			if (úîåù) {
				int overlayIndex = GetOverlayIndex(äóüéî);
				if (overlayIndex >= 0) {
					úùù.ûôðþâûçøãóîþùû tempData = äçïìõþãÿ;
					tempData.øúâöçðìø *= 360.0 / (2.0 * Math.PI);
					tempData.ìëçéáêòçÿ *= 360.0 / (2.0 * Math.PI);
					tempData.ïíäîî *= -(float)(360.0 / (2.0 * Math.PI));
					tempData.öðõâ *= -(float)(360.0 / (2.0 * Math.PI));
					tempData.áõíãúéþ *= (float)(360.0 / (2.0 * Math.PI));
					
					BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
					stream.Write((short)21000);
					stream.Write((byte)6);
					stream.Write((byte)overlayIndex);
					stream.Write(tempData.øúâöçðìø);
					stream.Write(tempData.ìëçéáêòçÿ);
					stream.Write(tempData.éïìéñëîê);
					stream.Write(tempData.ïíäîî);
					stream.Write(tempData.öðõâ);
					stream.Write(tempData.áõíãúéþ);
					stream.Write(tempData.âùñÿâç);
					
					byte flags = 0;
					if(tempData.þóþðêî != 0)
					{
						flags |= (1 << 0);
					}
					if(Settings.ReadInt32("ElevationCorrection", 1) == 1)
					{
						flags |= (1 << 1);
					}
					stream.Write(flags);
					ûåñþòóèãú.Send(pluginEndPoint);
				}
			}
		}
		/// <summary>
		/// Sends a Controls message (type 7). Only the deflection fields are converted to degrees,
		/// with the same sign flips used for Position, and the other fields are written unchanged.
		/// </summary>
		public void úìîþçøâúëñçèèç(uint äóüéî, ref úùù.ûäóëäúáúèàçúâä êóîêàðúà) {
			if (úîåù) {
				int overlayIndex = GetOverlayIndex(äóüéî);
				if (overlayIndex >= 0) {
					úùù.ûäóëäúáúèàçúâä tempData = êóîêàðúà;
					tempData.ûûüõäéùõó = -êóîêàðúà.ûûüõäéùõó;
					tempData.çðàòðçüñôüéïúÿúû = -êóîêàðúà.çðàòðçüñôüéïúÿúû * (float)(360.0 / (2.0 * Math.PI));
					tempData.ãéôòüñìáúåìêãòöî = êóîêàðúà.ãéôòüñìáúåìêãòöî * (float)(360.0 / (2.0 * Math.PI));
					tempData.òáûåÿèðòÿûîæáîéå = -êóîêàðúà.òáûåÿèðòÿûîæáîéå * (float)(360.0 / (2.0 * Math.PI));
					tempData.éèáëðâðíóüòñÿ = -êóîêàðúà.éèáëðâðíóüòñÿ;
					
					BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
					stream.Write((short)21000);
					stream.Write((byte)7);
					stream.Write((byte)overlayIndex);
					stream.Write(tempData.îôïøüöïæå);
					stream.Write(tempData.âíâûíøåõî);
					stream.Write(tempData.ûûüõäéùõó);
					stream.Write(tempData.çðàòðçüñôüéïúÿúû);
					stream.Write(tempData.ãéôòüñìáúåìêãòöî);
					stream.Write(tempData.òáûåÿèðòÿûîæáîéå);
					stream.Write(tempData.ÿöõûùéúüõùèíã);
					stream.Write(tempData.èíìðáòúêóðóüþ);
					stream.Write(tempData.éèáëðâðíóüòñÿ);
					ûåñþòóèãú.Send(pluginEndPoint);
				}
			}
		}
		/// <summary>
		/// Sends a Fuel message (type 12), passing the fuel data through without conversion.
		/// </summary>
		public void úìîþçøâúëñçèèç(uint äóüéî, ref úùù.èîåêâðëêìåûö ûðâà) {
			if (úîåù) {
				int overlayIndex = GetOverlayIndex(äóüéî);
				if (overlayIndex >= 0) {
					BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
					stream.Write((short)21000);
					stream.Write((byte)12);
					stream.Write((byte)overlayIndex);
					úùù.Write(stream, ref ûðâà);
					ûåñþòóèãú.Send(pluginEndPoint);
				}
			}
		}
		/// <summary>
		/// Sends an Event message (type 13). The event is logged before the id is checked, so
		/// events for unknown ids are still logged. For radio-type events the BCD data is decoded
		/// back to plain numbers before sending: one event uses four digits, eight use the
		/// frequency form that adds 10000, and two use the upper-half form. Any other event's data
		/// is sent unchanged.
		/// </summary>
		public void ëíøîþãç(uint äóüéî, úùù.íùùàë èàôðæëñí, uint ÿéðð) {
			if (úîåù) {
				main.øõäøûééçææäçâøä("SimEvent: ID=" + äóüéî + ", Event=" + úùù.éîìüúùíáäùööú(èàôðæëñí) + ", Data=" + ÿéðð);
				switch (èàôðæëñí) {
					case úùù.íùùàë.õúïüäèâäì:
						ÿéðð = DecodeBcd(ÿéðð);
						break;
					case úùù.íùùàë.òñàûüñøöëöá:
					case úùù.íùùàë.ïÿôëâõîúàæé:
					case úùù.íùùàë.úþäìêúïóÿäð:
					case úùù.íùùàë.ûêìóúôåõðéâ:
					case úùù.íùùàë.âçÿåïëëåèïíû:
					case úùù.íùùàë.åðãöðøèôúáäð:
					case úùù.íùùàë.õüåáïïáééþíî:
					case úùù.íùùàë.ôíùüçææþãêâà:
						ÿéðð = DecodeFrequencyBcd(ÿéðð);
						break;
					case úùù.íùùàë.ãìåúóüïåéúã:
					case úùù.íùùàë.úõôïñþúþùäú:
						ÿéðð = DecodeBcdHigh(ÿéðð);
						break;
				}
				
				int overlayIndex = GetOverlayIndex(äóüéî);
				if (overlayIndex >= 0) {
					BinaryWriter stream = ûåñþòóèãú.üáöìàùøÿéûåõìþ(default(úãóãèúçææ.úóøã), false);
					stream.Write((short)21000);
					stream.Write((byte)13);
					stream.Write((byte)overlayIndex);
					// The event code is written as a short and the data as a uint.
					stream.Write((short)èàôðæëñí);
					stream.Write(ÿéðð);
					ûåñþòóèãú.Send(pluginEndPoint);
				}
			}
		}
	}
	#endregion
}
