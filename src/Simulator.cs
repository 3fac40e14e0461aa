/*
 * Handles callbacks from the simulator connection (assigned object ids, object removals, frames,
 * control events, open, quit and exceptions) and runs the periodic update that UIPosUpdate
 * performs on each call. The field ôàñààçãçêøçêîù holds at most one object awaiting creation.
 * UIPosUpdate chooses it and sends the create request, and then OnAssignedObjectId, OnException
 * code 22 or a 60-second timeout in UIPosUpdate clears it, so the next candidate can be chosen.
 * Objects are tracked in aiModels, and timed work runs off fields that hold the next due time,
 * each compared against the main elapsedTime.
 */
using JoinFS.Resources;
using System;
using System.Collections.Generic;

namespace JoinFS
{
    public partial class Simulator
    {
        /// <summary>
        /// Only AddAircraft replies are handled. A pending injection takes the assigned id, and if
        /// nothing is pending the id is passed on to âþòãþàõóñê as an AddObject reply.
        /// </summary>
        public void OnAssignedObjectId(uint objectId, uint requestId)
        {
            Request request = (Request)requestId;

            if (request == Request.AddAircraft)
            {
                if (ôàñààçãçêøçêîù != null)
                {
                    SimObject injecting = ôàñààçãçêøçêîù;
                    // The pending slot is cleared before AddToSim so that the next UIPosUpdate can
                    // select another candidate.
                    ôàñààçãçêøçêîù = null;
                    injecting.iD = objectId;
                    // Setting updateVisibility makes the next position pass in UIPosUpdate request
                    // AircraftInfo for this id and, with Atc enabled, send visibility and ATC
                    // data.
                    injecting.updateVisibility = true;

                    AddToSim(injecting);
                    if (injecting is AIModel)
                    {
                        AIModel aiModel = injecting as AIModel;
                        // User-owned objects are logged by call sign, and all other owners appear
                        // as "Me".
                        îáçëåôòî.LogMessage("Aircraft injected " + aiModel.tag + " : User=" + (injecting.owner == SimObject.Owner.User ? injecting.callSign.ToString() : "Me") + ", ID=" + injecting.iD + ", Sub=" + injecting.childId);
                    }
                    else
                    {
                        îáçëåôòî.LogMessage("Object injected : User=" + (injecting.owner == SimObject.Owner.User ? injecting.callSign.ToString() : "Me") + ", ID=" + injecting.iD + ", Sub =" + injecting.childId);
                    }
                }
                else if (âþòãþàõóñê != null)
                {
                    âþòãþàõóñê.ReceiveAssignedId(objectId, Request.AddObject);
                }
            }
        }

        public void OnObjectEvent(uint eventId, uint data)
        {
            FSEvent evt = (FSEvent)eventId;

            if (evt == FSEvent.ObjectRemoved)
            {
                // The removed object's id arrives in data. Ids that match nothing in aiModels are
                // ignored, and only the first match is removed.
                var aModel = aiModels.Find(o => { return o.iD == data; });

                if(aModel != null)
                {
                    RemoveObject(aModel);
                }
            }
        }

        public void OnFrameEvent(uint eventId)
        {
            FSEvent evt = (FSEvent)eventId;

            if (evt == FSEvent.Frame)
            {
                // The counter is advanced once per Frame event, and other event ids are ignored.
                ðëóöûþûñæà++;
            }
        }

        public void OnEvent(uint eventId, uint data)
        {
            FSEvent evt = (FSEvent)eventId;

            // Pause sets paused on every object not owned by User, true when data is 1 and false
            // for any other value.
            if (evt == FSEvent.Pause)
            {
                îáçëåôòî.LogDebug("Simulator Pause: " + data);
                foreach (SimObject obj in aiModels)
                {
                    if (obj.owner != SimObject.Owner.User)
                    {
                        obj.paused = data == 1;
                    }
                }
            }
            else if (evt >= FSEvent.FirstControl)
            {
                // The first object owned by Me is used. It is null when there is none or when that
                // object is not an AIModel.
                AIModel myAircraft = aiModels.Find(o => o.owner == SimObject.Owner.Me) as AIModel;
                // Control events are forwarded and recorded only while the shared cockpit is
                // connected.
                if (myAircraft != null && îáçëåôòî.network.shareCockpit.IsConnected)
                {
                    try
                    {
                        // Because myAircraft was found by owner Me, this branch is taken whenever
                        // âéâìæþÿëïïôìêøú is set, and it sends to that object's call sign only.
                        // Otherwise IsBroadcast decides whether to send to everyone.
                        if (myAircraft.owner == SimObject.Owner.Me && âéâìæþÿëïïôìêøú != null)
                        {
                            îáçëåôòî.network.WriteEventMessage(myAircraft.iD, eventId, data);
                            îáçëåôòî.network.shareCockpit.Send(âéâìæþÿëïïôìêøú.callSign);
                        }
                        else if (IsBroadcast(myAircraft))
                        {
                            îáçëåôòî.network.WriteEventMessage(myAircraft.iD, eventId, data);
                            îáçëåôòî.network.shareCockpit.SendAll();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A write or send failure is logged and swallowed, so the recording step
                        // below still runs.
                        îáçëåôòî.LogMessage("Failed to write sim event message: " + ex.Message);
                    }

                    if (îáçëåôòî.recorder.recording && myAircraft.record)
                    {
                        îáçëåôòî.recorder.RecordEvent(myAircraft.netId, eventId, data);
                    }
                }
            }
        }

        public string GetSimulatorName()
        {
            // This is Strings.Unknown until OnOpen stores the application name.
            return simulatorName;
        }

        public string GetSimulatorVersion()
        {
            // This is "0" until OnOpen runs, and after that it holds only major.minor.
            return simulatorVersion;
        }

        public void OnOpen(string applicationName, uint simConnectMajor, uint simConnectMinor, uint simConnectBuildMajor, uint simConnectBuildMinor, uint applicationMajor, uint applicationMinor, uint applicationBuildMajor, uint applicationBuildMinor)
        {
            // The internal application name is replaced by a display name before it is logged and
            // stored.
            if (applicationName == "KittyHawk")
            {
                applicationName = "Microsoft Flight Simulator 2020";
            }

            îáçëåôòî.LogMessage("Connected to simulator");
            îáçëåôòî.LogMessage("SimConnect " + simConnectMajor.ToString() + "." + simConnectMinor.ToString() + "." + simConnectBuildMajor.ToString() + "." + simConnectBuildMinor.ToString());
            îáçëåôòî.LogMessage(applicationName + " " + applicationMajor.ToString() + "." + applicationMinor.ToString() + "." + applicationBuildMajor.ToString() + "." + applicationBuildMinor.ToString());

            simulatorName = applicationName;
            simulatorVersion = applicationMajor + "." + applicationMinor;

            // The fields are assigned first so that the title, status and menu refreshes show the
            // new name and version.
            îáçëåôòî.UpdateTitle();
            îáçëåôòî.UpdateStatus();
            îáçëåôòî.UpdateMenus();
        }

        public void OnQuit()
        {
            // A quit notification closes the simulator connection through Close.
            Close();
        }

        public void OnException(uint exception)
        {
            switch (exception)
            {
                // Code 22 is treated as a failed object creation. If an injection is pending, it
                // is consumed here instead of waiting for the 60-second timeout.
                case 22:
                    if (ôàñààçãçêøçêîù != null)
                    {
                        SimObject failed = ôàñààçãçêøçêîù;
                        ôàñààçãçêøçêîù = null;
                        if (failed is AIModel)
                        {
                            AIModel aiModel = failed as AIModel;
                            îáçëåôòî.LogMessage("Failed to inject aircraft " + aiModel.tag + " : User=" + (failed.owner == SimObject.Owner.User ? failed.callSign.ToString() : "Me") + ", ID=" + failed.iD + ", Sub=" + failed.childId);
                        }
                        else
                        {
                            îáçëåôòî.LogMessage("Failed to inject object : User=" + (failed.owner == SimObject.Owner.User ? failed.callSign.ToString() : "Me") + ", ID=" + failed.iD + ", Sub =" + failed.childId);
                        }
                        // Marking failed excludes the object from the candidate search in
                        // UIPosUpdate, so it is not retried. Substitution is told through the
                        // object's childId.
                        failed.failed = true;
                        îáçëåôòî.substitution.InjectFailed(failed.childId);
                        return;
                    }
                    // Without a pending injection, only a generic message is logged.
                    îáçëåôòî.LogMessage("Failed to create object");
                    return;
                case 5:
                    îáçëåôòî.LogMessage("Simconnect version mismatch");
                    return;
                case 14:
                    îáçëåôòî.LogMessage("Invalid METAR");
                    return;
                case 15:
                    îáçëåôòî.LogMessage("Unable to get weather observation");
                    return;
                default:
                    îáçëåôòî.LogMessage("Simconnect exception: " + exception);
                    return;
            }
        }

        /// <summary>
        /// Every tracked object is held here. The first entry is the fallback marker position in
        /// UIPosUpdate, and Find calls here return the first match.
        /// </summary>
        public List<SimObject> aiModels = new List<SimObject>();
        /// <summary>
        /// This is a scratch list of expired objects collected during the position pass. It is
        /// processed after the loop because aiModels cannot be changed while it is being
        /// enumerated.
        /// </summary>
        List<SimObject> aiTimeoutRemoves = new List<SimObject>();
        uint[] lightMask = new uint[4];
        /// <summary>
        /// Seconds between position passes in UIPosUpdate.
        /// </summary>
        public float PosUpdateQuantum = 0.1f;

        /// <summary>
        /// This list is cleared and rebuilt every 5 seconds in UIPosUpdate.
        /// </summary>
        List<FairUpdate> fairUpdates = new List<FairUpdate>();
        private string simulatorName = Strings.Unknown;
        private string simulatorVersion = "0";

        public Simulator(Main main)
        {
            îáçëåôòî = main;
            øæùèëÿìøîÿãíæåçèöùâ = 0;
            àïååúä = new SimInterface(main);
            // Each SimInterface notification is routed to its handler in this class.
            àïååúä.modelUpdateNotify = new SimInterface.ModelUpdateHandler(ModelUpdated);
            àïååúä.positionUpdateNotify = new SimInterface.PositionUpdateHandler(PositionUpdated);
            àïååúä.planeStateNotify = new SimInterface.PlaneStateHandler(PlaneStateUpdated);
            àïååúä.aircraftStateNotify = new SimInterface.AircraftStateHandler(AircraftStateUpdated);
            àïååúä.pistonEngineStateNotify = new SimInterface.PistonEngineStateHandler(PistonEngineStateUpdated);
            àïååúä.turbineEngineStateNotify = new SimInterface.TurbineEngineStateHandler(TurbineEngineStateUpdated);
            àïååúä.fuelNotify = new SimInterface.FuelHandler(FuelUpdated);
            àïååúä.connectedNotify = new SimInterface.ConnectedHandler(ConnectionChanged);
            àïååúä.removeNotify = new SimInterface.RemoveHandler(SimObjectRemoved);
            // Requests a 1 ms system timer resolution for this object's lifetime, and the
            // finalizer releases it with the matching timeEndPeriod.
            timeBeginPeriod(1);

            // These are the first due times, in seconds of elapsedTime. Each one is replaced by
            // now plus its interval after it fires, so the first runs happen at these offsets (for
            // example, the timer set to 4 first fires after 4 seconds and then every 60 seconds).
            ïçñüèîááúäîôãíáõþ = 0;
            óðöÿõóÿïàôöãÿçü = 2;
            üïûòñúñþüàâëîñöâÿêç = 0.10000000149011612;
            çòùõãææãôçõæáåþü = 1;
            úïîóìàãäàöààæÿôô = 2;
            ãïÿíéóëüçïñæÿêô = 4;
            üøöâììëêóóèéùúïâéà = 10;
            ðõþøùóàïæðãåøéëãçö = 4;
            æõñêøõæþÿùóå = 1;
            éñäñïåõõààøöâââàöúû = 5;
        }

        ~Simulator()
        {
            timeEndPeriod(1);
        }

        /// <summary>
        /// Uses the network nickname for user aircraft when ShowNicknames is 1 (the default) and
        /// the nickname is non-empty, and otherwise uses the aircraft tag. The result is cut to 10
        /// characters, so "ABCDEFGHIJKL" becomes "ABCDEFGHIJ".
        /// </summary>
        public string GetAtcTag(AIModel aircraft)
        {
            string nickname = aircraft.isUser ? îáçëåôòî.network.GetNickname(aircraft.callSign) : "";
            string tag = Settings.ReadInt32("ShowNicknames", 1) == 1 && nickname.Length > 0 ? nickname : aircraft.tag;
            if (tag.Length <= 10)
            {
                return tag;
            }
            return tag.Substring(0, 10);
        }

        private void MaybeSendAircraftDataMsg(AIModel form)
        {
            // ATC data is sent only when âþòãþàõóñê exists and the aircraft is already injected.
            // The airline and number are left empty.
            if (âþòãþàõóñê != null)
            {
                if (form.injected)
                {
                    AtcData content = new AtcData();
                    content.tag = GetAtcTag(form);
                    content.airline = "";
                    content.number = "";
                    âþòãþàõóñê.SetData(Definition.Atc, form.iD, content);
                }
            }
        }
        public void MaybeSendAircraftDataMsg(Network.Uuid callSign)
        {
            // Only the first AIModel in aiModels that is user-flagged and has this call sign is
            // updated.
            var simObject = aiModels.Find(o => 
                o.callSign == callSign &&
                o is AIModel &&
                ((AIModel)o).isUser) as AIModel;
            if (simObject != null)
            {
                MaybeSendAircraftDataMsg(simObject);
            }
        }
        

        public static string NumToString(int numIn)
        {
            // The value is clamped to 0 to 60000 and written as "1", then the thousands, a dot and
            // a three-digit remainder. For example, 18500 gives "118.500", -5 gives "10.000" and
            // 70000 gives "160.000".
            numIn = Math.Min(60000, Math.Max(0, numIn));
            return "1" + (numIn / 1000).ToString() + "." + (numIn % 1000).ToString("D3");
        }

        /// <summary>
        /// This reverses NumToString by dropping the first character of the integer part and
        /// multiplying the rest by 1000, then adding the fraction padded to three digits. For
        /// example, "118.5" gives 18000 + 500 = 18500, and "118" gives 18000.
        /// </summary>
        public static int StringToNum(string numStr)
        {
            int numOut = 0;
            string[] numStrArr = numStr.Split('.');
            int iNum;

            // An empty string or an unparsable part adds 0, so "" returns 0.
            if (numStrArr.Length > 0 && numStrArr[0].Length > 0)
            {
                if (Int32.TryParse(numStrArr[0].Substring(1), out iNum))
                {
                    numOut = numOut + (iNum * 1000);
                }
            }

            if (numStrArr.Length > 1)
            {
                // Padding on the right makes "5" read as 500. A fraction longer than three digits
                // is added as written, so "118.5001" gives 23001.
                if (Int32.TryParse(numStrArr[1].PadRight(3, '0'), out iNum))
                {
                    numOut = numOut + iNum;
                }
            }

            return numOut;
        }

        public static String DelimitName(String name, int type)
        {
            string tag = name;

            // Types 0 to 4 add a suffix, while other types and empty names are returned unchanged.
            if (tag.Length > 0)
            {
                switch (type)
                {
                    case 0:
                        tag = tag + "_DEL";
                        break;
                    case 1:
                        tag = tag + "_GND";
                        break;
                    case 2:
                        tag = tag + "_TWR";
                        break;
                    case 3:
                        tag = tag + "_APP";
                        break;
                    case 4:
                        tag = tag + "_CTR";
                        break;
                }
            }
            return tag;
        }
        
        public void UIPosUpdate()
        {
            // Requests queued by other code are consumed once here and then cleared. The METAR
            // string is dropped even when âþòãþàõóñê is null.
            if (áæúîåöñÿãþþëå != null)
            {
                if(âþòãþàõóñê != null)
                {
                    âþòãþàõóñê.UpdateMetar(áæúîåöñÿãþþëå);
                    îáçëåôòî.LogMessage("METAR Update: "+áæúîåöñÿãþþëå);
                }
                áæúîåöñÿãþþëå = null;
            }
            if(ÿúàìïéôðùùàüçï != null)
            {
                AddSelfObj(ÿúàìïéôðùùàüçï);
                ÿúàìïéôðùùàüçï = null;
            }
            if (íéæôùæâååóþçè != null)
            {
                AddShareObj(íéæôùæâååóþçè);
                íéæôùæâååóþçè = null;
            }
            if(õøéîðãîúøøáäø)
            {
                õøéîðãîúøøáäø = false;
                AddSelf();
            }
            if(öçâõüÿèÿèõññðé != null)
            {
                GetPrivateAIModelMessage(öçâõüÿèÿèõññðé);
                öçâõüÿèÿèõññðé = null;
            }
            if(öÿìûêõçùúóèäóäøøáòîùê)
            {
                ProcessQuit();
                öÿìûêõçùúóèäóäøøáòîùê = false;
            }

            // At most two METAR fetches are made, 10 seconds apart, and ôïâèõîêåõéøóúüïöÿíâñ
            // counts the attempts.
            if (îáçëåôòî.elapsedTime > øæùèëÿìøîÿãíæåçèöùâ && ôïâèõîêåõéøóúüïöÿíâñ < 2)
            {
                ProcessGetMetar();
                ôïâèõîêåõéøóúüïöÿíâñ++;
                øæùèëÿìøîÿãíæåçèöùâ = îáçëåôòî.elapsedTime + 10; // try again in 10 seconds
            }

            if (âþòãþàõóñê != null)
            {
                âþòãþàõóñê.ProcessUIMessages();
            }

            // The activity circle radius defaults to 40 and bounds both injection and removal.
            double cameraThreshold = Settings.ReadInt32("ActivityCircle", 40);

            // The marker is ôåúûæüñÿõéåù's position, or else the first object's smoothed position,
            // or else 0,0. Distances in the position pass are measured from it.
            double markerLat = 0, markerLon = 0;
            if (ôåúûæüñÿõéåù != null)
            {
                markerLat = ôåúûæüñÿõéåù.position.latitude;
                markerLon = ôåúûæüñÿõéåù.position.longitude;
            }
            else if (aiModels.Count > 0)
            {
                markerLat = aiModels[0].smoothPosition.latitude;
                markerLon = aiModels[0].smoothPosition.longitude;
            }

            // With Atc on and no ôåúûæüñÿõéåù, a known AtcAirport overrides the marker.
            if (Settings.ReadInt32("Atc", 0) == 1 && ôåúûæüñÿõéåù == null)
            {
                String icao = Settings.ReadString("AtcAirport", 4).ToUpper();
                if (îáçëåôòî.airports.ContainsKey(icao))
                {
                    // Coordinates are clamped to valid degrees and then converted to radians, so
                    // 51.5 degrees becomes about 0.8988. This matches the smoothed positions used
                    // as the other fallback.
                    markerLat = (Math.Min(90, Math.Max(-90,(double)îáçëåôòî.airports[icao].latitude)) * 0.017453292519943295);
                    markerLon = (Math.Min(180, Math.Max(-180, (double)îáçëåôòî.airports[icao].longitude)) * 0.017453292519943295);
                }
            }

            if (ôàñààçãçêøçêîù != null)
            {
                // The deadline is set only when the create request went through âþòãþàõóñê. After
                // 60 seconds without a reply, the object is removed and the slot freed.
                if (îáçëåôòî.elapsedTime > êîñþìâúùäêòèõðìéäöåæìûëñ)
                {
                    if (ôàñààçãçêøçêîù is AIModel)
                    {
                        AIModel injecting = ôàñààçãçêøçêîù as AIModel;
                        îáçëåôòî.LogMessage("No response injecting aircraft " + injecting.tag + " : User=" + (injecting.owner == SimObject.Owner.User ? injecting.callSign.ToString() : "Me") + ", Sub =" + ôàñààçãçêøçêîù.childId);
                    }
                    else
                    {
                        îáçëåôòî.LogMessage("No response injecting object : User=" + (ôàñààçãçêøçêîù.owner == SimObject.Owner.User ? ôàñààçãçêøçêîù.callSign.ToString() : "Me") + ", Sub =" + ôàñààçãçêøçêîù.childId);
                    }
                    RemoveFromSim(ôàñààçãçêøçêîù);
                    ôàñààçãçêøçêîù = null;
                }
            }
            else if (þøõõçêæïþ)
            {
                // Selects the first object that is not Sim-owned, not injected, not failed, not
                // ignored by user or prefix, not âéâìæþÿëïïôìêøú, and inside the activity circle.
                // Only one object is selected per call.
                ôàñààçãçêøçêîù = aiModels.Find(o =>
                o.owner != SimObject.Owner.Sim &&
                o.injected == false &&
                o.failed == false &&
                îáçëåôòî.log.IsIgnoredUser(o.callSign) == false &&
                îáçëåôòî.log.IsIgnored(o.chatPrefix) == false &&
                o != âéâìæþÿëïïôìêøú &&
                o.distance * 0.00053995680346 < cameraThreshold);

                if (ôàñààçãçêøçêîù != null)
                {
                    if (âþòãþàõóñê != null)
                    {
                        // The slot stays set until OnAssignedObjectId, OnException or the deadline
                        // clears it.
                        êîñþìâúùäêòèõðìéäöåæìûëñ = îáçëåôòî.elapsedTime + 60;
                        WriteCreateAircraftMsg(ôàñààçãçêøçêîù, ôàñààçãçêøçêîù.chatPrefix, ôàñààçãçêøçêîù.fsDefinition);
                        if (ôàñààçãçêøçêîù is AIModel)
                        {
                            AIModel injecting = ôàñààçãçêøçêîù as AIModel;
                            îáçëåôòî.LogMessage("Injecting aircraft " + injecting.tag + " : User=" + (injecting.owner == SimObject.Owner.User ? injecting.callSign.ToString() : "Me") + ", Model=" + ôàñààçãçêøçêîù.chatPrefix + ", Sub=" + ôàñààçãçêøçêîù.childId);
                        }
                        else
                        {
                            îáçëåôòî.LogMessage("Injecting object : User=" + (ôàñààçãçêøçêîù.owner == SimObject.Owner.User ? ôàñààçãçêøçêîù.callSign.ToString() : "Me") + ", Model=" + ôàñààçãçêøçêîù.chatPrefix + ", Sub =" + ôàñààçãçêøçêîù.childId);
                        }

                        âþòãþàõóñê.Send(ôàñààçãçêøçêîù);
                    }
                    else
                    {
                        // Without âþòãþàõóñê, the id comes from àïååúä by distance.
                        // UInt32.MaxValue means no id was given, and nothing is written in that
                        // case.
                        ôàñààçãçêøçêîù.iD = àïååúä.GetNextOffs(ôàñààçãçêøçêîù.distance);
                        if (ôàñààçãçêøçêîù.iD != UInt32.MaxValue)
                        {
                            WriteCreateAircraftMsg(ôàñààçãçêøçêîù, ôàñààçãçêøçêîù.chatPrefix, ôàñààçãçêøçêîù.fsDefinition);
                            if (ôàñààçãçêøçêîù is AIModel)
                            {
                                AIModel injecting = ôàñààçãçêøçêîù as AIModel;
                                îáçëåôòî.LogMessage("Injecting aircraft " + injecting.tag + " : User=" + (injecting.owner == SimObject.Owner.User ? injecting.callSign.ToString() : "Me") + ", Model=" + ôàñààçãçêøçêîù.chatPrefix + ", Sub=" + ôàñààçãçêøçêîù.childId);
                            }
                            else
                            {
                                îáçëåôòî.LogMessage("Injecting object : User=" + (ôàñààçãçêøçêîù.owner == SimObject.Owner.User ? ôàñààçãçêøçêîù.callSign.ToString() : "Me") + ", Model=" + ôàñààçãçêøçêîù.chatPrefix + ", Sub =" + ôàñààçãçêøçêîù.childId);
                            }
                        }
                        // No reply is awaited on this path, so the slot is freed at once.
                        ôàñààçãçêøçêîù = null;
                    }
                }
            }

            double now = îáçëåôòî.elapsedTime;
            if (ôåúûæüñÿõéåù != null) 
            {
                bool camActivity;
                bool camViewLabels;
                bool camTalkLabels;
                // Camera flags come from âéâìæþÿëïïôìêøú's channel settings inverted, or from the
                // network settings when it is absent.
                if (âéâìæþÿëïïôìêøú != null)
                {
                    camActivity = !âéâìæþÿëïïôìêøú.chanActivity;
                    camViewLabels = !âéâìæþÿëïïôìêøú.chanViewLabels;
                    camTalkLabels = !âéâìæþÿëïïôìêøú.chanTalkLabels;
                }
                else
                {
                    camActivity = îáçëåôòî.network.activity.IsSet();
                    camViewLabels = îáçëåôòî.network.viewLabels.IsSet();
                    camTalkLabels = îáçëåôòî.network.talkLabels.IsSet();
                }

                // The camera object is added only when activity changes from off to on, not on
                // every call.
                if (!ôåúûæüñÿõéåù.cameraActivity && camActivity)
                {
                    AddToSim(ôåúûæüñÿõéåù);
                }
                ôåúûæüñÿõéåù.cameraActivity = camActivity;
                ôåúûæüñÿõéåù.cameraViewLabels = camViewLabels;
                ôåúûæüñÿõéåù.cameraTalkLabels = camTalkLabels;
            }

            if (now > ïçñüèîááúäîôãíáõþ)
            {
                // A position pass runs every PosUpdateQuantum seconds (0.1 by default). Sim-owned
                // objects never expire.
                ïçñüèîááúäîôãíáõþ = now + PosUpdateQuantum;
                foreach (SimObject form in aiModels)
                {
                    if (form.owner != SimObject.Owner.Sim && now > form.expiry)
                    {
                        aiTimeoutRemoves.Add(form);
                    }
                    else
                    {
                        if (âþòãþàõóñê != null && form.updateVisibility)
                        {
                            form.updateVisibility = false;
                            âþòãþàõóñê.RequestData(form.iD, Request.AircraftInfo);
                            // Visibility and ATC data are sent only for aircraft, and only with
                            // Atc enabled.
                            if (form is AIModel && Settings.ReadInt32("Atc", 0) == 1)
                            {
                                âþòãþàõóñê.SendAircraftVisibility(form.iD);
                                MaybeSendAircraftDataMsg(form as AIModel);
                            }
                        }
                        ProcessMetarCommands(form);

                        form.distance = (float)MSFSMath.GGD.Invoke(form.smoothPosition.longitude, form.smoothPosition.latitude, markerLon, markerLat);

                        // Injection requires a distance below the threshold, and removal requires
                        // a distance above threshold + 10. An object between the two limits is
                        // therefore neither injected nor removed.
                        if (form.onGround && form.injected && form.distance * 0.00053995680346 > cameraThreshold + 10)
                        {
                            RemoveFromValidPlanes(form);
                        }

                        // A shared aircraft whose tag is ignored is moved to altitude 50000 once
                        // its setup is done. The below-30000 test keeps the move from repeating.
                        if (form is AIModel && form.owner == SimObject.Owner.Shared && îáçëåôòî.log.IsIgnored(((AIModel)form).tag) && form.initComplete && form.position.altitude < 30000)
                        {
                            form.position.altitude = 50000;
                            WriteSetDataPosReg(form, form.position);
                        }
                    }
                }
                // Expired objects are removed only after enumeration of aiModels has finished.
                ProcessAiTimeoutRemoves();
            }

            // Each timer below runs its work and sets its next due time. The intervals are 2 s for
            // hidden planes, about 0.1 s for AI, 1 s for models, 2 s for lights, 4 s for engines,
            // 10 s for fuel and 60 s for context.
            if (now > óðöÿõóÿïàôöãÿçü)
            {
                QueueHiddenPlanes();
                óðöÿõóÿïàôöãÿçü = now + 2;
            }

            if (now > üïûòñúñþüàâëîñöâÿêç)
            {
                UpdateAircraftAI();
                üïûòñúñþüàâëîñöâÿêç = now + 0.10000000149011612;
            }

            if (now > çòùõãææãôçõæáåþü)
            {
                UpdateAircraftModels();
                çòùõãææãôçõæáåþü = now + 1;
            }

            if (now > úïîóìàãäàöààæÿôô)
            {
                UpdateAircraftLights();
                úïîóìàãäàöààæÿôô = now + 2;
            }

            if (now > ãïÿíéóëüçïñæÿêô)
            {
                UpdateEngineStates();
                ãïÿíéóëüçïñæÿêô = now + 4;
            }

            if (now > üøöâììëêóóèéùúïâéà)
            {
                UpdateFuel();
                üøöâììëêóóèéùúïâéà = now + 10;
            }

            if (now > ðõþøùóàïæðãåøéëãçö)
            {
                UpdateContext();
                ðõþøùóàïæðãåøéëãçö = now + 60;
            }

            if (now > àêàüþèâîôîëöðÿøøíõàîí)
            {
                UpdateTrafficAdvisorData();
                // The traffic advisory interval comes from a field instead of a fixed number.
                àêàüþèâîôîëöðÿøøíõàîí = now + ðëëíçíïøÿâöãêìþòöíþþüùøõ;
            }

            if (now > éñäñïåõõààøöâââàöúû)
            {
                // Every 5 seconds, one entry is built for each pair of an airborne broadcast
                // object and a User-owned user aircraft.
                fairUpdates.Clear();
                foreach (SimObject test in aiModels)
                {
                    if (IsBroadcast(test))
                    {
                        foreach (var reg in aiModels)
                        {
                            if (!test.onGround && reg.owner == SimObject.Owner.User && reg is AIModel && ((AIModel)reg).isUser)
                            {
                                FairUpdate fairPos = new FairUpdate();

                                fairPos.obj = test;
                                fairPos.reg = reg;
                                if (îáçëåôòî.network.shareCockpit.everyone || îáçëåôòî.network.shareCockpit.HasUser(reg.callSign))
                                {
                                    // When cockpit sharing includes everyone or this user, start
                                    // is shifted left and incremented, which sets its lowest bit.
                                    fairPos.start <<= 1;
                                    fairPos.start++;
                                }
                                fairUpdates.Add(fairPos);
                            }
                        }
                    }
                }

                éñäñïåõõààøöâââàöúû = now + 5;
            }

            // Once a second, ôåúûæüñÿõéåù's heading bug is set. It follows äþóóøðòððííïóòòâîë's
            // heading when that is set, and otherwise the bearing toward øåìöçÿæäåêûöúêéñüñ.
            if (now > æõñêøõæþÿùóå)
            {
                if (ôåúûæüñÿõéåù != null)
                {
                    if (äþóóøðòððííïóòòâîë != null)
                    {
                        var pos = äþóóøðòððííïóòòâîë.LatestPosition;
                        if (pos != null)
                        {
                            // The heading in radians is converted to whole degrees, so π/2 sends
                            // 90.
                            TransmitEvent(ôåúûæüñÿõéåù.iD, FSEvent.HeadingBugSet, (uint)(pos.heading * 180.0 / Math.PI));
                        }
                    }
                    else if (øåìöçÿæäåêûöúêéñüñ != null)
                    {
                        var pos = øåìöçÿæäåêûöúêéñüñ.LatestPosition;
                        var userPos = ôåúûæüñÿõéåù.LatestPosition;
                        if (pos != null && userPos != null)
                        {
                            // The bearing from ôåúûæüñÿõéåù to the other object is scaled by
                            // 180/π, and the cast to uint drops the fraction.
                            double deg = MSFSMath.GGB.Invoke(userPos.longitude, userPos.latitude, pos.longitude, pos.latitude) * 57.29577951308232;
                            TransmitEvent(ôåúûæüñÿõéåù.iD, FSEvent.HeadingBugSet, (uint)deg);
                        }
                    }
                }

                æõñêøõæþÿùóå = now + 1;
            }
            // Interface timeouts and the call counter advance on every call, whichever timers
            // fired.
            àïååúä.DoTimeouts();

            áÿÿðþëêëì++;
        }
    }
}
