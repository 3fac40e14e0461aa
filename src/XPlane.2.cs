/*
 * Links JoinFS to an X-Plane plugin through a LocalNode bound to LocalPort, sending every message
 * to PluginPort at the address held in settings. Open announces itself to the plugin. Status
 * replies from the plugin set the connection state, the protocol version and how many object slots
 * may be used. DoWork must be called regularly: it sends a keep-alive every 2 seconds and drops
 * the connection 20 seconds after the last Status. Incoming state is converted into radians and
 * BCD radio values and passed to the notify delegates, and the Update methods convert outgoing
 * state back before sending it; objects are exposed as ids 1000 and up, mapped to slot indexes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Microsoft.FlightSimulator.SimConnect;
using System.Net;

namespace JoinFS
{
	public class XPlane
	{
		/// <summary>
		/// Each member is written as one byte after the version, so its position fixes its wire
		/// code (Open is 0, Mismatch is 11); ReceiveMessage and the senders both rely on this
		/// order.
		/// </summary>
		enum Message
		{
			Open,
			Close,
			KeepAlive,
			Status,
			Model,
			PositionVelocity,
			Position,
			Velocity,
			PlaneState,
			AircraftState,
			Variable,
			Mismatch
		}

		/// <summary>
		/// Fixed char widths of the NUL-padded callsign and model fields in a Model message; both
		/// sides must use the same widths for the fields to line up.
		/// </summary>
		const int CallsignLength = 40;
		const int ModelLength = 256;
		/// <summary>
		/// Matches the 1000 to 1019 id range accepted by IdToIndex.
		/// </summary>
		const int MaxObjects = 20;

		class ObjectSlot
		{
			/// <summary>
			/// Recorded by AddObject and by the position Update; used marks a slot as handed out.
			/// </summary>
			public float size;
			public bool used;
		}

		const short LocalPort = 7471;
		const short PluginPort = 7472;
		/// <summary>
		/// Written as the first short of every outgoing message; incoming messages are accepted
		/// when their leading short is at least 10014.
		/// </summary>
		const short Version = 10017;

		Main main;
		List<ObjectSlot> objects = new List<ObjectSlot>();
		short version;
		/// <summary>
		/// Slot count from the last Status; any value above zero means connected, and DoWork sets
		/// it to 0 on timeout.
		/// </summary>
		int objectCount = 0;
		double timeoutTime;
		public LocalNode node;
		IPEndPoint pluginEndPoint;
		/// <summary>
		/// Set to 0 when a connection starts, so the next DoWork sends a keep-alive at once.
		/// </summary>
		double keepAliveTime;

		public delegate void ModelUpdateHandler(uint id, bool isPlane, bool isValid, string callsign, string model);
		public ModelUpdateHandler modelUpdateNotify;

		public delegate void PositionUpdateHandler(uint id, double time, ref Sim.PositionVelocity position, Sim.PositionExtra positionExtra);
		public PositionUpdateHandler positionUpdateNotify;

		public delegate void PlaneStateHandler(uint id, ref Sim.PlaneState state, Sim.PlaneStateExtra stateExtra);
		public PlaneStateHandler planeStateNotify;

		public delegate void AircraftStateHandler(uint id, ref Sim.AircraftState state, Sim.AircraftStateExtra stateExtra);
		public AircraftStateHandler aircraftStateNotify;

		public delegate void ConnectedHandler(short version);
		public ConnectedHandler connectedNotify;

		public delegate void RemoveHandler(uint id);
		public RemoveHandler removeNotify;

		public bool IsOpen
		{
			get { return(node.IsOpen); }
		}

		public bool IsConnected
		{
			get { return(objectCount > 0); }
		}

		/// <summary>
		/// All MaxObjects slots are created up front, so any index from IdToIndex can be used
		/// directly.
		/// </summary>
		public XPlane(Main main)
		{
			this.main = main;

			for (int i = 0; i < MaxObjects; ++i)
			{
				objects.Add(new ObjectSlot());
			}

			node = new LocalNode();
			node.nodeError = new LocalNode.NodeErrorHandler(main.LogError);
			node.receiveNotify = new LocalNode.ReceiveHandler(ReceiveMessage);
		}

		~XPlane()
		{
			Close();
		}

		/// <summary>
		/// The node is bound before the address is parsed; if parsing fails the error is logged, no
		/// Open message is sent and pluginEndPoint keeps its earlier value.
		/// </summary>
		public void Open()
		{
			node.Open(LocalPort);

			IPAddress Address;
			if (IPAddress.TryParse(JoinFS.Properties.Settings.ReadString("XPlanePluginAddress", "127.0.0.1"), out Address))
			{
				pluginEndPoint = new IPEndPoint(Address, PluginPort);

				BinaryWriter Writer = node.PrepareMessage(0, false);

				Writer.Write(Version);
				Writer.Write((byte) XPlane.Message.Open);
				node.Send(pluginEndPoint);
			}
			else
			{
				main.LogError("Invalid address. Should be in the format 'x.x.x.x', where x is 0-255.");
			}
		}

		/// <summary>
		/// Slot 0 is skipped because AddObject never hands it out; each used slot is released and
		/// reported through removeNotify. Close is sent only while the node is open, and resetting
		/// objectCount makes IsConnected false.
		/// </summary>
		public void Close()
		{
			for (int i = 1; i < objects.Count; ++i)
			{
				if (objects[i].used)
				{
					objects[i].used = false;

					if (removeNotify != null)
					{
						removeNotify(IndexToId(i));
					}
				}
			}

			if (node.IsOpen)
			{
				BinaryWriter Writer = node.PrepareMessage(0, false);

				Writer.Write(Version);
				Writer.Write((byte) XPlane.Message.Close);
				node.Send(pluginEndPoint);

				node.Close();
			}

			version = 0;
			objectCount = 0;
		}

		/// <summary>
		/// A timeout only zeroes objectCount, which stops AddObject and incoming object messages;
		/// slots stay marked used until a later Status or Close releases them.
		/// </summary>
		public void DoWork()
		{
			if (IsConnected && main.ElapsedTime > keepAliveTime)
			{
				BinaryWriter Writer = node.PrepareMessage(0, false);

				Writer.Write(Version);
				Writer.Write((byte) XPlane.Message.KeepAlive);
				node.Send(pluginEndPoint);

				keepAliveTime = main.ElapsedTime + 2;
			}

			if (IsConnected && main.ElapsedTime > timeoutTime)
			{
				//timed out
				objectCount = 0;
			}

			node.DoWork();
		}

		/// <summary>
		/// Packs the four lowest decimal digits into nibbles and drops higher digits, e.g. 12345
		/// gives nibbles 2,3,4,5 = 0x2345.
		/// </summary>
		static int FrequencyToBcd(int x)
		{
			int r = 0;

			r += (x / 1) % 10 <<  0;
			r += (x / 10) % 10 <<  4;
			r += (x / 100) % 10 <<  8;
			r += (x / 1000) % 10 <<  12;

			return(r);
		}

		/// <summary>
		/// Inverse of FrequencyToBcd that adds back the dropped ten-thousands as a fixed 10000,
		/// e.g. 0x2345 gives 10000+2000+300+40+5 = 12345.
		/// </summary>
		static uint BcdToFrequency(uint x)
		{
			uint r = 10000;

			r += (x & 15) <<  0;
			r += ((x >> 4) & 15) * 10;
			r += ((x >> 8) & 15) * 100;
			r += ((x >> 12) & 15) * 1000;

			return(r);
		}

		/// <summary>
		/// Same digit packing as FrequencyToBcd but starting at bit 8, e.g. 350 gives 0x35000.
		/// </summary>
		static int AdfToBcd(int x)
		{
			int r = 0;

			r += (x / 1) % 10 <<  8;
			r += (x / 10) % 10 <<  12;
			r += (x / 100) % 10 <<  16;
			r += (x / 1000) % 10 <<  20;

			return(r);
		}

		/// <summary>
		/// Reads five nibbles from bit 8, one more than AdfToBcd writes, so a digit in bits 24 to
		/// 27 is decoded as ten-thousands; 0x35000 gives 350.
		/// </summary>
		static uint BcdToAdf(uint x)
		{
			uint r = 0;

			r += ((x >> 8) & 15) <<  0;
			r += ((x >> 12) & 15) * 10;
			r += ((x >> 16) & 15) * 100;
			r += ((x >> 20) & 15) * 1000;
			r += ((x >> 24) & 15) * 10000;

			return(r);
		}

		/// <summary>
		/// Four digits to four nibbles with no offset, e.g. 7700 gives 0x7700; BcdToSquawk reverses
		/// it exactly.
		/// </summary>
		static int SquawkToBcd(int x)
		{
			int r = 0;

			r += (x / 1) % 10 <<  0;
			r += (x / 10) % 10 <<  4;
			r += (x / 100) % 10 <<  8;
			r += (x / 1000) % 10 <<  12;

			return(r);
		}

		static uint BcdToSquawk(uint x)
		{
			uint r = 0;

			r += (x & 15) <<  0;
			r += ((x >> 4) & 15) * 10;
			r += ((x >> 8) & 15) * 100;
			r += ((x >> 12) & 15) * 1000;

			return(r);
		}

		/// <summary>
		/// Called by the node for each incoming message. Messages with a leading short below 10014
		/// and types not listed are ignored; Sim.DataException is logged, while other exceptions
		/// propagate to the node.
		/// </summary>
		void ReceiveMessage(IPEndPoint endPoint, ushort size, BinaryReader reader)
		{
			try
			{
				short Code = reader.ReadInt16();

				if (Code >= 10014)
				{
					XPlane.Message Type = (XPlane.Message) reader.ReadByte();
					switch (Type)
					{
					case XPlane.Message.Status:
						{
							version = reader.ReadInt16();

							// Captured before objectCount is overwritten so connectedNotify fires
							// only on the change from disconnected to connected.
							bool wasDisconnected = !IsConnected;
							objectCount = reader.ReadByte();
							timeoutTime = main.ElapsedTime + 20;

							// Slots at or above the new count can no longer be used, so they are
							// released and reported.
							for (int i = objectCount; i < objects.Count; ++i)
							{
								if (objects[i].used)
								{
									objects[i].used = false;

									if (removeNotify != null)
									{
										removeNotify(IndexToId(i));
									}
								}
							}

							if (wasDisconnected)
							{
								if (connectedNotify != null)
								{
									connectedNotify(version);
								}

								keepAliveTime = 0;
							}
						}
						break;

					case XPlane.Message.Model:
						if (IsConnected)
						{
							// The second byte is skipped; Update writes the slot count there.
							byte id = reader.ReadByte(); reader.ReadByte();
							bool isPlane = reader.ReadByte() != 0;
							bool isValid = reader.ReadByte() != 0;

							int i; char[] chars;

							chars = reader.ReadChars(CallsignLength);

							// Finds the first NUL, or the full width if there is none, to cut off
							// the padding.
							for (i = 0; i < CallsignLength && chars[i] != 0; ++i)
							{
							}

							string callsign = new string(chars, 0, i);

							chars = reader.ReadChars(ModelLength);

							for (i = 0; i < ModelLength && chars[i] != 0; ++i)
							{
							}

							string model = new string(chars, 0, i);

							// Turns the plugin's model path into a substitution title by matching
							// fullPath; with no match the raw path is passed on. The id passed on
							// is the plugin's slot byte, not mapped through IndexToId.
							Substitution.Model Model = main.substitution.models.Find((Substitution.Model m) =>
							{
								return(m.fullPath.Equals(model));
							});

							if (Model != null)
							{
								model = Model.title;
							}

							if (modelUpdateNotify != null)
							{
								modelUpdateNotify(id, isPlane, isValid, callsign, model);
							}
						}
						break;

					case XPlane.Message.PositionVelocity:
						if (IsConnected)
						{
							byte id = reader.ReadByte();
							double time = reader.ReadDouble();
							Sim.PositionVelocity position = new Sim.PositionVelocity(); Sim.PositionExtra positionExtra = new Sim.PositionExtra();
							// The plugin sends degrees with some axes reversed: angles become
							// radians, pitch, bank and the X and Z rotation rates change sign, and
							// Z velocity and acceleration are negated; Update reverses each step.
							Sim.Read(Code, reader, ref position, positionExtra);
							position.latitude *= Math.PI / 180d;
							position.longitude *= Math.PI / 180d;
							position.pitch *= (float) -(Math.PI / 180d);
							position.bank *= (float) -(Math.PI / 180d);
							position.heading *= (float) (Math.PI / 180d);
							position.velocityZ = -position.velocityZ;
							position.rotationVelocityX *= (float) -(Math.PI / 180d);
							position.rotationVelocityY *= (float) (Math.PI / 180d);
							position.rotationVelocityZ *= (float) -(Math.PI / 180d);
							position.accelerationZ = -position.accelerationZ;

							if (positionUpdateNotify != null)
							{
								positionUpdateNotify(id, time, ref position, positionExtra);
							}
						}
						break;

					case XPlane.Message.PlaneState:
						if (IsConnected)
						{
							byte id = reader.ReadByte();
							Sim.PlaneState state = new Sim.PlaneState(); Sim.PlaneStateExtra stateExtra = new Sim.PlaneStateExtra();
							Sim.Read(Code, reader, ref state, stateExtra);

							if (planeStateNotify != null)
							{
								planeStateNotify(id, ref state, stateExtra);
							}
						}
						break;

					case XPlane.Message.AircraftState:
						if (IsConnected)
						{
							byte id = reader.ReadByte();
							Sim.AircraftState state = new Sim.AircraftState(); Sim.AircraftStateExtra stateExtra = new Sim.AircraftStateExtra();
							Sim.Read(Code, reader, ref state, stateExtra);
							// The plugin sends radio and transponder values as plain decimals, and
							// the Sim state carries them as BCD, e.g. squawk 7700 becomes 0x7700.
							state.transponder = SquawkToBcd(state.transponder);
							state.com1 = FrequencyToBcd(state.com1);
							state.com2 = FrequencyToBcd(state.com2);
							state.nav1 = FrequencyToBcd(state.nav1);
							state.nav2 = FrequencyToBcd(state.nav2);
							state.adf1 = AdfToBcd(state.adf1);
							state.adf2 = AdfToBcd(state.adf2);
							state.com1Standby = FrequencyToBcd(state.com1Standby);
							state.com2Standby = FrequencyToBcd(state.com2Standby);
							state.nav1Standby = FrequencyToBcd(state.nav1Standby);
							state.nav2Standby = FrequencyToBcd(state.nav2Standby);

							if (aircraftStateNotify != null)
							{
								aircraftStateNotify(id, ref state, stateExtra);
							}
						}
						break;

					case XPlane.Message.Mismatch:
						// Reported by the plugin; the user is told to reinstall it and the
						// simulator link is closed.
						main.ShowMessage("Please reinstall the X-Plane plugin from File|Settings", "JoinFS: Plugin Mismatch");
						main.CloseSimulator();
						break;
					}
				}
			}
			catch (Sim.DataException e)
			{
				main.LogError(e.Message);
			}
		}

		/// <summary>
		/// Ids 1000 to 1019 map to indexes 0 to 19; any other id gives -1, which makes the Update
		/// methods and RemoveObject do nothing.
		/// </summary>
		int IdToIndex(uint id)
		{
			if (id >= 1000 && id < 1020)
			{
				return((int)(id - 1000));
			}

			return(-1);
		}

		uint IndexToId(int index)
		{
			if (index >= 0 && index < MaxObjects)
			{
				return((uint)(1000 + index));
			}

			return(uint.MaxValue);
		}

		/// <summary>
		/// Hands out the first free slot from index 1 below both the slot count and objectCount,
		/// e.g. objectCount 5 allows ids 1001 to 1004. Returns uint.MaxValue when disconnected or
		/// when no slot is free.
		/// </summary>
		public uint AddObject(float size)
		{
			if (IsConnected)
			{
				for (int i = 1; i < objects.Count && i < objectCount; ++i)
				{
					ObjectSlot Object = objects[i];

					if (Object.used == false)
					{
						Object.size = size;
						Object.used = true;

						return(IndexToId(i));
					}
				}
			}

			return(uint.MaxValue);
		}

		/// <summary>
		/// Unknown ids and slots that are already free are ignored, so removeNotify fires only for
		/// a real release.
		/// </summary>
		public void RemoveObject(uint id)
		{
			int i = IdToIndex(id);

			if (i >= 0 && objects[i].used)
			{
				objects[i].used = false;

				if (removeNotify != null)
				{
					removeNotify(id);
				}
			}
		}

		/// <summary>
		/// The callsign and model path are written as chars, NUL-padded to CallsignLength and
		/// ModelLength so the fields line up with the Model reader. Text longer than a field is cut
		/// to it, so the fields keep lining up.
		/// </summary>
		public void Update(uint id, bool isPlane, string callsign, string model)
		{
			if (IsOpen)
			{
				int i = IdToIndex(id);

				if (i >= 0)
				{
					BinaryWriter Writer = node.PrepareMessage(0, false);

					Writer.Write(Version);
					Writer.Write((byte) XPlane.Message.Model);
					Writer.Write((byte) i);
					// Fills the byte that the Model reader skips.
					Writer.Write((byte) objects.Count);
					Writer.Write((byte) (isPlane ? 1 : 0));
					Writer.Write((byte) 1);

					Writer.Write(callsign.ToCharArray(), 0, Math.Min(callsign.Length, CallsignLength));

					for (int j = callsign.Length; j < CallsignLength; ++j)
					{
						Writer.Write('\0');
					}

					// The title is mapped to the substitution path; with no match the model field
					// is sent as all NULs.
					string path = "";
					Substitution.Model Model = main.substitution.models.Find((Substitution.Model m) =>
					{
						return(m.title.Equals(model));
					});

					if (Model != null)
					{
						path = Model.path;
					}

					Writer.Write(path.ToCharArray(), 0, Math.Min(path.Length, ModelLength));

					for (int j = path.Length; j < ModelLength; ++j)
					{
						Writer.Write('\0');
					}

					node.Send(pluginEndPoint);
				}
			}
		}

		/// <summary>
		/// Sends whenever the node is open, without checking the connection or whether the slot is
		/// used. The conversion reverses the one in ReceiveMessage: radians become degrees and the
		/// same axes change sign.
		/// </summary>
		public void Update(uint id, float size, double time, ref Sim.PositionVelocity position, Sim.PositionExtra positionExtra)
		{
			if (IsOpen)
			{
				int i = IdToIndex(id);

				if (i >= 0)
				{
					objects[i].size = size;

					Sim.PositionVelocity converted = position;

					converted.latitude *= 180d / Math.PI;
					converted.longitude *= 180d / Math.PI;
					converted.pitch *= (float) -(180d / Math.PI);
					converted.bank *= (float) -(180d / Math.PI);
					converted.heading *= (float) (180d / Math.PI);
					converted.velocityZ = -position.velocityZ;
					converted.rotationVelocityX = -position.rotationVelocityX * (float) (180d / Math.PI);
					converted.rotationVelocityY = position.rotationVelocityY * (float) (180d / Math.PI);
					converted.rotationVelocityZ = -position.rotationVelocityZ * (float) (180d / Math.PI);
					converted.accelerationZ = -position.accelerationZ;

					BinaryWriter Writer = node.PrepareMessage(0, false);

					Writer.Write(Version);
					Writer.Write((byte) XPlane.Message.PositionVelocity);
					Writer.Write((byte) i);
					Writer.Write(time);

					Sim.Write(Writer, ref converted, positionExtra);

					node.Send(pluginEndPoint);
				}
			}
		}

		/// <summary>
		/// Position fields are written one by one in this fixed order; altitude is sent
		/// unconverted.
		/// </summary>
		public void Update(uint id, ref Sim.Position position)
		{
			if (IsOpen)
			{
				int i = IdToIndex(id);

				if (i >= 0)
				{
					Sim.Position converted = position;

					converted.latitude *= 180d / Math.PI;
					converted.longitude *= 180d / Math.PI;
					converted.pitch *= (float) -(180d / Math.PI);
					converted.bank *= (float) -(180d / Math.PI);
					converted.heading *= (float) (180d / Math.PI);

					BinaryWriter Writer = node.PrepareMessage(0, false);

					Writer.Write(Version);
					Writer.Write((byte) XPlane.Message.Position);
					Writer.Write((byte) i);

					Writer.Write(converted.latitude);
					Writer.Write(converted.longitude);
					Writer.Write(converted.altitude);
					Writer.Write(converted.pitch);
					Writer.Write(converted.bank);
					Writer.Write(converted.heading);

					node.Send(pluginEndPoint);
				}
			}
		}

		/// <summary>
		/// Linear velocities and X and Y acceleration are not scaled; only the Z sign and the
		/// rotation rates are converted.
		/// </summary>
		public void Update(uint id, ref Sim.Velocity velocity)
		{
			if (IsOpen)
			{
				int i = IdToIndex(id);

				if (i >= 0)
				{
					Sim.Velocity converted = velocity;

					converted.velocityZ = -velocity.velocityZ;
					converted.rotationVelocityX = -velocity.rotationVelocityX * (float) (180d / Math.PI);
					converted.rotationVelocityY = velocity.rotationVelocityY * (float) (180d / Math.PI);
					converted.rotationVelocityZ = -velocity.rotationVelocityZ * (float) (180d / Math.PI);
					converted.accelerationZ = -velocity.accelerationZ;

					BinaryWriter Writer = node.PrepareMessage(0, false);

					Writer.Write(Version);
					Writer.Write((byte) XPlane.Message.Velocity);
					Writer.Write((byte) i);

					Writer.Write(converted.velocityX);
					Writer.Write(converted.velocityY);
					Writer.Write(converted.velocityZ);
					Writer.Write(converted.rotationVelocityX);
					Writer.Write(converted.rotationVelocityY);
					Writer.Write(converted.rotationVelocityZ);
					Writer.Write(converted.accelerationX);
					Writer.Write(converted.accelerationY);
					Writer.Write(converted.accelerationZ);

					node.Send(pluginEndPoint);
				}
			}
		}

		public void UpdateVariable(uint id, Sim.Variable variable, uint value)
		{
			// BCD values are turned back into plain decimals before the id is checked; other
			// variables are sent as given, with the variable written as a short.
			if (IsOpen)
			{
				switch (variable)
				{
				case Sim.Variable.Transponder:
					value = BcdToSquawk(value);
					break;

				case Sim.Variable.Com1Active:
				case Sim.Variable.Com1Standby:
				case Sim.Variable.Com2Active:
				case Sim.Variable.Com2Standby:
				case Sim.Variable.Nav1Active:
				case Sim.Variable.Nav1Standby:
				case Sim.Variable.Nav2Active:
				case Sim.Variable.Nav2Standby:
					value = BcdToFrequency(value);
					break;

				case Sim.Variable.Adf1Active:
				case Sim.Variable.Adf2Active:
					value = BcdToAdf(value);
					break;
				}

				int i = IdToIndex(id);

				if (i >= 0)
				{
					BinaryWriter Writer = node.PrepareMessage(0, false);

					Writer.Write(Version);
					Writer.Write((byte) XPlane.Message.Variable);
					Writer.Write((byte) i);
					Writer.Write((short) variable);
					Writer.Write(value);

					node.Send(pluginEndPoint);
				}
			}
		}
	}
}
