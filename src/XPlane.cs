/*
 * Links the program to an X-Plane plugin through a LocalNode network endpoint. Open sends a
 * connect message, Tick pings the plugin every two seconds, and each received message goes through
 * HandleMessage, which decodes it and hands the result to the public notify delegates. The Write
 * methods convert the program's values into the plugin's units and send one message per call to
 * pluginEndPoint, each starting with the short 21000 and then a type byte that matches the
 * messageType order. Both directions share a fixed list of twenty TimedSlot entries, each
 * addressed from outside by id 1000 plus its index. The pluginSlots count reported by the plugin
 * caps the usable slots and also defines Connected. Angles travel as degrees on the wire and as
 * radians inside, and radio values travel as plain decimals on the wire and as packed BCD inside.
 */
using System.Net;
 
namespace JoinFS
{
    public class XPlane
    {
        /// <summary>
        /// Network calls this for each received message, as set up in the constructor. It reads a
        /// short header version and then dispatches on a type byte cast to messageType. Each case
        /// has its own try, so a malformed message is logged with its type name and does not stop
        /// later ones. Types with no case here, such as Ping or Event, are ignored after the type
        /// byte is read. Apart from Count and Reinstall, every case does nothing until Connected.
        /// </summary>
        private void HandleMessage(IPEndPoint endPoint, LocalNode.NodeId nodeId, System.IO.BinaryReader reader)
        {
            try
            {
                short version = reader.ReadInt16();
                // A message whose header version is below 10014 is dropped without any log entry.
                if (version >= 10014)
                {
                    switch ((messageType)(reader.ReadByte()))
                    {
                        case messageType.Count:
                            try
                            {
                                // The version is stored on every Count, but connectedNotify
                                // receives it only on the transition into Connected.
                                pluginVersion = reader.ReadInt16();
 
                                // This is read before pluginSlots changes, because Connected is
                                // derived from pluginSlots. It is how a first Count, or the first
                                // one after Close reset pluginSlots to 0, is told apart from a
                                // repeat.
                                bool wasDisconnected = (!Connected);
 
                                // Slots at or above the plugin's new count can no longer be
                                // served, so any that are in use are released and reported.
                                // Example: with pluginSlots 8, indices 8 to 19 are checked. A
                                // Count of 0 releases every slot in use and leaves Connected
                                // false.
                                pluginSlots = reader.ReadByte();
                                for (int i = pluginSlots; i < slots.Count; i++)
                                {
                                    if (slots[i].inUse)
                                    {
                                        slots[i].inUse = false;
                                        if (removeNotify != null)
                                        {
                                            removeNotify.Invoke(SlotToId(i));
                                        }
                                    }
                                }
 
                                if (wasDisconnected && Connected)
                                {
                                    if (connectedNotify != null)
                                    {
                                        connectedNotify.Invoke(pluginVersion);
                                    }
 
                                    // A zero nextPing makes the next Tick send a ping at once.
                                    // Setting slot 0's timeout to MaxValue stops Tick from
                                    // replaying a stale slot 0 position before a fresh Update
                                    // arrives.
                                    nextPing = 0;
                                    slots[0].timeout = double.MaxValue;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane Count message. " + ex.Message);
                            }
                            break;
 
                        case messageType.Model:
                            try
                            {
                                if (Connected)
                                {
                                    // The field order is: slot, one byte that is read and
                                    // discarded, altAttitude, enabled, then the fixed-width
                                    // MODEL_LENGTH and PATH_LENGTH character fields.
                                    byte slot = reader.ReadByte();
                                    reader.ReadByte();
                                    bool altAttitude = reader.ReadByte() != 0;
                                    bool enabled = reader.ReadByte() != 0;
                                    char[] modelChars = reader.ReadChars(MODEL_LENGTH);
                                    int length = 0;
                                    // The name ends at the first NUL or at MODEL_LENGTH chars.
                                    // Example: a field holding four letters followed by NULs gives
                                    // a string of length 4.
                                    for (; length < MODEL_LENGTH && modelChars[length] != 0; length++) { }
                                    string model = new string(modelChars, 0, length);
                                    char[] pathChars = reader.ReadChars(PATH_LENGTH);
                                    length = 0;
                                    for (; length < PATH_LENGTH && pathChars[length] != 0; length++) { }
                                    string path = new string(pathChars, 0, length);
 
                                    // A path that matches a known substitution model's fullPath is
                                    // replaced by that model's title; otherwise the raw path is
                                    // passed on. WriteModel goes the other way, from a title to
                                    // the model's path field.
                                    Substitution.Model match = main.substitution.models.Find(delegate(Substitution.Model m) { return m.fullPath.Equals(path); });
                                    if (match != null)
                                    {
                                        path = match.title;
                                    }
 
                                    if (modelUpdateNotify != null)
                                    {
                                        modelUpdateNotify.Invoke(SlotToId(slot), altAttitude, enabled, model, path);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane Model message. " + ex.Message);
                            }
                            break;
 
                        case messageType.Update:
                            try
                            {
                                if (Connected)
                                {
                                    byte slot = reader.ReadByte();
                                    // Only slots below the plugin's reported count are stored. An
                                    // Update for a higher slot is not read further and is dropped.
                                    if (slot < pluginSlots)
                                    {
                                        slots[slot].time = reader.ReadDouble();
 
                                        Sim.AircraftPosition position = new Sim.AircraftPosition();
                                        // The message's header version is passed on to Sim.Read
                                        // together with the reader.
                                        Sim.Read(version, reader, ref position);
 
                                        // The plugin sends degrees, and angles are kept internally
                                        // as radians (0.017453292 is pi/180). Pitch, bank, the X
                                        // and Z rotation rates, and the Z velocity and
                                        // acceleration also flip sign between the two frames.
                                        // Example: a heading of 90 becomes about 1.5708.
                                        // WriteUpdate applies the inverse.
                                        position.latitude *= (System.Math.PI / 180);
                                        position.longitude *= (System.Math.PI / 180);
                                        position.pitch = -0.017453292f * position.pitch;
                                        position.bank = -0.017453292f * position.bank;
                                        position.heading = 0.017453292f * position.heading;
                                        position.velocityZ = -position.velocityZ;
                                        position.rotationVelocityX = -0.017453292f * position.rotationVelocityX;
                                        position.rotationVelocityY = 0.017453292f * position.rotationVelocityY;
                                        position.rotationVelocityZ = -0.017453292f * position.rotationVelocityZ;
                                        position.accelerationZ = -position.accelerationZ;
 
                                        // The converted position is kept on the slot so that Tick
                                        // can deliver slot 0's last position again.
                                        slots[slot].position = position;
                                        if (positionUpdateNotify != null)
                                        {
                                            positionUpdateNotify.Invoke(SlotToId(slot), slots[slot].time, ref position);
                                        }
 
                                        // Each Update pushes this slot's deadline one second
                                        // ahead. Tick only checks slot 0's deadline, replaying its
                                        // last position when Updates stop for over a second.
                                        slots[slot].timeout = main.ElapsedTime + 1;
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane Update message. " + ex.Message);
                            }
                            break;
 
                        case messageType.PlaneState:
                            try
                            {
                                if (Connected)
                                {
                                    byte slot = reader.ReadByte();
                                    Sim.PlaneState state = new Sim.PlaneState();
                                    Sim.Read(version, reader, ref state);
 
                                    if (planeStateNotify != null)
                                    {
                                        planeStateNotify.Invoke(SlotToId(slot), ref state);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane PLANE_STATE message. " + ex.Message);
                            }
                            break;
 
                        case messageType.AircraftState:
                            try
                            {
                                if (Connected)
                                {
                                    byte slot = reader.ReadByte();
                                    Sim.AircraftState state = new Sim.AircraftState();
                                    Sim.Read(version, reader, ref state);
 
                                    // Radio values arrive as plain decimals and are packed into
                                    // BCD, four digits per field. Example: COM 12345 keeps its
                                    // last four digits, giving 0x2345; transponder 7000 gives
                                    // 0x7000; ADF 345 moves to the upper half as 0x03450000.
                                    state.transponder = ToSquawkBcd(state.transponder);
                                    state.com1 = ToBcd(state.com1);
                                    state.com1Standby = ToBcd(state.com1Standby);
                                    state.com2 = ToBcd(state.com2);
                                    state.com2Standby = ToBcd(state.com2Standby);
                                    state.adf1 = ToBcdUpper(state.adf1);
                                    state.adf2 = ToBcdUpper(state.adf2);
                                    state.nav1 = ToBcd(state.nav1);
                                    state.nav1Standby = ToBcd(state.nav1Standby);
                                    state.nav2 = ToBcd(state.nav2);
                                    state.nav2Standby = ToBcd(state.nav2Standby);
 
                                    if (aircraftStateNotify != null)
                                    {
                                        aircraftStateNotify.Invoke(SlotToId(slot), ref state);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane AIRCRAFT_STATE message. " + ex.Message);
                            }
                            break;
 
                        case messageType.PistonEngineState:
                            try
                            {
                                if (Connected)
                                {
                                    byte slot = reader.ReadByte();
                                    // The engine index follows the slot and comes before the state
                                    // fields that Sim.Read consumes.
                                    byte engine = reader.ReadByte();
                                    Sim.PistonEngineState state = new Sim.PistonEngineState();
                                    Sim.Read(version, reader, ref state);
 
                                    if (pistonEngineStateNotify != null)
                                    {
                                        pistonEngineStateNotify.Invoke(SlotToId(slot), engine, ref state);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane PISTON_ENGINE_STATE message. " + ex.Message);
                            }
                            break;
 
                        case messageType.TurbineEngineState:
                            try
                            {
                                if (Connected)
                                {
                                    byte slot = reader.ReadByte();
                                    byte engine = reader.ReadByte();
                                    Sim.TurbineEngineState state = new Sim.TurbineEngineState();
                                    Sim.Read(version, reader, ref state);
 
                                    if (turbineEngineStateNotify != null)
                                    {
                                        turbineEngineStateNotify.Invoke(SlotToId(slot), engine, ref state);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane TURBINE_ENGINE_STATE message. " + ex.Message);
                            }
                            break;
 
                        case messageType.FuelState:
                            try
                            {
                                if (Connected)
                                {
                                    byte slot = reader.ReadByte();
                                    Sim.FuelState fuel = new Sim.FuelState();
                                    Sim.Read(version, reader, ref fuel);
 
                                    if (fuelNotify != null)
                                    {
                                        fuelNotify.Invoke(SlotToId(slot), ref fuel);
                                    }
                                }
                            }
                            catch (System.Exception ex)
                            {
                                main.MonitorEvent("ERROR: Failed to read x-plane FUEL_STATE message. " + ex.Message);
                            }
                            break;
 
                        case messageType.Reinstall:
                            // Reinstall is not gated by Connected and has no inner try, so an
                            // exception here falls to the outer catches. It also closes main's
                            // sim.
                            main.ShowMessage("Please reinstall the X-Plane plugin from File|Settings");
                            main.sim.Close();
                            break;
                    }
                }
            }
            catch (Sim.SimException ex)
            {
                main.MonitorEvent(ex.Message);
            }
            catch (System.Exception ex)
            {
                main.MonitorEvent(ex.Message);
            }
        }
 
        /// <summary>
        /// Maps an external id back to a list index: ids 1000 to 1019 become 0 to 19, and any other
        /// id gives -1. Every caller in this class treats -1 as "do nothing".
        /// </summary>
        private int IdToSlot(uint id)
        {
            if (id >= 1000 && id < 1020)
            {
                return ((int) id) - 1000;
            }
            return -1;
        }
 
        /// <summary>
        /// The inverse of IdToSlot: slot 3 gives id 1003. An index outside 0 to MAX_SLOTS-1, such
        /// as a received slot byte of 50, gives uint.MaxValue, the same value AllocateSlot returns
        /// on failure.
        /// </summary>
        private uint SlotToId(int slot)
        {
            if ((slot >= 0) && (slot < MAX_SLOTS))
            {
                return ((uint) (1000 + slot));
            }
            return uint.MaxValue;
        }
 
        /// <summary>
        /// Hands out the first free slot from index 1 upward, bounded by both the list size and
        /// pluginSlots, so slot 0 is never returned. Example: with pluginSlots 3, only ids 1001 and
        /// 1002 can be given. It returns uint.MaxValue when not connected or when every usable slot
        /// is taken.
        /// </summary>
        public uint AllocateSlot(float priority)
        {
            if (Connected)
            {
                for (int i = 1; i < slots.Count && i < pluginSlots; i++)
                {
                    TimedSlot slot = slots[i];
                    if (!slot.inUse)
                    {
                        slot.priority = priority;
                        slot.inUse = true;
                        return SlotToId(i);
                    }
                }
            }
            return uint.MaxValue;
        }
 
        /// <summary>
        /// Releases the slot and fires removeNotify only if the slot was in use. A second FreeSlot
        /// for the same id, or an id outside 1000 to 1019, has no effect.
        /// </summary>
        public void FreeSlot(uint id)
        {
            int j = IdToSlot(id);
            if ((j >= 0) && slots[j].inUse)
            {
                slots[j].inUse = false;
                if (removeNotify != null)
                {
                    removeNotify.Invoke(id);
                }
            }
        }
 
        /// <summary>
        /// Sends a Model message with type byte 4. After the slot index it writes slots.Count,
        /// altAttitude and a constant 1, then the aircraft name and a livery path as fixed-width
        /// NUL-padded fields. The livery title is first mapped to a path through the substitution
        /// list.
        /// </summary>
        public void WriteModel(uint id, bool altAttitude, string acf, string livery)
        {
            if (IsOpen)
            {
                int j = IdToSlot(id);
                if ((j >= 0) && (j < slots.Count))
                {
                    System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                    writer.Write(((short) (21000)));
                    writer.Write(((byte) (4)));
                    writer.Write(((byte) (j)));
                    writer.Write(((byte) (slots.Count)));
                    writer.Write(((byte) (altAttitude ? 1 : 0)));
                    writer.Write(((byte) (1)));
                    // An acf longer than MODEL_LENGTH is cut to it, so the fixed-width layout the
                    // plugin reads holds. The same holds for path and PATH_LENGTH.
                    writer.Write(acf.ToCharArray(), 0, System.Math.Min(acf.Length, MODEL_LENGTH));
                    // Padding starts at acf.Length, so a short name is filled with NULs up to
                    // MODEL_LENGTH.
                    for (int i = acf.Length; i < MODEL_LENGTH; i++)
                    {
                        writer.Write('\0');
                    }
 
                    // If no substitution model has this livery as its title, an empty path is
                    // sent, which goes out as PATH_LENGTH NULs.
                    string path = "";
                    Substitution.Model match = main.substitution.models.Find(delegate(Substitution.Model m) { return m.title.Equals(livery); });
                    if (match != null)
                    {
                        path = match.path;
                    }
 
                    writer.Write(path.ToCharArray(), 0, System.Math.Min(path.Length, PATH_LENGTH));
                    for (int i = path.Length; i < PATH_LENGTH; i++)
                    {
                        writer.Write('\0');
                    }
 
                    Network.Send(pluginEndPoint);
                }
            }
        }
 
        /// <summary>
        /// Stores the priority on the slot, then converts the position from radians back to the
        /// plugin's degrees and sign convention, the inverse of the Update handler. It sends this
        /// as type 5, with the time written before the position fields. Example: a heading of
        /// 1.5708 goes out as about 90.
        /// </summary>
        public void WriteUpdate(uint id, float priority, double time, ref Sim.AircraftPosition position)
        {
            if (IsOpen)
            {
                int j = IdToSlot(id);
                if ((j >= 0))
                {
                    slots[j].priority = priority;
                    Sim.AircraftPosition converted = position;
                    converted.latitude *= (180 / System.Math.PI);
                    converted.longitude *= (180 / System.Math.PI);
                    converted.pitch = -57.29578f * converted.pitch;
                    converted.bank = -57.29578f * converted.bank;
                    converted.heading = 57.29578f * converted.heading;
                    converted.velocityZ = -position.velocityZ;
                    converted.rotationVelocityX = -position.rotationVelocityX * 57.29578f;
                    converted.rotationVelocityY = position.rotationVelocityY * 57.29578f;
                    converted.rotationVelocityZ = -position.rotationVelocityZ * 57.29578f;
                    converted.accelerationZ = -position.accelerationZ;
 
                    System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                    writer.Write(((short) (21000)));
                    writer.Write(((byte) (5)));
                    writer.Write(((byte) (j)));
                    writer.Write(time);
                    Sim.Write(writer, ref converted);
                    Network.Send(pluginEndPoint);
                }
            }
        }
 
        /// <summary>
        /// Sends an object position as type 6 with the same angle conversion as WriteUpdate. Only
        /// latitude through height are written, followed by a flags byte. Bit 0 marks the object as
        /// on the ground; bit 1 is set when the ElevationCorrection setting is 1, which is also its
        /// default.
        /// </summary>
        public void WritePosition(uint id, ref Sim.ObjectPosition position)
        {
            if (IsOpen)
            {
                int j = IdToSlot(id);
                if ((j >= 0))
                {
                    Sim.ObjectPosition converted = position;
                    converted.latitude *= (180 / System.Math.PI);
                    converted.longitude *= (180 / System.Math.PI);
                    converted.pitch = -57.29578f * converted.pitch;
                    converted.bank = -57.29578f * converted.bank;
                    converted.heading = 57.29578f * converted.heading;
 
                    System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                    writer.Write(((short) (21000)));
                    writer.Write(((byte) (6)));
                    writer.Write(((byte) (j)));
                    writer.Write(converted.latitude);
                    writer.Write(converted.longitude);
                    writer.Write(converted.altitude);
                    writer.Write(converted.pitch);
                    writer.Write(converted.bank);
                    writer.Write(converted.heading);
                    writer.Write(converted.height);
                    byte flags = 0;
                    if (converted.onGround != 0)
                    {
                        flags |= 1;
                    }
                    if (Settings.ReadInt32("ElevationCorrection", 1) == 1)
                    {
                        flags |= 2;
                    }
                    writer.Write(flags);
                    Network.Send(pluginEndPoint);
                }
            }
        }
 
        /// <summary>
        /// Sends velocities and accelerations as type 7. Linear velocity and acceleration keep
        /// their units, with only Z negated. Rotation rates are scaled from radians to degrees,
        /// with X and Z negated. Example: a Y rate of 0.1 is sent as about 5.73.
        /// </summary>
        public void WriteVelocity(uint id, ref Sim.Velocity velocity)
        {
            if (IsOpen)
            {
                int j = IdToSlot(id);
                if ((j >= 0))
                {
                    Sim.Velocity converted = velocity;
                    converted.velocityZ = -velocity.velocityZ;
                    converted.rotationVelocityX = -velocity.rotationVelocityX * 57.29578f;
                    converted.rotationVelocityY = velocity.rotationVelocityY * 57.29578f;
                    converted.rotationVelocityZ = -velocity.rotationVelocityZ * 57.29578f;
                    converted.accelerationZ = -velocity.accelerationZ;
 
                    System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                    writer.Write(((short) (21000)));
                    writer.Write(((byte) (7)));
                    writer.Write(((byte) (j)));
                    writer.Write(converted.velocityX);
                    writer.Write(converted.velocityY);
                    writer.Write(converted.velocityZ);
                    writer.Write(converted.rotationVelocityX);
                    writer.Write(converted.rotationVelocityY);
                    writer.Write(converted.rotationVelocityZ);
                    writer.Write(converted.accelerationX);
                    writer.Write(converted.accelerationY);
                    writer.Write(converted.accelerationZ);
                    Network.Send(pluginEndPoint);
                }
            }
        }
 
        /// <summary>
        /// Sends the fuel state as type 12 without conversion, leaving the field layout to
        /// Sim.Write.
        /// </summary>
        public void WriteFuel(uint id, ref Sim.FuelState fuel)
        {
            if (IsOpen)
            {
                int j = IdToSlot(id);
                if ((j >= 0))
                {
                    System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                    writer.Write(((short) (21000)));
                    writer.Write(((byte) (12)));
                    writer.Write(((byte) (j)));
                    Sim.Write(writer, ref fuel);
                    Network.Send(pluginEndPoint);
                }
            }
        }
 
        /// <summary>
        /// Logs the event with its incoming data, converts BCD radio values to the plain decimals
        /// the plugin uses, then sends type 13 with the event as a 16-bit code followed by the
        /// data. The log and the conversion happen before the id check, so an unknown id is still
        /// logged but nothing is sent. Events not listed below pass their data through unchanged.
        /// </summary>
        public void WriteEvent(uint id, Sim.Event simEvent, uint data)
        {
            if (IsOpen)
            {
                main.MonitorVariables("SimEvent: ID=" + id + ", Event=" + Sim.GetEventName(simEvent) + ", Data=" + data);
                switch (simEvent)
                {
                    case Sim.Event.XPNDR_SET:
                        // Example: transponder 0x7000 becomes 7000. COM 0x2345 becomes 12345,
                        // because FromBcdFrequency adds back the 10000 that ToBcd dropped. ADF
                        // 0x03450000 becomes 345.
                        data = FromBcd(data);
                        break;
                    case Sim.Event.COM_RADIO_SET:
                    case Sim.Event.COM_STBY_RADIO_SET:
                    case Sim.Event.COM2_RADIO_SET:
                    case Sim.Event.COM2_STBY_RADIO_SET:
                    case Sim.Event.NAV1_RADIO_SET:
                    case Sim.Event.NAV1_STBY_SET:
                    case Sim.Event.NAV2_RADIO_SET:
                    case Sim.Event.NAV2_STBY_SET:
                        data = FromBcdFrequency(data);
                        break;
                    case Sim.Event.ADF_COMPLETE_SET:
                    case Sim.Event.ADF2_COMPLETE_SET:
                        data = FromBcdUpper(data);
                        break;
                }
 
                int j = IdToSlot(id);
                if ((j >= 0))
                {
                    System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                    writer.Write(((short) (21000)));
                    writer.Write(((byte) (13)));
                    writer.Write(((byte) (j)));
                    writer.Write(((System.Int16) (simEvent)));
                    writer.Write(data);
                    Network.Send(pluginEndPoint);
                }
            }
        }
 
        /// <summary>
        /// Per-slot state shared by the read and write paths. inUse is the allocation flag, time
        /// and position hold the last Update, and timeout is when Tick should replay that position.
        /// timeout starts at MaxValue, so nothing is replayed before an Update.
        /// </summary>
        private class TimedSlot
        {
            public double time;
            public Sim.AircraftPosition position;
            public float priority;
            public bool inUse;
            public double timeout = double.MaxValue;
            public TimedSlot() { }
 
        }
 
        public delegate void RemoveDelegate(uint id);
 
        public delegate void ModelUpdateDelegate(uint id, bool altAttitude, bool enabled, string acf, string livery);
 
        public delegate void ConnectedDelegate(short version);
 
        public delegate void PlaneStateDelegate(uint id, ref Sim.PlaneState state);
 
        public delegate void AircraftStateDelegate(uint id, ref Sim.AircraftState state);
 
        public delegate void PositionUpdateDelegate(uint id, double time, ref Sim.AircraftPosition position);
 
        public delegate void TurbineEngineStateDelegate(uint id, int engine, ref Sim.TurbineEngineState state);
 
        public delegate void PistonEngineStateDelegate(uint id, int engine, ref Sim.PistonEngineState state);
 
        public delegate void FuelDelegate(uint id, ref Sim.FuelState fuel);
 
        /// <summary>
        /// The wire type byte is the ordinal of these names: Connect 0, Disconnect 1, Ping 2, Count
        /// 3, Model 4, Update 5, Position 6, Velocity 7, FuelState 12, Event 13, Reinstall 14. The
        /// Write methods use these same numbers as literals.
        /// </summary>
        private enum messageType { Connect, Disconnect, Ping, Count, Model, Update, Position, Velocity, PlaneState, AircraftState, PistonEngineState, TurbineEngineState, FuelState, Event, Reinstall }
 
        public RemoveDelegate removeNotify;
        private Main main;
        /// <summary>
        /// Fixed field widths, in chars, for the model name and the path in Model messages, in both
        /// directions.
        /// </summary>
        private const int MODEL_LENGTH = 40;
        private const int PATH_LENGTH = 256;
        /// <summary>
        /// The size of the slots list, which also bounds the valid ids to 1000 through 1019.
        /// </summary>
        private const int MAX_SLOTS = 20;
        /// <summary>
        /// Open tries local ports from this value up to 7570; the plugin itself is always addressed
        /// on PLUGIN_PORT.
        /// </summary>
        private const short LOCAL_PORT = 7470;
        private const short PLUGIN_PORT = 7472;
        private IPEndPoint pluginEndPoint;
        public LocalNode Network;
        private short pluginVersion;
        /// <summary>
        /// The slot count from the plugin's last Count message. Zero means not connected, and Close
        /// resets it to zero.
        /// </summary>
        private int pluginSlots;
        /// <summary>
        /// The ElapsedTime after which Tick sends the next ping.
        /// </summary>
        private double nextPing;
        public ModelUpdateDelegate modelUpdateNotify;
        public ConnectedDelegate connectedNotify;
        public PositionUpdateDelegate positionUpdateNotify;
        public PlaneStateDelegate planeStateNotify;
        public AircraftStateDelegate aircraftStateNotify;
        public PistonEngineStateDelegate pistonEngineStateNotify;
        public TurbineEngineStateDelegate turbineEngineStateNotify;
        public FuelDelegate fuelNotify;
        /// <summary>
        /// The constructor fills this with MAX_SLOTS entries; nothing in this class adds or removes
        /// any after that, so indices 0 to 19 stay valid.
        /// </summary>
        private System.Collections.Generic.List<TimedSlot> slots = new System.Collections.Generic.List<TimedSlot>();
        public bool IsOpen
        {
            get
            {
                return Network.IsOpen;
            }
        }
 
        /// <summary>
        /// Only a Count message with a non-zero slot count makes this true; Open on its own does
        /// not.
        /// </summary>
        public bool Connected
        {
            get
            {
                return pluginSlots > 0;
            }
        }
 
        /// <summary>
        /// Creates every slot up front and routes the node's errors to main's monitor and its
        /// received messages to HandleMessage. The network is not opened until Open is called.
        /// </summary>
        public XPlane(Main main)
        {
            this.main = main;
 
            for (int i = 0; i < MAX_SLOTS; i++)
            {
                slots.Add(new TimedSlot());
            }
 
            Network = new LocalNode();
            Network.nodeError = new LocalNode.NodeErrorNotify(main.MonitorEvent);
            Network.receiveNotify = new LocalNode.ReceiveNotify(HandleMessage);
        }
 
        /// <summary>
        /// The finalizer closes main's sim object, not this class's network.
        /// </summary>
        ~XPlane()
        {
            main.sim.Close();
        }
 
        public void Open()
        {
            int port = LOCAL_PORT;
            // Tries each port from 7470 through 7570 inclusive, stopping at the first one that
            // opens. Example: if 7470 and 7471 are busy, it stops at 7472.
            for (; (!Network.Open(port) && port < 7570); port++) { }
 
            IPAddress address;
            // The plugin address comes from settings and defaults to loopback. A valid address
            // gets a Connect message with type 0; Connected stays false until a Count message
            // arrives.
            string addressText = Settings.ReadString("XPlanePluginAddress", "127.0.0.1");
            if (IPAddress.TryParse(addressText, out address))
            {
                pluginEndPoint = new IPEndPoint(address, PLUGIN_PORT);
 
                System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                writer.Write(((System.Int16) (21000)));
                writer.Write(((System.Byte) (0)));
                Network.Send(pluginEndPoint);
            }
            else
            {
                // With an invalid address, pluginEndPoint is left unset and no Connect is sent.
                main.MonitorEvent("Invalid X-Plane address '" + addressText + "' in File|Settings. Should be in the format 'x.x.x.x', where x is 0-255.");
            }
        }
 
        /// <summary>
        /// Marks every slot free without firing removeNotify, and sends Disconnect (type 1) only
        /// while the node is open. It then zeroes pluginSlots, so the next Count counts as a fresh
        /// connection and fires connectedNotify again.
        /// </summary>
        public void Close()
        {
            foreach (TimedSlot slot in slots)
            {
                slot.inUse = false;
            }
 
            if (Network.IsOpen)
            {
                System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                writer.Write(((System.Int16) (21000)));
                writer.Write(((System.Byte) (1)));
                Network.Send(pluginEndPoint);
                Network.Close();
            }
            pluginVersion = 0;
            pluginSlots = 0;
        }
 
        /// <summary>
        /// While connected, sends a Ping (type 2) each time ElapsedTime passes nextPing, then
        /// schedules the next one two seconds later.
        /// </summary>
        public void Tick()
        {
            if (Connected && (main.ElapsedTime > nextPing))
            {
                System.IO.BinaryWriter writer = Network.PrepareMessage(default(LocalNode.NodeId), false);
                writer.Write(((System.Int16) (21000)));
                writer.Write(((System.Byte) (2)));
                Network.Send(pluginEndPoint);
                nextPing = main.ElapsedTime + 2.0;
            }
 
            // If slot 0 has had no Update for over a second, its last position is delivered again
            // and the deadline moves one second on. This way positionUpdateNotify keeps hearing
            // about slot 0 once a second.
            if (Connected && (main.ElapsedTime > slots[0].timeout))
            {
                if (positionUpdateNotify != null)
                {
                    positionUpdateNotify.Invoke(SlotToId(0), slots[0].time, ref slots[0].position);
                }
                slots[0].timeout = main.ElapsedTime + 1.0;
            }
 
            // This runs on every call, whether connected or not.
            Network.Tick();
        }
 
        /// <summary>
        /// Packs the last four decimal digits into four nibbles, lowest digit in the lowest nibble.
        /// Example: 1234 gives 0x1234, and 12345 gives 0x2345 because the ten-thousands digit is
        /// dropped.
        /// </summary>
        private static int ToBcd(int value)
        {
            return 0 + (value % 10) + ((value / 10 % 10) << 4) + ((value / 100 % 10) << 8) + ((value / 1000 % 10) << 12);
        }
 
        /// <summary>
        /// Unpacks four BCD nibbles and adds 10000 to restore the leading 1 that ToBcd dropped.
        /// Example: 0x2345 gives 12345.
        /// </summary>
        private static uint FromBcdFrequency(uint value)
        {
            return 10000u + (value & 15u) + ((value >> 4) & 15u) * 10u + ((value >> 8) & 15u) * 100u + ((value >> 12) & 15u) * 1000u;
        }
 
        /// <summary>
        /// Uses the same digit packing as ToBcd but shifted into the upper 16 bits. Example: 345
        /// gives 0x03450000.
        /// </summary>
        private static int ToBcdUpper(int value)
        {
            return 0 + ((value % 10) << 16) + ((value / 10 % 10) << 20) + ((value / 100 % 10) << 24) + ((value / 1000 % 10) << 28);
        }
 
        /// <summary>
        /// Reads the four nibbles in bits 16 to 31 back as a decimal, the inverse of ToBcdUpper.
        /// Example: 0x03450000 gives 345.
        /// </summary>
        private static uint FromBcdUpper(uint value)
        {
            return 0u + ((value >> 16) & 15u) + ((value >> 20) & 15u) * 10u + ((value >> 24) & 15u) * 100u + ((value >> 28) & 15u) * 1000u;
        }
 
        /// <summary>
        /// Packs the transponder code the same way as ToBcd. Example: 7000 gives 0x7000.
        /// </summary>
        private static int ToSquawkBcd(int value)
        {
            return 0 + (value % 10) + ((value / 10 % 10) << 4) + ((value / 100 % 10) << 8) + ((value / 1000 % 10) << 12);
        }
 
        /// <summary>
        /// Converts plain four-nibble BCD to decimal with no offset, as used for the transponder.
        /// Example: 0x7000 gives 7000.
        /// </summary>
        private static uint FromBcd(uint value)
        {
            return 0u + (value & 15u) + ((value >> 4) & 15u) * 10u + ((value >> 8) & 15u) * 100u + ((value >> 12) & 15u) * 1000u;
        }
    }
 
 
    namespace Properties {
        /// <summary>
        /// An application settings class that exposes one shared instance.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
        internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
 
            /// <summary>
            /// SettingsBase.Synchronized wraps the single instance so it can be used from several
            /// threads, and Default always returns that same instance.
            /// </summary>
            private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
 
            public Settings() {
            }
 
            public static Settings Default {
                get {
                    return defaultInstance;
                }
            }
        }
    }
}
