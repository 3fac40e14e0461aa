/*
 * Bridges this program and an X-Plane plugin over UDP, mapping up to 20 plugin slots to ids 1000
 * to 1019. Open binds the local port and sends Connect to the configured plugin address. The
 * plugin's Connected reply sets the slot count, and Connected stays true while that count is above
 * zero. HandleConnection is the socket's receive callback: it decodes each packet, converts units
 * and raises the matching notify delegate, while the public SetModel, UpdatePosition and
 * SendSimEvent methods encode outgoing packets the other way. PeriodicEvents must be called
 * regularly to send keep-alives and replay slot 0's last position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace JoinFS
{
  public class Slave
  {
  /// <summary>
  /// Each value is the byte written right after the 10022 header short, so both sides must agree on
  /// these numbers. Connect, Disconnect, KeepAlive, PlaneSituation, PlaneVelocity and SimEvent are
  /// only sent here. Connected, ModelChange, PlanePosition, PlaneState, AircraftState, the engine
  /// states and IncompatiblePlugin are only handled on receipt.
  /// </summary>
  enum PacketType
  {
    Connect					= 0,
    Disconnect				= 1,
    KeepAlive				= 2,
    Connected				= 3,
    ModelChange				= 4,
    PlanePosition			= 5,
    PlaneSituation			= 6,
    PlaneVelocity			= 7,
    PlaneState				= 8,
    AircraftState			= 9,
    PistonEngineState		= 10,
    TurbineEngineState		= 11,
    SimEvent				= 12,
    IncompatiblePlugin		= 13,
  }

    /// <summary>
    /// Fixed widths, in chars, of the file name and title fields in ModelChange packets, both read
    /// and written. Shorter names are padded with NULs.
    /// </summary>
    private const int MAX_LEN_FILENAME   = 40;
    private const int MAX_LEN_TITLE_NAME = 256;
    /// <summary>
    /// Number of slot entries created in the constructor; it also bounds the slot-to-id mapping in
    /// both GetId overloads.
    /// </summary>
    private const int MAX_SLAVES         = 20;

    /// <summary>
    /// portMaster is the local port opened in Open; slavePort is the port on the plugin's address
    /// that every packet is sent to.
    /// </summary>
    private const short portMaster = 7470;
    private const short slavePort = 7472;

    private MainForm mainForm;
    private short xplaneVersion;
    /// <summary>
    /// Slot count last reported by the plugin in a Connected packet. Connected is true while it is
    /// above zero, and CreateModel only hands out slots below it.
    /// </summary>
    private int slaveCount;
    public Node udpSocket;
    private IPEndPoint xplaneSocket;

    public ModelUpdateNotify modelUpdateNotify;
    public PositionUpdateNotify positionUpdateNotify;
    public PlaneStateNotify planeStateNotify;
    public AircraftStateNotify aircraftStateNotify;
    public PistonEngineStateNotify pistonEngineStateNotify;
    public TurbineEngineStateNotify turbineEngineStateNotify;
    public ConnectedNotify connectedNotify;
    public RemoveNotify removeNotify;

    /// <summary>
    /// mainForm.Time at which the next KeepAlive is due. It is set to 0 on connecting so the first
    /// keep-alive goes out on the next PeriodicEvents call.
    /// </summary>
    private double pongTime;

    public bool Opened
    {
      get { return udpSocket.Opened; }
    }

    public bool Connected
    {
      get { return slaveCount > 0; }
    }

    /// <summary>
    /// Always holds MAX_SLAVES entries; the list index is the slot number sent on the wire.
    /// </summary>
    private List<SlaveState> slaveState = new List<SlaveState>();

    public Slave(MainForm mainForm)
    {
      this.mainForm = mainForm;

      for (int i = 0; i < MAX_SLAVES; ++i)
      {
        slaveState.Add(new SlaveState());
      }

      udpSocket = new Node();
      udpSocket.nodeError = new Node.ErrorNotify(mainForm.DisplayError);
      // Every datagram the socket receives is passed to HandleConnection.
      udpSocket.receiveNotify = new Node.ReceiveNotify(HandleConnection);
    }

    /// <summary>
    /// Finalizer runs Close, so occupied slots get removeNotify and a Disconnect is sent if the
    /// socket is still open.
    /// </summary>
    ~Slave()
    {
      Close();
    }

    public void Open()
    {
        // The socket is opened before the address is checked, so it stays open even when the
        // address setting is invalid.
        udpSocket.Open(portMaster);

        IPAddress xplane;
        string ip = Settings.ReadString("XPlanePluginAddress", "127.0.0.1");
        if (IPAddress.TryParse(ip, out xplane))
        {
            xplaneSocket = new IPEndPoint(xplane, slavePort);

            // Sends Connect; Connected only becomes true once the plugin answers with a Connected
            // packet that reports a nonzero slot count.
            BinaryWriter bw = udpSocket.BeginPacket(0, false);
            bw.Write((short)10022);
            bw.Write((byte)PacketType.Connect);
            udpSocket.Send(xplaneSocket);
        }
        else
        {
            mainForm.DisplayError("Invalid X-Plane address '" + ip + "' in File|Settings. Should be in the format 'x.x.x.x', where x is 0-255.");
        }
    }

    public void Close()
    {
        // Starts at 1, so slot 0 is neither cleared nor reported to removeNotify here.
        for (int i = 1; i < slaveState.Count; ++i)
        {
            if (slaveState[i].occupied)
            {
                slaveState[i].occupied = false;

                if (removeNotify != null)
                {
                    removeNotify(GetId(i));
                }
            }
        }

        // Disconnect needs xplaneSocket, which Open sets only after a valid address was parsed.
        if (udpSocket.Opened)
        {
            BinaryWriter bw = udpSocket.BeginPacket(0, false);

            bw.Write((short)10022);
            bw.Write((byte)PacketType.Disconnect);

            udpSocket.Send(xplaneSocket);

            udpSocket.Close();
        }

        xplaneVersion = 0;
        slaveCount    = 0;
    }

    public void PeriodicEvents()
    {
        // Sends a keep-alive every 2 units of mainForm.Time. For example, with pongTime 10 the
        // packet is sent once Time passes 10, and the next is due after 12.
        if (Connected && mainForm.Time > pongTime)
        {
          BinaryWriter bw1 = udpSocket.BeginPacket(0, false);

          bw1.Write((short)10022);
          bw1.Write((byte)PacketType.KeepAlive);

          udpSocket.Send(xplaneSocket);

          pongTime = mainForm.Time + 2;
        }

        // If no PlanePosition for slot 0 has arrived within 1 unit, the stored position is
        // replayed to positionUpdateNotify once per unit. It passes a ref to the stored field, so
        // the callback can change it. timePositionUpdate starts at double.MaxValue, so nothing is
        // replayed before the first position arrives.
        if (Connected && mainForm.Time > slaveState[0].timePositionUpdate)
        {
          if (positionUpdateNotify != null)
          {
            positionUpdateNotify(GetId(0), slaveState[0].slaveTime, ref slaveState[0].position);
          }

          slaveState[0].timePositionUpdate = mainForm.Time + 1;
        }

        udpSocket.PeriodicEvents();
    }

    /// <summary>
    /// Packs the four low decimal digits into hex nibbles. For example, 12245 gives 0x2245, and the
    /// ten-thousands digit is dropped.
    /// </summary>
    private static int ToComBCD(int x)
    {
      int o = 0;

      o += x % 10;
      o += x / 10 % 10 << 4;
      o += x / 100 % 10 << 8;
      o += x / 1000 % 10 << 12;

      return o;
    }

    /// <summary>
    /// Reverses ToComBCD and adds the 10000 that packing dropped. For example, 0x2245 gives 2245 +
    /// 10000 = 12245.
    /// </summary>
    private static UInt32 FromComBCD(UInt32 x)
    {
      UInt32 o = 10000;

      o += (x >>  0 & 0xf) *    1;
      o += (x >>  4 & 0xf) *   10;
      o += (x >>  8 & 0xf) *  100; 
      o += (x >> 12 & 0xf) * 1000;

      return o;
    }

    /// <summary>
    /// Like ToComBCD, but the four digits start at bit 8. For example, 1234 gives 0x123400.
    /// </summary>
    private static int ToAdfBCD(int x)
    {
      int o = 0;

      o += x % 10 << 8;
      o += x / 10 % 10 << 12;
      o += x / 100 % 10 << 16;
      o += x / 1000 % 10 << 20;

      return o;
    }

    /// <summary>
    /// Reads five decimal nibbles starting at bit 8. For example, 0x123400 gives 1234, and
    /// 0x01123400 gives 11234.
    /// </summary>
    private static UInt32 FromAdfBCD(UInt32 x)
    {
      UInt32 o = 0;

      o += (x >>  8 & 0xf) *     1;
      o += (x >> 12 & 0xf) *    10;
      o += (x >> 16 & 0xf) *   100; 
      o += (x >> 20 & 0xf) *  1000;
      o += (x >> 24 & 0xf) * 10000;

      return o;
    }

    /// <summary>
    /// Same packing as ToComBCD, used for the transponder code. For example, 7000 gives 0x7000.
    /// </summary>
    private static int ToBCD(int x)
    {
      int o = 0;

      o += x % 10;
      o += x / 10 % 10 << 4;
      o += x / 100 % 10 << 8;
      o += x / 1000 % 10 << 12;

      return o;
    }


    /// <summary>
    /// Plain four-digit unpacking with no offset. For example, 0x7000 gives 7000.
    /// </summary>
    private static UInt32 FromBCD(UInt32 x)
    {
      UInt32 o = 0;

      o += (x >>  0 & 0xf) *    1;
      o += (x >>  4 & 0xf) *   10;
      o += (x >>  8 & 0xf) *  100; 
      o += (x >> 12 & 0xf) * 1000;

      return o;
    }

    private void HandleConnection(IPEndPoint remote, ushort size, BinaryReader br)
    {
      try
      {
        // Every packet starts with a version short. Packets below 10014 are ignored, and the
        // version is passed on to New.Read.
        short version = br.ReadInt16();
        if (version >= 10014)
        {
          PacketType type = (PacketType)br.ReadByte();

          switch (type)
          {
            case PacketType.Connected:
            {
              // Connected packet layout: plugin version short, then the slot count byte.
              xplaneVersion = br.ReadInt16();

              bool wasDisconnected = !Connected;
              // Read before the removal loop, so every occupied slot at or above the new count is
              // cleared and reported through removeNotify. A count of 0 clears all slots, slot 0
              // included, and makes Connected false.
              slaveCount = br.ReadByte();

              // remove unwanted aircraft
              for (int i = slaveCount; i < slaveState.Count; ++i)
              {
                if (slaveState[i].occupied)
                {
                  slaveState[i].occupied = false;

                  if (removeNotify != null)
                  {
                    removeNotify(GetId(i));
                  }
                }
              }

              // Runs only on the change from disconnected to connected. The keep-alive is made due
              // at once, and slot 0's replay timer is held until its first position arrives.
              if (wasDisconnected && Connected)
              {
                if (connectedNotify != null)
                {
                  connectedNotify(xplaneVersion);
                }

                pongTime = 0;
                slaveState[0].timePositionUpdate = double.MaxValue;
              }
            }
            break;

            case PacketType.ModelChange:
            {
              if (!Connected)
                break;

              // ModelChange layout: slot id byte, one byte that is skipped, isUser, valid, then
              // the two fixed-width name fields.
              byte id           = br.ReadByte();
              br.ReadByte();
              bool isUser       = (br.ReadByte() != 0);
              bool valid        = (br.ReadByte() != 0);

              char[] fileName   = br.ReadChars(MAX_LEN_FILENAME);
              int name          = 0;
              // The name ends at the first NUL or at the full width, whichever comes first.
              while (name < MAX_LEN_FILENAME && fileName[name] != 0)
                ++name;

              string pathFile   = new string(fileName, 0, name);

              char[] titleName  = br.ReadChars(MAX_LEN_TITLE_NAME);
              int title = 0;
              while (title < MAX_LEN_TITLE_NAME && titleName[title] != 0)
                ++title;

              string pathTitle  = new string(titleName, 0, title);

              // If a known model has this X-Plane title, the callback gets that model's index in
              // place of the raw title; otherwise it gets the title text.
              PlanesForm.Model model = mainForm.planesForm.Models.Find(m => m.xplaneTitle.Equals(pathTitle));
              if (model != null)
              {
                pathTitle = model.index;
              }

              if (modelUpdateNotify != null)
              {
                // id is not range-checked here, so an id of 20 or more reaches the callback as
                // uint.MaxValue.
                modelUpdateNotify(GetId(id), isUser, valid, pathFile, pathTitle);
              }
            }
            break;

            case PacketType.PlanePosition:
            {
              if (!Connected)
                break;

              byte id = br.ReadByte();
              // Positions for slots outside the reported count are skipped without reading the
              // rest of the packet.
              if (id < slaveCount && id < slaveState.Count)
              {
                slaveState[id].slaveTime = br.ReadDouble();

                // Starts from the last stored position, so the value type is copied. That stored
                // position is updated below, and New.Read fills this copy.
                New.CameraState newCamera = slaveState[id].position;
                New.Read(version, br, ref newCamera);

                // Plugin sends degrees; they become radians here. Pitch, bank and the X and Z
                // rotation rates also flip sign, and body Z velocity and acceleration are negated.
                // The three UpdatePosition overloads apply the inverse.
                newCamera.latitude  =  newCamera.latitude  * (Math.PI/180.0);
                newCamera.longitude =  newCamera.longitude * (Math.PI/180.0);
                newCamera.pitch     =  newCamera.pitch     * (float)(-Math.PI/180.0);
                newCamera.bank      =  newCamera.bank      * (float)(-Math.PI/180.0);
                newCamera.heading   =  newCamera.heading   * (float)(Math.PI/180.0);
                newCamera.velocityBodyZ = -newCamera.velocityBodyZ;
                newCamera.rotationVelocityBodyX *= (float)(-Math.PI/180.0);
                newCamera.rotationVelocityBodyY *= (float)(Math.PI/180.0);
                newCamera.rotationVelocityBodyZ *= (float)(-Math.PI/180.0);
                newCamera.accelerationBodyZ = -newCamera.accelerationBodyZ;
                // Stored before the notify, and the callback gets a ref to the local copy, so
                // changes it makes do not reach the stored position.
                slaveState[id].position = newCamera;

                if (positionUpdateNotify != null)
                {
                  positionUpdateNotify(GetId(id), slaveState[id].slaveTime, ref newCamera);
                }

                // Pushes the slot 0 replay in PeriodicEvents 1 unit further out. Other slots set
                // this field too, but only slot 0's value is checked.
                slaveState[id].timePositionUpdate = mainForm.Time + 1;
              }
            }
            break;

            case PacketType.PlaneState:
            {
              if (!Connected)
                break;

              byte id           = br.ReadByte();

              New.PlaneState planeState = new New.PlaneState();
              New.Read(version, br, ref planeState);

              if (planeStateNotify != null)
              {
                planeStateNotify(GetId(id), ref planeState);
              }
            }
            break;

            case PacketType.AircraftState:
            {
              if (!Connected)
                break;

              byte id           = br.ReadByte();

              New.AircraftState aircraftState = new New.AircraftState();
              New.Read(version, br, ref aircraftState);

              // Radio and transponder values arrive as plain numbers and are packed to BCD before
              // the notify. SendSimEvent unpacks the same fields on the way back.
              aircraftState.transponder     = ToBCD(aircraftState.transponder);
              aircraftState.com1            = ToComBCD(aircraftState.com1);
              aircraftState.com2            = ToComBCD(aircraftState.com2);
              aircraftState.nav1            = ToComBCD(aircraftState.nav1);
              aircraftState.nav2            = ToComBCD(aircraftState.nav2);
              aircraftState.adf1            = ToAdfBCD(aircraftState.adf1);
              aircraftState.adf2            = ToAdfBCD(aircraftState.adf2);
              aircraftState.com1Standby     = ToComBCD(aircraftState.com1Standby);
              aircraftState.com2Standby     = ToComBCD(aircraftState.com2Standby);
              aircraftState.nav1Standby     = ToComBCD(aircraftState.nav1Standby);
              aircraftState.nav2Standby     = ToComBCD(aircraftState.nav2Standby);

              if (aircraftStateNotify != null)
              {
                aircraftStateNotify(GetId(id), ref aircraftState);
              }
            }
            break;

            case PacketType.PistonEngineState:
            {
              if (!Connected)
                break;

              byte id           = br.ReadByte();
              // Engine packets carry a second byte after the id that is passed through unchanged
              // to the notify.
              byte primary      = br.ReadByte();

              New.PistonEngine pistonEngine = new New.PistonEngine();
              New.Read(version, br, ref pistonEngine);

              if (pistonEngineStateNotify != null)
              {
                pistonEngineStateNotify(GetId(id), primary, ref pistonEngine);
              }
            }
            break;

            case PacketType.TurbineEngineState:
            {
              if (!Connected)
                break;

              byte id           = br.ReadByte();
              byte primary      = br.ReadByte();

              New.TurbineEngine turbineEngine = new New.TurbineEngine();
              New.Read(version, br, ref turbineEngine);

              if (turbineEngineStateNotify != null)
              {
                turbineEngineStateNotify(GetId(id), primary, ref turbineEngine);
              }
            }
            break;

            case PacketType.IncompatiblePlugin:
            {
              // Handled even when not connected.
              mainForm.DisplayMessage("Please reinstall the X-Plane plugin from File|Settings");
              mainForm.xplane.Close();
            }
            break;
          }
        }
      }
      catch (New.TerminateException xxx)
      {
        mainForm.DisplayError(xxx.Message);
      }
    }

    /// <summary>
    /// Maps a sim id 1000 to 1019 to slot 0 to 19, and anything else to -1. For example, 1005 gives
    /// 5 and 1020 gives -1.
    /// </summary>
    private int GetId(uint simId)
    {
      if (simId >= 1000 && simId < 1000 + MAX_SLAVES)
      {
        return (int)simId - 1000;
      }
      else
      {
        return -1;
      }
    }

    /// <summary>
    /// Maps slot 0 to 19 to id 1000 to 1019; any other slot gives uint.MaxValue, which callers also
    /// use as the failure value.
    /// </summary>
    private uint GetId(int id)
    {
      if (id >= 0 && id < MAX_SLAVES)
      {
        return (uint)(1000 + id);
      }
      else
      {
        return uint.MaxValue;
      }
    }

    public uint CreateModel(float height)
    {
      if (Connected)
      {
        // Starts at 1, so slot 0 is never handed out here. Returns the first free slot's id, or
        // uint.MaxValue when not connected or all slots below slaveCount are taken.
        for (int i = 1; i < slaveState.Count && i < slaveCount; ++i)
        {
          SlaveState state = slaveState[i];
          if (!state.occupied)
          {
            state.height = height;
            state.occupied = true;
            return GetId(i);
          }
        }
      }

      return uint.MaxValue;
    }

    /// <summary>
    /// Unknown ids and already free slots are ignored, so a repeated delete raises removeNotify
    /// only once.
    /// </summary>
    public void DeleteModel(uint id)
    {
      int drawNo = GetId(id);

      if (drawNo >= 0 && slaveState[drawNo].occupied)
      {
        slaveState[drawNo].occupied = false;
        
        if (removeNotify != null)
        {
          removeNotify(id);
        }
      }
    }

    /// <summary>
    /// Requires Opened rather than Connected, so a model can be sent before the plugin has replied.
    /// </summary>
    public void SetModel(uint id, bool isUser, string fileName, string titleName)
    {
      if (Opened)
      {
        int slave = GetId(id);
        if (slave >= 0)
        {
          BinaryWriter bw = udpSocket.BeginPacket(0, false);

          bw.Write((short)10022);
          bw.Write((byte)PacketType.ModelChange);
          bw.Write((byte)slave);
          // The position that ModelChange packets from the plugin leave unread carries MAX_SLAVES
          // here; the valid flag after isUser is always 1.
          bw.Write((byte)slaveState.Count);
          bw.Write((byte)(isUser ? 1 : 0));
          bw.Write((byte)1);

          // Names are written as chars and padded with NULs to the fixed width. A name longer than
          // the width is cut to the width.
          bw.Write(fileName.ToCharArray(), 0, Math.Min(fileName.Length, MAX_LEN_FILENAME));
          for (int i = fileName.Length; i < MAX_LEN_FILENAME; ++i)
          {
            bw.Write('\0');
          }

          // The plugin gets the model's szTitle, found by matching titleName against model
          // indexes. With no match, the title field is sent as 256 NULs.
          string shortTitle = "";
          var modelSetting = mainForm.planesForm.Models.Find(m => m.index.Equals(titleName));
          if (modelSetting != null)
          {
            shortTitle = modelSetting.szTitle;
          }
          bw.Write(shortTitle.ToCharArray(), 0, Math.Min(shortTitle.Length, MAX_LEN_TITLE_NAME));
          for (int i = shortTitle.Length; i < MAX_LEN_TITLE_NAME; ++i)
          {
            bw.Write('\0');
          }

          udpSocket.Send(xplaneSocket);
        }
      }
    }

    public void UpdatePosition(uint id, float height, double time, ref New.CameraState location)
    {
      if (Opened)
      {
        int slave = GetId(id);
        if (slave >= 0)
        {
          // height is only stored on the slot here.
          slaveState[slave].height = height;

          // Works on a copy so the caller's location keeps its radians and signs.
          New.CameraState newCamera = location;

          newCamera.latitude      =  newCamera.latitude  * (180.0 / Math.PI);
          newCamera.longitude     =  newCamera.longitude * (180.0 / Math.PI);
          newCamera.pitch         =  newCamera.pitch   * (float)(-180.0 / Math.PI);
          newCamera.bank          =  newCamera.bank    * (float)(-180.0 / Math.PI);
          newCamera.heading       =  newCamera.heading * (float)(180.0 / Math.PI);
          newCamera.velocityBodyZ = -location.velocityBodyZ;
          newCamera.rotationVelocityBodyX = -location.rotationVelocityBodyX * (float)(180.0 / Math.PI);
          newCamera.rotationVelocityBodyY =  location.rotationVelocityBodyY * (float)(180.0 / Math.PI);
          newCamera.rotationVelocityBodyZ = -location.rotationVelocityBodyZ * (float)(180.0 / Math.PI);
          newCamera.accelerationBodyZ = -location.accelerationBodyZ;

          BinaryWriter bw = udpSocket.BeginPacket(0, false);

          bw.Write((short)10022);
          bw.Write((byte)PacketType.PlanePosition);
          bw.Write((byte)slave);
          bw.Write(time);
          New.Write(bw, ref newCamera);

          udpSocket.Send(xplaneSocket);
        }
      }
    }

    public void UpdatePosition(uint id, ref New.CameraSituation camera)
    {
      if (Opened)
      {
        int slave = GetId(id);
        if (slave >= 0)
        {
          New.CameraSituation newCamera = camera;

          newCamera.latitude      =  newCamera.latitude  * (180.0 / Math.PI);
          newCamera.longitude     =  newCamera.longitude * (180.0 / Math.PI);
          newCamera.pitch         =  newCamera.pitch   * (float)(-180.0 / Math.PI);
          newCamera.bank          =  newCamera.bank    * (float)(-180.0 / Math.PI);
          newCamera.heading       =  newCamera.heading * (float)(180.0 / Math.PI);

          BinaryWriter bw = udpSocket.BeginPacket(0, false);

          bw.Write((short)10022);
          bw.Write((byte)PacketType.PlaneSituation);
          bw.Write((byte)slave);
          // Situation layout after the slot byte: latitude, longitude, altitude, pitch, bank,
          // heading, with angles in degrees.
          bw.Write(newCamera.latitude);
          bw.Write(newCamera.longitude);
          bw.Write(newCamera.altitude);
          bw.Write(newCamera.pitch);
          bw.Write(newCamera.bank);
          bw.Write(newCamera.heading);

          udpSocket.Send(xplaneSocket);
        }
      }
    }

    public void UpdatePosition(uint id, ref New.PlaneVelocity velocity)
    {
      if (Opened)
      {
        int slave = GetId(id);
        if (slave >= 0)
        {
          // Only the Z linear terms and the rotation rates change; X and Y linear velocity and
          // acceleration are sent as given.
          New.PlaneVelocity p = velocity;

          p.velocityBodyZ         = -velocity.velocityBodyZ;
          p.rotationVelocityBodyX = -velocity.rotationVelocityBodyX * (float)(180.0 / Math.PI);
          p.rotationVelocityBodyY =  velocity.rotationVelocityBodyY * (float)(180.0 / Math.PI);
          p.rotationVelocityBodyZ = -velocity.rotationVelocityBodyZ * (float)(180.0 / Math.PI);
          p.accelerationBodyZ     = -velocity.accelerationBodyZ;

          BinaryWriter bw = udpSocket.BeginPacket(0, false);

          bw.Write((short)10022);
          bw.Write((byte)PacketType.PlaneVelocity);
          bw.Write((byte)slave);
          bw.Write(p.velocityBodyX);
          bw.Write(p.velocityBodyY);
          bw.Write(p.velocityBodyZ);
          bw.Write(p.rotationVelocityBodyX);
          bw.Write(p.rotationVelocityBodyY);
          bw.Write(p.rotationVelocityBodyZ);
          bw.Write(p.accelerationBodyX);
          bw.Write(p.accelerationBodyY);
          bw.Write(p.accelerationBodyZ);

          udpSocket.Send(xplaneSocket);
        }
      }
    }

    public void SendSimEvent(uint id, New.SimEvent simEvent, uint data)
    {
      if (Opened)
      {
        // Logs the event before any check, so events for unknown ids are logged but not sent.
        mainForm.LogMessage("SimEvent: ID=" + id + ", Event=" + New.SimEventTranslate(simEvent) + ", Data=" + data);

        // BCD-packed radio values are turned back into plain numbers before sending. For example,
        // COM data 0x2245 is sent as 12245. All other events keep their data as given.
        switch (simEvent)
        {
          case New.SimEvent.XPNDR_SET:
            data = FromBCD(data);
            break;

          case New.SimEvent.COM_RADIO_SET:
          case New.SimEvent.COM_STBY_RADIO_SET:
          case New.SimEvent.COM2_RADIO_SET:
          case New.SimEvent.COM2_STBY_RADIO_SET:
          case New.SimEvent.NAV1_RADIO_SET:
          case New.SimEvent.NAV1_STBY_SET:
          case New.SimEvent.NAV2_RADIO_SET:
          case New.SimEvent.NAV2_STBY_SET:
            data = FromComBCD(data);
            break;

          case New.SimEvent.ADF_COMPLETE_SET:
          case New.SimEvent.ADF2_COMPLETE_SET:
            data = FromAdfBCD(data);
            break;
        }

        int slave = GetId(id);
        if (slave >= 0)
        {
          BinaryWriter bw = udpSocket.BeginPacket(0, false);

          bw.Write((short)10022);
          bw.Write((byte)PacketType.SimEvent);
          bw.Write((byte)slave);
          // SimEvent layout after the slot byte: event as a short, then the data as a uint.
          bw.Write((short)simEvent);
          bw.Write(data);

          udpSocket.Send(xplaneSocket);
        }
      }
    }

    /// <summary>
    /// Per-slot state, indexed by slot number. occupied marks slots handed out by CreateModel, and
    /// timePositionUpdate starts at double.MaxValue so PeriodicEvents does not replay a position
    /// before one has arrived.
    /// </summary>
    class SlaveState {
      public double           slaveTime;
      public float            height;
      public bool             occupied;
      public double           timePositionUpdate = double.MaxValue;
      public New.CameraState  position = new New.CameraState();
    }

    public delegate void ModelUpdateNotify(uint id, bool isUser, bool valid, string fileName, string titleName);
    public delegate void PositionUpdateNotify(uint id, double slaveTime, ref New.CameraState position);
    public delegate void PlaneStateNotify(uint id, ref New.PlaneState state);
    public delegate void AircraftStateNotify(uint id, ref New.AircraftState state);
    public delegate void PistonEngineStateNotify(uint id, int primary, ref New.PistonEngine state);
    public delegate void TurbineEngineStateNotify(uint id, int primary, ref New.TurbineEngine state);
    public delegate void ConnectedNotify(short xplaneVersion);
    public delegate void RemoveNotify(uint id);
  }
}
