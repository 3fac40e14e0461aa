// Methods of the simulator link ðõä that its files call but that have no body anywhere in the first
// commit: the SimObject-data handler JoinFS.cs subscribes, and the small helpers written from their callers.
using System;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class ðõä
	{
		/// <summary>
		/// Handles the replies to RequestDataOnSimObjectType and RequestDataOnSimObject. A by-type
		/// reply lists an object the simulator has and the list lacks; any other reply is stored into
		/// the listed object whose simulator id it carries, by request id. Data of a local object that
		/// is broadcast is also sent to the network, and recorded while the recorder runs.
		/// </summary>
		private void æúìâïáóàôñûöóúþèò(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
		{
			try
			{
				lock (this.main)
				{
					if (data.dwData == null || data.dwData.Length == 0)
					{
						return;
					}
					double time = this.main.CurrentTime;
					ðõä.æããùñõåî request = (ðõä.æããùñõåî)data.dwRequestID;
					ðõä.ãúä obj = this.aircrafts.Find((ðõä.ãúä o) => o.þÿôôø == data.dwObjectID);
					if (request == ðõä.æããùñõåî.àæäùðóååõóç)
					{
						if (obj != null)
						{
							// Objects the simulator owns stay listed while the scan still finds them.
							if (!obj.úäöñôãäå)
							{
								obj.ááåðéîâéæõ = time + 10.0;
							}
							return;
						}
						// While an injection is pending, an unknown object may be the one being
						// injected: the assigned-id handler lists that one.
						if (this.protectedObject != null)
						{
							return;
						}
						ðõä.èðåðæóçäëïàûÿ info = (ðõä.èðåðæóçäëïàûÿ)data.dwData[0];
						switch (info.category)
						{
							case "Airplane":
								obj = new ðõä.ôèëüÿ(data.dwObjectID, info);
								break;
							case "Helicopter":
								obj = new ðõä.ñãàèäàðñãà(data.dwObjectID, info);
								break;
							case "Boat":
								obj = new ðõä.éúçá(data.dwObjectID, info);
								break;
							case "GroundVehicle":
								obj = new ðõä.ùòõäöéô(data.dwObjectID, info);
								break;
							default:
								obj = new ðõä.ãúä(data.dwObjectID, info);
								break;
						}
						// The model's type and smoke count are looked up once, when it is listed.
						obj.çåøëâôèú = this.main.substitution.GetModelType(obj.ìèÿþàñëòìü);
						obj.øïúéøåøéÿù = this.main.substitution.ñâñøþâûêëôíâã(obj.ìèÿþàñëòìü);
						obj.ááåðéîâéæõ = time + 10.0;
						this.aircrafts.Add(obj);
						if (obj is ðõä.éùáàöåÿõ)
						{
							if (obj.owner == ðõä.ãúä.Owner.öø)
							{
								this.userAircraft = obj as ðõä.éùáàöåÿõ;
							}
							this.main.LogLine("Listing aircraft " + (obj as ðõä.éùáàöåÿõ).ñûþäàñðò + " : User=Me, ID=" + obj.þÿôôø + ", Model=" + obj.ìèÿþàñëòìü);
						}
						else
						{
							this.main.LogLine("Listing object : User=Me, ID=" + obj.þÿôôø + ", Model=" + obj.ìèÿþàñëòìü);
						}
						return;
					}
					if (obj == null)
					{
						return;
					}
					ðõä.éùáàöåÿõ aircraft = obj as ðõä.éùáàöåÿõ;
					// A local object is one this simulator flies: not one from the network or the
					// recorder, and not the user's aircraft while another one drives it (it follows a
					// shared cockpit, or a user with Control flies it). The user's aircraft is still this
					// simulator's own, so it is sent while broadcast.
					bool local = !obj.úäöñôãäå && !obj.éáòììôîéóôÿàíåóüìüþ;
					bool send = !obj.úäöñôãäå && this.IsBroadcast(obj) && this.main.network.core.IsConnected;
					// The parts of the flown aircraft that the user controls go to its owner only, with net id 0.
					int control = this.main.network.core.IsConnected ? this.FlownControl(obj) : 0;
					bool record = local && this.main.recorder.recording && obj.íûóèëÿ;
					ushort node = this.main.network.core.NodeId();
					switch (request)
					{
						case ðõä.æããùñõåî.ìäïÿíÿãùïèåÿãíø:
						{
							ðõä.àðøõàùâäàçðìúí position = (ðõä.àðøõàùâäàçðìúí)data.dwData[0];
							this.StoreCurrent(obj, position.òôñïïûíã, position.âééÿûñüïû, position.ôãëóíøúì, position.ãèùåñ, position.ùùåú, position.ëðççøøã, time);
							break;
						}
						case ðõä.æããùñõåî.éæâðçéêðõúðëüñèâëþòíîìåô:
						{
							ðõä.ùìøäîáôóïîúõíèóáùìøÿàù update = (ðõä.ùìøäîáôóïîúõíèóáùìøÿàù)data.dwData[0];
							this.StoreCurrent(obj, update.òôñïïûíã, update.âééÿûñüïû, update.ôãëóíøúì, update.ãèùåñ, update.ùùåú, update.ëðççøøã, time);
							if (local)
							{
								this.StoreMotion(obj, update.ôíìôöçìôê, update.áôçùæþãôã, update.æðþâäâìäô, update.æþöäùêÿûãõôåòøúü, update.èàÿõèéåêûùôæèìåñ, update.îéúùæøóâêôéêüìëñ, update.äôàìùñöÿñõàõâ, update.öíøöíþùõôäñéÿ, update.øêäðõèÿääåêàè);
								obj.ðáçéõøúöñÿöû = time;
							}
							if (send)
							{
								this.main.network.WriteObjectMessage(obj, ref update);
								this.SendPosition(obj);
							}
							if (record)
							{
								this.main.recorder.Record(obj.öîÿïëþâöøíñ, time, ref update);
							}
							break;
						}
						case ðõä.æããùñõåî.èòòäïöüóîôüþááþãé:
						{
							ðõä.ñêúîèùüçòîêèçûüï update = (ðõä.ñêúîèùüçòîêèçûüï)data.dwData[0];
							this.StoreCurrent(obj, update.òôñïïûíã, update.âééÿûñüïû, update.ôãëóíøúì, update.ãèùåñ, update.ùùåú, update.ëðççøøã, time);
							if ((local || send) && aircraft != null)
							{
								if (local)
								{
									this.StoreMotion(obj, update.ôíìôöçìôê, update.áôçùæþãôã, update.æðþâäâìäô, update.æþöäùêÿûãõôåòøúü, update.èàÿõèéåêûùôæèìåñ, update.îéúùæøóâêôéêüìëñ, update.äôàìùñöÿñõàõâ, update.öíøöíþùõôäñéÿ, update.øêäðõèÿääåêàè);
									obj.ðáçéõøúöñÿöû = time;
								}
								ðõä.þôôæîéàîÿìøÿùêóùùåôîã controls = new ðõä.þôôæîéàîÿìøÿùêóùùåôîã(ref update);
								if (send)
								{
									// Sent with the time of this reading; a driven aircraft keeps the time
									// of the data that drives it.
									double driven = obj.ðáçéõøúöñÿöû;
									obj.ðáçéõøúöñÿöû = time;
									this.main.network.WriteAircraftMessage(obj.þÿôôø, aircraft, ref update, controls);
									obj.ðáçéõøúöñÿöû = driven;
									this.SendPosition(obj);
								}
								if ((control & 2) != 0)
								{
									this.main.network.WriteAircraftMessage(0, aircraft, ref update, controls);
									this.main.network.core.Send(this.flyingAircraft.îòõóçëéðö);
								}
								if (record)
								{
									this.main.recorder.Record(obj.öîÿïëþâöøíñ, time, ref update, controls);
								}
							}
							break;
						}
						case ðõä.æããùñõåî.ãêìôîôàõÿïé:
						{
							ðõä.çþàùþðÿíþë surfaces = (ðõä.çþàùþðÿíþë)data.dwData[0];
							if ((local || send || control != 0) && aircraft != null)
							{
								ðõä.çúâÿúãåéáãñâëìú controls = new ðõä.çúâÿúãåéáãñâëìú(ref surfaces);
								if (send)
								{
									this.main.network.WritePositionMessage(obj.þÿôôø, aircraft, node, ref surfaces, controls);
									this.main.network.core.SendToAll();
								}
								if (control != 0)
								{
									this.main.network.WritePositionMessage(0, aircraft, node, ref surfaces, controls);
									this.main.network.core.Send(this.flyingAircraft.îòõóçëéðö);
								}
								if (record)
								{
									this.main.recorder.Record(obj.öîÿïëþâöøíñ, ref surfaces, controls);
								}
							}
							break;
						}
						case ðõä.æããùñõåî.üìóæüâüçòùãòæì:
						{
							ðõä.éòäëúðÿðïñëðâ state = (ðõä.éòäëúðÿðïñëðâ)data.dwData[0];
							if (aircraft != null)
							{
								// The simulator's own state of the aircraft, which the writers in
								// service.cs compare against.
								aircraft.ÿòòãåôôÿîô = state;
								if (local || send || control != 0)
								{
									ðõä.éôåèéõõññòììáçóôÿï controls = new ðõä.éôåèéõõññòììáçóôÿï(ref state);
									if (send)
									{
										this.main.network.WriteControlsMessage(obj.þÿôôø, aircraft, node, ref state, controls);
										this.main.network.core.SendToAll();
									}
									if (control != 0)
									{
										this.main.network.WriteControlsMessage(0, aircraft, node, ref state, controls);
										this.main.network.core.Send(this.flyingAircraft.îòõóçëéðö);
									}
									if (record)
									{
										this.main.recorder.Record(obj.öîÿïëþâöøíñ, ref state, controls);
									}
								}
							}
							break;
						}
						case ðõä.æããùñõåî.óñíïïñàãùüåèï:
						{
							ðõä.åüøíçëêùñáîê fuel = (ðõä.åüøíçëêùñáîê)data.dwData[0];
							if ((local || send) && aircraft != null)
							{
								aircraft.localFuel = fuel;
								if (send)
								{
									this.main.network.WriteEnginesMessage(obj.þÿôôø, node, ref fuel);
									this.main.network.core.SendToAll();
								}
								if (record)
								{
									this.main.recorder.Record(obj.öîÿïëþâöøíñ, ref fuel);
								}
							}
							break;
						}
						case ðõä.æããùñõåî.ùæìñöîþäâëäåíãñì:
						{
							ðõä.ïïèåÿõèäâñôêâíö payload = (ðõä.ïïèåÿõèäâñôêâíö)data.dwData[0];
							if ((local || send) && aircraft != null)
							{
								aircraft.localPayload = payload;
								if (send)
								{
									this.main.network.WriteRadioMessage(obj.þÿôôø, node, ref payload);
									this.main.network.core.SendToAll();
								}
								if (record)
								{
									this.main.recorder.Record(obj.öîÿïëþâöøíñ, ref payload);
								}
							}
							break;
						}
						case ðõä.æããùñõåî.óêâóÿèûôíöùá:
						{
							// The smoke struct exposes only its first value: effect 1 is bit 0 of
							// the first word, as UpdateObject(ushort, uint, ref uint[]) reads it.
							ðõä.èöòôàþôûüáõíô smoke = (ðõä.èöòôàþôûüáõíô)data.dwData[0];
							if (local || send)
							{
								uint[] flags = new uint[4];
								if (smoke.ïäðúþáø != 0)
								{
									flags[0] |= 1U;
								}
								obj.åèìðíìöïîà = flags;
								if (send)
								{
									this.main.network.WriteVariablesMessage(obj.þÿôôø, node, ref flags);
									this.main.network.core.SendToAll();
								}
								if (record)
								{
									this.main.recorder.Record(obj.öîÿïëþâöøíñ, ref flags);
								}
							}
							break;
						}
					}
				}
			}
			catch (COMException ex)
			{
				this.main.SimComException(ex);
			}
			catch (Exception ex2)
			{
				this.main.LogLine(ex2.Message);
			}
		}

		/// <summary>
		/// While the user flies another user's aircraft, the parts of it that its owner's share byte gives
		/// the user (2 the aircraft, 4 and 8 the others), for the user's aircraft; 0 for any other object.
		/// </summary>
		private int FlownControl(ðõä.ãúä obj)
		{
			return obj == this.userAircraft && this.flyingAircraft != null ? this.flyingAircraft.üúãêïâäîîóãè & 14 : 0;
		}

		/// <summary>
		/// Sends the position just written to every node. A node whose user aircraft is paired with the
		/// object in ëâüþÿñäòêöþþü gets it only on the ticks whose count shares no bit with the pair's
		/// ãâõö, so a low-bandwidth or routed node gets every second one.
		/// </summary>
		private void SendPosition(ðõä.ãúä obj)
		{
			foreach (ushort node in this.main.network.core.NodeIds())
			{
				ðõä.êèïìöðùäôáíç entry = this.ëâüþÿñäòêöþþü.Find((ðõä.êèïìöðùäôáíç e) => e.ëòíéäòîèûðâ == obj && e.ñïçúäæéþåúîÿ.îòõóçëéðö == node);
				if (entry == null || (this.æáóëèøóâø & entry.ãâõö) == 0)
				{
					this.main.network.core.Send(node);
				}
			}
		}

		/// <summary>
		/// Stores where the simulator has the object now, and when that was read.
		/// </summary>
		private void StoreCurrent(ðõä.ãúä obj, double latitude, double longitude, double altitude, float pitch, float bank, float heading, double time)
		{
			obj.õúääçãøçêïû.òôñïïûíã = latitude;
			obj.õúääçãøçêïû.âééÿûñüïû = longitude;
			obj.õúääçãøçêïû.ôãëóíøúì = altitude;
			obj.õúääçãøçêïû.ãèùåñ = pitch;
			obj.õúääçãøçêïû.ùùåú = bank;
			obj.õúääçãøçêïû.ëðççøøã = heading;
			obj.ÿâìôáóå = time;
		}

		private void StoreMotion(ðõä.ãúä obj, float x, float y, float z, float rx, float ry, float rz, float ax, float ay, float az)
		{
			obj.ñùïòæèåçéáü.x = x;
			obj.ñùïòæèåçéáü.y = y;
			obj.ñùïòæèåçéáü.z = z;
			obj.ñùïòæèåçéáü.øâúõçíïå = rx;
			obj.ñùïòæèåçéáü.ðõïëíöèò = ry;
			obj.ñùïòæèåçéáü.çüùðüñëî = rz;
			obj.ñùïòæèåçéáü.äôàìùñöÿñõàõâ = ax;
			obj.ñùïòæèåçéáü.öíøöíþùõôäñéÿ = ay;
			obj.ñùïòæèåçéáü.øêäðõèÿääåêàè = az;
		}

		/// <summary>
		/// Called when control of the aircraft changes hands (takeover start and end, and when it starts
		/// following a shared cockpit). The aircraft is reset, so no earlier target is smoothed to and the
		/// next update is applied whole, and every control is seeded with the state the simulator last
		/// reported, without sending anything, so that from now on only real changes are sent.
		/// </summary>
		private void ñøãâæîöáæðè(ðõä.éùáàöåÿõ aircraft)
		{
			this.ResetObject(aircraft);
			ðõä.éòäëúðÿðïñëðâ state = aircraft.ÿòòãåôôÿîô;
			ðõä.éôåèéõõññòììáçóôÿï extended = new ðõä.éôåèéõõññòììáçóôÿï(ref state);
			InitControl(aircraft, aircraft.îóùðòöï, extended.îóùðòöï);
			InitControl(aircraft, aircraft.üìæÿìäü, state.üìæÿìäü);
			InitControl(aircraft, aircraft.õçæøòþúûþá, state.ëþÿäçïðüíèø);
			InitControl(aircraft, aircraft.õþäïí, state.õþäïí);
			InitControl(aircraft, aircraft.ãáèáàãúèøçÿû, state.ãáèáàãúèøçÿû);
			InitControl(aircraft, aircraft.øùôÿèàòö, state.øùôÿèàòö);
			InitControl(aircraft, aircraft.óðâõñþäï, state.óðâõñþäï);
			InitControl(aircraft, aircraft.åöãæþïíé, state.åöãæþïíé);
			InitControl(aircraft, aircraft.ñãéôæóèð, state.ñãéôæóèð);
			InitControl(aircraft, aircraft.ëþÿäçïðüíèø, state.ëþÿäçïðüíèø);
			InitControl(aircraft, aircraft.òçáñâûþóñïé, state.òçáñâûþóñïé);
			InitControl(aircraft, aircraft.ñûéúàõëãäãó, state.ñûéúàõëãäãó);
			InitControl(aircraft, aircraft.úðïëàæêîþåú, state.úðïëàæêîþåú);
			InitControl(aircraft, aircraft.àæèðäúúðêâþîí, state.àæèðäúúðêâþîí);
			InitControl(aircraft, aircraft.çàüþäùöãñþíìö, state.çàüþäùöãñþíìö);
			InitControl(aircraft, aircraft.æâäèåèòôêèôòá, state.æâäèåèòôêèôòá);
			InitControl(aircraft, aircraft.åééñöäÿãöÿüíó, state.åééñöäÿãöÿüíó);
			InitControl(aircraft, aircraft.þèñáõóóáì, state.þèñáõóóáì);
			InitControl(aircraft, aircraft.ôëêüîüûòä, state.ôëêüîüûòä);
			InitControl(aircraft, aircraft.öðòìôþáäù, state.öðòìôþáäù);
			InitControl(aircraft, aircraft.üõõéæñþêÿ, state.üõõéæñþêÿ);
			InitControl(aircraft, aircraft.àøõáúâöóó, extended.àøõáúâöóó);
			InitControl(aircraft, aircraft.íöìôäåçëâ, extended.íöìôäåçëâ);
			InitControl(aircraft, aircraft.ñøåõÿæêüð, extended.ñøåõÿæêüð);
			InitControl(aircraft, aircraft.êáôêíâìëî, extended.êáôêíâìëî);
			InitControl(aircraft, aircraft.ôðèäüâþï, extended.ôðèäüâþï);
			InitControl(aircraft, aircraft.òéïøçæôö, extended.òéïøçæôö);
			InitControl(aircraft, aircraft.ëãèæðöõñ, extended.ëãèæðöõñ);
			InitControl(aircraft, aircraft.ûôùðìíòë, extended.ûôùðìíòë);
			InitControl(aircraft, aircraft.âòãäíþåñêæ, extended.âòãäíþåñêæ);
			InitControl(aircraft, aircraft.êúòñîèÿïêÿ, extended.êúòñîèÿïêÿ);
			InitControl(aircraft, aircraft.ùúàéíüþåúà, extended.ùúàéíüþåúà);
			InitControl(aircraft, aircraft.îìòêãþöüðà, extended.îìòêãþöüðà);
			InitControl(aircraft, aircraft.ïöåöû, extended.ïöåöû);
			InitControl(aircraft, aircraft.úôæóè, extended.úôæóè);
			InitControl(aircraft, aircraft.æñàëô, extended.æñàëô);
			InitControl(aircraft, aircraft.åáþàï, extended.åáþàï);
			InitControl(aircraft, aircraft.èêüô, state.èêüô);
			InitControl(aircraft, aircraft.èÿøûàöÿèì, state.ÿøòëâ);
			InitControl(aircraft, aircraft.äîðúúÿñæí, state.ÿøòëâ);
			InitControl(aircraft, aircraft.ôïëîäóæøô, state.ôáüôèñ & 1);
			InitControl(aircraft, aircraft.ÿâæúøìûöëàãä, state.ôáüôèñ & 2);
			InitControl(aircraft, aircraft.àìëùÿîñðâîçâà, state.ôáüôèñ & 4);
			InitControl(aircraft, aircraft.çóðáêôêíåñ, state.ôáüôèñ & 8);
			InitControl(aircraft, aircraft.ãôçíüêåâôþéé, state.ôáüôèñ & 0x10);
			InitControl(aircraft, aircraft.ÿëëãçàîüõîã, state.ôáüôèñ & 0x20);
			InitControl(aircraft, aircraft.ðâàìæõûìñéðíæüëëð, state.ôáüôèñ & 0x40);
			InitControl(aircraft, aircraft.øíåàâïöæêõ, state.ôáüôèñ & 0x80);
			InitControl(aircraft, aircraft.öåùñðçÿïíð, state.ôáüôèñ & 0x100);
			InitControl(aircraft, aircraft.éþþûÿåîûõûø, state.ôáüôèñ & 0x200);
			InitControl(aircraft, aircraft.åööâòþ, state.åööâòþ);
			InitControl(aircraft, aircraft.óêéùä, state.óêéùä);
			InitControl(aircraft, aircraft.ðäþüðé, state.ðäþüðé);
			InitControl(aircraft, aircraft.þãáàûéùë, state.þãáàûéùë);
			InitControl(aircraft, aircraft.õêò, state.õêò);
			InitControl(aircraft, aircraft.åòì, state.åòì);
			InitControl(aircraft, aircraft.æúóù, state.æúóù);
			InitControl(aircraft, aircraft.ìâíæ, state.ìâíæ);
			InitControl(aircraft, aircraft.òáïòíãøïðá, state.òáïòíãøïðá);
			InitControl(aircraft, aircraft.ëêñäâõäòìá, state.ëêñäâõäòìá);
			InitControl(aircraft, aircraft.þàãðëëèåëö, state.þàãðëëèåëö);
			InitControl(aircraft, aircraft.åéüâóéùéõõ, state.åéüâóéùéõõ);
			InitControl(aircraft, aircraft.õñùàúïöòóø, state.õñùàúïöòóø);
			InitControl(aircraft, aircraft.ðàóüäëàøèâ, state.ðàóüäëàøèâ);
			InitControl(aircraft, aircraft.üïæææíõõàðâ, state.üïæææíõõàðâ);
			InitControl(aircraft, aircraft.ìüîðüâøâñûä, state.ìüîðüâøâñûä);
			InitControl(aircraft, aircraft.úïïëèïàíÿëò, state.úïïëèïàíÿëò);
			InitControl(aircraft, aircraft.ðíùàèþôóæûà, state.ðíùàèþôóæûà);
			InitControl(aircraft, aircraft.õøìôöôëñó, state.õøìôöôëñó);
			InitControl(aircraft, aircraft.åáøôøãøëìóéõñôç, state.åáøôøãøëìóéõñôç);
			InitControl(aircraft, aircraft.áçïâúêéçüáûøîí, state.áçïâúêéçüáûøîí);
			InitControl(aircraft, aircraft.åèíûêúúüôüèùèòöõ, state.åèíûêúúüôüèùèòöõ);
			InitControl(aircraft, aircraft.ùóââîôâùáôÿéüïñ, state.ùóââîôâùáôÿéüïñ);
			InitControl(aircraft, aircraft.êàáôñàãóëíçþåïõ, state.êàáôñàãóëíçþåïõ);
			InitControl(aircraft, aircraft.èóàêâÿíàîàñùëüúí, state.èóàêâÿíàîàñùëüúí);
			InitControl(aircraft, aircraft.áúüôëñííõÿùèòìñ, state.áúüôëñííõÿùèòìñ);
			InitControl(aircraft, aircraft.ëíøæãÿêóóåêøçÿîâ, state.ëíøæãÿêóóåêøçÿîâ);
			InitControl(aircraft, aircraft.ñùàèéãÿôïíáþêäêâ, state.ñùàèéãÿôïíáþêäêâ);
			InitControl(aircraft, aircraft.æõìóõûçêêüêüéìóéøó, state.æõìóõûçêêüêüéìóéøó);
			InitControl(aircraft, aircraft.ïäïûñòéîìöñ, state.ïäïûñòéîìöñ);
			InitControl(aircraft, aircraft.öàâúïÿãçö, state.öàâúïÿãçö);
			InitControl(aircraft, aircraft.âîòããèèåèúõø, (int)(state.ðõçäêëïðú * 16.0F));
		}

		/// <summary>
		/// Called before a network aircraft's new title is stored, so the log shows the title it had.
		/// </summary>
		private void øìèëæòåô(ðõä.éùáàöåÿõ aircraft)
		{
			this.main.LogLine("Renaming aircraft " + aircraft.ñûþäàñðò + " : User=" + aircraft.îòõóçëéðö + ", ID=" + aircraft.þÿôôø);
		}

		/// <summary>
		/// The simulator removed the object. An object from the network or the recorder stays listed
		/// and is injected again; one the simulator owned leaves the list.
		/// </summary>
		private void Dead(ðõä.ãúä obj)
		{
			if (obj.úäöñôãäå)
			{
				obj.þÿôôø = uint.MaxValue;
				this.ResetObject(obj);
			}
			else
			{
				this.DelistObject(obj);
			}
		}

		/// <summary>
		/// The simulator has gone: the network is told that the broadcast objects left, and the
		/// pending injection, the takeover and the queues are dropped before the list is cleared.
		/// </summary>
		private void ReleaseObjects()
		{
			foreach (ðõä.ãúä obj in this.aircrafts)
			{
				if (!obj.úäöñôãäå && this.IsBroadcast(obj) && this.main.network.core.IsConnected)
				{
					this.main.network.SendRemoveObject(obj.þÿôôø);
				}
			}
			this.protectedObject = null;
			this.flyingAircraft = null;
			this.êêáððäóççï.Clear();
			this.ëâüþÿñäòêöþþü.Clear();
		}
	}
}
