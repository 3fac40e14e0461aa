using System;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
/*===============*/
	public partial class ðõä
	{
		/// <summary>
		/// Takes over a shared aircraft with the user's own aircraft and returns true only when the
		/// takeover starts. It needs an aircraft not owned by ãúä.Owner.éæöãèöúôèþà, a user
		/// aircraft whose ôöòéùøãü flag is set, and a non-null ïõèëõøáà position. Otherwise nothing
		/// is saved or changed.
		/// </summary>
		public bool øéóéúèéçíÿííá(éùáàöåÿõ aircraft)
		{
			if (aircraft.owner != ãúä.Owner.éæöãèöúôèþà)
			{
				èåì target = (aircraft != null)
					? aircraft.ïõèëõøáà
					: null;

				if ((ÿéêôéêòîúüõä != null) && ÿéêôéêòîúüõä.ôöòéùøãü && (target != null))
				{
					// This flag is stored so that òöáûùâþøöàïôá can put it back once the takeover
					// ends.
					àñâãàþáðñæôâùú = ÿéêôéêòîúüõä.åíîûîëâþú;
					ÿéêôéêòîúüõä.åíîûîëâþú = false;
					ÿéêôéêòîúüõä.éáòììôîéóôÿàíåóüìüþ = true;
					ÿéêôéêòîúüõä.äìéëëîôåþàõôõäöþçàíçìÿ = true;
					ÿéêôéêòîúüõä.øêïàìæèìüãïðòîüð = true;

					ñøãâæîöáæðè(ÿéêôéêòîúüõä);

					// save position
					èåì pos = ÿéêôéêòîúüõä.õúääçãøçêïû;
					ìâü spd = ÿéêôéêòîúüõä.ñùïòæèåçéáü;
					savedPosition.âééÿûñüïû = pos.âééÿûñüïû;
					savedPosition.òôñïïûíã = pos.òôñïïûíã;
					savedPosition.ôãëóíøúì = pos.ôãëóíøúì;
					savedPosition.ãèùåñ = pos.ãèùåñ;
					savedPosition.ëðççøøã = pos.ëðççøøã;
					savedPosition.ùùåú = pos.ùùåú;
					// Both vectors are transformed with the same three orientation values stored
					// in savedPosition. This keeps the saved motion consistent with the saved
					// attitude.
					þàâôåã v = new þàâôåã(spd.x, spd.y, spd.z).øäñäõøôëå(pos.ùùåú, pos.ãèùåñ, pos.ëðççøøã);
					þàâôåã a = new þàâôåã(spd.äôàìùñöÿñõàõâ, spd.öíøöíþùõôäñéÿ, spd.øêäðõèÿääåêàè).øäñäõøôëå(pos.ùùåú, pos.ãèùåñ, pos.ëðççøøã);
					æñåáðîÿòôàãìï.ôíìôöçìôê = v.x;
					æñåáðîÿòôàãìï.áôçùæþãôã = v.y;
					æñåáðîÿòôàãìï.æðþâäâìäô = v.z;
					æñåáðîÿòôàãìï.æþöäùêÿûãõôåòøúü = spd.øâúõçíïå;
					æñåáðîÿòôàãìï.èàÿõèéåêûùôæèìåñ = spd.ðõïëíöèò;
					æñåáðîÿòôàãìï.îéúùæøóâêôéêüìëñ = spd.çüùðüñëî;
					æñåáðîÿòôàãìï.äôàìùñöÿñõàõâ = a.x;
					æñåáðîÿòôàãìï.öíøöíþùõôäñéÿ = a.y;
					æñåáðîÿòôàãìï.øêäðõèÿääåêàè = a.z;
					savedAircraftState = ÿéêôéêòîúüõä.ÿòòãåôôÿîô;
					îèèûüèùòáüòÿçîéíûä = ÿéêôéêòîúüõä.åèìðíìöïîà;
					savedAircraftFuel = ÿéêôéêòîúüõä.localFuel;
					savedAircraftPayload = ÿéêôéêòîúüõä.localPayload;

					// The target's motion, state, fuel and payload are copied onto the user
					// aircraft before its position is set. This follows the rule given below.
					àîôãòöóòøàñå(ÿéêôéêòîúüõä, target, aircraft.ñùïòæèåçéáü);
					ñàéæüôãççìûèëå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref aircraft.îëèéôâÿçúøô, new éôåèéõõññòììáçóôÿï(ref aircraft.îëèéôâÿçúøô),
						true, true, true);
					àîôãòöóòøàñå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref aircraft.åèìðíìöïîà);
					ñàéæüôãççìûèëå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref aircraft.localFuel, true);
					ñàéæüôãççìûèëå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref aircraft.localPayload, true);
					ÿéêôéêòîúüõä.îîíäâéòõõùê = aircraft.îîíäâéòõõùê;

					ÿéêôéêòîúüõä.ðáçéõøúöñÿöû = aircraft.ðáçéõøúöñÿöû;
					ÿéêôéêòîúüõä.ñìõíìâàæéå = aircraft.ñìõíìâàæéå;

					// position must be last
					pos = ÿéêôéêòîúüõä.èëóóûéîïþúå;
					pos.òôñïïûíã = target.òôñïïûíã;
					pos.âééÿûñüïû = target.âééÿûñüïû;
					pos.ôãëóíøúì = target.ôãëóíøúì;
					pos.ãèùåñ = target.ãèùåñ;
					pos.ùùåú = target.ùùåú;
					pos.ëðççøøã = target.ëðççøøã;

					// A non-null value here marks a takeover as active. òöáûùâþøöàïôá does nothing
					// while this is null.
					äùáðñíõðúðøëæåþ = aircraft;

					îòõççåçñìòåâÿùøäîúë(aircraft);
					if (ëþæôâÿñïôéë(aircraft) && òæõéáíûä.ìÿèòøøè.ñöóóóêúúë.ðéâóîþñîü)
					{
						òæõéáíûä.ìÿèòøøè.óäùþúêïáìêñïøçïòïêüûðøò(aircraft.þÿôôø);
					}

					return true;
				}
			}
			return false;
		}

		public void òöáûùâþøöàïôá()
		{
			if (äùáðñíõðúðøëæåþ != null)
			{
				if (ÿéêôéêòîúüõä != null)
				{
					ñøãâæîöáæðè(ÿéêôéêòîúüõä);
					àîôãòöóòøàñå(ÿéêôéêòîúüõä, ref savedPosition);
					àîôãòöóòøàñå(ÿéêôéêòîúüõä, ref æñåáðîÿòôàãìï);
					ñàéæüôãççìûèëå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref savedAircraftState, new éôåèéõõññòììáçóôÿï(ref savedAircraftState),
						true, true, true);
					àîôãòöóòøàñå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref îèèûüèùòáüòÿçîéíûä);
					ñàéæüôãççìûèëå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref savedAircraftFuel, true);
					ñàéæüôãççìûèëå(ÿéêôéêòîúüõä.îòõóçëéðö, ÿéêôéêòîúüõä.þêðíñ, ref savedAircraftPayload, true);

					// This puts back the value that was saved when the takeover started.
					ÿéêôéêòîúüõä.åíîûîëâþú = àñâãàþáðñæôâùú;
					ÿéêôéêòîúüõä.éáòììôîéóôÿàíåóüìüþ = false;
					ÿéêôéêòîúüõä.äìéëëîôåþàõôõäöþçàíçìÿ = false;
					ÿéêôéêòîúüõä.øêïàìæèìüãïðòîüð = false;
				}

				éùáàöåÿõ aircraft = äùáðñíõðúðøëæåþ;
				// The marker is cleared before the callee runs, so that code already sees no
				// takeover active.
				äùáðñíõðúðøëæåþ = null;
				ðåæûüäêàüàçúöåóìÿûðî(aircraft);
			}
		}

		public void çéõöàæçûûçöä(ushort id, byte value)
		{
			// Only objects of type éùáàöåÿõ with ùâöþ set can match. An unknown id is ignored
			// silently.
			éùáàöåÿõ aircraft = îéøøìõîäðé.Find(o => (o.îòõóçëéðö == id) && (o is éùáàöåÿõ) && ((o as éùáàöåÿõ).ùâöþ)) as éùáàöåÿõ;
			if (aircraft != null)
			{
				aircraft.üúãêïâäîîóãè = value;
			}
		}

		/// <summary>
		/// Sends the event to the simulator object of the matching aircraft. Nothing is sent when
		/// there is no connection or no aircraft matches.
		/// </summary>
		public void ÿëíôòóñþõé(ushort id, uint eventId, uint data)
		{
			if (simconnect != null)
			{
				éùáàöåÿõ aircraft = îéøøìõîäðé.Find(o => (o.îòõóçëéðö == id) && (o is éùáàöåÿõ) && ((o as éùáàöåÿõ).ùâöþ)) as éùáàöåÿõ;
				if (aircraft != null)
				{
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
			// A null value clears the selection and leaves the simulator weather unchanged.
			âçðãåãòîúôîëãóë = aircraft;
			if (âçðãåãòîúôîëãóë != null)
			{
				íëöëàéøõëøôîðìûùìïòìö(âçðãåãòîúôîëãóë.ûõóëÿ);
			}
		}

		public void íëöëàéøõëøôîðìûùìïòìö(string metar)
		{
			try
			{
				if (simconnect != null)
				{
					// Global mode is set first, and the report is sent with the GLOB prefix, so
					// that one observation applies everywhere.
					simconnect.WeatherSetModeGlobal();
					simconnect.WeatherSetObservation(0, @"GLOB " + metar);
					òæõéáíûä.êøáöåÿóóåôõã("METAR Update: " + metar);
				}
			}
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		public void íëöëàéøõëøôîðìûùìïòìö(ushort id, string metar)
		{
			// Every matching aircraft stores the report. Only the selected aircraft also pushes it
			// to the simulator.
			System.Collections.Generic.List<ãúä> list = îéøøìõîäðé.FindAll(o => (o.îòõóçëéðö == id) && (o is éùáàöåÿõ));
			foreach (ãúä item in list)
			{
				if (item == âçðãåãòîúôîëãóë)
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
					// The SimConnect radius is in meters, so this requests all object types within
					// 200 km.
					simconnect.RequestDataOnSimObjectType(æããùñõåî.àæäùðóååõóç, üâðòáäÿóøðï.íêóôîæõüðâïôóíë, 200000, SIMCONNECT_SIMOBJECT_TYPE.ALL);
				}
			}
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		// [Request Data] //

		void ããùóúåîëûòùìääù() // ScanOthers
		{
			try
			{
				if (simconnect != null)
				{
					foreach (ãúä v in îéøøìõîäðé)
					{
						if (v.òêùåóàì)
						{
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
							else if ((v.owner == ãúä.Owner.éæöãèöúôèþà) || (ëþæôâÿñïôéë(v)) || ((òæõéáíûä.øÿëúààþà.åþêÿüìöûæ) && (v.íûóèëÿ)))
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
					// The counter advances once per scan even when the list is empty. This keeps
					// the every-16th-scan spacing steady.
					ðòúõçâöéùõòóøçþìùþúâ++;
				}
			}
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		void æåðêêéüþèùùã()
		{
			try
			{
				if ((üìöóæêüà.àä()) && (simconnect != null))
				{
					foreach (ãúä v in îéøøìõîäðé)
					{
						if ((v is éùáàöåÿõ) && (v.òêùåóàì))
						{
							if ((ëþæôâÿñïôéë(v)) || ((òæõéáíûä.øÿëúààþà.åþêÿüìöûæ) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								// Objects of type ôèëüÿ get one extra request, in addition to the
								// one every qualifying aircraft gets below.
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
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		void äåìúëøüíáóëô() // ScanMovement
		{
			try
			{
				if ((üìöóæêüà.àä()) && (simconnect != null))
				{
					foreach (ãúä v in îéøøìõîäðé)
					{
						if (v.òêùåóàì)
						{
							if ((ëþæôâÿñïôéë(v)) || ((òæõéáíûä.øÿëúààþà.åþêÿüìöûæ) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								// Larger values of øïúéøåøéÿù pick a different request constant.
								// The bands are above 50, 5 to 50, 2 to 4, and exactly 1. A value
								// of zero or less requests nothing.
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
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		void áîëéäôâèôíþ()
		{
			try
			{
				if ((üìöóæêüà.àä()) && (simconnect != null))
				{
					foreach (ãúä v in îéøøìõîäðé)
					{
						if (v.òêùåóàì)
						{
							if ((ëþæôâÿñïôéë(v)) || ((òæõéáíûä.øÿëúààþà.åþêÿüìöûæ) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								simconnect.RequestDataOnSimObject(æããùñõåî.óñíïïñàãùüåèï, üâðòáäÿóøðï.óñíïïñàãùüåèï, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
							}
						}
					}
				}
			}
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		void øùöáæàûáòõøîáò()
		{
			try
			{
				if ((üìöóæêüà.àä()) && (simconnect != null))
				{
					foreach (ãúä v in îéøøìõîäðé)
					{
						if (v.òêùåóàì)
						{
							if ((ëþæôâÿñïôéë(v)) || ((òæõéáíûä.øÿëúààþà.åþêÿüìöûæ) && (v.íûóèëÿ)) || (v.owner == ãúä.Owner.éæöãèöúôèþà))
							{
								simconnect.RequestDataOnSimObject(æããùñõåî.ùæìñöîþäâëäåíãñì, üâðòáäÿóøðï.áâøùüõú, v.þÿôôø, SIMCONNECT_PERIOD.ONCE, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 1);
							}
						}
					}
				}
			}
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		void éæçøìãêâûøãÿëâ() // ScanInterpolatedWeather
		{
			try
			{
				// The interpolated weather is sampled at the first aircraft owned by ãúä.Owner.öø.
				// When there is none, no request is made.
				éùáàöåÿõ mine = îéøøìõîäðé.Find(o => o.owner == ãúä.Owner.öø) as éùáàöåÿõ;
				if ((mine != null) && (üìöóæêüà.öî()) && (simconnect != null))
				{
					simconnect.WeatherRequestInterpolatedObservation(æããùñõåî.áóñìöåí,
						(float)(mine.õúääçãøçêïû.òôñïïûíã * 57.29577951308232),
						(float)(mine.õúääçãøçêïû.âééÿûñüïû * 57.29577951308232),
						(float)mine.õúääçãøçêïû.ôãëóíøúì * çèèùèáëãîââàüë); // Distance must be in feet
				}
			}
			catch (COMException exc) { òæõéáíûä.çïàçëæèôññâàøáå(exc); }
			catch (Exception exc) { òæõéáíûä.êøáöåÿóóåôõã(exc.Message); }
		}

		/// <summary>
		/// This is true only while a SimConnect session object exists.
		/// </summary>
		public bool ðéâóîþñîü { get { return (simconnect != null); } }

	} // ðõä
/*===============*/
} // namespace JoinFS
