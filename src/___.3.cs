/*
 * Applies updates for simulator objects, each keyed by a node id and an object id, to a list of
 * tracked entities, and drives the simulator through SimConnect. The áåñäõáüóæáóòæá overloads find
 * or create an entity, keep its expiry ahead of the clock, copy position and velocity, and record
 * wanted control values. Recorded values are not sent at once. ìèîüñéìøáâçéø reads them back and,
 * once a per-control delay has passed, hands them to åíôèïäõàæéãù, which turns each one into a
 * client event gated by one of three flags on the entity. One overload instead writes a data block
 * to the simulator object directly.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS {
    public partial class ëôï 
    {
        /// <summary>
        /// Sends one control's wanted value to obj.ëïþôï as a client event, but only if it differs
        /// from the last known value. It first moves control.õíãë to ôïþáùïñë.òïõíôïàúàòë plus
        /// control.úëîèâ, which holds off the next send by ìèîüñéìøáâçéø. COM failures go to
        /// ôïþáùïñë.ìçöååëóðçñééèëá and the message of any other exception goes to
        /// ôïþáùïñë.ôæøëèÿãòõîïç, so they are reported rather than rethrown.
        /// </summary>
        private void åíôèïäõàæéãù(öëçìêúçú obj, Control control)
        {
            control.õíãë = ôïþáùïñë.òïõíôïàúàòë + control.úëîèâ;
            // When the wanted and current values are equal, nothing is sent, though the deadline
            // above has still been moved.
            if (control.çîùÿæúãõéüüòöõ != control.àãîñëöîèáå) {
                try {
                    // Event kinds that have no case in the first switch send zero as their data.
                    uint dwData = 0;
                    // The first switch only picks the data payload; whether anything is sent is
                    // decided by the second switch.
                    switch (control.âøðùðüïä) {
                    case åþðæü.îáøêøÿêõòã:
                    case åþðæü.âõúñøëúþàêóó:
                    case åþðæü.íøçïñøéáæàç:
                        // These three kinds send the negated value cast to uint, so in the default
                        // unchecked context a target of 5 goes out as 0xFFFFFFFB, while 0 stays 0.
                        dwData = (uint)-control.çîùÿæúãõéüüòöõ;
                        break;

                    case åþðæü.éõééäåìëèêúïàíô:
                    case åþðæü.ïèöâÿüþïõðêöøëöÿú:
                    case åþðæü.øæòôëïòèöáæúÿüêú:
                    case åþðæü.öëëûìåçãðúëòêæ:
                    case åþðæü.èçøììäùêâêáüïçà:
                    case åþðæü.éøïüóôòå:
                    case åþðæü.æâíæáâôñô:
                    case åþðæü.ãäíàéäííëèìååî:
                    case åþðæü.åìæâôâòëéñïçàñ:
                    case åþðæü.ëöÿÿáñåìäàÿùîö:
                    case åþðæü.ûúåìñôöâøâîñòø:
                    case åþðæü.ûâóðõíïéâãçèñ:
                    case åþðæü.ûãàëñäñãæëàöå:
                    case åþðæü.øþâþúçÿäìíüúï:
                    case åþðæü.ãåòæãäâóìõäõí:
                    case åþðæü.ñûóéóòâüàãôì:
                    case åþðæü.ñêçâîãíöãõáã:
                    case åþðæü.êðîüòòîäüíéë:
                    case åþðæü.ùîïûæâìòùúãü:
                    case åþðæü.úíúúîâùÿãæøêéè:
                    case åþðæü.íÿóàëòáàìüúøèô:
                    case åþðæü.éæììëðìûáäóæéå:
                    case åþðæü.íòÿåäûâìðãâÿðþ:
                    case åþðæü.õéæõáõùìò:
                    case åþðæü.åïáóùûëïå:
                    case åþðæü.çðùàùåëáí:
                    case åþðæü.ðþÿõûéõìú:
                    case åþðæü.ïïëúþëäûçøÿùîûä:
                    case åþðæü.ïÿå:
                    case åþðæü.ääá:
                    case åþðæü.äõúåæîòÿ:
                    case åþðæü.óóõôðïåñ:
                    case åþðæü.éçðùûçìëÿòï:
                    case åþðæü.ìóíõöõøáîáë:
                    case åþðæü.õåöóëñæÿþáÿ:
                    case åþðæü.ãîèûÿïçõôþâ:
                    case åþðæü.çûåââåúóðÿñ:
                    case åþðæü.þøûóæðòìÿâì:
                    case åþðæü.ûéôþéæíûüïöì:
                    case åþðæü.ëùôüáæÿóíûîê:
                    case åþðæü.íõéæìùìèæìíë:
                    case åþðæü.ïõæîåâæêúöëã:
                    case åþðæü.õáçèôáîèáõòô:
                    case åþðæü.ùèîðãçñõ:
                        // The target is sent as it is; a negative int becomes its two's-complement
                        // uint, e.g. -1 becomes 0xFFFFFFFF.
                        dwData = (uint)control.çîùÿæúãõéüüòöõ;
                        break;

                    case åþðæü.ùèáèäêéó:
                        // Only the direction of change is sent: target 7 over current 3 gives 1,
                        // and target 2 under current 3 gives 0.
                        dwData = (uint)(control.çîùÿæúãõéüüòöõ > control.àãîñëöîèáå ? 1 : 0);
                        break;
                    }

                    // Each group of event kinds here is gated by a different flag on obj. A kind
                    // may take its payload from one group of the first switch and its gate from
                    // another group here.
                    switch (control.âøðùðüïä) {
                    case åþðæü.îáøêøÿêõòã:
                    case åþðæü.âõúñøëúþàêóó:
                    case åþðæü.íøçïñøéáæàç:
                    case åþðæü.éõééäåìëèêúïàíô:
                    case åþðæü.ïèöâÿüþïõðêöøëöÿú:
                    case åþðæü.øæòôëïòèöáæúÿüêú:
                    case åþðæü.öëëûìåçãðúëòêæ:
                    case åþðæü.èçøììäùêâêáüïçà:
                    case åþðæü.êèäûäóôäþôþòèû:
                    case åþðæü.éøïüóôòå:
                    case åþðæü.õáçèôáîèáõòô:
                    case åþðæü.ùèáèäêéó:
                    case åþðæü.ùèîðãçñõ:
                        // The first group is sent only while obj.äìüüüöãõéõöâåùâìèåþ is set.
                        if (obj.äìüüüöãõéõöâåùâìèåþ) {
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                control.âøðùðüïä,
                                dwData,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        break;

                    // The second group is gated by obj.íìïøöãâãàîåúàìæíùêñ.
                    case åþðæü.îüÿóóâõôááâôáçëõðñ:
                    case åþðæü.ëøãâùêðæòàôïàêíÿøø:
                    case åþðæü.ÿÿõóðñãèíêùãþòåãìä:
                    case åþðæü.ãôõòåöâúàóÿïðîåñòú:
                    case åþðæü.ãäíàéäííëèìååî:
                    case åþðæü.åìæâôâòëéñïçàñ:
                    case åþðæü.ëöÿÿáñåìäàÿùîö:
                    case åþðæü.ûúåìñôöâøâîñòø:
                    case åþðæü.îôìëÿäüäâæøäîùâ:
                    case åþðæü.ðõðìíîåèþêèëóþü:
                    case åþðæü.éòááðëñþãöùåáâû:
                    case åþðæü.éúåööüìîúõöùçàú:
                    case åþðæü.ðáàùâõèéìúíñ:
                    case åþðæü.ôâéðïïçëçõàà:
                    case åþðæü.õÿûêûîèêõäÿî:
                    case åþðæü.âîõùþñôëþéìí:
                    case åþðæü.ûâóðõíïéâãçèñ:
                    case åþðæü.ûãàëñäñãæëàöå:
                    case åþðæü.øþâþúçÿäìíüúï:
                    case åþðæü.ãåòæãäâóìõäõí:
                    case åþðæü.ñûóéóòâüàãôì:
                    case åþðæü.ñêçâîãíöãõáã:
                    case åþðæü.êðîüòòîäüíéë:
                    case åþðæü.ùîïûæâìòùúãü:
                    case åþðæü.úíúúîâùÿãæøêéè:
                    case åþðæü.íÿóàëòáàìüúøèô:
                    case åþðæü.éæììëðìûáäóæéå:
                    case åþðæü.íòÿåäûâìðãâÿðþ:
                    case åþðæü.õéæõáõùìò:
                    case åþðæü.åïáóùûëïå:
                    case åþðæü.çðùàùåëáí:
                    case åþðæü.ðþÿõûéõìú:
                        if (obj.íìïøöãâãàîåúàìæíùêñ) {
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                control.âøðùðüïä,
                                dwData,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        break;

                    // The third group is gated by obj.öæëëþóæðëíúúêëàöäû.
                    case åþðæü.åÿøàåäúôäîêàéü:
                    case åþðæü.òøüëëþêàûóøö:
                    case åþðæü.æâíæáâôñô:
                    case åþðæü.ÿûàêõéâöèåÿäàòäúÿ:
                    case åþðæü.äûþúïúãðêìïïòïüâãðçá:
                    case åþðæü.àéÿòâÿåàóúíêÿëçèÿøõõç:
                    case åþðæü.ðãëþãàðñåáþðìüäëþá:
                    case åþðæü.øîðåõææþúüèùøü:
                    case åþðæü.þáâãüçùÿüìâëïæãïûâï:
                    case åþðæü.äèüûãøøàãþóáþþêúñèêÿñçûòå:
                    case åþðæü.ûðÿðæõäîóçàôîíøââà:
                    case åþðæü.ôáâìäòïôüåþçóëìçëà:
                    case åþðæü.íçäíæõêöþéïöõôÿüðñé:
                    case åþðæü.úöîçèüôôôäêîûãïäïÿüø:
                    case åþðæü.ïïëúþëäûçøÿùîûä:
                    case åþðæü.ïôìåûðûîïéôéúéÿ:
                    case åþðæü.ïÿå:
                    case åþðæü.ääá:
                    case åþðæü.äõúåæîòÿ:
                    case åþðæü.óóõôðïåñ:
                    case åþðæü.éçðùûçìëÿòï:
                    case åþðæü.ìóíõöõøáîáë:
                    case åþðæü.õåöóëñæÿþáÿ:
                    case åþðæü.ãîèûÿïçõôþâ:
                    case åþðæü.çûåââåúóðÿñ:
                    case åþðæü.þøûóæðòìÿâì:
                    case åþðæü.ûéôþéæíûüïöì:
                    case åþðæü.ëùôüáæÿóíûîê:
                    case åþðæü.íõéæìùìèæìíë:
                    case åþðæü.ïõæîåâæêúöëã:
                    case åþðæü.óûùáðüûîìéñà:
                    case åþðæü.ìîÿòôèüøõçôæèôâú:
                    case åþðæü.ãþòîõîêáÿåðõéòñèÿ:
                    case åþðæü.ëòàñááãçäÿåüæééúøè:
                        if (obj.öæëëþóæðëíúúêëàöäû) {
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                control.âøðùðüïä,
                                dwData,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        break;

                    // Sent only when the value falls, e.g. current 4 to target 3, and always with
                    // data 0, since this kind has no case in the first switch.
                    case åþðæü.íàëçæðàëéç:
                        if (obj.äìüüüöãõéõöâåùâìèåþ && control.çîùÿæúãõéüüòöõ < control.àãîñëöîèáå) {
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                control.âøðùðüïä,
                                dwData,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        break;

                    // This mirrors the case above: data 0 is sent only when the target is above
                    // the current value.
                    case åþðæü.èòéâåûèòóó:
                        if (obj.äìüüüöãõéõöâåùâìèåþ && control.çîùÿæúãõéüüòöõ > control.àãîñëöîèáå) {
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                control.âøðùðüïä,
                                dwData,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        break;

                    // Only the lowest bit is compared, so 2 to 4 sends nothing, while 2 to 3 sends
                    // two events: this kind with data 0, then åþðæü.ôåïæàèóæ with data 0.
                    case åþðæü.ïåôùâùáÿõêôüâ:
                        if (obj.íìïøöãâãàîåúàìæíùêñ && (control.çîùÿæúãõéüüòöõ & 1) != (control.àãîñëöîèáå & 1)) {
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                control.âøðùðüïä,
                                dwData,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                            simconnect.TransmitClientEvent(obj.ëïþôï,
                                åþðæü.ôåïæàèóæ,
                                0,
                                úåíÿëø.óëõúëÿ,
                                SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        break;

                    // Kinds outside every group are sent without checking any of obj's flags.
                    default:
                        simconnect.TransmitClientEvent(obj.ëïþôï,
                            control.âøðùðüïä,
                            dwData,
                            úåíÿëø.óëõúëÿ,
                            SIMCONNECT_EVENT_FLAG.DEFAULT);
                        break;
                    }
                }
                catch (COMException ex) {
                    ôïþáùïñë.ìçöååëóðçñééèëá(ex);
                }
                catch (Exception ex) {
                    ôïþáùïñë.ôæøëèÿãòõîïç(ex.Message);
                }
            }
        }

        /// <summary>
        /// Records the value read back for a control and sends a pending wanted value once the
        /// delay has run out. If a value was seen before and the new reading differs, the deadline
        /// is pushed forward by control.úëîèâ, so a control that keeps changing keeps postponing
        /// the send. After a send, ãáãåðäçãóëü keeps the value that was sent.
        /// </summary>
        private void ìèîüñéìøáâçéø(öëçìêúçú obj, Control control, int currentValue)
        {
            // On the first reading ôáððõìéóþþ is still false, so no delay is added; the reading
            // only sets the baseline.
            if (control.ôáððõìéóþþ && currentValue != control.àãîñëöîèáå) control.õíãë = ôïþáùïñë.òïõíôïàúàòë + control.úëîèâ;
            control.àãîñëöîèáå = currentValue;
            control.ôáððõìéóþþ = true;
            // The test is strict, so a send happens only after ôïþáùïñë.òïõíôïàúàòë has passed
            // control.õíãë; åíôèïäõàæéãù then moves õíãë forward again.
            if (control.áïøäõðäçúêí && ôïþáùïñë.òïõíôïàúàòë > control.õíãë) {
                åíôèïäõàæéãù(obj, control);
                control.ãáãåðäçãóëü = control.çîùÿæúãõéüüòöõ;
            }
        }

        /// <summary>
        /// Stores a wanted value and raises áïøäõðäçúêí without sending anything; ìèîüñéìøáâçéø
        /// reads these two fields to decide when to send.
        /// </summary>
        private void âáàïÿèíõîõðùüòóãîãôñ(öëçìêúçú obj, Control control, int value)
        {
            control.çîùÿæúãõéüüòöõ = value;
            control.áïøäõðäçúêí = true;
        }

        /// <summary>
        /// Applies one received state and control snapshot to obj. Position and velocity are taken
        /// only when obj is not óíôçüãâçáìúê (or obj.äìüüüöãõéõöâåùâìèåþ is set) and, in addition,
        /// obj.òêãîþéêâ is false or time is past obj.æéìõóüãîíûõø. The five control values are
        /// recorded in every case.
        /// </summary>
        public void áåñäõáüóæáóòæá(öëçìêúçú obj, double time, ref ùòöáÿàïéøðóíùëîé state, ûãôæåûèàçòåøïíçõáôëéô controls)
        {
            if (obj != óíôçüãâçáìúê || obj.äìüüüöãõéõöâåùâìèåþ) {
                if (!obj.òêãîþéêâ || time > obj.æéìõóüãîíûõø) {
                    öóê current = obj.óûåöøûîééèæ;
                    // Before they are overwritten, the old éøîåæ, ëçúäîöë and ñòïì are kept in
                    // êþüïüêóë as x, y and z, in that pairing.
                    obj.êþüïüêóë.x = current.éøîåæ;
                    obj.êþüïüêóë.y = current.ëçúäîöë;
                    obj.êþüïüêóë.z = current.ñòïì;

                    current.úîðùæåêñ = state.úîðùæåêñ;
                    current.õøêïëñîúö = state.õøêïëñîúö;
                    current.ñåæøéïæï = state.ñåæøéïæï;
                    current.éøîåæ = state.éøîåæ;
                    current.ñòïì = state.ñòïì;
                    current.ëçúäîöë = state.ëçúäîöë;

                    òûÿ velocity = obj.áêòíñüâàêúæ;
                    velocity.x = state.ãñåûãîâìð;
                    velocity.y = state.þõôáüúþÿô;
                    velocity.z = state.äëðàëïöìð;
                    velocity.íïúíàùöé = state.ïëèäõàâäòâéàòúñå;
                    velocity.ûöüëùéôþ = state.áìèääééñáçãñìúìü;
                    velocity.óìëñüðíõ = state.êñòøùõíäúïþìãíàø;
                    velocity.úîéóãëøóþäûòî = state.úîéóãëøóþäûòî;
                    velocity.ìöøñÿêüãëôéãø = state.ìöøñÿêüãëôéãø;
                    velocity.ìüåõùîÿëõïàòï = state.ìüåõùîÿëõïàòï;
                    
                    // Called only after both the position and velocity fields have been written,
                    // with the time of this update.
                    õóæãçùõæàøîá(obj, time);
                }
            }

            // These are recorded only as wanted values; ìèîüñéìøáâçéø decides when they reach the
            // simulator.
            âáàïÿèíõîõðùüòóãîãôñ(obj, obj.óëääóð, controls.óëääóð);
            âáàïÿèíõîõðùüòóãîãôñ(obj, obj.õáîþëèÿë, controls.õáîþëèÿë);
            âáàïÿèíõîõðùüòóãîãôñ(obj, obj.àñôîèõã, controls.àñôîèõã);
            âáàïÿèíõîõðùüòóãîãôñ(obj, obj.üññþãåûûü, controls.üññþãåûûü);
            âáàïÿèíõîõðùüòóãîãôñ(obj, obj.õõôíõøîåþâ, controls.õõôíõøîåþâ);
        }

        /// <summary>
        /// Finds the entity keyed by nodeId and objectId, creates it on first sight, and applies
        /// the update. A new entity is æëùàâ when firstKind is true and èîüÿèëäúíó otherwise. If an
        /// existing entity is of the other kind, it is passed to úëðãéìøêíôðû and null is returned.
        /// For an existing entity, model must not be null because model.Equals is called on it, and
        /// the same holds for name when the model is unchanged.
        /// </summary>
        public öëçìêúçú áåñäõáüóæáóòæá(ushort nodeId, uint objectId, bool flag, bool firstKind, string name, string model, int modelType, double time, ref ùòöáÿàïéøðóíùëîé state, ûãôæåûèàçòåøïíçõáôëéô controls)
        {
            // Only the first entry matching both ids is used; together the two ids form the key.
            öëçìêúçú entity = ëüòëíþòÿþô.Find(o => o.ôþãîíåíúä == nodeId && o.ææøêí == objectId) as öëçìêúçú;
            if (entity == null)
            { // new entity
                if (firstKind)
                    entity = new æëùàâ(nodeId, objectId);
                else
                    entity = new èîüÿèëäúíó(nodeId, objectId);
                ëüòëíþòÿþô.Add(entity);
                // Expiry is set ten units past the current clock, and each later update for this
                // entity moves it forward again.
                entity.õåðïþóëæïé = ôïþáùïñë.òïõíôïàúàòë + 10.0;
                entity.þÿîç = flag;
                entity.óçìøÿìãë = name;
                // Model setup runs before the first state is applied, and that state goes to the
                // new entity itself, not through èíüÿèðìâñðìõñóìøééø.
                õóæãçùõæàøîá(entity, model, modelType);
                áåñäõáüóæáóòæá(entity, time, ref state, controls);
                return entity;
            }

            // A kind that does not match what firstKind asks for is never updated in place.
            if ((entity is æëùàâ && !firstKind) || (entity is èîüÿèëäúíó && firstKind)) {
                úëðãéìøêíôðû(entity);
                return null;
            }

            entity.õåðïþóëæïé = ôïþáùïñë.òïõíôïàúàòë + 10.0;
            // A model change skips applying state this round. When the entity is îþëùàçéíöìñèïó,
            // the model and flag are also left as they were, and only the expiry changes.
            if (!model.Equals(entity.öëÿüóòçóæê)) {
                if (îþëùàçéíöìñèïó != entity) {
                    entity.öëÿüóòçóæê = model;
                    õòáþåêÿùúéäêéìîõââæ(entity);
                    entity.þÿîç = flag;
                }
            }
            else {
                // ûôðîòâþì runs before the new name is stored, so it still sees the old name in
                // óçìøÿìãë.
                if (!name.Equals(entity.óçìøÿìãë))
                    ûôðîòâþì(entity);
                entity.óçìøÿìãë = name;

                // State is applied to whatever èíüÿèðìâñðìõñóìøééø returns for the entity, not to
                // the entity directly.
                öëçìêúçú instance = èíüÿèðìâñðìõñóìøééø(entity) as öëçìêúçú;
                áåñäõáüóæáóòæá(instance, time, ref state, controls);
            }

            return entity;
        }

        /// <summary>
        /// Records control values for an existing æëùàâ only; an unknown id pair returns null and
        /// changes nothing. groupA and groupC each select three values to record. Nothing is sent
        /// from here; sending is left to ìèîüñéìøáâçéø.
        /// </summary>
        public öëçìêúçú áåñäõáüóæáóòæá(ushort nodeId, uint objectId, ref òõûàîâõáûå data, æûôÿÿíóñêâùõëàì controls, bool groupA, bool groupB, bool groupC)
        {
            // The type test is part of the search, so an èîüÿèëäúíó with the same ids is not
            // found.
            öëçìêúçú entity = ëüòëíþòÿþô.Find(o => o.ôþãîíåíúä == nodeId && o.ææøêí == objectId && o is æëùàâ) as öëçìêúçú;
            if (entity != null) {
                // The expiry is refreshed only while êûÿéêõïí is set.
                if (entity.êûÿéêõïí) {
                    entity.õåðïþóëæïé = ôïþáùïñë.òïõíôïàúàòë + 10.0;
                }

                öëçìêúçú instance = èíüÿèðìâñðìõñóìøééø(entity) as öëçìêúçú;
                // Values are recorded only while simconnect exists and instance.îùäéöçî is set;
                // otherwise this snapshot is dropped.
                if (simconnect != null && instance.îùäéöçî) {
                    if (groupA) {
                        âáàïÿèíõîõðùüòóãîãôñ(instance, instance.çäðúñàëóéê, controls.çäðúñàëóéê);
                        âáàïÿèíõîõðùüòóãîãôñ(instance, instance.öÿøúïäæöðóäó, controls.öÿøúïäæöðóäó);
                        âáàïÿèíõîõðùüòóãîãôñ(instance, instance.úàðìäóöâòõæ, controls.úàðìäóöâòõæ);
                    }
                    if (groupC) {
                        âáàïÿèíõîõðùüòóãîãôñ(instance, instance.òàåéäøíþ, controls.òàåéäøíþ);
                        âáàïÿèíõîõðùüòóãîãôñ(instance, instance.ãëáé, controls.ãëáé);
                        âáàïÿèíõîõðùüòóãîãôñ(instance, instance.ãåîä, controls.ãåîä);
                    }
                }
            }

            return entity;
        }

        /// <summary>
        /// Writes a data block straight to the simulator object of an existing èîüÿèëäúíó, using
        /// definition ñäõðâóäæïìð.øùÿåüøõüåüãåçææö. Unlike the control path, there is no delay and
        /// no comparison with earlier values. Returns the entity found, or null.
        /// </summary>
        public öëçìêúçú áåñäõáüóæáóòæá(ushort nodeId, uint objectId, ref âìÿôðëäôîüÿãâää data)
        {
            öëçìêúçú entity = ëüòëíþòÿþô.Find(o => o.ôþãîíåíúä == nodeId && o.ææøêí == objectId && o is èîüÿèëäúíó) as öëçìêúçú;
            if (entity != null) {
                if (entity.êûÿéêõïí) {
                    entity.õåðïþóëæïé = ôïþáùïñë.òïõíôïàúàòë + 10.0;
                }

                öëçìêúçú instance = èíüÿèðìâñðìõñóìøééø(entity) as öëçìêúçú;
                if (simconnect != null && instance.îùäéöçî) {
                    try {
                        // The object id passed is instance.ëïþôï, the same id that åíôèïäõàæéãù
                        // sends events to, and failures are reported the same way as there.
                        simconnect.SetDataOnSimObject(ñäõðâóäæïìð.øùÿåüøõüåüãåçææö, instance.ëïþôï, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
                    }
                    catch (COMException ex) {
                        ôïþáùïñë.ìçöååëóðçñééèëá(ex);
                    }
                    catch (Exception ex) {
                        ôïþáùïñë.ôæøëèÿãòõîïç(ex.Message);
                    }
                }
            }

            return entity;
        }
    }
}
