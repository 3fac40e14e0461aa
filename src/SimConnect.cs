/*
 * Connects to the simulator over SimConnect and converts per-aircraft data to and from a versioned
 * binary stream. A retry counter runs from 0 to 6. Connect sets it to 0, ConnectToSimConnect
 * reports each attempt against it, and Close sets it to 6, which stops IsReconnecting from being
 * true. Each reader is paired with a handler map keyed by data version. The static Read dispatcher
 * picks the entry with the highest key not above the stream's version, so older streams still
 * decode. Each Write overload must emit fields in exactly the order its matching reader consumes
 * them.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class SimConnect
	{
		/// <summary>
		/// True while a PipeConn is held in ûèüûëàìþüì or ôîøïöü reports open; ConnectToSimConnect
		/// does nothing while this holds.
		/// </summary>
		public bool IsConnecting
		{
			get
			{
				return ûèüûëàìþüì != null || ôîøïöü.IsOpen;
			}
		}

		/// <summary>
		/// True only between attempts: nothing is connecting and fewer than 6 attempts are
		/// recorded; Close forces the counter to 6 to end retries.
		/// </summary>
		public bool IsReconnecting
		{
			get
			{
				return !IsConnecting && úìêéàëäþîññíâíçàâðôá < 6;
			}
		}

		/// <summary>
		/// Restarts the retry sequence by zeroing the attempt counter and resetting
		/// àîòáþâÿúùëäãôöæêïñåë.
		/// </summary>
		public void Connect()
		{
			this.úìêéàëäþîññíâíçàâðôá = 0;
			this.àîòáþâÿúùëäãôöæêïñåë.Reset();
		}

		/// <summary>
		/// Clears AI state and object keys, then adds every non-local plane in îìïôöÿãüîø to
		/// ûèìíñôêèçù before UpdatePlanes runs, and only then drops the connection fields and
		/// refreshes the display.
		/// </summary>
		public void Close()
		{
			this.InitSC_AI(null);
			this.ClearSimObjectKeys();
			foreach(Plane value in this.îìïôöÿãüîø)
			{
				if (!value.isLocal)
				{
					this.ûèìíñôêèçù.Add(value);
				}
			}
			this.UpdatePlanes();

			this.üìñéçñøâãéûò = null;
			this.ûèüûëàìþüì = null;
			this.ôîøïöü.Close();
			this.óððòåõìûðôùúÿ = "";
			// Setting 6 makes IsReconnecting false until Connect sets the counter back to 0.
			this.úìêéàëäþîññíâíçàâðôá = 6;
			this.àîòáþâÿúùëäãôöæêïñåë.Reset();
			this.ûüâõúòãñ.ClearDisplay();
			this.ûüâõúòãñ.planeList.RefreshList();
			this.ûüâõúòãñ.objectList.RefreshList();
			this.ûüâõúòãñ.JoinFSNetStatus("Disconnected from simulator");
		}

		public void ConnectToSimConnect()
		{
			if (!this.IsConnecting)
			{
				// The counter is zero-based, so a counter of 0 is shown as "(1/6)".
				this.ûüâõúòãñ.JoinFSNetStatus("Looking for simulator (" + (this.úìêéàëäþîññíâíçàâðôá + 1) + "/" + 6 + ")");
				try
				{
					// The int cast keeps only the low 32 bits of the tick count; Random.Next
					// excludes its upper bound, so each character falls between 'A' and 'Y'.
					Random random = new Random((int)DateTime.Now.Ticks);
					string text = "";
					for (int i = 0; i < 10; i++)
					{
						text += ((char)random.Next(65, 90)).ToString();
					}
					// Assigning the pipe makes IsConnecting true, so repeated calls skip this
					// block while the attempt is live.
					this.ûèüûëàìþüì = new PipeConn(this, this.ûüâõúòãñ, text);
					PasshashCaller.Read("AskSimConnect", 1);
				}
				catch (System.IO.FileNotFoundException)
				{
					// A FileNotFoundException is reported as SimConnect not being installed, and
					// the pipe field is cleared so IsConnecting depends only on ôîøïöü.
					this.ûüâõúòãñ.SimConnectNA();
					this.ûüâõúòãñ.JoinFSNetStatus("SimConnect not installed.");
					this.ûèüûëàìþüì = null;
				}
				catch (COMException com)
				{
					this.ûüâõúòãñ.COMMessage(com);
				}
				catch (Exception ex)
				{
					this.ûüâõúòãñ.JoinFSNetStatus("ERROR - Failed to initialize SimConnect. " + ex.Message);
					this.ûèüûëàìþüì = null;
				}
				// Runs whether or not the pipe attempt succeeded; ôîøïöü opens only when the
				// "XPlane" setting reads 1, and it defaults to 0.
				if (PasshashCaller.ReadInt32("XPlane", 0) == 1)
				{
					this.ôîøïöü.Open();
				}
			}
		}

		/// <summary>
		/// Returns simObjKey of the first entry whose p and p2 are exactly these two instances, or
		/// 0 when none matches.
		/// </summary>
		private int FindSimObjectKey(Plane p, Plane p2)
		{
			// Casting to object forces reference comparison, bypassing any == overload on Plane.
			EmuInfo emuInfo = this.áåÿíûååëíèèûí.Find((EmuInfo i) => { return (object)i.p == (object)p && (object)i.p2 == (object)p2; });
			if (emuInfo != null)
			{
				return emuInfo.simObjKey;
			}
			return 0;
		}

		private void ClearSimObjectKeys(Plane p)
		{
			// FindAll builds a separate list, so removing entries from áåÿíûååëíèèûí inside the
			// loop does not disturb the enumeration.
			foreach (EmuInfo info in this.áåÿíûååëíèèûí.FindAll(i => { return (object)i.p == (object)p; }))
			{
				this.áåÿíûååëíèèûí.Remove(info);
			}
		}
		/// <summary>
		/// Sorts the version keys ascending, scans down from the highest, and calls only the first
		/// handler whose key is at or below dataVersion. With keys {100, 10023}, version 10050 uses
		/// 10023 and version 5000 uses 100. Version 50, or an empty map, calls nothing and leaves
		/// the reader unread.
		/// </summary>
		public static void Read(short dataVersion, Dictionary<short, Handler> valueMap, BinaryReader reader)
		{
			// Keys are copied and sorted because Dictionary enumeration order is not guaranteed.
			List<short> list = new List<short>(valueMap.Keys);
			list.Sort();
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (dataVersion >= list[i])
				{
					valueMap[list[i]](dataVersion, reader);
					return;
				}
			}
		}

		/// <summary>
		/// Same selection as the non-generic overload, with the target passed by ref so the chosen
		/// handler fills it in place.
		/// </summary>
		public static void Read<T>(short dataVersion, Dictionary<short, Handler<T>> valueMap, BinaryReader reader, ref T t)
		{
			List<short> list = new List<short>(valueMap.Keys);
			list.Sort();
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (dataVersion >= list[i])
				{
					valueMap[list[i]](dataVersion, reader, ref t);
					return;
				}
			}
		}

		/// <summary>
		/// The order must match LOCDATARead: three positions read back as doubles, twelve attitude,
		/// velocity and rate values, ElevatorDeflection, then one flag byte.
		/// </summary>
		public static void Write(BinaryWriter writer, ref LOCDATA locData)
		{
			writer.Write(locData.PosZ);
			writer.Write(locData.PosY);
			writer.Write(locData.PosX);
			writer.Write(locData.Heading);
			writer.Write(locData.Bank);
			writer.Write(locData.Pitch);
			writer.Write(locData.VelocityZ);
			writer.Write(locData.VelocityY);
			writer.Write(locData.VelocityX);
			writer.Write(locData.BodyVelocityZ);
			writer.Write(locData.BodyVelocityY);
			writer.Write(locData.BodyVelocityX);
			writer.Write(locData.HeadingRate);
			writer.Write(locData.PitchRate);
			writer.Write(locData.BankRate);
			writer.Write(locData.ElevatorDeflection);
			byte b = 0;
			if (locData.IsSlewActive != 0) { b |= 1; }
			// Bit 2 carries the local "ElevationCorrection" setting (default 1) rather than a
			// field of locData; LOCDATARead decodes only bit 1.
			if (PasshashCaller.ReadInt32("ElevationCorrection", 1) == 1) { b |= 2; }
			writer.Write(b);
		}

		public static void LOCDATARead(short dataVersion, BinaryReader reader, ref LOCDATA locData)
		{
			locData.PosZ = reader.ReadDouble();
			locData.PosY = reader.ReadDouble();
			locData.PosX = reader.ReadDouble();
			locData.Heading = reader.ReadSingle();
			locData.Bank = reader.ReadSingle();
			locData.Pitch = reader.ReadSingle();
			locData.VelocityZ = reader.ReadSingle();
			locData.VelocityY = reader.ReadSingle();
			locData.VelocityX = reader.ReadSingle();
			locData.BodyVelocityZ = reader.ReadSingle();
			locData.BodyVelocityY = reader.ReadSingle();
			locData.BodyVelocityX = reader.ReadSingle();
			locData.HeadingRate = reader.ReadSingle();
			locData.PitchRate = reader.ReadSingle();
			locData.BankRate = reader.ReadSingle();
			// Streams older than version 10023 carry neither ElevatorDeflection nor the flag byte,
			// so both default to zero and slew reads as off.
			locData.ElevatorDeflection = dataVersion >= 10023 ? reader.ReadSingle() : 0f;
			byte flags = dataVersion >= 10023 ? reader.ReadByte() : (byte)0;
			locData.IsSlewActive = ((flags & 1) == 0 ? 0 : 1);
		}
		public static void Read(short dataVersion, BinaryReader reader, ref LOCDATA locData)
		{
			Read<LOCDATA>(dataVersion, çüæÿèãðäèûõáõõòúìçÿáòòâí, reader, ref locData);
		}

		/// <summary>
		/// Same layout as LOCDATA up to BankRate, then five control values through EncodeShort,
		/// ElevatorTrim, and the same flag byte.
		/// </summary>
		public static void Write(BinaryWriter writer, ref HBDATA hbData)
		{
			writer.Write(hbData.PosZ);
			writer.Write(hbData.PosY);
			writer.Write(hbData.PosX);
			writer.Write(hbData.Heading);
			writer.Write(hbData.Bank);
			writer.Write(hbData.Pitch);
			writer.Write(hbData.VelocityZ);
			writer.Write(hbData.VelocityY);
			writer.Write(hbData.VelocityX);
			writer.Write(hbData.BodyVelocityZ);
			writer.Write(hbData.BodyVelocityY);
			writer.Write(hbData.BodyVelocityX);
			writer.Write(hbData.HeadingRate);
			writer.Write(hbData.PitchRate);
			writer.Write(hbData.BankRate);
			writer.Write(EncodeShort(hbData.Elevator));
			writer.Write(EncodeShort(hbData.Aileron));
			writer.Write(EncodeShort(hbData.Rudder));
			writer.Write(EncodeShort(hbData.Spoilers));
			writer.Write(EncodeShort(hbData.Flaps));
			writer.Write(hbData.ElevatorTrim);
			byte b = 0;
			if (hbData.IsSlewActive != 0) { b |= 1; }
			if (PasshashCaller.ReadInt32("ElevationCorrection", 1) == 1) { b |= 2; }
			writer.Write(b);
		}

		public static void HBDATARead(short dataVersion, BinaryReader reader, ref HBDATA hbData)
		{
			hbData.PosZ = reader.ReadDouble();
			hbData.PosY = reader.ReadDouble();
			hbData.PosX = reader.ReadDouble();
			hbData.Heading = reader.ReadSingle();
			hbData.Bank = reader.ReadSingle();
			hbData.Pitch = reader.ReadSingle();
			hbData.VelocityZ = reader.ReadSingle();
			hbData.VelocityY = reader.ReadSingle();
			hbData.VelocityX = reader.ReadSingle();
			hbData.BodyVelocityZ = reader.ReadSingle();
			hbData.BodyVelocityY = reader.ReadSingle();
			hbData.BodyVelocityX = reader.ReadSingle();
			hbData.HeadingRate = reader.ReadSingle();
			hbData.PitchRate = reader.ReadSingle();
			hbData.BankRate = reader.ReadSingle();
			// Each control value is read as an Int16 and passed back through DecodeShort,
			// mirroring EncodeShort in Write.
			hbData.Elevator = DecodeShort(reader.ReadInt16());
			hbData.Aileron = DecodeShort(reader.ReadInt16());
			hbData.Rudder = DecodeShort(reader.ReadInt16());
			hbData.Spoilers = DecodeShort(reader.ReadInt16());
			hbData.Flaps = DecodeShort(reader.ReadInt16());
			// As with LOCDATA, ElevatorTrim and the flag byte exist only from version 10023; older
			// data yields zero trim and no slew.
			hbData.ElevatorTrim = dataVersion >= 10023 ? reader.ReadSingle() : 0f;
			byte flags = dataVersion >= 10023 ? reader.ReadByte() : (byte)0;
			hbData.IsSlewActive = ((flags & 1) == 0 ? 0 : 1);
		}
		public static void Read(short dataVersion, BinaryReader reader, ref HBDATA hbData)
		{
			Read<HBDATA>(dataVersion, ôäáàÿïñÿääÿõáïôàôóêïæöþç, reader, ref hbData);
		}

		/// <summary>
		/// A flag byte comes first (bit 1 reverse thrust, bit 2 autothrottle), then eight encoded
		/// values: throttles 1–4, mixtures 1–2, propellers 1–2.
		/// </summary>
		public static void Write(BinaryWriter writer, ref CTLDATA ctlData)
		{
			byte b = 0;
			if (ctlData.ReverseThrust != 0) { b |= 1; }
			if (ctlData.Autothrottle != 0) { b |= 2; }
			writer.Write(b);
			writer.Write(EncodeShort(ctlData.Throttle1));
			writer.Write(EncodeShort(ctlData.Throttle2));
			writer.Write(EncodeShort(ctlData.Throttle3));
			writer.Write(EncodeShort(ctlData.Throttle4));
			writer.Write(EncodeShort(ctlData.Mixture1));
			writer.Write(EncodeShort(ctlData.Mixture2));
			writer.Write(EncodeShort(ctlData.Propeller1));
			writer.Write(EncodeShort(ctlData.Propeller2));
		}

		/// <summary>
		/// dataVersion is not consulted, so this layout is fixed for every version that maps to it.
		/// </summary>
		public static void CTLDATARead(short dataVersion, BinaryReader reader, ref CTLDATA ctlData)
		{
			byte flags = reader.ReadByte();
			ctlData.ReverseThrust = ((flags & 1) == 0 ? 0 : 1);
			ctlData.Autothrottle = ((flags & 2) == 0 ? 0 : 1);
			ctlData.Throttle1 = DecodeShort(reader.ReadInt16());
			ctlData.Throttle2 = DecodeShort(reader.ReadInt16());
			ctlData.Throttle3 = DecodeShort(reader.ReadInt16());
			ctlData.Throttle4 = DecodeShort(reader.ReadInt16());
			ctlData.Mixture1 = DecodeShort(reader.ReadInt16());
			ctlData.Mixture2 = DecodeShort(reader.ReadInt16());
			ctlData.Propeller1 = DecodeShort(reader.ReadInt16());
			ctlData.Propeller2 = DecodeShort(reader.ReadInt16());
		}
		public static void Read(short dataVersion, BinaryReader reader, ref CTLDATA ctlData)
		{
			Read<CTLDATA>(dataVersion, ééøÿáîÿóîïñûöóóõðë, reader, ref ctlData);
		}

		/// <summary>
		/// Flag byte with door in bit 1 and canopy in bit 2, followed by the encoded wing-fold and
		/// tail-hook values.
		/// </summary>
		public static void Write(BinaryWriter writer, ref AUXDATA auxData)
		{
			byte b = 0;
			if (auxData.DoorOpen != 0) { b |= 1; }
			if (auxData.CanopyOpen != 0) { b |= 2; }
			writer.Write(b);
			writer.Write(EncodeShort(auxData.WingFold));
			writer.Write(EncodeShort(auxData.TailHook));
		}

		public static void AUXDATARead(short dataVersion, BinaryReader reader, ref AUXDATA auxData)
		{
			byte flags = reader.ReadByte();
			auxData.DoorOpen = ((flags & 1) == 0 ? 0 : 1);
			auxData.CanopyOpen = ((flags & 2) == 0 ? 0 : 1);
			auxData.WingFold = DecodeShort(reader.ReadInt16());
			auxData.TailHook = DecodeShort(reader.ReadInt16());
		}
		public static void Read(short dataVersion, BinaryReader reader, ref AUXDATA auxData)
		{
			Read<AUXDATA>(dataVersion, õíþëãèúíòôëðàáõóñâüêðïø, reader, ref auxData);
		}

		/// <summary>
		/// Three flag bytes come first, then narrowed numeric fields, then full-width control,
		/// wind, load and gear values.
		/// </summary>
		public static void Write(BinaryWriter writer, ref STATEDATA stateData)
		{
			byte b = 0;
			if (stateData.EngineOn != 0) { b |= 1; }
			// Continuous values become single bits by threshold: SpoilersHandle 0.6 sets bit 2 but
			// 0.5 does not; GearPosition 51 sets bit 8 but 50 does not.
			if (stateData.SpoilersHandle > 0.5f) { b |= 2; }
			if (stateData.ParkingBrake != 0) { b |= 4; }
			if (stateData.GearPosition > 50) { b |= 8; }
			if (stateData.IsSlewActive != 0) { b |= 16; }
			if (stateData.SmokeOn != 0) { b |= 32; }
			if (stateData.OnGround != 0) { b |= 64; }
			if (stateData.TailhookDown != 0) { b |= 128; }
			writer.Write(b);
			b = 0;
			if (stateData.LightNav != 0) { b |= 1; }
			if (stateData.LightBeacon != 0) { b |= 2; }
			if (stateData.LightLanding != 0) { b |= 4; }
			if (stateData.LightTaxi != 0) { b |= 8; }
			if (stateData.LightStrobe != 0) { b |= 16; }
			if (stateData.LightPanel != 0) { b |= 32; }
			if (stateData.LightStrobe != 0) { b |= 64; }
			if (stateData.LightWing != 0) { b |= 128; }
			writer.Write(b);
			b = 0;
			if (stateData.LightLogo != 0) { b |= 1; }
			if (stateData.LightCabin != 0) { b |= 2; }
			if (stateData.LightRecognition != 0) { b |= 4; }
			// Bit 8 marks any EngineType other than 1.
			if (stateData.EngineType != 1) { b |= 8; }
			writer.Write(b);
			writer.Write((byte)stateData.FlapsIndex);
			writer.Write((ushort)stateData.Transponder);
			// Scaling by 16 keeps a sixteenth of a unit after truncation: 122.8 × 16 ≈ 1964.8,
			// which is stored as 1964, and 1964 / 16 gives back 122.75.
			writer.Write((ushort)(stateData.ComFrequency * 16f));
			writer.Write((byte)stateData.Throttle);
			writer.Write((byte)stateData.Mixture);
			writer.Write((byte)stateData.Propeller);
			writer.Write((short)stateData.EngineRpm1);
			writer.Write((short)stateData.EngineRpm2);
			writer.Write((short)stateData.EngineRpm3);
			writer.Write((short)stateData.EngineRpm4);
			writer.Write(stateData.ElevatorPosition);
			writer.Write(stateData.AileronPosition);
			writer.Write(stateData.RudderPosition);
			writer.Write(stateData.ElevatorTrimPosition);
			writer.Write(stateData.AileronTrimPosition);
			writer.Write(stateData.RudderTrimPosition);
			writer.Write(stateData.SpoilerPosition);
			writer.Write(stateData.FlapsLeftPosition);
			writer.Write(stateData.FlapsRightPosition);
			writer.Write(stateData.SteeringPosition);
			writer.Write(stateData.ElevatorDeflection);
			writer.Write(stateData.WindX);
			writer.Write(stateData.WindY);
			writer.Write(stateData.WindZ);
			writer.Write((short)stateData.FuelQuantity);
			// Shifting right by 2 stores a quarter of GrossWeight and drops the two low bits: both
			// 8000 and 8003 become 2000.
			writer.Write((short)(stateData.GrossWeight >> 2));
			writer.Write((short)stateData.CenterOfGravity);
			writer.Write((short)stateData.FuelFlow);
			writer.Write(stateData.GearLeftPosition);
			writer.Write(stateData.GearCenterPosition);
			writer.Write(stateData.GearRightPosition);
			writer.Write(stateData.WheelRpmLeft);
			writer.Write(stateData.WheelRpmCenter);
			writer.Write(stateData.WheelRpmRight);
		}
	}
}
