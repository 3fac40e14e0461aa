namespace JoinFS
{
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    public class JFx
    {
        #region Constants

        private const int MaxNameLength = 40;              // Max length of the aircraft name
        private const int MaxModelLength = 256;            // Max length of the model name
        private const int MaxPlanes = 20;                  // Max # planes we'll support

        private const short PortForClient = 7470;			// Local UDP port
        private const short PortForPluginUdp = 7472;		// Plugin UDP port

        #endregion

        #region Private Properties

        private MainForm mainLoop;							// Main UI
        private short serverVersion;						// Version # of the plugin we're connected to
        private int numberOfPlanes;							// Number of planes handled by the plugin
        private IPEndPoint connectionEndPoint;				// Address of the plugin
        private double nextKeepAliveIn;						// Time that we will next send a keep alive packet
        private readonly List<Plane> planes = new List<Plane>();

        #endregion

        #region Public Properties

        public UdpInterface udp;

        public ModelUpdateNotify modelUpdateNotify;			// Callback function for model info
        public PositionUpdateNotify positionUpdateNotify;	// Callback function for new plane position
        public PlaneStateNotify planeStateNotify;			// Callback function for new plane controls state
        public AircraftStateNotify aircraftStateNotify;		// Callback function for new plane radio state
        public ConnectedNotify connectedNotify;				// Callback function for connection to the plugin
        public RemoveNotify removeNotify;					// Callback function for removing a plane from the simulation

        public bool IsRunning => udp.IsRunning;			// True if the UDP socket has been opened
        public bool IsConnected => numberOfPlanes > 0;		// True if we're connected to the plugin

        #endregion

        #region Public Delegates

        // Called when the plugin reports the model of a plane.

        public delegate void ModelUpdateNotify(uint id, bool isLong, bool isGhost, string name, string model);

        // Called when the plugin reports the position of a plane.

        public delegate void PositionUpdateNotify(uint id, double time, ref Sim.Position position, Sim.PositionExtra extra);

        // Called when the plugin reports the controls state of a plane.

        public delegate void PlaneStateNotify(uint id, ref Sim.Controls state, Sim.ControlsExtra extra);

        // Called when the plugin reports the radio state of a plane.

        public delegate void AircraftStateNotify(uint id, ref Sim.Avionics state, Sim.AvionicsExtra extra);

        // Called when the plugin has connected.

        public delegate void ConnectedNotify(short serverVersion);

        // Called when a plane is removed.

        public delegate void RemoveNotify(uint id);

        #endregion

        #region Constructor & Destructor

        public JFx(MainForm mainLoop)
        {
            this.mainLoop = mainLoop;

            for (var i = 0; i < MaxPlanes; i++)
                planes.Add(new Plane());

            udp = new UdpInterface();
            udp.nodeError = mainLoop.ShowError;
            udp.receiveNotify = CompleteUdpRead;
        }

        ~JFx()
        {
            Close();
        }

        #endregion

        #region Public Methods

        public void Open()
        {
            udp.Open(PortForClient);

            var address = Settings.ReadString("XPlanePluginAddress", "127.0.0.1");
            if (IPAddress.TryParse(address, out var test))
            {
                connectionEndPoint = new IPEndPoint(test, PortForPluginUdp);

                // Tell the plugin that we're here
                var bw = udp.GetBufferWriter(0, false);
                bw.Write((short)10021);
                bw.Write((byte)MessageType.Hello);
                udp.Send(connectionEndPoint);
                return;
            }

            mainLoop.ShowError("Invalid X-Plane address '" + address + "' in File|Settings. Should be in the format 'x.x.x.x', where x is 0-255.");
        }

        public void Close()
        {
            // Remove the other planes
            for (var i = 1; i < planes.Count; i++)
            {
                if (planes[i].IsActive)
                {
                    planes[i].IsActive = false;
                    removeNotify?.Invoke(PlaneIdFromX(i));
                }
            }

            // Tell the plugin that we're going away
            if (udp.IsRunning)
            {
                var bw = udp.GetBufferWriter(0, false);
                bw.Write((short)10021);
                bw.Write((byte)MessageType.Disconnect);
                udp.Send(connectionEndPoint);

                udp.Close();
            }

            serverVersion = 0;
            numberOfPlanes = 0;
        }

        // Do tasks that need to be done regularly (keep-alives, position resends, etc.)
        // Called often.

        public void DoFrame()
        {
            // First, send a keep-alive packet back to X-Plane, if it's been a while
            if (IsConnected && mainLoop.deltaTimer > nextKeepAliveIn)
            {
                var bw = udp.GetBufferWriter(0, false);
                bw.Write((short)10021);
                bw.Write((byte)MessageType.KeepAlive);
                udp.Send(connectionEndPoint);

                nextKeepAliveIn = mainLoop.deltaTimer + 2.0;
            }

            // Resend the position of the first plane when it is due
            if (IsConnected && mainLoop.deltaTimer > planes[0].NextPositionIn)
            {
                positionUpdateNotify?.Invoke(PlaneIdFromX(0), planes[0].Time, ref planes[0].Position, planes[0].Extra);
                planes[0].NextPositionIn = mainLoop.deltaTimer + 1.0;
            }

            // Read UDP packets coming in
            udp.DoFrame();
        }

        #endregion

        #region Private Methods

        // Decimal to BCD, four digits
        private static int ToBcd(int x)
        {
            var result = 0;
            result += x % 10;
            result += x / 10 % 10 << 4;
            result += x / 100 % 10 << 8;
            result += x / 1000 % 10 << 12;
            return result;
        }

        // Four BCD digits to decimal with a leading one
        private static uint FromComBcd(uint x)
        {
            var result = 10000u;
            result += x & 15u;
            result += (x >> 4 & 15u) * 10u;
            result += (x >> 8 & 15u) * 100u;
            result += (x >> 12 & 15u) * 1000u;
            return result;
        }

        // Decimal to BCD, four digits starting at bit 8
        private static int ToAdfBcd(int x)
        {
            var result = 0;
            result += x % 10 << 8;
            result += x / 10 % 10 << 12;
            result += x / 100 % 10 << 16;
            result += x / 1000 % 10 << 20;
            return result;
        }

        // Five BCD digits starting at bit 8 to decimal
        private static uint FromAdfBcd(uint x)
        {
            var result = 0u;
            result += x >> 8 & 15u;
            result += (x >> 12 & 15u) * 10u;
            result += (x >> 16 & 15u) * 100u;
            result += (x >> 20 & 15u) * 1000u;
            result += (x >> 24 & 15u) * 10000u;
            return result;
        }

        // Decimal to BCD, four digits
        private static int ToTransponderBcd(int x)
        {
            var result = 0;
            result += x % 10;
            result += x / 10 % 10 << 4;
            result += x / 100 % 10 << 8;
            result += x / 1000 % 10 << 12;
            return result;
        }

        // Four BCD digits to decimal
        private static uint FromBcd(uint x)
        {
            var result = 0u;
            result += x & 15u;
            result += (x >> 4 & 15u) * 10u;
            result += (x >> 8 & 15u) * 100u;
            result += (x >> 12 & 15u) * 1000u;
            return result;
        }

        // Callback that is called by UDP when a packet has been fully received

        private void CompleteUdpRead(IPEndPoint endPoint, ushort bytesRead, BinaryReader receivedData)
        {
            try
            {
                var size = receivedData.ReadInt16();

                // Ignore packets from older plugins
                if (size >= 10014)
                {
                    // ... next is the message type
                    var msgType = (MessageType)receivedData.ReadByte();

                    switch (msgType)
                    {
                        case MessageType.Status:
                        {
                            serverVersion = receivedData.ReadInt16();
                            var wasDisconnected = !IsConnected;
                            numberOfPlanes = receivedData.ReadByte();

                            for (var i = numberOfPlanes; i < planes.Count; i++)
                            {
                                if (planes[i].IsActive)
                                {
                                    planes[i].IsActive = false;
                                    removeNotify?.Invoke(PlaneIdFromX(i));
                                }
                            }

                            if (wasDisconnected && IsConnected)
                            {
                                connectedNotify?.Invoke(serverVersion);
                                nextKeepAliveIn = 0.0;
                                planes[0].NextPositionIn = double.MaxValue;
                            }
                            break;
                        }
                        case MessageType.Model:
                        {
                            // This is information about a model
                            if (IsConnected)
                            {
                                var whichPlane = receivedData.ReadByte();
                                receivedData.ReadByte();
                                var isLong = receivedData.ReadByte() != 0;
                                var isGhost = receivedData.ReadByte() != 0;
                                var chars = receivedData.ReadChars(MaxNameLength);

                                var index = 0;
                                for (; index < MaxNameLength && chars[index] != 0; index++)
                                { }

                                var name = new string(chars, 0, index);

                                chars = receivedData.ReadChars(MaxModelLength);

                                index = 0;
                                for (; index < MaxModelLength && chars[index] != 0; index++)
                                { }

                                var model = new string(chars, 0, index);

                                var candidate = mainLoop.substitution.models.Find(m => m.pluginName.Equals(model));
                                if (candidate != null)
                                    model = candidate.title;

                                modelUpdateNotify?.Invoke(PlaneIdFromX(whichPlane), isLong, isGhost, name, model);
                            }
                            break;
                        }
                        case MessageType.Position:
                        {
                            // This is position information
                            if (IsConnected)
                            {
                                var remotePlane = receivedData.ReadByte();
                                if (remotePlane < numberOfPlanes && remotePlane < planes.Count)
                                {
                                    planes[remotePlane].Time = receivedData.ReadDouble();

                                    var position = planes[remotePlane].Position;
                                    var extra = planes[remotePlane].Extra;
                                    Sim.Read(size, receivedData, ref position, extra);

                                    // Convert these all to radians
                                    position.latitude = position.latitude * 0.017453292519943295;
                                    position.longitude = position.longitude * 0.017453292519943295;
                                    position.pitch = position.pitch * -0.017453292f;
                                    position.bank = position.bank * -0.017453292f;
                                    position.heading = position.heading * 0.017453292f;

                                    // Velocity in the Z axis is flipped
                                    position.velocityZ = -position.velocityZ;

                                    position.angularVelocityX = position.angularVelocityX * -0.017453292f;
                                    position.angularVelocityY = position.angularVelocityY * 0.017453292f;
                                    position.angularVelocityZ = position.angularVelocityZ * -0.017453292f;

                                    // Acceleration in the Z axis is flipped
                                    position.accelerationZ = -position.accelerationZ;

                                    planes[remotePlane].Position = position;
                                    positionUpdateNotify?.Invoke(PlaneIdFromX(remotePlane), planes[remotePlane].Time, ref position, extra);
                                    planes[remotePlane].NextPositionIn = mainLoop.deltaTimer + 1.0;
                                }
                            }
                            break;
                        }
                        case MessageType.Controls:
                        {
                            if (IsConnected)
                            {
                                // Read the plane number
                                var whichPlane = receivedData.ReadByte();
                                var state = default(Sim.Controls);
                                var extra = new Sim.ControlsExtra();
                                Sim.Read(size, receivedData, ref state, extra);
                                planeStateNotify?.Invoke(PlaneIdFromX(whichPlane), ref state, extra);
                            }
                            break;
                        }
                        case MessageType.Avionics:
                        {
                            if (IsConnected)
                            {
                                // Read the plane number
                                var whichPlane = receivedData.ReadByte();
                                var state = default(Sim.Avionics);
                                var extra = new Sim.AvionicsExtra();
                                Sim.Read(size, receivedData, ref state, extra);

                                state.transponder = ToTransponderBcd(state.transponder);
                                state.com1 = ToBcd(state.com1);
                                state.com1Standby = ToBcd(state.com1Standby);
                                state.com2 = ToBcd(state.com2);
                                state.com2Standby = ToBcd(state.com2Standby);
                                state.adf1 = ToAdfBcd(state.adf1);
                                state.adf2 = ToAdfBcd(state.adf2);
                                state.nav1 = ToBcd(state.nav1);
                                state.nav1Standby = ToBcd(state.nav1Standby);
                                state.nav2 = ToBcd(state.nav2);
                                state.nav2Standby = ToBcd(state.nav2Standby);

                                aircraftStateNotify?.Invoke(PlaneIdFromX(whichPlane), ref state, extra);
                            }
                            break;
                        }
                        case MessageType.Version:
                            mainLoop.ShowMessage("Please reinstall the X-Plane plugin from File|Settings");
                            mainLoop.xplane.Close();
                            break;
                    }
                }
            }
            catch (Sim.ReadException ex)
            {
                mainLoop.ShowError(ex.Message);
            }
        }

        private int FindPlaneForClientMessage(uint id)
        {
            return id >= 1000 && id < 1020 ? (int)id - 1000 : -1;
        }

        private uint PlaneIdFromX(int index)
        {
            return index >= 0 && index < MaxPlanes ? (uint)(1000 + index) : uint.MaxValue;
        }

        #endregion

        #region Public Methods

        // Reserves a free plane. Returns an ID number to use to update this plane in the future.

        public uint PlaneModelLoad(float range)
        {
            if (IsConnected)
            {
                for (var slot = 1; slot < planes.Count && slot < numberOfPlanes; slot++)
                {
                    var candidate = planes[slot];
                    if (!candidate.IsActive)
                    {
                        candidate.Range = range;
                        candidate.IsActive = true;
                        return PlaneIdFromX(slot);
                    }
                }
            }

            return uint.MaxValue;
        }

        public void PlaneModelRemove(uint id)
        {
            var whichPlane = FindPlaneForClientMessage(id);
            if (whichPlane >= 0 && planes[whichPlane].IsActive)
            {
                planes[whichPlane].IsActive = false;
                removeNotify?.Invoke(id);
            }
        }

        // Send the model of a plane to the plugin.

        public void PlaneModelData(uint id, bool isLong, string name, string model)
        {
            if (IsRunning)
            {
                var whichPlane = FindPlaneForClientMessage(id);
                if (whichPlane >= 0)
                {
                    var bw = udp.GetBufferWriter(0, false);
                    bw.Write((short)10021);
                    bw.Write((byte)MessageType.Model);
                    bw.Write((byte)whichPlane);
                    bw.Write((byte)planes.Count);
                    bw.Write((byte)(isLong ? 1 : 0));
                    bw.Write((byte)1);

                    bw.Write(name.ToCharArray(), 0, name.Length < MaxNameLength ? name.Length : MaxNameLength);
                    for (var i = name.Length; i < MaxNameLength; i++)
                        bw.Write('\0');

                    var modelName = "";
                    var candidate = mainLoop.substitution.models.Find(m => m.title.Equals(model));
                    if (candidate != null)
                        modelName = candidate.pluginPath;

                    bw.Write(modelName.ToCharArray(), 0, modelName.Length < MaxModelLength ? modelName.Length : MaxModelLength);
                    for (var i = modelName.Length; i < MaxModelLength; i++)
                        bw.Write('\0');

                    udp.Send(connectionEndPoint);
                }
            }
        }

        // Send a full position update to the plugin.

        public void PlaneModelData(uint id, float range, double time, ref Sim.Position position, Sim.PositionExtra extra)
        {
            if (IsRunning)
            {
                var whichPlane = FindPlaneForClientMessage(id);
                if (whichPlane >= 0)
                {
                    planes[whichPlane].Range = range;

                    // Convert angles to degrees
                    var positionOut = position;
                    positionOut.latitude = positionOut.latitude * 57.29577951308232;
                    positionOut.longitude = positionOut.longitude * 57.29577951308232;
                    positionOut.pitch = positionOut.pitch * -57.29578f;
                    positionOut.bank = positionOut.bank * -57.29578f;
                    positionOut.heading = positionOut.heading * 57.29578f;

                    // Velocity in the Z axis is flipped
                    positionOut.velocityZ = -position.velocityZ;

                    positionOut.angularVelocityX = -position.angularVelocityX * 57.29578f;
                    positionOut.angularVelocityY = position.angularVelocityY * 57.29578f;
                    positionOut.angularVelocityZ = -position.angularVelocityZ * 57.29578f;

                    // Acceleration in the Z axis is flipped
                    positionOut.accelerationZ = -position.accelerationZ;

                    var bw = udp.GetBufferWriter(0, false);
                    bw.Write((short)10021);
                    bw.Write((byte)MessageType.Position);
                    bw.Write((byte)whichPlane);
                    bw.Write(time);

                    Sim.Write(bw, ref positionOut, extra);
                    udp.Send(connectionEndPoint);
                }
            }
        }

        // Send a location to the plugin.

        public void PlaneModelData(uint id, ref Sim.Location location)
        {
            if (IsRunning)
            {
                var whichPlane = FindPlaneForClientMessage(id);
                if (whichPlane >= 0)
                {
                    // Convert angles to degrees
                    var locationOut = location;
                    locationOut.latitude = locationOut.latitude * 57.29577951308232;
                    locationOut.longitude = locationOut.longitude * 57.29577951308232;
                    locationOut.pitch = locationOut.pitch * -57.29578f;
                    locationOut.bank = locationOut.bank * -57.29578f;
                    locationOut.heading = locationOut.heading * 57.29578f;

                    var bw = udp.GetBufferWriter(0, false);
                    bw.Write((short)10021);
                    bw.Write((byte)MessageType.Location);
                    bw.Write((byte)whichPlane);
                    bw.Write(locationOut.latitude);
                    bw.Write(locationOut.longitude);
                    bw.Write(locationOut.altitude);
                    bw.Write(locationOut.pitch);
                    bw.Write(locationOut.bank);
                    bw.Write(locationOut.heading);
                    udp.Send(connectionEndPoint);
                }
            }
        }

        // Send velocities to the plugin.

        public void PlaneModelData(uint id, ref Sim.Velocity velocity)
        {
            if (IsRunning)
            {
                var whichPlane = FindPlaneForClientMessage(id);
                if (whichPlane >= 0)
                {
                    var velocityOut = velocity;

                    // Velocity in the Z axis is flipped
                    velocityOut.velocityZ = -velocity.velocityZ;

                    velocityOut.angularVelocityX = -velocity.angularVelocityX * 57.29578f;
                    velocityOut.angularVelocityY = velocity.angularVelocityY * 57.29578f;
                    velocityOut.angularVelocityZ = -velocity.angularVelocityZ * 57.29578f;

                    // Acceleration in the Z axis is flipped
                    velocityOut.accelerationZ = -velocity.accelerationZ;

                    var bw = udp.GetBufferWriter(0, false);
                    bw.Write((short)10021);
                    bw.Write((byte)MessageType.Velocity);
                    bw.Write((byte)whichPlane);
                    bw.Write(velocityOut.velocityX);
                    bw.Write(velocityOut.velocityY);
                    bw.Write(velocityOut.velocityZ);
                    bw.Write(velocityOut.angularVelocityX);
                    bw.Write(velocityOut.angularVelocityY);
                    bw.Write(velocityOut.angularVelocityZ);
                    bw.Write(velocityOut.accelerationX);
                    bw.Write(velocityOut.accelerationY);
                    bw.Write(velocityOut.accelerationZ);
                    udp.Send(connectionEndPoint);
                }
            }
        }

        // Send a simulator event to the plugin.

        public void SendEvent(uint id, Sim.Event eventId, uint data)
        {
            if (IsRunning)
            {
                mainLoop.MonitorEvent($"SimEvent: ID={id}, Event={Sim.EventName(eventId)}, Data={data}");
                switch (eventId)
                {
                    // Transponder code in BCD
                    case Sim.Event.TransponderSet:
                        data = FromBcd(data);
                        break;

                    // Radio frequencies in BCD
                    case Sim.Event.Com1Set:
                    case Sim.Event.Com1StandbySet:
                    case Sim.Event.Com2Set:
                    case Sim.Event.Com2StandbySet:
                    case Sim.Event.Nav1Set:
                    case Sim.Event.Nav1StandbySet:
                    case Sim.Event.Nav2Set:
                    case Sim.Event.Nav2StandbySet:
                        data = FromComBcd(data);
                        break;

                    // ADF frequencies in BCD
                    case Sim.Event.Adf1Set:
                    case Sim.Event.Adf2Set:
                        data = FromAdfBcd(data);
                        break;
                }

                var whichPlane = FindPlaneForClientMessage(id);
                if (whichPlane >= 0)
                {
                    var bw = udp.GetBufferWriter(0, false);
                    bw.Write((short)10021);
                    bw.Write((byte)MessageType.Event);
                    bw.Write((byte)whichPlane);
                    bw.Write((short)eventId);
                    bw.Write(data);
                    udp.Send(connectionEndPoint);
                }
            }
        }

        #endregion

        #region Private Types

        private class Plane
        {
            public double Time;
            public float Range;
            public bool IsActive;
            public double NextPositionIn = double.MaxValue;
            public Sim.Position Position = default(Sim.Position);
            public Sim.PositionExtra Extra = new Sim.PositionExtra();
        }

        private enum MessageType
        {
            Hello,
            Disconnect,
            KeepAlive,
            Status,
            Model,
            Position,
            Location,
            Velocity,
            Controls,
            Avionics,
            Event,
            Version,
        }

        #endregion
    }
}

namespace JoinFS.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        #region Public Properties

        public static Settings Default => defaultInstance;

        #endregion

        #region Private Properties

        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        #endregion
    }
}
