/*
 * Keeps simulator aircraft objects in step with incoming position, state and control values, and
 * decides which objects qualify for broadcast. The title/model overload of UpdateAircraft finds or
 * creates an aircraft in the shared aircrafts list by user id and object id. It then hands
 * position and controls to the per-aircraft overload, which writes location and state, calls
 * UpdateObject and passes five controls to UpdateControl. UpdateControl turns each control value
 * into event data and sends it through simconnect, chiefly when the value differs from the last
 * one stored on the control. The other two overloads push extra control groups or a whole data
 * block to an existing aircraft's target object.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
    public partial class ðõä
    {
        /// <summary>
        /// Matches the model name by prefix, ignoring case: "vrs_F18" or "VACMI-x" give true. Null,
        /// or a name too short for the prefix being compared (for example "VAC"), falls through to
        /// false without throwing.
        /// </summary>
        public static bool IsTacpackModel (String model) {
            if(model != null) { 
                if(model.Length >= 4 && model.Substring(0, 4).Equals("VRS_", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
                else if(model.Length >= 5 && model.Substring(0, 5).Equals("VACMI", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether an object qualifies for broadcast. It must not have owner æãùúÿæë and
        /// must be below 150000 after conversion. It must also pass one of three tests: its own
        /// åíîûîëâþú flag, a requested-callsign match in the log, or the BroadcastTacpack setting
        /// equal to 1 together with a matching model prefix.
        /// </summary>
        public bool IsBroadcast(ãúä obj)
        {
            // Multiplies by 3.28084, the metres-to-feet factor, so 10000 becomes 32808.4, which is
            // under the 150000 limit. A null ïõèëõøáà counts as altitude 0, which always passes
            // the altitude test.
            double altitude = obj.ïõèëõøáà != null ? obj.ïõèëõøáà.ôãëóíøúì * 3.28084f : 0;
            // The whole test, including the log lookup and the settings read, runs under a lock on
            // main. The BroadcastTacpack setting is read again on every call, so a change takes
            // effect at the next check.
            lock (main)
            {
                return
                    (obj.owner != ãúä.Owner.æãùúÿæë && altitude < 150000 && (obj.åíîûîëâþú || main.log.ContainsRequestedCallsign(obj.ìèÿþàñëòìü) || (Settings.ReadInt32("BroadcastTacpack", 0) == 1 && IsTacpackModel(obj.ìèÿþàñëòìü)))
                    );
            }
        }

        /// <summary>
        /// Seeds a control's stored value and marks it as set, without sending anything. This lets
        /// the first UpdateControl call send only if the value has actually changed. It does
        /// nothing when the aircraft's òêùåóàì flag is false.
        /// </summary>
        private void InitControl(éùáàöåÿõ aircraft, Control control, int value)
        {
            if (aircraft.òêùåóàì)
            {
                control.ÿòòãåôôÿîô = value;
                control.æéëâüâããþò = true;
            }
        }

        /// <summary>
        /// Sends a control's new value to the simulator as a client event on the aircraft's object
        /// id. It does nothing unless simconnect exists and the aircraft's òêùåóàì flag is set.
        /// </summary>
        private void UpdateControl(éùáàöåÿõ aircraft, Control control, int value)
        {
            if (simconnect != null)
            {
                if (aircraft.òêùåóàì)
                {
                    // Sends when a value has been stored and the new one differs from it. It also
                    // sends when nothing has been stored yet and the control's åëþÿîòàâ flag is
                    // false. A repeated identical value is ignored.
                    if ((control.æéëâüâããþò && value != control.ÿòòãåôôÿîô) || (!control.æéëâüâããþò && !control.åëþÿîòàâ))
                    {
                        // Event kinds missing from the first switch keep data 0. The second switch
                        // can still send them, for example through its default case.
                        UInt32 data = 0;
                        switch (control.ãóõëëüøà)
                        {
                            case àçïìû.ðëëÿäàêøâç:
                            case àçïìû.ààÿðéöøéúàôõ:
                            case àçïìû.õëéáõâëñäÿé:
                                // These event kinds carry the negated value as an unsigned 32-bit
                                // pattern: 5 becomes 0xFFFFFFFB and -5 becomes 5.
                                data = unchecked((UInt32)(-value));
                                break;

                            case àçïìû.óøúäéþäþøåúààðú:
                            case àçïìû.çøïéïòóÿèüêäéèììé:
                            case àçïìû.ÿîáóèèåúðéêþøæìí:
                            case àçïìû.öçöøþðüçúãåæíì:
                            case àçïìû.áåòëöãèñÿúáøùúç:
                            case àçïìû.éêþêúêìôó:
                            case àçïìû.ûþøñþíéà:
                            case àçïìû.ÿþæþìáãúê:
                            case àçïìû.øèäíæâêôãùîïæï:
                            case àçïìû.ðþòïùñòûçóïáóô:
                            case àçïìû.ñáðíààããìøþüãø:
                            case àçïìû.äìòÿþðãèõþööãö:
                            case àçïìû.ëæìíúþóìùæàûè:
                            case àçïìû.íèåíìææäóëåçÿ:
                            case àçïìû.áèúâæøøîéèëûó:
                            case àçïìû.öÿìêîâõûêúíúö:
                            case àçïìû.õõàøêùïïÿàóí:
                            case àçïìû.ëáòâòúéàóõþå:
                            case àçïìû.àìíéðïìâéðäø:
                            case àçïìû.àìúêåþûìçãüâ:
                            case àçïìû.ðíçúùêáðôÿðãëî:
                            case àçïìû.üþéøçàäèøçüåàù:
                            case àçïìû.çæñúëüçþãøçõçï:
                            case àçïìû.éîðëêùèÿàéìÿæç:
                            case àçïìû.äõüãçåéãü:
                            case àçïìû.ôìëáíéûðê:
                            case àçïìû.ëðçãäþûíå:
                            case àçïìû.ãèññÿõóúú:
                            case àçïìû.ïáäéàéíûêåää:
                            case àçïìû.ëæò:
                            case àçïìû.çûð:
                            case àçïìû.ìñåæíùâá:
                            case àçïìû.ðèõòùèúð:
                            case àçïìû.ùéîþúêîèêþÿ:
                            case àçïìû.þìéöïéòçûãð:
                            case àçïìû.àééæîçèúìôè:
                            case àçïìû.àåéâàëïãæëé:
                            case àçïìû.öäöÿôøÿêðíë:
                            case àçïìû.âúâôóðøåãáô:
                            case àçïìû.óçöôÿþôçòòôí:
                            case àçïìû.ðåäþéêôôåöùú:
                            case àçïìû.ñøôôòîäçåûûã:
                            case àçïìû.ùùúðäõõæòéîé:
                            case àçïìû.èíóùõðÿàðøöö:
                            case àçïìû.ñüðûáüúø:
                            case àçïìû.ûùòìâäçíîøçòåö:
                            case àçïìû.åíåæóèðáûéóâÿüï:
                            case àçïìû.ÿèùùâàåëúøèåäâù:
                            case àçïìû.ðçøòíþâäëûóæöñï:
                            case àçïìû.óûùîêøæþñáìþ:
                            {
                                data = unchecked((UInt32)(value));
                                break;
                            }
                            case àçïìû.êôðñãâûû:
                                data = unchecked((UInt32)(value > control.ÿòòãåôôÿîô ? 1 : 0));
                                break;
                        }
                        try
                        {
                            // Picks which aircraft flag allows each event kind to be sent. Kinds
                            // listed in no case go out unconditionally through the default case.
                            switch (control.ãóõëëüøà)
                            {
                                case àçïìû.ðëëÿäàêøâç:
                                case àçïìû.ààÿðéöøéúàôõ:
                                case àçïìû.õëéáõâëñäÿé:
                                case àçïìû.óøúäéþäþøåúààðú:
                                case àçïìû.çøïéïòóÿèüêäéèììé:
                                case àçïìû.ÿîáóèèåúðéêþøæìí:
                                case àçïìû.öçöøþðüçúãåæíì:
                                case àçïìû.áåòëöãèñÿúáøùúç:
                                case àçïìû.äåøüèñìáôçãùññíðùå:
                                case àçïìû.ôÿüüàïæûúîàëûðòôâé:
                                case àçïìû.çòãñèûåâïñíñïðôççæ:
                                case àçïìû.îõòúâúíìæíèòêòþûôô:
                                case àçïìû.ðôñêÿèêþóîäâûû:
                                case àçïìû.øèäíæâêôãùîïæï:
                                case àçïìû.ðþòïùñòûçóïáóô:
                                case àçïìû.ñáðíààããìøþüãø:
                                case àçïìû.äìòÿþðãèõþööãö:
                                case àçïìû.ûåöîëääèîõôñéûû:
                                case àçïìû.äôëÿæüêäüöäüîðè:
                                case àçïìû.çîâãæàúüüûÿìõüá:
                                case àçïìû.éêøìáïüãìðëòéèù:
                                case àçïìû.ååîñôïêíüäûë:
                                case àçïìû.øöêéëëáéòëùë:
                                case àçïìû.ìëõïùíéùôëùñ:
                                case àçïìû.èúöäøúèçôùüõ:
                                case àçïìû.ëæìíúþóìùæàûè:
                                case àçïìû.íèåíìææäóëåçÿ:
                                case àçïìû.áèúâæøøîéèëûó:
                                case àçïìû.öÿìêîâõûêúíúö:
                                case àçïìû.õõàøêùïïÿàóí:
                                case àçïìû.ëáòâòúéàóõþå:
                                case àçïìû.àìíéðïìâéðäø:
                                case àçïìû.àìúêåþûìçãüâ:
                                case àçïìû.ðíçúùêáðôÿðãëî:
                                case àçïìû.üþéøçàäèøçüåàù:
                                case àçïìû.çæñúëüçþãøçõçï:
                                case àçïìû.éîðëêùèÿàéìÿæç:
                                case àçïìû.äõüãçåéãü:
                                case àçïìû.ôìëáíéûðê:
                                case àçïìû.ëðçãäþûíå:
                                case àçïìû.ãèññÿõóúú:
                                    // This group is sent only when the aircraft's
                                    // éáòììôîéóôÿàíåóüìüþ flag is set. Otherwise the value is
                                    // still recorded below, so it is not resent later unless it
                                    // changes again.
                                    if (aircraft.éáòììôîéóôÿàíåóüìüþ)
                                    {
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    }
                                    break;

                                case àçïìû.ûþøñþíéà:
                                case àçïìû.åêêêíøæôùÿìóåïÿøï:
                                case àçïìû.ëûôêðèøääþäíôíàäèïêþ:
                                case àçïìû.ôäôèÿâòñêãëøðæôèöåéþö:
                                case àçïìû.ïæÿðèúùâøôèçåñâäçã:
                                case àçïìû.êîàñááðõìñàúþð:
                                case àçïìû.çòôôúðöèáâèôíáòëïüë:
                                case àçïìû.ûëüêæôçüåìëááááøüêëÿôùùéó:
                                case àçïìû.ðàêñçãâòèæçóêíòòñÿ:
                                case àçïìû.óéèïìõðöÿáðñôñäõûû:
                                case àçïìû.õâìîãìúïàÿèàèåíèàáâ:
                                case àçïìû.éäÿøîÿüõöúðîâðêáòåâæ:
                                case àçïìû.óîûñúøëÿæöéà:
                                case àçïìû.èíóùõðÿàðøöö:
                                case àçïìû.êôðñãâûû:
                                case àçïìû.ñüðûáüúø:
                                    // Same gating as the groups around it, but controlled by the
                                    // äìéëëîôåþàõôõäöþçàíçìÿ flag.
                                    if (aircraft.äìéëëîôåþàõôõäöþçàíçìÿ)
                                    {
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    }
                                    break;

                                case àçïìû.ùùöôíùîôâüèäëò:
                                case àçïìû.éêþêúêìôó:
                                case àçïìû.ÿþæþìáãúê:
                                case àçïìû.ïáäéàéíûêåää:
                                case àçïìû.ëæò:
                                case àçïìû.çûð:
                                case àçïìû.ìñåæíùâá:
                                case àçïìû.ðèõòùèúð:
                                case àçïìû.ùéîþúêîèêþÿ:
                                case àçïìû.þìéöïéòçûãð:
                                case àçïìû.àééæîçèúìôè:
                                case àçïìû.àåéâàëïãæëé:
                                case àçïìû.öäöÿôøÿêðíë:
                                case àçïìû.âúâôóðøåãáô:
                                case àçïìû.óçöôÿþôçòòôí:
                                case àçïìû.ðåäþéêôôåöùú:
                                case àçïìû.ñøôôòîäçåûûã:
                                case àçïìû.ùùúðäõõæòéîé:
                                case àçïìû.úòçïïáõûèäëâäüîñ:
                                case àçïìû.íäþäçææþîóêóëüüçõ:
                                case àçïìû.ûùòìâäçíîøçòåö:
                                case àçïìû.üôåõëüòõõïãáçÿóÿüû:
                                case àçïìû.åíåæóèðáûéóâÿüï:
                                case àçïìû.ÿèùùâàåëúøèåäâù:
                                case àçïìû.óûàîùóìÿøïöøâåâëöë:
                                case àçïìû.ðçøòíþâäëûóæöñï:
                                case àçïìû.òæèùûçèéâóïþçãüüïï:
                                case àçïìû.ñüèâùøêþöæóóïåâæçù:
                                case àçïìû.áûáçõòøúûçÿñîùþöæëûþ:
                                case àçïìû.àðñõùòçúäñùÿø:
                                case àçïìû.óïñïìþóïîà:
                                case àçïìû.óûùîêøæþñáìþ:
                                {
                                    // Gated by the øêïàìæèìüãïðòîüð flag.
                                    if (aircraft.øêïàìæèìüãïðòîüð)
                                    {
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    }
                                    break;
                                }
                                case àçïìû.íùøðñúæêôå:
                                    // Sent only on a decrease: a stored 5 and a new value of 3
                                    // sends, while 7 does not. Either way, 3 or 7 becomes the new
                                    // stored value.
                                    if (aircraft.äìéëëîôåþàõôõäöþçàíçìÿ && value < control.ÿòòãåôôÿîô)
                                    {
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    }
                                    break;

                                case àçïìû.íæãæìâûíóã:
                                    // The mirror case, sent only when the value increases over the
                                    // stored one.
                                    if (aircraft.äìéëëîôåþàõôõäöþçàíçìÿ && value > control.ÿòòãåôôÿîô)
                                    {
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    }
                                    break;

                                case àçïìû.æïüþùöîâçøóÿí:
                                    // Compares only the lowest bits. A change from 2 to 4 is
                                    // ignored, while 2 to 3 sends the event and then a second
                                    // ðúèïäâãé event with data 0, in that order.
                                    if (aircraft.éáòììôîéóôÿàíåóüìüþ && (value & 1) != (control.ÿòòãåôôÿîô & 1))
                                    {
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                        simconnect.TransmitClientEvent(aircraft.þÿôôø, àçïìû.ðúèïäâãé, 0, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    }
                                    break;

                                default:
                                    simconnect.TransmitClientEvent(aircraft.þÿôôø, control.ãóõëëüøà, data, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                                    break;
                            }
                        }
                        catch (COMException exception)
                        {
                            // COM failures from SimConnect go to main's handler, and any other
                            // exception is only logged. Neither stops the bookkeeping below.
                            main.SimComException(exception);
                        }
                        catch (Exception exception)
                        {
                            main.LogLine(exception.Message);
                        }
                        // The control records the value whether the event was sent, held back by a
                        // flag or failed. The next call therefore compares against this value.
                        control.ÿòòãåôôÿîô = value;
                        control.æéëâüâããþò = true;
                        control.îëèéôâÿçúøô = value;
                        control.üãâüïïãóõÿå = true;
                    }
                }
            }
        }

        /// <summary>
        /// Applies a position and five controls to one aircraft. The user's own aircraft takes a
        /// position only when its éáòììôîéóôÿàíåóüìüþ flag is set, while every other aircraft
        /// always qualifies.
        /// </summary>
        public void UpdateAircraft(éùáàöåÿõ aircraft, double time, ref ñêúîèùüçòîêèçûüï position, þôôæîéàîÿìøÿùêóùùåôîã controls)
        {
            if (aircraft != userAircraft || aircraft.éáòììôîéóôÿàíåóüìüþ)
            {
                // Unless the èñìãôòñà flag is set, the position is applied every time. When it is
                // set, only a time later than ðáçéõøúöñÿöû is accepted, so older or equal times
                // are dropped.
                if (!aircraft.èñìãôòñà || time > aircraft.ðáçéõøúöñÿöû)
                {
                    èåì location = aircraft.èëóóûéîïþúå;
                    // The current coordinates are copied into ùñîñÿøëâ before the location is
                    // overwritten. Moving this after the writes would store the new position
                    // instead of the previous one.
                    aircraft.ùñîñÿøëâ.x = location.ãèùåñ;
                    aircraft.ùñîñÿøëâ.y = location.ëðççøøã;
                    aircraft.ùñîñÿøëâ.z = location.ùùåú;
                    location.òôñïïûíã = position.òôñïïûíã;
                    location.âééÿûñüïû = position.âééÿûñüïû;
                    location.ôãëóíøúì = position.ôãëóíøúì;
                    location.ãèùåñ = position.ãèùåñ;
                    location.ùùåú = position.ùùåú;
                    location.ëðççøøã = position.ëðççøøã;
                    // Copies the velocity-like x/y/z set and the remaining position fields into
                    // the aircraft's state, which UpdateObject then uses with the given time.
                    ìâü state = aircraft.ñùïòæèåçéáü;
                    state.x = position.ôíìôöçìôê;
                    state.y = position.áôçùæþãôã;
                    state.z = position.æðþâäâìäô;
                    state.øâúõçíïå = position.æþöäùêÿûãõôåòøúü;
                    state.ðõïëíöèò = position.èàÿõèéåêûùôæèìåñ;
                    state.çüùðüñëî = position.îéúùæøóâêôéêüìëñ;
                    state.äôàìùñöÿñõàõâ = position.äôàìùñöÿñõàõâ;
                    state.öíøöíþùõôäñéÿ = position.öíøöíþùõôäñéÿ;
                    state.øêäðõèÿääåêàè = position.øêäðõèÿääåêàè;
                    UpdateObject(aircraft, time);
                }
            }

            // Controls are passed on even when the position was rejected above; UpdateControl
            // applies its own change checks.
            UpdateControl(aircraft, aircraft.ãîäñöï, controls.ãîäñöï);
            UpdateControl(aircraft, aircraft.ìãÿëÿòùñ, controls.ìãÿëÿòùñ);
            UpdateControl(aircraft, aircraft.ìùïåàøê, controls.ìùïåàøê);
            UpdateControl(aircraft, aircraft.æáæñíèðíí, controls.æáæñíèðíí);
            UpdateControl(aircraft, aircraft.äöâúñøúñïè, controls.äöâúñøúñïè);
        }

        /// <summary>
        /// Entry point for a full report of an aircraft. It returns the listed aircraft, or null
        /// when an existing entry of the wrong kind was deleted.
        /// </summary>
        public éùáàöåÿõ UpdateAircraft(ushort userId, UInt32 objectId, bool flag, bool requested, String title, String model, int modelType, double time, ref ñêúîèùüçòîêèçûüï position, þôôæîéàîÿìøÿùêóùùåôîã controls)
        {
            éùáàöåÿõ aircraft = aircrafts.Find(o => (o.îòõóçëéðö == userId && o.þêðíñ == objectId)) as éùáàöåÿõ;
            if (aircraft == null)
            {
                // The requested flag picks the concrete kind. Later overloads search for ôèëüÿ or
                // ñãàèäàðñãà by type, so this choice decides which of them can reach the aircraft.
                if (requested)
                {
                    aircraft = new ôèëüÿ(userId, objectId);
                }
                else
                {
                    aircraft = new ñãàèäàðñãà(userId, objectId);
                }
                aircrafts.Add(aircraft);
                // Sets a deadline 10 units past main's current time. Every later report for this
                // aircraft pushes it forward again.
                aircraft.ááåðéîâéæõ = main.CurrentTime + 10;
                aircraft.ùâöþ = flag;
                aircraft.ñûþäàñðò = title;
                UpdateObject(aircraft, model, modelType);                
                // A new aircraft is updated directly, not through GetTarget as the
                // existing-aircraft path below is.
                this.UpdateAircraft(aircraft, time, ref position, controls);
                main.LogLine("Listing aircraft " + aircraft.ñûþäàñðò + " : User=" + userId + ", Model=" + aircraft.ìèÿþàñëòìü);
                return aircraft;
            }
            else if ((aircraft is ôèëüÿ && !requested) || (aircraft is ñãàèäàðñãà && requested))
            {
                // The kind no longer matches the requested flag, so the entry is deleted and null
                // returned. The next report with the same ids finds nothing and creates the
                // matching kind.
                DeleteObject(aircraft);
                return null;
            }
            else
            {
                aircraft.ááåðéîâéæõ = main.CurrentTime + 10;
                if (!model.Equals(aircraft.ìèÿþàñëòìü))
                {
                    // A model change removes the object and takes no position this call. For the
                    // protected object the new model is ignored entirely, and nothing else is
                    // updated this call.
                    if (protectedObject != aircraft)
                    {
                        aircraft.ìèÿþàñëòìü = model;
                        RemoveObject(aircraft);
                        aircraft.ùâöþ = flag;
                    }
                }
                else
                {
                    if (!title.Equals(aircraft.ñûþäàñðò))
                    {
                        // Runs only when the title differs, before the new title is stored, so
                        // øìèëæòåô still sees the old one.
                        øìèëæòåô(aircraft);
                    }
                    aircraft.ñûþäàñðò = title;
                    // Position and controls go to whatever GetTarget returns for this aircraft,
                    // which may differ from the listed one.
                    éùáàöåÿõ target = GetTarget(aircraft) as éùáàöåÿõ;
                    UpdateAircraft(target, time, ref position, controls);
                }
            }
            return aircraft;
        }
    
        /// <summary>
        /// Applies up to two optional control groups, three controls each, to the target of a ôèëüÿ
        /// aircraft. It returns null when no such aircraft is listed.
        /// </summary>
        public éùáàöåÿõ UpdateAircraft(ushort userId, UInt32 objectId, ref çþàùþðÿíþë data, çúâÿúãåéáãñâëìú controlData, bool firstGroup, bool secondGroup, bool thirdGroup)
        {
            éùáàöåÿõ aircraft = aircrafts.Find(o => (o.îòõóçëéðö == userId && o.þêðíñ == objectId && o is ôèëüÿ)) as éùáàöåÿõ;
            if (aircraft != null)
            {
                // The deadline is extended only when the aircraft's úäöñôãäå flag is set.
                // Otherwise these reports do not keep it alive.
                if (aircraft.úäöñôãäå)
                {
                    aircraft.ááåðéîâéæõ = main.CurrentTime + 10;
                }
                éùáàöåÿõ target = GetTarget(aircraft) as éùáàöåÿõ;
                // The connection and target flag are checked once here, and UpdateControl repeats
                // both checks for every control.
                if (simconnect != null && target.òêùåóàì)
                {
                    if (firstGroup)
                    {
                        UpdateControl(target, target.áúôÿëöùêëò, controlData.áúôÿëöùêëò);
                        UpdateControl(target, target.ñàüöçòäêûêþø, controlData.ñàüöçòäêûêþø);
                        UpdateControl(target, target.ôöîòôðãñöûö, controlData.ôöîòôðãñöûö);
                    }
                    if (secondGroup)
                    {
                        UpdateControl(target, target.áïþàôóðÿ, controlData.áïþàôóðÿ);
                        UpdateControl(target, target.þüéï, controlData.þüéï);
                        UpdateControl(target, target.ôçëå, controlData.ôçëå);
                    }
                }
            }
            return aircraft;
        }

        /// <summary>
        /// Writes a whole data block onto the target of a ñãàèäàðñãà aircraft, with the same
        /// deadline rule as the control overload.
        /// </summary>
        public éùáàöåÿõ UpdateAircraft(ushort userId, UInt32 objectId, ref õîóøûçáçùëàêãíâ data)
        {
            éùáàöåÿõ aircraft = aircrafts.Find(o => (o.îòõóçëéðö == userId && o.þêðíñ == objectId && o is ñãàèäàðñãà)) as éùáàöåÿõ;
            if (aircraft != null)
            {
                if (aircraft.úäöñôãäå)
                {
                    aircraft.ááåðéîâéæõ = main.CurrentTime + 10;
                }
                éùáàöåÿõ target = GetTarget(aircraft) as éùáàöåÿõ;
                if (simconnect != null && target.òêùåóàì)
                {
                    try
                    {
                        // Sends the struct through the üÿçôæèñîùêúäçæîâ data definition. The
                        // struct's layout must match the fields registered for that definition,
                        // because SimConnect reads it in that order.
                        simconnect.SetDataOnSimObject(üâðòáäÿóøðï.üÿçôæèñîùêúäçæîâ, target.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
                    }
                    catch (COMException exception)
                    {
                        main.SimComException(exception);
                    }
                    catch (Exception exception)
                    {
                        main.LogLine(exception.Message);
                    }
                }
            }
            return aircraft;
        }
    }
}
