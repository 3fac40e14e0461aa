/*
 * Pushes incoming state for remote objects into the simulator through SimConnect, and places the
 * user aircraft a set distance from another object. Each ñàéæüôãççìûèëå overload finds an éùáàöåÿõ
 * in aircrafts by the îòõóçëéðö and þêðíñ pair and refreshes its ááåðéîâéæõ when úäöñôãäå is set.
 * It then resolves the object to write through GetTarget and writes only when simconnect exists
 * and the target's òêùåóàì is true. Three overloads store the last block sent, plus a flag, on the
 * target so an unchanged block is not sent again. COM failures go to main.SimComException and
 * other exceptions are logged, so no overload throws from a failed write. Every overload returns
 * the object it found, or null, whether or not anything was written.
 */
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
        /// Applies the main block ùþâûþ and the secondary block öíçãêáêîê to the target in three
        /// independent groups, chosen by ãøúôóö, òææàêõúñð and úãÿ. Any combination of the three
        /// flags may be set. The target keeps both blocks as its last received state, even when no
        /// write happens.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref éòäëúðÿðïñëðâ ùþâûþ, éôåèéõõññòììáçóôÿï öíçãêáêîê, bool ãøúôóö, bool òææàêõúñð, bool úãÿ)
        {
            // A match needs both keys and the éùáàöåÿõ type, so the cast cannot fail on a matched
            // item. When nothing matches, the null check below skips all work and the method
            // returns null.
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)aircrafts.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                // For objects flagged úäöñôãäå, ááåðéîâéæõ is pushed to 10 past the current
                // main.CurrentTime value on each update.
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = main.CurrentTime + 10;
                }

                // Writes go through the result of GetTarget, while the return value is
                // the object found in the list.
                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.GetTarget(simpleObject);

                // This guards every write in the method. If simconnect is null or òêùåóàì is
                // false, only the two last-received fields at the end are updated.
                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    if (ãøúôóö)
                    {
                        #region Set Location Flight Simulator
                        // The try covers only the position block and the ëàüé write. The
                        // UpdateControl calls after the region still run if one of these writes
                        // throws.
                        try
                        {
                            // The fields are gathered into a fresh block so it can be compared
                            // with the copy sent last time and written to the simulator in one
                            // call.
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

                            // The block is written when nothing has been sent yet, because the
                            // flag is false, or when Equals finds that it differs from the stored
                            // copy. An identical block in later calls costs no SimConnect traffic.
                            if (!copiedObject.íìâêåõèþÿèàâúêùáö || !struct_data.Equals(copiedObject.ìüòçøðíæõïðâ))
                            {
                                simconnect.SetDataOnSimObject(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, struct_data);
                                // The copy and the flag are set only after SetDataOnSimObject
                                // returns. If the call throws, both keep their old values and the
                                // next call tries the write again.
                                copiedObject.ìüòçøðíæõïðâ = struct_data;
                                copiedObject.íìâêåõèþÿèàâúêùáö = true;
                            }

                            // ëàüé is compared with the target's ÿòòãåôôÿîô and not with a stored
                            // last-sent value. Nothing here updates ÿòòãåôôÿîô, so the write
                            // repeats on every call for as long as the two values differ.
                            if (ùþâûþ.ëàüé != copiedObject.ÿòòãåôôÿîô.ëàüé)
                            {
                                // ëàüé goes out under its own definition id, õâìóðöðåáüðíà, as a
                                // separate one-field block and not as part of the main block.
                                õüôãïáíæòñôä data_can = new õüôãïáíæòñôä();
                                data_can.ëàüé = ùþâûþ.ëàüé;
                                simconnect.SetDataOnSimObject(üâðòáäÿóøðï.õâìóðöðåáüðíà, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data_can);
                            }

                        }
                        catch (COMException ex)
                        {
                            main.SimComException(ex);
                        }
                        catch (Exception e)
                        {
                            main.LogLine(e.Message);
                        }
                        #endregion

                        #region Flight Simulator Other Parameters
                        // Each call passes the target, the target's current field for that control
                        // and the new value; the first and the last seven before the region ends
                        // take their value from öíçãêáêîê, the rest from ùþâûþ.
                        UpdateControl(copiedObject, copiedObject.îóùðòöï, öíçãêáêîê.îóùðòöï);
                        UpdateControl(copiedObject, copiedObject.üìæÿìäü, ùþâûþ.üìæÿìäü);
                        // This pairs õçæøòþúûþá with ùþâûþ.ëþÿäçïðüíèø. The same source value is
                        // passed again for ëþÿäçïðüíèø a few lines below.
                        UpdateControl(copiedObject, copiedObject.õçæøòþúûþá, ùþâûþ.ëþÿäçïðüíèø);
                        UpdateControl(copiedObject, copiedObject.õþäïí, ùþâûþ.õþäïí);
                        UpdateControl(copiedObject, copiedObject.ãáèáàãúèøçÿû, ùþâûþ.ãáèáàãúèøçÿû);
                        UpdateControl(copiedObject, copiedObject.øùôÿèàòö, ùþâûþ.øùôÿèàòö);
                        UpdateControl(copiedObject, copiedObject.óðâõñþäï, ùþâûþ.óðâõñþäï);
                        UpdateControl(copiedObject, copiedObject.åöãæþïíé, ùþâûþ.åöãæþïíé);
                        UpdateControl(copiedObject, copiedObject.ñãéôæóèð, ùþâûþ.ñãéôæóèð);
                        UpdateControl(copiedObject, copiedObject.ëþÿäçïðüíèø, ùþâûþ.ëþÿäçïðüíèø);
                        UpdateControl(copiedObject, copiedObject.òçáñâûþóñïé, ùþâûþ.òçáñâûþóñïé);
                        UpdateControl(copiedObject, copiedObject.ñûéúàõëãäãó, ùþâûþ.ñûéúàõëãäãó);
                        UpdateControl(copiedObject, copiedObject.úðïëàæêîþåú, ùþâûþ.úðïëàæêîþåú);
                        UpdateControl(copiedObject, copiedObject.àæèðäúúðêâþîí, ùþâûþ.àæèðäúúðêâþîí);
                        UpdateControl(copiedObject, copiedObject.çàüþäùöãñþíìö, ùþâûþ.çàüþäùöãñþíìö);
                        UpdateControl(copiedObject, copiedObject.æâäèåèòôêèôòá, ùþâûþ.æâäèåèòôêèôòá);
                        UpdateControl(copiedObject, copiedObject.åééñöäÿãöÿüíó, ùþâûþ.åééñöäÿãöÿüíó);
                        UpdateControl(copiedObject, copiedObject.þèñáõóóáì, ùþâûþ.þèñáõóóáì);
                        UpdateControl(copiedObject, copiedObject.ôëêüîüûòä, ùþâûþ.ôëêüîüûòä);
                        UpdateControl(copiedObject, copiedObject.öðòìôþáäù, ùþâûþ.öðòìôþáäù);
                        UpdateControl(copiedObject, copiedObject.üõõéæñþêÿ, ùþâûþ.üõõéæñþêÿ);
                        // From here to the end of the region, every value comes from the secondary
                        // block öíçãêáêîê.
                        UpdateControl(copiedObject, copiedObject.àøõáúâöóó, öíçãêáêîê.àøõáúâöóó);
                        UpdateControl(copiedObject, copiedObject.íöìôäåçëâ, öíçãêáêîê.íöìôäåçëâ);
                        UpdateControl(copiedObject, copiedObject.ñøåõÿæêüð, öíçãêáêîê.ñøåõÿæêüð);
                        UpdateControl(copiedObject, copiedObject.êáôêíâìëî, öíçãêáêîê.êáôêíâìëî);
                        UpdateControl(copiedObject, copiedObject.ôðèäüâþï, öíçãêáêîê.ôðèäüâþï);
                        UpdateControl(copiedObject, copiedObject.òéïøçæôö, öíçãêáêîê.òéïøçæôö);
                        UpdateControl(copiedObject, copiedObject.ëãèæðöõñ, öíçãêáêîê.ëãèæðöõñ);
                        UpdateControl(copiedObject, copiedObject.ûôùðìíòë, öíçãêáêîê.ûôùðìíòë);
                        UpdateControl(copiedObject, copiedObject.âòãäíþåñêæ, öíçãêáêîê.âòãäíþåñêæ);
                        UpdateControl(copiedObject, copiedObject.êúòñîèÿïêÿ, öíçãêáêîê.êúòñîèÿïêÿ);
                        UpdateControl(copiedObject, copiedObject.ùúàéíüþåúà, öíçãêáêîê.ùúàéíüþåúà);
                        UpdateControl(copiedObject, copiedObject.îìòêãþöüðà, öíçãêáêîê.îìòêãþöüðà);
                        UpdateControl(copiedObject, copiedObject.ïöåöû, öíçãêáêîê.ïöåöû);
                        UpdateControl(copiedObject, copiedObject.úôæóè, öíçãêáêîê.úôæóè);
                        UpdateControl(copiedObject, copiedObject.æñàëô, öíçãêáêîê.æñàëô);
                        UpdateControl(copiedObject, copiedObject.åáþàï, öíçãêáêîê.åáþàï);
                        #endregion
                    }

                    // This group does not depend on ãøúôóö, so it can run with or without the
                    // position write.
                    if (òææàêõúñð)
                    {
                        UpdateControl(copiedObject, copiedObject.èêüô, ùþâûþ.èêüô);
                        // One source value, ùþâûþ.ÿøòëâ, drives both this control and the next
                        // one.
                        UpdateControl(copiedObject, copiedObject.èÿøûàöÿèì, ùþâûþ.ÿøòëâ);
                        UpdateControl(copiedObject, copiedObject.äîðúúÿñæí, ùþâûþ.ÿøòëâ);
                        // ôáüôèñ is read as a bit set, and ten controls each get one bit, masks 1
                        // through 0x200. The bit is masked in place and not shifted, so a set bit
                        // arrives as its mask value. For example, ôáüôèñ = 6 passes 0 here, 2 for
                        // mask 2 and 4 for mask 4. Bits above 0x200 are ignored.
                        UpdateControl(copiedObject, copiedObject.ôïëîäóæøô, ùþâûþ.ôáüôèñ & 1);
                        UpdateControl(copiedObject, copiedObject.ÿâæúøìûöëàãä, ùþâûþ.ôáüôèñ & 2);
                        UpdateControl(copiedObject, copiedObject.àìëùÿîñðâîçâà, ùþâûþ.ôáüôèñ & 4);
                        UpdateControl(copiedObject, copiedObject.çóðáêôêíåñ, ùþâûþ.ôáüôèñ & 8);
                        UpdateControl(copiedObject, copiedObject.ãôçíüêåâôþéé, ùþâûþ.ôáüôèñ & 0x10);
                        UpdateControl(copiedObject, copiedObject.ÿëëãçàîüõîã, ùþâûþ.ôáüôèñ & 0x20);
                        UpdateControl(copiedObject, copiedObject.ðâàìæõûìñéðíæüëëð, ùþâûþ.ôáüôèñ & 0x40);
                        UpdateControl(copiedObject, copiedObject.øíåàâïöæêõ, ùþâûþ.ôáüôèñ & 0x80);
                        UpdateControl(copiedObject, copiedObject.öåùñðçÿïíð, ùþâûþ.ôáüôèñ & 0x100);
                        UpdateControl(copiedObject, copiedObject.éþþûÿåîûõûø, ùþâûþ.ôáüôèñ & 0x200);
                        UpdateControl(copiedObject, copiedObject.åööâòþ, ùþâûþ.åööâòþ);
                        UpdateControl(copiedObject, copiedObject.óêéùä, ùþâûþ.óêéùä);
                    }

                    // This third group is independent of the other two flags.
                    if (úãÿ)
                    {
                        UpdateControl(copiedObject, copiedObject.ðäþüðé, ùþâûþ.ðäþüðé);
                        UpdateControl(copiedObject, copiedObject.þãáàûéùë, ùþâûþ.þãáàûéùë);
                        UpdateControl(copiedObject, copiedObject.õêò, ùþâûþ.õêò);
                        UpdateControl(copiedObject, copiedObject.åòì, ùþâûþ.åòì);
                        UpdateControl(copiedObject, copiedObject.æúóù, ùþâûþ.æúóù);
                        UpdateControl(copiedObject, copiedObject.ìâíæ, ùþâûþ.ìâíæ);
                        UpdateControl(copiedObject, copiedObject.òáïòíãøïðá, ùþâûþ.òáïòíãøïðá);
                        UpdateControl(copiedObject, copiedObject.ëêñäâõäòìá, ùþâûþ.ëêñäâõäòìá);
                        UpdateControl(copiedObject, copiedObject.þàãðëëèåëö, ùþâûþ.þàãðëëèåëö);
                        UpdateControl(copiedObject, copiedObject.åéüâóéùéõõ, ùþâûþ.åéüâóéùéõõ);
                        UpdateControl(copiedObject, copiedObject.õñùàúïöòóø, ùþâûþ.õñùàúïöòóø);
                        UpdateControl(copiedObject, copiedObject.ðàóüäëàøèâ, ùþâûþ.ðàóüäëàøèâ);
                        UpdateControl(copiedObject, copiedObject.üïæææíõõàðâ, ùþâûþ.üïæææíõõàðâ);
                        UpdateControl(copiedObject, copiedObject.ìüîðüâøâñûä, ùþâûþ.ìüîðüâøâñûä);
                        UpdateControl(copiedObject, copiedObject.úïïëèïàíÿëò, ùþâûþ.úïïëèïàíÿëò);
                        UpdateControl(copiedObject, copiedObject.ðíùàèþôóæûà, ùþâûþ.ðíùàèþôóæûà);
                        UpdateControl(copiedObject, copiedObject.õøìôöôëñó, ùþâûþ.õøìôöôëñó);
                        UpdateControl(copiedObject, copiedObject.åáøôøãøëìóéõñôç, ùþâûþ.åáøôøãøëìóéõñôç);
                        UpdateControl(copiedObject, copiedObject.áçïâúêéçüáûøîí, ùþâûþ.áçïâúêéçüáûøîí);
                        UpdateControl(copiedObject, copiedObject.åèíûêúúüôüèùèòöõ, ùþâûþ.åèíûêúúüôüèùèòöõ);
                        UpdateControl(copiedObject, copiedObject.ùóââîôâùáôÿéüïñ, ùþâûþ.ùóââîôâùáôÿéüïñ);
                        UpdateControl(copiedObject, copiedObject.êàáôñàãóëíçþåïõ, ùþâûþ.êàáôñàãóëíçþåïõ);
                        UpdateControl(copiedObject, copiedObject.èóàêâÿíàîàñùëüúí, ùþâûþ.èóàêâÿíàîàñùëüúí);
                        UpdateControl(copiedObject, copiedObject.áúüôëñííõÿùèòìñ, ùþâûþ.áúüôëñííõÿùèòìñ);
                        UpdateControl(copiedObject, copiedObject.ëíøæãÿêóóåêøçÿîâ, ùþâûþ.ëíøæãÿêóóåêøçÿîâ);
                        UpdateControl(copiedObject, copiedObject.ñùàèéãÿôïíáþêäêâ, ùþâûþ.ñùàèéãÿôïíáþêäêâ);
                        UpdateControl(copiedObject, copiedObject.æõìóõûçêêüêüéìóéøó, ùþâûþ.æõìóõûçêêüêüéìóéøó);
                        UpdateControl(copiedObject, copiedObject.ïäïûñòéîìöñ, ùþâûþ.ïäïûñòéîìöñ);
                        UpdateControl(copiedObject, copiedObject.öàâúïÿãçö, ùþâûþ.öàâúïÿãçö);
                        // The float is scaled by 16 and cast to int, which truncates toward zero.
                        // For example, 2.7 gives 43.2 and then 43, and -0.1 gives -1.6 and then
                        // -1.
                        UpdateControl(copiedObject, copiedObject.âîòããèèåèúõø, (int)(ùþâûþ.ðõçäêëïðú * 16.0F));
                    }
                }

                // These two assignments run whenever the object was found, even when no group flag
                // was set or the simulator writes were skipped. The target therefore always holds
                // the latest incoming blocks.
                copiedObject.îëèéôâÿçúøô = ùþâûþ;
                copiedObject.èèêÿèùøêáíçöãóì = öíçãêáêîê;
            }

            return simpleObject;
        }

        /// <summary>
        /// Writes a caller-supplied block under the given definition id. Unlike the other
        /// overloads, it also requires D3DLink.IsNA4() and does no change check, so it writes on
        /// every call.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref ïäêóáõàåìêùáâêå òáæâéø, üâðòáäÿóøðï ëäñêóäãåòâçñ)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)aircrafts.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            // && evaluates D3DLink.IsNA4 first. When it returns false, the found object is still
            // returned, but ááåðéîâéæõ is not refreshed, unlike in the other overloads.
            if (D3DLink.IsNA4() && simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = main.CurrentTime + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.GetTarget(simpleObject);

                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    try
                    {
                        // The caller picks the definition id, so the same block type can be
                        // written under different definitions. The block is passed by ref but is
                        // not changed here.
                        simconnect.SetDataOnSimObject(ëäñêóäãåòâçñ, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, òáæâéø);
                    }
                    catch (COMException ex)
                    {
                        main.SimComException(ex);
                    }
                    catch (Exception e)
                    {
                        main.LogLine(e.Message);
                    }
                }
            }

            return simpleObject;
        }

        /// <summary>
        /// Writes the block þùüî under óñíïïñàãùüåèï when ãøúôóö is set. As in the main overload,
        /// the block is skipped when it equals the stored localFuel and the flag shows an earlier
        /// successful write.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref åüøíçëêùñáîê þùüî, bool ãøúôóö)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)aircrafts.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = main.CurrentTime + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.GetTarget(simpleObject);

                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    if (ãøúôóö)
                    {
                        // The flag is false until the first write succeeds, so the first block is
                        // always sent, even if it equals the default value of localFuel.
                        if (!copiedObject.ìðâûÿÿæðåüöáéÿ || !þùüî.Equals(copiedObject.localFuel))
                        {
                            try
                            {
                                simconnect.SetDataOnSimObject(üâðòáäÿóøðï.óñíïïñàãùüåèï, copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, þùüî);
                                // The copy and the flag are stored only after a successful write,
                                // so a failed write is retried on the next call.
                                copiedObject.localFuel = þùüî;
                                copiedObject.ìðâûÿÿæðåüöáéÿ = true;
                            }
                            catch (COMException ex)
                            {
                                main.SimComException(ex);
                            }
                            catch (Exception e)
                            {
                                main.LogLine(e.Message);
                            }
                        }
                    }
                }
            }

            return simpleObject;
        }

        /// <summary>
        /// Sends up to twenty entries from payload, one SimConnect call per entry, each under its
        /// own definition id. The whole set is skipped when it matches the stored localPayload.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, ref ïïèåÿõèäâñôêâíö payload, bool ãøúôóö)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)aircrafts.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = main.CurrentTime + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.GetTarget(simpleObject);

                // ìüöúâ must be between 1 and 20. A count of 0, or one above 20, skips every
                // write, which also keeps the loop index inside the twenty switch cases.
                if (simconnect != null && copiedObject.òêùåóàì && payload.ìüöúâ > 0 && payload.ìüöúâ <= 20)
                {
                    if (ãøúôóö)
                    {
                        if (!copiedObject.öâéàîøóâåðÿóìéõóä || !payload.Equals(copiedObject.localPayload))
                        {
                            // One block is reused for all entries. Each pass overwrites þùüþåú and
                            // sends it before the next entry is loaded.
                            åëúÿÿáüåíþìçüîø data = new åëúÿÿáüåíþìçüîø();

                            try
                            {
                                // Only the first ìüöúâ entries are sent. For example, ìüöúâ = 3
                                // sends the values from cases 0, 1 and 2 under ids 20, 21 and 22.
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

                                    // The id is computed as 20 + i, which gives 20 through 39 for
                                    // i from 0 to 19. The cast converts the integer to the enum
                                    // without checking that it names a member, so these ids must
                                    // be laid out as consecutive values in üâðòáäÿóøðï.
                                    simconnect.SetDataOnSimObject((üâðòáäÿóøðï)(20 + i), copiedObject.þÿôôø, SIMCONNECT_DATA_SET_FLAG.DEFAULT, data);
                                }

                                // If one write in the loop throws, the earlier entries have
                                // already been sent, but the stored copy and the flag stay
                                // unchanged. The full set is then sent again on the next call.
                                copiedObject.localPayload = payload;
                                copiedObject.öâéàîøóâåðÿóìéõóä = true;
                            }
                            catch (COMException ex)
                            {
                                main.SimComException(ex);
                            }
                            catch (Exception e)
                            {
                                main.LogLine(e.Message);
                            }
                        }
                    }
                }
            }

            return simpleObject;
        }

        /// <summary>
        /// Sends client event éüðãåãé with data áõêä to the target when ãøúôóö is set. There is no
        /// change check, so the event fires on every call that passes the guards.
        /// </summary>
        public éùáàöåÿõ ñàéæüôãççìûèëå(ushort îòõóçëéðö, uint þêðíñ, uint éüðãåãé, uint áõêä, bool ãøúôóö)
        {
            éùáàöåÿõ simpleObject = (éùáàöåÿõ)aircrafts.Find(o => { return o.îòõóçëéðö == îòõóçëéðö && o.þêðíñ == þêðíñ && o is éùáàöåÿõ; });

            if (simpleObject != null)
            {
                if (simpleObject.úäöñôãäå)
                {
                    simpleObject.ááåðéîâéæõ = main.CurrentTime + 10;
                }

                éùáàöåÿõ copiedObject = (éùáàöåÿõ)this.GetTarget(simpleObject);

                if (simconnect != null && copiedObject.òêùåóàì)
                {
                    if (ãøúôóö)
                    {
                        try
                        {
                            // The raw event number is cast to àçïìû without checking it. The event
                            // goes out under group óêíóïæ.àñùüÿå with default flags.
                            simconnect.TransmitClientEvent(copiedObject.þÿôôø, (àçïìû)éüðãåãé, áõêä, óêíóïæ.àñùüÿå, SIMCONNECT_EVENT_FLAG.DEFAULT);
                        }
                        catch (COMException ex)
                        {
                            main.SimComException(ex);
                        }
                        catch (Exception e)
                        {
                            main.LogLine(e.Message);
                        }
                    }
                }                
            }

            return simpleObject;
        }

        /// <summary>
        /// Puts the user aircraft a set distance from object_copy, along the line of that object's
        /// ëðççøøã, and copies its other motion fields.
        /// </summary>
        public void õìéüáÿãæøÿÿûÿì(éùáàöåÿõ object_copy)
        {
            // A null object_copy yields null data, so the check below skips all work.
            èåì data = object_copy != null ? object_copy.ïõèëõøáà : null;
            // Work happens only when a user aircraft exists, the object has position data and its
            // owner is not zero.
            if (this.userAircraft != null && data != null && object_copy.owner != 0)
            {
                // Each of the two distances is measured over one step of ðõä.Epsilon in a
                // single coordinate, the first in âééÿûñüïû and the second in òôñïïûíã. Dividing
                // by them gives coordinate units per unit of distance at this spot, so the offset
                // comes out in distance and not in raw coordinate degrees. A zero distance would
                // make the division give infinity or NaN.
                double firstStepDistance = D3DLink.GGD(data.âééÿûñüïû, data.òôñïïûíã, data.âééÿûñüïû + ðõä.Epsilon, data.òôñïïûíã);
                double secondStepDistance = D3DLink.GGD(data.âééÿûñüïû, data.òôñïïûíã, data.âééÿûñüïû, data.òôñïïûíã + ðõä.Epsilon);
                // The FollowDistance setting defaults to 80. It is in the same distance unit that
                // D3DLink.GGD returns, and it is applied along both coordinates despite its
                // variable name.
                double lngDelta = Settings.ReadInt32("FollowDistance", 80);

                èåì object_tosend = new èåì();
                // Math.Sin and Math.Cos take radians, so ëðççøøã is used as an angle in radians.
                // When ëðççøøã is 0, Sin gives 0 and âééÿûñüïû stays put, while òôñïïûíã drops by
                // 80 / secondStepDistance * Epsilon. At π/2 the whole offset moves to âééÿûñüïû.
                object_tosend.âééÿûñüïû = data.âééÿûñüïû - lngDelta * Math.Sin(data.ëðççøøã) / firstStepDistance * ðõä.Epsilon;
                // The shift converts the distance into coordinate units. For example, if one
                // Epsilon step measures 0.5 distance units and the distance is 80, the coordinate
                // moves by 80 / 0.5 = 160 steps of Epsilon.
                object_tosend.òôñïïûíã = data.òôñïïûíã - lngDelta * Math.Cos(data.ëðççøøã) / secondStepDistance * ðõä.Epsilon;
                // The remaining fields are copied unchanged from the followed object, so only the
                // position is offset.
                object_tosend.ôãëóíøúì = data.ôãëóíøúì;
                object_tosend.ãèùåñ = data.ãèùåñ;
                object_tosend.ëðççøøã = data.ëðççøøã;
                object_tosend.ùùåú = data.ùùåú;
                // The third argument is taken from object_copy and not from the user aircraft.
                this.UpdateObject(this.userAircraft, object_tosend, object_copy.ñùïòæèåçéáü);
            }
        }
    }
}
