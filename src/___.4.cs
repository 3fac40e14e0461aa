/*
 * Runs one update step of the éòè partial class and declares the data types it uses. øëìøâñ first
 * handles queued single-shot requests, clearing each after use. It then chooses an activity center
 * and radius and handles at most one pending injection of a tracked ëâé at a time. Next it
 * refreshes the user object's three flags and runs a chain of timers, each kept as a next due time
 * on the áÿèøûéìéçóå clock. ëâé holds per-object state, including an id that stays uint.MaxValue
 * until assigned and a distance that the periodic sweep writes and the injection search reads.
 */
using System;
using àåôþìâöæä;
using System.Collections.Generic;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class éòè
	{
		/// <summary>
		/// Ends by ticking öñãëåú and counting the call in íæáâáùüùî, so each call is one step of
		/// the loop. Queued requests are handled first, and each field is cleared after use so it
		/// acts once.
		/// </summary>
		public void øëìøâñ()
		{
			// The METAR string is forwarded and logged only when öëüäîøñññà exists, but it is
			// cleared either way, so a request made while öëüäîøñññà is null is dropped rather
			// than retried.
			if (this.àáëðÿäìùæìîêä != null)
			{
				if (this.öëüäîøñññà != null)
				{
					this.öëüäîøñññà.ÿìáüòúçççõ(this.àáëðÿäìùæìîêä);
					this.ÿíöãðüñö.þëììóóíëíæìì("METAR Update '" + this.àáëðÿäìùæìîêä + "'");
				}
				this.àáëðÿäìùæìîêä = null;
			}
			if (this.øïåîïìóéúúïéâî != null)
			{
				this.îìâùáöûæùóîìóó(this.øïåîïìóéúúïéâî);
				this.øïåîïìóéúúïéâî = null;
			}
			if (this.ùóôòöãùáúêóùð != null)
			{
				this.âòçìþæóùîóðþá(this.ùóôòöãùáúêóùð);
				this.ùóôòöãùáúêóùð = null;
			}
			if (this.õèíõöõëþàúëçë)
			{
				this.õèíõöõëþàúëçë = false;
				this.ôûüåçäüöÿìàâá();
			}
			if (this.ëçíëæáêÿùïÿèñâ != null)
			{
				this.ôàþüúêéåõòÿàÿúïÿðúìê(this.ëçíëæáêÿùïÿèñâ);
				this.ëçíëæáêÿùïÿèñâ = null;
			}
			if (this.âñôàêïñâòùöþôãöìääíâð)
			{
				this.ìáëÿäãàøüòüöá();
				this.âñôàêïñâòùöþôãöìääíâð = false;
			}
			// Runs ëïñîèúãøÿóèñíñå at most twice in total, at least 10 clock units apart. After
			// each run the due time moves to now + 10 and the counter rises, e.g. runs at t=0 and
			// t=10, then no more once the counter reaches 2.
			if (this.ÿíöãðüñö.áÿèøûéìéçóå > this.îâüùñûáêêóüüòôüõøìï && this.õöìóïæúâþåïåðäíåéöúã < 2)
			{
				this.ëïñîèúãøÿóèñíñå();
				this.õöìóïæúâþåïåðäíåéöúã++;
				this.îâüùñûáêêóüüòôüõøìï = this.ÿíöãðüñö.áÿèøûéìéçóå + 10.0;
			}
			if (this.öëüäîøñññà != null)
			{
				this.öëüäîøñññà.õéôâóêåñðá();
			}
			// The center defaults to 0,0. It comes from the user object's àæóöõèãöüîö if that
			// object exists, else from the first entry's çäõãûèùùúùæ. The radius is the
			// "ActivityCircle" setting (default 40), compared with distances scaled by
			// 0.00053995680346, the metres-to-nautical-miles factor.
			double latitude = 0.0;
			double longitude = 0.0;
			double activityRadius = (double)èúìíêîñû.ReadInt32("ActivityCircle", 40);
			if (this.çüèûóèçìóöåæ != null)
			{
				latitude = this.çüèûóèçìóöåæ.àæóöõèãöüîö.ññóúíþëç;
				longitude = this.çüèûóèçìóöåæ.àæóöõèãöüîö.ñàÿòçüëüé;
			}
			else if (this.éíîÿãîóæüú.Count > 0)
			{
				latitude = this.éíîÿãîóæüú[0].çäõãûèùùúùæ.ññóúíþëç;
				longitude = this.éíîÿãîóæüú[0].çäõãûèùùúùæ.ñàÿòçüëüé;
			}
			// With no user object and "Atc" set to 1, a known airport replaces the center. Its
			// coordinates are clamped to ±90 and ±180 degrees and then multiplied by pi/180 into
			// radians. An unknown code keeps the earlier center.
			if (this.çüèûóèçìóöåæ == null && èúìíêîñû.ReadInt32("Atc", 0) == 1)
			{
				string airport = èúìíêîñû.ReadString("AtcAirport", 4).ToUpper();
				if (this.ÿíöãðüñö.âüæùúãõêôÿç.ContainsKey(airport))
				{
					latitude = Math.Min(90.0, Math.Max(-90.0, (double)this.ÿíöãðüñö.âüæùúãõêôÿç[airport].ññóúíþëç)) * 0.017453292519943295;
					longitude = Math.Min(180.0, Math.Max(-180.0, (double)this.ÿíöãðüñö.âüæùúãõêôÿç[airport].ñàÿòçüëüé)) * 0.017453292519943295;
				}
			}
			// Only one injection is in flight at a time. æéãùñâàòêëþþþæ stays set until it is
			// cleared elsewhere or until the 60-unit deadline passes. At the deadline the timeout
			// is logged and ôíàïëôúàìôæú is called on the entry.
			if (this.æéãùñâàòêëþþþæ != null)
			{
				if (this.ÿíöãðüñö.áÿèøûéìéçóå > this.çûàüçóöáþäñûîêïåþôáöàäðò)
				{
					if (this.æéãùñâàòêëþþþæ is éòè.êáôâëóîö)
					{
						êáôâëóîö aircraft = this.æéãùñâàòêëþþþæ as êáôâëóîö;
						this.ÿíöãðüñö.þëììóóíëíæìì(string.Concat(new string[]
						{
							"ERROR - No response injecting aircraft '",
							aircraft.çëêàûòàì,
							"' - User '",
							(aircraft.owner == ëâé.Owner.äïùúöóà) ? aircraft.þõùéâçëøí.ToString() : "Me",
							"' - Sub '",
							this.æéãùñâàòêëþþþæ.çäòùúåóç,
							"'"
						}));
					}
					else
					{
						this.ÿíöãðüñö.þëììóóíëíæìì("ERROR - No response injecting object - User '" + ((this.æéãùñâàòêëþþþæ.owner == ëâé.Owner.äïùúöóà) ? this.æéãùñâàòêëþþþæ.þõùéâçëøí.ToString() : "Me") + "' - Sub '" + this.æéãùñâàòêëþþþæ.çäòùúåóç + "'");
					}
					this.ôíàïëôúàìôæú(this.æéãùñâàòêëþþþæ);
					this.æéãùñâàòêëþþþæ = null;
				}
			}
			else if (this.üêåëàüèéá)
			{
				// Takes the first entry that is not üô-owned, has no id yet, is not ÿéëìîë, passes
				// both log checks, is not âïûéúæîúéãõéöêò, and lies inside the radius. An entry
				// never measured still holds float.MaxValue, so it fails the radius test.
				this.æéãùñâàòêëþþþæ = this.éíîÿãîóæüú.Find((ëâé o) => o.owner != ëâé.Owner.üô && !o.øõâãêøê && !o.ÿéëìîë && !this.ÿíöãðüñö.log.ééûôîçèêöç(o.þõùéâçëøí) && !this.ÿíöãðüñö.log.ïêãêúïäõìú(o.æåèõâõçåôÿ) && o != this.âïûéúæîúéãõéöêò && (double)o.üàâêåûúè * 0.00053995680346 < activityRadius);
				if (this.æéãùñâàòêëþþþæ != null)
				{
					// With öëüäîøñññà present, the request goes out and the entry stays pending
					// until a reply or the 60-unit deadline above.
					if (this.öëüäîøñññà != null)
					{
						this.çûàüçóöáþäñûîêïåþôáöàäðò = this.ÿíöãðüñö.áÿèøûéìéçóå + 60.0;
						this.úôóþúçíïïæúâ(this.æéãùñâàòêëþþþæ, this.æéãùñâàòêëþþþæ.æåèõâõçåôÿ, this.æéãùñâàòêëþþþæ.äûâîèñìò);
						if (this.æéãùñâàòêëþþþæ is éòè.êáôâëóîö)
						{
							êáôâëóîö injectedAircraft = this.æéãùñâàòêëþþþæ as êáôâëóîö;
							this.ÿíöãðüñö.þëììóóíëíæìì(string.Concat(new string[]
							{
								"Injecting aircraft '",
								injectedAircraft.çëêàûòàì,
								"' - User '",
								(injectedAircraft.owner == ëâé.Owner.äïùúöóà) ? injectedAircraft.þõùéâçëøí.ToString() : "Me",
								"' - Model '",
								this.æéãùñâàòêëþþþæ.æåèõâõçåôÿ,
								"' - Sub '",
								this.æéãùñâàòêëþþþæ.çäòùúåóç,
								"'"
							}));
						}
						else
						{
							this.ÿíöãðüñö.þëììóóíëíæìì("Injecting object - User '" + ((this.æéãùñâàòêëþþþæ.owner == ëâé.Owner.äïùúöóà) ? this.æéãùñâàòêëþþþæ.þõùéâçëøí.ToString() : "Me") + "' - Model '" + this.æéãùñâàòêëþþþæ.æåèõâõçåôÿ + "' - Sub '" + this.æéãùñâàòêëþþþæ.çäòùúåóç + "'");
						}
						this.öëüäîøñññà.îäêìîíñòåîêà(this.æéãùñâàòêëþþþæ);
					}
					else
					{
						// Without öëüäîøñññà, the id comes straight from öñãëåú, based on the
						// entry's distance. A result of uint.MaxValue skips the send and the log,
						// leaving the entry without an id so a later search can pick it again.
						// Either way the pending slot is cleared at once.
						this.æéãùñâàòêëþþþæ.ôåüûö = this.öñãëåú.îàóüøþêûðæóíâù(this.æéãùñâàòêëþþþæ.üàâêåûúè);
						if (this.æéãùñâàòêëþþþæ.ôåüûö != uint.MaxValue)
						{
							this.úôóþúçíïïæúâ(this.æéãùñâàòêëþþþæ, this.æéãùñâàòêëþþþæ.æåèõâõçåôÿ, this.æéãùñâàòêëþþþæ.äûâîèñìò);
							if (this.æéãùñâàòêëþþþæ is éòè.êáôâëóîö)
							{
								êáôâëóîö placedAircraft = this.æéãùñâàòêëþþþæ as êáôâëóîö;
								this.ÿíöãðüñö.þëììóóíëíæìì(string.Concat(new string[]
								{
									"Injecting aircraft '",
									placedAircraft.çëêàûòàì,
									"' - User '",
									(placedAircraft.owner == ëâé.Owner.äïùúöóà) ? placedAircraft.þõùéâçëøí.ToString() : "Me",
									"' - Model '",
									this.æéãùñâàòêëþþþæ.æåèõâõçåôÿ,
									"' - Sub '",
									this.æéãùñâàòêëþþþæ.çäòùúåóç,
									"'"
								}));
							}
							else
							{
								this.ÿíöãðüñö.þëììóóíëíæìì("Injecting object - User '" + ((this.æéãùñâàòêëþþþæ.owner == ëâé.Owner.äïùúöóà) ? this.æéãùñâàòêëþþþæ.þõùéâçëøí.ToString() : "Me") + "' - Model '" + this.æéãùñâàòêëþþþæ.æåèõâõçåôÿ + "' - Sub '" + this.æéãùñâàòêëþþþæ.çäòùúåóç + "'");
							}
						}
						this.æéãùñâàòêëþþþæ = null;
					}
				}
			}
			double now = this.ÿíöãðüñö.áÿèøûéìéçóå;
			if (this.çüèûóèçìóöåæ != null)
			{
				bool enabledA;
				bool enabledB;
				bool enabledC;
				// When âïûéúæîúéãõéöêò exists, the three flags are the inverse of its fields;
				// otherwise they come from settings.
				if (this.âïûéúæîúéãõéöêò != null)
				{
					enabledA = !this.âïûéúæîúéãõéöêò.èüùãæçúêûõàôîâðþûòíü;
					enabledB = !this.âïûéúæîúéãõéöêò.åóõûöéäÿåêëôøíùæäöìæüøã;
					enabledC = !this.âïûéúæîúéãõéöêò.äåãìçàæôþààéçæîÿî;
				}
				else
				{
					enabledA = this.ÿíöãðüñö.ðéäóúàë.óäùñíáøùõåúõåîÿâéîê.ðëëåü();
					enabledB = this.ÿíöãðüñö.ðéäóúàë.äáÿÿôãòçäóûàþôãæîúèáîí.ðëëåü();
					enabledC = this.ÿíöãðüñö.ðéäóúàë.èòóúóâëçûãêâöïòî.ðëëåü();
				}
				// âáþùãíîéûôñ runs only when the first flag changes from false to true, so it
				// fires once per enabling rather than on every tick.
				if (!this.çüèûóèçìóöåæ.ôíûèèóôãòõòòìþàâóðò & enabledA)
				{
					this.âáþùãíîéûôñ(this.çüèûóèçìóöåæ);
				}
				this.çüèûóèçìóöåæ.ôíûèèóôãòõòòìþàâóðò = enabledA;
				this.çüèûóèçìóöåæ.äãîõíñùðàáóûôæìÿçöáûêê = enabledB;
				this.çüèûóèçìóöåæ.éåóéüåáïêûðúøêãû = enabledC;
			}
			if (now > this.äâÿáíêåûãóêêÿüöàø)
			{
				this.äâÿáíêåûãóêêÿüöàø = now + this.þíúúþíèéùùèùûòôþíçæ;
				// The loop only collects expired entries into àüíóïäíùøå, because removing from a
				// List while enumerating it throws. ëêþæèâïð runs after the loop has finished.
				using (List<ëâé>.Enumerator enumerator = this.éíîÿãîóæüú.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ëâé entry = enumerator.Current;
						// Each entry expires by its own àáóçæóòõíû deadline; üô-owned entries
						// never expire here.
						if (entry.owner != ëâé.Owner.üô && now > entry.àáóçæóòõíû)
						{
							this.àüíóïäíùøå.Add(entry);
						}
						else
						{
							// íêáøñãöúäêþ is a one-shot flag. It is reset before the calls, so
							// they happen once each time the flag is set.
							if (this.öëüäîøñññà != null && entry.íêáøñãöúäêþ)
							{
								entry.íêáøñãöúäêþ = false;
								this.öëüäîøñññà.øèðóöðûúåèãèùé(entry.ôåüûö, øõçûùðïï.õãéóáéòâõü);
								if (entry is êáôâëóîö && èúìíêîñû.ReadInt32("Atc", 0) == 1)
								{
									this.öëüäîøñññà.öìòíêõççîâç(entry.ôåüûö);
									this.òæøëáåôî(entry as êáôâëóîö);
								}
							}
							this.ðìçåâúñåöèñòõüõãçúêåüìø(entry);
							// Recomputes the distance from the entry's çäõãûèùùúùæ to the center
							// and stores it in üàâêåûúè. GGD takes longitude before latitude for
							// both points.
							entry.üàâêåûúè = (float)ÿáëóààõø.GGD.Invoke(entry.çäõãûèùùúùæ.ñàÿòçüëüé, entry.çäõãûèùùúùæ.ññóúíþëç, longitude, latitude);
							// Only øøûõþêâô entries that already have an id are handled here. With
							// the default radius of 40, the search takes entries inside 40 but
							// this branch fires only beyond 50, so an entry near the edge does not
							// flip back and forth on every sweep.
							if (entry.øøûõþêâô && entry.øõâãêøê && (double)entry.üàâêåûúè * 0.00053995680346 > activityRadius + 10.0)
							{
								this.çòäàëöâöþõòñòôãõéþæ(entry);
							}
							// Raises the third coordinate from below 30000 to 50000 and resends
							// the position. Once raised, the test fails, so the resend happens
							// once until the value drops again.
							if (entry is êáôâëóîö && entry.owner == ëâé.Owner.éòè && this.ÿíöãðüñö.log.ïêãêúïäõìú((entry as êáôâëóîö).çëêàûòàì) && entry.ùîûéïþèá && entry.àæóöõèãöüîö.ääóèúáðò < 30000.0)
							{
								entry.àæóöõèãöüîö.ääóèúáðò = 50000.0;
								this.úôóþúçíïïæúâ(entry, entry.àæóöõèãöüîö);
							}
						}
					}
				}
				this.ëêþæèâïð();
			}
			// Each timer stores its next due time, so a late tick runs the task once rather than
			// catching up. The intervals are 2, about 0.1, 1, 2, 4, 10, 60 and 20.
			if (now > this.ôþãúèõþóðúðîÿûÿ)
			{
				this.âíöòæááàîçô();
				this.ôþãúèõþóðúðîÿûÿ = now + 2.0;
			}
			if (now > this.ïàïðÿûäüöûñóááåÿåîõ)
			{
				this.äüöþáøçÿóâëìüõâ();
				this.ïàïðÿûäüöûñóááåÿåîõ = now + 0.10000000149011612;
			}
			if (now > this.éûõõÿèàçâñçàâåôû)
			{
				this.ãôóóûàïÿôòéî();
				this.éûõõÿèàçâñçàâåôû = now + 1.0;
			}
			if (now > this.ûøöóöóääúéîãóüõú)
			{
				this.úõíáìîÿëïæàî();
				this.ûøöóöóääúéîãóüõú = now + 2.0;
			}
			if (now > this.åêõìèæòçèüõïõêÿ)
			{
				this.íöìïäåôæåüï();
				this.åêõìèæòçèüõïõêÿ = now + 4.0;
			}
			if (now > this.õüéòïøáþÿúâñêîðåíÿ)
			{
				this.èñìðîóþçáöäáôû();
				this.õüéòïøáþÿúâñêîðåíÿ = now + 10.0;
			}
			if (now > this.ÿóÿøäîãìæüóøïæðõäù)
			{
				this.öüçåäîóõïòüáçã();
				this.ÿóÿøäîãìæüóøïæðõäù = now + 60.0;
			}
			if (now > this.ùùøðáïðöáãÿáóéàëæóìâæ)
			{
				this.ðöàõìèèÿìèèòûòéðúî();
				this.ùùøðáïðöáãÿáóéàëæóìâæ = now + 20.0;
			}
			// Every 5 units the pair list is rebuilt from scratch. The first member must not be
			// øøûõþêâô, while an äïùúöóà owner makes the second member øøûõþêâô, so an entry is
			// never paired with itself.
			if (now > this.ñúòíàäúæéðìòúàñààóø)
			{
				this.üõþïúòõðøàòàç.Clear();
				foreach (ëâé first in this.éíîÿãîóæüú)
				{
					if (this.ëñöñàÿõóíøì(first))
					{
						foreach (ëâé second in this.éíîÿãîóæüú)
						{
							if (!first.øøûõþêâô && second.owner == ëâé.Owner.äïùúöóà && second is êáôâëóîö && (second as êáôâëóîö).øäÿô)
							{
								éòè.ÿÿúâüñêòêûöá pair = new éòè.ÿÿúâüñêòêûöá();
								pair.ñæúáïáãíìÿô = first;
								pair.êéüîìêúóèéôï = second;
								// When the global flag or the per-user check is set, õõàë is
								// shifted left one bit and its low bit is set, e.g. binary 10
								// becomes 101.
								if (this.ÿíöãðüñö.ðéäóúàë.çàææêâïåû.íäóùéâÿüðëêá || this.ÿíöãðüñö.ðéäóúàë.çàææêâïåû.ûåèéêüêçòèâêûöíã(second.þõùéâçëøí))
								{
									pair.õõàë <<= 1;
									pair.õõàë += 1;
								}
								this.üõþïúòõðøàòàç.Add(pair);
							}
						}
					}
				}
				this.ñúòíàäúæéðìòúàñààóø = now + 5.0;
			}
			// Once per unit, sends a value in degrees for the user object through control
			// õþëïãìóþûøñöüã. The value is either the target's íùñìíñõ or the GGB bearing from the
			// user's position to the other's. For example, 1.5708 rad × 57.2958 ≈ 90, which is
			// sent as 90.
			if (now > this.ðñÿãïàüõèàâè)
			{
				if (this.çüèûóèçìóöåæ != null)
				{
					if (this.ëæîòêøïøåöûñàöäôëñ != null)
					{
						éòè.öæó targetPosition = this.ëæîòêøïøåöûñàöäôëñ.óæüûæâïù;
						if (targetPosition != null)
						{
							this.úáþîúúçþûë(this.çüèûóèçìóöåæ.ôåüûö, éòè.ðâÿôü.õþëïãìóþûøñöüã, (uint)((double)targetPosition.íùñìíñõ * 180.0 / 3.141592653589793));
						}
					}
					else if (this.ñâêüáõàíáðöûèåïòóá != null)
					{
						éòè.öæó otherPosition = this.ñâêüáõàíáðöûèåïòóá.óæüûæâïù;
						éòè.öæó ownPosition = this.çüèûóèçìóöåæ.óæüûæâïù;
						if (otherPosition != null && ownPosition != null)
						{
							double bearing = ÿáëóààõø.GGB.Invoke(ownPosition.ñàÿòçüëüé, ownPosition.ññóúíþëç, otherPosition.ñàÿòçüëüé, otherPosition.ññóúíþëç);
							this.úáþîúúçþûë(this.çüèûóèçìóöåæ.ôåüûö, éòè.ðâÿôü.õþëïãìóþûøñöüã, (uint)(bearing * 57.29577951308232));
						}
					}
				}
				this.ðñÿãïàüõèàâè = now + 1.0;
			}
			this.öñãëåú.øëìøâñ();
			this.íæáâáùüùî++;
		}

		/// <summary>
		/// Registers one handler under the short key 10022, wrapping a static method in
		/// ôþôìãôáüõàì. These dictionaries are built when the class type is first initialized.
		/// </summary>
		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.öèíûçèóçìûõâäÿöùïëåþìî>> õãëÿûóáâõáòþòåüêãëüøöüïï = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.öèíûçèóçìûõâäÿöùïëåþìî>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.öèíûçèóçìûõâäÿöùïëåþìî>(éøöëÿõùøóíñüêòõëüõüêá)
			}
		};

		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.åôèôðôîìóììæóèäã>> þñüïáôöëóéùøåþìâäæÿíåãíè = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.åôèôðôîìóììæóèäã>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.åôèôðôîìóììæóèäã>(âììçòûñâëúðéòôõóåþíüó)
			}
		};

		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.øôîÿíìäìþá>> åäúìâãóêåþäíãþãðáÿ = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.øôîÿíìäìþá>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.øôîÿíìäìþá>(øåëçøèêäðäôåíîî)
			}
		};

		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.õæëòÿçæôìóþùþøà>> õüûîôþôçæàãàïòöôìûúäíïû = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.õæëòÿçæôìóþùþøà>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.õæëòÿçæôìóþùþøà>(ìàéþøîûÿûéôþêôäãþûãç)
			}
		};

		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.êáüôøàÿáìúçõë>> úöùçñóúîäøäãüèúëöçöõí = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.êáüôøàÿáìúçõë>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.êáüôøàÿáìúçõë>(éòëæããåñãùàûæñãêïó)
			}
		};

		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.îçøíìæêâèóîïîøòþù>> ûäõúññçàüêöóêëìóìèøæõôñÿê = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.îçøíìæêâèóîïîøòþù>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.îçøíìæêâèóîïîøòþù>(ÿáëæâáâïïèûþïìêçüøïîòø)
			}
		};

		private static Dictionary<short, éòè.ôþôìãôáüõàì<éòè.êþäíèéúûéøçàôþùíáê>> þñùóøíåöòíøìúûìïçîåòðéíëêï = new Dictionary<short, éòè.ôþôìãôáüõàì<éòè.êþäíèéúûéøçàôþùíáê>>
		{
			{
				10022,
				new éòè.ôþôìãôáüõàì<éòè.êþäíèéúûéøçàôþùíáê>(öäüóþøçøöãêêíááêñêûïæüø)
			}
		};

		/// <summary>
		/// Follows the same single-key pattern, but stores the delegate type directly instead of
		/// wrapping it.
		/// </summary>
		private static Dictionary<short, éòè.öþîäþäíû> äòûûñóëéÿíîâ = new Dictionary<short, éòè.öþîäþäíû>
		{
			{
				10022,
				new éòè.öþîäþäíû(ìàñíìòùàá)
			}
		};

		private static Dictionary<short, éòè.ûîíâñéðèóøê> þôûäöæéëüþåæþïê = new Dictionary<short, éòè.ûîíâñéðèóøê>
		{
			{
				10022,
				new éòè.ûîíâñéðèóøê(òïàòîþåäñêéà)
			}
		};

		/// <summary>
		/// The first two doubles act as latitude and longitude in the activity and bearing code.
		/// íùñìíñõ is converted from radians to degrees before it is sent.
		/// </summary>
		public class öæó
		{
			public double ññóúíþëç;

			public double ñàÿòçüëüé;

			public double ääóèúáðò;

			public float ìêáìì;

			public float åàþê;

			public float íùñìíñõ;

			public float èûëîôê;

			public int èáíôèó;
		}

		/// <summary>
		/// Holds x, y, z and six more floats, kept per entry in æììåÿîìâèãô.
		/// </summary>
		public class üæå
		{
			public float x;

			public float y;

			public float z;

			public float þþûíúãôè;

			public float àÿçæúûãö;

			public float ìóíäìûðì;

			public float ìííïæÿòûÿîþíç;

			public float åÿúëðéðùâêîíñ;

			public float øúèìàéüþòïóêõ;
		}

		/// <summary>
		/// Holds the state of one tracked object. Its owner decides whether it can expire, be
		/// injected or be paired.
		/// </summary>
		public class ëâé
		{
			public ëâé()
			{
			}

			/// <summary>
			/// Used when the id and name are already known: both name strings get the name, and the
			/// owner is éòè.
			/// </summary>
			public ëâé(uint ôåüûö, string òáôîñ)
			{
				this.ôåüûö = ôåüûö;
				this.æåèõâõçåôÿ = òáôîñ;
				this.çäòùúåóç = òáôîñ;
				this.owner = Owner.éòè;
			}

			/// <summary>
			/// Owner, êøîÿõùðàè and îùîáæü all come from one öüôùíàæ() result, so îùîáæü is always
			/// the inverse of êøîÿõùðàè after this constructor. All three flags start true.
			/// </summary>
			public ëâé(àåôþìâöæä.ôëöà þõùéâçëøí, uint þìòþö)
			{
				this.owner = þõùéâçëøí.öüôùíàæ() ? Owner.óëëóæþöñ : Owner.äïùúöóà;
				this.ôíûèèóôãòõòòìþàâóðò = true;
				this.äãîõíñùðàáóûôæìÿçöáûêê = true;
				this.éåóéüåáïêûðúøêãû = true;
				this.þõùéâçëøí = þõùéâçëøí;
				this.þìòþö = þìòþö;
				this.êøîÿõùðàè = þõùéâçëøí.öüôùíàæ();
				this.îùîáæü = !þõùéâçëøí.öüôùíàæ();
			}

			public bool ïêàíúóøæ
			{
				get
				{
					return this.öùüçôöïþìåñí > 0.0;
				}
			}

			public bool ùîûéïþèá
			{
				get
				{
					return this.ëóãáàùî > 0.0;
				}
			}

			/// <summary>
			/// uint.MaxValue is the "no id" sentinel for ôåüûö, and þìòþö defaults to it too.
			/// </summary>
			public bool øõâãêøê
			{
				get
				{
					return this.ôåüûö != uint.MaxValue;
				}
			}

			/// <summary>
			/// True exactly for owners äïùúöóà and óëëóæþöñ, the two owners the ôëöà constructor
			/// can set.
			/// </summary>
			public bool øøûõþêâô
			{
				get
				{
					return this.owner == Owner.äïùúöóà || this.owner == Owner.óëëóæþöñ;
				}
			}

			public bool äÿúúèöëðêïáÿâïëë
			{
				get
				{
					return this.ôíûèèóôãòõòòìþàâóðò || this.äãîõíñùðàáóûôæìÿçöáûêê || this.éåóéüåáïêûðúøêãû;
				}
			}

			public bool éêóüûãíãüùëæäÿóê
			{
				get
				{
					return this.ôíûèèóôãòõòòìþàâóðò && this.äãîõíñùðàáóûôæìÿçöáûêê && this.éåóéüåáïêûðúøêãû;
				}
			}

			/// <summary>
			/// Uses çäõãûèùùúùæ for øøûõþêâô entries with positive öùüçôöïþìåñí, then àæóöõèãöüîö
			/// when ëóãáàùî is positive, and null otherwise. The bearing code checks for null
			/// before using it.
			/// </summary>
			public éòè.öæó óæüûæâïù
			{
				get
				{
					if (this.øøûõþêâô && this.ïêàíúóøæ)
					{
						return this.çäõãûèùùúùæ;
					}
					if (this.ùîûéïþèá)
					{
						return this.àæóöõèãöüîö;
					}
					return null;
				}
			}

			public Owner owner;

			public àåôþìâöæä.ôëöà þõùéâçëøí;

			public ùæîðùùøåøèæà.Type matchType;

			public int êæøÿâîùùññ;

			public bool ðùëñÿõôëìæñðíüè;

			public bool ÿéëìîë;

			public double àáóçæóòõíû;

			public bool êøîÿõùðàè;

			public double öùüçôöïþìåñí;

			public double àðîùìÿæâþíí;

			public double úæèáçàèáòö;

			public double ëóãáàùî;

			public öõãüûé ñþüîîãóç;

			public bool þüëêàù;

			public int þèñêíóéðæîàðû;

			public bool îùîáæü;

			public óëëóæþöñ.ëâé êäæêâøâþÿòê;

			public bool ôíûèèóôãòõòòìþàâóðò;

			public bool äãîõíñùðàáóûôæìÿçöáûêê;

			public bool éåóéüåáïêûðúøêãû;

			public bool íêáøñãöúäêþ;

			public uint þìòþö = uint.MaxValue;

			public uint ôåüûö = uint.MaxValue;

			public string æåèõâõçåôÿ = "";

			public string çäòùúåóç = "";

			/// <summary>
			/// Passed along with the name to úôóþúçíïïæúâ when an entry is sent.
			/// </summary>
			public int äûâîèñìò = 1;

			public uint[] úìàíîðÿìðã = new uint[4];

			public éòè.öæó àæóöõèãöüîö = new éòè.öæó();

			public éòè.öæó çäõãûèùùúùæ = new éòè.öæó();

			public éòè.üæå æììåÿîìâèãô = new éòè.üæå();

			/// <summary>
			/// Scaled by 0.00053995680346 before it is compared with the radius. Starting at
			/// float.MaxValue keeps a new entry out of the search until a sweep measures it.
			/// </summary>
			public float üàâêåûúè = float.MaxValue;

			/// <summary>
			/// üô entries are skipped by expiry and by the injection search. äïùúöóà and óëëóæþöñ
			/// come only from the ôëöà constructor, and éòè from the id constructor.
			/// </summary>
			public enum Owner
			{
				üô,
				äïùúöóà,
				éòè,
				óëëóæþöñ
			}
		}

		public class Control
		{
			/// <summary>
			/// ëèæïèöãþ is true for the 35 listed ðâÿôü values and false for every other value.
			/// </summary>
			public Control(éòè.ðâÿôü ðøîêåàõð, int àïùðûòáåõíèê, int üòòáè)
			{
				this.ðøîêåàõð = ðøîêåàõð;
				this.ùêëðõãçèæâ = àïùðûòáåõíèê;
				switch (ðøîêåàõð)
				{
				case éòè.ðâÿôü.êøãàåñöâïàçèïä:
				case éòè.ðâÿôü.þëúãìøøêêíâëñæóæãï:
				case éòè.ðâÿôü.âáõîãøöþäùþóäèðñúâ:
				case éòè.ðâÿôü.äíóûíóàüïãüãùâñúæþ:
				case éòè.ðâÿôü.èæøëæïàçûçúêàääêéï:
				case éòè.ðâÿôü.ÿóúäÿóåþþàñõèó:
				case éòè.ðâÿôü.ìâöëõåêõöêìÿàþçéþ:
				case éòè.ðâÿôü.þïèïïéúåïûòüìäæíæáíå:
				case éòè.ðâÿôü.ðäàáúïêóøöóéãìöõçúøóõ:
				case éòè.ðâÿôü.êíóòâàòõïóõóÿæóæöò:
				case éòè.ðâÿôü.ùáèúÿöñïþíôôûü:
				case éòè.ðâÿôü.øàáìáðöûöåüðæïðìçåð:
				case éòè.ðâÿôü.ÿüöðþéèéìúäüøðúèàüìéîñäúï:
				case éòè.ðâÿôü.îäïòñãíóñøóúôïïôóÿ:
				case éòè.ðâÿôü.íèúçóñþñâëòüðääùñï:
				case éòè.ðâÿôü.ëàúøâæææòøöæòæêâþòû:
				case éòè.ðâÿôü.ëòãèçæàäøðæñçÿèûìãúï:
				case éòè.ðâÿôü.ñüåóûêáçøôïôîïò:
				case éòè.ðâÿôü.úùþíúÿéöóéèúïùé:
				case éòè.ðâÿôü.æúõæåçñùéçøêðÿø:
				case éòè.ðâÿôü.ùëïøåþøëëðüöôñü:
				case éòè.ðâÿôü.ûæçôêñöëåðèí:
				case éòè.ðâÿôü.üûÿòõðãúèöæä:
				case éòè.ðâÿôü.üáìíëèäöâéúâ:
				case éòè.ðâÿôü.èìþèíòþþëñîé:
				case éòè.ðâÿôü.æûòîôïéëèéöþåæÿô:
				case éòè.ðâÿôü.íõìöÿæìèôíñõöþãõò:
				case éòè.ðâÿôü.ãõáâãïïêôöææóöîäåö:
				case éòè.ðâÿôü.ûüìóñâçàöæòòâêöêùþ:
				case éòè.ðâÿôü.õëëôìùèíûæóàëâòäêò:
				case éòè.ðâÿôü.óàòôéìôàõìúéåúòêáä:
				case éòè.ðâÿôü.üíþøàÿíôçèàðñþûõüãöæ:
				case éòè.ðâÿôü.àèòùúúôñàâòìâ:
				case éòè.ðâÿôü.íâÿòîàäîàþðÿæââóúü:
				case éòè.ðâÿôü.äàáøøþäùêó:
					this.ëèæïèöãþ = true;
					return;
				}
				this.ëèæïèöãþ = false;
			}

			public éòè.ðâÿôü ðøîêåàõð;

			public bool ëèæïèöãþ;

			public int ùêëðõãçèæâ;

			public bool òçñáÿèûøëï;

			public int êâïþãñïñüòê;

			public bool çéôåîàñþíãñ;
		}

		public abstract partial class êáôâëóîö : éòè.ëâé
		{
			/// <summary>
			/// Must be true for an aircraft to be the second member of a pair in the 5-unit
			/// rebuild.
			/// </summary>
			public bool øäÿô;

			public byte ëéëîíóÿøðúèà;

			public éòè.êáüôøàÿáìúçõë ùêëðõãçèæâ;

			public bool óãæúèæäáåàêóÿþï;

			public éòè.êáüôøàÿáìúçõë êâïþãñïñüòê;

			public bool ãùäùùíëþîüþëåúáä;

			public éòè.êîííêãøûèìüì localFuel;

			public bool éúÿüíþîþþàïûôî;

			public éòè.éöïîåéâàòðöääíõ localPayload;

			public bool çæéðïøëñõææóðòôøð;
		}
	}
}
