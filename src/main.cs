/*
 * Swaps the user's aircraft with another aircraft and back, forwards per-object values and weather
 * to the simulator, and issues one-shot SimConnect data requests for tracked objects.
 * øéóéúèéçíÿííá saves the user aircraft's position, motion, state, camera, fuel and payload into
 * shared saved* fields, copies the chosen aircraft onto it and removes the original. òöáûùâþøöàïôá
 * is its counterpart: it runs only while flyingAircraft is set, writes the saved values back and
 * resets that aircraft. The scan methods loop over aircrafts and request data only for objects
 * that pass owner, broadcast, recording or control checks, each guarded by a
 * COMException/Exception catch.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
/*===============*/
	public partial class ðõä
	{
		public bool øéóéúèéçíÿííá(éùáàöåÿõ aircraft)
		{
			if (aircraft.owner != ãúä.Owner.éæöãèöúôèþà)
			{
				// When aircraft is null, target becomes null and the inner block is skipped, so
				// the method returns false.
				èåì target = (aircraft != null)
					? aircraft.ïõèëõøáà
					: null;

				if ((userAircraft != null) && userAircraft.ôöòéùøãü && (target != null))
				{
					// The flag is kept in àñâãàþáðñæôâùú and the three flags below are set true;
					// òöáûùâþøöàïôá restores the first and clears the other three.
					àñâãàþáðñæôâùú = userAircraft.åíîûîëâþú;
					userAircraft.åíîûîëâþú = false;
					userAircraft.éáòììôîéóôÿàíåóüìüþ = true;
					userAircraft.äìéëëîôåþàõôõäöþçàíçìÿ = true;
					userAircraft.øêïàìæèìüãïðòîüð = true;

					ñøãâæîöáæðè(userAircraft);

					// save position
					èåì pos = userAircraft.õúääçãøçêïû;
					ìâü spd = userAircraft.ñùïòæèåçéáü;
					savedPosition.âééÿûñüïû = pos.âééÿûñüïû;
					savedPosition.òôñïïûíã = pos.òôñïïûíã;
					savedPosition.ôãëóíøúì = pos.ôãëóíøúì;
					savedPosition.ãèùåñ = pos.ãèùåñ;
					savedPosition.ëðççøøã = pos.ëðççøøã;
					savedPosition.ùùåú = pos.ùùåú;
					// Both triples from spd go through øäñäõøôëå with the same three pos fields
					// before being stored; the three remaining spd fields are copied as they are.
					þàâôåã v = new þàâôåã(spd.x, spd.y, spd.z).øäñäõøôëå(pos.ùùåú, pos.ãèùåñ, pos.ëðççøøã);
					þàâôåã a = new þàâôåã(spd.äôàìùñöÿñõàõâ, spd.öíøöíþùõôäñéÿ, spd.øêäðõèÿääåêàè).øäñäõøôëå(pos.ùùåú, pos.ãèùåñ, pos.ëðççøøã);
					savedAircraft.ôíìôöçìôê = v.x;
					savedAircraft.áôçùæþãôã = v.y;
					savedAircraft.æðþâäâìäô = v.z;
					savedAircraft.æþöäùêÿûãõôåòøúü = spd.øâúõçíïå;
					savedAircraft.èàÿõèéåêûùôæèìåñ = spd.ðõïëíöèò;
					savedAircraft.îéúùæøóâêôéêüìëñ = spd.çüùðüñëî;
					savedAircraft.äôàìùñöÿñõàõâ = a.x;
					savedAircraft.öíøöíþùõôäñéÿ = a.y;
					savedAircraft.øêäðõèÿääåêàè = a.z;
					savedAircraftState = userAircraft.ÿòòãåôôÿîô;
					savedCameraState = userAircraft.åèìðíìöïîà;
					savedAircraftFuel = userAircraft.localFuel;
					savedAircraftPayload = userAircraft.localPayload;

					// The chosen aircraft's values are applied in a fixed order: motion, state,
					// camera, fuel, payload, two plain fields, then position.
					UpdateObject(userAircraft, target, aircraft.ñùïòæèåçéáü);
					ñàéæüôãççìûèëå(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref aircraft.îëèéôâÿçúøô, new éôåèéõõññòììáçóôÿï(ref aircraft.îëèéôâÿçúøô),
						true, true, true);
					UpdateObject(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref aircraft.åèìðíìöïîà);
					ñàéæüôãççìûèëå(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref aircraft.localFuel, true);
					ñàéæüôãççìûèëå(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref aircraft.localPayload, true);
					userAircraft.îîíäâéòõõùê = aircraft.îîíäâéòõõùê;

					userAircraft.ðáçéõøúöñÿöû = aircraft.ðáçéõøúöñÿöû;
					userAircraft.ñìõíìâàæéå = aircraft.ñìõíìâàæéå;

					// position must be last
					pos = userAircraft.èëóóûéîïþúå;
					pos.òôñïïûíã = target.òôñïïûíã;
					pos.âééÿûñüïû = target.âééÿûñüïû;
					pos.ôãëóíøúì = target.ôãëóíøúì;
					pos.ãèùåñ = target.ãèùåñ;
					pos.ùùåú = target.ùùåú;
					pos.ëðççøøã = target.ëðççøøã;

					// Set before RemoveObject, so òöáûùâþøöàïôá can later reset this aircraft even
					// though it is no longer in the object list.
					flyingAircraft = aircraft;

					RemoveObject(aircraft);
					// The removal is sent to the network only for broadcast objects while the core
					// is connected.
					if (IsBroadcast(aircraft) && main.network.core.IsConnected)
					{
						main.network.SendRemoveObject(aircraft.þÿôôø);
					}

					return true;
				}
			}
			return false;
		}

		public void òöáûùâþøöàïôá()
		{
			// With no earlier successful swap, flyingAircraft is null and the call does nothing.
			if (flyingAircraft != null)
			{
				if (userAircraft != null)
				{
					// The saved* fields are written in the same order they were taken. If
					// userAircraft is gone, only the reset of the flown aircraft happens.
					ñøãâæîöáæðè(userAircraft);
					UpdateObject(userAircraft, ref savedPosition);
					UpdateObject(userAircraft, ref savedAircraft);
					ñàéæüôãççìûèëå(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref savedAircraftState, new éôåèéõõññòììáçóôÿï(ref savedAircraftState),
						true, true, true);
					UpdateObject(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref savedCameraState);
					ñàéæüôãççìûèëå(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref savedAircraftFuel, true);
					ñàéæüôãççìûèëå(userAircraft.îòõóçëéðö, userAircraft.þêðíñ, ref savedAircraftPayload, true);

					userAircraft.åíîûîëâþú = àñâãàþáðñæôâùú;
					userAircraft.éáòììôîéóôÿàíåóüìüþ = false;
					userAircraft.äìéëëîôåþàõôõäöþçàíçìÿ = false;
					userAircraft.øêïàìæèìüãïðòîüð = false;
				}

				éùáàöåÿõ aircraft = flyingAircraft;
				// Cleared before ResetObject, so a second call does nothing.
				flyingAircraft = null;
				ResetObject(aircraft);
			}
		}

		public void çéõöàæçûûçöä(ushort id, byte value)
		{
			// Only the first aircraft with this id whose ùâöþ flag is set is updated. With no
			// match the value is dropped.
			éùáàöåÿõ aircraft = aircrafts.Find(o => (o.îòõóçëéðö == id) && (o is éùáàöåÿõ) && ((o as éùáàöåÿõ).ùâöþ)) as éùáàöåÿõ;
			if (aircraft != null)
			{
				aircraft.üúãêïâäîîóãè = value;
			}
		}

		public void ÿëíôòóñþõé(ushort id, uint eventId, uint data)
		{
			if (simconnect != null)
			{
				éùáàöåÿõ aircraft = aircrafts.Find(o => (o.îòõóçëéðö == id) && (o is éùáàöåÿõ) && ((o as éùáàöåÿõ).ùâöþ)) as éùáàöåÿõ;
				if (aircraft != null)
				{
					// The event is sent to that aircraft's simulator object, with eventId cast to
					// the event enum, in group óêíóïæ.àñùüÿå with default flags. Nothing is sent
					// without a connection or a match.
					simconnect.TransmitClientEvent
					(
						aircraft.þÿôôø,
						(àçïìû)eventId,
						data,
						óêíóïæ.àñùüÿå,
						SIMCONNECT_EVENT_FLAG.DEFAULT
					);
				}
			}
		}

		public void àèäìôüîëòïöàãÿîøèí(éùáàöåÿõ aircraft)
		{
			trackedAircraft = aircraft;
			if (trackedAircraft != null)
			{
				// Passing null clears tracking and leaves the simulator weather as it is.
				íëöëàéøõëøôîðìûùìïòìö(trackedAircraft.ûõóëÿ);
			}
		}

		public void íëöëàéøõëøôîðìûùìïòìö(string metar)
		{
			try
			{
				if (simconnect != null)
				{
					// Global mode is set before the observation, which is sent with a "GLOB "
					// prefix followed by the METAR text.
					simconnect.WeatherSetModeGlobal();
					simconnect.WeatherSetObservation(0, @"GLOB " + metar);
					main.LogLine("METAR Update: " + metar);
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		public void íëöëàéøõëøôîðìûùìïòìö(ushort id, string metar)
		{
			// Every aircraft sharing the id receives the METAR. The simulator weather changes only
			// when one of them is the tracked aircraft.
			System.Collections.Generic.List<ãúä> list = aircrafts.FindAll(o => (o.îòõóçëéðö == id) && (o is éùáàöåÿõ));
			foreach (ãúä item in list)
			{
				if (item == trackedAircraft)
				{
					íëöëàéøõëøôîðìûùìïòìö(metar);
				}

				(item as éùáàöåÿõ).õîîâãöïùåá(metar);
			}
		}

		void àáîüñåàçÿáü()
		{
			try
			{
				if (simconnect != null)
				{
					// One request covers all object types within a 200000 metre radius.
					simconnect.RequestDataOnSimObjectType(æããùñõåî.àæäùðóååõóç, üâðòáäÿóøðï.íêóôîæõüðâïôóíë, 200000, SIMCONNECT_SIMOBJECT_TYPE.ALL);
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		// [Request Data] //

		void ããùóúåîëûòùìääù() // ScanOthers
		{
			try
			{
				if (simconnect != null)
				{
					// Each request asks for a single sample (period ONCE, limit 1). The definition
					// used depends on whether the object is an éùáàöåÿõ.
					foreach (ãúä v in aircrafts)
					{
						if (v.òêùåóàì)
						{
							// Objects with úäöñôãäå set are requested on every call.
							if (v.úäöñôãäå)
							{
								if (v is éùáàöåÿõ)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.èòòäïöüóîôüþááþãé, üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
								else
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.ìäïÿíÿãùïèåÿãíø, üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
							}
							else if ((v.owner == ãúä.Owner.éæöãèöúôèþà) || (IsBroadcast(v)) || ((main.recorder.recording) && (v.íûóèëÿ)) || (FlownControl(v) != 0))
							{
								if (v is éùáàöåÿõ)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.èòòäïöüóîôüþááþãé, üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
								else
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.éæâðçéêðõúðëüñèâëþòíîìåô, üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
							}
							else if ((ðòúõçâöéùõòóøçþìùþúâ & 0xF) == 0)
							{
								simconnect.RequestDataOnSimObject(æããùñõåî.ìäïÿíÿãùïèåÿãíø, üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
							}
						}
					}
					// The counter rises once per call, whatever the number of objects.
					ðòúõçâöéùõòóøçþìùþúâ++;
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		void æåðêêéüþèùùã()
		{
			try
			{
				if ((D3DLink.IsNA3()) && (simconnect != null))
				{
					foreach (ãúä v in aircrafts)
					{
						if ((v is éùáàöåÿõ) && (v.òêùåóàì))
						{
							// Only éùáàöåÿõ objects are considered here, and only when IsNA3
							// holds.
							if ((IsBroadcast(v)) || ((main.recorder.recording) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà) || (FlownControl(v) != 0))
							{
								// ôèëüÿ objects get one extra request before the request that
								// every qualifying aircraft gets.
								if (v is ôèëüÿ)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.ãêìôîôàõÿïé, üâðòáäÿóøðï.ãêìôîôàõÿïé, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}

								simconnect.RequestDataOnSimObject(æããùñõåî.üìóæüâüçòùãòæì, üâðòáäÿóøðï.üìóæüâüçòùãòæì, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
							}
						}
					}
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		void äåìúëøüíáóëô() // ScanMovement
		{
			try
			{
				if ((D3DLink.IsNA3()) && (simconnect != null))
				{
					foreach (ãúä v in aircrafts)
					{
						if (v.òêùåóàì)
						{
							if ((IsBroadcast(v)) || ((main.recorder.recording) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								// Every band uses the same data definition but a different request
								// id, so the reply shows which band it came from. For example, a
								// value of 10 falls in the second band (greater than 4). A value
								// of 0 or below sends nothing.
								if (v.øïúéøåøéÿù > 50)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.óêâóÿèûôíöùá, üâðòáäÿóøðï.îòóúæìûûâðâäùá, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
								else if (v.øïúéøåøéÿù > 4)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.óêâóÿèûôíöùá, üâðòáäÿóøðï.þøèôãõôùôíïîöó, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
								else if (v.øïúéøåøéÿù > 1)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.óêâóÿèûôíöùá, üâðòáäÿóøðï.íúîúçõöúûþúâé, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
								else if (v.øïúéøåøéÿù > 0)
								{
									simconnect.RequestDataOnSimObject(æããùñõåî.óêâóÿèûôíöùá, üâðòáäÿóøðï.íîúøóæìåãúóáí, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
								}
							}
						}
					}
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		void áîëéäôâèôíþ()
		{
			try
			{
				if ((D3DLink.IsNA3()) && (simconnect != null))
				{
					foreach (ãúä v in aircrafts)
					{
						if (v.òêùåóàì)
						{
							if ((IsBroadcast(v)) || ((main.recorder.recording) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								// The selection matches the movement scan but has no banding: one
								// request per qualifying object.
								simconnect.RequestDataOnSimObject(æããùñõåî.óñíïïñàãùüåèï, üâðòáäÿóøðï.óñíïïñàãùüåèï, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
							}
						}
					}
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		void øùöáæàûáòõøîáò()
		{
			try
			{
				if ((D3DLink.IsNA3()) && (simconnect != null))
				{
					foreach (ãúä v in aircrafts)
					{
						if (v.òêùåóàì)
						{
							if ((IsBroadcast(v)) || ((main.recorder.recording) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								// Here the request id áâøùüõú differs from the definition name
								// ùæìñöîþäâëäåíãñì.
								simconnect.RequestDataOnSimObject(æããùñõåî.ùæìñöîþäâëäåíãñì, üâðòáäÿóøðï.áâøùüõú, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
							}
						}
					}
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		void éæçøìãêâûøãÿëâ() // ScanInterpolatedWeather
		{
			try
			{
				// Uses the first object whose owner is öø. The request is made only when it is an
				// éùáàöåÿõ, IsNA5 holds and a connection exists.
				éùáàöåÿõ mine = aircrafts.Find(o => o.owner == ãúä.Owner.öø) as éùáàöåÿõ;
				if ((mine != null) && (D3DLink.IsNA5()) && (simconnect != null))
				{
					simconnect.WeatherRequestInterpolatedObservation(æããùñõåî.áóñìöåí,
						(float)(mine.õúääçãøçêïû.òôñïïûíã * 57.29577951308232),
						(float)(mine.õúääçãøçêïû.âééÿûñüïû * 57.29577951308232),
						(float)mine.õúääçãøçêïû.ôãëóíøúì * FeetPerMetre); // Distance must be in feet
				}
			}
			catch (COMException exc) { main.SimComException(exc); }
			catch (Exception exc) { main.LogLine(exc.Message); }
		}

		/// <summary>
		/// Reports only whether a SimConnect object exists, not whether it still responds.
		/// </summary>
		public bool ðéâóîþñîü { get { return (simconnect != null); } }

	} // ðõä
/*===============*/
} // namespace JoinFS
