/*
 * Handles one SimConnect session for the main form: each callback takes a lock on main before
 * touching the shared aircrafts list, the pending protectedObject or the network. An object
 * waiting to be created is held in protectedObject until one of two things happens. If
 * OnRecvAssignedObjectID receives its ID, AI control is released and ResetObject and UpdateObject
 * initialise the object. If OnRecvException reports CREATE_OBJECT_FAILED, the object is flagged
 * øùõõñã instead. Weather observations and sim events received from the simulator are passed on to
 * local aircraft, to network peers and to the recorder. Static helpers convert transponder values
 * to and from text and add a suffix to an ID based on a rating.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
    public partial class ðõä
    {
        /// <summary>
        /// Shared with the network and weather code and searched by both user ID and þÿôôø, so
        /// callers in this class read or change it only inside lock(main).
        /// </summary>
        public List<ãúä> aircrafts = new List<ãúä>();
        List<ãúä> owners = new List<ãúä>();

        public ðõä(MainForm main)
        {
            this.main = main;

            // Asks for 1 ms timer resolution for the life of the instance; the finalizer makes the
            // matching timeEndPeriod(1) call.
            timeBeginPeriod(1);

            óêçûèóâäóéôöÿæôùá = 0.0;
            óàúìüÿñúþöãáùìô = 2.0;
            ééáææõéøãöçáôèäñþëá = 0.1f;
            ññõñòåëéøæùðàîôú = 1.0;
            þíåôàÿêâáõáöõûæñ = 2.0;
            úçàãçâóèþéþöúíí = 8.0;
            ôââûðìåöéäëéïâäúäã = 10.0;
            îãÿêäïèòêèñôäáüøòâ = 4.0;
            íòàêâäèåðíäåíêäüíîñ = 5.0;
        }

        ~ðõä()
        {
            timeEndPeriod(1);
        }

        /// <summary>
        /// The network node display string is used only when the aircraft has ùâöþ set, the
        /// ShowNicknames setting is 1 (its default) and that string is not empty. Otherwise
        /// ñûþäàñðò is used. The result is cut to 10 characters, so "ABCDEFGHIJKL" becomes
        /// "ABCDEFGHIJ".
        /// </summary>
        private string getNameString(éùáàöåÿõ a)
        {
            string name;
            string result;
            lock (main)
            {
                string lastName = a.ùâöþ ? main.network.GetNodeDisplayString(a.îòõóçëéðö) : "";
                name = Settings.ReadInt32("ShowNicknames", 1) == 1 && lastName.Length > 0 ? lastName : a.ñûþäàñðò;
                result = name.Length > 10 ? name.Substring(0, 10) : name;
            }
            return result;
        }

        /// <summary>
        /// Writes the name from getNameString into the callsign field of the sim object, with
        /// airline and number cleared. Nothing is sent when simconnect is null. COM errors go to
        /// main.SimComException and any other error is only logged.
        /// </summary>
        private void UpdateName(éùáàöåÿõ aircraft)
        {
            try
            {
                if (simconnect != null)
                {
                    òæøóôãääðéþåâ dudNameData = default(òæøóôãääðéþåâ);
                    dudNameData.callsign = getNameString(aircraft);
                    dudNameData.airline = "";
                    dudNameData.number = "";
                    simconnect.SetDataOnSimObject(üâðòáäÿóøðï.àèîëôèðêçâäõçêþ, aircraft.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, dudNameData);
                }
            }
            catch (COMException e)
            {
                main.SimComException(e);
            }
            catch (Exception e)
            {
                main.LogLine(e.Message);
            }
        }

        public void UpdateName(ushort userId)
        {
            // Only an aircraft with ùâöþ set is renamed; the first match for the user ID wins, and
            // an unknown ID does nothing.
            éùáàöåÿõ uf = aircrafts.Find(o => o.îòõóçëéðö == userId && o is éùáàöåÿõ && (o as éùáàöåÿõ).ùâöþ) as éùáàöåÿõ;

            if (uf != null)
            {
                UpdateName(uf);
            }
        }

        #region Weather data

        private void OnRecvWeather(SimConnect sender, SIMCONNECT_RECV_WEATHER_OBSERVATION data)
        {
            // The request ID is the only way to tell which request this observation answers; other
            // IDs fall through the switch and are ignored.
            æããùñõåî requestID = (æããùñõåî)data.dwRequestID;

            switch (requestID)
            {
                case æããùñõåî.áóñìöåí:
                    {
                        // Ignore the first token, this is the airport id
                        int iFirstTokenEnd = data.szMetar.IndexOf(' ');

                        // Without a space there is no text after the first token, so nothing is
                        // forwarded. For "XXXX A B", iFirstTokenEnd is 4 and strMetar becomes "A
                        // B".
                        if (iFirstTokenEnd != -1 && data.szMetar.Length > 1)
                        {
                            string strMetar = data.szMetar.Substring(iFirstTokenEnd + 1);

                            lock (main)
                            {
                                // Each local aircraft passing IsBroadcast gets the text, and the
                                // same text goes to every peer when the network is connected.
                                foreach (ãúä a in aircrafts)
                                {
                                    if (a is éùáàöåÿõ && IsBroadcast(a))
                                    {
                                        (a as éùáàöåÿõ).õîîâãöïùåá(strMetar);
                                    }
                                }

                                if (main.network.core.IsConnected)
                                {
                                    main.network.WriteWeatherUpdateMessage(strMetar);
                                    main.network.core.SendToAll();
                                }
                            }
                        }
                    }
                    return;

            }
        }
        #endregion

        #region SimConnect Events management

        private void OnRecvAssignedObjectID(SimConnect sender, SIMCONNECT_RECV_ASSIGNED_OBJECT_ID e)
        {
            try
            {
                lock (main)
                {
                    // Only replies to the ìûäèõéóæâûãáï request are handled; IDs assigned for
                    // other requests are ignored here.
                    æããùñõåî requestID = (æããùñõåî)e.dwRequestID;
                    if (requestID == æããùñõåî.ìûäèõéóæâûãáï)
                    {
                        if (protectedObject != null)
                        {
                            ãúä a = protectedObject;
                            // protectedObject is cleared before any other work, so a later
                            // assigned ID that arrives with nothing pending is removed from the
                            // sim in the else branch.
                            protectedObject = null;
                            a.þÿôôø = e.dwObjectID;

                            if (simconnect != null)
                            {
                                // Releasing AI control happens first, while the ID is fresh, so
                                // the sim does not fly the object itself.
                                simconnect.AIReleaseControl(a.þÿôôø, æããùñõåî.ñéôùçÿæâäù);

                                // With the Atc setting on, one waypoint with SPEED_REQUESTED and
                                // zero throttle is sent and the name is set, so the callsign is
                                // written as soon as the object exists.
                                if (a is éùáàöåÿõ && Settings.ReadInt32("Atc", 0) == 1)
                                {
                                    SIMCONNECT_DATA_WAYPOINT[] iwp = new SIMCONNECT_DATA_WAYPOINT[1];
                                    iwp[0].Flags = (uint)SIMCONNECT_WAYPOINT_FLAGS.SPEED_REQUESTED;
                                    iwp[0].percentThrottle = (double)0;
                                    iwp[0].Latitude = 0;
                                    iwp[0].Longitude = 0;

                                    Object[] pwpo = new Object[iwp.Length];
                                    iwp.CopyTo(pwpo, 0);
                                    simconnect.SetDataOnSimObject(üâðòáäÿóøðï.öúíåûñèáâþâõôûåòóá, a.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, pwpo);
                                    UpdateName(a as éùáàöåÿõ);
                                }

                                // Aircraft with òêùåóàì set get a one-time üìóæüâüçòùãòæì data
                                // request, and ôèëüÿ aircraft also get a one-time ãêìôîôàõÿïé
                                // request.
                                if (a is éùáàöåÿõ && a.òêùåóàì)
                                {
                                    if (a is ôèëüÿ)
                                        simconnect.RequestDataOnSimObject(æããùñõåî.ãêìôîôàõÿïé, üâðòáäÿóøðï.ãêìôîôàõÿïé, a.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);

                                    simconnect.RequestDataOnSimObject(æããùñõåî.üìóæüâüçòùãòæì, üâðòáäÿóøðï.üìóæüâüçòùãòæì, a.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
                                }
                            }

                            // ResetObject and UpdateObject run even when simconnect is null, so the
                            // object's ID is set and it is initialised whatever the connection
                            // state.
                            ResetObject(a);
                            UpdateObject(a, a.èëóóûéîïþúå);

                            if (a is éùáàöåÿõ)
                            {
                                éùáàöåÿõ iv = a as éùáàöåÿõ;
                                main.LogLine("Aircraft injected " + iv.ñûþäàñðò + " : User=" + a.îòõóçëéðö + ", ID=" + a.þÿôôø + ", Sub=" + a.åùîõçèâíâñ);
                            }
                            else
                            {
                                main.LogLine("Object injected : User=" + a.îòõóçëéðö + ", ID=" + a.þÿôôø + ", Sub =" + a.åùîõçèâíâñ);
                            }
                        }
                        else if (simconnect != null)
                        {
                            // The sim created an object that no pending entry is waiting for, so
                            // it is removed to keep it from staying in the sim.
                            simconnect.AIRemoveObject(e.dwObjectID, æããùñõåî.ïïæçáæìéûïïúì);
                        }
                    }
                }

            }
            catch (COMException exc)
            {
                main.SimComException(exc);
            }
            catch (Exception exc)
            {
                main.LogLine(exc.Message);
            }
        }

        /// <summary>
        /// Object event subscription response
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        private void OnRecvEventObject(SimConnect sender, SIMCONNECT_RECV_EVENT_OBJECT_ADDREMOVE data)
        {
            lock (main)
            {
                switch ((àçïìû)data.uEventID)
                {
                    case àçïìû.üõîïìïççõèíúÿø:
                        // The object is matched by its sim ID in dwData; an ID not in the list is
                        // ignored.
                        ãúä af = aircrafts.Find(o => o.þÿôôø == data.dwData);
                        if (af != null)
                        {
                            Dead(af);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        private void OnRecvEventFrame(SimConnect sender, SIMCONNECT_RECV_EVENT_FRAME data)
        {
            lock (main)
            {
                if ((àçïìû)data.uEventID == àçïìû.åëøþí)
                {
                    // Counts each åëøþí event; other event IDs reaching this handler change
                    // nothing.
                    õîóèèúôôöì++;
                }
            }
        }

        private void OnRecvEvent(SimConnect sender, SIMCONNECT_RECV_EVENT data)
        {
            lock (main)
            {
                àçïìû e = (àçïìû)data.uEventID;

                // Event IDs from ðëëÿäàêøâç upward are the ones forwarded; lower IDs are left
                // alone.
                if (e >= àçïìû.ðëëÿäàêøâç)
                {
                    // Only the first object owned by the sim is used. Its events go to a single
                    // user when flyingAircraft is set, and are broadcast to all otherwise.
                    éùáàöåÿõ a = aircrafts.Find(o => o.owner == ãúä.Owner.öø) as éùáàöåÿõ;

                    // send sim events
                    //
                    if (a != null && main.network.core.IsConnected)
                    {
                        try
                        {
                            // When flyingAircraft is set, the event goes only to that aircraft's
                            // user. Otherwise it is sent to every peer, but only if IsBroadcast
                            // allows it for this aircraft.
                            if (a.owner == ãúä.Owner.öø && flyingAircraft != null)
                            {
                                main.network.WriteEventMessage(a.þÿôôø, data.uEventID, data.dwData);
                                main.network.core.Send(flyingAircraft.îòõóçëéðö);
                            }
                            else if (IsBroadcast(a))
                            {
                                main.network.WriteEventMessage(a.þÿôôø, data.uEventID, data.dwData);
                                main.network.core.SendToAll();
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed send is only logged, so the recording step below still
                            // runs.
                            main.LogLine("Failed to write sim event message: " + ex.Message);
                        }

                        // The event is recorded against öîÿïëþâöøíñ only while the recorder is
                        // recording and the aircraft has íûóèëÿ set.
                        if (main.recorder.recording && a.íûóèëÿ)
                        {
                            main.recorder.Record(a.öîÿïëþâöøíñ, data.uEventID, data.dwData);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the resource default until OnRecvOpen has stored the simulator's own application
        /// name.
        /// </summary>
        public string appTitle()
        {
            return applicationName;
        }


        /// <summary>
        /// Returns "0" until a connection has opened.
        /// </summary>
        public string simVersion()
        {
            return applicationVersion;
        }


        private string applicationName = JoinFS.Resources.Base.Default;
        private string applicationVersion = "0";

        private void OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            main.LogLine("Connected to simulator");
            // Both version lines are built from four parts, major.minor.buildMajor.buildMinor.
            main.LogLine("SimConnect " +
                data.dwSimConnectVersionMajor.ToString() + "." +
                data.dwSimConnectVersionMinor.ToString() + "." +
                data.dwSimConnectBuildMajor.ToString() + "." +
                data.dwSimConnectBuildMinor.ToString());
            main.LogLine(data.szApplicationName + " " +
                data.dwApplicationVersionMajor.ToString() + "." +
                data.dwApplicationVersionMinor.ToString() + "." +
                data.dwApplicationBuildMajor.ToString() + "." +
                data.dwApplicationBuildMinor.ToString());

            // UI_UpdateStates is called before the lock is taken, so the UI can refresh before the
            // name and version fields change.
            main.UI_UpdateStates();
            lock (main)
            {
                applicationName = data.szApplicationName;
                // Only the major version and build major number are kept. Major 10 with build
                // major 61472 gives "10.61472".
                applicationVersion = data.dwApplicationVersionMajor + "." + data.dwApplicationBuildMajor;

                // Substitutions are loaded on each open, and OnRecvQuit clears them.
                main.substitution.Load();
            }
        }


        /// <summary>
        /// Unexpectedly exited
        /// </summary>
        private void OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            main.LogLine("Simulator has exited");

            // Close things down
            lock (main)
            {
                // simconnect is set to null first, so methods such as UpdateName and
                // OnRecvAssignedObjectID that check it skip all calls to the sim during and after
                // shutdown.
                simconnect = null;

                àèäìôüîëòïöàãÿîøèí(null);
                ReleaseObjects();

                // The list is cleared only after ReleaseObjects has run.
                aircrafts.Clear();
                userAircraft = null;

                main.substitution.Clear();
            }

            // The UI is refreshed after the lock is released, once all state has been reset.
            main.UI_UpdateStates();
        }

        private void OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            lock (main)
            {
                SIMCONNECT_EXCEPTION eException = (SIMCONNECT_EXCEPTION)data.dwException;

                // Check for known errors
                switch (eException)
                {
                    case SIMCONNECT_EXCEPTION.VERSION_MISMATCH:
                        main.LogLine("Simconnect version mismatch");
                        break;

                    case SIMCONNECT_EXCEPTION.WEATHER_INVALID_METAR:
                        main.LogLine("Invalid METAR");
                        break;

                    case SIMCONNECT_EXCEPTION.WEATHER_UNABLE_TO_GET_OBSERVATION:
                        main.LogLine("Unable to get weather observation");
                        break;

                    case SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED:
                        // The failure is charged to the pending object, if there is one. It is
                        // cleared so the next object can be created, and it is marked øùõõñã.
                        if (protectedObject != null)
                        {
                            ãúä a = protectedObject;
                            protectedObject = null;

                            if (a is éùáàöåÿõ)
                            {
                                éùáàöåÿõ iv = a as éùáàöåÿõ;
                                main.LogLine("Failed to inject aircraft " +
                                    iv.ñûþäàñðò + " : User=" + a.îòõóçëéðö + ", ID=" + a.þÿôôø + ", Sub=" + a.åùîõçèâíâñ);
                            }
                            else
                            {
                                main.LogLine("Failed to inject object : User=" + a.îòõóçëéðö + ", ID=" + a.þÿôôø + ", Sub =" + a.åùîõçèâíâñ);
                            }

                            a.øùõõñã = true;
                        }
                        else
                        {
                            main.LogLine("Failed to create object");
                        }
                        break;

                    default:
                        // Unlisted exceptions are logged with their numeric code.
                        main.LogLine("Simconnect exception: " + data.dwException);
                        break;
                }
            }
        }

        /// <summary>
        /// The last position stored.
        /// </summary>
        àðøõàùâäàçðìúí savedPosition = default(àðøõàùâäàçðìúí);
        çöèóóèöäêÿçüàù savedAircraft = default(çöèóóèöäêÿçüàù);
        éòäëúðÿðïñëðâ savedAircraftState = default(éòäëúðÿðïñëðâ);
        /// <summary>
        /// Holds four values, stored next to the other saved aircraft data.
        /// </summary>
        uint[] savedCameraState = new uint[4];

        åüøíçëêùñáîê savedAircraftFuel = default(åüøíçëêùñáîê);
        ïïèåÿõèäâñôêâíö savedAircraftPayload = default(ïïèåÿõèäâñôêâíö);

        public string lastServerCommand = "";

        /// <summary>
        /// Starts at 0.100 and is public, so other code may change it.
        /// </summary>
        public float interpolationCurrent = 0.100f;

        List<æããùñõåî> requests = new List<æããùñõåî>();


        #region Other misc utilities

        /// <summary>
        /// Clamps the value to 0..60000, then writes "1", the thousands, a dot and the remainder
        /// padded to three digits. 22300 gives "122.300", 0 gives "10.000" and 60000 gives
        /// "160.000".
        /// </summary>
        public static string FormatTransponder(int transponder)
        {
            transponder = Math.Min(60000, Math.Max(0, transponder));
            return "1" + (transponder / 1000).ToString() + "." + (transponder % 1000).ToString("D3");
        }

        public static int ParseTransponder(string transponder)
        {
            int transp = 0;
            string[] parts = transponder.Split('.');
            int t1;
            // The first character of the part before the dot is dropped, since FormatTransponder
            // writes a leading "1" there. For "122.3" that leaves 22, which becomes 22000.
            if (parts.Length > 0 && parts[0].Length > 0 && int.TryParse(parts[0].Substring(1), out t1))
            {
                transp += t1 * 1000;
            }
            int t2;
            // The part after the dot is padded on the right to three digits, so "3" counts as 300
            // and "122.3" parses to 22300. Parts that fail to parse add nothing, so an empty
            // string gives 0.
            if (parts.Length > 1 && int.TryParse(parts[1].PadRight(3, '0'), out t2))
            {
                transp += t2;
            }
            return transp;
        }

        /// <summary>
        /// An empty cid is returned unchanged. Ratings 0 to 4 each add their suffix, so "ABC" with
        /// rating 2 becomes "ABC_TWR". Any other rating returns cid without a suffix.
        /// </summary>
        public static string FormatPilotRating(string cid, int pilotRating)
        {
            string s = cid;
            if (s.Length > 0)
            {
                switch (pilotRating)
                {
                    case 0:
                        s += "_DEL";
                        break;
                    case 1:
                        s += "_GND";
                        break;
                    case 2:
                        s += "_TWR";
                        break;
                    case 3:
                        s += "_APP";
                        break;
                    case 4:
                        s += "_CTR";
                        break;
                }
            }
            return s;
        }
        #endregion


    }
}
