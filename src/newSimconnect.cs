/*
 * Connects simulator data callbacks to the shared object list úëóòîúöðñê and to outgoing network
 * messages. Incoming aircraft state is matched to an object by ID and may be forwarded to the
 * network or to éûèôõðûþ.âéðÿøíïü; its values are then fed into one of four groups of per-request
 * slots. InitLocalPlayer hands the user aircraft üôåøäæêéÿñùõ over to another player and saves its
 * position, state, fuel and payload into fields. DoneWithLocalPlayer writes those saved values
 * back, so it only has an effect after a successful InitLocalPlayer. The remaining methods route
 * sim events and captions, and issue per-object data requests through üòüíúñáçéç.
 */
using System;
using System.Collections.Generic;

namespace JoinFS
{
	public partial class çëð
	{
		#region Aircraft state updates

        /// <summary>
        /// Applies received aircraft state data to the matching aircraft
        /// </summary>
        /// <param name="objectID">Object ID</param>
        /// <param name="requestID">Request ID</param>
        /// <param name="aircraftState">Aircraft State</param>
		private void UpdateAircraftState(uint objectID, int requestID, ref çëð.åùîéùûæöûïáöùíóçä aircraftState)
		{
			// Takes the first object whose íçþúë equals objectID. The `as` cast yields null when
			// there is no match or the match is not a çëð.æøóíçõóû, and in that case the method
			// does nothing.
			çëð.æøóíçõóû found = úëóòîúöðñê.Find(delegate(çëð.ñìþ o){ return o.íçþúë == objectID; }) as çëð.æøóíçõóû;
			if(found!=null){
				// Forwarding runs only while óðòûêëîìö.ñÿõñîçáûæ is set. Any exception from
				// writing or sending is caught and logged, so the slot updates below still run.
				if(éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.ñÿõñîçáûæ){
					try{
						// An owner-0 object is written as the handed-over player èõæüäïûáùûãñîñå,
						// with uint.MaxValue and 0 in place of its own values. If no player is
						// handed over, the owner-0 object falls through to the else branch
						// instead.
						if(found.owner==0 && èõæüäïûáùûãñîñå!=null){
							// InitLocalPlayer sets ûéîõñþëêöóöôÿêòäøõú on the user aircraft, and
							// that flag suppresses this forwarding.
							if(!found.ûéîõñþëêöóöôÿêòäøõú){
								éûèôõðûþ.ëéóîáìæ.ëìõèâöðéíêéóûúúëÿëþíÿþêööéåãã(uint.MaxValue, èõæüäïûáùûãñîñå, 0, requestID, ref aircraftState);
								// Send takes the handed-over player's õùéïãúééã, not the found
								// object's. This branch does not call äóúàïùíëû, unlike the branch
								// below.
								éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.Send(èõæüäïûáùûãñîñå.õùéïãúééã);
							}
						} else {
							// Every other case is written only if àÿëãéóçúøñê accepts the object.
							// It is then followed by äóúàïùíëû rather than Send.
							if(àÿëãéóçúøñê(found)){
								éûèôõðûþ.ëéóîáìæ.ëìõèâöðéíêéóûúúëÿëþíÿþêööéåãã(found.íçþúë, found, éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.ùêäéñÿãèøóìð(), requestID, ref aircraftState);
								éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.äóúàïùíëû();
							}
						}
					} catch(Exception ex){
						éûèôõðûþ.óôîúæÿãîþæñú("Failed to write aircraft state message: " + ex.Message);
					}
				}
				
				// This check is independent of network forwarding and runs even when that is
				// switched off or has thrown.
				if(éûèôõðûþ.âéðÿøíïü.ûèõöíïàúø && found.öÿùùâô){
					éûèôõðûþ.âéðÿøíïü.øåîþúõ(found.ûöíñùûúàüâð, requestID, ref aircraftState);
				}
				
				// requestID picks one of four slot groups, and each group takes the same eight
				// state fields. The last four fields pass through óñïòìúùìæèúûõ first. For
				// example, requestID 2 writes úïââþêåüîâöÿ into íñúáùäôõäèìóì and the converted
				// ðÿüæãæöö into ïìøçðàöîâ. Any other ID updates no slots, although forwarding
				// above has already happened.
				switch(requestID){
					case 1:
						ûëüíõáêñõïòçÿ(found, found.õáìúôâòäóñðåå, aircraftState.úïââþêåüîâöÿ);
						ûëüíõáêñõïòçÿ(found, found.éìíääãùò, aircraftState.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.äùàöæîàôùùò, aircraftState.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.çëìôûïþéð, aircraftState.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.þåóäêþàìí, óñïòìúùìæèúûõ(aircraftState.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.üãÿüçêþú, óñïòìúùìæèúûõ(aircraftState.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.æâíïñúèûòâ, óñïòìúùìæèúûõ(aircraftState.äêøãêíáûá));
						ûëüíõáêñõïòçÿ(found, found.ðîðøã, óñïòìúùìæèúûõ(aircraftState.ôàäëèùåø));
						break;
					case 2:
						ûëüíõáêñõïòçÿ(found, found.íñúáùäôõäèìóì, aircraftState.úïââþêåüîâöÿ);
						ûëüíõáêñõïòçÿ(found, found.ëåüñâüåè, aircraftState.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.òüçæãðøæôÿü, aircraftState.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.åóôöêéâðã, aircraftState.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.ïìøçðàöîâ, óñïòìúùìæèúûõ(aircraftState.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.ôïåæôìóã, óñïòìúùìæèúûõ(aircraftState.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.øðîæáíñäéé, óñïòìúùìæèúûõ(aircraftState.äêøãêíáûá));
						ûëüíõáêñõïòçÿ(found, found.íøüéû, óñïòìúùìæèúûõ(aircraftState.ôàäëèùåø));
						break;
					case 3:
						ûëüíõáêñõïòçÿ(found, found.ïìáìîèøæóêãáñ, aircraftState.úïââþêåüîâöÿ);
						ûëüíõáêñõïòçÿ(found, found.çìòíùîìñ, aircraftState.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.ëóäêþèæðöúï, aircraftState.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.ÿûîðùéìûà, aircraftState.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.òþûîåíðïæ, óñïòìúùìæèúûõ(aircraftState.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.éîþúøåáá, óñïòìúùìæèúûõ(aircraftState.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.üõòãïäùõûæ, óñïòìúùìæèúûõ(aircraftState.äêøãêíáûá));
						ûëüíõáêñõïòçÿ(found, found.ââëñá, óñïòìúùìæèúûõ(aircraftState.ôàäëèùåø));
						break;
					case 4:
						ûëüíõáêñõïòçÿ(found, found.êðòçùÿüáìúåäà, aircraftState.úïââþêåüîâöÿ);
						ûëüíõáêñõïòçÿ(found, found.öñóíäíðá, aircraftState.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.ãøòõáûøøéöü, aircraftState.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.éñíîÿõêéâ, aircraftState.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.ÿíöèøóôóî, óñïòìúùìæèúûõ(aircraftState.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.éÿâÿíÿäñ, óñïòìúùìæèúûõ(aircraftState.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.ìèçâôðáøñù, óñïòìúùìæèúûõ(aircraftState.äêøãêíáûá));
						ûëüíõáêñõïòçÿ(found, found.åïîçé, óñïòìúùìæèúûõ(aircraftState.ôàäëèùåø));
						break;
					default: break;	// ignore unhandled requests
				}
			}
		}

        /// <summary>
        /// Applies received aircraft state data (v9 layout) to the matching aircraft
        /// </summary>
        /// <param name="objectID">Object ID</param>
        /// <param name="requestID">Request ID</param>
        /// <param name="aircraftState_v9">Aircraft State v9</param>
        private void UpdateAircraftState_v9(uint objectID, int requestID, ref çëð.öüäùåúûàìùøøûëææçå aircraftState_v9)
		{
			// Follows the same path as UpdateAircraftState, but reads the öüäùåúûàìùøøûëææçå
			// layout and writes it through øïäüáðäêûóüùùéøùðâêþäõòäóäñöëô.
			çëð.æøóíçõóû found = úëóòîúöðñê.Find(delegate(çëð.ñìþ o){ return o.íçþúë == objectID; }) as çëð.æøóíçõóû;
			if(found!=null){
				if(éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.ñÿõñîçáûæ){
					try{
						if(found.owner==0 && èõæüäïûáùûãñîñå!=null){
							if(!found.ûéîõñþëêöóöôÿêòäøõú){
								éûèôõðûþ.ëéóîáìæ.øïäüáðäêûóüùùéøùðâêþäõòäóäñöëô(uint.MaxValue, èõæüäïûáùûãñîñå, 0, requestID, ref aircraftState_v9);
								éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.Send(èõæüäïûáùûãñîñå.õùéïãúééã);
							}
						} else {
							if(àÿëãéóçúøñê(found)){
								éûèôõðûþ.ëéóîáìæ.øïäüáðäêûóüùùéøùðâêþäõòäóäñöëô(found.íçþúë, found, éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.ùêäéñÿãèøóìð(), requestID, ref aircraftState_v9);
								éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.äóúàïùíëû();
							}
						}
					} catch(Exception ex){
						éûèôõðûþ.óôîúæÿãîþæñú("Failed to write aircraft state message: " + ex.Message);
					}
				}
				
				if(éûèôõðûþ.âéðÿøíïü.ûèõöíïàúø && found.öÿùùâô){
					éûèôõðûþ.âéðÿøíïü.øåîþúõ(found.ûöíñùûúàüâð, requestID, ref aircraftState_v9);
				}
				
				// Each group here receives seven values instead of eight, and the first slot is
				// fed from äçôÿèåþîâèðÿ. The fourth converted slot (ðîðøã, íøüéû, ââëñá or åïîçé)
				// is not written, so it keeps its previous value.
				switch(requestID){
					case 1:
						ûëüíõáêñõïòçÿ(found, found.õáìúôâòäóñðåå, aircraftState_v9.äçôÿèåþîâèðÿ);
						ûëüíõáêñõïòçÿ(found, found.éìíääãùò, aircraftState_v9.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.äùàöæîàôùùò, aircraftState_v9.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.çëìôûïþéð, aircraftState_v9.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.þåóäêþàìí, óñïòìúùìæèúûõ(aircraftState_v9.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.üãÿüçêþú, óñïòìúùìæèúûõ(aircraftState_v9.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.æâíïñúèûòâ, óñïòìúùìæèúûõ(aircraftState_v9.äêøãêíáûá));
						break;
					case 2:
						ûëüíõáêñõïòçÿ(found, found.íñúáùäôõäèìóì, aircraftState_v9.äçôÿèåþîâèðÿ);
						ûëüíõáêñõïòçÿ(found, found.ëåüñâüåè, aircraftState_v9.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.òüçæãðøæôÿü, aircraftState_v9.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.åóôöêéâðã, aircraftState_v9.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.ïìøçðàöîâ, óñïòìúùìæèúûõ(aircraftState_v9.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.ôïåæôìóã, óñïòìúùìæèúûõ(aircraftState_v9.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.øðîæáíñäéé, óñïòìúùìæèúûõ(aircraftState_v9.äêøãêíáûá));
						break;
					case 3:
						ûëüíõáêñõïòçÿ(found, found.ïìáìîèøæóêãáñ, aircraftState_v9.äçôÿèåþîâèðÿ);
						ûëüíõáêñõïòçÿ(found, found.çìòíùîìñ, aircraftState_v9.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.ëóäêþèæðöúï, aircraftState_v9.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.ÿûîðùéìûà, aircraftState_v9.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.òþûîåíðïæ, óñïòìúùìæèúûõ(aircraftState_v9.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.éîþúøåáá, óñïòìúùìæèúûõ(aircraftState_v9.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.üõòãïäùõûæ, óñïòìúùìæèúûõ(aircraftState_v9.äêøãêíáûá));
						break;
					case 4:
						ûëüíõáêñõïòçÿ(found, found.êðòçùÿüáìúåäà, aircraftState_v9.äçôÿèåþîâèðÿ);
						ûëüíõáêñõïòçÿ(found, found.öñóíäíðá, aircraftState_v9.åáéåöíà);
						ûëüíõáêñõïòçÿ(found, found.ãøòõáûøøéöü, aircraftState_v9.ïöëöóþáüòê);
						ûëüíõáêñõïòçÿ(found, found.éñíîÿõêéâ, aircraftState_v9.ñúææëéþî);
						ûëüíõáêñõïòçÿ(found, found.ÿíöèøóôóî, óñïòìúùìæèúûõ(aircraftState_v9.ðÿüæãæöö));
						ûëüíõáêñõïòçÿ(found, found.éÿâÿíÿäñ, óñïòìúùìæèúûõ(aircraftState_v9.óòëúøôå));
						ûëüíõáêñõïòçÿ(found, found.ìèçâôðáøñù, óñïòìúùìæèúûõ(aircraftState_v9.äêøãêíáûá));
						break;
					default: break;	// ignore unhandled requests
				}
			}
		}
		#endregion

		#region Local player handling
		/// <summary>
		/// Only the first assignment sticks. Later calls are ignored while ëîãçëåõåëìçúáþ is
		/// non-null.
		/// </summary>
		public void SetUpdatePlayer(çëð.æøóíçõóû player)
		{
			if (ëîãçëåõåëìçúáþ == null)
			{
				ëîãçëåõåëìçúáþ = player;
			}
		}

		public void Set_Local_Position(çëð.æøóíçõóû arg0)
		{
			çëð.ñêê send = arg0 != null ? arg0.öüþêíåäö : null;
			// Moves the user aircraft only when it exists, arg0 has a non-zero owner, and arg0 has
			// an öüþêíåäö position.
			if (üôåøäæêéÿñùõ != null && arg0.owner != 0 && send != null)
			{
				// erad1 and erad2 are the GGD results for a step of áïçèÿüéìðùëâàöòä along each of
				// the two coordinates. Dividing by them and multiplying by the step turns the
				// follow distance into a coordinate offset.
				double erad1 = îñÿãæâëå.GGD.Invoke(send.öîööþâùçø, send.çìòñþäôú, send.öîööþâùçø + áïçèÿüéìðùëâàöòä, send.çìòñþäôú);
				double erad2 = îñÿãæâëå.GGD.Invoke(send.öîööþâùçø, send.çìòñþäôú, send.öîööþâùçø, send.çìòñþäôú + áïçèÿüéìðùëâàöòä);
				// Uses the FollowDistance setting, or 80 when it is not set.
				double follow = èïìôïõþè.ReadInt32("FollowDistance", 80);
				çëð.ñêê new_follow_position = new çëð.ñêê();
				// The offset runs against the angle ôÿãíúòë, which Math.Sin and Math.Cos read as
				// radians. With ôÿãíúòë = 0, sin is 0, so öîööþâùçø is unchanged and the whole
				// distance is taken from çìòñþäôú.
				new_follow_position.öîööþâùçø = send.öîööþâùçø - follow * Math.Sin(send.ôÿãíúòë) / erad1 * áïçèÿüéìðùëâàöòä;
				new_follow_position.çìòñþäôú = send.çìòñþäôú - follow * Math.Cos(send.ôÿãíúòë) / erad2 * áïçèÿüéìðùëâàöòä;
				// The other four fields are copied from send unchanged.
				new_follow_position.úàäåãûüö = send.úàäåãûüö;
				new_follow_position.óþþäô = send.óþþäô;
				new_follow_position.ôÿãíúòë = send.ôÿãíúòë;
				new_follow_position.üæáð = send.üæáð;
				üöûóäüêùþíàÿ((çëð.ñìþ)üôåøäæêéÿñùõ, new_follow_position, arg0.ûìïñäèòèïâü);
			}
		}

		public void SetLocalAircraftPlayer(çëð.æøóíçõóû player)
		{
			// Only the first assignment sticks, as in SetUpdatePlayer.
			if (òèøñüøäúëúäîø == null)
			{
				òèøñüøäúëúäîø = player;
			}
		}

        /// <summary>
        /// Hands the user aircraft over to the given player, saving the
        /// user aircraft's current state so it can be restored later.
        /// </summary>
        /// <param name="p"></param>
        /// <returns>Returns true on success or false if failed</returns>
		public bool InitLocalPlayer(çëð.æøóíçõóû p)
		{
            // Objects with owner 0 cannot take the user aircraft and get false.
            if (p.owner != 0)
			{
				çëð.ñêê send = p != null ? p.öüþêíåäö : null;
				// Requires the user aircraft, its òíòàêèðó flag and a position for p. If any is
				// missing, the method returns false and nothing is changed.
				if (üôåøäæêéÿñùõ != null && üôåøäæêéÿñùõ.òíòàêèðó && send != null)
				{
					// The previous îùáóüøîøç is kept so DoneWithLocalPlayer can restore it. That
					// method also clears the three flags set true here.
					áîþþòøíóôîðûðå = üôåøäæêéÿñùõ.îùáóüøîøç;
					üôåøäæêéÿñùõ.îùáóüøîøç = false;
					üôåøäæêéÿñùõ.ûéîõñþëêöóöôÿêòäøõú = true;
					üôåøäæêéÿñùõ.ûúùîáîæÿþéììêñüëåéüâùù = true;
					üôåøäæêéÿñùõ.ãæþöèîàæëùéñâùàì = true;
					æöææîâãîôþô((çëð.ñìþ)üôåøäæêéÿñùõ);
					// The current position and location are snapshotted before the move below
					// overwrites them.
					çëð.ñêê orig = üôåøäæêéÿñùõ.òîóôîüççõøþ;
					çëð.ìãü sloc = üôåøäæêéÿñùõ.ûìïñäèòèïâü;
					savedPosition.öîööþâùçø = orig.öîööþâùçø;
					savedPosition.çìòñþäôú = orig.çìòñþäôú;
					savedPosition.úàäåãûüö = orig.úàäåãûüö;
					savedPosition.óþþäô = orig.óþþäô;
					savedPosition.ôÿãíúòë = orig.ôÿãíúòë;
					savedPosition.üæáð = orig.üæáð;
					// The location and velocity triples pass through õæÿúâëúþð using üæáð, óþþäô
					// and ôÿãíúòë from orig before being stored. The äöäðëïþá, ööûøíÿææ and
					// êãþôþæéá values are stored as they are.
					æçôûâæ savedloc = new æçôûâæ(sloc.x, sloc.y, sloc.z).õæÿúâëúþð(orig.üæáð, orig.óþþäô, orig.ôÿãíúòë);
					æçôûâæ savedvel = new æçôûâæ(sloc.óûûöúñöêéîþúê, sloc.êñùîøëäíñðûþä, sloc.åöïâíáíâãäþûñ).õæÿúâëúþð(orig.üæáð, orig.óþþäô, orig.ôÿãíúòë);
					óüçûæúçìüìõþÿ.øÿèúüüþîå = savedloc.x;
					óüçûæúçìüìõþÿ.îíæûéùñöõ = savedloc.y;
					óüçûæúçìüìõþÿ.ëöêúãïêàñ = savedloc.z;
					óüçûæúçìüìõþÿ.ùàãúáõêþüìèâäúòø = sloc.äöäðëïþá;
					óüçûæúçìüìõþÿ.õíéõäáëùðààúûúáï = sloc.ööûøíÿææ;
					óüçûæúçìüìõþÿ.ïäøôùóâîêûïöìþäó = sloc.êãþôþæéá;
					óüçûæúçìüìõþÿ.óûûöúñöêéîþúê = savedvel.x;
					óüçûæúçìüìõþÿ.êñùîøëäíñðûþä = savedvel.y;
					óüçûæúçìüìõþÿ.åöïâíáíâãäþûñ = savedvel.z;
					// These four values are the ones DoneWithLocalPlayer writes back, in the same
					// order.
					savedAircraftState = üôåøäæêéÿñùõ.ãïçãéíõþíü;
					öðøþñëõúôèõþóåðèéå = üôåøäæêéÿñùõ.òáóêåéëûûö;
					savedAircraftFuel = üôåøäæêéÿñùõ.localFuel;
					savedAircraftPayload = üôåøäæêéÿñùõ.localPayload;
					// Moves the user aircraft to p's position, using p's location.
					üöûóäüêùþíàÿ((çëð.ñìþ)üôåøäæêéÿñùõ, send, p.ûìïñäèòèïâü);
					//--
					çáâïåñðäâàþâõà(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref p.ñõúèòùúáøûñ, true, true, true);
					üöûóäüêùþíàÿ(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref p.òáóêåéëûûö);
					çáâïåñðäâàþâõà(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref p.localFuel, true);
					çáâïåñðäâàþâõà(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref p.localPayload, true);
					üôåøäæêéÿñùõ.øáøíäâéêïçò = p.øáøíäâéêïçò;
					üôåøäæêéÿñùõ.ôøãûîóåëòìãò = p.ôøãûîóåëòìãò;
					üôåøäæêéÿñùõ.üìéüáäîÿðå = p.üìéüáäîÿðå;
					çëð.ñêê pos = üôåøäæêéÿñùõ.þàöúõèäñîûõ;
					pos.çìòñþäôú = send.çìòñþäôú;
					pos.öîööþâùçø = send.öîööþâùçø;
					pos.úàäåãûüö = send.úàäåãûüö;
					pos.óþþäô = send.óþþäô;
					pos.üæáð = send.üæáð;
					pos.ôÿãíúòë = send.ôÿãíúòë;
					//--
					èõæüäïûáùûãñîñå = p;
					àûãøâìøíûñæêòôåæâûó(p);
					// The network call is made only when àÿëãéóçúøñê accepts p and forwarding is
					// on.
					if (àÿëãéóçúøñê(p) && éûèôõðûþ.ëéóîáìæ.óðòûêëîìö.ñÿõñîçáûæ)
					{
						éûèôõðûþ.ëéóîáìæ.íÿøóñãáêóÿõðæðäñúõðæþóæ(p.íçþúë);
					}
					éûèôõðûþ.ééàèþæãêøñéûøíèâòõéöâçÿ();
					éûèôõðûþ.àèøúåçúùçáîâæããõÿáòïáè();
					return true;
				}
			}
			return false;
		}

		public void ExitSimReady()
		{
			// Only sets the flag; nothing else happens here.
			ãþäèÿîîëîîçäç = true;
		}

		public void DoneWithLocalPlayer()
		{
			// Does nothing unless a player was handed over by InitLocalPlayer.
			if (èõæüäïûáùûãñîñå != null)
			{
				if (üôåøäæêéÿñùõ != null)
				{
					// Restores position, location, state, òáóêåéëûûö, fuel and payload, then the
					// flags. If the user aircraft no longer exists, only the handover is cleared.
					æöææîâãîôþô((çëð.ñìþ)üôåøäæêéÿñùõ);
					üöûóäüêùþíàÿ((çëð.ñìþ)üôåøäæêéÿñùõ, ref savedPosition);
					üöûóäüêùþíàÿ((çëð.ñìþ)üôåøäæêéÿñùõ, ref óüçûæúçìüìõþÿ);
					çáâïåñðäâàþâõà(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref savedAircraftState, true, true, true);
					üöûóäüêùþíàÿ(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref öðøþñëõúôèõþóåðèéå);
					çáâïåñðäâàþâõà(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref savedAircraftFuel, true);
					çáâïåñðäâàþâõà(üôåøäæêéÿñùõ.õùéïãúééã, üôåøäæêéÿñùõ.éùõïö, ref savedAircraftPayload, true);
					üôåøäæêéÿñùõ.îùáóüøîøç = áîþþòøíóôîðûðå;
					üôåøäæêéÿñùõ.ûéîõñþëêöóöôÿêòäøõú = false;
					üôåøäæêéÿñùõ.ûúùîáîæÿþéììêñüëåéüâùù = false;
					üôåøäæêéÿñùõ.ãæþöèîàæëùéñâùàì = false;
				}
				// The field is cleared before äÿççãþåæðÿîùåáîüëêäò runs with the former player, so
				// code reached from that call already sees no handover.
				çëð.æøóíçõóû orig = èõæüäïûáùûãñîñå;
				èõæüäïûáùûãñîñå = null;
				äÿççãþåæðÿîùåáîüëêäò(orig);
				éûèôõðûþ.ééàèþæãêøñéûøíèâòõéöâçÿ();
				éûèôõðûþ.àèøúåçúùçáîâæããõÿáòïáè();
			}
		}

        /// <summary>
        /// Stores the user value on the matching aircraft
        /// </summary>
        /// <param name="player">Player code</param>
        /// <param name="user">Value to store</param>
		public void DFS_Park(ushort player, byte user)
		{
			// Only the first æøóíçõóû with a matching code and ìéõì set is used. If none matches,
			// the value is dropped.
			çëð.æøóíçõóû found = úëóòîúöðñê.Find(delegate(çëð.ñìþ o){ return o.õùéïãúééã == player && o is çëð.æøóíçõóû && ((çëð.æøóíçõóû)o).ìéõì; }) as çëð.æøóíçõóû;
			if(found!=null){
				found.åïìëìëøóäÿðþ = user;
			}
		}

		#endregion

		public void DoSimEvent(uint user, çëð.ææùâì eventID, uint data)
        {
			// Without üòüíúñáçéç, the event goes unlogged to ðõïùúâ.ëàúèöûâ.
			if (üòüíúñáçéç != null)
			{
				éûèôõðûþ.àîêååúèáëçðàðçì("DoSimEvent: ID=" + user + ", Event=" + éäîãøâøòëüáøë(eventID) + ", Data="
					+ (int)data);
				if (eventID == çëð.ææùâì.þêçã)
				{
					çëð.àûúâäããÿøúøþ rd = new çëð.àûúâäããÿøúøþ();
					// The factor is π/180, so data is converted from degrees to radians; for
					// example, data 90 gives about 1.5708.
					rd.ëçòû = (float)data * 0.017453292f;
					üòüíúñáçéç.SetData(çëð.æüåâåüòäîðê.óãáñëãòíåâþéô, user, rd);
					return;
				}
				if (eventID == çëð.ææùâì.ãçâáäïòíæèÿúèéå)
				{
					çëð.éûáæùêìîíøîøíâÿïÿê rd2 = new çëð.éûáæùêìîíøîøíâÿïÿê();
					// data is cut to short first, so values above 32767 wrap; for example, 65535
					// becomes -1.
					rd2.âòþá = ãûûéÿûæàóðìööûë((short)data);
					üòüíúñáçéç.SetData(çëð.æüåâåüòäîðê.ûÿïñòâÿìäèõøáóôîôòñà, user, rd2);
					return;
				}
				if (eventID == çëð.ææùâì.äááüéùæáóëñåûâêò)
				{
					çëð.öìòèþàâïõëôãóìáëôóñ rd3 = new çëð.öìòèþàâïõëôãóìáëôóñ();
					rd3.âòþá = ãûûéÿûæàóðìööûë((short)data);
					üòüíúñáçéç.SetData(çëð.æüåâåüòäîðê.çäèøïÿãáíöêúôþçõôðìùå, user, rd3);
					return;
				}
				// Every other event ID is passed through unchanged.
				üòüíúñáçéç.ëàúèöûâ(user, eventID, data);
				return;
			}
            ðõïùúâ.ëàúèöûâ(user, eventID, data);
		}
		
		public void DoSimEvent(ushort code, uint occurance, uint data){
			// Resolves code the same way as DFS_Park, then dispatches with the object's íçþúë.
			// occurance is cast to the event type without any check.
			çëð.æøóíçõóû p = úëóòîúöðñê.Find(delegate(çëð.ñìþ o){ return o.õùéïãúééã == code && o is çëð.æøóíçõóû && ((çëð.æøóíçõóû)o).ìéõì; }) as çëð.æøóíçõóû;
			if(p!=null){
				DoSimEvent(p.íçþúë, (çëð.ææùâì)occurance, data);
			}
		}
		
        /// <summary>
        /// Sets the server player and takes over its caption
        /// </summary>
        /// <param name="player">Player object</param>
		public void SetSimConnect(çëð.æøóíçõóû player)
		{
			// Stored even when null. The caption changes only for a non-null player, and only if
			// no server caption exists yet.
			ñóããàþíôïçáóòëú = player;
			if (ñóããàþíôïçáóòëú != null)
			{
				SetServerCaption(ñóããàþíôïçáóòëú.öóííó);
			}
		}

        /// <summary>
        /// Sets the server caption if none is set yet.
        /// </summary>
        /// <param name="ident">Data to be set</param>
		public void SetServerCaption(string ident)
		{
			// The first non-null ident wins. A null ident leaves the field open for a later call.
			if (ãïîáäèãêìõïæè == null)
			{
				ãïîáäèãêìõïæè = ident;
			}
		}


        /// <summary>
        /// Sets the player caption.Player is picked by its code
        /// </summary>
        /// <param name="idx">code</param>
        /// <param name="ident">caption to be set</param>
		public void SetPlayerCaption(ushort idx, string ident)
		{
			// Every æøóíçõóû with this code gets the caption. If one of them is the server player,
			// its caption goes through SetServerCaption, which keeps any earlier value.
			List<çëð.ñìþ> players = úëóòîúöðñê.FindAll(delegate(çëð.ñìþ o){ return o.õùéïãúééã == idx && o is çëð.æøóíçõóû; });
			foreach(çëð.ñìþ player in players){
				if (player == ñóããàþíôïçáóòëú)
				{
					SetServerCaption(ident);
				} 
				(player as çëð.æøóíçõóû).äáõùññåéûë(ident);
			}
		}

        /// <summary>
        /// Sends the custom facility request
        /// </summary>
        private void SendCustomFacilityRequest()
		{
			// No request is made without a connection.
			if (üòüíúñáçéç != null)
			{
				üòüíúñáçéç.øòñðãçþóçûþïõëïòí(çëð.äõóïîüöû.óâëÿàûùäëãñ, çëð.æüåâåüòäîðê.ôàþáñîðõúâðõòÿå, 200000U);
			}
		}

        /// <summary>
        /// Requests the position data of the objects in the simulator
        /// </summary>
        private void UpdateSimPositions()
		{
			if (üòüíúñáçéç != null)
			{
				// Each object with æìèëüåû set gets at most one request per call.
				foreach (çëð.ñìþ player in úëóòîúöðñê)
				{
					if (player.æìèëüåû)
					{
						// Objects with æëâéþôðõ set are requested on every call, and aircraft use
						// a different request kind from the others.
						if (player.æëâéþôðõ)
						{
							if (player is çëð.æøóíçõóû)
							{
								üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.íûæþûûíòèÿùãùúúíù, çëð.æüåâåüòäîðê.íûæþûûíòèÿùãùúúíù, player.íçþúë);
							}
							else
							{
								üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.õüäêéìõæíòéæþóñ, çëð.æüåâåüòäîðê.õüäêéìõæíòéæþóñ, player.íçþúë);
							}
						}
						else if (player.owner == 0 || àÿëãéóçúøñê(player) || éûèôõðûþ.âéðÿøíïü.ûèõöíïàúø && player.öÿùùâô)
						{
							if (player is çëð.æøóíçõóû)
							{
								üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.íûæþûûíòèÿùãùúúíù, çëð.æüåâåüòäîðê.íûæþûûíòèÿùãùúúíù, player.íçþúë);
							}
							else
							{
								üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.ñäòââïîùüðôøþâíóþäíëðêòå, çëð.æüåâåüòäîðê.ñäòââïîùüðôøþâíóþäíëðêòå, player.íçþúë);
							}
						}
						else if ((ððëèçáçöíÿùøëþåõþúÿñ & 15) == 0)
						{
							üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.õüäêéìõæíòéæþóñ, çëð.æüåâåüòäîðê.õüäêéìõæíòéæþóñ, player.íçþúë);
						}
					}
				}
				// The counter is incremented after the loop, so the first call (count 0) requests
				// every visible object.
				ððëèçáçöíÿùøëþåõþúÿñ++;
			}
		}

        /// <summary>
        /// Requests flight plan and tail number data of the aircraft
        /// </summary>
        private void AppsWorker()
		{
			// Runs only when îñÿãæâëå.óä() returns true and a connection exists.
			if (îñÿãæâëå.óä() && üòüíúñáçéç != null)
			{
				foreach (çëð.ñìþ player in úëóòîúöðñê)
				{
					if (player is çëð.æøóíçõóû && player.æìèëüåû)
					{
						// Selects aircraft the same way as the every-call branch of
						// UpdateSimPositions.
						if (àÿëãéóçúøñê(player) || (éûèôõðûþ.âéðÿøíïü.ûèõöíïàúø && player.öÿùùâô || player.owner == 0))
						{
							// The two type tests are independent, and each adds its own request.
							// Every selected aircraft then also gets the request below.
							if (player is çëð.öóìõç)
							{
								üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.óûééûõüéåúÿ, çëð.æüåâåüòäîðê.óûééûõüéåúÿ, player.íçþúë);
							}
							if (player is çëð.ãÿùëÿáôãÿá)
							{
								üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.ëçòõûêæãàôéçõçäõ, çëð.æüåâåüòäîðê.ëçòõûêæãàôéçõçäõ, player.íçþúë);
							}
							üòüíúñáçéç.óõëæþèûêâöå(çëð.äõóïîüöû.íðöêòáñõþçåôùê, çëð.æüåâåüòäîðê.íðöêòáñõþçåôùê, player.íçþúë);
						}
					}
				}
			}
		}
	}
}
