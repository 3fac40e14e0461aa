/*
 * Connects the program's client objects to the simulator link. Events and METAR text go through
 * EventsTarget when it exists, and events go to Fallback when it does not. The periodic request
 * methods walk ClientObjects and ask EventsTarget for data on active objects. The kind and rate of
 * each request depend on importance, ownership, closeness to the user and ground state. Awaken
 * builds the link and opens Fallback if that fails, and Close drops both links. The static Write,
 * ReadHelper and Read methods handle binary records in a fixed field order; each Read picks a
 * delegate by version from a map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
namespace JoinFS
{
	public partial class Sim 
	{
		/// <summary>
		/// Three event kinds become typed data sets, and every other event is forwarded unchanged
		/// through TransmitEvent. With no EventsTarget, every event, slew and trims included, goes
		/// to Fallback exactly as received.
		/// </summary>
		public void SimEvent(uint id, Simulation_Event s, uint data)
		{
			if (EventsTarget != null)
			{
				effect.Log("SimEvent: ID=" + id + ", Event=" + SimulationEventString(s) + ", Data=" + data);
				if (s == Simulation_Event.SLEW_ON)
				{
					SetSlew_Msg msg = default(SetSlew_Msg);
					// For slew, data is passed straight through as the on/off flag, cast to int.
					msg.bSlew = (int)data;
					EventsTarget.SetData(CommunicationIDs.SetSlew, id, msg);
				}
				else if (s == Simulation_Event.AXIS_ELEV_TRIM_SET_EX1)
				{
					SetTrim_Msg msg = default(SetTrim_Msg);
					// data is treated as a signed 32-bit value and scaled by 1/16384, so 8192
					// gives 0.5 and 0xFFFFC000 (-16384 as int) gives -1.0.
					msg.fTrim = (int)data * (1.0f / 16384.0f);
					EventsTarget.SetData(CommunicationIDs.SetTrim, id, msg);
				}
				else if (s == Simulation_Event.AXIS_AILERON_TRIM_SET)
				{
					SetAileronTrim_Msg msg = default(SetAileronTrim_Msg);
					// Aileron trim uses the same scaling as elevator trim but is sent under its
					// own communication ID.
					msg.fTrim = (int)data * (1.0f / 16384.0f);
					EventsTarget.SetData(CommunicationIDs.SetAileronTrim, id, msg);
				}
				else
				{
					EventsTarget.TransmitEvent(id,s,data);
				}
			}
			else
			{
				Fallback.TransmitEvent(id,s,data);
			}
		}

        /// <summary>
        /// Resolves a client ID to the first active Aircraft with that ID and replays the event
        /// against that aircraft's ObjectID. The raw event number is cast directly to
        /// Simulation_Event. IDs that are unknown, inactive or not aircraft are dropped without
        /// notice.
        /// </summary>
        public void SimEvent(ushort ObjectID, uint SimulationEvent, uint data)
		{
			Aircraft aircraft = ClientObjects.Find(delegate (ClientObject o) 
			{
				return o.ID == ObjectID && o is Aircraft && (o as Aircraft).Active;
			}
			) as Aircraft;
			if (aircraft != null)
			{
				SimEvent(aircraft.ObjectID,(Simulation_Event) SimulationEvent,data);
			}
		}

		public void RegisterUserAircraft(Aircraft AC)
		{
			// Passing null clears the user aircraft without touching the simulator weather; a
			// non-null aircraft has its stored METAR pushed at once.
			UserAircraft = AC;
		    if (UserAircraft != null)
		    {
		        RefreshMETAR(UserAircraft.METAR);
		    }
		}

		public void RefreshMETAR(string METARString)
		{
			// With no EventsTarget, nothing is sent and no message is shown; Fallback never
			// receives weather.
			if (EventsTarget != null)
			{
				EventsTarget.SetMETAR(METARString);
				effect.SendSystemMessage("METAR Update: " + METARString);
			}
		}

		public void RefreshMETAR(ushort MClientID, string METARString)
		{
			// Every aircraft with the client ID stores the new METAR. Only the one that is
			// UserAircraft, compared by reference, also pushes it to the simulator.
			List<ClientObject> AffectedObjects = ClientObjects.FindAll(delegate (ClientObject o)
			{
				return o.ID == MClientID && o is Aircraft;
			}
			);
			foreach (ClientObject item in AffectedObjects)
			{
				if (item == UserAircraft)
				{
					RefreshMETAR(METARString);
				}
				(item as Aircraft).SetMETAR(METARString);
			}
		}

		private void UpdateSlew()
		{
			if (EventsTarget != null)
			{
				// The constant 200000U is handed unchanged to RequestDataOnSimObjectType along
				// with the slew request and ID.
				EventsTarget.RequestDataOnSimObjectType(Request.ClientPositionFromSlew, CommunicationIDs.SlewPosition, 200000U);
			}
		}

        /// <summary>
        /// Sorts active objects into tiers. Important aircraft get high-priority requests and
        /// important non-aircraft get medium. Unimportant objects that are ours, close to the user,
        /// or on the ground while OnlyGroundInRange is set get high priority for aircraft and
        /// close-vehicle requests otherwise. All remaining objects get medium requests only on
        /// every sixteenth call.
        /// </summary>
        private void ImportantPositions()
		{
			if (EventsTarget != null)
			{
				foreach (ClientObject clientObject in ClientObjects)
				{
					if (clientObject.active)
					{
						if (clientObject.important)
						{
							if (clientObject is Aircraft)
							{
								EventsTarget.RequestDataOnSimObject(Request.HighPriorityPositions, CommunicationIDs.HighPriorityPositions, clientObject.ObjectID);
								continue;
							}
							else
							{
								EventsTarget.RequestDataOnSimObject(Request.MedPriorityPositions, CommunicationIDs.MedPriorityPositions, clientObject.ObjectID);
								continue;
							}
						}
						else if (clientObject.owner == ClientObject.Owner.Us || IsCloseToUser(clientObject) || (effect.Settings.OnlyGroundInRange && clientObject.OnGround))
						{
							if (clientObject is Aircraft)
							{
								EventsTarget.RequestDataOnSimObject(Request.HighPriorityPositions, CommunicationIDs.HighPriorityPositions, clientObject.ObjectID);
								continue;
							}
							else
							{
								EventsTarget.RequestDataOnSimObject(Request.CloseVehiclePositions, CommunicationIDs.CloseVehiclePositions, clientObject.ObjectID);
								continue;
							}
						}
						else if ((PacedSecond & 15) == 0)
						{
							EventsTarget.RequestDataOnSimObject(Request.MedPriorityPositions, CommunicationIDs.MedPriorityPositions, clientObject.ObjectID);
						}
					}
				}
				// The counter advances once per call, not once per object, and only while
				// EventsTarget exists.
				++PacedSecond;
			}
		}

		/// <summary>
		/// Active aircraft that pass the closeness/ownership/ground test get a LegacyAircraft
		/// request. Traffic aircraft also get a LegacyLocation request first. Nothing is sent when
		/// legacy support is off.
		/// </summary>
		private void LegacyPositions()
		{
			if (LegacySupport.Supported() && EventsTarget != null)
			{
				foreach (ClientObject item in ClientObjects)
				{
					if (item is Aircraft && item.active)
					{
						if (IsCloseToUser(item) || (effect.Settings.OnlyGroundInRange && item.OnGround) || item.owner == ClientObject.Owner.Us)
						{
							if (item is Traffic)
							{
								EventsTarget.RequestDataOnSimObject(Request.LegacyLocation, CommunicationIDs.LegacyLocation, item.ObjectID);
							}
							EventsTarget.RequestDataOnSimObject(Request.LegacyAircraft, CommunicationIDs.LegacyAircraft, item.ObjectID);
						}
					}
				}
			}
		}

        /// <summary>
        /// Sends the same request pair as LegacyPositions, but chooses aircraft by the important
        /// flag instead of closeness.
        /// </summary>
        private void GUMP()
		{
			if (LegacySupport.Supported() && EventsTarget != null)
			{
				foreach (ClientObject item in ClientObjects)
				{
					if (item is Aircraft && item.active && item.important)
					{
						if (item is Traffic)
						{
							EventsTarget.RequestDataOnSimObject(Request.LegacyLocation, CommunicationIDs.LegacyLocation, item.ObjectID);
						}
						EventsTarget.RequestDataOnSimObject(Request.LegacyAircraft, CommunicationIDs.LegacyAircraft, item.ObjectID);
					}
				}
			}
		}

		/// <summary>
		/// Applies to any active object, not only aircraft, and maps DetailLevel to a request size.
		/// Above 50 is full, above 4 up to 50 is high, above 1 up to 4 is medium, and above 0 up to
		/// 1 is low. For example, 5 gives High and 4 gives Medium. Zero or below sends nothing.
		/// </summary>
		private void LFGUMP()
		{
			if (LegacySupport.Supported() && EventsTarget != null)
			{
				foreach (ClientObject item in ClientObjects)
				{
					if (item.active)
					{
						if (IsCloseToUser(item) || (effect.Settings.OnlyGroundInRange && item.OnGround) || item.owner == ClientObject.Owner.Us)
						{
							if (item.DetailLevel > 50)
							{
								EventsTarget.RequestDataOnSimObject(Request.LFGump, CommunicationIDs.LFGumpFull, item.ObjectID);
							}
							else if (item.DetailLevel > 4)
							{
								EventsTarget.RequestDataOnSimObject(Request.LFGump, CommunicationIDs.LFGumpHigh, item.ObjectID);
							}
							else if (item.DetailLevel > 1)
							{
								EventsTarget.RequestDataOnSimObject(Request.LFGump, CommunicationIDs.LFGumpMedium, item.ObjectID);
							}
							else if (item.DetailLevel > 0)
							{
								EventsTarget.RequestDataOnSimObject(Request.LFGump, CommunicationIDs.LFGumpLow, item.ObjectID);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same filter as LFGUMP, with one SimElec request per selected object.
		/// </summary>
		private void SIMELEC()
		{
			if (LegacySupport.Supported() && EventsTarget != null)
			{
				foreach (ClientObject item in ClientObjects)
				{
					if (item.active)
					{
						if (IsCloseToUser(item) || (effect.Settings.OnlyGroundInRange && item.OnGround) || item.owner == ClientObject.Owner.Us)
						{
							EventsTarget.RequestDataOnSimObject(Request.SimElec, CommunicationIDs.SimElec, item.ObjectID);
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same filter again, with one Mixture request per selected object.
		/// </summary>
		private void MIXTURE()
		{
			if (LegacySupport.Supported() && EventsTarget != null)
			{
				foreach (ClientObject item in ClientObjects)
				{
					if (item.active)
					{
						if (IsCloseToUser(item) || (effect.Settings.OnlyGroundInRange && item.OnGround) || item.owner == ClientObject.Owner.Us)
						{
							EventsTarget.RequestDataOnSimObject(Request.Mixture, CommunicationIDs.MixtureData, item.ObjectID);
						}
					}
				}
			}
		}

        private void NavData()
		{
			// Takes the first object owned by User. If it is not an Aircraft, the as cast yields
			// null and nothing is sent.
			Aircraft clientObject = ClientObjects.Find(delegate (ClientObject o) 
			{
				return o.owner == ClientObject.Owner.User;
			}
			) as Aircraft;
			if (clientObject != null && LegacySupport.SupportsExtendedFlightVariables() && EventsTarget != null)
			{
				// Converts latitude and longitude from radians to degrees and multiplies altitude
				// by 3.28084 (metres to feet). For example, latitude 0.5 becomes about 28.65 and
				// altitude 1000 becomes 3280.84.
				EventsTarget.SetGroundLocation(Request.GroundLocation, (float) (clientObject.Position.Latitude * 180.0 / System.Math.PI), (float) (clientObject.Position.Longitude * 180.0 / System.Math.PI), ((float) clientObject.Position.Altitude) * 3.28084F);
			}
		}

		public bool IsConnected
		{
            // True when either link is up, so Awaken does nothing while only Fallback is
            // connected.
            get{ return (EventsTarget != null ||  Fallback.IsConnected);}

		}

		public void Close()
		{
			EventsTarget = null;
			Fallback.Close();
		}

		public void Awaken()
		{
			// A false IsConnected means EventsTarget is null on entry. A constructor that throws
			// never assigns it, so every catch path leaves it null and ends in Fallback.Open.
			if (!IsConnected)
			{
				try
				{
					EventsTarget = new SimConnectConnection(this,effect,"JoinFS",effect.Handle,1026U);
				}
				catch (FileNotFoundException)
				{
					// A missing file during construction is reported to the user as the simulator
					// library not being installed.
					effect.SendSystemMessage("SimConnect 10.0.61259.0 not installed.");
					EventsTarget = null;
				}
				catch (COMException cOMException)
				{
					effect.HandleSimConnectError(cOMException);
				}
				catch (Exception value)
				{
					effect.LogError("Failed to initialize SimConnect. " + value.Message,"JoinFS: SimConnect");
					EventsTarget = null;
				}
				if (EventsTarget == null)
				{
					Fallback.Open();
				}
			}
		}

		private int RequestWeight(ClientObject requestor, ClientObject target)
		{
			// Returns the weight of the first entry whose requestor and target both match by
			// reference, or 0 when none does. A missing entry and a stored zero weight therefore
			// look the same.
			SimRequestEntry entry = requests.Find(delegate (SimRequestEntry i) 
			{
				return i.requestor == requestor && i.target == target;
			}
			);
			if (entry != null)
			{
				return entry.weight;
			}
			return 0;
		}

		private void ClearAllRequestsUsing(ClientObject IDToClear)
		{
			// Collects the matches first and removes them afterwards, because removing from
			// requests while enumerating it would throw. Entries are removed whether the object is
			// the requestor or the target.
			List<SimRequestEntry> rs = requests.FindAll(delegate (SimRequestEntry i) 
			{
				return i.requestor == IDToClear || i.target == IDToClear;
			}
			);
			foreach (SimRequestEntry item in rs)
			{
				requests.Remove(item);
			}
		}

		/// <summary>
		/// Uses the delegate registered for the exact version if there is one. Otherwise it uses
		/// the delegate under the highest key, still passing the original version. With keys 10003
		/// and 10013, version 10013 matches exactly, while 10020 and 10001 both go to the 10013
		/// delegate. An empty map throws.
		/// </summary>
		public static void Read(short version, Dictionary<short,VersionReadDelegate> map, BinaryReader br)
		{
			if (map.ContainsKey(version))
			{
				map[version](version,br);
				return;
			}
			if (map.Count > 0)
			{
				List<short> l = new List<short>(map.Keys);
				l.Sort();
				map[l[l.Count - 1]](version,br);
				return;
			}
			throw new UnimplementedVersionException("Invalid version on data read: " + version);
		}

		/// <summary>
		/// ReadHelper reads these back as three doubles and then twelve singles in this same order,
		/// so the two field lists must stay in step.
		/// </summary>
		public static void Write(BinaryWriter bw, ref SimConnectDataDefinitions def)
		{
			bw.Write(def.Latitude);
			bw.Write(def.Longitude);
			bw.Write(def.Altitude);
			bw.Write(def.Pitch);
			bw.Write(def.Bank);
			bw.Write(def.Yaw);
			bw.Write(def.Velocity_Body_X);
			bw.Write(def.Velocity_Body_Y);
			bw.Write(def.Velocity_Body_Z);
			bw.Write(def.Rotation_Vel_Body_X);
			bw.Write(def.Rotation_Vel_Body_Y);
			bw.Write(def.Rotation_Vel_Body_Z);
			bw.Write(def.Ground_Velocity);
			bw.Write(def.Ambient_Wind_Direction);
			bw.Write(def.Ambient_Wind_Velocity);
		}

		public static void ReadHelper(short version, BinaryReader br, ref SimConnectDataDefinitions def)
		{
			def.Latitude = br.ReadDouble();
			def.Longitude = br.ReadDouble();
			def.Altitude = br.ReadDouble();
			def.Pitch = br.ReadSingle();
			def.Bank = br.ReadSingle();
			def.Yaw = br.ReadSingle();
			def.Velocity_Body_X = br.ReadSingle();
			def.Velocity_Body_Y = br.ReadSingle();
			def.Velocity_Body_Z = br.ReadSingle();
			def.Rotation_Vel_Body_X = br.ReadSingle();
			def.Rotation_Vel_Body_Y = br.ReadSingle();
			def.Rotation_Vel_Body_Z = br.ReadSingle();
			def.Ground_Velocity = br.ReadSingle();
			def.Ambient_Wind_Direction = br.ReadSingle();
			def.Ambient_Wind_Velocity = br.ReadSingle();
		}

		/// <summary>
		/// Uses the same version fallback as the map-based Read, applied to the aircraft
		/// data-definition delegates.
		/// </summary>
		public static void Read(short version, BinaryReader br, ref SimConnectDataDefinitions def)
		{
			if (Aircraft_SimConnect_DataDefinition_Delegates.ContainsKey(version))
			{
				Aircraft_SimConnect_DataDefinition_Delegates[version](version,br,ref def);
				return;
			}
			if (Aircraft_SimConnect_DataDefinition_Delegates.Count > 0)
			{
				List<short> l = new List<short>(Aircraft_SimConnect_DataDefinition_Delegates.Keys);
				l.Sort();
				Aircraft_SimConnect_DataDefinition_Delegates[l[l.Count - 1]](version,br,ref def);
				return;
			}
			throw new UnimplementedVersionException("Invalid version on data read: " + version);
		}

		/// <summary>
		/// Writes the same fifteen vehicle fields as the aircraft record, followed by five ground
		/// fields that ReadHelper reads back as Int16.
		/// </summary>
		public static void Write(BinaryWriter bw, ref SimConnectVehicleDataDefinitions VehicleData, SimConnectGroundVehicleDataDefinition GroundData)
		{
			bw.Write(VehicleData.Latitude);
			bw.Write(VehicleData.Longitude);
			bw.Write(VehicleData.Altitude);
			bw.Write(VehicleData.Pitch);
			bw.Write(VehicleData.Bank);
			bw.Write(VehicleData.Yaw);
			bw.Write(VehicleData.Velocity_Body_X);
			bw.Write(VehicleData.Velocity_Body_Y);
			bw.Write(VehicleData.Velocity_Body_Z);
			bw.Write(VehicleData.Rotation_Vel_Body_X);
			bw.Write(VehicleData.Rotation_Vel_Body_Y);
			bw.Write(VehicleData.Rotation_Vel_Body_Z);
			bw.Write(VehicleData.Ground_Velocity);
			bw.Write(VehicleData.Ambient_Wind_Direction);
			bw.Write(VehicleData.Ambient_Wind_Velocity);
			bw.Write(GroundData.onground);
			bw.Write(GroundData.Heading);
			bw.Write(GroundData.Alpha);
			bw.Write(GroundData.Beta);
			bw.Write(GroundData.Speed);
		}

		public static void ReadHelper(short version, BinaryReader br, ref SimConnectVehicleDataDefinitions VehicleData, SimConnectGroundVehicleDataDefinition GroundData)
		{
			VehicleData.Latitude = br.ReadDouble();
			VehicleData.Longitude = br.ReadDouble();
			VehicleData.Altitude = br.ReadDouble();
			VehicleData.Pitch = br.ReadSingle();
			VehicleData.Bank = br.ReadSingle();
			VehicleData.Yaw = br.ReadSingle();
			VehicleData.Velocity_Body_X = br.ReadSingle();
			VehicleData.Velocity_Body_Y = br.ReadSingle();
			VehicleData.Velocity_Body_Z = br.ReadSingle();
			VehicleData.Rotation_Vel_Body_X = br.ReadSingle();
			VehicleData.Rotation_Vel_Body_Y = br.ReadSingle();
			VehicleData.Rotation_Vel_Body_Z = br.ReadSingle();
			VehicleData.Ground_Velocity = br.ReadSingle();
			VehicleData.Ambient_Wind_Direction = br.ReadSingle();
			VehicleData.Ambient_Wind_Velocity = br.ReadSingle();
			GroundData.onground = br.ReadInt16();
			GroundData.Heading = br.ReadInt16();
			GroundData.Alpha = br.ReadInt16();
			GroundData.Beta = br.ReadInt16();
			GroundData.Speed = br.ReadInt16();
		}

		/// <summary>
		/// Uses the same version fallback, with the ground-vehicle delegate map.
		/// </summary>
		public static void Read(short version, BinaryReader br, ref SimConnectVehicleDataDefinitions VehicleData, SimConnectGroundVehicleDataDefinition GroundData)
		{
			if (GroundVehicle_SimConnect_DataDefinition_Delegates.ContainsKey(version))
			{
				GroundVehicle_SimConnect_DataDefinition_Delegates[version](version,br,ref VehicleData,GroundData);
				return;
			}
			if (GroundVehicle_SimConnect_DataDefinition_Delegates.Count > 0)
			{
				List<short> l = new List<short>(GroundVehicle_SimConnect_DataDefinition_Delegates.Keys);
				l.Sort();
				GroundVehicle_SimConnect_DataDefinition_Delegates[l[l.Count - 1]](version,br,ref VehicleData,GroundData);
				return;
			}
			throw new UnimplementedVersionException("Invalid version on data read: " + version);
		}

		/// <summary>
		/// Only the six extra values are written, and item adds no bytes. ReadHelper reads all six
		/// only for versions 10013 and up.
		/// </summary>
		public static void Write(BinaryWriter bw, ref SimRequestItem item, SimRequestExtraData extraData)
		{
			bw.Write(extraData.Value1);
			bw.Write(extraData.Value2);
			bw.Write(extraData.Value3);
			bw.Write(extraData.Value4);
			bw.Write(extraData.Value5);
			bw.Write(extraData.Value6);
		}

		/// <summary>
		/// Reserved entries contribute no bytes to the stream.
		/// </summary>
		public static void Write(BinaryWriter bw, ref SimRequestReserved item)
		{
		}

		/// <summary>
		/// Elevator and Flaps are single bytes, and the six fields between them are singles.
		/// Versions up to 10004 carry five extra bytes before Brakes, which are read and discarded
		/// to stay aligned. So a 10004 record takes 32 bytes, and a 10005 record takes 27.
		/// </summary>
		public static void ReadHelper(short version, BinaryReader br, ref SimConnectPlaneControlsDefinition PlaneControls)
		{
			PlaneControls.Elevator = br.ReadByte();
			PlaneControls.Aileron = br.ReadSingle();
			PlaneControls.Rudder = br.ReadSingle();
			PlaneControls.Elevator_trim = br.ReadSingle();
			PlaneControls.Left_aileron = br.ReadSingle();
			PlaneControls.Right_aileron = br.ReadSingle();
			PlaneControls.Ailerons_to_Flaps_Input = br.ReadSingle();
			PlaneControls.Flaps = br.ReadByte();
			if (version <= 10004)
			{
				br.ReadByte();
				br.ReadByte();
				br.ReadByte();
				br.ReadByte();
				br.ReadByte();
			}
			PlaneControls.Brakes = br.ReadByte();
		}

		/// <summary>
		/// Uses the same version fallback, with the map named SimRequestItemDelegates holding the
		/// plane-controls readers.
		/// </summary>
		public static void Read(short version, BinaryReader br, ref SimConnectPlaneControlsDefinition PlaneControls)
		{
			if (SimRequestItemDelegates.ContainsKey(version))
			{
				SimRequestItemDelegates[version](version,br,ref PlaneControls);
				return;
			}
			if (SimRequestItemDelegates.Count > 0)
			{
				List<short> l = new List<short>(SimRequestItemDelegates.Keys);
				l.Sort();
				SimRequestItemDelegates[l[l.Count - 1]](version,br,ref PlaneControls);
				return;
			}
			throw new UnimplementedVersionException("Invalid version on data read: " + version);
		}

		public static void ReadHelper(short version, BinaryReader br, ref SimRequestItem item, SimRequestExtraData extraData)
		{
			extraData.Value1 = br.ReadInt16();
			extraData.Value2 = br.ReadInt16();
			extraData.Value3 = br.ReadInt16();
			// Versions from 10013 carry three more Int16 values, so records take twelve bytes
			// instead of six. In older records, Value4 to Value6 are left untouched.
			if (version >= 10013)
			{
				extraData.Value4 = br.ReadInt16();
				extraData.Value5 = br.ReadInt16();
				extraData.Value6 = br.ReadInt16();
			}
		}

		/// <summary>
		/// Uses the same version fallback, with SimRequestExtraDataDelegates.
		/// </summary>
		public static void Read(short version, BinaryReader br, ref SimRequestItem item, SimRequestExtraData extraData)
		{
			if (SimRequestExtraDataDelegates.ContainsKey(version))
			{
				SimRequestExtraDataDelegates[version](version,br,ref item,extraData);
				return;
			}
			if (SimRequestExtraDataDelegates.Count > 0)
			{
				List<short> l = new List<short>(SimRequestExtraDataDelegates.Keys);
				l.Sort();
				SimRequestExtraDataDelegates[l[l.Count - 1]](version,br,ref item,extraData);
				return;
			}
			throw new UnimplementedVersionException("Invalid version on data read: " + version);
		}
	}
}
