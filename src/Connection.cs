/*
 * Runs one pass of the connection's recurring work and declares the data types that pass through
 * it. DoWork first carries out one-shot requests left in fields and picks a reference point. It
 * then injects at most one waiting object into the simulator and updates the user object's control
 * flags. Last, it runs a series of interval timers that expire, refresh, range-check, pair and
 * transmit the entries of the shared object list. Object keeps two positions, pbh and slew, and
 * its Position property picks between them. The static tables map a short key to handler
 * delegates.
 */
using System;
using System.Collections.Generic;

namespace JoinFS
{
    public partial class Connection
    {
        /// <summary>
        /// Meant to be called repeatedly: each timer block runs only on calls where its Elapsed
        /// reports true for the current clock, so the work is spread over many calls.
        /// </summary>
        public void DoWork()
        {
            // Each pending field below is a one-shot request. Its action runs once and the field
            // is reset to null or false, so the next call does not repeat it.
            if (äþìèãüþéÿøâëî != null)
            {
                if (âøëúëðäãòë != null)
                {
                    âøëúëðäãòë.çìüñëíèàáÿ(äþìèãüþéÿøâëî);
                    main.üçüëîìõáòíåë("METAR Update '" + äþìèãüþéÿøâëî + "'");
                }
                // Cleared even when there is no connection object, so a request that arrives
                // without a connection is dropped, not kept for later.
                äþìèãüþéÿøâëî = null;
            }
            if (þêáìûåðçîäûðòí != null)
            {
                ââôíéøôíëðîòûú(þêáìûåðçîäûðòí);
                þêáìûåðçîäûðòí = null;
            }
            if (ðàåèþûêþòòòíñ != null)
            {
                èàìêüòóéúçúþù(ðàåèþûêþòòòíñ);
                ðàåèþûêþòòòíñ = null;
            }
            if (õîòñâïêüñêëúä)
            {
                õîòñâïêüñêëúä = false;
                øòüùàõûçëóòòÿ();
            }
            if (éôáûìïóùåþóôúù != null)
            {
                âõþãêðéîâíÿñçøõìçóçð(éôáûìïóùåþóôúù);
                éôáûìïóùåþóôúù = null;
            }
            if (èáïéòáñäøóêþûòúúèõâóû)
            {
                óñîèïæûãøÿõäå();
                èáïéòáñäøóêþûòúúèõâóû = false;
            }
            // Besides the timer, this is capped by a counter that is only incremented here. It
            // therefore fires at most six times across all calls: counter values 0 to 5 pass, 6
            // stops it.
            if (ïúãôâóàìõóôíöìóþùïòü.Elapsed(main.áïéïëòäéÿôð) && àâÿûæóäôþäèäãîïççèìè < 6)
            {
                ïìþûëìóúôçêåáìê();
                àâÿûæóäôþäèäãîïççèìè++;
            }
            if (âøëúëðäãòë != null)
            {
                âøëúëðäãòë.âäúöõÿàãöú();
            }

            // Reference point for range checks. It defaults to 0,0, takes the user object's slew
            // position when one exists, and otherwise takes the pbh of the first listed object.
            double refLat = 0.0;
            double refLon = 0.0;
            double range = main.æñöôõøåïîôõéæÿãäâæöíóû;
            if (ùöñåêìïáæãñó != null)
            {
                refLat = ùöñåêìïáæãñó.slew.lat;
                refLon = ùöñåêìïáæãñó.slew.lon;
            }
            else if (òéíâäîãþõæ.Count > 0)
            {
                refLat = òéíâäîãþõæ[0].pbh.lat;
                refLon = òéíâäîãþõæ[0].pbh.lon;
            }
            double now;
            // Only without a user object: a dictionary entry chosen by a setting replaces the
            // reference point. An absent key leaves the earlier choice in place.
            if (main.ïúóõééóûèõú && ùöñåêìïáæãñó == null)
            {
                string key = main.úìûðÿëäãéòäæáëáõàú;
                if (main.èäüåëìóãúìà.ContainsKey(key))
                {
                    // Clamped to valid degree ranges, then converted from degrees to radians. For
                    // example, a latitude of 95 becomes 90, which is about 1.5708.
                    refLat = Math.Min(90.0, Math.Max(-90.0, (double)main.èäüåëìóãúìà[key].æíðÿæêîæ)) * 0.017453292519943295;
                    refLon = Math.Min(180.0, Math.Max(-180.0, (double)main.èäüåëìóãúìà[key].óìäëêôõéä)) * 0.017453292519943295;
                }
            }

            // Only one object is injected at a time. While one is pending, the search below is
            // skipped and only its timeout is checked.
            if (üçûþêêççìççêæù != null)
            {
                // The deadline is set 60.0 ahead on the main clock when the creation request is
                // sent. Past it, the injection is logged as unanswered and abandoned.
                if (main.áïéïëòäéÿôð > úãøèíãâáðåïæóäîûöööíëñôê)
                {
                    if (üçûþêêççìççêæù is Aircraft)
                    {
                        Aircraft pendingAircraft = üçûþêêççìççêæù as Aircraft;
                        main.üçüëîìõáòíåë("ERROR - No response injecting aircraft '" + pendingAircraft.flightPlan.callsign + "' - User '" + (pendingAircraft.owner == Object.Owner.Network ? pendingAircraft.user.ToString() : "Me") + "' - Sub '" + üçûþêêççìççêæù.overridePlaneType + "'");
                    }
                    else
                    {
                        main.üçüëîìõáòíåë("ERROR - No response injecting object - User '" + (üçûþêêççìççêæù.owner == Object.Owner.Network ? üçûþêêççìççêæù.user.ToString() : "Me") + "' - Sub '" + üçûþêêççìççêæù.overridePlaneType + "'");
                    }
                    êòêøäùþëüñûü(üçûþêêççìççêæù);
                    // Clearing the pending slot lets the next call search for a new candidate.
                    üçûþêêççìççêæù = null;
                }
            }
            else if (æèãèöôíäÿ)
            {
                // Finds the first candidate that has an owner, is not yet created and is not
                // ignored. It must also pass both log checks, must not be the other user object,
                // and must be within range. aboveGroundLevel starts at float.MaxValue and is only
                // set by the timed pass below, so an object not yet measured never qualifies.
                üçûþêêççìççêæù = òéíâäîãþõæ.Find(candidate =>
                    candidate.owner != Object.Owner.None
                    && !candidate.Created
                    && !candidate.ignore
                    && !main.log.ïãïëïóèïøæ(candidate.user)
                    && !main.log.ÿáôâàîäúñä(candidate.model)
                    && candidate != îðûúôíîîéûõúåøó
                    && candidate.aboveGroundLevel * 0.00053995680346 < range);

                if (üçûþêêççìççêæù != null)
                {
                    if (âøëúëðäãòë != null)
                    {
                        // With a connection, creation is asynchronous. The object stays pending
                        // until a response clears it elsewhere or this deadline passes.
                        úãøèíãâáðåïæóäîûöööíëñôê = main.áïéïëòäéÿôð + 60.0;
                        ìðæìáêèêìñãë(üçûþêêççìççêæù, üçûþêêççìççêæù.model, üçûþêêççìççêæù.livery);
                        if (üçûþêêççìççêæù is Aircraft)
                        {
                            Aircraft injectedAircraft = üçûþêêççìççêæù as Aircraft;
                            main.üçüëîìõáòíåë("Injecting aircraft '" + injectedAircraft.flightPlan.callsign + "' - User '" + (injectedAircraft.owner == Object.Owner.Network ? injectedAircraft.user.ToString() : "Me") + "' - Model '" + üçûþêêççìççêæù.model + "' - Sub '" + üçûþêêççìççêæù.overridePlaneType + "'");
                        }
                        else
                        {
                            main.üçüëîìõáòíåë("Injecting object - User '" + (üçûþêêççìççêæù.owner == Object.Owner.Network ? üçûþêêççìççêæù.user.ToString() : "Me") + "' - Model '" + üçûþêêççìççêæù.model + "' - Sub '" + üçûþêêççìççêæù.overridePlaneType + "'");
                        }
                        // The pending field is not cleared on this path, which blocks further
                        // injections until the outcome is known.
                        âøëúëðäãòë.äáðõðñøüðõíõ(üçûþêêççìççêæù);
                    }
                    else
                    {
                        // Without a connection, the ID comes directly from another component using
                        // the object's aboveGroundLevel. UInt32.MaxValue means nothing was
                        // created, and Created stays false.
                        üçûþêêççìççêæù.simConnectID = íëïêôá.ûíãòðâóàãøîàäé(üçûþêêççìççêæù.aboveGroundLevel);
                        if (üçûþêêççìççêæù.simConnectID != UInt32.MaxValue)
                        {
                            ìðæìáêèêìñãë(üçûþêêççìççêæù, üçûþêêççìççêæù.model, üçûþêêççìççêæù.livery);
                            üçûþêêççìççêæù.variableSet.þÿúùþ = üçûþêêççìççêæù.simConnectID;
                            // The variable set loads a different file depending on which of the
                            // two types the object is. Any other type loads none.
                            if (üçûþêêççìççêæù is îðêçã)
                            {
                                üçûþêêççìççêæù.variableSet.ëüÿèíïðêðûõ("Plane.txt");
                            }
                            else if (üçûþêêççìççêæù is æìõþòéûáèà)
                            {
                                üçûþêêççìççêæù.variableSet.ëüÿèíïðêðûõ("Rotorcraft.txt");
                            }
                            if (üçûþêêççìççêæù is Aircraft)
                            {
                                Aircraft createdAircraft = üçûþêêççìççêæù as Aircraft;
                                main.üçüëîìõáòíåë("Injecting aircraft '" + createdAircraft.flightPlan.callsign + "' - User '" + (createdAircraft.owner == Object.Owner.Network ? createdAircraft.user.ToString() : "Me") + "' - Model '" + üçûþêêççìççêæù.model + "' - Sub '" + üçûþêêççìççêæù.overridePlaneType + "'");
                            }
                            else
                            {
                                main.üçüëîìõáòíåë("Injecting object - User '" + (üçûþêêççìççêæù.owner == Object.Owner.Network ? üçûþêêççìççêæù.user.ToString() : "Me") + "' - Model '" + üçûþêêççìççêæù.model + "' - Sub '" + üçûþêêççìççêæù.overridePlaneType + "'");
                            }
                        }
                        // Cleared whether or not creation succeeded. A failed object stays
                        // uncreated and can be picked again on a later call.
                        üçûþêêççìççêæù = null;
                    }
                }
            }

            now = main.áïéïëòäéÿôð;
            if (ùöñåêìïáæãñó != null)
            {
                bool flight;
                bool engine;
                bool system;
                // Control flags are the negation of the other user object's fields when it exists.
                // Otherwise they come from three settings.
                if (îðûúôíîîéûõúåøó != null)
                {
                    flight = !îðûúôíîîéûõúåøó.ÿðàêñçïéæåúèçïòááâàó;
                    engine = !îðûúôíîîéûõúåøó.úñõüñéúñàÿåöêõìàÿòõðòûí;
                    system = !îðûúôíîîéûõúåøó.íóçîÿìçþøãûðïöñðþ;
                }
                else
                {
                    flight = main.ûäåÿêáæ.öðäÿéþïæïïìèäíøðøöã.ïçóôè();
                    engine = main.ûäåÿêáæ.ÿàãöùðûûûÿáààãõúåçùòôæ.ïçóôè();
                    system = main.ûäåÿêáæ.ñæìàñüæâöúçàõãùæ.ïçóôè();
                }
                // The call runs only when flightControl goes from false to true, so the old value
                // must be read before the assignments below overwrite it.
                if (!ùöñåêìïáæãñó.flightControl & flight)
                {
                    ôäãâðøóóãëó((Object)ùöñåêìïáæãñó);
                }
                ùöñåêìïáæãñó.flightControl = flight;
                ùöñåêìïáæãñó.engineControl = engine;
                ùöñåêìïáæãñó.systemControl = system;
            }

            if (õÿûæúåùþáäøîÿáïùâÿ.Elapsed(now))
            {
                foreach (Object obj in òéíâäîãþõæ)
                {
                    // Objects with an owner whose expiryTime has passed are collected for the call
                    // after the loop and skip all per-object updates. Objects with owner None
                    // never expire here.
                    if (obj.owner != Object.Owner.None && now > obj.expiryTime)
                    {
                        ðúôøòùñóþã.Add(obj);
                    }
                    else
                    {
                        if (âøëúëðäãòë != null && obj.refresh)
                        {
                            // The refresh flag is one-shot: it is cleared before the refresh is
                            // sent, and it is only acted on when a connection exists.
                            obj.refresh = false;
                            âøëúëðäãòë.êëùîðíôìçþâíõã(obj.simConnectID, óâêåóëãñ.óïþüáöìæþã);
                            if (obj is Aircraft && main.ïúóõééóûèõú)
                            {
                                âøëúëðäãòë.ïñûùçñêçñâï(obj.simConnectID);
                                åâîçàðåæ(obj as Aircraft);
                            }
                        }
                        óùøâéëùáçèóéæñçòäùæãïçð(obj);
                        // Recomputes the value used by the range tests from the object's pbh
                        // coordinates and the reference point. The injection search reads this
                        // value on later calls.
                        obj.aboveGroundLevel = (float)øáûñîììè.GGD.Invoke(obj.pbh.lon, obj.pbh.lat, refLon, refLat);
                        // Remote, created objects are removed once the scaled value exceeds range
                        // plus 10. With range 50, removal starts above 60, while injection needs
                        // below 50. The gap stops an object near the limit from being removed and
                        // re-injected over and over.
                        if (obj.Remote && obj.Created && obj.aboveGroundLevel * 0.00053995680346 > range + 10.0)
                        {
                            ÿõíöãæäóëúííàþéþìøá(obj);
                        }
                        // Sim-owned aircraft whose callsign passes the log check and that have a
                        // sim position below 30000 are moved to 50000. The slew altitude is
                        // changed first, then sent.
                        if (obj is Aircraft && obj.owner == Object.Owner.Sim && main.log.ÿáôâàîäúñä((obj as Aircraft).flightPlan.callsign) && obj.HasSimPosition && obj.slew.alt < 30000.0)
                        {
                            obj.slew.alt = 50000.0;
                            ìðæìáêèêìñãë(obj, obj.slew);
                        }
                    }
                }
                // Runs after the loop so that it sees every object collected during this pass.
                âëñþðèâõ();
            }
            if (åèãéìåàíóðìåéèïó.Elapsed(now))
            {
                õîàéÿôåùåàê();
            }
            if (òòïåëõÿóïûîéãûóìíñîú.Elapsed(now))
            {
                ôÿûðòóéðúéûðâæð();
            }
            if (ôðñÿôïþòÿçàúîïóèÿ.Elapsed(now))
            {
                òæéæþãäëìúðê();
            }
            if (àâúòþðûêóûêâðïãþ.Elapsed(now))
            {
                èôòûÿøíõöçí();
            }
            if (îùéûôâþüðôþùøîçüñèÿ.Elapsed(now))
            {
                öêãìäóàäðïüþàö();
            }
            if (äúñîþïþóÿèèûèáôÿÿäø.Elapsed(now))
            {
                åïúõðæêõííúòõå();
            }
            éêðèûíûñèíàøÿõéÿüùþìüà.Elapsed(now);

            if (òðéëòìüàíóõúüñüÿìøüê.Elapsed(now))
            {
                // The pair list is rebuilt from scratch on each interval. Every object that passes
                // the check is paired with every network aircraft that shares its cockpit. The
                // nested scan costs the square of the list size.
                òñþíöúèöûàþöñ.Clear();
                foreach (Object local in òéíâäîãþõæ)
                {
                    if (ûéòÿàõéãèàë(local))
                    {
                        foreach (Object other in òéíâäîãþõæ)
                        {
                            if (!local.Remote && other.owner == Object.Owner.Network && other is Aircraft && (other as Aircraft).shareCockpit)
                            {
                                ùõþåòüîïãæäá pair = new ùõþåòüîïãæäá() { ãåäëüõóöæùí = local, óãìåúìæÿòâãã = other };
                                if (main.ûäåÿêáæ.óôíúåàûàþ.èûââÿìõôéøáê || main.ûäåÿêáæ.óôíúåàûàþ.ïëïþôåäõúöâàñúïá(other.user))
                                {
                                    // Appends a set low bit: a value v becomes 2v+1, so 0 becomes
                                    // 1.
                                    pair.üèüê <<= 1;
                                    pair.üèüê++;
                                }
                                òñþíöúèöûàþöñ.Add(pair);
                            }
                        }
                    }
                }
            }

            // Sends a heading for the user object. The first target object supplies its own
            // heading. Failing that, the bearing from the user position to the second target is
            // used. A null Position skips the send.
            if (îçùíðíãææêúáó.Elapsed(now) && ùöñåêìïáæãñó != null)
            {
                if (ÿþåëãäëêüïúçûçòêûæ != null)
                {
                    Position target = ÿþåëãäëêüïúçûçòêûæ.Position;
                    if (target != null)
                    {
                        // The heading is converted from radians to degrees before the uint cast.
                        // For example, 1.5708 becomes 90.
                        øùõóøêüâìë(ùöñåêìïáæãñó.simConnectID, ôáâúö.ÿöõäíáëéðíîúíø, (uint)(target.heading * 180.0 / 3.141592653589793));
                    }
                }
                else if (ììëáòèïéæâáÿìîêíãô != null)
                {
                    Position target = ììëáòèïéæâáÿìîêíãô.Position;
                    Position own = ùöñåêìïáæãñó.Position;
                    if (target != null && own != null)
                    {
                        // GGB takes longitude before latitude for both points, and its result is
                        // scaled to degrees like the heading above.
                        double bearing = øáûñîììè.GGB.Invoke(own.lon, own.lat, target.lon, target.lat);
                        øùõóøêüâìë(ùöñåêìïáæãñó.simConnectID, ôáâúö.ÿöõäíáëéðíîúíø, (uint)(bearing * 57.29577951308232));
                    }
                }
            }

            if (øáíöûáîëëïþëúâ.Elapsed(now))
            {
                foreach (Object obj in òéíâäîãþõæ)
                {
                    // Only objects whose last position update is older than the current clock are
                    // transmitted or recorded on this interval.
                    if (obj.lastPositionUpdate < main.áïéïëòäéÿôð)
                    {
                        if (main.ûäåÿêáæ.óôíúåàûàþ.æèãèöôíäÿ)
                        {
                            // Objects with owner None are sent under the other user object's user
                            // with a MaxValue ID. Local objects that pass the check are sent under
                            // a default user with their own networkID instead.
                            if (obj.owner == Object.Owner.None && îðûúôíîîéûõúåøó != null)
                            {
                                main.ûäåÿêáæ.ìâñöìöþóòþììûïæøááõñíâäáóÿñ(îðûúôíîîéûõúåøó.user, UInt32.MaxValue, obj.variableSet.ùáóæüïúø, main.ûäåÿêáæ.óôíúåàûàþ.ãùçõàîãüþõòá());
                                main.ûäåÿêáæ.ãóóõùòòïåüìãìçëåâñüïâïþóë(îðûúôíîîéûõúåøó.user, UInt32.MaxValue, obj.variableSet.íéâóëþ, main.ûäåÿêáæ.óôíúåàûàþ.ãùçõàîãüþõòá());
                                main.ûäåÿêáæ.äãàçâüòþóëãøöóûæüþöàúêõõùìò(îðûúôíîîéûõúåøó.user, UInt32.MaxValue, obj.variableSet.àöìôíüïê, main.ûäåÿêáæ.óôíúåàûàþ.ãùçõàîãüþõòá());
                            }
                            else if (ûéòÿàõéãèàë(obj) && !obj.Remote)
                            {
                                main.ûäåÿêáæ.ìâñöìöþóòþììûïæøááõñíâäáóÿñ(default(áóñìáôâñî.îãòà), obj.networkID, obj.variableSet.ùáóæüïúø, main.ûäåÿêáæ.óôíúåàûàþ.ãùçõàîãüþõòá());
                                main.ûäåÿêáæ.ãóóõùòòïåüìãìçëåâñüïâïþóë(default(áóñìáôâñî.îãòà), obj.networkID, obj.variableSet.íéâóëþ, main.ûäåÿêáæ.óôíúåàûàþ.ãùçõàîãüþõòá());
                                main.ûäåÿêáæ.äãàçâüòþóëãøöóûæüþöàúêõõùìò(default(áóñìáôâñî.îãòà), obj.networkID, obj.variableSet.àöìôíüïê, main.ûäåÿêáæ.óôíúåàûàþ.ãùçõàîãüþõòá());
                            }
                        }
                        // Recording is independent of the sending setting. It needs both the
                        // recorder flag and the object's own record flag, which the network
                        // constructor sets only for non-recorder users.
                        if (main.ãùèæçðñõ.âôéÿçøùñú && obj.record)
                        {
                            main.ãùèæçðñõ.àîñùèæ(obj.recorderObject, obj.variableSet.ùáóæüïúø);
                            main.ãùèæçðñõ.àîñùèæ(obj.recorderObject, obj.variableSet.íéâóëþ);
                            main.ãùèæçðñõ.àîñùèæ(obj.recorderObject, obj.variableSet.àöìôíüïê);
                        }
                    }
                }
            }

            // Runs on every call, after all timer blocks, and the counter below counts calls.
            íëïêôá.öêëèïð();
            âáäõìðêøä++;
        }

        /// <summary>
        /// Each table holds a single entry, keyed 10022, mapping to one handler delegate. A lookup
        /// with any other key finds nothing.
        /// </summary>
        private static readonly Dictionary<short, ëõõíììûþÿâû<éäüõììûöìèòðøàâìèöêòðú>> versionHandlers1 = new Dictionary<short, ëõõíììûþÿâû<éäüõììûöìèòðøàâìèöêòðú>>() { { 10022, new ëõõíììûþÿâû<éäüõììûöìèòðøàâìèöêòðú>(æãñûàøïøíøÿþïþâïüäâäõ) } };
        private static readonly Dictionary<short, ëõõíììûþÿâû<õÿíäùíèøõâíçèûäá>> versionHandlers2 = new Dictionary<short, ëõõíììûþÿâû<õÿíäùíèøõâíçèûäá>>() { { 10022, new ëõõíììûþÿâû<õÿíäùíèøõâíçèûäá>(çèäçëóùõâïòôìåùóçàëäå) } };
        private static readonly Dictionary<short, ëõõíììûþÿâû<øæñùõæäìñåàåäùñþò>> versionHandlers3 = new Dictionary<short, ëõõíììûþÿâû<øæñùõæäìñåàåäùñþò>>() { { 10022, new ëõõíììûþÿâû<øæñùõæäìñåàåäùñþò>(úáìüìåéèôïåõîîêáïüâõçá) } };
        private static readonly Dictionary<short, ëõõíììûþÿâû<óùåõøÿÿðîöþôïóãöüâ>> versionHandlers4 = new Dictionary<short, ëõõíììûþÿâû<óùåõøÿÿðîöþôïóãöüâ>>() { { 10022, new ëõõíììûþÿâû<óùåõøÿÿðîöþôïóãöüâ>(ïöòàüôóâæììêóíøêöúäúþïí) } };
        private static Dictionary<short, ãôäòêûöê> versionHandlers5 = new Dictionary<short, ãôäòêûöê>() { { 10022, new ãôäòêûöê(âóàåïîêñú) } };
        private static Dictionary<short, ÿåúüàæçæõúí> versionHandlers6 = new Dictionary<short, ÿåúüàæçæõúí>() { { 10022, new ÿåúüàæçæõúí(ôööóÿùòñãíøþ) } };

        /// <summary>
        /// A position sample. Headings read from it are converted from radians where they are sent
        /// above.
        /// </summary>
        public class Position
        {
            public double lat;
            public double lon;
            public double alt;
            public float pitch;
            public float bank;
            public float heading;
            public float speed;
            public int flags;
        }
        public class Velocity
        {
            public float x;
            public float y;
            public float z;
            public float xp;
            public float yp;
            public float zp;
            public float xb;
            public float yb;
            public float zb;
        }
        /// <summary>
        /// A tracked entity shared by network, simulator and recorder paths. Its owner decides
        /// which position Position returns and whether it counts as Remote.
        /// </summary>
        public class Object
        {
            public enum Owner { None = 0, Network = 1, Sim = 2, Recorder = 3 }
            public Owner owner;
            public áóñìáôâñî.îãòà user;
            public ôîêáüñûèÿúàë.ðåóöâ substitution;
            public ôîêáüñûèÿúàë.Type subType;
            public êîøóîþãäåûþ.õêø variableSet;

            public double lastPositionUpdate;
            public int lastFlags;
            public bool lastSlewFlag;
            public bool ignore;
            public double expiryTime;
            public bool fromRecorder;
            public double netPositionTime;
            public double lastNetTime;
            public double lastSimTime;
            public double simPositionTime;
            public åæåìûú state;
            public bool hidden;
            public int retries;
            public bool record;
            public õÿüãåðåÿ.úçí recorderObject;
            public bool flightControl;
            public bool engineControl;
            public bool systemControl;
            public bool refresh;

            /// <summary>
            /// UInt32.MaxValue marks an ID not yet assigned. Created tests simConnectID against it.
            /// </summary>
            public UInt32 networkID = UInt32.MaxValue;
            public UInt32 simConnectID = UInt32.MaxValue;
            public string model = "";
            public int livery = 1;

            public UInt32[] engineData = new UInt32[4];

            public Position slew = new Position();
            public Position pbh = new Position();

            public Velocity velocity = new Velocity();

            /// <summary>
            /// Starts at float.MaxValue so that an object no pass has yet measured is treated as
            /// out of range.
            /// </summary>
            public float aboveGroundLevel = float.MaxValue;

            public bool initSent = true;

            public Object()
            {
            }

            /// <summary>
            /// Used for sim-owned objects. The network ID is set equal to the simulator ID.
            /// </summary>
            public Object(UInt32 simConnectID, string model)
            {
                this.simConnectID = simConnectID;
                networkID = simConnectID;
                this.model = model;
                substitution = null;
                owner = Owner.Sim;
            }

            /// <summary>
            /// The user check decides between Recorder and Network ownership, and fromRecorder and
            /// record follow the same test. All three control flags start on.
            /// </summary>
            public Object(áóñìáôâñî.îãòà user, UInt32 networkID)
            {
                owner = user.þàçäëóø() ? Owner.Recorder : Owner.Network;
                flightControl = true;
                engineControl = true;
                systemControl = true;
                this.user = user;
                this.networkID = networkID;
                fromRecorder = user.þàçäëóø();
                record = !user.þàçäëóø();
            }

            public bool HasNetPosition
            {
                get { return netPositionTime > 0.0; }
            }
            public bool HasSimPosition
            {
                get { return simPositionTime > 0.0; }
            }
            public bool Created
            {
                get { return (simConnectID != UInt32.MaxValue); }
            }
            public bool Remote
            { get { return (owner == Owner.Network || owner == Owner.Recorder); } }
            public bool AnyControl
            { get { return flightControl || engineControl || systemControl; } }
            public bool AllControl
            { get { return flightControl && engineControl && systemControl; } }

            /// <summary>
            /// Returns the substitution's name when a substitution is set, otherwise the object's
            /// own model.
            /// </summary>
            public string overridePlaneType
            {
                get
                {
                    if (substitution == null)
                    {
                        return model;
                    }
                    else
                    {
                        return substitution.óðëïð;
                    }
                }
            }
            /// <summary>
            /// Remote objects with a net position return pbh. Otherwise the sim position, slew, is
            /// returned when set, else null, so callers must check for null.
            /// </summary>
            public Position Position
            {
                get
                {
                    if (Remote && HasNetPosition)
                    {
                        return pbh;
                    }
                    else if (HasSimPosition)
                    {
                        return slew;
                    }
                    return null;
                }
            }
        }
        public class Control
        {
            public ôáâúö type;
            public bool isEvent;
            public int value;
            public bool changed;
            public int newValue;
            public bool sent;

            /// <summary>
            /// isEvent is true only for the 35 listed types and false for all others. changed,
            /// newValue and sent are left at their defaults here.
            /// </summary>
            public Control(ôáâúö type, int value, int defaultValue)
            {
                this.type = type;
                this.value = value;
                switch (type)
                {
                    case ôáâúö.áûóÿæèëõàöàëüø:
                    case ôáâúö.åêçþÿñùúüÿÿûøáçòöû:
                    case ôáâúö.çæðàãóîëöòññòþõèòå:
                    case ôáâúö.àòíöñìöøàîîðêóÿñëä:
                    case ôáâúö.âäðêþîæëðæÿíïæçðâç:
                    case ôáâúö.ãóïúèëîéìùøîóú:
                    case ôáâúö.ÿäâúìæñùüïñæøñåìç:
                    case ôáâúö.àûóþïêêþéþííçãáåëíùò:
                    case ôáâúö.ùüñòêëêãèçÿìøäâþîãÿàá:
                    case ôáâúö.òÿåôùæðÿøïåãêûûüâá:
                    case ôáâúö.êáæþþîæâóõñãàî:
                    case ôáâúö.ðçùãøäùæåïåçøûäðããò:
                    case ôáâúö.æëãâñùõøîêñúüÿéîõùîþöÿàûú:
                    case ôáâúö.áüõúøæéþàùîäòìààãç:
                    case ôáâúö.àæàòèâùâñèéðæéåòïï:
                    case ôáâúö.üûúáàûêüîêïëæèçîðïö:
                    case ôáâúö.åòôèéîñâàõóôÿéíìäòûí:
                    case ôáâúö.øøáôöíðáõôøñõæó:
                    case ôáâúö.àâæóæðôäëòçêóëà:
                    case ôáâúö.ìëñóàæåûöúçêéñü:
                    case ôáâúö.íåöûüèðíóëäáãðë:
                    case ôáâúö.êêþèâèøäñäãé:
                    case ôáâúö.ððååìðìâøîùí:
                    case ôáâúö.íööúéóæèæþåã:
                    case ôáâúö.àìèäèôáùóèåã:
                    case ôáâúö.èùàèâëåòûðèøñòçö:
                    case ôáâúö.ðçñéëûúäôþäçúäþâà:
                    case ôáâúö.ÿðöëÿñùóäèóõîÿùáüù:
                    case ôáâúö.øûàÿæëñðøúøúþæàöêí:
                    case ôáâúö.øþñøõòáÿôçñäùãëÿùø:
                    case ôáâúö.ìüâïåòèìîÿòøîÿïíáú:
                    case ôáâúö.þãäåæùîúðÿãëáõðÿíôôé:
                    case ôáâúö.íðòáæïþäóàóïê:
                    case ôáâúö.ìûúãûõäãþãúüíäåþíð:
                    case ôáâúö.êñòûáòïøùí:
                        isEvent = true;
                        return;
                    default:
                        isEvent = false;
                        return;
                }
            }
        }
        public class FlightPlan
        {
            /// <summary>
            /// Length limits declared with the flight plan fields, which all start as empty strings
            /// rather than null.
            /// </summary>
            public const int MaxFieldLength = 128;
            public const int MaxRouteLength = 128;
            public string callsign = "";
            public string aircraftType = "";
            public string rules = "";
            public string departure = "";
            public string destination = "";
            public string alternate = "";
            public string route = "";
            public string remarks = "";
            public string speed = "";
            public string altitude = "";
        }
        public abstract partial class Aircraft : Object
        {
            /// <summary>
            /// The cockpit-pairing pass above only pairs network aircraft that have this set.
            /// </summary>
            public bool shareCockpit;
            public byte controlMask;
            public byte requestMask;
            public áçëæèþèàÿòôô localFuel;
            public bool fuelChanged;
            public ÿçéÿèçôøãêéòäøó localPayload;
            public bool payloadChanged;
        }
    }
}
