/*
 * Handles the simulator side of the partial class éòè. Connection callbacks (open, quit,
 * exceptions, object-id answers, request strings and events) update the shared objectList and the
 * pending object held in æéãùñâàòêëþþþæ, and some results go on through the host's ðéäóúàë network
 * objects. A request for a new object is settled either by ProcessAssignedObjectId or by case 22
 * of ProcessException, and both take and clear the pending object. The constructor binds the
 * ìäíéîû resource object's notify delegates to handlers here and raises the timer resolution,
 * which the finalizer restores. Static helpers turn millisecond intervals into text and back, and
 * build controller callsigns.
 */
using System;
using System.Collections.Generic;

namespace JoinFS
{
    public partial class éòè
	{
        #region Aircraft updating

        /// <summary>
        /// Every object this instance tracks. The handlers below look objects up by ôåüûö, by owner
        /// or by þõùéâçëøí, and Find returns only the first match.
        /// </summary>
        public List<ëâé> objectList = new List<ëâé>();
        private List<ëâé> queuedObjects = new List<ëâé>();

        private uint[] eventIds = new uint[4];

        public float updateFactor = 0.1f;

        private List<ÿÿúâüñêòêûöá> pendingRequests = new List<ÿÿúâüñêòêûöá>();

        public void ProcessRequestString(uint requestId, string text)
        {
            // Only the ëåøäåþå request is handled; any other request id leaves the text unused.
            if ((øõçûùðïï)requestId == øõçûùðïï.ëåøäåþå)
            {
                // The value starts after the first space, so "X abc" yields "abc". Text with no
                // space is ignored, and a trailing space yields an empty value.
                int space = text.IndexOf(' ');
                if (space != -1 && text.Length > 1)
                {
                    string value = text.Substring(space + 1);
                    // Every tracked êáôâëóîö for which ëñöñàÿõóíøì holds receives the value, not
                    // just the first one.
                    foreach (ëâé obj in objectList)
                    {
                        if (obj is êáôâëóîö && ëñöñàÿõóíøì(obj))
                        {
                            (obj as êáôâëóîö).ÿìáüòúçççõ(value);
                        }
                    }

                    // The value reaches the network layer, followed by ññíïæáàøå, only when the
                    // üêåëàüèéá flag is set.
                    if (ÿíöãðüñö.ðéäóúàë.çàææêâïåû.üêåëàüèéá)
                    {
                        ÿíöãðüñö.ðéäóúàë.øîÿûâïôöãâöôõúõâôðèâæõüìä(value);
                        ÿíöãðüñö.ðéäóúàë.çàææêâïåû.ññíïæáàøå();
                    }
                }
            }
        }

        public void ProcessAssignedObjectId(uint objectId, uint requestId)
        {
            // Only answers to the ùôöþæþîüêõäèê request are handled. The id is bound to the
            // pending object, or, when none is pending, passed back through öëüäîøñññà under a
            // different request id.
            if ((øõçûùðïï)requestId == øõçûùðïï.ùôöþæþîüêõäèê)
            {
                if (æéãùñâàòêëþþþæ != null)
                {
                    ëâé injected = æéãùñâàòêëþþþæ;
                    // The pending slot is cleared before the object is set up, so one object
                    // cannot be bound to a second id and the slot is free for the next request.
                    æéãùñâàòêëþþþæ = null;

                    // The simulator's id becomes ôåüûö, which ProcessObjectEvent, ProcessSimEvent
                    // and UpdateNamePlate later use to address the object.
                    injected.ôåüûö = objectId;
                    injected.íêáøñãöúäêþ = true;

                    âáþùãíîéûôñ(injected);

                    if (injected is êáôâëóîö)
                    {
                        êáôâëóîö aircraft = injected as êáôâëóîö;

                        // The user is logged as "Me" unless the owner is äïùúöóà, in which case
                        // the þõùéâçëøí value is printed.
                        ÿíöãðüñö.þëììóóíëíæìì("Aircraft injected '" + aircraft.çëêàûòàì + "' - User '" + (injected.owner == ëâé.Owner.äïùúöóà ? injected.þõùéâçëøí.ToString() : "Me") + "' - ID '" + injected.ôåüûö + "' - Sub '" + injected.çäòùúåóç + "'");
                    }
                    else
                    {
                        ÿíöãðüñö.þëììóóíëíæìì("Object injected - User '" + (injected.owner == ëâé.Owner.äïùúöóà ? injected.þõùéâçëøí.ToString() : "Me") + "' - ID '" + injected.ôåüûö + "' - Sub '" + injected.çäòùúåóç + "'");
                    }
                }
                else
                {
                    // With nothing pending, the id is not stored on any object here.
                    if (öëüäîøñññà != null)
                    {
                        öëüäîøñññà.ôíàïëôúàìôæú(objectId, øõçûùðïï.æçóàåüäíüçéþò);
                    }
                }
            }
        }

        public void ProcessObjectEvent(uint eventId, uint data)
        {
            ðâÿôü eventType = (ðâÿôü)eventId;

            // Only çÿùüïôáôþïâòîÿ is handled. Here data carries an object id, matched against
            // ôåüûö in objectList, and an unknown id is ignored.
            if ((int)eventType != 0 && eventType == ðâÿôü.çÿùüïôáôþïâòîÿ)
            {
                ëâé found = objectList.Find(delegate(ëâé o) { return o.ôåüûö == data; });
                if (found != null)
                {
                    ííùïòñøçìàÿëèþøâõÿùà(found);
                }
            }
        }

        public void ProcessLoadEvent(uint eventId)
        {
            // If the event is the aircraft loaded event
            if ((ðâÿôü)eventId == ðâÿôü.èôìëÿ)
            {
                // Increase count
                æäâöëààòôþ++;
            }
        }

        public void ProcessSimEvent(uint eventId, uint data)
        {
            ðâÿôü eventType = (ðâÿôü)eventId;

            if (eventType == ðâÿôü.òðûõõ) // Pause?
            {
                ÿíöãðüñö.úÿãèõùöóûââñâêç("Simulator Pause '" + data + "'");

                // data == 1 sets þüëêàù on every object not owned by äïùúöóà, and any other value
                // clears it. Objects owned by äïùúöóà keep their flag.
                foreach (ëâé o in objectList)
                {
                    if (o.owner != ëâé.Owner.äïùúöóà)
                    {
                        o.þüëêàù = data == 1;
                    }
                }
            }
            else if ((int)eventType >= 103)
            {
                // Find player aircraft
                êáôâëóîö player = (object)objectList.Find(delegate(ëâé o) { return o.owner == ëâé.Owner.üô; }) as êáôâëóîö;
                // Events numbered 103 and above are relayed for the first object owned by üô. If
                // there is none, or it is not an êáôâëóîö, the event is dropped.
                if (player != null)
                {
                    // Send to network
                    if (ÿíöãðüñö.ðéäóúàë.çàææêâïåû.üêåëàüèéá)
                    {
                        // A failure to build or send the message is logged and swallowed, so the
                        // éþüèüõçï forward below still runs.
                        try
                        {
                            // When âïûéúæîúéãõéöêò is set, the message goes to its þõùéâçëøí
                            // through Send. Otherwise it is passed to ññíïæáàøå only when
                            // ëñöñàÿõóíøì accepts the player.
                            if (player.owner == ëâé.Owner.üô && âïûéúæîúéãõéöêò != null)
                            {
                                ÿíöãðüñö.ðéäóúàë.çþòôæçæëìðèíìæâûöåôþ(player.ôåüûö, eventId, data);
                                ÿíöãðüñö.ðéäóúàë.çàææêâïåû.Send(âïûéúæîúéãõéöêò.þõùéâçëøí);
                            }
                            else if (ëñöñàÿõóíøì(player))
                            {
                                ÿíöãðüñö.ðéäóúàë.çþòôæçæëìðèíìæâûöåôþ(player.ôåüûö, eventId, data);
                                ÿíöãðüñö.ðéäóúàë.çàææêâïåû.ññíïæáàøå();
                            }
                        }
                        catch (Exception ex)
                        {
                            ÿíöãðüñö.þëììóóíëíæìì("ERROR - Failed to write sim event message: " + ex.Message);
                        }

                        // This forward sits inside the network check, so it needs üêåëàüèéá as
                        // well as ëêðáïáíàå and the player's îùîáæü flag.
                        if (ÿíöãðüñö.éþüèüõçï.ëêðáïáíàå && player.îùîáæü)
                        {
                            ÿíöãðüñö.éþüèüõçï.àçõïëï(player.êäæêâøâþÿòê, eventId, data);
                        }
                    }
                }
            }
        }

        #endregion

        #region SimConnect management and initialisation

        public string GetSimulatorName()
        {
            return simulatorName;
        }

        public string GetSimulatorVersion()
        {
            return simulatorVersion;
        }

        //-----------------------------------------------

        private string simulatorName = JoinFS.Resources.ãóçòøîû.úíÿñôðüúñúãæ;
        /// <summary>
        /// Stays "0" until ProcessOpen stores the application's major and minor version.
        /// </summary>
        private string simulatorVersion = "0";

        /// <summary>
        /// Process the notification from the simulator of a connection
        /// </summary>
        public void ProcessOpen(string applicationName, uint simConnectMajor, uint simConnectMinor, uint simConnectBuildMajor, uint simConnectBuildMinor, uint applicationMajor, uint applicationMinor, uint applicationBuildMajor, uint applicationBuildMinor)
        {
            // Ensure listed
            if (applicationName == "KittyHawk")
            {
                // The reported name "KittyHawk" is swapped for a fixed display name before it is
                // logged and stored.
                applicationName = "Microsoft Flight Simulator 2020";
            }

            // Read sim details
            ÿíöãðüñö.þëììóóíëíæìì("Connected to simulator");
            ÿíöãðüñö.þëììóóíëíæìì("SimConnect '" + simConnectMajor.ToString() + "." + simConnectMinor.ToString() + "." + simConnectBuildMajor.ToString() + "." + simConnectBuildMinor.ToString() + "'");
            ÿíöãðüñö.þëììóóíëíæìì(applicationName + " '" + applicationMajor.ToString() + "." + applicationMinor.ToString() + "." + applicationBuildMajor.ToString() + "." + applicationBuildMinor.ToString() + "'");

            // What sim are we connected too
            simulatorName = applicationName;
            simulatorVersion = applicationMajor.ToString() + "." + applicationMinor.ToString();

            // These host calls run after simulatorName and simulatorVersion are set, so
            // GetSimulatorName and GetSimulatorVersion already return the new values during them.
            ÿíöãðüñö.ùðÿçëõñòïðíþâúäõðöúîàñðô();
            ÿíöãðüñö.âáäôîþîàòðûñüüüõøðãõòãî();
            ÿíöãðüñö.ìÿõåóãøåïöáæðöâþùéæâÿù();
        }

        public void ProcessQuit()
        {
            // A quit from the simulator is handled the same way as a local close.
            Close();
        }

        public void ProcessException(uint exceptionCode)
        {
            // Check exception
            switch (exceptionCode)
            {
                // Code 22 is read as failure to create the pending object. As in
                // ProcessAssignedObjectId, æéãùñâàòêëþþþæ is taken and cleared, so the next
                // creation result is not matched to it.
                case 22:
                    // Object creation failed
                    if (æéãùñâàòêëþþþæ != null)
                    {
                        ëâé failed = æéãùñâàòêëþþþæ;
                        æéãùñâàòêëþþþæ = null;
                        // Log
                        if (failed is êáôâëóîö)
                        {
                            êáôâëóîö aircraft = failed as êáôâëóîö;

                            ÿíöãðüñö.þëììóóíëíæìì("ERROR - Failed to inject aircraft '" + aircraft.çëêàûòàì + "' - User '" + (failed.owner == ëâé.Owner.äïùúöóà ? failed.þõùéâçëøí.ToString() : "Me") + "' - ID '" + failed.ôåüûö + "' - Sub '" + failed.çäòùúåóç + "'");
                        }
                        else
                        {
                            ÿíöãðüñö.þëììóóíëíæìì("ERROR - Failed to inject object - User '" + (failed.owner == ëâé.Owner.äïùúöóà ? failed.þõùéâçëøí.ToString() : "Me") + "' - ID '" + failed.ôåüûö + "' Sub - '" + failed.çäòùúåóç + "'");
                        }

                        // The failed object is flagged through ÿéëìîë rather than removed here,
                        // and its çäòùúåóç is reported to þéùãçìãïüûæð.
                        failed.ÿéëìîë = true;

                        ÿíöãðüñö.þéùãçìãïüûæð.áóäîæìèüèáê(failed.çäòùúåóç);
                    }
                    else
                    {
                        ÿíöãðüñö.þëììóóíëíæìì("ERROR - Failed to create object");
                    }
                    break;

                case 5:
                    ÿíöãðüñö.þëììóóíëíæìì("ERROR - Simconnect version mismatch");
                    break;

                case 14:
                    ÿíöãðüñö.þëììóóíëíæìì("ERROR - Invalid METAR");
                    break;

                case 15:
                    ÿíöãðüñö.þëììóóíëíæìì("ERROR - Unable to get weather observation");
                    break;

                // Any code not listed above is logged with its number.
                default:
                    ÿíöãðüñö.þëììóóíëíæìì("ERROR - Simconnect exception - " + exceptionCode);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Each of the nine notify delegates on the new ìäíéîû is bound to a handler on this
        /// instance. Model, position, state, engine, fuel, connect and remove notifications from it
        /// therefore arrive here.
        /// </summary>
        public éòè(ùäîèÿìðè host)
        {
            this.ÿíöãðüñö = host;

            îâüùñûáêêóüüòôüõøìï = 0;

            // Load resources
            öñãëåú = new JoinFS.ìäíéîû(host);

            (öñãëåú as JoinFS.ìäíéîû).modelUpdateNotify = new JoinFS.ìäíéîû.åïêìöåëûðàôáöõþúú(áìøáðããÿèïïåöòîèê);
            (öñãëåú as JoinFS.ìäíéîû).positionUpdateNotify = new JoinFS.ìäíéîû.ìûïüðâàïäìåæíäþþàîûÿ(àäòÿðöþðîòúúñøíäþíâôûàç);
            (öñãëåú as JoinFS.ìäíéîû).planeStateNotify = new JoinFS.ìäíéîû.éóüåüïïøùìöëâþíþ(êèæûêåÿééèÿåøûòìå);
            (öñãëåú as JoinFS.ìäíéîû).aircraftStateNotify = new JoinFS.ìäíéîû.ìçóðäíåöíéèàåââìøíô(õãõðäêøÿöúûèáåíãéíïî);
            (öñãëåú as JoinFS.ìäíéîû).pistonEngineStateNotify = new JoinFS.ìäíéîû.ôëöóöãñùñáõççàòûøãîæÿäó(õôìãðèçöõìãóôîþâûþçÿíçòï);
            (öñãëåú as JoinFS.ìäíéîû).turbineEngineStateNotify = new JoinFS.ìäíéîû.òöíàõñâîèéçãèõúêÿÿëéíþòð(ãåðïñóäæûîäáêûðéüñëõöçèêú);
            (öñãëåú as JoinFS.ìäíéîû).fuelNotify = new JoinFS.ìäíéîû.ûèôìîðìæúð(õíóèëùùåííè);
            (öñãëåú as JoinFS.ìäíéîû).connectedNotify = new JoinFS.ìäíéîû.éàåðàöâðìãùêôíï(ãùðäáøûæìöüóáñá);
            (öñãëåú as JoinFS.ìäíéîû).removeNotify = new JoinFS.ìäíéîû.àÿþèëëæèûâãæ(äáïëóùóêþöôó);

            // Oversample
            timeBeginPeriod(1);

            // Weather
            äâÿáíêåûãóêêÿüöàø = 0;
            // The weather settings start from these fixed values.
            ôþãúèõþóðúðîÿûÿ = 2;
            ïàïðÿûäüöûñóááåÿåîõ = 0.1f;
            éûõõÿèàçâñçàâåôû = 1;
            ûøöóöóääúéîãóüõú = 2;
            åêõìèæòçèüõïõêÿ = 4;
            õüéòïøáþÿúâñêîðåíÿ = 10;
            ÿóÿøäîãìæüóøïæðõäù = 4;
            ðñÿãïàüõèàâè = 1;
            ñúòíàäúæéðìòúàñààóø = 5;
        }

        ~éòè()
        {
            // Undoes the constructor's timeBeginPeriod(1). The Windows timer API needs the two
            // calls paired with the same value.
            timeEndPeriod(1);
        }

        #region Numberplates
        //-----------------------------------------------

        public string GetNamePlate(êáôâëóîö aircraft)
        {
            // Stays empty unless the aircraft's øäÿô flag is set, so only such aircraft can show a
            // nickname.
            string nickname = "";

            if (aircraft.øäÿô)
            {
                nickname = ÿíöãðüñö.ðéäóúàë.àïçõíôôþþçø(aircraft.þõùéâçëøí);
            }

            // The nickname is used only when ShowNicknames reads 1 (its default) and the nickname
            // is non-empty; otherwise çëêàûòàì is used.
            string namePlate = èúìíêîñû.ReadInt32("ShowNicknames", 1) == 1 && nickname.Length > 0 ? nickname : aircraft.çëêàûòàì;

            // Plates are cut to 10 characters, so "ABCDEFGHIJKL" becomes "ABCDEFGHIJ".
            if (namePlate.Length <= 10)
            {
                return namePlate;
            }
            else
            {
                return namePlate.Substring(0, 10);
            }
        }

        #endregion

        #region Timer recurring event management
        //-----------------------------------------------

        private void UpdateNamePlate(êáôâëóîö aircraft)
        {
            // Set data
            if (öëüäîøñññà != null)
            {
                // Nothing is sent without a connection in öëüäîøñññà or when øõâãêøê is false.
                if (aircraft.øõâãêøê)
                {
                    // Send data
                    öæêäóúìæêêéòã data = new öæêäóúìæêêéòã();

                    data.çëêàûòàì = GetNamePlate(aircraft);
                    // Airline and number are sent empty, so only the plate text carries a value.
                    data.airline = "";
                    data.number = "";

                    // The object is addressed by the ôåüûö assigned in ProcessAssignedObjectId.
                    öëüäîøñññà.SetData(íïñùôäãúáíï.èàòñôööøèêëúêäõ, aircraft.ôåüûö, data);
                }
            }
        }

        public void UpdateNamePlate(àåôþìâöæä.ôëöà owner)
        {
            // Only the first aircraft with this þõùéâçëøí and the øäÿô flag is updated, and with
            // no match the call does nothing.
            êáôâëóîö aircraft = objectList.Find(delegate(ëâé o) { return o.þõùéâçëøí == owner && o is êáôâëóîö && (o as êáôâëóîö).øäÿô; }) as êáôâëóîö;

            if (aircraft != null)
            {
                UpdateNamePlate(aircraft);
            }
        }

        #endregion

        #region Generic utils
        //-----------------------------------------------

        /// <summary>
        /// Create string from interval
        /// </summary>
        public static string IntervalToString(int interval)
        {
            // The interval is clamped to 0–60000 ms and written as "1", whole seconds, ".", and
            // three-digit milliseconds. So 2500 gives "12.500" and 70000 gives "160.000".
            interval = Math.Min(60000, Math.Max(0, interval));

            return "1" + (interval / 1000).ToString() + "." + (interval % 1000).ToString("D3");
        }

        /// <summary>
        /// Create interval from string
        /// </summary>
        public static int StringToInterval(string interval)
        {
            // Defaults
            int milli = 0;

            string[] parts = interval.Split('.');
            if (parts.Length > 0)
            {
                int result;
                // The first character is skipped to remove the "1" prefix written by
                // IntervalToString, so "12.500" gives 2 seconds. A part that fails to parse adds
                // nothing.
                if (Int32.TryParse(parts[0].Substring(1), out result))
                {
                    milli += result * 1000;
                }
            }

            if (parts.Length > 1)
            {
                int result;
                // The fraction is right-padded to three digits, so "12.5" means 2000 + 500 = 2500
                // ms, not 2005.
                if (Int32.TryParse(parts[1].PadRight(3, '0'), out result))
                {
                    milli += result;
                }
            }

            return milli;
        }

        /// <summary>
        /// Return calsign plus appendix according to type (Delivery, Ground, Tower, Approach, Center)
        /// </summary>
        public static string GetControllerCallsign(string baseCallsign, int type)
        {
            string callsign = baseCallsign;
            // An empty base callsign comes back unchanged, as does any type outside 0–4. Type 2
            // turns "ABC" into "ABC_TWR".
            if (callsign.Length > 0)
            {
                switch (type)
                {
                    case 0:
                        callsign += "_DEL";
                        break;

                    case 1:
                        callsign += "_GND";
                        break;

                    case 2:
                        callsign += "_TWR";
                        break;

                    case 3:
                        callsign += "_APP";
                        break;

                    case 4:
                        callsign += "_CTR";
                        break;
                }
            }
            return callsign;
        }
        
        //-----------------------------------------------
        #endregion
    }
}
