/*
 * Connects SimConnect callbacks to the shared object list and drives one periodic update loop that
 * injects, refreshes and removes simulator objects. Update creates at most one pending object at a
 * time, tracked in ëþôÿñæîîôôóèáü. The object ID reply (HandleAssignedObjectId), a
 * CREATE_OBJECT_FAILED exception (HandleException) or a 120 second timeout in Update then clears
 * it. Every handler takes the lock on íåïéåôãã before touching objects, the pending object or
 * network state. FlightSimQuit sets simconnect to null, so later calls skip simulator requests
 * until a new connection opens.
 */
using Microsoft.FlightSimulator.SimConnect;
using System;
using System.Collections.Generic;

namespace JoinFS
{
    public partial class World
    {
        /// <summary>
        /// Handles only replies to WEATHER_REQUEST; replies to any other request ID are ignored.
        /// </summary>
        private void HandleWeatherObservation(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION data)
        {
            if ((DATA_REQUESTS)data.dwRequestID != DATA_REQUESTS.WEATHER_REQUEST)
                return;

            // The text up to the first space is dropped, so an observation such as "ABCD 121250Z
            // 27010KT" becomes "121250Z 27010KT". If there is no space, nothing is applied or
            // sent.
            int index = data.szMetar.IndexOf(' ');
            if (index != -1 && data.szMetar.Length > 1)
            {
                string metar = data.szMetar.Substring(index + 1);
                // The trimmed METAR goes to every Aircraft for which IsActiveObject is true. It is
                // also sent over the network when a session is active, and the session is then
                // refreshed.
                lock (íåïéåôãã)
                {
                    foreach (Plane o in objects)
                    {
                        if (o is Aircraft && IsActiveObject(o))
                            ((Aircraft)o).SetWeather(metar);
                    }
                    if (íåïéåôãã.network.session.active)
                    {
                        íåïéåôãã.network.SendMetar(metar);
                        íåïéåôãã.network.session.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the simulator answers a creation request that Update sent with
        /// CREATE_AIRCRAFT. It binds the returned object ID to the pending object, or removes the
        /// new simulator object if no creation is pending. COM errors are logged, and any other
        /// exception message is shown through MonitorEvent.
        /// </summary>
        private void HandleAssignedObjectId(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID data)
        {
            try
            {
                lock (íåïéåôãã)
                {
                    switch ((DATA_REQUESTS)data.dwRequestID)
                    {
                        case DATA_REQUESTS.CREATE_AIRCRAFT:
                            {

                                // The pending object is null if Update's 120 second timeout
                                // already dropped it or HandleException cleared it. A late reply
                                // then falls to the else branch.
                                if (ëþôÿñæîîôôóèáü != null)
                                {
                                    ëþôÿñæîîôôóèáü.SimobjectId = data.dwObjectID;  // now update it

                                    if (simconnect != null)
                                    {
                                        // The new object is released from simulator AI control
                                        // before any other data is set on it.
                                        simconnect.AIReleaseControl(ëþôÿñæîîôôóèáü.SimobjectId, (System.Enum)DATA_REQUESTS.ASSIGNED_OBJECT_ID);
                                        if (ëþôÿñæîîôôóèáü is Aircraft)
                                            if (settings.ReadInt32("Atc", 0) == 1)
                                            {
                                                // This block runs only for Aircraft when the Atc
                                                // setting is 1. It writes one waypoint record
                                                // through AircraftDetailsDefinition and then sends
                                                // the nickname as the aircraft name.
                                                SIMCONNECT_DATA_WAYPOINT[] waypoint = new SIMCONNECT_DATA_WAYPOINT[1];
                                                waypoint[0].Flags = 0x04;
                                                waypoint[0].percentThrottle = 0;
                                                waypoint[0].Latitude = 0;
                                                waypoint[0].Longitude = 0;

                                                object[] item1 = new object[waypoint.Length];
                                                waypoint.CopyTo(item1, 0);

                                                simconnect.SetDataOnSimObject((Enum)DEFINITIONS.AircraftDetailsDefinition, ëþôÿñæîîôôóèáü.SimobjectId, 0, item1);

                                                SetAircraftName((Aircraft)ëþôÿñæîîôôóèáü);
                                            }

                                        // Data is requested once only if the object is already
                                        // flagged created. Airplanes get an airspeed request in
                                        // addition to the aircraft data request.
                                        if (ëþôÿñæîîôôóèáü is Aircraft && ëþôÿñæîîôôóèáü.created)
                                        {
                                            if (ëþôÿñæîîôôóèáü is Airplane)
                                                simconnect.RequestDataOnSimObject(DATA_REQUESTS.AIR_SPEED_REQUEST, DEFINITIONS.AirspeedDefinition, ëþôÿñæîîôôóèáü.SimobjectId,
                                                                        SIMCONNECT_PERIOD.ONCE, 0, 0, 0, 1);
                                            simconnect.RequestDataOnSimObject(DATA_REQUESTS.AIRCRAFT_REQUEST, DEFINITIONS.AircraftDefinition, ëþôÿñæîîôôóèáü.SimobjectId,
                                                                    SIMCONNECT_PERIOD.ONCE, 0, 0, 0, 1);
                                        }
                                    }
                                    UpdateObject(ëþôÿñæîîôôóèáü);
                                    RefreshObject(ëþôÿñæîîôôóèáü);
                                    if (ëþôÿñæîîôôóèáü is Airplane)
                                    {
                                        Aircraft rp = ëþôÿñæîîôôóèáü as Aircraft;
                                        íåïéåôãã.MonitorEvent("Added plane: " + rp.userName + ", " + rp.registration + ", as " + rp.model);
                                    }
                                    else if (ëþôÿñæîîôôóèáü is Helicopter)
                                    {
                                        Aircraft rp = ëþôÿñæîîôôóèáü as Aircraft;
                                        íåïéåôãã.MonitorEvent("Added helicopter: " + rp.userName + ", " + rp.registration + ", as " + rp.model);
                                    }
                                    else
                                        íåïéåôãã.MonitorEvent("Added object: " + ëþôÿñæîîôôóèáü.registration + ", as " + ëþôÿñæîîôôóèáü.model);

                                    // Clearing the pending slot lets the next Update call choose
                                    // another object to create.
                                    ëþôÿñæîîôôóèáü = null;
                                }
                                else if (simconnect != null)
                                {
                                    // remove an object we don't actually know about
                                    simconnect.AIRemoveObject(data.dwObjectID, (Enum)DATA_REQUESTS.REMOVE_OBJECT);
                                }
                                break;

                            }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                íåïéåôãã.LogException(ce);
            }
            catch (Exception e)
            {
                íåïéåôãã.MonitorEvent(e.Message);
            }
        }

        /// <summary>
        /// When an OBJECT_ADDREMOVE event names a SimobjectId held by a known object, that object
        /// is queued for destruction. OBJECT_ASSIGNED events are accepted but do nothing.
        /// </summary>
        private void HandleSimobjectAddremove(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE data)
        {
            Plane foundObject;

            lock (íåïéåôãã)
            {
                switch (data.uEventID)
                {
                    case (uint)EVENTS.OBJECT_ADDREMOVE:
                        // Find returns the first match, so if two objects shared a SimobjectId
                        // only the first would be queued.
                        foundObject = objects.Find(x => x.SimobjectId == data.dwData);
                        if (foundObject != null)
                            QueueDestroyObject(foundObject);
                        break;

                    case (uint)EVENTS.OBJECT_ASSIGNED:
                        break;
                }
            }
        }

        /// <summary>
        /// Counts frame events whose ID is 2; other frame events are ignored.
        /// </summary>
        private void FlightSimFrame(SimConnect sender, SIMCONNECT_RECV_EVENT_FRAME data)
        {
            lock (íåïéåôãã)
            {
                if (data.uEventID == 2)
                    åüäñáþãäñð++;
            }
        }

        /// <summary>
        /// Event IDs in the range 0x11000 to 0x1FFFF are passed with their data to the network
        /// handler, and the session is refreshed. Other IDs are dropped.
        /// </summary>
        private void FlightSimEvent(SimConnect sender, SIMCONNECT_RECV_EVENT data)
        {
            lock (íåïéåôãã)
            {
                // custom event range
                if (data.uEventID >= 0x11000 && data.uEventID <= 0x1FFFF)
                {
                    íåïéåôãã.network.HandleEvent(data.uEventID, data.dwData);
                    íåïéåôãã.network.session.Refresh();
                }
            }
        }

        // Get the server name and version
        public string GetServerName() { return simconnect_textversion; }
        public string GetServerVersion() { return simconnect_version; }

        /// <summary>
        /// Logs the SimConnect and application versions and updates status before taking the lock.
        /// It then stores the application name and a short version string and loads the
        /// substitution data.
        /// </summary>
        private void FlightSimOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            íåïéåôãã.MonitorEvent("Connected to simulator");
            íåïéåôãã.MonitorEvent("SimConnect " + data.dwSimConnectVersionMajor.ToString() + "." + data.dwSimConnectVersionMinor.ToString() + "." + data.dwSimConnectBuildMajor.ToString() + "."
                + data.dwSimConnectBuildMinor.ToString());
            íåïéåôãã.MonitorEvent(data.szApplicationName + " " + data.dwApplicationVersionMajor.ToString() + "." + data.dwApplicationVersionMinor.ToString()
                + "." + data.dwApplicationBuildMajor.ToString() + "." + data.dwApplicationBuildMinor.ToString());

            íåïéåôãã.UpdateStatus();
            lock (íåïéåôãã)
            {
                this.simconnect_textversion = data.szApplicationName;
                // Only the application's major and build-major numbers are used, so major 10 with
                // build 61355 gives "10.61355".
                this.simconnect_version = data.dwApplicationVersionMajor.ToString() + "." + data.dwApplicationBuildMajor.ToString();
                íåïéåôãã.substitution.Load();
            }
        }

        /// <summary>
        /// Tears down simulator state when the simulator exits. The status update runs after the
        /// lock is released.
        /// </summary>
        private void FlightSimQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            íåïéåôãã.MonitorEvent("Simulator has exited");
            lock (íåïéåôãã)
            {
                // Setting simconnect to null first makes Update, SetAircraftName and the ID
                // handler skip every simulator call until the next connection.
                simconnect = null;
                SetUserAircraft(null);
                ClearQueues();
                objects.Clear();
                õöàöðûöëôóáò = null;
                íåïéåôãã.substitution.Clear();
            }
            íåïéåôãã.UpdateStatus();
        }

        /// <summary>
        /// Turns SimConnect exceptions into monitor messages. A failed creation also ends the
        /// pending creation.
        /// </summary>
        private void HandleException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            lock (íåïéåôãã)
            {
                SIMCONNECT_EXCEPTION eException = (SIMCONNECT_EXCEPTION)data.dwException;

                switch (eException)
                {
                    case SIMCONNECT_EXCEPTION.VERSION_MISMATCH:
                        íåïéåôãã.MonitorEvent("Simconnect version mismatch");
                        break;
                    case SIMCONNECT_EXCEPTION.WEATHER_INVALID_METAR:
                        íåïéåôãã.MonitorEvent("Invalid METAR");
                        break;
                    case SIMCONNECT_EXCEPTION.WEATHER_UNABLE_TO_GET_OBSERVATION:
                        íåïéåôãã.MonitorEvent("Unable to get weather observation");
                        break;
                    case SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED:   // couldn't create an object
                        {
                            // Marking the pending object destroyed keeps it out of Update's
                            // candidate search, which requires !destroyed. Clearing the slot then
                            // lets Update pick a different object.
                            if (ëþôÿñæîîôôóèáü != null)
                            {
                                if (ëþôÿñæîîôôóèáü is Airplane)
                                    íåïéåôãã.MonitorEvent("Failed to create plane: " + ëþôÿñæîîôôóèáü.model);
                                else if (ëþôÿñæîîôôóèáü is Helicopter)
                                    íåïéåôãã.MonitorEvent("Failed to create helicopter: " + ëþôÿñæîîôôóèáü.model);
                                else
                                    íåïéåôãã.MonitorEvent("Failed to create object: " + ëþôÿñæîîôôóèáü.model);
                                ëþôÿñæîîôôóèáü.destroyed = true;    // DO NOT try to create this again
                                ëþôÿñæîîôôóèáü = null;
                            }
                            else
                                íåïéåôãã.MonitorEvent("Failed to create object");
                        }
                        break;
                    default:
                        íåïéåôãã.MonitorEvent("Simconnect exception: " + data.dwException);
                        break;
                }
            }
        }

        /// <summary>
        /// Shared by the handlers and Update. The handlers read and change it only while holding
        /// the lock on íåïéåôãã.
        /// </summary>
        public List<Plane> objects = new List<Plane>();

        // List of objects which have been removed, but not destroyed yet
        private List<Plane> m_destroyObjectQueue = new List<Plane>();

        private PlanePosition savedPosition = new PlanePosition();
        private PlaneDetails savedAircraftDetails = new PlaneDetails();
        private AircraftState savedAircraftState = new AircraftState();
        private uint[] savedAircraftLights = new uint[4];
        private AircraftFuel savedAircraftFuel = new AircraftFuel();
        private AircraftPayload savedAircraftPayload = new AircraftPayload();

        public string savedScreenshotName = "";

        /// <summary>
        /// Interval in seconds between passes of Update's expiry and refresh loop over objects.
        /// </summary>
        public float MIN_PING_INTERVAL_SECS = 0.1f;

        /// <summary>
        /// Rebuilt from scratch every 5 seconds in Update, so entries never outlive one rebuild.
        /// </summary>
        private List<ActivityTestPair> activityTestPairs = new List<ActivityTestPair>();  // for doing activity tests

        /// <summary>
        /// GetServerName returns this placeholder until FlightSimOpen replaces it with the
        /// application name.
        /// </summary>
        private string simconnect_textversion = Resources.Strings.NotConnected;
        private string simconnect_version = "0";

        /// <summary>
        /// Stores the Main instance and sets each periodic task's first due time in seconds of
        /// íåïéåôãã.time. For example, the weather update first runs after 2 and the position
        /// update after 0.1.
        /// </summary>
        public World(Main main)
        {
            this.íåïéåôãã = main;
            timeBeginPeriod(1);
            íûàöøùäããûìíçéöñæ = 0;
            öôâäöïìäõãñÿðûñ = 2;
            êæèöòàâæäûêôáúöçñÿâ = 0.1f;
            íóññúóåôäùûñãëàà = 1;
            éüêõàèìòÿðôîíôàà = 2;
            ññâúììéæäÿåáâüù = 8;
            øéðøâöûáùèíáêþêêõé = 10;
            úðüëòõëëðêùàêûòùüø = 4;
            àáåùüïòèÿéíïüðõòòåô = 5;
        }
        /// <summary>
        /// Balances the timeBeginPeriod(1) call made in the constructor.
        /// </summary>
        ~World()
        {
            timeEndPeriod(1);
        }

        /// <summary>
        /// Returns the network nickname for user aircraft when ShowNicknames is 1 (the default) and
        /// a nickname exists; otherwise it returns userName. The result is cut to 10 characters, so
        /// a 13 character name keeps its first 10.
        /// </summary>
        private string GetNickname(Aircraft o)
        {
            string nickname, res, nn;
            lock (íåïéåôãã)
            {
                if (o.isUser)
                    nickname = íåïéåôãã.network.GetNickname(o.netId);
                else
                    nickname = "";

                res = settings.ReadInt32("ShowNicknames", 1) == 1 && nickname.Length > 0 ? nickname : o.userName;
                nn = res.Length > 10 ? res.Substring(0, 10) : res;
            }

            return nn;
        }
        /// <summary>
        /// Sends the nickname as the aircraft name with blank airline and number. Nothing is sent
        /// while simconnect is null.
        /// </summary>
        private void SetAircraftName(Aircraft o)
        {
            try
            {
                if (simconnect != null)
                {
                    SIMCONNECT_DATA_SET_TEXT data = new SIMCONNECT_DATA_SET_TEXT();
                    data.aircraftName = GetNickname(o);
                    data.airline = "";
                    data.number = "";

                    simconnect.SetDataOnSimObject(DEFINITIONS.AircraftNameDefinition, o.SimobjectId, 0, data);
                }
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
                íåïéåôãã.LogException(ce);
            }
            catch (Exception e)
            {
                íåïéåôãã.MonitorEvent(e.Message);
            }
        }
        /// <summary>
        /// Looks up only user aircraft with this network ID; if none is found, it does nothing.
        /// </summary>
        public void SetAircraftName(ushort id)
        {
            Aircraft o = objects.Find(x => x.netId == id && x is Aircraft && ((Aircraft)x).isUser) as Aircraft;
            if (o != null)
                SetAircraftName(o);
        }

        // check first character isn't space (string is non-empty)
        public static string EncodeUserName(int id)
        {
            // Clamping to 0..60000 keeps the encoding fixed-form, so -3 encodes as "10.000" and
            // 70000 as "160.000".
            id = Math.Min(60000, Math.Max(0, id));

            // For 12345, the thousands part 12 and the zero-padded remainder "345" give "112.345";
            // 5 gives "10.005".
            return "1" + (id / 1000).ToString() + "." + (id % 1000).ToString("D3");
        }
        /// <summary>
        /// Reverses EncodeUserName, so "112.345" becomes 12000 + 345 = 12345. An empty string or
        /// unparsable parts contribute 0.
        /// </summary>
        public static int DecodeUserName(string id)
        {
            int result = 0;

            string[] bits = id.Split('.');

            int n1;
            // Skips the leading character of the first part before parsing; "112" yields 12 and a
            // lone "1" yields nothing.
            if (bits.Length > 0 && bits[0].Length > 0 && int.TryParse(bits[0].Substring(1), out n1))
                result += n1 * 1000;

            int n2;
            // Padding on the right restores trailing zeros, so a fraction of "5" reads as 500 and
            // "10.5" decodes to 500.
            if (bits.Length > 1 && int.TryParse(bits[1].PadRight(3, '0'), out n2))  // pad please
                result += n2;

            return result;
        }

        /// <summary>
        /// Appends a position suffix for clients 0 to 4, so "ABCD" with client 2 becomes
        /// "ABCD_TWR". An empty name, or any other client value, is returned unchanged.
        /// </summary>
        public static string MapClient(string atc, int client)
        {
            string res = atc;

            if (res.Length > 0)
            {
                switch (client)
                {
                    case 0:
                        res += "_DEL";
                        break;
                    case 1:
                        res += "_GND";
                        break;
                    case 2:
                        res += "_TWR";
                        break;
                    case 3:
                        res += "_APP";
                        break;
                    case 4:
                        res += "_CTR";
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Called repeatedly to drive the world. It chooses a centre point, advances the single
        /// pending creation, refreshes or expires objects, and runs each periodic task when its due
        /// time has passed. Positions are in radians and metres, as the conversions below show.
        /// </summary>
        public void Update()
        {
            double userLatitude = 0;
            double userLongitude = 0;
            // Radius in nautical miles: the GGD distances below are multiplied by
            // 0.00053995680346, the number of nautical miles in a metre.
            double activityCircle = settings.ReadInt32("ActivityCircle", 40);
            if (õöàöðûöëôóáò != null)
            {
                userLatitude = õöàöðûöëôóáò.simPosition.latitude;
                userLongitude = õöàöðûöëôóáò.simPosition.longitude;
            }
            else if (objects.Count > 0)
            {
                // With no user aircraft, the first object in the list serves as the centre.
                userLatitude = objects[0].position.latitude;
                userLongitude = objects[0].position.longitude;
            }

            // without a user aircraft, use the ATC airport as centre
            if (settings.ReadInt32("Atc", 0) == 1 && õöàöðûöëôóáò == null)
            {
                string icao = settings.ReadString("AtcAirport", 4).ToUpper();
                if (íåïéåôãã.airports.ContainsKey(icao))
                {
                    // Airport coordinates are clamped to valid degree ranges and converted to
                    // radians to match the object positions.
                    userLatitude = Math.Min(90.0, Math.Max(-90.0, (double)íåïéåôãã.airports[icao].latitude)) * (Math.PI / 180.0);
                    userLongitude = Math.Min(180.0, Math.Max(-180.0, (double)íåïéåôãã.airports[icao].longitude)) * (Math.PI / 180.0);
                }
            }

            // A creation that gets no object ID within 120 seconds is handed to
            // CreateObjectTimedOut and dropped. A reply that arrives later is then removed by
            // HandleAssignedObjectId.
            if (ëþôÿñæîîôôóèáü != null)
            {
                if (íåïéåôãã.time > îåñüùñíóíâêääàþæïúëæúàçé)
                {
                    CreateObjectTimedOut(ëþôÿñæîîôôóèáü);
                    ëþôÿñæîîôôóèáü = null;
                }
            }
            else if (simconnect != null)
            {
                // The candidate must have a non-zero owner, be neither created nor destroyed, not
                // be blocked or listed, not be ÿîèøñîéããíðôèçà, and lie inside the activity
                // circle. Only the first match in list order is created this pass.
                ëþôÿñæîîôôóèáü = objects.Find(x => (int)x.owner != 0 && !x.created && !x.destroyed
                    && !íåïéåôãã.log.IsBlocked(x.netId) && !íåïéåôãã.log.IsListed(x.registration)
                    && x != ÿîèøñîéããíðôèçà && geo.GGD(x.position.longitude, x.position.latitude, userLongitude, userLatitude) * 0.00053995680346 < activityCircle);
                if (ëþôÿñæîîôôóèáü != null)
                {
                    // Sets the 120 second deadline checked at the top of this block.
                    îåñüùñíóíâêääàþæïúëæúàçé = íåïéåôãã.time + 120;
                    ForceSetState(ëþôÿñæîîôôóèáü, ëþôÿñæîîôôóèáü.registration, ëþôÿñæîîôôóèáü.callsign);
                    SIMCONNECT_DATA_INITPOSITION ip = new SIMCONNECT_DATA_INITPOSITION();
                    ip.Airspeed = 0;
                    // SimConnect takes degrees and feet, so radians are scaled by 180/π and metres
                    // by 3.2808399 feet per metre.
                    ip.Latitude = ëþôÿñæîîôôóèáü.position.latitude * (180.0 / Math.PI);
                    ip.Longitude = ëþôÿñæîîôôóèáü.position.longitude * (180.0 / Math.PI);
                    ip.Altitude = ëþôÿñæîîôôóèáü.position.altitude * 3.2808399200439453;
                    ip.Pitch = ëþôÿñæîîôôóèáü.position.pitch * (180.0 / Math.PI);
                    ip.Bank = ëþôÿñæîîôôóèáü.position.bank * (180.0 / Math.PI);
                    ip.Heading = ëþôÿñæîîôôóèáü.position.heading * (180.0 / Math.PI);
                    ip.OnGround = 0;

                    try
                    {
                        // Airplanes are created as non-ATC aircraft carrying the nickname;
                        // everything else is created as a simulated object. Both use
                        // CREATE_AIRCRAFT, so the reply reaches HandleAssignedObjectId.
                        if (ëþôÿñæîîôôóèáü is Airplane)
                            simconnect.AICreateNonATCAircraft(ëþôÿñæîîôôóèáü.model, GetNickname((Aircraft)ëþôÿñæîîôôóèáü), ip, (Enum)DATA_REQUESTS.CREATE_AIRCRAFT);
                        else
                            simconnect.AICreateSimulatedObject(ëþôÿñæîîôôóèáü.model, ip, (Enum)DATA_REQUESTS.CREATE_AIRCRAFT);
                    }
                    catch (System.Runtime.InteropServices.COMException ce)
                    {
                        íåïéåôãã.LogException(ce);
                    }
                    catch (Exception e)
                    {
                        íåïéåôãã.MonitorEvent(e.Message);
                    }
                }
            }

            double fsTime = íåïéåôãã.time;

            if (õöàöðûöëôóáò != null)
            {
                bool interphone, intercom1, intercom2;
                if (ÿîèøñîéããíðôèçà != null)
                { interphone = !ÿîèøñîéããíðôèçà.interphoneDisabled; intercom1 = !ÿîèøñîéããíðôèçà.intercom1Disabled; intercom2 = !ÿîèøñîéããíðôèçà.intercom2Disabled; }
                else
                { interphone = !(íåïéåôãã.network.interphoneCategory == 0); intercom1 = !(íåïéåôãã.network.intercom1Category == 0); intercom2 = !(íåïéåôãã.network.intercom2Category == 0); }
                // RefreshObject runs only when interphone changes from off to on, not on every
                // pass while it stays on.
                if (!õöàöðûöëôóáò.interphone_net)
                {
                    if (interphone)
                        RefreshObject(õöàöðûöëôóáò);
                }
                õöàöðûöëôóáò.interphone_net = interphone;
                õöàöðûöëôóáò.intercom1_net = intercom1;
                õöàöðûöëôóáò.intercom2_net = intercom2;
            }

            // Runs at most every MIN_PING_INTERVAL_SECS. The next due time counts from this pass,
            // not from the previous due time.
            if (fsTime > íûàöøùäããûìíçéöñæ)
            {
                íûàöøùäããûìíçéöñæ = fsTime + MIN_PING_INTERVAL_SECS;

                foreach (Plane o in objects)
                {
                    // Expired objects with a non-zero owner are only collected here, because
                    // removing items from objects while foreach enumerates it would throw.
                    if ((int)o.owner != 0 && fsTime > o.expireObjectSec)
                        m_destroyObjectQueue.Add(o);
                    else
                    {
                        UpdateObject(o);

                        // Objects are created inside the activity circle but destroyed only beyond
                        // circle + 10 nm. With the default 40, one is created under 40 nm and kept
                        // until past 50 nm, so objects near the edge are not recreated on every
                        // pass.
                        if (o.injected && o.created && geo.GGD(o.position.longitude, o.position.latitude, userLongitude, userLatitude) * 0.00053995680346 > activityCircle + 10.0)
                        {
                            SendDestroyObject(o);
                        }

                        // Remote aircraft that are controlling, whose userName is listed and which
                        // are below 30000, are moved to an altitude of 50000.
                        if (o is Aircraft && o.owner == Plane.Owner.remote && íåïéåôãã.log.IsListed(((Aircraft)o).userName) && o.controlling && o.simPosition.altitude < 30000.0)
                        {
                            o.simPosition.altitude = 50000.0;
                            ForceSetState(o, o.simPosition);
                        }
                    }
                }

                // Handles the objects collected in m_destroyObjectQueue once the enumeration above
                // has finished.
                CheckDestroyObjectQueue();
            }

            // Each task reschedules itself from the current time. The periods are 2 s for weather,
            // 0.1 s for position, 1 s for set state, 2 s for test pairs, 8 s for object checks, 10
            // s for status, 60 s for periodic data and 5 s for the activity rebuild.
            if (fsTime > öôâäöïìäõãñÿðûñ)
            {
                RunWeatherUpdate();
                öôâäöïìäõãñÿðûñ = fsTime + 2;
            }
            if (fsTime > êæèöòàâæäûêôáúöçñÿâ)
            {
                RunPositionUpdate();
                êæèöòàâæäûêôáúöçñÿâ = fsTime + 0.1f;
            }
            if (fsTime > íóññúóåôäùûñãëàà)
            {
                RunSetState();
                íóññúóåôäùûñãëàà = fsTime + 1;
            }
            if (fsTime > éüêõàèìòÿðôîíôàà)
            {
                RunTestPairs();
                éüêõàèìòÿðôîíôàà = fsTime + 2;
            }
            if (fsTime > ññâúììéæäÿåáâüù)
            {
                RunObjectCheck();
                ññâúììéæäÿåáâüù = fsTime + 8;
            }
            if (fsTime > øéðøâöûáùèíáêþêêõé)
            {
                RunStatusUpdate();
                øéðøâöûáùèíáêþêêõé = fsTime + 10;
            }
            if (fsTime > úðüëòõëëðêùàêûòùüø)
            {
                RunPeriodicDataUpdate();
                úðüëòõëëðêùàêûòùüø = fsTime + 60;
            }
            // Pairs each active object that was not injected with every observer-owned user
            // aircraft. Nothing is paired until geo.Ready() returns true.
            if (fsTime > àáåùüïòèÿéíïüðõòòåô)
            {   // rebuild the activity tests
                activityTestPairs.Clear();
                foreach (Plane o1 in objects)
                {
                    if (geo.Ready() && IsActiveObject(o1))
                        foreach (Plane o2 in objects)
                        {
                            if (!o1.injected && o2.owner == Plane.Owner.observer && o2 is Aircraft && ((Aircraft)o2).isUser)
                            {
                                ActivityTestPair atp = new ActivityTestPair();
                                atp.objectToTest = o1;
                                atp.viewObject = o2;

                                if (íåïéåôãã.network.session.allObjects || íåïéåôãã.network.session.IsFollowing(o2.netId))
                                {
                                    // Doubles the limit and adds one, so a limit of 3 becomes 7,
                                    // when the session covers all objects or is following the
                                    // viewing aircraft.
                                    atp.TestLimit <<= 1;
                                    atp.TestLimit += 1;
                                }

                                activityTestPairs.Add(atp);
                            }
                        }
                }
                àáåùüïòèÿéíïüðõòòåô = fsTime + 5;
            }

            // Counts every call to Update.
            ûçãðåãèúô++;
        }
    }
}
