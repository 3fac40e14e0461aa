/*
 * Handles SimConnect callbacks by keeping the m_Aircraft list of simulator objects up to date and
 * sending their state to the network and the recorder. Object data is dispatched by request ID.
 * Unknown objects are listed with a 10-second lastAccess timeout, and later reports refresh that
 * timeout. An injection held in m_Injecting is resolved by whichever comes first: the
 * assigned-object-ID callback, which attaches the simulator ID, or exception 22, which marks it
 * failed. The open and quit callbacks record the connected application and reset the object list
 * and m_Default.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	public partial class SimConnectWrapper
	{
		/// <summary>
		/// An objectId of 0 is ignored for every request type. Any other ID is dispatched on
		/// requestId, and the data object is cast to the struct that matches that request.
		/// </summary>
		public void SimConnect_OnRecvSimobjectDataBytype(uint objectId, uint requestId, object data)
		{
			if (objectId > 0)
			{
				switch ((DataRequests)requestId)
				{
					case DataRequests.ViewModel: // Process ViewModel object details
						// Unknown objects are listed only when no injection is pending. While
						// m_Injecting is set, a report for an unknown object is dropped.
						SimObj existing = m_Aircraft.Find(o => o.objectId == objectId);
						if (existing == null)	// If aircraft not in existing list
						{
							if (m_Injecting == null)
							{
								ViewModelData vData = (ViewModelData)data;

								String nickname = config.ReadString("Nickname", 20);

								SimObj newSim = null;
								// The category string picks the subclass, and only the two
								// aircraft kinds take the configured nickname. Any other category
								// falls through to a plain SimObj below.
								switch (vData.category)
								{
									case "Boat":
										newSim = new SimBoat(objectId, vData.title, vData.atcId, vData.modelID, vData.localObject != 0);
										break;
									case "GroundVehicle":
										newSim = new SimGroundVehicle(objectId, vData.title, vData.atcId, vData.modelID, vData.localObject != 0);
										break;
									case "Airplane":
										newSim = new SimFixedWing(objectId, vData.title, nickname, vData.atcId, vData.modelID, vData.localObject != 0);
										break;
									case "Helicopter":
										newSim = new SimHelicopter(objectId, vData.title, nickname, vData.atcId, vData.modelID, vData.localObject != 0);
										break;
								}
								if (newSim == null)
								{
									newSim = new SimObj(objectId, vData.modelID);
								}
								newSim.modelInfo = mainForm.modelTool.GetModelInfo(newSim.modelId);
								// lastAccess is a deadline ten seconds after now. An already
								// listed object has the deadline pushed back on each report unless
								// it is dead reckoning.
								newSim.lastAccess = mainForm.secs + 10; // Give it an initial timeout of 10 seconds
								newSim.internalSystemsCount = mainForm.modelTool.GetInternalSystemsCount(newSim.modelId);
								m_Aircraft.Add(newSim);
								// If more than one own aircraft is listed, m_Default ends up as
								// the last one listed.
								if (newSim.owner == SimObj.Owner.Me && newSim is SimAircraft)
								{
									m_Default = newSim as SimAircraft;
								}
								if (newSim is SimAircraft)
								{
									SimAircraft newAircraft = newSim as SimAircraft;
									mainForm.Log("Listing aircraft " + newAircraft.title + " : User=Me, ID=" + newSim.objectId + ", Model=" + newSim.modelId);
								}
								else
								{
									mainForm.Log("Listing object : User=Me, ID=" + newSim.objectId + ", Model=" + newSim.modelId);
								}
							}
						}
						else
						{
							if (!existing.deadReckoning)
								existing.lastAccess = mainForm.secs + 10;
						}
						break;

					case DataRequests.PositionVelocity: // Process Position/Velocity object details
						// The six position and attitude fields are copied and lastSeen is stamped
						// for any listed object, whoever owns it.
						SimObj existing1 = m_Aircraft.Find(o => o.objectId == objectId);
						if (existing1 != null)
						{
							PositionSimTime pData = (PositionSimTime)data;
							PositionVelocity pVelData = existing1.positionVelocity;
							pVelData.x = pData.x;
							pVelData.y = pData.y;
							pVelData.z = pData.z;
							pVelData.pitch = pData.pitch;
							pVelData.bank = pData.bank;
							pVelData.heading = pData.heading;
							existing1.lastSeen = mainForm.secs;

							// Velocity capture and network output happen only for own objects, or
							// for objects ShouldShareSimObj approves while connected.
							if (existing1.owner == SimObj.Owner.Me || (mainForm.networkTool.packetMaker.IsConnected && ShouldShareSimObj(existing1)))
							{
								if (!existing1.ignoreVelocity)
								{
									Velocity relativeVelocity = existing1.relativeVelocity;
									relativeVelocity.x = pData.xSpeed;
									relativeVelocity.y = pData.ySpeed;
									relativeVelocity.z = pData.zSpeed;
									relativeVelocity.pitch = pData.pitchSpeed;
									relativeVelocity.bank = pData.bankSpeed;
									relativeVelocity.heading = pData.headingSpeed;
									relativeVelocity.xAcceleration = pData.xAcceleration;
									relativeVelocity.yAcceleration = pData.yAcceleration;
									relativeVelocity.zAcceleration = pData.zAcceleration;
									existing1.relativeVelocityTime = mainForm.secs;
								}
								if (mainForm.networkTool.packetMaker.IsConnected)
								{
									try
									{
										if (ShouldShareSimObj(existing1))
										{
											mainForm.networkTool.WritePositionVelocityMessage(existing1, ref pData);

											// The position message is written once and then sent
											// to each active host at a rate set by that host's
											// mask. For example, with mask 3 it is sent only when
											// the counter is 0, 4, 8 and so on, which is every
											// fourth update. With mask 0 it is sent every time.
											ushort[] destinations = mainForm.networkTool.packetMaker.GetAllActiveHosts();
											foreach (ushort destination in destinations)
											{
												// This finds the destination's own user aircraft, or
												// null if it is not listed. The result is passed to
												// GetUpdateMask along with the object being sent.
												SimObj existingHost = m_Aircraft.Find(o => o.user == destination && o is SimAircraft && (o as SimAircraft).isUser);
												if ((position_velocity_messages_sent & GetUpdateMask(existing1, existingHost)) == 0)
													mainForm.networkTool.packetMaker.Send(destination);
											}
										}

										// The counter advances on every connected pass, including
										// passes where the object is not shared, so it paces all
										// destinations together.
										position_velocity_messages_sent++;
									}
									catch (Exception e) { mainForm.Log("Failed to write position/velocity message: " + e.Message); }
								}
							}
							
							// Dead-reckoned objects are never recorded, because their positions
							// are not live simulator data.
							if (mainForm.recorder.recording && existing1.record && !existing1.deadReckoning)
								mainForm.recorder.Record(existing1.recordId, mainForm.secs, ref pData);
						}
						break;

					// The remaining requests are handed to per-type processors. The numbered
					// AI-control and transponder variants share one struct and pass their index, 1
					// to 4.
					case DataRequests.PolledMilliSecond:
						PolledMilliSecond polled = (PolledMilliSecond)data;
						Client_at_Airport(objectId, mainForm.secs, ref polled);
						break;
					
					case DataRequests.BlockData:
						BlockData blockData = (BlockData)data;
						ProcessBlockData(objectId, ref blockData);
						break;

					case DataRequests.SharedBlockData:
						SharedBlockData sharedBlockData = (SharedBlockData)data;
						ProcessSharedBlockData(objectId, ref sharedBlockData);
						break;

					case DataRequests.MinimalLocationData:
						MinimalLocationData minimalLocationData = (MinimalLocationData)data;
						ProcessMinimalLocationData(objectId, ref minimalLocationData);
						break;

					case DataRequests.AIControlData:
						AIControlData aiControlData = (AIControlData)data;
						ProcessAIControlData(objectId, 1, ref aiControlData);
						break;

					case DataRequests.AIControlData2:
						AIControlData aiControlData2 = (AIControlData)data;
						ProcessAIControlData(objectId, 2, ref aiControlData2);
						break;

					case DataRequests.AIControlData3:
						AIControlData aiControlData3 = (AIControlData)data;
						ProcessAIControlData(objectId, 3, ref aiControlData3);
						break;

					case DataRequests.AIControlData4:
						AIControlData aiControlData4 = (AIControlData)data;
						ProcessAIControlData(objectId, 4, ref aiControlData4);
						break;

					case DataRequests.TransponderData:
						TransponderData transponderData = (TransponderData)data;
						ProcessTransponderData(objectId, 1, ref transponderData);
						break;

					case DataRequests.TransponderData2:
						TransponderData transponderData2 = (TransponderData)data;
						ProcessTransponderData(objectId, 2, ref transponderData2);
						break;

					case DataRequests.TransponderData3:
						TransponderData transponderData3 = (TransponderData)data;
						ProcessTransponderData(objectId, 3, ref transponderData3);
						break;

					case DataRequests.TransponderData4:
						TransponderData transponderData4 = (TransponderData)data;
						ProcessTransponderData(objectId, 4, ref transponderData4);
						break;

					case DataRequests.SmokeData:
						// This counter advances on every smoke report, even one for an unknown
						// object, and drives the forced resend below.
						aaaa_loopCount++;
						SimAircraft sim1 = m_Aircraft.Find(o => o.objectId == objectId) as SimAircraft;
						if (sim1 != null)
						{
							SmokeData smokeData = (SmokeData)data;
							// Four 32-bit words hold up to 128 system flags, and the loop stops at
							// 99, so index >> 5 never exceeds 3. For example, index 37 sets bit 5
							// of word 1.
							uint[] systemsOff = new uint[4];
							unsafe
							{
								// Reads consecutive int fields of the struct starting at
								// firstSystem, one per system. A bit is set for each system whose
								// value is nonzero.
								int* smoke = &smokeData.firstSystem;
								for (int index = 0; index < sim1.internalSystemsCount && index < 99; index++)
								{
									if (smoke[index] != 0)
									{
										systemsOff[index >> 5] |= 1u << (index & 31);
									}
								}
							}
							// Unchanged flags are skipped, except when the counter is a multiple
							// of 4, which forces a send. The first report, with internalSystems
							// still null, is always processed.
							if (sim1.internalSystems != null && systemsOff.SequenceEqual(sim1.internalSystems) && (aaaa_loopCount & 3) != 0)	// Every 4th check regardless
								break;
							if (mainForm.networkTool.packetMaker.IsConnected)
							{
								try
								{
									// An own aircraft with a host sends straight to the host,
									// using object ID uint.MaxValue and a zero sizer. Otherwise a
									// shared object is written with its real ID and the packet
									// sizer into the outgoing packet. Fuel, payload and sim events
									// below follow the same two paths.
									if (sim1.owner == SimObj.Owner.Me && m_Host != null)
									{
										mainForm.networkTool.WriteAircraftSmokeMessage(uint.MaxValue, 0, ref systemsOff);
										mainForm.networkTool.packetMaker.Send(m_Host.user);
									}
									else
									if (ShouldShareSimObj(sim1))
									{
										mainForm.networkTool.WriteAircraftSmokeMessage(sim1.objectId, mainForm.networkTool.packetMaker.GetPacketSizer(), ref systemsOff);
										mainForm.networkTool.packetMaker.FinishOutgoingPacketData();
									}
								}
								catch (Exception e) { mainForm.Log("Failed to write aircraft smoke message: " + e.Message); }
							}

							if (mainForm.recorder.recording && sim1.record && !sim1.deadReckoning)
							{
								mainForm.recorder.Record(sim1.recordId, ref systemsOff);
							}

							// The flags are stored only after sending, so the next report is
							// compared against what was last processed.
							sim1.internalSystems = systemsOff;
							sim1.updatedSmoke = true;
						}
						break;

					case DataRequests.FuelData:
						SimAircraft sim2 = m_Aircraft.Find(o => o.objectId == objectId) as SimAircraft;
						if (sim2 != null)
						{
							SimAircraftFuel fuel = (SimAircraftFuel)data;
							if (mainForm.networkTool.packetMaker.IsConnected)
							{
								try
								{
									if (sim2.owner == SimObj.Owner.Me && m_Host != null)
									{
										mainForm.networkTool.WriteAircraftFuelMessage(uint.MaxValue, 0, ref fuel);
										mainForm.networkTool.packetMaker.Send(m_Host.user);
									}
									else
									if (ShouldShareSimObj(sim2))
									{
										mainForm.networkTool.WriteAircraftFuelMessage(sim2.objectId, mainForm.networkTool.packetMaker.GetPacketSizer(), ref fuel);
										mainForm.networkTool.packetMaker.FinishOutgoingPacketData();
									}
								}
								catch (Exception e) { mainForm.Log("Failed to write aircraft fuel message: " + e.Message); }
							}
							// Unlike smoke and position, fuel is recorded even for dead-reckoned
							// aircraft. Payload below follows the same rule.
							if (mainForm.recorder.recording && sim2.record)
							{
								mainForm.recorder.Record(sim2.recordId, ref fuel);
							}
							sim2.localFuel = fuel;
							sim2.updatedFuel = true;
						}
						break;

					case DataRequests.StationsData:
						SimAircraft sim3 = m_Aircraft.Find(o => o.objectId == objectId) as SimAircraft;
						if (sim3 != null)
						{
							SimAircraftPayload payload = (SimAircraftPayload)data;
							if (mainForm.networkTool.packetMaker.IsConnected)
							{
								try
								{
									if (sim3.owner == SimObj.Owner.Me && m_Host != null)
									{
										mainForm.networkTool.WriteAircraftPayloadMessage(uint.MaxValue, 0, ref payload);
										mainForm.networkTool.packetMaker.Send(m_Host.user);
									}
									else
									if (ShouldShareSimObj(sim3))
									{
										mainForm.networkTool.WriteAircraftPayloadMessage(sim3.objectId, mainForm.networkTool.packetMaker.GetPacketSizer(), ref payload);
										mainForm.networkTool.packetMaker.FinishOutgoingPacketData();
									}
								}
								catch (Exception e) { mainForm.Log("Failed to write aircraft payload message: " + e.Message); }
							}
							if (mainForm.recorder.recording && sim3.record)
							{
								mainForm.recorder.Record(sim3.recordId, ref payload);
							}
							sim3.localPayload = payload;
							sim3.updatedPayload = true;
						}
						break;

					case DataRequests.PositionData:
						SimObj sim4 = m_Aircraft.Find(o => o.objectId == objectId);
						// Position-only data is skipped for own objects when there is no host.
						if (sim4 != null && !(sim4.owner == SimObj.Owner.Me && m_Host == null))
						{
							PositionData posData = (PositionData)data;
							PositionVelocity posVel = sim4.positionVelocity;
							posVel.x = posData.x;
							posVel.y = posData.y;
							posVel.z = posData.z;
							posVel.pitch = posData.pitch;
							posVel.bank = posData.bank;
							posVel.heading = posData.heading;
							sim4.lastSeen = mainForm.secs;
						}
						break;

					default:
						mainForm.Log("Unknown request ID: " + requestId);
						break;
				}
			}
		}

		/// <summary>
		/// The request text is split at its first space, and everything after the space is relayed.
		/// For example, "x hello" relays "hello". Text with no space is dropped.
		/// </summary>
		public void SimConnect_OnRecvClientdata(uint requestId, string requestText)
		{
			DataRequests request = (DataRequests)requestId;
			if (request == DataRequests.NetworkData)
			{
				int pos = requestText.IndexOf(' ');
				if (pos != -1 && requestText.Length > 1)
				{
					String message = requestText.Substring(pos + 1);
					// The message goes to each shareable aircraft and, when connected, out to the
					// network as one client-data message.
					foreach (SimObj sim in m_Aircraft)
					{
						if (sim is SimAircraft && ShouldShareSimObj(sim))
						{
							(sim as SimAircraft).Send(message);
						}
					}

					if (mainForm.networkTool.packetMaker.IsConnected)
					{
						mainForm.networkTool.WriteClientDataMessage(message);
						mainForm.networkTool.packetMaker.FinishOutgoingPacketData();
					}
				}
			}
		}

		/// <summary>
		/// Only InjectObject assignments are handled. A pending injection takes the new ID, and any
		/// other assignment is passed to the object handler as a CreateObject.
		/// </summary>
		public void SimConnect_OnRecvAssignedObjectId(uint objectId, uint requestId)
		{
			DataRequests request = (DataRequests)requestId;
			if (request != DataRequests.InjectObject)
				return;

			if (m_Injecting != null)
			{
				SimObj obj = m_Injecting;
				// The pending slot is cleared first. The object is then marked as in the simulator
				// and its data definitions are added under its new ID.
				m_Injecting = null;
				obj.objectId = objectId;
				obj.inSimulator = true;
				SimConnect_AddObjectDefinition(obj);
				if (obj is SimAircraft)
				{
					var air = obj as SimAircraft;
					mainForm.Log("Aircraft injected " + air.title + " : User=" + (obj.owner == SimObj.Owner.Other ? obj.user.ToString() : "Me") + ", ID=" + obj.objectId + ", Sub=" + obj.subModel);
				}
				else
				{
					mainForm.Log("Object injected : User=" + (obj.owner == SimObj.Owner.Other ? obj.user.ToString() : "Me") + ", ID=" + obj.objectId + ", Sub =" + obj.subModel);
				}
				return;
			}

			if (m_ObjectHandler != null)
			{
				m_ObjectHandler.OnObjectAssigned(objectId, DataRequests.CreateObject);
			}
		}

		public void SimConnect_OnRecvEvent(uint eventGroup, uint eventID)
		{
			switch ((Groups)eventGroup)
			{
				case Groups.Flight:
					// For Flight group events, the event ID is used as an object ID and matched
					// against the list.
					SimObj existing = m_Aircraft.Find(o => o.objectId == eventID);
					if (existing != null)
					{
						EventOccurred(existing);
					}
					break;
			}
		}

		public void SimConnect_OnRecvEventFilename(uint eventID)
		{
			// Only filename event ID 2 counts, and each one increments m_Online.
			if (eventID == 2)
			{
				m_Online++;
			}
		}

		public void SimConnect_OnRecvSimEvent(uint eventId, uint eventData)
		{
			// Only event IDs at or above Groups.FirstEvent are forwarded. They are attributed to
			// the first own object in the list, and nothing is sent if that object is not a
			// SimAircraft.
			if ((Groups)eventId >= Groups.FirstEvent)
			{
				SimAircraft aircraft = m_Aircraft.Find(o => o.owner == SimObj.Owner.Me) as SimAircraft;
				if (aircraft != null && mainForm.networkTool.packetMaker.IsConnected)
				{
					try
					{
						if (aircraft.owner == SimObj.Owner.Me && m_Host != null)
						{
							mainForm.networkTool.WriteSimEventMessage(aircraft.objectId, eventId, eventData);
							mainForm.networkTool.packetMaker.Send(m_Host.user);
						}
						else
						if (ShouldShareSimObj(aircraft))
						{
							mainForm.networkTool.WriteSimEventMessage(aircraft.objectId, eventId, eventData);
							mainForm.networkTool.packetMaker.FinishOutgoingPacketData();
						}
					}
					catch (Exception e) { mainForm.Log("Failed to write sim event message: " + e.Message); }

					// Recording sits inside the connected branch, so sim events are recorded only
					// while connected.
					if (mainForm.recorder.recording && aircraft.record)
					{
						mainForm.recorder.Record(aircraft.recordId, eventId, eventData);
					}
				}
			}
		}

		public string GetApplicationName()
		{
			return connectedApplicationName;
		}

		public string GetApplicationVersion()
		{
			return connectedApplicationVersion;
		}

		public void SimConnect_OnRecvOpen(string szApplicationName, uint SCVerMajor, uint SCVerMinor, uint SCBuildMajor, uint SCBuildMinor, uint applicationVersionMajor, uint applicationVersionMinor, uint applicationBuildMajor, uint applicationBuildMinor)
		{
			mainForm.Log("Connected to simulator");
			mainForm.Log("SimConnect " + SCVerMajor.ToString() + "." + SCVerMinor.ToString() + "." + SCBuildMajor.ToString() + "." + SCBuildMinor.ToString());
			mainForm.Log(szApplicationName + " " + applicationVersionMajor.ToString() + "." + applicationVersionMinor.ToString() + "." + applicationBuildMajor.ToString() + "." + applicationBuildMinor.ToString());
			connectedApplicationName = szApplicationName;
			// Only the application's major and minor numbers are kept as its version. For example,
			// 10.0 with build 61472.0 is stored as "10.0".
			connectedApplicationVersion = applicationVersionMajor + "." + applicationVersionMinor;
			// Client data is registered once the connection is confirmed. The status display and
			// aircraft list are then refreshed to show the new simulator.
			mainForm.RegisterClientData();
			mainForm.UpdateSimulatorStatus();
			mainForm.RefreshAircraftList();
		}

		public void SimConnect_OnRecvQuit()
		{
			mainForm.Log("Simulator has exited");
			// After the connection closes, the sim state is paused and resumed, and every listed
			// object and the default aircraft are dropped.
			Close();
			PauseSimState(null);
			ResumeSimState();
			m_Aircraft.Clear();
			m_Default = null;
			mainForm.UpdateSimulatorStatus();
			mainForm.RefreshAircraftList();
		}

		public void SimConnect_OnRecvException(uint dwException)
		{
			switch (dwException)
			{
				case 5:
					mainForm.Log("Simconnect version mismatch");
					break;
				case 14:
					mainForm.Log("Invalid METAR");
					break;
				case 15:
					mainForm.Log("Unable to get weather observation");
					break;
				// A failed injection clears the pending slot and sets injectError on the object.
				// With nothing pending, the failure is logged as a failed object creation.
				case 22:	// Injection exception
					if (m_Injecting != null)
					{
						SimObj obj = m_Injecting;
						m_Injecting = null;
						if (obj is SimAircraft)
						{
							var air = obj as SimAircraft;
							mainForm.Log("Failed to inject aircraft " + air.title + " : User=" + (obj.owner == SimObj.Owner.Other ? obj.user.ToString() : "Me") + ", ID=" + obj.objectId + ", Sub=" + obj.subModel);
						}
						else
						{
							mainForm.Log("Failed to inject object : User=" + (obj.owner == SimObj.Owner.Other ? obj.user.ToString() : "Me") + ", ID=" + obj.objectId + ", Sub =" + obj.subModel);
						}
						obj.injectError = true;
					}
					else
					{
						mainForm.Log("Failed to create object");
					}
					break;
				default:
					// Unmapped exception codes are logged by number only.
					mainForm.Log("Simconnect exception: " + dwException);
					break;
			}
		}
	}
}
