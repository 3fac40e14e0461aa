/*
 * Connects this program to a simulator-side plugin by exchanging binary messages with one
 * IPEndPoint through the öæíóòâúèò node. Open binds a local port and sends an Open message. The
 * link counts as connected once a Heartbeat comes back, and óèõëöä keeps it alive or closes it on
 * timeout. ReceiveMessage parses incoming messages, converts angles to radians and radio values to
 * BCD, then raises the public notify delegates. The public send methods reverse those conversions
 * and write messages tagged with the plugin index of an ObjectSlot. Ids 1000 to 1019 map onto the
 * twenty slots, and the allocator never hands out slot 0.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Globalization;

namespace JoinFS
{
    public class òáûäæö
    {
        /// <summary>
        /// Fixed width, in characters, of the callsign field in Model messages. It applies both to
        /// reading and writing, and char.MinValue ends or pads shorter values.
        /// </summary>
        private const int CallsignLength = 40;
        /// <summary>
        /// Fixed width, in characters, of the model path or title field in Model messages. It is
        /// handled the same way as the callsign field.
        /// </summary>
        private const int ModelLength = 256;
        /// <summary>
        /// Slot count. IndexToId and IdToIndex derive the id range 1000 to 1019 from it.
        /// </summary>
        private const int MaxObjects = 20;
        /// <summary>
        /// Every outgoing message starts with this Int16. ReceiveMessage compares the first Int16
        /// of every incoming message against it and closes the link on a mismatch.
        /// </summary>
        private const short PluginVersion = 21002;
        /// <summary>
        /// Open tries this port first, then walks upward toward 7570 while the node refuses to
        /// open.
        /// </summary>
        private const short LocalPort = 7470;
        /// <summary>
        /// Port on the plugin's address. Open combines it with the address setting to form
        /// pluginEndPoint.
        /// </summary>
        private const short PluginPort = 7472;
        private âíùéçàæñ main;
        /// <summary>
        /// Version number carried by the last Heartbeat. Close resets it to 0.
        /// </summary>
        private short simVersion;
        /// <summary>
        /// The first Heartbeat sets this true and Close sets it false. ReceiveMessage ignores
        /// everything except Heartbeat while it is false.
        /// </summary>
        private bool connected;
        public öæíóòâúèò ñêåþáíúøâ;
        /// <summary>
        /// Open sets this only when the address setting parses. Every send goes to it.
        /// </summary>
        private IPEndPoint pluginEndPoint;
        /// <summary>
        /// Position in this list is the plugin's object index. The constructor fills all MaxObjects
        /// entries up front, so indices 0 to 19 can be used directly.
        /// </summary>
        private List<òáûäæö.ObjectSlot> objectList = new List<òáûäæö.ObjectSlot>();
        public delegate void ïåáããàûâááþúðìòäê(uint id, bool firstFlag, bool secondFlag, string callsign, string modelTitle);
        public delegate void àçíôçíòûåãæô(uint id);
        /// <summary>
        /// Raised for a Model message once a model from main.îðäòûïèñðâíï.àâùþôô matches its
        /// folder. The fifth argument is that model's çöêëñ, not the raw path.
        /// </summary>
        public òáûäæö.ïåáããàûâááþúðìòäê modelUpdateNotify;
        public delegate void äçãíêãíàåâêèàôúãûþáâ(uint id, double time, ref øñã.òîæéëìàóòììüòìáä position);
        /// <summary>
        /// Raised for each Position message. It is also raised again about once per 1.0 of time for
        /// slot 0 from its cached position.
        /// </summary>
        public òáûäæö.äçãíêãíàåâêèàôúãûþáâ positionUpdateNotify;
        public delegate void ëíÿâõÿâïáïüíáóëú(uint id, ref øñã.ëéõëõñûüòô state);
        public òáûäæö.ëíÿâõÿâïáïüíáóëú planeStateNotify;
        public delegate void èíæèùêùòâæçùäÿûàâòì(uint id, ref øñã.êãåíàñêêÿöóøå state);
        public òáûäæö.èíæèùêùòâæçùäÿûàâòì aircraftStateNotify;
        public delegate void åõòëâîñâúûååøÿëìåùëðñèñ(uint id, int engineIndex, ref øñã.ïïæàùâôåëúåæâáéÿë state);
        public òáûäæö.åõòëâîñâúûååøÿëìåùëðñèñ pistonEngineStateNotify;
        public delegate void úüêàæäòôçÿïêóèþûïöïãþõüþ(uint id, int engineIndex, ref øñã.ûééûóòêóéëàñìñõïôð state);
        public òáûäæö.úüêàæäòôçÿïêóèþûïöïãþõüþ turbineEngineStateNotify;
        public delegate void úÿàäðäàöòù(uint id, ref øñã.ðñøçòöñõþàôû fuel);
        public òáûäæö.úÿàäðäàöòù fuelNotify;
        public delegate void ÿþöóöãøâèñòõìéò(short version);
        /// <summary>
        /// Raised only on the change from disconnected to connected, with the simVersion just read.
        /// </summary>
        public òáûäæö.ÿþöóöãøâèñòõìéò connectedNotify;
        public òáûäæö.àçíôçíòûåãæô removeNotify;
        /// <summary>
        /// Time on main.ëðçìåêèóòëç after which óèõëöä sends the next Heartbeat. Setting it to 0.0
        /// forces a send on the next tick.
        /// </summary>
        private double nextHeartbeatTime;
        /// <summary>
        /// Each received Heartbeat pushes this 20.0 past the current time. Once óèõëöä sees the
        /// time pass it, the connection is closed.
        /// </summary>
        private double timeoutTime;

        /// <summary>
        /// Mirrors the node's own ìþèóïå. The send methods test this rather than connected, so they
        /// can send before any Heartbeat arrives.
        /// </summary>
        public bool ìþèóïå {
            get {
                return ñêåþáíúøâ.ìþèóïå;
            }
        }

        /// <summary>
        /// Reports the connected flag. Incoming handlers, the allocator and the heartbeat logic all
        /// test it.
        /// </summary>
        public bool øùûïàðòææàó {
            get {
                return connected;
            }
        }

        /// <summary>
        /// Creates all MaxObjects slots before any message can arrive. Node errors go to
        /// main.íîðåïüîçðóúç and received messages go to ReceiveMessage.
        /// </summary>
        public òáûäæö(âíùéçàæñ main)
        {
            this.main = main;
            for (int index = 0; index < MaxObjects; ++index)
                this.objectList.Add(new òáûäæö.ObjectSlot());
            this.ñêåþáíúøâ = new öæíóòâúèò()
            {
                nodeError = new öæíóòâúèò.ÿíúàüñûüù(this.main.íîðåïüîçðóúç),
                receiveNotify = new öæíóòâúèò.îêêçüþãâèúìúá(this.ReceiveMessage)
            };
        }

        /// <summary>
        /// On finalization, closes main.æâù. This is the same call that the timeout and
        /// version-mismatch paths use.
        /// </summary>
        ~òáûäæö()
        {
            this.main.æâù.Close();
        }

        /// <summary>
        /// Binds a local port, then announces itself to the plugin. Nothing counts as connected
        /// until the plugin answers with a Heartbeat that ReceiveMessage handles.
        /// </summary>
        public void Open()
        {
            int port;
            // The empty loop body is intended: the condition both attempts the open and advances
            // the port. For example, if 7470 and 7471 are busy, the node ends up on 7472. The
            // search stops once the port reaches 7570.
            for (port = LocalPort; !this.ñêåþáíúøâ.Open(port) && port < 7570; ++port)
                ;
            // The setting may hold any text. TryParse rejects anything that is not an IP literal,
            // and the error message then points the user at the settings dialog.
            string address = íÿåùâéôî.ReadString("XPlanePluginAddress", "127.0.0.1");
            IPAddress ipAddress;
            if (IPAddress.TryParse(address, out ipAddress))
            {
                this.pluginEndPoint = new IPEndPoint(ipAddress, PluginPort);
                // Every outgoing message has this shape: a header from íèéðãäçôéðêõùê, the Int16
                // PluginVersion, then a byte that matches a MessageId value. Here 0 is Open.
                BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
                binaryWriter.Write(PluginVersion);
                binaryWriter.Write((byte)0);
                this.ñêåþáíúøâ.Send(this.pluginEndPoint);
            }
            else
                this.main.íîðåïüîçðóúç("Invalid X-Plane address '" + address + "' in File|Settings. Should be in the format 'x.x.x.x', where x is 0-255.");
        }

        /// <summary>
        /// Frees every slot and tells the plugin the link is going away. Cached aircraftFolder and
        /// liveryFolder values survive, so a later Model send for the same model skips rebuilding
        /// its inject folder.
        /// </summary>
        public void Close()
        {
            for (int index = 0; index < this.objectList.Count; ++index)
                this.objectList[index].inUse = false;
            // The Close message and the node shutdown happen only if the node is open. The local
            // state below is reset either way.
            if (this.ñêåþáíúøâ.ìþèóïå)
            {
                BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
                binaryWriter.Write(PluginVersion);
                // Byte 1 is MessageId.Close.
                binaryWriter.Write((byte)1);
                this.ñêåþáíúøâ.Send(this.pluginEndPoint);
                this.ñêåþáíúøâ.Close();
            }
            this.simVersion = (short)0;
            this.connected = false;
        }

        /// <summary>
        /// Must be called repeatedly. It sends heartbeats, repeats slot 0's position, checks the
        /// timeout and lets the node do its own work.
        /// </summary>
        public void óèõëöä()
        {
            // A Heartbeat (byte 2) goes out at most once per 2.0 of main.ëðçìåêèóòëç while
            // connected.
            if (this.øùûïàðòææàó && (double)this.main.ëðçìåêèóòëç > this.nextHeartbeatTime)
            {
                BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
                binaryWriter.Write(PluginVersion);
                binaryWriter.Write((byte)2);
                this.ñêåþáíúøâ.Send(this.pluginEndPoint);
                this.nextHeartbeatTime = (double)this.main.ëðçìåêèóòëç + 2.0;
            }
            if (this.øùûïàðòææàó)
            {
                // If no Position message for index 0 has refreshed nextUpdateTime within 1.0, the
                // cached position and time are reported again. Receivers keep getting slot 0
                // updates while the plugin is quiet.
                if ((double)this.main.ëðçìåêèóòëç > this.objectList[0].nextUpdateTime)
                {
                    if (this.positionUpdateNotify != null)
                        this.positionUpdateNotify(this.IndexToId(0), this.objectList[0].time, ref this.objectList[0].position);
                    this.objectList[0].nextUpdateTime = (double)this.main.ëðçìåêèóòëç + 1.0;
                }
                // timeoutTime is first set by the same Heartbeat that sets connected, so this
                // check never runs against an unset value.
                if ((double)this.main.ëðçìåêèóòëç > this.timeoutTime)
                {
                    this.main.íîðåïüîçðóúç("Connection to X-Plane timed out.");
                    this.main.æâù.Close();
                }
            }
            // The node is serviced on every call, even when not connected, so a first Heartbeat
            // can still be received.
            this.ñêåþáíúøâ.óèõëöä();
        }

        /// <summary>
        /// Packs the low four decimal digits into nibbles. For example, 1234 gives 4 + (3 &lt;&lt;
        /// 4) + (2 &lt;&lt; 8) + (1 &lt;&lt; 12) = 0x1234. Digits above thousands are dropped.
        /// </summary>
        private static int ToBcd(int x)
        {
            return x % 10 + (x / 10 % 10 << 4) + (x / 100 % 10 << 8) + (x / 1000 % 10 << 12);
        }

        /// <summary>
        /// Unpacks four BCD nibbles and adds 10000, restoring a leading digit the packed form
        /// lacks. For example, 0x2345 gives 10000 + 5 + 40 + 300 + 2000 = 12345.
        /// </summary>
        private static uint FromBcdFrequency(uint x)
        {
            return 10000U + (x & 15U) + (x >> 4 & 15U) * 10U + (x >> 8 & 15U) * 100U + (x >> 12 & 15U) * 1000U;
        }

        /// <summary>
        /// Like ToBcd, but places the four digits in the upper 16 bits. For example, 1234 becomes
        /// 0x12340000 and the low half stays zero.
        /// </summary>
        private static int ToBcdHigh(int x)
        {
            return (x % 10 << 16) + (x / 10 % 10 << 20) + (x / 100 % 10 << 24) + (x / 1000 % 10 << 28);
        }

        /// <summary>
        /// Inverse of ToBcdHigh. It reads only bits 16 to 31, so 0x12340000 gives 1234 and any
        /// low-half bits are ignored.
        /// </summary>
        private static uint FromBcdHigh(uint x)
        {
            return (x >> 16 & 15U) + (x >> 20 & 15U) * 10U + (x >> 24 & 15U) * 100U + (x >> 28 & 15U) * 1000U;
        }

        /// <summary>
        /// Same packing as ToBcd. For example, 7700 becomes 0x7700.
        /// </summary>
        private static int ToBcdSquawk(int x)
        {
            return x % 10 + (x / 10 % 10 << 4) + (x / 100 % 10 << 8) + (x / 1000 % 10 << 12);
        }

        /// <summary>
        /// Plain four-nibble BCD decode with no offset. For example, 0x7700 gives 7700.
        /// </summary>
        private static uint FromBcd(uint x)
        {
            return (x & 15U) + (x >> 4 & 15U) * 10U + (x >> 8 & 15U) * 100U + (x >> 12 & 15U) * 1000U;
        }

        /// <summary>
        /// Each message starts with the Int16 version and a MessageId byte, followed by a payload
        /// that depends on the id. Each case has its own try/catch, so one malformed message is
        /// logged and the rest of the stream is unaffected. The outer catches see only failures
        /// reading the version and the id.
        /// </summary>
        private void ReceiveMessage(IPEndPoint endPoint, öæíóòâúèò.ðíøö header, BinaryReader reader)
        {
            try
            {
                short version = reader.ReadInt16();
                // A mismatch means the plugin and this code disagree on layout. Nothing after the
                // version is read, and the whole link is closed.
                if (version != PluginVersion)
                {
                    this.main.íîðåïüîçðóúç("Incorrect X-Plane plugin detected");
                    this.main.úþûâñõçóñôñ("Please reinstall the X-Plane plugin from File|Settings");
                    this.main.æâù.Close();
                }
                else
                {
                    òáûäæö.MessageId kind = (òáûäæö.MessageId)reader.ReadByte();
                    switch (kind)
                    {
                        case òáûäæö.MessageId.Heartbeat:
                            try
                            {
                                // Heartbeat is the only message handled before connected becomes
                                // true, because it is what sets connected.
                                this.simVersion = reader.ReadInt16();
                                if (!this.øùûïàðòææàó)
                                {
                                    if (this.connectedNotify != null)
                                        this.connectedNotify(this.simVersion);
                                    // On a fresh connection, 0.0 makes óèõëöä answer with a
                                    // Heartbeat at once. double.MaxValue stops slot 0 from
                                    // repeating a stale position until a real Position for index 0
                                    // arrives.
                                    this.nextHeartbeatTime = 0.0;
                                    this.objectList[0].nextUpdateTime = double.MaxValue;
                                }
                                this.connected = true;
                                // Each Heartbeat extends the deadline by 20.0, which is ten
                                // heartbeat periods at the 2.0 send rate.
                                this.timeoutTime = (double)this.main.ëðçìåêèóòëç + 20.0;
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane Heartbeat message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.Model:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    // Layout is index, one ignored byte, two flag bytes, the
                                    // variation byte, then the callsign and model fields. The
                                    // index is not range-checked here because IndexToId returns
                                    // uint.MaxValue for anything outside 0 to 19.
                                    byte index = reader.ReadByte();
                                    reader.ReadByte();
                                    bool firstFlag = reader.ReadByte() != 0;
                                    bool secondFlag = reader.ReadByte() != 0;
                                    byte variation = reader.ReadByte();
                                    // The field is read at full width to keep alignment. The
                                    // string stops at the first char.MinValue, or at 40 characters
                                    // if there is none.
                                    char[] chArray = reader.ReadChars(CallsignLength);
                                    int length = 0;
                                    while (length < CallsignLength && chArray[length] != char.MinValue)
                                        ++length;
                                    string callsign = new string(chArray, 0, length);
                                    chArray = reader.ReadChars(ModelLength);
                                    int modelLength = 0;
                                    while (modelLength < ModelLength && chArray[modelLength] != char.MinValue)
                                        ++modelLength;
                                    string modelPath = new string(chArray, 0, modelLength);
                                    // The model path is split on backslashes and the
                                    // second-to-last segment is used as the folder. For example,
                                    // "a\b\c.acf" gives "b". A path without a backslash gives "".
                                    string[] strArray = modelPath.Split(new char[1]
                                    {
                    '\\'
                                    });
                                    string folder = strArray.Length > 1 ? strArray[strArray.Length - 2] : "";
                                    // Prefers a model whose ÿïáø equals the folder and whose ãöêûþ
                                    // equals the variation byte. If none matches, it falls back to
                                    // the first model with that folder.
                                    úôíéïÿùåüèèû.ïòàëü model = this.main.îðäòûïèñðâíï.àâùþôô.Find((Predicate<úôíéïÿùåüèèû.ïòàëü>)(m =>
                                    {
                                        if (m.ÿïáø.Equals(folder))
                                            return m.ãöêûþ == variation;
                                        return false;
                                    }));
                                    if (model == null)
                                        model = this.main.îðäòûïèñðâíï.àâùþôô.Find((Predicate<úôíéïÿùåüèèû.ïòàëü>)(m => m.ÿïáø.Equals(folder)));
                                    // If no model matches the folder, the message is dropped
                                    // without notifying anyone.
                                    if (model != null && this.modelUpdateNotify != null)
                                        this.modelUpdateNotify(this.IndexToId(index), firstFlag, secondFlag, callsign, model.çöêëñ);
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane Model message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.Position:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    byte index = reader.ReadByte();
                                    // Indices past the slot list are read only up to the index
                                    // byte and then ignored, because the position is stored into
                                    // the slot.
                                    if ((int)index < this.objectList.Count)
                                    {
                                        this.objectList[(int)index].time = reader.ReadDouble();
                                        øñã.òîæéëìàóòììüòìáä position;
                                        position = new øñã.òîæéëìàóòììüòìáä();
                                        // øñã.Read receives the version so it can pick the layout.
                                        // This must happen before the unit changes below are
                                        // applied.
                                        øñã.Read(version, reader, ref position);
                                        // 0.017453292519943295 is π/180. These two double fields
                                        // go from degrees to radians.
                                        position.ûáòãöâïî *= 0.017453292519943295;
                                        position.ùñÿúñøâãö *= 0.017453292519943295;
                                        // These float fields are negated as well as converted to
                                        // radians. The send overloads apply the same signs in
                                        // reverse, so a value that leaves and comes back keeps its
                                        // sign.
                                        position.ãêëûí *= -0.0174532924f;
                                        position.äíëó *= -0.0174532924f;
                                        position.èõÿéÿíò *= 0.0174532924f;
                                        // Plain sign flip with no unit change. It matches the flip
                                        // in the position and state send overloads.
                                        position.åáåðòâþëç = -position.åáåðòâþëç;
                                        position.éïìäùêøîìæóïéóíî *= -0.0174532924f;
                                        position.çëéõíäëàçìéàöîþõ *= 0.0174532924f;
                                        position.âææúêìíçúêÿèêéóþ *= -0.0174532924f;
                                        position.èôüùúêÿóöïéøø = -position.èôüùúêÿóöïéøø;
                                        // Caching the converted position lets óèõëöä re-report
                                        // slot 0 without another message.
                                        this.objectList[(int)index].position = position;
                                        if (this.positionUpdateNotify != null)
                                            this.positionUpdateNotify(this.IndexToId(index), this.objectList[(int)index].time, ref position);
                                        // Pushes back the slot 0 repeat in óèõëöä, because a fresh
                                        // update just went out.
                                        this.objectList[(int)index].nextUpdateTime = (double)this.main.ëðçìåêèóòëç + 1.0;
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane Update message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.PlaneState:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    // Plane state carries no engine or slot check. It is read with
                                    // the message version and passed on unchanged.
                                    byte index = reader.ReadByte();
                                    øñã.ëéõëõñûüòô planeState;
                                    planeState = new øñã.ëéõëõñûüòô();
                                    øñã.Read(version, reader, ref planeState);
                                    if (this.planeStateNotify != null)
                                    {
                                        this.planeStateNotify(this.IndexToId(index), ref planeState);
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane PLANE_STATE message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.AircraftState:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    byte index = reader.ReadByte();
                                    øñã.êãåíàñêêÿöóøå aircraftState;
                                    aircraftState = new øñã.êãåíàñêêÿöóøå();
                                    øñã.Read(version, reader, ref aircraftState);
                                    // The plugin sends radio and squawk values as decimals.
                                    // Receivers of aircraftStateNotify get them packed into BCD
                                    // nibbles, so 7700 becomes 0x7700.
                                    aircraftState.ñÿäñóù = ToBcdSquawk(aircraftState.ñÿäñóù);
                                    aircraftState.úîþìûíòõþî = ToBcd(aircraftState.úîþìûíòõþî);
                                    aircraftState.áêþøäûÿàïå = ToBcd(aircraftState.áêþøäûÿàïå);
                                    aircraftState.âïûìçõôëåò = ToBcd(aircraftState.âïûìçõôëåò);
                                    aircraftState.àáäóìéùûûå = ToBcd(aircraftState.àáäóìéùûûå);
                                    // These two fields use the high-half packing. For example,
                                    // 1234 becomes 0x12340000.
                                    aircraftState.üåõòúúùåêí = ToBcdHigh(aircraftState.üåõòúúùåêí);
                                    aircraftState.êîöóøúøàìþ = ToBcdHigh(aircraftState.êîöóøúøàìþ);
                                    aircraftState.ëèûãèáðêëäõ = ToBcd(aircraftState.ëèûãèáðêëäõ);
                                    aircraftState.øöèæûøùâàæí = ToBcd(aircraftState.øöèæûøùâàæí);
                                    aircraftState.ëïçæíïòéæñì = ToBcd(aircraftState.ëïçæíïòéæñì);
                                    aircraftState.óîïïùìôáÿõå = ToBcd(aircraftState.óîïïùìôáÿõå);
                                    if (this.aircraftStateNotify != null)
                                    {
                                        this.aircraftStateNotify(this.IndexToId(index), ref aircraftState);
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane AIRCRAFT_STATE message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.PistonEngineState:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    byte index = reader.ReadByte();
                                    // The engine index sits between the object index and the
                                    // state. It is passed through as an int without range checks.
                                    byte engineIndex = reader.ReadByte();
                                    øñã.ïïæàùâôåëúåæâáéÿë engineState;
                                    engineState = new øñã.ïïæàùâôåëúåæâáéÿë();
                                    øñã.Read(version, reader, ref engineState);
                                    if (this.pistonEngineStateNotify != null)
                                    {
                                        this.pistonEngineStateNotify(this.IndexToId(index), (int)engineIndex, ref engineState);
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane PISTON_ENGINE_STATE message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.TurbineEngineState:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    byte index = reader.ReadByte();
                                    byte engineIndex = reader.ReadByte();
                                    øñã.ûééûóòêóéëàñìñõïôð engineState;
                                    engineState = new øñã.ûééûóòêóéëàñìñõïôð();
                                    øñã.Read(version, reader, ref engineState);
                                    if (this.turbineEngineStateNotify != null)
                                    {
                                        this.turbineEngineStateNotify(this.IndexToId(index), (int)engineIndex, ref engineState);
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane TURBINE_ENGINE_STATE message. " + ex.Message);
                                break;
                            }
                        case òáûäæö.MessageId.FuelState:
                            try
                            {
                                if (this.øùûïàðòææàó)
                                {
                                    byte index = reader.ReadByte();
                                    øñã.ðñøçòöñõþàôû fuel;
                                    fuel = new øñã.ðñøçòöñõþàôû();
                                    øñã.Read(version, reader, ref fuel);
                                    if (this.fuelNotify != null)
                                    {
                                        this.fuelNotify(this.IndexToId(index), ref fuel);
                                        break;
                                    }
                                    break;
                                }
                                break;
                            }
                            catch (Exception ex)
                            {
                                this.main.íîðåïüîçðóúç("ERROR: Failed to read x-plane FUEL_STATE message. " + ex.Message);
                                break;
                            }
                    }
                }
            }
            catch (øñã.íåàöæâàâñúéôô ex)
            {
                // Reached for failures outside the per-message handlers, such as a short message
                // that ends before the version or the id byte.
                this.main.íîðåïüîçðóúç(ex.Message);
            }
            catch (Exception ex)
            {
                this.main.íîðåïüîçðóúç(ex.Message);
            }
        }

        /// <summary>
        /// Inverse of IndexToId. For example, 1005 gives 5. Ids below 1000 or at 1020 and above
        /// give -1, and every caller treats a negative result as "ignore".
        /// </summary>
        private int IdToIndex(uint id)
        {
            if (id >= 1000U && id < (uint)(1000 + MaxObjects))
                return (int)id - 1000;
            return -1;
        }

        /// <summary>
        /// Offsets the slot index by 1000. For example, 5 gives 1005. Out-of-range indices give
        /// uint.MaxValue, which IdToIndex maps back to -1.
        /// </summary>
        private uint IndexToId(int index)
        {
            if (index >= 0 && index < MaxObjects)
                return (uint)(1000 + index);
            return uint.MaxValue;
        }

        /// <summary>
        /// Reserves the first free slot and records its delay. It returns uint.MaxValue when not
        /// connected or when slots 1 to 19 are all taken.
        /// </summary>
        public uint óõÿÿàöøôüðêâïû(float delay)
        {
            if (this.øùûïàðòææàó)
            {
                // Starts at 1, so slot 0 is never handed out. That slot is reported from the
                // plugin's own index 0 messages.
                for (int index = 1; index < this.objectList.Count; ++index)
                {
                    if (!this.objectList[index].inUse)
                    {
                        this.objectList[index].delay = delay;
                        this.objectList[index].inUse = true;
                        return this.IndexToId(index);
                    }
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Unknown ids and slots already free are ignored, so a second remove for the same id sends
        /// nothing.
        /// </summary>
        public void ùíõáíùçðøþçàæá(uint id)
        {
            int index = this.IdToIndex(id);
            if (index < 0 || !this.objectList[index].inUse)
                return;
            this.objectList[index].inUse = false;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            // Byte 13 is MessageId.Remove. The payload is only the slot index.
            binaryWriter.Write((byte)13);
            binaryWriter.Write((byte)this.IdToIndex(id));
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// Sends a Model message (byte 3). When the model's aircraft or livery folder differs from
        /// what the slot last used, it first rebuilds that slot's inject folder under the sim
        /// folder. The model title goes last, after any file work, so the message stays open during
        /// disk access.
        /// </summary>
        public void ðèêðñïçíäúîáåé(uint id, bool flag, string callsign, string modelTitle)
        {
            if (!this.ìþèóïå)
                return;
            int index = this.IdToIndex(id);
            if (index < 0 || index >= this.objectList.Count)
                return;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            binaryWriter.Write((byte)3);
            binaryWriter.Write((byte)index);
            binaryWriter.Write((byte)this.objectList.Count);
            // Layout is index, slot count (always 20), the flag as 0 or 1, then a constant 1, then
            // the callsign field. The plugin reads the same order.
            binaryWriter.Write((byte)(flag ? 1 : 0));
            binaryWriter.Write((byte)1);
            binaryWriter.Write(callsign.ToCharArray(), 0, Math.Min(callsign.Length, CallsignLength));
            // Pads to the fixed width the plugin reads. Writing char takes one byte per ASCII
            // character in BinaryWriter's default UTF-8, so non-ASCII text would shift the layout.
            // A callsign longer than 40 characters is cut to 40.
            for (int pad = callsign.Length; pad < CallsignLength; ++pad)
                binaryWriter.Write(char.MinValue);
            // Matches by title, unlike the receive path, which matches by folder. If no model has
            // this title, no files are touched but the message is still sent.
            úôíéïÿùåüèèû.ïòàëü model = this.main.îðäòûïèñðâíï.àâùþôô.Find((Predicate<úôíéïÿùåüèèû.ïòàëü>)(m => m.çöêëñ.Equals(modelTitle)));
            if (model != null && (!this.objectList[index].aircraftFolder.Equals(model.àöðæèì) || !this.objectList[index].liveryFolder.Equals(model.ãìãíäóððô)))
            {
                // A per-simulator setting, keyed by main.æâù.ëçþõèàõíïçïéïîëá(), takes precedence
                // over the general SimFolder setting.
                string simFolder = íÿåùâéôî.ReadString("SimFolder - " + this.main.æâù.ëçþõèàõíïçïéïîëá(), íÿåùâéôî.ReadString("SimFolder"));
                // Each slot gets its own folder, named with the index padded to three digits. For
                // example, index 7 uses "inject007".
                string injectFolder = simFolder + "\\Resources\\plugins\\JoinFS\\inject" + index.ToString("D3");
                // An existing folder is emptied, with files removed from all depths and then the
                // top-level subfolders removed, so no file from a previous model is left behind.
                if (Directory.Exists(injectFolder))
                {
                    foreach (FileInfo fileInfo in new DirectoryInfo(injectFolder).GetFiles("*", SearchOption.AllDirectories))
                        fileInfo.Delete();
                    foreach (DirectoryInfo directoryInfo in new DirectoryInfo(injectFolder).GetDirectories())
                        directoryInfo.Delete();
                }
                else
                    Directory.CreateDirectory(injectFolder);
                if (!Directory.Exists(injectFolder + "\\objects"))
                    Directory.CreateDirectory(injectFolder + "\\objects");
                float cgY = 0.0f;
                float cgZ = 0.0f;
                // object_list gets one line per attachment found in the .acf file. It ends up
                // empty if the aircraft folder has no .acf file.
                StreamWriter objectListWriter = new StreamWriter(injectFolder + "\\object_list");
                // Only the first .acf file found is parsed.
                string[] files = Directory.GetFiles(simFolder + "\\" + model.àöðæèì, "*.acf");
                if (files.Length != 0)
                {
                    StreamReader streamReader = new StreamReader(files[0]);
                    string line;
                    bool hasObject = false;
                    string objectFile = "";
                    float phi = 0.0f;
                    float psi = 0.0f;
                    float the = 0.0f;
                    float x = 0.0f;
                    float y = 0.0f;
                    float z = 0.0f;
                    // Lines are split on single spaces and the last token is taken as the value.
                    // The checks use Contains, so their order decides which key a line counts as.
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        string[] strArray = line.Split(new char[1]
                        {
              ' '
                        });
                        if (strArray.Length != 0)
                        {
                            if (line.Contains("att_file_stl"))
                            {
                                objectFile = strArray[strArray.Length - 1];
                                hasObject = true;
                            }
                            else if (line.Contains("att_phi_ref"))
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out phi);
                            else if (line.Contains("att_psi_ref"))
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out psi);
                            else if (line.Contains("att_the_ref"))
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out the);
                            else if (line.Contains("att_x_acf_prt_ref"))
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                            else if (line.Contains("att_y_acf_prt_ref"))
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                            else if (line.Contains("att_z_acf_prt_ref"))
                            {
                                // The z value closes each attachment record. Only at this line is
                                // a pending object copied and listed, so the file and the other
                                // five values must appear before it.
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                                if (hasObject)
                                {
                                    // The object path in the .acf is taken as relative to the
                                    // aircraft's objects folder. The copy is flattened to the bare
                                    // file name.
                                    string sourceFile = simFolder + "\\" + model.àöðæèì + "\\objects\\" + objectFile;
                                    string targetFile = injectFolder + "\\objects\\" + Path.GetFileName(objectFile);
                                    if (File.Exists(sourceFile))
                                    {
                                        StreamReader objectReader = new StreamReader(sourceFile);
                                        StreamWriter objectWriter = new StreamWriter(targetFile);
                                        while ((line = objectReader.ReadLine()) != null)
                                            objectWriter.WriteLine(line);
                                        objectReader.Close();
                                        objectWriter.Close();
                                    }
                                    // Writes the file name followed by phi, psi, the, x, y and z,
                                    // each separated by a space, with a trailing space.
                                    objectListWriter.WriteLine(Path.GetFileName(objectFile) + " " + (object)phi + " " + (object)psi + " " + (object)the + " " + (object)x + " " + (object)y + " " + (object)z + " ");
                                    hasObject = false;
                                }
                            }
                            else if (line.Contains("_cgY "))
                            {
                                // 0.3048 converts feet to metres.
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out cgY);
                                cgY *= 0.3048f;
                            }
                            else if (line.Contains("_cgZ "))
                            {
                                float.TryParse(strArray[strArray.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out cgZ);
                                cgZ *= 0.3048f;
                            }
                        }
                    }
                }
                objectListWriter.Close();
                // The cog file holds the two centre-of-gravity values in metres, separated by a
                // space. It is written as 0 0 when no .acf line supplied them.
                StreamWriter cogWriter = new StreamWriter(injectFolder + "\\cog");
                cogWriter.Write(cgY + " " + cgZ);
                cogWriter.Close();
                // Every non-.obj file in the aircraft's objects folder is copied. The .obj files
                // come only from the attachment records above.
                string path = simFolder + "\\" + model.àöðæèì + "\\objects";
                if (Directory.Exists(path))
                {
                    foreach (FileInfo file in new DirectoryInfo(path).GetFiles())
                    {
                        if (!file.Extension.Equals(".obj"))
                            file.CopyTo(injectFolder + "\\objects\\" + file.Name, true);
                    }
                }
                // Livery files are copied after the aircraft's own files with overwrite on, so a
                // livery file replaces any same-named aircraft file.
                string liveryPath = simFolder + "\\" + model.àöðæèì + "\\liveries\\" + model.ãìãíäóððô + "\\objects";
                if (Directory.Exists(liveryPath))
                {
                    foreach (FileInfo file in new DirectoryInfo(liveryPath).GetFiles())
                        file.CopyTo(injectFolder + "\\objects\\" + file.Name, true);
                }
                // Recording the folders means the next Model send with the same aircraft and
                // livery skips the whole rebuild.
                this.objectList[index].aircraftFolder = model.àöðæèì;
                this.objectList[index].liveryFolder = model.ãìãíäóððô;
            }
            // Cut to 256 characters and padded with char.MinValue to the full field width,
            // mirroring the callsign.
            binaryWriter.Write(modelTitle.ToCharArray(), 0, Math.Min(modelTitle.Length, ModelLength));
            for (int pad = modelTitle.Length; pad < ModelLength; ++pad)
                binaryWriter.Write(char.MinValue);
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// Sends a Position message (byte 4) with the object time. The conversions mirror the
        /// receive path in ReceiveMessage.
        /// </summary>
        public void ðèêðñïçíäúîáåé(uint id, float delay, double time, ref øñã.òîæéëìàóòììüòìáä position)
        {
            if (!this.ìþèóïå)
                return;
            int index = this.IdToIndex(id);
            if (index < 0)
                return;
            // The delay is stored even for a slot that was never allocated. Only the id range is
            // checked.
            this.objectList[index].delay = delay;
            øñã.òîæéëìàóòììüòìáä converted = position;
            // 57.29577951308232 is 180/π, converting radians back to degrees.
            converted.ûáòãöâïî *= 57.29577951308232;
            converted.ùñÿúñøâãö *= 57.29577951308232;
            // These are negated as well as converted, undoing the sign change applied when
            // positions are received.
            converted.ãêëûí *= -57.29578f;
            converted.äíëó *= -57.29578f;
            converted.èõÿéÿíò *= 57.29578f;
            converted.åáåðòâþëç = -position.åáåðòâþëç;
            converted.éïìäùêøîìæóïéóíî = -position.éïìäùêøîìæóïéóíî * 57.29578f;
            converted.çëéõíäëàçìéàöîþõ = position.çëéõíäëàçìéàöîþõ * 57.29578f;
            converted.âææúêìíçúêÿèêéóþ = -position.âææúêìíçúêÿèêéóþ * 57.29578f;
            converted.èôüùúêÿóöïéøø = -position.èôüùúêÿóöïéøø;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            binaryWriter.Write((byte)4);
            binaryWriter.Write((byte)index);
            binaryWriter.Write(time);
            // øñã.Write takes no version argument, so the layout written here is fixed.
            øñã.Write(binaryWriter, ref converted);
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// Sends message byte 5, the MessageId.ObjectUpdate slot. Fields are written one by one in
        /// a fixed order rather than through øñã.Write.
        /// </summary>
        public void ðèêðñïçíäúîáåé(uint id, ref øñã.êèüæèéïáçõûåëå position)
        {
            if (!this.ìþèóïå)
                return;
            int index = this.IdToIndex(id);
            if (index < 0)
                return;
            øñã.êèüæèéïáçõûåëå converted = position;
            converted.ûáòãöâïî *= 57.29577951308232;
            converted.ùñÿúñøâãö *= 57.29577951308232;
            converted.ãêëûí *= -57.29578f;
            converted.äíëó *= -57.29578f;
            converted.èõÿéÿíò *= 57.29578f;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            binaryWriter.Write((byte)5);
            binaryWriter.Write((byte)index);
            binaryWriter.Write(converted.ûáòãöâïî);
            binaryWriter.Write(converted.ùñÿúñøâãö);
            binaryWriter.Write(converted.ûìöøïäéç);
            binaryWriter.Write(converted.ãêëûí);
            binaryWriter.Write(converted.äíëó);
            binaryWriter.Write(converted.èõÿéÿíò);
            binaryWriter.Write(converted.àèíóãü);
            // Bit 0 is set when éåëîææ is non-zero. Bit 1 is set when the ElevationCorrection
            // setting equals 1, and the setting defaults to 1 when absent.
            byte flags = 0;
            if (converted.éåëîææ != 0)
                flags |= 1;
            if (íÿåùâéôî.ReadInt32("ElevationCorrection", 1) == 1)
                flags |= 2;
            binaryWriter.Write(flags);
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// Sends message byte 6, the MessageId.ObjectState slot. It applies the same negation and
        /// radian-to-degree scaling as the position send, for the fields they share.
        /// </summary>
        public void ðèêðñïçíäúîáåé(uint id, ref øñã.áéìöúòäðùâïþôð state)
        {
            if (!this.ìþèóïå)
                return;
            int index = this.IdToIndex(id);
            if (index < 0)
                return;
            øñã.áéìöúòäðùâïþôð converted = state;
            converted.åáåðòâþëç = -state.åáåðòâþëç;
            converted.éïìäùêøîìæóïéóíî = -state.éïìäùêøîìæóïéóíî * 57.29578f;
            converted.çëéõíäëàçìéàöîþõ = state.çëéõíäëàçìéàöîþõ * 57.29578f;
            converted.âææúêìíçúêÿèêéóþ = -state.âææúêìíçúêÿèêéóþ * 57.29578f;
            converted.èôüùúêÿóöïéøø = -state.èôüùúêÿóöïéøø;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            binaryWriter.Write((byte)6);
            binaryWriter.Write((byte)index);
            binaryWriter.Write(converted.ûóóìïçüíâ);
            binaryWriter.Write(converted.ìôåööññòä);
            binaryWriter.Write(converted.åáåðòâþëç);
            binaryWriter.Write(converted.éïìäùêøîìæóïéóíî);
            binaryWriter.Write(converted.çëéõíäëàçìéàöîþõ);
            binaryWriter.Write(converted.âææúêìíçúêÿèêéóþ);
            binaryWriter.Write(converted.åààèáæòíìäèÿå);
            binaryWriter.Write(converted.øìçøùÿíöþùöüñ);
            binaryWriter.Write(converted.èôüùúêÿóöïéøø);
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// Fuel is sent as byte 11, which is MessageId.FuelState, and written unchanged through
        /// øñã.Write.
        /// </summary>
        public void ðèêðñïçíäúîáåé(uint id, ref øñã.ðñøçòöñõþàôû fuel)
        {
            if (!this.ìþèóïå)
                return;
            int index = this.IdToIndex(id);
            if (index < 0)
                return;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            binaryWriter.Write((byte)11);
            binaryWriter.Write((byte)index);
            øñã.Write(binaryWriter, ref fuel);
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// Logs the event, turns BCD data back into decimals for the radio and code events, then
        /// sends byte 12 with the event as a ushort and the data as a uint.
        /// </summary>
        public void üöüöÿìì(uint id, øñã.ãåüèã simEvent, uint data)
        {
            if (!this.ìþèóïå)
                return;
            // Logging happens before the id check, so events for unknown ids are still recorded.
            this.main.úïüáâãáëíöéïùúì("SimEvent: ID=" + (object)id + ", Event=" + øñã.øèàóêòüáôîáøê(simEvent) + ", Data=" + (object)data);
            switch (simEvent)
            {
                case øñã.ãåüèã.øíöæñîøçû:
                    // This event kind carries plain four-digit BCD. For example, 0x7700 becomes
                    // 7700.
                    data = FromBcd(data);
                    break;
                case øñã.ãåüèã.åÿöïôîöùñðò:
                case øñã.ãåüèã.òüæïñõóòóâü:
                case øñã.ãåüèã.ôàïüïæðñõðì:
                case øñã.ãåüèã.èàëöåàêäöøü:
                case øñã.ãåüèã.æöòíøììäôíëê:
                case øñã.ãåüèã.ùúÿìòëöÿþñæî:
                case øñã.ãåüèã.ëÿæâêàñóæøòê:
                case øñã.ãåüèã.þîæÿþòúþáøäö:
                    // These eight kinds carry four BCD digits without the leading 1. For example,
                    // 0x2345 becomes 12345.
                    data = FromBcdFrequency(data);
                    break;
                case øñã.ãåüèã.êâåèôçôõÿâù:
                case øñã.ãåüèã.ùïéîõêÿûêïæ:
                    // These two kinds carry their digits in the upper half. For example,
                    // 0x12340000 becomes 1234.
                    data = FromBcdHigh(data);
                    break;
            }
            // The conversion above runs even when the id is then rejected here.
            int index = this.IdToIndex(id);
            if (index < 0)
                return;
            BinaryWriter binaryWriter = this.ñêåþáíúøâ.íèéðãäçôéðêõùê(new öæíóòâúèò.ðíøö(), false);
            binaryWriter.Write(PluginVersion);
            binaryWriter.Write((byte)12);
            binaryWriter.Write((byte)index);
            binaryWriter.Write((ushort)simEvent);
            binaryWriter.Write(data);
            this.ñêåþáíúøâ.Send(this.pluginEndPoint);
        }

        /// <summary>
        /// The implicit values from 0 to 13 are the bytes on the wire. Inserting or reordering
        /// members would change every message id.
        /// </summary>
        private enum MessageId
        {
            Open,
            Close,
            Heartbeat,
            Model,
            Position,
            ObjectUpdate,
            ObjectState,
            PlaneState,
            AircraftState,
            PistonEngineState,
            TurbineEngineState,
            FuelState,
            Event,
            Remove,
        }

        /// <summary>
        /// Per-object state for one plugin index. The list position is the index and the id is 1000
        /// plus that index.
        /// </summary>
        private class ObjectSlot
        {
            /// <summary>
            /// Starts at double.MaxValue, so óèõëöä's slot 0 repeat stays off until a Position
            /// message for this slot sets it.
            /// </summary>
            public double nextUpdateTime = 1.7976931348623157E+308;
            /// <summary>
            /// Empty until the first rebuild. Any real model folder then differs from it, which
            /// triggers the first inject-folder build.
            /// </summary>
            public string aircraftFolder = "";
            public string liveryFolder = "";
            /// <summary>
            /// Object time taken from the last received Position message and re-sent with repeats.
            /// </summary>
            public double time;
            public øñã.òîæéëìàóòììüòìáä position;
            public float delay;
            /// <summary>
            /// Set by the allocator and cleared by remove and Close. Remove sends a message only
            /// when this is set.
            /// </summary>
            public bool inUse;
        }
    }
}
