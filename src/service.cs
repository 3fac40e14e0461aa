using System;
using System.Windows.Forms;
using System.Net.Sockets;
using Microsoft.FlightSimulator.SimConnect;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;

namespace JoinFS
{
    public partial class ðõä
    {
        /// <summary>
        /// Applies one update for the object matching îòõóçëéðö and þêðíñ. The three flags
        /// separately enable the position and other-parameters group, the ÿøòëâ and ôáüôèñ group,
        /// and the third group. Returns the matched object, or null when there is no match.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref éòäëúðÿðïñëðâ ùþâûþ, éôåèéõõññòììáçóôÿï öíçãêáêîê, bool ãøúôóö, bool òææàêõúñð, bool úãÿ)
        {
            // Matching needs both keys and the éùáàöåÿõ type. If several objects match, the first
            // one in the list wins.
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)îéøøìõîäðé.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                // For objects flagged úäöñôãäå, ááåðéîâéæõ is pushed to 10 past the current
                // òæõéáíûä.úèóûõîáçúéê value on each update.
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = òæõéáíûä.úèóûõîáçúéê + 10;
                }

                // Writes go through the result of âþîâúéôùæëíìüõåóáæè, while the return value is
                // the object found in the list.
                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.âþîâúéôùæëíìüõåóáæè(simpleObject);

                // Nothing is written without a live SimConnect session or when òêùåóàì is false.
                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    if (ãøúôóö)
                    {
                        #region Set Location Flight Simulator
                        try
                        {
                            ïäêóáõàåìêùáâêå struct_data = new ïäêóáõàåìêùáâêå();
                            struct_data.åéíëùæêáöååà = ùþâûþ.åéíëùæêáöååà;
                            struct_data.óôâìîíæíçáùþ = ùþâûþ.óôâìîíæíçáùþ;
                            struct_data.òûãîâëúéãóòã = ùþâûþ.òûãîâëúéãóòã;
                            struct_data.õíåïòðôâþäáë = ùþâûþ.õíåïòðôâþäáë;
                            struct_data.ôèáùèõñäçòóãù = ùþâûþ.ôèáùèõñäçòóãù;
                            struct_data.òäèúÿëüéæéøâê = ùþâûþ.òäèúÿëüéæéøâê;
                            struct_data.éòûàöúüóíþòàþ = ùþâûþ.éòûàöúüóíþòàþ;
                            struct_data.éòõõåòäüøõêêÿ = ùþâûþ.éòõõåòäüøõêêÿ;
                            struct_data.ûîâõòâëÿëá = ùþâûþ.ûîâõòâëÿëá;
                            struct_data.íüõùçûâûðà = ùþâûþ.íüõùçûâûðà;
                            struct_data.öììóïìùìáñ = ùþâûþ.öììóïìùìáñ;
                            struct_data.àêðõêêþæâà = ùþâûþ.àêðõêêþæâà;
                            struct_data.âïãàúíæàüæä = ùþâûþ.âïãàúíæàüæä;
                            struct_data.úðöìñæðûúüø = ùþâûþ.úðöìñæðûúüø;
                            struct_data.üèêëøÿõäëêè = ùþâûþ.üèêëøÿõäëêè;
                            struct_data.úëõúâÿÿàâãî = ùþâûþ.úëõúâÿÿàâãî;
                            struct_data.íúòá = ùþâûþ.íúòá;
                            struct_data.ìçèò = ùþâûþ.ìçèò;
                            struct_data.ûîôæ = ùþâûþ.ûîôæ;
                            struct_data.æãüü = ùþâûþ.æãüü;

                            // The position block is written only on the first send or when the
                            // data differs from the last value written. Repeated identical updates
                            // therefore cause no SimConnect traffic.
                            if (!copiedObject.íìâêåõèþÿèàâúêùáö || !struct_data.Equals(copiedObject.ìüòçøðíæõïðâ))
                            {
                                simconnect.SetDataOnSimObject(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, struct_data);
                                // The cached copy and its flag are updated only after
                                // SetDataOnSimObject returns. If it throws, the next call retries
                                // the write.
                                copiedObject.ìüòçøðíæõïðâ = struct_data;
                                copiedObject.íìâêåõèþÿèàâúêùáö = true;
                            }

                            // This field goes in its own smaller definition and is compared
                            // against ÿòòãåôôÿîô, not against the cache above. It is sent whenever
                            // it differs, whether or not the position block changed.
                            if (ùþâûþ.ëàüé != copiedObject.ÿòòãåôôÿîô.ëàüé)
                            {
                                õüôãïáíæòñôä data_can = new õüôãïáíæòñôä();
                                data_can.ëàüé = ùþâûþ.ëàüé;
                                simconnect.SetDataOnSimObject(üâðòáäÿóøðï.õâìóðöðåáüðíà, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data_can);
                            }

                        }
                        catch (COMException ex)
                        {
                            // COM failures and other failures are routed to different handlers,
                            // and neither is rethrown. A failed write only skips the rest of that
                            // try block.
                            òæõéáíûä.çïàçëæèôññâàøáå(ex);
                        }
                        catch (Exception e)
                        {
                            òæõéáíûä.êøáöåÿóóåôõã(e.Message);
                        }
                        #endregion

                        #region Flight Simulator Other Parameters
                        // Each helper call passes both the object's stored value and the incoming
                        // value, so the helper can decide whether a write is needed. Some values
                        // come from öíçãêáêîê instead of ùþâûþ.
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.îóùðòöï, öíçãêáêîê.îóùðòöï);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.üìæÿìäü, ùþâûþ.üìæÿìäü);
                        // õçæøòþúûþá is fed from ëþÿäçïðüíèø, the same source used for ëþÿäçïðüíèø
                        // below.
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.õçæøòþúûþá, ùþâûþ.ëþÿäçïðüíèø);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.õþäïí, ùþâûþ.õþäïí);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ãáèáàãúèøçÿû, ùþâûþ.ãáèáàãúèøçÿû);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.øùôÿèàòö, ùþâûþ.øùôÿèàòö);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.óðâõñþäï, ùþâûþ.óðâõñþäï);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åöãæþïíé, ùþâûþ.åöãæþïíé);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ñãéôæóèð, ùþâûþ.ñãéôæóèð);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ëþÿäçïðüíèø, ùþâûþ.ëþÿäçïðüíèø);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.òçáñâûþóñïé, ùþâûþ.òçáñâûþóñïé);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ñûéúàõëãäãó, ùþâûþ.ñûéúàõëãäãó);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.úðïëàæêîþåú, ùþâûþ.úðïëàæêîþåú);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.àæèðäúúðêâþîí, ùþâûþ.àæèðäúúðêâþîí);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.çàüþäùöãñþíìö, ùþâûþ.çàüþäùöãñþíìö);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.æâäèåèòôêèôòá, ùþâûþ.æâäèåèòôêèôòá);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åééñöäÿãöÿüíó, ùþâûþ.åééñöäÿãöÿüíó);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.þèñáõóóáì, ùþâûþ.þèñáõóóáì);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ôëêüîüûòä, ùþâûþ.ôëêüîüûòä);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.öðòìôþáäù, ùþâûþ.öðòìôþáäù);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.üõõéæñþêÿ, ùþâûþ.üõõéæñþêÿ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.àøõáúâöóó, öíçãêáêîê.àøõáúâöóó);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.íöìôäåçëâ, öíçãêáêîê.íöìôäåçëâ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ñøåõÿæêüð, öíçãêáêîê.ñøåõÿæêüð);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.êáôêíâìëî, öíçãêáêîê.êáôêíâìëî);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ôðèäüâþï, öíçãêáêîê.ôðèäüâþï);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.òéïøçæôö, öíçãêáêîê.òéïøçæôö);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ëãèæðöõñ, öíçãêáêîê.ëãèæðöõñ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ûôùðìíòë, öíçãêáêîê.ûôùðìíòë);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.âòãäíþåñêæ, öíçãêáêîê.âòãäíþåñêæ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.êúòñîèÿïêÿ, öíçãêáêîê.êúòñîèÿïêÿ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ùúàéíüþåúà, öíçãêáêîê.ùúàéíüþåúà);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.îìòêãþöüðà, öíçãêáêîê.îìòêãþöüðà);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ïöåöû, öíçãêáêîê.ïöåöû);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.úôæóè, öíçãêáêîê.úôæóè);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.æñàëô, öíçãêáêîê.æñàëô);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åáþàï, öíçãêáêîê.åáþàï);
                        #endregion
                    }

                    if (òææàêõúñð)
                    {
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.èêüô, ùþâûþ.èêüô);
                        // Both fields are driven from the single value ÿøòëâ.
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.èÿøûàöÿèì, ùþâûþ.ÿøòëâ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.äîðúúÿñæí, ùþâûþ.ÿøòëâ);
                        // ôáüôèñ is a bit field, with each bit from 0x1 to 0x200 driving a
                        // separate field. The value passed is the masked bit, for example 0x40 or
                        // 0, not 1 or 0.
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ôïëîäóæøô, ùþâûþ.ôáüôèñ & 1);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ÿâæúøìûöëàãä, ùþâûþ.ôáüôèñ & 2);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.àìëùÿîñðâîçâà, ùþâûþ.ôáüôèñ & 4);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.çóðáêôêíåñ, ùþâûþ.ôáüôèñ & 8);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ãôçíüêåâôþéé, ùþâûþ.ôáüôèñ & 0x10);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ÿëëãçàîüõîã, ùþâûþ.ôáüôèñ & 0x20);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ðâàìæõûìñéðíæüëëð, ùþâûþ.ôáüôèñ & 0x40);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.øíåàâïöæêõ, ùþâûþ.ôáüôèñ & 0x80);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.öåùñðçÿïíð, ùþâûþ.ôáüôèñ & 0x100);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.éþþûÿåîûõûø, ùþâûþ.ôáüôèñ & 0x200);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åööâòþ, ùþâûþ.åööâòþ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.óêéùä, ùþâûþ.óêéùä);
                    }

                    if (úãÿ)
                    {
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ðäþüðé, ùþâûþ.ðäþüðé);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.þãáàûéùë, ùþâûþ.þãáàûéùë);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.õêò, ùþâûþ.õêò);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åòì, ùþâûþ.åòì);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.æúóù, ùþâûþ.æúóù);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ìâíæ, ùþâûþ.ìâíæ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.òáïòíãøïðá, ùþâûþ.òáïòíãøïðá);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ëêñäâõäòìá, ùþâûþ.ëêñäâõäòìá);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.þàãðëëèåëö, ùþâûþ.þàãðëëèåëö);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åéüâóéùéõõ, ùþâûþ.åéüâóéùéõõ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.õñùàúïöòóø, ùþâûþ.õñùàúïöòóø);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ðàóüäëàøèâ, ùþâûþ.ðàóüäëàøèâ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.üïæææíõõàðâ, ùþâûþ.üïæææíõõàðâ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ìüîðüâøâñûä, ùþâûþ.ìüîðüâøâñûä);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.úïïëèïàíÿëò, ùþâûþ.úïïëèïàíÿëò);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ðíùàèþôóæûà, ùþâûþ.ðíùàèþôóæûà);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.õøìôöôëñó, ùþâûþ.õøìôöôëñó);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åáøôøãøëìóéõñôç, ùþâûþ.åáøôøãøëìóéõñôç);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.áçïâúêéçüáûøîí, ùþâûþ.áçïâúêéçüáûøîí);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.åèíûêúúüôüèùèòöõ, ùþâûþ.åèíûêúúüôüèùèòöõ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ùóââîôâùáôÿéüïñ, ùþâûþ.ùóââîôâùáôÿéüïñ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.êàáôñàãóëíçþåïõ, ùþâûþ.êàáôñàãóëíçþåïõ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.èóàêâÿíàîàñùëüúí, ùþâûþ.èóàêâÿíàîàñùëüúí);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.áúüôëñííõÿùèòìñ, ùþâûþ.áúüôëñííõÿùèòìñ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ëíøæãÿêóóåêøçÿîâ, ùþâûþ.ëíøæãÿêóóåêøçÿîâ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ñùàèéãÿôïíáþêäêâ, ùþâûþ.ñùàèéãÿôïíáþêäêâ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.æõìóõûçêêüêüéìóéøó, ùþâûþ.æõìóõûçêêüêüéìóéøó);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.ïäïûñòéîìöñ, ùþâûþ.ïäïûñòéîìöñ);
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.öàâúïÿãçö, ùþâûþ.öàâúïÿãçö);
                        // The float is scaled by 16 and truncated to int. For example, 2.5 becomes
                        // 40 and 2.56 becomes 40.
                        ïìîðïåüÿõòùîûèôÿøøàû(copiedObject, copiedObject.âîòããèèåèúõø, (int)(ùþâûþ.ðõçäêëïðú * 16.0F));
                    }
                }

                // The last received data is stored even when simconnect is null or no write
                // happened. This keeps the copy current for later comparisons.
                copiedObject.îëèéôâÿçúøô = ùþâûþ;
                copiedObject.èèêÿèùøêáíçöãóì = öíçãêáêîê;
            }

            return simpleObject;
        }

        /// <summary>
        /// Writes a caller-supplied block under the given definition id. Unlike the other
        /// overloads, it also requires üìöóæêüà.æö() and does no change check, so it writes on
        /// every call.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref ïäêóáõàåìêùáâêå òáæâéø, üâðòáäÿóøðï ëäñêóäãåòâçñ)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)îéøøìõîäðé.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (üìöóæêüà.æö() && simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = òæõéáíûä.úèóûõîáçúéê + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.âþîâúéôùæëíìüõåóáæè(simpleObject);

                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    try
                    {
                        simconnect.SetDataOnSimObject(ëäñêóäãåòâçñ, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, òáæâéø);
                    }
                    catch (COMException ex)
                    {
                        òæõéáíûä.çïàçëæèôññâàøáå(ex);
                    }
                    catch (Exception e)
                    {
                        òæõéáíûä.êøáöåÿóóåôõã(e.Message);
                    }
                }
            }

            return simpleObject;
        }

        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref åüøíçëêùñáîê þùüî, bool ãøúôóö)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)îéøøìõîäðé.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = òæõéáíûä.úèóûõîáçúéê + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.âþîâúéôùæëíìüõåóáæè(simpleObject);

                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    if (ãøúôóö)
                    {
                        // Fuel is written only on the first call or when it changed. The cache is
                        // set only after a successful write.
                        if (!copiedObject.ìðâûÿÿæðåüöáéÿ || !þùüî.Equals(copiedObject.localFuel))
                        {
                            try
                            {
                                simconnect.SetDataOnSimObject(üâðòáäÿóøðï.óñíïïñàãùüåèï, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, þùüî);
                                copiedObject.localFuel = þùüî;
                                copiedObject.ìðâûÿÿæðåüöáéÿ = true;
                            }
                            catch (COMException ex)
                            {
                                òæõéáíûä.çïàçëæèôññâàøáå(ex);
                            }
                            catch (Exception e)
                            {
                                òæõéáíûä.êøáöåÿóóåôõã(e.Message);
                            }
                        }
                    }
                }
            }

            return simpleObject;
        }

        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref ïïèåÿõèäâñôêâíö payload, bool ãøúôóö)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)îéøøìõîäðé.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = òæõéáíûä.úèóûõîáçúéê + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.âþîâúéôùæëíìüõåóáæè(simpleObject);

                // Station counts outside 1 to 20 skip the whole write, because only 20 fields and
                // definition ids 20 to 39 exist.
                if (simconnect != null && copiedObject.òêùåóàì && payload.ìüöúâ > 0 && payload.ìüöúâ <= 20)
                {
                    if (ãøúôóö)
                    {
                        if (!copiedObject.öâéàîøóâåðÿóìéõóä || !payload.Equals(copiedObject.localPayload))
                        {
                            åëúÿÿáüåíþìçüîø data = new åëúÿÿáüåíþìçüîø();

                            try
                            {
                                // Each station is sent separately under definition id 20 + i,
                                // reusing one struct. Station i always maps to id 20 + i, so those
                                // ids must be laid out consecutively.
                                for (int i = 0; i < payload.ìüöúâ; i++)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            data.þùüþåú = payload.òúñàçóúá;
                                            break;

                                        case 1:
                                            data.þùüþåú = payload.çëèìõÿëÿ;
                                            break;

                                        case 2:
                                            data.þùüþåú = payload.øëõòëêíé;
                                            break;

                                        case 3:
                                            data.þùüþåú = payload.ûÿøãîíþí;
                                            break;

                                        case 4:
                                            data.þùüþåú = payload.øèôìëøêã;
                                            break;

                                        case 5:
                                            data.þùüþåú = payload.øñàëìþóî;
                                            break;

                                        case 6:
                                            data.þùüþåú = payload.éøêóèôïö;
                                            break;

                                        case 7:
                                            data.þùüþåú = payload.øãâêáôüü;
                                            break;

                                        case 8:
                                            data.þùüþåú = payload.åçðøæöëå;
                                            break;

                                        case 9:
                                            data.þùüþåú = payload.ùùâêúþáãí;
                                            break;

                                        case 10:
                                            data.þùüþåú = payload.êøüçòûòóê;
                                            break;

                                        case 11:
                                            data.þùüþåú = payload.ðâøÿÿòàòì;
                                            break;

                                        case 12:
                                            data.þùüþåú = payload.úûïâçáÿüþ;
                                            break;

                                        case 13:
                                            data.þùüþåú = payload.àâáóåìáàá;
                                            break;

                                        case 14:
                                            data.þùüþåú = payload.êÿîäæúìñæ;
                                            break;

                                        case 15:
                                            data.þùüþåú = payload.àèøåûêöëâ;
                                            break;

                                        case 16:
                                            data.þùüþåú = payload.úÿàñêäìåé;
                                            break;

                                        case 17:
                                            data.þùüþåú = payload.ñùüüááåìç;
                                            break;

                                        case 18:
                                            data.þùüþåú = payload.óòôçûîèÿö;
                                            break;

                                        case 19:
                                            data.þùüþåú = payload.ùñóóçåàøâ;
                                            break;
                                    }

                                    simconnect.SetDataOnSimObject((üâðòáäÿóøðï)(20 + i), copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
                                }

                                // The cache is updated only if all stations were written. If a
                                // write throws partway through, stations already written stay
                                // written, and the whole set is resent on the next call.
                                copiedObject.localPayload = payload;
                                copiedObject.öâéàîøóâåðÿóìéõóä = true;
                            }
                            catch (COMException ex)
                            {
                                òæõéáíûä.çïàçëæèôññâàøáå(ex);
                            }
                            catch (Exception e)
                            {
                                òæõéáíûä.êøáöåÿóóåôõã(e.Message);
                            }
                        }
                    }
                }
            }

            return simpleObject;
        }

        /// <summary>
        /// Forwards an event with id éüðãåãé and data áõêä to the object, cast to the local event
        /// enum with no range check. Nothing is cached, so every call transmits.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, uint éüðãåãé, uint áõêä, bool ãøúôóö)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)îéøøìõîäðé.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = òæõéáíûä.úèóûõîáçúéê + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.âþîâúéôùæëíìüõåóáæè(simpleObject);

                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    if (ãøúôóö)
                    {
                        try
                        {
                            simconnect.TransmitClientEvent(copiedObject.þÿôôø, (àçïìû)éüðãåãé, áõêä, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        catch (COMException ex)
                        {
                            òæõéáíûä.çïàçëæèôññâàøáå(ex);
                        }
                        catch (Exception e)
                        {
                            òæõéáíûä.êøáöåÿóóåôõã(e.Message);
                        }
                    }
                }                
            }

            return simpleObject;
        }

        /// <summary>
        /// Places the followed object a configured distance behind object_copy, using its current
        /// position and heading.
        /// </summary>
        public void õìéüáÿãæøÿÿûÿì(éùáàöåÿõ object_copy)
        {
            èåì data = object_copy != null ? object_copy.ïõèëõøáà : null;
            // Nothing is sent unless there is a followed target and the copy has data and an owner
            // other than 0. object_copy is checked for null on the line above, so the owner check
            // never dereferences null.
            if (this.ÿéêôéêòîúüõä != null && data != null && object_copy.owner != 0)
            {
                // Each of the two distances is measured over one step of ðõä.àüñþãâÿâæéãããòüè in a
                // single coordinate, the first in âééÿûñüïû and the second in òôñïïûíã. Dividing
                // by them gives coordinate units per unit of distance at this spot, so the offset
                // comes out in distance and not in raw coordinate degrees. A zero distance would
                // make the division give infinity or NaN.
                double firstStepDistance = üìöóæêüà.GGD(data.âééÿûñüïû, data.òôñïïûíã, data.âééÿûñüïû + ðõä.àüñþãâÿâæéãããòüè, data.òôñïïûíã);
                double secondStepDistance = üìöóæêüà.GGD(data.âééÿûñüïû, data.òôñïïûíã, data.âééÿûñüïû, data.òôñïïûíã + ðõä.àüñþãâÿâæéãããòüè);
                // FollowDistance defaults to 80 when it is not configured. It is in the same units
                // that GGD returns.
                double lngDelta = åáþäôåèà.ReadInt32("FollowDistance", 80);

                èåì object_tosend = new èåì();
                // The point is moved back along heading ëðççøøã, with sine scaling the âééÿûñüïû
                // axis and cosine scaling the òôñïïûíã axis. For example, with a heading of 0 only
                // òôñïïûíã changes, by the full FollowDistance converted through
                // secondStepDistance.
                object_tosend.âééÿûñüïû = data.âééÿûñüïû - lngDelta * Math.Sin(data.ëðççøøã) / firstStepDistance * ðõä.àüñþãâÿâæéãããòüè;
                object_tosend.òôñïïûíã = data.òôñïïûíã - lngDelta * Math.Cos(data.ëðççøøã) / secondStepDistance * ðõä.àüñþãâÿâæéãããòüè;
                object_tosend.ôãëóíøúì = data.ôãëóíøúì;
                object_tosend.ãèùåñ = data.ãèùåñ;
                object_tosend.ëðççøøã = data.ëðççøøã;
                object_tosend.ùùåú = data.ùùåú;
                // Only position, the listed attitude fields and heading are copied, and the
                // heading is kept unchanged. The object therefore keeps the followed aircraft's
                // orientation while sitting behind it.
                this.àîôãòöóòøàñå(this.ÿéêôéêòîúüõä, object_tosend, object_copy.ñùïòæèåçéáü);
            }
        }
    }
}
