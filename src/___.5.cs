/*
 * Handles SimConnect callbacks for the tracked simulator objects held in øôéöòüæóæï: new objects,
 * per-object data reports, text and sim events, object ID assignment, removal, connection, exit
 * and exceptions. Each handler that touches shared state locks êûþóäïãé, so the object list, the
 * pending-injection slot õÿöéãâèüõñíûäù and ììåçÿèêéèøõû change only under that lock. A data
 * report usually updates the object's local state, then writes a message through êûþóäïãé.îêþúëðá
 * when õëæþüÿÿæö.ñàïæöðéùé is set, and passes the same data to îöáÿèþðû.áõèñðþ when íæêòòþöèâ is
 * set. An injection starts with an object parked in õÿöéãâèüõñíûäù; OnObjectIDAssigned gives it
 * its ID, while a CREATE_OBJECT_FAILED exception releases it and sets ãõëñðó.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
    public partial class çüî
    {
        /// <summary>
        /// Casts requestID to îñõäìùñà and reads data as the struct that goes with that request.
        /// The whole call is skipped when objectID is 0, so even unknown request IDs are not logged
        /// for it. The method is unsafe only because the smoke case reads the report through a
        /// pointer.
        /// </summary>
        public unsafe void HandleDataRequest(uint objectID, uint requestID, object data)
        {
            if (objectID > 0)
            {
                lock (êûþóäïãé)
                {
                    switch ((îñõäìùñà)requestID)
                    {
                        // Object listing report: registers an object the first time its ID is seen
                        // and refreshes øæâúúüèîùã on later reports.
                        case îñõäìùñà.îîêðíãêäïÿð:
                            {
                                üæí existing = øôéöòüæóæï.Find(o => o.àêæùä == objectID);

                                if (existing == null)
                                {
                                    // While an injection is pending, an unknown ID is not
                                    // registered on this call; the report is dropped and nothing
                                    // is logged.
                                    if (õÿöéãâèüõñíûäù == null)
                                    {
                                        var aircraft = (êþõùþäûãüèïíë)data;
                                        // The category string picks the subclass. All four known
                                        // categories get the full constructor, with êïáüäü turned
                                        // into a bool (nonzero means true). Any other category,
                                        // including an empty one, gets a plain üæí built from only
                                        // the ID and öíôäæ.
                                        switch (aircraft.category)   // Known categories : Airplane, Helicopter, Boat, GroundVehicle
                                        {
                                            case "Boat":
                                                existing = new äÿþá(objectID, aircraft.èêüçãáêÿ, aircraft.óèþî, aircraft.öíôäæ, aircraft.êïáüäü != 0); break;
                                            case "GroundVehicle":
                                                existing = new áèïâáñè(objectID, aircraft.èêüçãáêÿ, aircraft.óèþî, aircraft.öíôäæ, aircraft.êïáüäü != 0); break;
                                            case "Airplane":
                                                existing = new øöôúõ(objectID, aircraft.èêüçãáêÿ, aircraft.óèþî, aircraft.öíôäæ, aircraft.êïáüäü != 0); break;
                                            case "Helicopter":
                                                existing = new çâæðäéòâæî(objectID, aircraft.èêüçãáêÿ, aircraft.óèþî, aircraft.öíôäæ, aircraft.êïáüäü != 0); break;
                                            default:
                                                existing = new üæí(objectID, aircraft.öíôäæ); break;
                                        }
                                        // Both values are looked up by model ïàîèøðäáãù.
                                        // ïúüïûãàêëì later caps how many smoke slots the smoke
                                        // case reads for this object.
                                        existing.îââôõáåð = êûþóäïãé.íþæöêîîñêê.ìïæôõêìüÿþå(existing.ïàîèøðäáãù);
                                        // Sets the deadline to the current çáñûÿââÿçûê plus 10.
                                        // For example, with çáñûÿââÿçûê at 500 the deadline
                                        // becomes 510. Later listing reports push it forward the
                                        // same way.
                                        existing.øæâúúüèîùã = êûþóäïãé.çáñûÿââÿçûê + 10;
                                        existing.ïúüïûãàêëì = êûþóäïãé.íþæöêîîñêê.öéøçõóæôìâííá(existing.ïàîèøðäáãù);
                                        øôéöòüæóæï.Add(existing);
                                        // Every ìðîóïñîë listed with owner Owner.âü overwrites
                                        // ììåçÿèêéèøõû, so the field holds the most recent one.
                                        if (existing.owner == üæí.Owner.âü && existing is ìðîóïñîë)
                                        {
                                            ììåçÿèêéèøõû = existing as ìðîóïñîë;
                                        }

                                        if (existing is ìðîóïñîë)
                                        {
                                            ìðîóïñîë test = existing as ìðîóïñîë;
                                            êûþóäïãé.èáçøìñçüéññã($"Listing aircraft {test.èêüçãáêÿ} : User=Me, ID={existing.àêæùä}, Model={existing.ïàîèøðäáãù}");
                                        }
                                        else
                                        {
                                            êûþóäïãé.èáçøìñçüéññã($"Listing object : User=Me, ID={existing.àêæùä}, Model={existing.ïàîèøðäáãù}");
                                        }
                                    }
                                }
                                else if (!existing.úðáçåòçã)
                                {
                                    // An object that is already known has its deadline refreshed
                                    // here, but only when úðáçåòçã is false.
                                    existing.øæâúúüèîùã = êûþóäïãé.çáñûÿââÿçûê + 10;
                                }
                                break;
                            }
                        // Position and velocity report. The object must already be listed, because
                        // reports for unknown IDs are ignored.
                        case îñõäìùñà.ÿûçøåâêáûëôáïèøîåêüöäåãë:
                            {
                                üæí existing = øôéöòüæóæï.Find(o => o.àêæùä == objectID);
                                if (existing != null)
                                {
                                    var state = (ñáùóáõõìåïìÿöçéõöóáñÿó)data;
                                    // The six location fields are assigned through stateLocation,
                                    // and æöñëïåø records the time of this update.
                                    var stateLocation = existing.çèöîîéÿûôôõ;
                                    stateLocation.òåèëñöþé = state.òåèëñöþé;
                                    stateLocation.åéöøþçðäñ = state.åéöøþçðäñ;
                                    stateLocation.ùúûáìáóå = state.ùúûáìáóå;
                                    stateLocation.óâíõë = state.óâíõë;
                                    stateLocation.öåòé = state.öåòé;
                                    stateLocation.âíâúðãö = state.âíâúðãö;
                                    existing.æöñëïåø = êûþóäïãé.çáñûÿââÿçûê;
                                    // Velocity and network output happen only for objects owned as
                                    // Owner.âü, or when the network is active and ãñæõæüäùéÿù
                                    // accepts the object.
                                    if (existing.owner == üæí.Owner.âü || (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé && ãñæõæüäùéÿù(existing)))
                                    {
                                        // When ëæøúòðõåêôöàóæãáèïö is set, the velocity is left
                                        // unchanged and ãðîíõôðâêø is not stamped.
                                        if (!existing.ëæøúòðõåêôöàóæãáèïö)
                                        {
                                            var velocity = existing.ëôøêîæúñöòü;
                                            velocity.x = state.çäéôâòèèî;
                                            velocity.y = state.ôüùâíòÿïä;
                                            velocity.z = state.üôûãêîôúð;
                                            velocity.áçáòëøåç = state.éøèùüûëáíïâèùêõè;
                                            velocity.æïàèæõþí = state.êÿäõòùóõóàðïóæôé;
                                            velocity.õáíéäåâü = state.áèøäåïçåáìúëëùãÿ;
                                            velocity.ðæáäíááâîòààâ = state.ðæáäíááâîòààâ;
                                            velocity.úèâäüûîäúïþíì = state.úèâäüûîäúïþíì;
                                            velocity.ðáþíéçèäñàñáì = state.ðáþíéçèäñàñáì;
                                            existing.ãðîíõôðâêø = êûþóäïãé.çáñûÿââÿçûê;
                                        }
                                        if (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé)
                                        {
                                            try
                                            {
                                                if (ãñæõæüäùéÿù(existing))
                                                {
                                                    // The message writer takes state by ref, so the
                                                    // value later passed to áõèñðþ is whatever this call
                                                    // leaves in it.
                                                    êûþóäïãé.îêþúëðá.åîôôðÿñïøôãñçíîúïéìùñèäáøëåöêãàùøú(existing, ref state);
                                                    ushort[] nodes = êûþóäïãé.îêþúëðá.õëæþüÿÿæö.èøìãçëìüäáô();
                                                    foreach (ushort node in nodes)
                                                    {
                                                        // For each node, the first listed ìðîóïñîë whose
                                                        // ÿòøõíáäþö matches and whose ôåõï is set is used.
                                                        // nodeAircraft can be null when none matches, and it
                                                        // is passed on as is.
                                                        üæí nodeAircraft = øôéöòüæóæï.Find(o => o.ÿòøõíáäþö == node && o is ìðîóïñîë && (o as ìðîóïñîë).ôåõï);
                                                        // Throttles sending per node. The mask returned for
                                                        // the pair is ANDed with the running counter, and
                                                        // the message is sent only when the result is 0.
                                                        // With a mask of 3 the message goes out when the
                                                        // counter is 0, 4, 8 and so on. With a mask of 0 it
                                                        // goes out on every report.
                                                        if ((ãíéþñèïêûìéóãìñúõòêööëôåøâãù & óúêàèãñôïøþöúéú(existing, nodeAircraft)) == 0)
                                                        {
                                                            êûþóäïãé.îêþúëðá.õëæþüÿÿæö.Send(node);
                                                        }
                                                    }
                                                }
                                                // The counter advances on every network-enabled
                                                // report that gets this far, even when ãñæõæüäùéÿù
                                                // rejects the object. If an earlier step throws, it
                                                // does not advance.
                                                ãíéþñèïêûìéóãìñúõòêööëôåøâãù++;
                                            }
                                            catch (Exception e)
                                            {
                                                // The exception is logged and swallowed, so the
                                                // recording step below still runs and the lock is
                                                // released normally.
                                                êûþóäïãé.èáçøìñçüéññã("Failed to write position/velocity message: " + e.Message);
                                            }
                                        }
                                    }

                                    // Recording is skipped for objects flagged úðáçåòçã, and it
                                    // receives the time of this update.
                                    if (êûþóäïãé.îöáÿèþðû.íæêòòþöèâ && existing.ÿòóêïú && !existing.úðáçåòçã)
                                    {
                                        êûþóäïãé.îöáÿèþðû.áõèñðþ(existing.âðöäþûïëíûë, êûþóäïãé.çáñûÿââÿçûê, ref state);
                                    }
                                }
                                break;
                            }
                        case îñõäìùñà.éëòíïçÿôîìâîêûüúç:
                            {
                                var ie = (ñöñéïôçøùõòìîäåò)data;
                                // Delegates to the handler with the current time, the report by
                                // ref, and a wrapper built from the same report.
                                öâúëøêûàììèîûãìäÿêôðàøê(objectID, êûþóäïãé.çáñûÿââÿçûê, ref ie, new ûâïéùüÿâêñàçñåäîééïéë(ref ie));
                                break;
                            }
                        case îñõäìùñà.çáõîôêúþúúî:
                            {
                                var m = (íðöâùçõëçè)data;
                                // Same delegation pattern as the previous case, but without a time
                                // value.
                                åëãìçãõôéàáöðêàãù(objectID, ref m, new âõàüñãùáéÿÿíúàõ(ref m));
                                break;
                            }
                        case îñõäìùñà.çôæòùùâääóàáúíàå:
                            {
                                // Only listed objects of type çâæðäéòâæî qualify. A report for any
                                // other object type is ignored.
                                var FlightObject = øôéöòüæóæï.Find(o => o.àêæùä == objectID && o is çâæðäéòâæî) as çâæðäéòâæî;
                                if (FlightObject != null)
                                {
                                    var state = (îæâíæúÿùåöæãëñõ)data;
                                    if (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé && ãñæõæüäùéÿù(FlightObject))
                                    {
                                        try
                                        {
                                            // This message is broadcast with âàíúçäåíä rather than
                                            // sent to individual nodes.
                                            êûþóäïãé.îêþúëðá.þáåòïòåñâðçåñûùíóùüæáûüûùõÿ(FlightObject, ref state);
                                            êûþóäïãé.îêþúëðá.õëæþüÿÿæö.âàíúçäåíä();
                                        }
                                        catch (Exception e)
                                        {
                                            êûþóäïãé.èáçøìñçüéññã("Failed to write state message: " + e.Message);
                                        }
                                    }
                                    if (êûþóäïãé.îöáÿèþðû.íæêòòþöèâ && FlightObject.ÿòóêïú && !FlightObject.úðáçåòçã)
                                    {
                                        êûþóäïãé.îöáÿèþðû.áõèñðþ(FlightObject.âðöäþûïëíûë, ref state);
                                    }
                                }
                                break;
                            }
                        case îñõäìùñà.úéôøøóåâîïùåùé:
                            {
                                var navcom = (ïòøîèöâñäîåùí)data;
                                óûöáñÿèôøàóûþÿúíüøçð(objectID, ref navcom, new ùþåþèéçíâþÿéõþõåôå(ref navcom));
                                break;
                            }
                        case îñõäìùñà.ôòíöâùïÿöæáé:
                            {
                                // Counts every smoke report, even those for unknown objects. The
                                // count drives the periodic resend below.
                                ùãöéííâçòèîðåøñùû++;
                                var FlightObject = øôéöòüæóæï.Find(o => o.àêæùä == objectID) as ìðîóïñîë;
                                if (FlightObject != null)
                                {
                                    var smoke = (ëìûùùÿæâìäëðð)data;
                                    uint[] smokeBits = new uint[4];
                                    // Reads the smoke values as consecutive ints starting at
                                    // øïëÿðñã in the local copy. The struct must therefore hold
                                    // these values in sequence from that field onward.
                                    int* smokeValues = &smoke.øïëÿðñã;
                                    // Reads at most min(ïúüïûãàêëì, 99) slots. 99 bits fit in the
                                    // four 32-bit words of smokeBits.
                                    for (int index = 0; index < FlightObject.ïúüïûãàêëì && index < 99; index++)
                                    {
                                        if (smokeValues[index] != 0)
                                        {
                                            // Packs slot index into a bitmask: index >> 5 picks
                                            // the word and index & 31 picks the bit. For example,
                                            // index 37 sets bit 5 of word 1. Only nonzero slots
                                            // set a bit.
                                            smokeBits[index >> 5] |= 1u << (index & 31);
                                        }
                                    }
                                    // Output happens on the first report, whenever the bits differ
                                    // from the stored ones, and as a periodic resend whenever the
                                    // counter is a multiple of 4. For example, at counter 8 an
                                    // unchanged mask is still sent, but at counter 9 it is not.
                                    if (FlightObject.äõõöàõùéèê == null || !smokeBits.SequenceEqual(FlightObject.äõõöàõùéèê) || (ùãöéííâçòèîðåøñùû & 3) == 0)
                                    {
                                        if (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé)
                                        {
                                            try
                                            {
                                                // Shared pattern for smoke, fuel, payload and sim
                                                // events. For an Owner.âü object with
                                                // îîêñåðþæõðþíôâà set, the message carries
                                                // uint.MaxValue and 0 and goes to that object's node
                                                // alone. Otherwise, if ãñæõæüäùéÿù accepts the
                                                // object, it carries the object's ID and
                                                // ñþíöäôüðìðäâ() and is broadcast.
                                                if (FlightObject.owner == üæí.Owner.âü && îîêñåðþæõðþíôâà != null)
                                                {
                                                    êûþóäïãé.îêþúëðá.ùóâãúìòðöíàçíïüöþëõçóõì(uint.MaxValue, 0, ref smokeBits);
                                                    êûþóäïãé.îêþúëðá.õëæþüÿÿæö.Send(îîêñåðþæõðþíôâà.ÿòøõíáäþö);
                                                }
                                                else if (ãñæõæüäùéÿù(FlightObject))
                                                {
                                                    êûþóäïãé.îêþúëðá.ùóâãúìòðöíàçíïüöþëõçóõì(FlightObject.àêæùä, êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñþíöäôüðìðäâ(), ref smokeBits);
                                                    êûþóäïãé.îêþúëðá.õëæþüÿÿæö.âàíúçäåíä();
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                êûþóäïãé.èáçøìñçüéññã("Failed to write aircraft smoke message: " + e.Message);
                                            }
                                        }
                                        if (êûþóäïãé.îöáÿèþðû.íæêòòþöèâ && FlightObject.ÿòóêïú && !FlightObject.úðáçåòçã)
                                        {
                                            êûþóäïãé.îöáÿèþðû.áõèñðþ(FlightObject.âðöäþûïëíûë, ref smokeBits);
                                        }
                                        // Stored whether or not anything was sent, so the next
                                        // report compares against this mask. æíûðôóöëçïëïàðñ marks
                                        // that a local smoke value exists.
                                        FlightObject.äõõöàõùéèê = smokeBits;
                                        FlightObject.æíûðôóöëçïëïàðñ = true;
                                    }
                                }
                                break;
                            }
                        case îñõäìùñà.ãæçäîöþìòòóåé:
                            {
                                var FlightObject = øôéöòüæóæï.Find(o => o.àêæùä == objectID) as ìðîóïñîë;
                                if (FlightObject != null)
                                {
                                    // Unlike smoke, fuel has no change detection, so every fuel
                                    // report is written and recorded.
                                    var fuel = (åâíúìáúêùöÿø)data;
                                    if (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé)
                                    {
                                        try
                                        {
                                            if (FlightObject.owner == üæí.Owner.âü && îîêñåðþæõðþíôâà != null)
                                            {
                                                êûþóäïãé.îêþúëðá.äóâõòäÿêþáÿñõììçâåðãäòüó(uint.MaxValue, 0, ref fuel);
                                                êûþóäïãé.îêþúëðá.õëæþüÿÿæö.Send(îîêñåðþæõðþíôâà.ÿòøõíáäþö);
                                            }
                                            else if (ãñæõæüäùéÿù(FlightObject))
                                            {
                                                êûþóäïãé.îêþúëðá.äóâõòäÿêþáÿñõììçâåðãäòüó(FlightObject.àêæùä, êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñþíöäôüðìðäâ(), ref fuel);
                                                êûþóäïãé.îêþúëðá.õëæþüÿÿæö.âàíúçäåíä();
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            êûþóäïãé.èáçøìñçüéññã("Failed to write aircraft fuel message: " + e.Message);
                                        }
                                    }
                                    // This recording condition checks only ÿòóêïú, not úðáçåòçã.
                                    if (êûþóäïãé.îöáÿèþðû.íæêòòþöèâ && FlightObject.ÿòóêïú)
                                    {
                                        êûþóäïãé.îöáÿèþðû.áõèñðþ(FlightObject.âðöäþûïëíûë, ref fuel);
                                    }
                                    // Keeps the latest fuel report on the object, and
                                    // ãúæááþéøåâêïíû marks it as present.
                                    FlightObject.localFuel = fuel;
                                    FlightObject.ãúæááþéøåâêïíû = true;
                                }
                                break;
                            }
                        case îñõäìùñà.éêçâõÿèÿçîìññåàü:
                            {
                                var FlightObject = øôéöòüæóæï.Find(o => o.àêæùä == objectID) as ìðîóïñîë;
                                if (FlightObject != null)
                                {
                                    // Payload follows the same path as fuel: write, record, then
                                    // store the report and set a flag.
                                    var payload = (ðøàêÿþðìæþçîüäà)data;
                                    if (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé)
                                    {
                                        try
                                        {
                                            if (FlightObject.owner == üæí.Owner.âü && îîêñåðþæõðþíôâà != null)
                                            {
                                                êûþóäïãé.îêþúëðá.âüúûùíðêêçóáñæöñâèÿèèåðæäûó(uint.MaxValue, 0, ref payload);
                                                êûþóäïãé.îêþúëðá.õëæþüÿÿæö.Send(îîêñåðþæõðþíôâà.ÿòøõíáäþö);
                                            }
                                            else if (ãñæõæüäùéÿù(FlightObject))
                                            {
                                                êûþóäïãé.îêþúëðá.âüúûùíðêêçóáñæöñâèÿèèåðæäûó(FlightObject.àêæùä, êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñþíöäôüðìðäâ(), ref payload);
                                                êûþóäïãé.îêþúëðá.õëæþüÿÿæö.âàíúçäåíä();
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            êûþóäïãé.èáçøìñçüéññã("Failed to write aircraft payload message: " + e.Message);
                                        }
                                    }
                                    if (êûþóäïãé.îöáÿèþðû.íæêòòþöèâ && FlightObject.ÿòóêïú)
                                    {
                                        êûþóäïãé.îöáÿèþðû.áõèñðþ(FlightObject.âðöäþûïëíûë, ref payload);
                                    }
                                    // Keeps the latest payload report, and øþçâóûôöââøþéíçëï marks
                                    // it as present.
                                    FlightObject.localPayload = payload;
                                    FlightObject.øþçâóûôöââøþéíçëï = true;
                                }
                                break;
                            }
                        // Location-only report. Unlike the position report, it carries no velocity
                        // and produces no network message.
                        case îñõäìùñà.ãîåôïäëëíòâñâøø:
                            {
                                var FlightObject = øôéöòüæóæï.Find(o => o.àêæùä == objectID);
                                if (FlightObject != null)
                                {
                                    // Skipped only for an Owner.âü object while îîêñåðþæõðþíôâà is
                                    // null. Every other listed object takes the location and the
                                    // time stamp.
                                    if (FlightObject.owner != üæí.Owner.âü || îîêñåðþæõðþíôâà != null)
                                    {
                                        var location = (ûùäâûõøéùèöáðü)data;
                                        var stateLocation = FlightObject.çèöîîéÿûôôõ;
                                        stateLocation.òåèëñöþé = location.òåèëñöþé;
                                        stateLocation.åéöøþçðäñ = location.åéöøþçðäñ;
                                        stateLocation.ùúûáìáóå = location.ùúûáìáóå;
                                        stateLocation.óâíõë = location.óâíõë;
                                        stateLocation.öåòé = location.öåòé;
                                        stateLocation.âíâúðãö = location.âíâúðãö;
                                        FlightObject.æöñëïåø = êûþóäïãé.çáñûÿââÿçûê;
                                    }
                                }
                                break;
                            }
                        default:
                            // Unknown request IDs are logged and otherwise ignored.
                            êûþóäïãé.èáçøìñçüéññã($"Unknown request ID: {requestID}");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles only äôùïöèî text events. It passes the text after the first space to every
        /// ìðîóïñîë that ãñæõæüäùéÿù accepts, then broadcasts it when the network is active.
        /// </summary>
        public void OnTextEvent(uint requestID, string szText)
        {
            if ((îñõäìùñà)requestID == îñõäìùñà.äôùïöèî)
            {
                int index = szText.IndexOf(' ');
                // A text with no space is ignored. A trailing space yields an empty Sub. For
                // example, "ABC hello" gives "hello", while "X " gives "".
                if (index != -1 && szText.Length > 1)
                {
                    string Sub = szText.Substring(index + 1);

                    lock (êûþóäïãé)
                    {
                        foreach (üæí FlightObject in øôéöòüæóæï)
                        {
                            if (FlightObject is ìðîóïñîë && ãñæõæüäùéÿù(FlightObject))
                            {
                                (FlightObject as ìðîóïñîë).íååãïïæîáí(Sub);
                            }
                        }
                        if (êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé)
                        {
                            êûþóäïãé.îêþúëðá.êóçÿêüèóíæøîüÿêåöáïþäôìêó(Sub);
                            êûþóäïãé.îêþúëðá.õëæþüÿÿæö.âàíúçäåíä();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes a pending injection when the simulator assigns an ID for request
        /// ùëèþõàõéèàöíû.
        /// </summary>
        public void OnObjectIDAssigned(uint objectID, uint requestID)
        {
            lock (êûþóäïãé)
            {
                if ((îñõäìùñà)requestID == îñõäìùñà.ùëèþõàõéèàöíû)
                {
                    if (õÿöéãâèüõñíûäù != null)
                    {
                        üæí aircraft = õÿöéãâèüõñíûäù;
                        // The slot is cleared before any further steps, so HandleDataRequest can
                        // list new objects again from this point on.
                        õÿöéãâèüõñíûäù = null;
                        aircraft.àêæùä = objectID;
                        // When îúöåøóéëîó is null, the simulator-side setup is skipped, but the
                        // bookkeeping calls and the log below still run.
                        if (îúöåøóéëîó != null)
                        {
                            îúöåøóéëîó.ôõæáàçöñíêñçûü(aircraft.àêæùä, îñõäìùñà.âîÿåôìïõóÿ);
                            // Only when the "Atc" setting reads 1 (the default is 0): the aircraft
                            // gets one waypoint flagged SPEED_REQUESTED with zero throttle,
                            // latitude and longitude. The array is copied into an object array for
                            // SetData.
                            if (aircraft is ìðîóïñîë && ãáñëöóêì.ReadInt32("Atc", 0) == 1)
                            {
                                SIMCONNECT_DATA_WAYPOINT[] waypoints = new SIMCONNECT_DATA_WAYPOINT[1];
                                waypoints[0].Flags = (uint)SIMCONNECT_WAYPOINT_FLAGS.SPEED_REQUESTED;
                                waypoints[0].percentThrottle = 0.0;
                                waypoints[0].Latitude = 0.0;
                                waypoints[0].Longitude = 0.0;
                                object[] o = new object[waypoints.Length];
                                waypoints.CopyTo(o, 0);
                                îúöåøóéëîó.SetData(ðëðàòäåøäöû.ðóèîóëéíéóòüáåùôäé, aircraft.àêæùä, o);
                                éúåíøàáñ(aircraft as ìðîóïñîë);
                            }
                            // For aircraft with ñáôëÿëé set, çáõîôêúþúúî data is requested only
                            // for øöôúõ objects, while úéôøøóåâîïùåùé data is requested for any
                            // ìðîóïñîë.
                            if (aircraft is ìðîóïñîë && aircraft.ñáôëÿëé)
                            {
                                if (aircraft is øöôúõ)
                                {
                                    îúöåøóéëîó.úãòõíñíèîçø(îñõäìùñà.çáõîôêúþúúî, ðëðàòäåøäöû.çáõîôêúþúúî, aircraft.àêæùä);
                                }
                                îúöåøóéëîó.úãòõíñíèîçø(îñõäìùñà.úéôøøóåâîïùåùé, ðëðàòäåøäöû.úéôøøóåâîïùåùé, aircraft.àêæùä);
                            }
                        }
                        éñïáùíëõáüèûóáäöííáöæçú(aircraft);
                        àûûåÿóòäëïç(aircraft);
                        if (aircraft is ìðîóïñîë)
                        {
                            ìðîóïñîë test = aircraft as ìðîóïñîë;
                            êûþóäïãé.èáçøìñçüéññã($"Aircraft injected {test.èêüçãáêÿ} : User={aircraft.ÿòøõíáäþö}, ID={aircraft.àêæùä}, Sub={aircraft.üøæñæåöíåë}");
                        }
                        else
                        {
                            êûþóäïãé.èáçøìñçüéññã($"Object injected : User={aircraft.ÿòøõíáäþö}, ID={aircraft.àêæùä}, Sub ={aircraft.üøæñæåöíåë}");
                        }
                    }
                    else if (îúöåøóéëîó != null)
                    {
                        // An ID assigned while no injection is pending is handed to íöåëâþïëúøòò
                        // with àòìîóéñìñêíÿé and not tracked.
                        îúöåøóéëîó.íöåëâþïëúøòò(objectID, îñõäìùñà.àòìîóéñìñêíÿé);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to îëòåêæõöÿâúíÿé events. Removal of an unlisted ID is ignored, and the
        /// actual removal is left to üõòÿêàááïèûøùûáûúüæï.
        /// </summary>
        public void SimulatorObjectRemoved(uint eventID, uint objectID)
        {
            lock (êûþóäïãé)
            {
                switch ((îæàöø)eventID)
                {
                    case îæàöø.îëòåêæõöÿâúíÿé:
                        {
                            üæí existing = øôéöòüæóæï.Find(o => o.àêæùä == objectID);
                            if (existing != null)
                            {
                                üõòÿêàááïèûøùûáûúüæï(existing);
                            }
                            break;
                        }
                }
            }
        }

        public void OnSystemEvent(uint eventID)
        {
            lock (êûþóäïãé)
            {
                // Only system event 2 is counted, in ìæêèøóâïæð. All other system events are
                // ignored.
                if (eventID == 2)
                {
                    ìæêèøóâïæð++;
                }
            }
        }

        public void OnSimEvent(uint eventID, uint data)
        {
            lock (êûþóäïãé)
            {
                // The cast to int makes any eventID at or above 2^31 negative, so such events are
                // ignored along with everything below 103.
                if ((int)eventID >= 103)
                {
                    // Uses the first object owned as Owner.âü. If that object is not a ìðîóïñîë,
                    // the cast yields null and the event is dropped.
                    ìðîóïñîë userAircraft = øôéöòüæóæï.Find(o => o.owner == üæí.Owner.âü) as ìðîóïñîë;
                    if (userAircraft != null && êûþóäïãé.îêþúëðá.õëæþüÿÿæö.ñàïæöðéùé)
                    {
                        try
                        {
                            if (userAircraft.owner == üæí.Owner.âü && îîêñåðþæõðþíôâà != null)
                            {
                                êûþóäïãé.îêþúëðá.êáâùõæöøõþöøñàõøúòíù(userAircraft.àêæùä, eventID, data);
                                êûþóäïãé.îêþúëðá.õëæþüÿÿæö.Send(îîêñåðþæõðþíôâà.ÿòøõíáäþö);
                            }
                            else if (ãñæõæüäùéÿù(userAircraft))
                            {
                                êûþóäïãé.îêþúëðá.êáâùõæöøõþöøñàõøúòíù(userAircraft.àêæùä, eventID, data);
                                êûþóäïãé.îêþúëðá.õëæþüÿÿæö.âàíúçäåíä();
                            }
                        }
                        catch (Exception e)
                        {
                            êûþóäïãé.èáçøìñçüéññã("Failed to write sim event message: " + e.Message);
                        }
                        if (êûþóäïãé.îöáÿèþðû.íæêòòþöèâ && userAircraft.ÿòóêïú)
                        {
                            // Recording receives the raw event ID and data whether or not the
                            // network write succeeded.
                            êûþóäïãé.îöáÿèþðû.áõèñðþ(userAircraft.âðöäþûïëíûë, eventID, data);
                        }
                    }
                }
            }
        }

        public string GetSimulatorName()
        {
            // The name is filled in by SimulatorVersion.
            return ûøðìþâìäííûÿç;
        }

        public string GetSimulatorVersion()
        {
            // Holds "major.minor" as stored by SimulatorVersion.
            return çöêäðâåçâììèëáþö;
        }

        public void SimulatorVersion(string simulatorName, uint simConnectMajor, uint simConnectMinor, uint simConnectBuildMajor, uint simConnectBuildMinor,
            uint versionMajor, uint versionMinor, uint buildMajor, uint buildMinor)
        {
            // Logging and áïøàîëøüûå run before the lock. Until the lock block below completes,
            // GetSimulatorName and GetSimulatorVersion still return the earlier values.
            êûþóäïãé.èáçøìñçüéññã("Connected to simulator");
            êûþóäïãé.èáçøìñçüéññã("SimConnect " + simConnectMajor.ToString() + "." + simConnectMinor.ToString() + "." + simConnectBuildMajor.ToString() + "." +
                simConnectBuildMinor.ToString());
            êûþóäïãé.èáçøìñçüéññã(simulatorName + " " + versionMajor.ToString() + "." + versionMinor.ToString() + "." + buildMajor.ToString() + "." +
                buildMinor.ToString());
            êûþóäïãé.áïøàîëøüûå();

            lock (êûþóäïãé)
            {
                ûøðìþâìäííûÿç = simulatorName;
                // Only the major and minor numbers are kept. For example, 10 and 0 give "10.0",
                // and the build numbers are only logged.
                çöêäðâåçâììèëáþö = versionMajor.ToString() + "." + versionMinor.ToString();
                êûþóäïãé.íþæöêîîñêê.Load();
            }
        }

        public void SimulatorExited()
        {
            êûþóäïãé.èáçøìñçüéññã("Simulator has exited");

            lock (êûþóäïãé)
            {
                // Nulling the connection first makes later callbacks skip their simulator calls,
                // because OnObjectIDAssigned checks this field.
                îúöåøóéëîó = null;
                åøóáïòèöäöíúïíâìöè(null);
                ìñõÿãúçúäûíåã();
                // Clears all tracked objects along with ììåçÿèêéèøõû and the íþæöêîîñêê data, so a
                // new connection starts from an empty list and a fresh Load.
                øôéöòüæóæï.Clear();
                ììåçÿèêéèøõû = null;
                êûþóäïãé.íþæöêîîñêê.Clear();
            }

            // Called after the lock is released.
            êûþóäïãé.áïøàîëøüûå();
        }

        public void SimulatorExceptionReceived(uint dwException)
        {
            lock (êûþóäïãé)
            {
                switch (dwException)
                {
                    case (uint)SIMCONNECT_EXCEPTION.VERSION_MISMATCH:
                        êûþóäïãé.èáçøìñçüéññã("Simconnect version mismatch");
                        break;
                    case (uint)SIMCONNECT_EXCEPTION.WEATHER_INVALID_METAR:
                        êûþóäïãé.èáçøìñçüéññã("Invalid METAR");
                        break;
                    case (uint)SIMCONNECT_EXCEPTION.WEATHER_UNABLE_TO_GET_OBSERVATION:
                        êûþóäïãé.èáçøìñçüéññã("Unable to get weather observation");
                        break;
                    case (uint)SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED:
                        {
                            // A failed creation releases the pending object so that new objects
                            // can be listed again. The object is only marked with ãõëñðó and is
                            // not added to øôéöòüæóæï here.
                            if (õÿöéãâèüõñíûäù != null)
                            {
                                üæí aircraft = õÿöéãâèüõñíûäù;
                                õÿöéãâèüõñíûäù = null;
                                if (aircraft is ìðîóïñîë)
                                {
                                    ìðîóïñîë test = aircraft as ìðîóïñîë;
                                    êûþóäïãé.èáçøìñçüéññã($"Failed to inject aircraft {test.èêüçãáêÿ} : User={aircraft.ÿòøõíáäþö}, ID={aircraft.àêæùä}, Sub={aircraft.üøæñæåöíåë}");
                                }
                                else
                                {
                                    êûþóäïãé.èáçøìñçüéññã($"Failed to inject object : User={aircraft.ÿòøõíáäþö}, ID={aircraft.àêæùä}, Sub =" +
                                        $"{aircraft.üøæñæåöíåë}");
                                }
                                aircraft.ãõëñðó = true;
                            }
                            else
                            {
                                // A creation failure with no pending injection is only logged.
                                êûþóäïãé.èáçøìñçüéññã("Failed to create object");
                            }
                            break;
                        }
                    default:
                        // Any other exception code is logged as a number.
                        êûþóäïãé.èáçøìñçüéññã($"Simconnect exception: {dwException}");
                        break;
                }
            }
        }
    }
}
