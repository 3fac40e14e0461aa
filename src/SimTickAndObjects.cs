/*
 * Runs one tick of simulator object management. It first picks a reference position in radians:
 * the user's aircraft, else the first tracked object, else an ATC airport. It then keeps at most
 * one injection pending in protectedObject: it picks a nearby candidate, asks SimConnect to create
 * it, and deletes it if no response arrives before a deadline. Next it sets flags on the user's
 * aircraft, smooths objects or queues expired ones for deletion, and runs periodic jobs, each
 * gated by its own next-due time. The nested types hold object identity, ownership, position and
 * short-encoded snapshots read by that tick.
 */
using System;
using System.Collections.Generic;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class ðõä
	{
		/// <summary>
		/// Steps run in a fixed order: reference position, injection or timeout, user flags, object
		/// scan, timed jobs, then the pair list rebuild. The injection candidate and the
		/// out-of-range test both depend on the position chosen first.
		/// </summary>
		public void ùõúðàù()
		{
			// Both stay 0 when there is no user aircraft, no tracked object and no ATC airport
			// match, so distances are then measured from latitude 0, longitude 0.
			double latitude = 0;
			double longitude = 0;
			// Compared against distances in nautical miles; 40 applies when the setting is absent.
			double activityRadius = Settings.ReadInt32("ActivityCircle", 40);

			if (userAircraft != null)
			{
				// The user's aircraft is read through õúääçãøçêïû, while other objects are read
				// through èëóóûéîïþúå.
				latitude = userAircraft.õúääçãøçêïû.òôñïïûíã;
				longitude = userAircraft.õúääçãøçêïû.âééÿûñüïû;
			}
			else if (aircrafts.Count > 0)
			{
				latitude = aircrafts[0].èëóóûéîïþúå.òôñïïûíã;
				longitude = aircrafts[0].èëóóûéîïþúå.âééÿûñüïû;
			}

			// In ATC mode without a user aircraft, the airport's position replaces the fallback.
			// Degrees are clamped to valid ranges and converted to radians to match the other
			// positions.
			if (Settings.ReadInt32("Atc", 0) == 1 && userAircraft == null)
			{
				// Upper-cased before the lookup, so a stored code like "egll" matches the key
				// "EGLL".
				string airport = Settings.ReadString("AtcAirport", 4).ToUpper();
				if (main.airportdatabase.ContainsKey(airport))
				{
					{
						latitude = Math.Min(90, Math.Max(-90, main.airportdatabase[airport].Latitude)) * (Math.PI / 180.0);
					}
					{
						longitude = Math.Min(180, Math.Max(-180, main.airportdatabase[airport].Longitude)) * (Math.PI / 180.0);
					}
				}
			}

			if (protectedObject != null)
			{
				// The pending injection timed out without a response, so it is logged and handed
				// to DeleteObject. The slot is then freed so another object can be tried on a
				// later tick.
				if (main.CurrentTime > õôùÿïåöúôéññúõáñøåöìîìëó)
				{
					if (protectedObject is éùáàöåÿõ)
					{
						éùáàöåÿõ aircraft = protectedObject as éùáàöåÿõ;
						main.LogLine("No response injecting aircraft " + aircraft.ñûþäàñðò + " : User=" +
							aircraft.îòõóçëéðö + ", Sub =" + protectedObject.åùîõçèâíâñ);
					}
					else
					{
						main.LogLine("No response injecting object : User=" + protectedObject.îòõóçëéðö + ", Sub =" +
							protectedObject.åùîõçèâíâñ);
					}
					DeleteObject(protectedObject);
					protectedObject = null;
				}
			}
			else if (simconnect != null)
			{
				// Picks the first candidate not owned by öø that is not already injected (òêùåóàì)
				// and not flagged øùõõñã. It must pass both log filters, must not be
				// flyingAircraft, and must lie within the radius. The 0.00053995680346 factor
				// turns the GGD result from metres into nautical miles, e.g. 74080 m × 0.00054 ≈
				// 40 nm.
				protectedObject = aircrafts.Find(o =>
					o.owner != ãúä.Owner.öø
					&&
					(!o.òêùåóàì)
					&&
					(!o.øùõõñã)
					&&
					(!main.log.BlacklistContains(o.îòõóçëéðö))
					&&
					(!main.log.ContainsBannedCallsign(o.ìèÿþàñëòìü))
					&&
					(o != flyingAircraft)
					&&
					D3DLink.GGD(o.èëóóûéîïþúå.âééÿûñüïû, o.èëóóûéîïþúå.òôñïïûíã, longitude, latitude) *
					0.00053995680346 < activityRadius);

				if (protectedObject != null)
				{
					// Sets the deadline that the timeout branch above checks on later ticks. Until
					// it passes or protectedObject is cleared elsewhere, no other candidate is
					// chosen.
					õôùÿïåöúôéññúõáñøåöìîìëó = main.CurrentTime + 60;

					UpdateObject(protectedObject, protectedObject.ìèÿþàñëòìü, protectedObject.çåøëâôèú);

					// Stored positions are in radians and metres, while SimConnect takes degrees
					// and feet. For example, 1000 m becomes 3280.84 ft and π/2 rad becomes 90°.
					SIMCONNECT_DATA_INITPOSITION initPosition = new SIMCONNECT_DATA_INITPOSITION();
					initPosition.Airspeed = 0;
					initPosition.Latitude = protectedObject.èëóóûéîïþúå.òôñïïûíã * (180.0 / Math.PI);
					initPosition.Longitude = protectedObject.èëóóûéîïþúå.âééÿûñüïû * (180.0 / Math.PI);
					initPosition.Altitude = protectedObject.èëóóûéîïþúå.ôãëóíøúì * 3.28084f;
					initPosition.Pitch = protectedObject.èëóóûéîïþúå.ãèùåñ * (180.0 / Math.PI);
					initPosition.Bank = protectedObject.èëóóûéîïþúå.ùùåú * (180.0 / Math.PI);
					initPosition.Heading = protectedObject.èëóóûéîïþúå.ëðççøøã * (180.0 / Math.PI);
					initPosition.OnGround = 0;

					if (protectedObject is éùáàöåÿõ)
					{
						éùáàöåÿõ aircraft = protectedObject as éùáàöåÿõ;
						main.LogLine("Injecting aircraft " + aircraft.ñûþäàñðò + " : User=" +
							protectedObject.îòõóçëéðö + ", Model=" + protectedObject.ìèÿþàñëòìü + ", Sub=" +
							protectedObject.åùîõçèâíâñ);
					}
					else
					{
						main.LogLine("Injecting object : User=" + protectedObject.îòõóçëéðö + ", Model=" +
							protectedObject.ìèÿþàñëòìü + ", Sub =" + protectedObject.åùîõçèâíâñ);
					}

					try
					{
						// ôèëüÿ objects are created as non-ATC aircraft with a name string; every
						// other type is created as a simulated object. Both use the åùîõçèâíâñ
						// title and the same request id.
						if (protectedObject is ôèëüÿ)
						{
							simconnect.AICreateNonATCAircraft(
								protectedObject.åùîõçèâíâñ,
								getNameString(protectedObject as éùáàöåÿõ),
								initPosition,
								æããùñõåî.ìûäèõéóæâûãáï);
						}
						else
						{
							simconnect.AICreateSimulatedObject(protectedObject.åùîõçèâíâñ, initPosition, æããùñõåî.ìûäèõéóæâûãáï);
						}
					}
					catch (System.Runtime.InteropServices.COMException ex)
					{
						// protectedObject is left set after a failed request, so the 60-unit
						// timeout later logs it and passes it to DeleteObject.
						main.SimComException(ex);
						// Just Keep Rolling
					}
					catch (Exception ex)
					{
						main.LogLine(ex.Message);
						// Just Keep Rolling
					}
				}
			}

			double now = main.CurrentTime;

			bool settingA, settingB, settingC;

			// Applies three per-aircraft flags to the user's aircraft. If flyingAircraft is set,
			// the flags are its inverted values; otherwise they come from the nonzero global
			// settings.
			if (userAircraft != null)
			{
				if (flyingAircraft != null)
				{
					settingA = !flyingAircraft.èùøüèæððÿÿôùìêëüùñèé;
					settingB = !flyingAircraft.òõáþíûðÿäéêõîæøîþàìðìòæ;
					settingC = !flyingAircraft.óéððõèúÿÿóîðÿîëææ;
				}
				else
				{
					settingA = main.network.sharedNode1 != 0;
					settingB = main.network.sharedNode2 != 0;
					settingC = main.network.sharedNode3 != 0;
				}

				// ñøãâæîöáæðè runs only when flag A goes from false to true, because the stored
				// field still holds the previous tick's value at this point.
				if (!userAircraft.éáòììôîéóôÿàíåóüìüþ)
				{
					if (settingA)
					{
						ñøãâæîöáæðè(userAircraft);
					}
				}

				userAircraft.éáòììôîéóôÿàíåóüìüþ = settingA;
				userAircraft.äìéëëîôåþàõôõäöþçàíçìÿ = settingB;
				userAircraft.øêïàìæèìüãïðòîüð = settingC;
			}

			// The whole scan runs once per ûäùññööæëæþòéáøàæãã interval, not on every tick.
			if (now > óêçûèóâäóéôöÿæôùá)
			{
				óêçûèóâäóéôöÿæôùá = now +
					ûäùññööæëæþòéáøàæãã;

				foreach (ãúä obj in aircrafts)
				{
					// Objects not owned by öø are queued once their ááåðéîâéæõ time has passed.
					// Queued objects skip smoothing and the range check. ProcessDeleteList handles
					// the queue after the loop.
					if (obj.owner != ãúä.Owner.öø && now > obj.ááåðéîâéæõ)
					{
						êêáððäóççï.Add(obj);
					}
					else
					{
						SmoothObject(obj);

						if (obj.úäöñôãäå && obj.òêùåóàì)
						{
							// Removal uses the radius plus 10 nm, while injection needs less than
							// the radius. With a radius of 40, an object at 45 nm is neither
							// injected nor removed, so objects near the edge do not flip on and
							// off.
							if (D3DLink.GGD(obj.èëóóûéîïþúå.âééÿûñüïû, obj.èëóóûéîïþúå.òôñïïûíã, longitude,
								latitude) * 0.00053995680346 >
								activityRadius + 10)
							{
								RemoveObject(obj);
							}
						}

						// Applies only to ðõä-owned aircraft with a banned callsign, an active
						// õúääçãøçêïû (ÿâìôáóå > 0) and an altitude under 30000. The altitude is
						// raised to 50000 in the same units and pushed through UpdateObject.
						if (obj is éùáàöåÿõ &&
								obj.owner == ãúä.Owner.ðõä &&
								main.log.ContainsBannedCallsign((obj as éùáàöåÿõ).ñûþäàñðò) &&
								obj.ôöòéùøãü && obj.õúääçãøçêïû.ôãëóíøúì < 30000)
						{
							obj.õúääçãøçêïû.ôãëóíøúì = 50000;
							UpdateObject(obj, obj.õúääçãøçêïû);
						}
					}
				}

				ProcessDeleteList();
			}

			// Each timed job runs when now passes its due time, and the due time then becomes now
			// plus the interval (2, 0.1, 1, 2, 8, 10 or 60). A late tick therefore runs each job
			// once, not once per missed interval.
			if (now >
				óàúìüÿñúþöãáùìô)
			{
				àáîüñåàçÿáü();
				óàúìüÿñúþöãáùìô =
					now + 2;
			}

			if (now > ééáææõéøãöçáôèäñþëá)
			{
				ããùóúåîëûòùìääù();
				ééáææõéøãöçáôèäñþëá =
					now + 0.1f;
			}

			if (
				now >
				ññõñòåëéøæùðàîôú)
			{
				æåðêêéüþèùùã();
				ññõñòåëéøæùðàîôú =
					now + 1;
			}

			if (
				now >
				þíåôàÿêâáõáöõûæñ)
			{
				äåìúëøüíáóëô();
				þíåôàÿêâáõáöõûæñ =
					now + 2;
			}

			if (now > úçàãçâóèþéþöúíí)
			{
				áîëéäôâèôíþ();
				úçàãçâóèþéþöúíí =
					now + 8;
			}

			if (now > ôââûðìåöéäëéïâäúäã)
			{
				øùöáæàûáòõøîáò();
				ôââûðìåöéäëéïâäúäã =
					now + 10;
			}

			if (now > îãÿêäïèòêèñôäáüøòâ)
			{
				éæçøìãêâûøãÿëâ();
				îãÿêäïèòêèñôäáüøòâ =
					now + 60;
			}

			if (now > íòàêâäèåðíäåíêäüíîñ)
			{
				// The list is rebuilt from scratch every 5 units. It holds one entry per pair of a
				// broadcast target that is not remote-owned and an æãùúÿæë-owned aircraft with
				// ùâöþ set. The cost grows with the square of the object count.
				ëâüþÿñäòêöþþü.Clear();

				foreach (ãúä target in aircrafts)
				{
					if (D3DLink.IsNA6() && IsBroadcast(target))
					{
						foreach (ãúä other in aircrafts)
						{
							if (!target.úäöñôãäå &&
									other.owner ==
									ãúä.Owner.æãùúÿæë &&
									other is éùáàöåÿõ &&
									(other as éùáàöåÿõ).ùâöþ)
							{
								êèïìöðùäôáíç entry = new êèïìöðùäôáíç();

								entry.ëòíéäòîèûðâ = target;
								entry.ñïçúäæéþåúîÿ = other;

								if (main.network.core.lowBandwidth ||
										main.network.core.NodeIsRouted(other.îòõóçëéðö))
								{
									// Shifting left and adding one maps a value v to 2v+1, e.g. 4
									// becomes 9. This happens only on low bandwidth or when the
									// other object's node is routed.
									entry.ãâõö <<= 1;
									entry.ãâõö++;
								}

								ëâüþÿñäòêöþþü.Add(entry);
							}
						}
					}
				}

				íòàêâäèåðíäåíêäüíîñ =
					now +
					5;
			}

			// Incremented once per call, after all the timed work.
			æáóëèøóâø++;
		}

		/// <summary>
		/// Static tables map short keys to delegate instances; most have only the key 10001.
		/// </summary>
		private static Dictionary<short, ùðúíÿãîûïñÿüüêéêðîùø> éáíéùðâööôâäïôøëäìóøíòðë
		= new Dictionary<short, ùðúíÿãîûïñÿüüêéêðîùø>
		{
				{ 10001, new ùðúíÿãîûïñÿüüêéêðîùø(óãòøëüðùíûèûíöíéûâäêô) },
		};

		private static Dictionary<short, èùúøëèãâãâóãêûòëáïóð> þüèòùæòðëïèïéçîöàæïõäöøí
		= new Dictionary<short, èùúøëèãâãâóãêûòëáïóð>
		{
				{ 10001, new èùúøëèãâãâóãêûòëáïóð(éíöõùêòàùàùãâæïêùüàéò) },
		};

		private static Dictionary<short, ãóøäóéõííóèâëùèûàîûõ> áþùéùôëùÿïéùðþàòëúðëûôöô
		= new Dictionary<short, ãóøäóéõííóèâëùèûàîûõ>
		{
				{ 10001, new ãóøäóéõííóèâëùèûàîûõ(öîæâçïÿíéêêëàùìçñùàöö) },
		};

		private static Dictionary<short, ììöçñùëäûõçöïö> æÿéäøæäããôúåÿúöæôë
		= new Dictionary<short, ììöçñùëäûõçöïö>
		{
				{ 10011, new ììöçñùëäûõçöïö(èôøÿìãèéìñéþåûù) },
		};

		private static Dictionary<short, ùôùïñêêùûðäæúâãéùáòëìèçéõ> äïñúæêøõèâãõðëüôïòþíòííåêâõõê
		= new Dictionary<short, ùôùïñêêùûðäæúâãéùáòëìèçéõ>
		{
				{ 10001, new ùôùïñêêùûðäæúâãéùáòëìèçéõ(ûôÿïóøüâêêçÿøöüôîöóåÿþùñãã) },
		};

		private static Dictionary<short, øëéñìúñââëàéæéíìüóæ> àøõøúêóëðìçõïûôÿåæâæåôá
		= new Dictionary<short, øëéñìúñââëàéæéíìüóæ>
		{
				{ 10001, new øëéñìúñââëàéæéíìüóæ(áöùâäéöñøùøûêîíõìåðð) },
		};

		private static Dictionary<short, ãïîñøôéäïóóíôëõé> ùüðôîæÿòùìëáöêäïõâîã
		= new Dictionary<short, ãïîñøôéäïóóíôëõé>
		{
				{ 10001, new ãïîñøôéäïóóíôëõé(þíéùñîáÿæãáéùêöõé) },
				{ 10002, new ãïîñøôéäïóóíôëõé(íòïââôôáþðûïñüåðô) },
		};

		private static Dictionary<short, ëæøùàþíèæèòùðõðë> ñõãÿÿÿøãþõîøìðúøðóæå
		= new Dictionary<short, ëæøùàþíèæèòùðõðë>
		{
				{ 10001, new ëæøùàþíèæèòùðõðë(òñáêìãáûúüèëöåéïá) },
		};

		/// <summary>
		/// The only table with three keys: 10001, 10002 and 10011 select ReadAltitudeOnly,
		/// ReadCompact and ReadFull.
		/// </summary>
		private static Dictionary<short, øùçùáíÿööáõéâîæþá> ûèåìõþôîùëúæðåïàæåìþù
		= new Dictionary<short, øùçùáíÿööáõéâîæþá>
		{
				{ 10001, new øùçùáíÿööáõéâîæþá(ReadAltitudeOnly) },
				{ 10002, new øùçùáíÿööáõéâîæþá(ReadCompact) },
				{ 10011, new øùçùáíÿööáõéâîæþá(ReadFull) },
		};

		private static Dictionary<short, êïùçúäîò> éíìëîâþðñîçñ
		= new Dictionary<short, êïùçúäîò>
		{
				{ 10001, new êïùçúäîò(ùåòôôöôâõ) },
		};

		private static Dictionary<short, ëíôäèâãþêêò> ïõîàäöùíüóõñúøà
		= new Dictionary<short, ëíôäèâãþêêò>
		{
				{ 10001, new ëíôäèâãþêêò(òðõîèãäãèåïè) },
		};

		/// <summary>
		/// Packs a source snapshot into shorts. The first three fields scale 0..1 to 0..16384. The
		/// last two map 0..1 to -16384..16384, e.g. 0.5 becomes 0 and 1.0 becomes 16384.
		/// </summary>
		public class þôôæîéàîÿìøÿùêóùùåôîã
		{
			public short ãîäñöï, ìãÿëÿòùñ, ìùïåàøê, æáæñíèðíí, äöâúñøúñïè;

			public þôôæîéàîÿìøÿùêóùùåôîã()
			{
			}

			public þôôæîéàîÿìøÿùêóùùåôîã(ref ñêúîèùüçòîêèçûüï source)
			{
				ãîäñöï = (short)(source.ãîäñöï * 16384);
				ìãÿëÿòùñ = (short)(source.ìãÿëÿòùñ * 16384);
				ìùïåàøê = (short)(source.ìùïåàøê * 16384);
				æáæñíèðíí = (short)((source.æáæñíèðíí * 32768) - 16384);
				äöâúñøúñïè = (short)((source.äöâúñøúñïè * 32768) - 16384);
			}
		}

		public class çúâÿúãåéáãñâëìú
		{
			public short ñàüöçòäêûêþø, ôöîòôðãñöûö, áúôÿëöùêëò, áïþàôóðÿ, þüéï, ôçëå;

			public çúâÿúãåéáãñâëìú()
			{
			}

			/// <summary>
			/// Scales each of the six fields by 16384, so 1.0 becomes 16384 and 0.25 becomes 4096.
			/// </summary>
			public çúâÿúãåéáãñâëìú(ref çþàùþðÿíþë source)
			{
				ñàüöçòäêûêþø = (short)(source.ñàüöçòäêûêþø * 16384);
				ôöîòôðãñöûö = (short)(source.ôöîòôðãñöûö * 16384);
				áúôÿëöùêëò = (short)(source.áúôÿëöùêëò * 16384);
				áïþàôóðÿ = (short)(source.áïþàôóðÿ * 16384);
				þüéï = (short)(source.þüéï * 16384);
				ôçëå = (short)(source.ôçëå * 16384);
			}
		}

		public class éôåèéõõññòììáçóôÿï
		{
			public short îóùðòöï, àøõáúâöóó, íöìôäåçëâ, ñøåõÿæêüð,
							êáôêíâìëî, ôðèäüâþï, òéïøçæôö, ëãèæðöõñ,
							ûôùðìíòë, âòãäíþåñêæ, êúòñîèÿïêÿ, ùúàéíüþåúà,
							îìòêãþöüðà, ïöåöû, úôæóè, æñàëô, åáþàï;

			public éôåèéõõññòììáçóôÿï()
			{
			}

			public éôåèéõõññòììáçóôÿï(ref éòäëúðÿðïñëðâ source)
			{
				// The first field becomes 0 or 1 by a 0.5 threshold, e.g. 0.6 gives 1. The
				// remaining sixteen fields are scaled by 16384.
				îóùðòöï = (short)(source.îóùðòöï > 0.5f ? 1 : 0);
				àøõáúâöóó = (short)(source.àøõáúâöóó * 16384);
				íöìôäåçëâ = (short)(source.íöìôäåçëâ * 16384);
				ñøåõÿæêüð = (short)(source.ñøåõÿæêüð * 16384);
				êáôêíâìëî = (short)(source.êáôêíâìëî * 16384);
				ôðèäüâþï = (short)(source.ôðèäüâþï * 16384);
				òéïøçæôö = (short)(source.òéïøçæôö * 16384);
				ëãèæðöõñ = (short)(source.ëãèæðöõñ * 16384);
				ûôùðìíòë = (short)(source.ûôùðìíòë * 16384);
				âòãäíþåñêæ = (short)(source.âòãäíþåñêæ * 16384);
				êúòñîèÿïêÿ = (short)(source.êúòñîèÿïêÿ * 16384);
				ùúàéíüþåúà = (short)(source.ùúàéíüþåúà * 16384);
				îìòêãþöüðà = (short)(source.îìòêãþöüðà * 16384);
				ïöåöû = (short)(source.ïöåöû * 16384);
				úôæóè = (short)(source.úôæóè * 16384);
				æñàëô = (short)(source.æñàëô * 16384);
				åáþàï = (short)(source.åáþàï * 16384);
			}
		}

		/// <summary>
		/// Latitude and longitude are in radians and altitude is in metres, as the conversions in
		/// the tick method show; the three angles are also in radians.
		/// </summary>
		public class èåì
		{
			public double òôñïïûíã, âééÿûñüïû, ôãëóíøúì;
			public float ãèùåñ, ùùåú, ëðççøøã;
		}

		public class ìâü
		{
			public float x;
			public float y;
			public float z;
			public float øâúõçíïå;
			public float ðõïëíöèò;
			public float çüùðüñëî;
			public float äôàìùñöÿñõàõâ;
			public float öíøöíþùõôäñéÿ;
			public float øêäðõèÿääåêàè;
		}

		public class ãúä
		{
			public Owner owner;

			/// <summary>
			/// uint.MaxValue marks an unassigned id. òêùåóàì turns true only when þÿôôø gets a real
			/// value, as the id constructor does.
			/// </summary>
			public uint þêðíñ = uint.MaxValue;
			public uint þÿôôø = uint.MaxValue;

			public ushort îòõóçëéðö;
			public Substitution.Type matchType;

			public int øïúéøåøéÿù;

			public bool ëòúûøçôñäåñèîéú;

			public bool èñìãôòñà
			{
				get
				{
					return ðáçéõøúöñÿöû > 0;
				}
			}

			public bool ôöòéùøãü
			{
				get
				{
					return ÿâìôáóå > 0;
				}
			}

			public bool øùõõñã;

			public bool òêùåóàì
			{
				get
				{
					return þÿôôø != uint.MaxValue;
				}
			}

			public double ááåðéîâéæõ;

			public bool åíîûîëâþú;

			public string ìèÿþàñëòìü = "";
			public string åùîõçèâíâñ = "";

			public int çåøëâôèú = 1;

			public uint[] åèìðíìöïîà = new uint[4];

			public double ðáçéõøúöñÿöû, îîíäâéòõõùê, ñìõíìâàæéå,
					ÿâìôáóå;

			/// <summary>
			/// True for æãùúÿæë and íîåìôçãü owners, the two owners set by the user-id constructor.
			/// </summary>
			public bool úäöñôãäå
			{
				get
				{
					return owner == Owner.æãùúÿæë || owner == Owner.íîåìôçãü;
				}
			}

			public enum Owner { öø, æãùúÿæë, ðõä, íîåìôçãü, éæöãèöúôèþà };

			public þàâôåã ùñîñÿøëâ;

			public èåì õúääçãøçêïû = new èåì();
			public èåì èëóóûéîïþúå = new èåì();

			public ìâü ñùïòæèåçéáü = new ìâü();

			public èåì ïõèëõøáà
			{
				get
				{
					// Returns the èëóóûéîïþúå position for a remote-owned object with ðáçéõøúöñÿöû
					// above zero. Otherwise it returns õúääçãøçêïû if ÿâìôáóå is above zero, and
					// null if neither holds, so callers must handle null.
					if (úäöñôãäå && èñìãôòñà)
					{
						return èëóóûéîïþúå;
					}
					else if (ôöòéùøãü)
					{
						return õúääçãøçêïû;
					}

					return null;
				}
			}

			public bool íûóèëÿ;

			public Recorder.ãúä öîÿïëþâöøíñ;

			public bool éáòììôîéóôÿàíåóüìüþ;
			public bool äìéëëîôåþàõôõäöþçàíçìÿ;
			public bool øêïàìæèìüãïðòîüð;

			public ãúä()
			{
			}

			/// <summary>
			/// Sets the sim object id, which makes òêùåóàì true. Both model strings come from the
			/// model, and the owner is ðõä.
			/// </summary>
			public ãúä(uint objectId, èðåðæóçäëïàûÿ model)
			{
				this.þÿôôø = objectId;

				ìèÿþàñëòìü = model.ùíéæü;
				åùîõçèâíâñ = model.ùíéæü;

				owner = ãúä.Owner.ðõä;
			}

			public ãúä(ushort userId, uint objectKey)
			{
				// A user id of 0 gives owner íîåìôçãü with åíîûîëâþú true and íûóèëÿ false; any
				// other id gives æãùúÿæë with the reverse. The three flags start true.
				owner = userId == 0 ? Owner.íîåìôçãü : Owner.æãùúÿæë;

				éáòììôîéóôÿàíåóüìüþ = true;
				äìéëëîôåþàõôõäöþçàíçìÿ = true;
				øêïàìæèìüãïðòîüð = true;

				this.îòõóçëéðö = userId;
				this.þêðíñ = objectKey;

				åíîûîëâþú = userId == 0;

				íûóèëÿ = userId != 0;
			}
		}

		public class Control
		{
			public àçïìû ãóõëëüøà;
			public bool åëþÿîòàâ;
			public int ÿòòãåôôÿîô;
			public bool æéëâüâããþò;
			public int îëèéôâÿçúøô;
			public bool üãâüïïãóõÿå;

			public Control(àçïìû type, int value, int extra)
			{
				ãóõëëüøà = type;
				ÿòòãåôôÿîô = value;

				// åëþÿîòàâ is true only for the listed àçïìû values and false for all others. The
				// remaining fields keep their defaults.
				switch (type)
				{
					case àçïìû.ùùöôíùîôâüèäëò:
					case àçïìû.åóôòùóóòòððûãòàèü:
					case àçïìû.äåøüèñìáôçãùññíðùå:
					case àçïìû.ôÿüüàïæûúîàëûðòôâé:
					case àçïìû.çòãñèûåâïñíñïðôççæ:
					case àçïìû.îõòúâúíìæíèòêòþûôô:
					case àçïìû.ðôñêÿèêþóîäâûû:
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
					case àçïìû.ûåöîëääèîõôñéûû:
					case àçïìû.äôëÿæüêäüöäüîðè:
					case àçïìû.çîâãæàúüüûÿìõüá:
					case àçïìû.éêøìáïüãìðëòéèù:
					case àçïìû.ååîñôïêíüäûë:
					case àçïìû.øöêéëëáéòëùë:
					case àçïìû.ìëõïùíéùôëùñ:
					case àçïìû.èúöäøúèçôùüõ:
					case àçïìû.úòçïïáõûèäëâäüîñ:
					case àçïìû.íäþäçææþîóêóëüüçõ:
					case àçïìû.üôåõëüòõõïãáçÿóÿüû:
					case àçïìû.óûàîùóìÿøïöøâåâëöë:
					case àçïìû.òæèùûçèéâóïþçãüüïï:
					case àçïìû.ñüèâùøêþöæóóïåâæçù:
					case àçïìû.áûáçõòøúûçÿñîùþöæëûþ:
					case àçïìû.àðñõùòçúäñùÿø:
					case àçïìû.óïñïìþóïîà:
						åëþÿîòàâ = true;
						break;
					default:
						åëþÿîòàâ = false;
						break;
				}
			}
		}

		public abstract partial class éùáàöåÿõ : ãúä
		{
			/// <summary>
			/// Read by the pair list rebuild: only æãùúÿæë-owned aircraft with this set become the
			/// second half of a pair.
			/// </summary>
			public bool ùâöþ;

			public byte üúãêïâäîîóãè;

			public éòäëúðÿðïñëðâ ÿòòãåôôÿîô;

			public éòäëúðÿðïñëðâ îëèéôâÿçúøô;

			public éôåèéõõññòììáçóôÿï èèêÿèùøêáíçöãóì;

			public ïäêóáõàåìêùáâêå ìüòçøðíæõïðâ;

			public bool íìâêåõèþÿèàâúêùáö;

			public åüøíçëêùñáîê localFuel;

			public bool ìðâûÿÿæðåüöáéÿ;

			public ïïèåÿõèäâñôêâíö localPayload;

			public bool öâéàîøóâåðÿóìéõóä;

			public bool ûèíôéð;

			public float êèàøøöêèóÿðïîú;
		}
	}
}
