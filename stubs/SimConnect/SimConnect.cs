// Stand-in for the simulator's managed client library (Microsoft.FlightSimulator.SimConnect) and for the
// simulator itself, so that the program runs without a simulator. It holds only the members the program
// calls. Inside is a small in-process simulator: the user's aircraft and every object the program creates.
// It starts with weather of its own (one METAR), replaced by what the program sets.
// Data requests are answered from that state, laid out by the datum names, units and types the program
// registered; SetDataOnSimObject and client events change it; objects move along their velocity each frame.
// Replies are queued and the message given to the constructor is posted to the window; ReceiveMessage
// raises the queued events on the caller's thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Microsoft.FlightSimulator.SimConnect
{
	public enum SIMCONNECT_DATATYPE { INT32, FLOAT32, FLOAT64, STRING8, STRING32, STRING64, STRING256, WAYPOINT }
	public enum SIMCONNECT_EXCEPTION : uint { NONE, UNRECOGNIZED_ID, VERSION_MISMATCH, WEATHER_INVALID_METAR, WEATHER_UNABLE_TO_GET_OBSERVATION, CREATE_OBJECT_FAILED }
	public enum SIMCONNECT_PERIOD { ONCE }
	public enum SIMCONNECT_DATA_REQUEST_FLAG { DEFAULT }
	public enum SIMCONNECT_DATA_SET_FLAG { DEFAULT }
	public enum SIMCONNECT_EVENT_FLAG { DEFAULT }
	public enum SIMCONNECT_SIMOBJECT_TYPE { ALL }
	public enum SIMCONNECT_WAYPOINT_FLAGS : uint { SPEED_REQUESTED = 4 }

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct SIMCONNECT_DATA_INITPOSITION
	{
		public double Latitude, Longitude, Altitude, Pitch, Bank, Heading;
		public uint OnGround, Airspeed;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct SIMCONNECT_DATA_WAYPOINT
	{
		public double Latitude, Longitude;
		public uint Flags;
		public double percentThrottle;
	}

	/// <summary>
	/// The real managed SIMCONNECT_RECV carries dwSize, dwVersion and dwID, while this stub's base
	/// class and the classes derived from it hold none of these.
	/// </summary>
	public class SIMCONNECT_RECV { }
	public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV
	{
		public string szApplicationName;
		public uint dwApplicationVersionMajor, dwApplicationVersionMinor, dwApplicationBuildMajor, dwApplicationBuildMinor;
		public uint dwSimConnectVersionMajor, dwSimConnectVersionMinor, dwSimConnectBuildMajor, dwSimConnectBuildMinor;
	}
	public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV { public uint dwException, dwSendID; }
	public class SIMCONNECT_RECV_EVENT : SIMCONNECT_RECV { public uint uGroupID, uEventID, dwData; }
	public class SIMCONNECT_RECV_EVENT_FRAME : SIMCONNECT_RECV_EVENT { public float fFrameRate, fSimSpeed; }
	public class SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE : SIMCONNECT_RECV_EVENT { }
	public class SIMCONNECT_RECV_ASSIGNED_OBJECT_ID : SIMCONNECT_RECV { public uint dwRequestID, dwObjectID; }
	public class SIMCONNECT_RECV_WEATHER_OBSERVATION : SIMCONNECT_RECV { public uint dwRequestID; public string szMetar; }
	public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
	{
		public uint dwRequestID, dwObjectID, dwDefineID, dwFlags, dwentrynumber, dwoutof, dwDefineCount;
		public object[] dwData;
	}
	public class SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE : SIMCONNECT_RECV_SIMOBJECT_DATA { }

	public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
	public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
	public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
	public delegate void RecvEventEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT data);
	public delegate void RecvEventFrameEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT_FRAME data);
	public delegate void RecvEventObjectAddremoveEventHandler(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE data);
	public delegate void RecvAssignedObjectIdEventHandler(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data);
	public delegate void RecvWeatherObservationEventHandler(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION data);
	public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);
	public delegate void RecvSimobjectDataBytypeEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data);

	/// <summary>One object of the stand-in simulator: its variables by upper-case datum name, numbers held in
	/// base units (radians, metres, m/s), texts as given. Tests read them through SimConnect.StandInObjects.</summary>
	public sealed class StandInObject
	{
		public readonly uint Id;
		public readonly List<string> Events = new List<string>();
		internal readonly Dictionary<string, double> values = new Dictionary<string, double>();
		internal readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		internal StandInObject(uint id) { Id = id; }

		public string Title { get { return Text("TITLE"); } }
		public double Latitude { get { return Value("PLANE LATITUDE", "degrees"); } }
		public double Longitude { get { return Value("PLANE LONGITUDE", "degrees"); } }
		public double Altitude { get { return Value("PLANE ALTITUDE", "meters"); } }

		public double Value(string datum, string units)
		{
			lock (World.sync) { double v; values.TryGetValue(Key(datum), out v); return v / Scale(units); }
		}

		public string Text(string datum)
		{
			lock (World.sync) { string s; return texts.TryGetValue(Key(datum), out s) ? s : ""; }
		}

		internal void Set(string datum, double value, string units) { values[Key(datum)] = value * Scale(units); }

		internal static string Key(string datum) { return datum.Trim().ToUpperInvariant(); }

		/// <summary>Factor from the given units to the base unit the value is held in.</summary>
		internal static double Scale(string units)
		{
			switch ((units ?? "").Trim().ToLowerInvariant())
			{
				case "degrees": case "degree": return Math.PI / 180;
				case "feet": case "foot": return 0.3048;
				case "knots": return 1852.0 / 3600;
				case "feet/minute": return 0.3048 / 60;
				case "percent": return 0.01;
				default: return 1;
			}
		}
	}

	/// <summary>The simulated world, shared by all connections in the process.</summary>
	static class World
	{
		internal static readonly object sync = new object();
		internal static readonly List<StandInObject> objects = new List<StandInObject>();
		internal static readonly List<SimConnect> clients = new List<SimConnect>();
		internal static readonly Dictionary<string, string> metars = new Dictionary<string, string>();
		internal static string lastMetar;
		internal static bool globalWeather;
		internal static StandInObject user;
		static uint nextId = 1;
		static Timer timer;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double lastTick;
		const double EarthRadius = 6371000;

		static World()
		{
			// The user's aircraft at the start of a session: airborne, heading east at 60 m/s.
			user = Create("Stand-in Aircraft", "STANDIN", "Airplane", new SIMCONNECT_DATA_INITPOSITION
				{ Latitude = 51.47, Longitude = -0.45, Altitude = 3000, Heading = 90, Airspeed = 117 });
			user.Set("IS USER SIM", 1, null);
			// The simulator's own weather, observed when it starts, until the program sets another.
			metars["EGLL"] = lastMetar = "EGLL " + DateTime.UtcNow.ToString("ddHHmm") + "Z 24012KT 9999 SCT035 11/06 Q1018";
		}

		internal static StandInObject Create(string title, string tail, string category, SIMCONNECT_DATA_INITPOSITION p)
		{
			StandInObject o = new StandInObject(nextId++);
			o.texts["TITLE"] = title;
			o.texts["ATC ID"] = tail ?? "";
			o.texts["CATEGORY"] = category;
			o.Set("PLANE LATITUDE", p.Latitude, "degrees");
			o.Set("PLANE LONGITUDE", p.Longitude, "degrees");
			o.Set("PLANE ALTITUDE", p.Altitude, "feet");
			o.Set("PLANE PITCH DEGREES", p.Pitch, "degrees");
			o.Set("PLANE BANK DEGREES", p.Bank, "degrees");
			o.Set("PLANE HEADING DEGREES TRUE", p.Heading, "degrees");
			o.Set("SIM ON GROUND", p.OnGround, null);
			o.Set("VELOCITY BODY Z", p.Airspeed, "knots");
			objects.Add(o);
			return o;
		}

		internal static StandInObject Find(uint id)
		{
			return id == 0 ? user : objects.Find(o => o.Id == id);
		}

		internal static void Join(SimConnect client)
		{
			clients.Add(client);
			if (timer == null) timer = new Timer(Tick, null, 33, 33);
		}

		internal static void Leave(SimConnect client)
		{
			clients.Remove(client);
			if (clients.Count == 0 && timer != null) { timer.Dispose(); timer = null; }
		}

		/// <summary>One simulator frame: every object moves along its body velocity turned to the world frame.</summary>
		static void Tick(object state)
		{
			lock (sync)
			{
				double now = clock.Elapsed.TotalSeconds, dt = now - lastTick;
				lastTick = now;
				if (dt <= 0 || dt > 1) return;
				foreach (StandInObject o in objects)
				{
					double h = o.Value("PLANE HEADING DEGREES TRUE", null), lat = o.Value("PLANE LATITUDE", null);
					double bx = o.Value("VELOCITY BODY X", null), by = o.Value("VELOCITY BODY Y", null), bz = o.Value("VELOCITY BODY Z", null);
					double east = bx * Math.Cos(h) + bz * Math.Sin(h), north = bz * Math.Cos(h) - bx * Math.Sin(h);
					o.Set("VELOCITY WORLD X", east, null);
					o.Set("VELOCITY WORLD Y", by, null);
					o.Set("VELOCITY WORLD Z", north, null);
					o.Set("PLANE LATITUDE", lat + north * dt / EarthRadius, null);
					o.Set("PLANE LONGITUDE", o.Value("PLANE LONGITUDE", null) + east * dt / (EarthRadius * Math.Max(Math.Cos(lat), 0.01)), null);
					o.Set("PLANE ALTITUDE", o.Value("PLANE ALTITUDE", null) + by * dt, null);
					o.Set("PLANE ALT ABOVE GROUND", o.Value("PLANE ALTITUDE", null), null); // the ground is at sea level
				}
				foreach (SimConnect c in clients) c.Frame((float)(1 / dt));
			}
		}

		internal static double Distance(StandInObject a, StandInObject b)
		{
			double la = a.Value("PLANE LATITUDE", null), lb = b.Value("PLANE LATITUDE", null);
			double dlat = lb - la, dlon = b.Value("PLANE LONGITUDE", null) - a.Value("PLANE LONGITUDE", null);
			double s = Math.Sin(dlat / 2) * Math.Sin(dlat / 2) + Math.Cos(la) * Math.Cos(lb) * Math.Sin(dlon / 2) * Math.Sin(dlon / 2);
			return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(s)));
		}

		// What a client event does to the object it is sent to: '=' sets the variable to the data times k
		// (in the units given), 't' toggles it, 'b' toggles bit k, '+' adds k, '1'/'0' set it on/off.
		static readonly object[][] effects =
		{
			new object[] { "GEAR_SET", "GEAR HANDLE POSITION", null, '=', 1.0 },
			new object[] { "XPNDR_SET", "TRANSPONDER CODE:1", null, '=', 1.0 },
			new object[] { "COM_RADIO_SET", "COM ACTIVE FREQUENCY:1", null, '=', 1.0 },
			new object[] { "COM2_RADIO_SET", "COM ACTIVE FREQUENCY:2", null, '=', 1.0 },
			new object[] { "NAV1_RADIO_SET", "NAV ACTIVE FREQUENCY:1", null, '=', 1.0 },
			new object[] { "NAV2_RADIO_SET", "NAV ACTIVE FREQUENCY:2", null, '=', 1.0 },
			new object[] { "COM_STBY_RADIO_SET", "COM STANDBY FREQUENCY:1", null, '=', 1.0 },
			new object[] { "COM2_STBY_RADIO_SET", "COM STANDBY FREQUENCY:2", null, '=', 1.0 },
			new object[] { "NAV1_STBY_SET", "NAV STANDBY FREQUENCY:1", null, '=', 1.0 },
			new object[] { "NAV2_STBY_SET", "NAV STANDBY FREQUENCY:2", null, '=', 1.0 },
			new object[] { "VOR1_SET", "NAV OBS:1", "degrees", '=', 1.0 },
			new object[] { "VOR2_SET", "NAV OBS:2", "degrees", '=', 1.0 },
			new object[] { "HEADING_BUG_SET", "AUTOPILOT HEADING LOCK DIR", "degrees", '=', 1.0 },
			new object[] { "AP_ALT_VAR_SET_ENGLISH", "AUTOPILOT ALTITUDE LOCK VAR", "feet", '=', 1.0 },
			new object[] { "AP_VS_VAR_SET_ENGLISH", "AUTOPILOT VERTICAL HOLD VAR", "feet/minute", '=', 1.0 },
			new object[] { "AP_SPD_VAR_SET", "AUTOPILOT AIRSPEED HOLD VAR", "knots", '=', 1.0 },
			new object[] { "KOHLSMAN_SET", "KOHLSMAN SETTING MB", null, '=', 1.0 / 16 },
			new object[] { "AVIONICS_MASTER_SET", "AVIONICS MASTER SWITCH", null, '=', 1.0 },
			new object[] { "PITOT_HEAT_SET", "PITOT HEAT", null, '=', 1.0 },
			new object[] { "TOGGLE_MASTER_BATTERY", "ELECTRICAL MASTER BATTERY", null, 't', 1.0 },
			new object[] { "PARKING_BRAKES", "BRAKE PARKING POSITION", null, 't', 1.0 },
			new object[] { "AP_MASTER", "AUTOPILOT MASTER", null, 't', 1.0 },
			new object[] { "SMOKE_TOGGLE", "SMOKE ENABLE", null, 't', 1.0 },
			new object[] { "SMOKE_ON", "SMOKE ENABLE", null, '1', 1.0 },
			new object[] { "SMOKE_OFF", "SMOKE ENABLE", null, '0', 1.0 },
			new object[] { "FLAPS_INCR", "FLAPS HANDLE INDEX", null, '+', 1.0 },
			new object[] { "FLAPS_DECR", "FLAPS HANDLE INDEX", null, '+', -1.0 },
			new object[] { "TOGGLE_NAV_LIGHTS", "LIGHT STATES", null, 'b', 1.0 },
			new object[] { "TOGGLE_BEACON_LIGHTS", "LIGHT STATES", null, 'b', 2.0 },
			new object[] { "LANDING_LIGHTS_TOGGLE", "LIGHT STATES", null, 'b', 4.0 },
			new object[] { "TOGGLE_TAXI_LIGHTS", "LIGHT STATES", null, 'b', 8.0 },
			new object[] { "STROBES_TOGGLE", "LIGHT STATES", null, 'b', 16.0 },
			new object[] { "PANEL_LIGHTS_TOGGLE", "LIGHT STATES", null, 'b', 32.0 },
			new object[] { "TOGGLE_RECOGNITION_LIGHTS", "LIGHT STATES", null, 'b', 64.0 },
			new object[] { "TOGGLE_WING_LIGHTS", "LIGHT STATES", null, 'b', 128.0 },
			new object[] { "TOGGLE_LOGO_LIGHTS", "LIGHT STATES", null, 'b', 256.0 },
			new object[] { "TOGGLE_CABIN_LIGHTS", "LIGHT STATES", null, 'b', 512.0 },
		};

		/// <summary>Records the event on the object and applies its effect, if it has one.</summary>
		internal static void Apply(StandInObject o, string name, uint data)
		{
			o.Events.Add(name + "=" + data);
			foreach (object[] e in effects)
			{
				if ((string)e[0] != name) continue;
				string datum = (string)e[1], units = (string)e[2];
				double k = (double)e[4], v = o.Value(datum, units);
				switch ((char)e[3])
				{
					case '=': v = (int)data * k; break;
					case 't': v = v != 0 ? 0 : 1; break;
					case 'b': v = (int)v ^ (int)k; break;
					case '+': v = Math.Max(0, v + k); break;
					case '1': v = 1; break;
					case '0': v = 0; break;
				}
				o.Set(datum, v, units);
			}
		}
	}

	/// <summary>One connection to the stand-in simulator.</summary>
	public class SimConnect : IDisposable
	{
		public const uint SIMCONNECT_UNUSED = 0xFFFFFFFF;
		public const uint SIMCONNECT_GROUP_PRIORITY_HIGHEST = 1;

		public event RecvOpenEventHandler OnRecvOpen;
#pragma warning disable CS0067 // the stand-in simulator never quits
		public event RecvQuitEventHandler OnRecvQuit;
#pragma warning restore CS0067
		public event RecvExceptionEventHandler OnRecvException;
		public event RecvEventEventHandler OnRecvEvent;
		public event RecvEventFrameEventHandler OnRecvEventFrame;
		public event RecvEventObjectAddremoveEventHandler OnRecvEventObjectAddremove;
		public event RecvAssignedObjectIdEventHandler OnRecvAssignedObjectId;
		public event RecvWeatherObservationEventHandler OnRecvWeatherObservation;
		public event RecvSimobjectDataEventHandler OnRecvSimobjectData;
		public event RecvSimobjectDataBytypeEventHandler OnRecvSimobjectDataBytype;

		struct Datum { public string name, units; public SIMCONNECT_DATATYPE type; }

		readonly IntPtr hWnd;
		readonly uint message;
		readonly EventWaitHandle handle;
		readonly Queue<Action> queue = new Queue<Action>();
		bool posted, framePending;
		uint sendId;
		readonly Dictionary<uint, List<Datum>> definitions = new Dictionary<uint, List<Datum>>();
		readonly Dictionary<uint, Type> structs = new Dictionary<uint, Type>();
		readonly Dictionary<uint, string> eventNames = new Dictionary<uint, string>();
		readonly Dictionary<uint, uint> eventGroups = new Dictionary<uint, uint>();
		readonly Dictionary<string, uint> systemEvents = new Dictionary<string, uint>();
		static MethodInfo monoPost;
		static readonly bool mono = Type.GetType("Mono.Runtime") != null;

		/// <summary>The objects of the stand-in simulator, the user's aircraft first (for tests).</summary>
		public static StandInObject[] StandInObjects
		{
			get { lock (World.sync) return World.objects.ToArray(); }
		}

		/// <summary>
		/// Connecting never fails in this stub. The name and config index are ignored, the
		/// connection joins the in-process world and an open reply is queued at once. The real
		/// constructor throws a COMException when no simulator is running.
		/// </summary>
		public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
		{
			this.hWnd = hWnd;
			message = UserEventWin32;
			handle = hEventHandle as EventWaitHandle;
			Version v = typeof(SimConnect).Assembly.GetName().Version;
			SIMCONNECT_RECV_OPEN open = new SIMCONNECT_RECV_OPEN
			{
				szApplicationName = "SimConnect stand-in",
				dwApplicationVersionMajor = (uint)v.Major, dwApplicationVersionMinor = (uint)v.Minor,
				dwApplicationBuildMajor = (uint)v.Build, dwApplicationBuildMinor = (uint)v.Revision,
				dwSimConnectVersionMajor = (uint)v.Major, dwSimConnectVersionMinor = (uint)v.Minor,
				dwSimConnectBuildMajor = (uint)v.Build, dwSimConnectBuildMinor = (uint)v.Revision,
			};
			lock (World.sync)
			{
				World.Join(this);
				Enqueue(() => OnRecvOpen?.Invoke(this, open));
			}
		}

		public void Dispose()
		{
			lock (World.sync) World.Leave(this);
		}

		static uint Id(Enum e) { return unchecked((uint)Convert.ToInt64(e)); }

		List<Datum> Definition(uint id)
		{
			List<Datum> list;
			if (!definitions.TryGetValue(id, out list)) definitions[id] = list = new List<Datum>();
			return list;
		}

		public void AddToDataDefinition(Enum DefineID, string DatumName, string UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
		{
			lock (World.sync) Definition(Id(DefineID)).Add(new Datum { name = StandInObject.Key(DatumName), units = UnitsName, type = DatumType });
		}

		public void RegisterDataDefineStruct<T>(Enum dwID)
		{
			lock (World.sync) structs[Id(dwID)] = typeof(T);
		}

		public void MapClientEventToSimEvent(Enum EventID, string EventName)
		{
			lock (World.sync) eventNames[Id(EventID)] = EventName.ToUpperInvariant();
		}

		public void AddClientEventToNotificationGroup(Enum GroupID, Enum EventID, bool bMaskable)
		{
			lock (World.sync) eventGroups[Id(EventID)] = Id(GroupID);
		}

		/// <summary>
		/// The body is empty, so group priorities are ignored and notifications come in the order
		/// they were queued. The real call sets the priority the simulator uses for that group.
		/// </summary>
		public void SetNotificationGroupPriority(Enum GroupID, uint uPriority)
		{
		}

		public void SubscribeToSystemEvent(Enum EventID, string SystemEventName)
		{
			lock (World.sync) systemEvents[SystemEventName.ToUpperInvariant()] = Id(EventID);
		}

		/// <summary>
		/// Only event names listed in the effects table change a variable here. Any other mapped
		/// event is just recorded in Events and does nothing, while the real simulator carries out
		/// every event it knows. The group ID and flags are ignored.
		/// </summary>
		public void TransmitClientEvent(uint ObjectID, Enum EventID, uint dwData, Enum GroupID, SIMCONNECT_EVENT_FLAG Flags)
		{
			lock (World.sync)
			{
				StandInObject o = World.Find(ObjectID);
				string name;
				if (o == null || !eventNames.TryGetValue(Id(EventID), out name)) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID); return; }
				World.Apply(o, name, dwData);
				// What happens to the user's aircraft is told to the other connections that listen for it
				// (as if the user did it); the sender is not told of its own event.
				if (o == World.user)
					foreach (SimConnect c in World.clients) if (c != this) c.Notify(name, dwData);
			}
		}

		void Notify(string name, uint data)
		{
			foreach (KeyValuePair<uint, string> e in eventNames)
			{
				uint group;
				if (e.Value != name || !eventGroups.TryGetValue(e.Key, out group)) continue;
				SIMCONNECT_RECV_EVENT recv = new SIMCONNECT_RECV_EVENT { uGroupID = group, uEventID = e.Key, dwData = data };
				Enqueue(() => OnRecvEvent?.Invoke(this, recv));
			}
		}

		public void SetDataOnSimObject(Enum DefineID, uint ObjectID, SIMCONNECT_DATA_SET_FLAG Flags, object pDataSet)
		{
			lock (World.sync)
			{
				StandInObject o = World.Find(ObjectID);
				if (o == null) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID); return; }
				List<Datum> list = Definition(Id(DefineID));
				object[] waypoints = pDataSet as object[];
				if (waypoints != null)
				{
					// A waypoint list is kept as its length.
					if (list.Count > 0) o.Set(list[0].name, waypoints.Length, null);
					return;
				}
				byte[] buffer = new byte[Marshal.SizeOf(pDataSet)];
				GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				try { Marshal.StructureToPtr(pDataSet, pin.AddrOfPinnedObject(), false); }
				finally { pin.Free(); }
				int at = 0;
				foreach (Datum d in list)
				{
					int size = Size(d.type);
					if (at + size > buffer.Length) break;
					switch (d.type)
					{
						case SIMCONNECT_DATATYPE.INT32: o.Set(d.name, BitConverter.ToInt32(buffer, at), d.units); break;
						case SIMCONNECT_DATATYPE.FLOAT32: o.Set(d.name, BitConverter.ToSingle(buffer, at), d.units); break;
						case SIMCONNECT_DATATYPE.FLOAT64: o.Set(d.name, BitConverter.ToDouble(buffer, at), d.units); break;
						case SIMCONNECT_DATATYPE.WAYPOINT: break;
						default:
							int end = Array.IndexOf(buffer, (byte)0, at, size);
							o.texts[d.name] = Encoding.Default.GetString(buffer, at, (end < 0 ? at + size : end) - at);
							break;
					}
					at += size;
				}
			}
		}

		static int Size(SIMCONNECT_DATATYPE type)
		{
			switch (type)
			{
				case SIMCONNECT_DATATYPE.INT32: case SIMCONNECT_DATATYPE.FLOAT32: return 4;
				case SIMCONNECT_DATATYPE.FLOAT64: case SIMCONNECT_DATATYPE.STRING8: return 8;
				case SIMCONNECT_DATATYPE.STRING32: return 32;
				case SIMCONNECT_DATATYPE.STRING64: return 64;
				case SIMCONNECT_DATATYPE.STRING256: return 256;
				default: return 0;
			}
		}

		/// <summary>The object's variables laid out by the definition, marshalled into the registered struct.</summary>
		object Read(uint define, StandInObject o)
		{
			List<Datum> list = Definition(define);
			Type type;
			structs.TryGetValue(define, out type);
			int total = 0;
			foreach (Datum d in list) total += Size(d.type);
			byte[] buffer = new byte[Math.Max(total, type != null ? Marshal.SizeOf(type) : 0)];
			int at = 0;
			foreach (Datum d in list)
			{
				double v;
				o.values.TryGetValue(d.name, out v);
				v /= StandInObject.Scale(d.units);
				switch (d.type)
				{
					case SIMCONNECT_DATATYPE.INT32: BitConverter.GetBytes(unchecked((int)(long)Math.Round(v))).CopyTo(buffer, at); break;
					case SIMCONNECT_DATATYPE.FLOAT32: BitConverter.GetBytes((float)v).CopyTo(buffer, at); break;
					case SIMCONNECT_DATATYPE.FLOAT64: BitConverter.GetBytes(v).CopyTo(buffer, at); break;
					case SIMCONNECT_DATATYPE.WAYPOINT: break;
					default:
						byte[] text = Encoding.Default.GetBytes(o.Text(d.name));
						Array.Copy(text, 0, buffer, at, Math.Min(text.Length, Size(d.type) - 1));
						break;
				}
				at += Size(d.type);
			}
			if (type == null) return buffer;
			GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try { return Marshal.PtrToStructure(pin.AddrOfPinnedObject(), type); }
			finally { pin.Free(); }
		}

		/// <summary>
		/// The reply is queued right away and only once. The flags, origin, interval and limit are
		/// ignored, whereas the real call can delay, repeat and limit replies by them.
		/// </summary>
		public void RequestDataOnSimObject(Enum RequestID, Enum DefineID, uint ObjectID, SIMCONNECT_PERIOD Period, SIMCONNECT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
		{
			lock (World.sync)
			{
				StandInObject o = World.Find(ObjectID);
				if (o == null) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID); return; }
				SIMCONNECT_RECV_SIMOBJECT_DATA data = new SIMCONNECT_RECV_SIMOBJECT_DATA();
				Fill(data, Id(RequestID), Id(DefineID), o, 1, 1);
				Enqueue(() => OnRecvSimobjectData?.Invoke(this, data));
			}
		}

		public void RequestDataOnSimObjectType(Enum RequestID, Enum DefineID, uint dwRadiusMeters, SIMCONNECT_SIMOBJECT_TYPE type)
		{
			lock (World.sync)
			{
				// A radius of zero means the user's aircraft only.
				List<StandInObject> found = World.objects.FindAll(o => dwRadiusMeters == 0 ? o == World.user : World.Distance(World.user, o) <= dwRadiusMeters);
				for (int i = 0; i < found.Count; i++)
				{
					SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data = new SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE();
					Fill(data, Id(RequestID), Id(DefineID), found[i], (uint)i + 1, (uint)found.Count);
					Enqueue(() => OnRecvSimobjectDataBytype?.Invoke(this, data));
				}
			}
		}

		void Fill(SIMCONNECT_RECV_SIMOBJECT_DATA data, uint request, uint define, StandInObject o, uint entry, uint outOf)
		{
			data.dwRequestID = request;
			data.dwObjectID = o.Id;
			data.dwDefineID = define;
			data.dwentrynumber = entry;
			data.dwoutof = outOf;
			data.dwDefineCount = (uint)Definition(define).Count;
			data.dwData = new object[] { Read(define, o) };
		}

		/// <summary>
		/// Any non-empty title creates an aircraft here. The real simulator fails with
		/// CREATE_OBJECT_FAILED when no installed aircraft has that container title.
		/// </summary>
		public void AICreateNonATCAircraft(string szContainerTitle, string szTailNumber, SIMCONNECT_DATA_INITPOSITION InitPos, Enum RequestID)
		{
			Create(szContainerTitle, szTailNumber, "Airplane", InitPos, RequestID);
		}

		public void AICreateSimulatedObject(string szContainerTitle, SIMCONNECT_DATA_INITPOSITION InitPos, Enum RequestID)
		{
			Create(szContainerTitle, "", "SimpleObject", InitPos, RequestID);
		}

		void Create(string title, string tail, string category, SIMCONNECT_DATA_INITPOSITION position, Enum request)
		{
			lock (World.sync)
			{
				if (string.IsNullOrEmpty(title)) { Fail(SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED); return; }
				StandInObject o = World.Create(title, tail, category, position);
				SIMCONNECT_RECV_ASSIGNED_OBJECT_ID assigned = new SIMCONNECT_RECV_ASSIGNED_OBJECT_ID { dwRequestID = Id(request), dwObjectID = o.Id };
				Enqueue(() => OnRecvAssignedObjectId?.Invoke(this, assigned));
				foreach (SimConnect c in World.clients) c.AddRemove("OBJECTADDED", o.Id);
			}
		}

		void AddRemove(string name, uint objectId)
		{
			uint id;
			if (!systemEvents.TryGetValue(name, out id)) return;
			SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE recv = new SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE { uEventID = id, dwData = objectId };
			Enqueue(() => OnRecvEventObjectAddremove?.Invoke(this, recv));
		}

		/// <summary>
		/// Only the record "AI RELEASED" is added. The object's behaviour stays the same, since
		/// objects here move only by their body velocity, with or without AI control.
		/// </summary>
		public void AIReleaseControl(uint ObjectID, Enum RequestID)
		{
			lock (World.sync)
			{
				StandInObject o = World.Find(ObjectID);
				if (o == null || o == World.user) Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID);
				else o.Events.Add("AI RELEASED");
			}
		}

		/// <summary>
		/// Any object other than the user's aircraft can be removed here, whichever connection
		/// created it. The real call removes objects that the calling client created.
		/// </summary>
		public void AIRemoveObject(uint ObjectID, Enum RequestID)
		{
			lock (World.sync)
			{
				StandInObject o = World.Find(ObjectID);
				if (o == null || o == World.user) { Fail(SIMCONNECT_EXCEPTION.UNRECOGNIZED_ID); return; }
				World.objects.Remove(o);
				foreach (SimConnect c in World.clients) c.AddRemove("OBJECTREMOVED", o.Id);
			}
		}

		public void WeatherSetModeGlobal()
		{
			lock (World.sync) World.globalWeather = true;
		}

		/// <summary>
		/// The only check is that there is an identifier followed by more text. The rest of the
		/// report is stored unparsed, and the transition time in Seconds is ignored. The real
		/// simulator parses the report and rejects one it cannot read with WEATHER_INVALID_METAR.
		/// </summary>
		public void WeatherSetObservation(uint Seconds, string szMETAR)
		{
			lock (World.sync)
			{
				string[] parts = (szMETAR ?? "").Trim().Split(new[] { ' ' }, 2);
				if (parts.Length < 2) { Fail(SIMCONNECT_EXCEPTION.WEATHER_INVALID_METAR); return; }
				World.metars[parts[0].ToUpperInvariant()] = World.lastMetar = szMETAR.Trim();
			}
		}

		/// <summary>
		/// Latitude, longitude and altitude are ignored, so the same report comes back for any
		/// position. The real call interpolates an observation from the stations near that point.
		/// </summary>
		public void WeatherRequestInterpolatedObservation(Enum RequestID, float lat, float lon, float alt)
		{
			lock (World.sync)
			{
				// In global mode the global report holds everywhere; otherwise the latest report set stands.
				string metar;
				if (!(World.globalWeather && World.metars.TryGetValue("GLOB", out metar))) metar = World.lastMetar;
				if (metar == null) { Fail(SIMCONNECT_EXCEPTION.WEATHER_UNABLE_TO_GET_OBSERVATION); return; }
				SIMCONNECT_RECV_WEATHER_OBSERVATION recv = new SIMCONNECT_RECV_WEATHER_OBSERVATION { dwRequestID = Id(RequestID), szMetar = metar };
				Enqueue(() => OnRecvWeatherObservation?.Invoke(this, recv));
			}
		}

		/// <summary>
		/// sendId counts only failed calls. As a result, dwSendID here does not match the real
		/// library's send IDs, which count every packet the client sends. Also unlike the real
		/// library, no dwIndex is reported.
		/// </summary>
		void Fail(SIMCONNECT_EXCEPTION exception)
		{
			SIMCONNECT_RECV_EXCEPTION recv = new SIMCONNECT_RECV_EXCEPTION { dwException = (uint)exception, dwSendID = ++sendId };
			Enqueue(() => OnRecvException?.Invoke(this, recv));
		}

		/// <summary>Called by the world each frame, under its lock; one frame event waits at most.</summary>
		internal void Frame(float rate)
		{
			uint id;
			// Frames come from a timer of about 33 ms rather than from rendering, so fFrameRate
			// reports the timer's rate and fSimSpeed is fixed at 1. A frame event is dropped while
			// one is still waiting, which the real simulator does not do.
			if (framePending || !systemEvents.TryGetValue("FRAME", out id)) return;
			framePending = true;
			SIMCONNECT_RECV_EVENT_FRAME recv = new SIMCONNECT_RECV_EVENT_FRAME { uEventID = id, fFrameRate = rate, fSimSpeed = 1 };
			Enqueue(() =>
			{
				lock (World.sync) framePending = false;
				OnRecvEventFrame?.Invoke(this, recv);
			});
		}

		/// <summary>Queues a reply (caller holds the world lock) and tells the window once until it is received.</summary>
		void Enqueue(Action reply)
		{
			queue.Enqueue(reply);
			handle?.Set();
			if (posted || hWnd == IntPtr.Zero) return;
			posted = true;
			try { Post(hWnd, message); }
			catch (Exception) { posted = false; }
		}

		[DllImport("user32.dll")]
		static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		static void Post(IntPtr hWnd, uint msg)
		{
			if (!mono) { PostMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero); return; }
			// Under Mono the window's queue is reached through its internal XplatUI.PostMessage.
			Assembly forms = typeof(System.Windows.Forms.Control).Assembly;
			Type msgType = forms.GetType("System.Windows.Forms.Msg");
			if (monoPost == null)
				monoPost = forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
					null, new[] { typeof(IntPtr), msgType, typeof(IntPtr), typeof(IntPtr) }, null);
			monoPost.Invoke(null, new object[] { hWnd, Enum.ToObject(msgType, (int)msg), IntPtr.Zero, IntPtr.Zero });
		}

		/// <summary>Raises the queued replies on the caller's thread. A reply queued meanwhile posts anew.</summary>
		public void ReceiveMessage()
		{
			lock (World.sync) posted = false;
			while (true)
			{
				Action reply;
				lock (World.sync)
				{
					if (queue.Count == 0) return;
					reply = queue.Dequeue();
				}
				reply();
			}
		}
	}
}
