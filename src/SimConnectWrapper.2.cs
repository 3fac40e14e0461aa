/*
 * Handles SimConnect callbacks: data requested on simulator objects, IDs assigned to injected
 * objects, object add/remove and simulator events, connection open and quit, and exceptions.
 * Object data updates the matching entries in the shared objectList. When the network node is
 * connected, the data is also written as network messages and either sent to chosen nodes or
 * flushed, and registered users get a matching send through the relay client. Injection is a
 * handshake on the shared pendingObject field: SimConnect_OnRecvAssignedObjectId binds the
 * simulator's new ID to it, or HandleException marks it failed, and both clear it. While
 * pendingObject is set, ObjectInfo does not list unknown objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
	/**
	 * @brief Acts as an interface to a simulator.
	 * This class acts as a wrapper on top of SimConnect and provides helper methods not available in SimConnect.
	 */ 
	public partial class SimConnectWrapper
	{
		/// <summary>
		/// Routes one data packet by its request kind; receiveID is the simulator object ID, and a
		/// zero ID is ignored. Most branches look up the object in objectList by ID and quietly
		/// drop the packet when it isn't listed. ObjectInfo is the only branch that creates
		/// entries.
		/// </summary>
		public unsafe void PrivateSimConnect_OnRecvSimobjectDataBytype(uint receiveID, uint requestID, object requestObject)
		{
			if (receiveID == 0) return;
			SimulatorObject simObject = null;
			switch ((Request)requestID)
			{
				case Request.ObjectInfo:
					simObject = objectList.Find(o => o.ID == receiveID);
					if (simObject == null)
					{
						// While an injection is waiting for its assigned ID in pendingObject, an
						// unlisted object is not added here.
						if (pendingObject != null) break;
						SpawnInfo info = (SpawnInfo)requestObject;
						// The category string picks the subclass. Any category other than the four
						// named ones gets a plain SimulatorObject built from the model alone,
						// without title, type name or on-ground flag.
						switch (info.category)
						{
							case "Boat":
								simObject = new Boat(receiveID, info.title, info.typeName, info.model, info.onGround != 0);
								break;
							case "GroundVehicle":
								simObject = new Car(receiveID, info.title, info.typeName, info.model, info.onGround != 0);
								break;
							case "Airplane":
								simObject = new SimConnectPlane(receiveID, info.title, info.typeName, info.model, info.onGround != 0);
								break;
							case "Helicopter":
								simObject = new SimConnectHelicopter(receiveID, info.title, info.typeName, info.model, info.onGround != 0);
								break;
							default:
								simObject = new SimulatorObject(receiveID, info.model);
								break;
						}
						simObject.modelType = main.models.GetModelType(simObject.model);
						// A new entry gets a ten second lifetime from the current process time.
						// The else-branch below extends it on each ObjectInfo packet for objects
						// whose user is not local. Example: listed at 100.0 gives 110.0, and a
						// packet at 105.0 moves it to 115.0.
						simObject.timeToDie = main.currentProcessTime + 10.0;
						simObject.smokeCount = main.models.GetSmokeCount(simObject.model);
						objectList.Add(simObject);

						// myAircraft is set only when the new object is owned by me and is a
						// SimConnectAircraft.
						if (simObject.owner == SimulatorObject.Owner.me && simObject is SimConnectAircraft)
							myAircraft = simObject as SimConnectAircraft;

						if (simObject is SimConnectAircraft)
						{
							SimConnectAircraft aircraft = simObject as SimConnectAircraft;
							main.DebugLine("Listing aircraft " + aircraft.title + " : User=Me, ID=" + simObject.ID + ", Model=" + simObject.model);
						}
						else
							main.DebugLine("Listing object : User=Me, ID=" + simObject.ID + ", Model=" + simObject.model);
					}
					else if (!simObject.userIsLocal)
					{
						simObject.timeToDie = main.currentProcessTime + 10.0;
					}
					break;
				
				case Request.RequestPosition:
					{
                        simObject = objectList.Find(o => o.ID == receiveID);
                        if (simObject == null) break;

                        // Radio and transponder values go into the object's props, and
                        // lastPropsTick records when. This happens for every listed object, before
                        // any ownership or visibility check.
                        PositionMessage incoming = (PositionMessage)requestObject;
                        PropsData props = simObject.propsData;
                        props.comRadioFrequency1 = incoming.comRadioFrequency1;
                        props.comRadioFrequency2 = incoming.comRadioFrequency2;
                        props.navRadioFrequency1 = incoming.navRadioFrequency1;
                        props.navRadioFrequency2 = incoming.navRadioFrequency2;
                        props.transponderCode = incoming.transponderCode;
                        props.transponderMode = incoming.transponderMode;
                        simObject.lastPropsTick = main.currentProcessTime;

                        // && binds tighter than ||, so this reads as owned by me OR (connected AND
                        // visible).
                        if (simObject.owner == SimulatorObject.Owner.me || main.network.node.Connected && IsPlaneActuallyVisible(simObject))
                        {
                            // Position and velocity are stored in modifiableData2, with
                            // lastMultiplayerTick stamped, only for objects not flagged as
                            // multiplayer aircraft.
                            if (!simObject.isMultiplayerAircraft)
                            {
                                PositionData position = simObject.modifiableData2;
                                position.x = incoming.latitude;
                                position.y = incoming.longitude;
                                position.z = incoming.altitude;
                                position.pitch = incoming.pitch;
                                position.bank = incoming.bank;
                                position.heading = incoming.heading;
                                position.velocityX = incoming.velocityX;
                                position.velocityY = incoming.velocityY;
                                position.velocityZ = incoming.velocityZ;
                                simObject.lastMultiplayerTick = main.currentProcessTime;
                            }
                            if (main.network.node.Connected)
                            {
                                try
                                {
                                    if (IsPlaneActuallyVisible(simObject))
                                    {
                                        // The message is written once, and each multiplayer
                                        // receiver is then checked separately before it is sent.
                                        main.network.WritePositionMessage(simObject, ref incoming);
                                        ushort[] receivers = main.network.node.GetMultiplayerReceivers();
                                        foreach (ushort receiver in receivers)
                                        {
                                            // Each receiver node is matched to the user aircraft
                                            // listed for that node. receiverObject is null when
                                            // none is listed, and it is passed to
                                            // BuildSimulatorObjectMask as it is.
                                            SimulatorObject receiverObject = objectList.Find(o => o.Node == receiver && o is SimConnectAircraft && ((SimConnectAircraft)o).isUserAircraft);
                                            // A receiver gets the packet only when
                                            // positionSendCount shares no set bits with the mask,
                                            // which lowers the rate. Mask 0 sends every time, mask
                                            // 1 sends on even counts (every second packet), and
                                            // mask 3 sends when the low two bits are zero (every
                                            // fourth packet).
                                            if ((positionSendCount & BuildSimulatorObjectMask(simObject, receiverObject)) == 0)
                                            {
                                                main.network.node.Send(receiver);
                                            }
                                        }
                                    }
                                    // The counter advances once per packet while connected, even
                                    // when the object isn't visible. It does not advance when the
                                    // write throws.
                                    positionSendCount++;
                                }
                                catch (Exception e)
                                {
                                    main.DebugLine("Failed to write position/velocity message: " + e.Message);
                                }
                            }
                        }
                        // The relay gets the position only for objects with a registered user who
                        // is not local. This check is independent of the network branch above.
                        if (main.relayClient.Connected && simObject.hasUserRegistered && !simObject.userIsLocal)
                        {
                            main.relayClient.Send(simObject.Callsign, main.currentProcessTime, ref incoming);
                        }
                        break;
					}

                case Request.IncomingPosition:
                {
                    IncomingPlaneData incoming = (IncomingPlaneData)requestObject;
                    // The position, state and ground packets are passed to helpers, each along
                    // with a replacement object built from the same packet.
                    ProcessIncomingPlaneData(receiveID, main.currentProcessTime, ref incoming, new PlaneDataReplacement(ref incoming));
                    break;
                }
                case Request.IncomingState:
                    {
						IncomingPlaneState state = (IncomingPlaneState)requestObject;
						AcquireObject(receiveID, ref state, new PlaneStateReplacement(ref state));
						break;
                    }
                case Request.IncomingHelicopter:
                    {
                        SimConnectHelicopter helicopter = objectList.Find(o => o.ID == receiveID && o is SimConnectHelicopter) as SimConnectHelicopter;
                        if (helicopter == null) break;

                        HelicopterState state = (HelicopterState)requestObject;
                        // Helicopter state is written and flushed only when connected and the
                        // helicopter is visible. A failure is logged and does not stop the relay
                        // send below.
                        if (main.network.node.Connected && IsPlaneActuallyVisible(helicopter))
                        {
                            try
                            {
                                main.network.WriteHelicopterStateMessage(helicopter, ref state);
                                main.network.node.FlushData();
                            }
                            catch (Exception e)
                            {
                                main.DebugLine("Failed to write state message: " + e.Message);
                            }
                        }
                        if (main.relayClient.Connected && helicopter.hasUserRegistered && !helicopter.userIsLocal)
                        {
                            main.relayClient.Send(helicopter.Callsign, ref state);
                        }
                        break;
                    }
                case Request.IncomingGround:
                    {
						IncomingPlaneOnGround ground = (IncomingPlaneOnGround)requestObject;
						ReAcquireOnGroundCarrier(receiveID, ref ground, new PlaneOnGroundReplacement(ref ground));
						break;
                    }
                case Request.IncomingSmoke:
                    {
						// The counter increases for every smoke packet, before the lookup, so
						// packets for unlisted objects also move the four-packet cycle used below.
						smokeRequestCount++;
                        SimConnectAircraft aircraft = objectList.Find(o => o.ID == receiveID) as SimConnectAircraft;
                        if (aircraft == null) break;

                        SmokeData smokeData = (SmokeData)requestObject;
                        // Four 32-bit words hold 128 bit positions, but the loop stops at the
                        // aircraft's smokeCount and at 99, so only indices 0 to 98 are used. Each
                        // nonzero entry sets bit index & 31 of word index >> 5; for example, index
                        // 37 sets bit 5 of word 1.
                        uint[] smokeMask = new uint[4];
                        int* smoke = smokeData.smoke;
                        for (int index = 0; index < aircraft.smokeCount && index < 99; index++)
                        {
                            if (smoke[index] != 0)
                            {
                                smokeMask[index >> 5] |= 1u << (index & 31);
                            }
                        }
                        // An unchanged mask is skipped unless smokeRequestCount is a multiple of
                        // four, so any change goes out at once and an unchanged state is resent
                        // every fourth smoke packet. Example: counts 5, 6 and 7 skip, and 8 sends.
                        if (aircraft.localAnimations != null && smokeMask.SequenceEqual(aircraft.localAnimations) && (smokeRequestCount & 3) != 0)
                        {
                            break;
                        }

                        if (main.network.node.Connected)
                        {
                            try
							{
								// For an object owned by me while userAircraft is set, the message
								// carries ID UInt32.MaxValue and user 0 and goes only to
								// userAircraft's node. Otherwise a visible aircraft's message
								// carries its real ID and this node's user ID, and is flushed.
								if (aircraft.owner == SimulatorObject.Owner.me && userAircraft != null)
								{
									main.network.SendAircraftSmokeEffectsMessageToEverybody(UInt32.MaxValue, 0, ref smokeMask);
									main.network.node.Send(userAircraft.Node);
								}
								else if (IsPlaneActuallyVisible(aircraft))
								{
									main.network.SendAircraftSmokeEffectsMessageToEverybody(aircraft.ID, main.network.node.GetUserId(), ref smokeMask);
									main.network.node.FlushData();
								}
                            }
                            catch (Exception e)
                            {
                                main.DebugLine("Failed to write aircraft smoke message: " + e.Message);
                            }
                        }
                        if (main.relayClient.Connected && aircraft.hasUserRegistered && !aircraft.userIsLocal)
                        {
							main.relayClient.Send(aircraft.Callsign, ref smokeMask);
                        }
                        // The mask is stored whether or not it was sent, and it becomes the
                        // baseline for the unchanged check above. animationsUpdated marks the new
                        // value.
                        aircraft.localAnimations = smokeMask;
                        aircraft.animationsUpdated = true;
                        break;
                    }
                case Request.IncomingFuel:
                    {
                        SimConnectAircraft aircraft = objectList.Find(o => o.ID == receiveID) as SimConnectAircraft;
                        if (aircraft == null) break;

                        AircraftFuel t = (AircraftFuel)requestObject;

                        if (main.network.node.Connected)
                        {
                            try
                            {
                                if (aircraft.owner == SimulatorObject.Owner.me && userAircraft != null)
                                {
                                    // Fuel follows the same routing as smoke: own object to
                                    // userAircraft's node with ID UInt32.MaxValue, and any other
                                    // visible aircraft flushed with its real ID.
                                    main.network.SendAircraftFuelMessageToEverybody(UInt32.MaxValue, 0, ref t);
                                    main.network.node.Send(userAircraft.Node);
                                }
                                else if (IsPlaneActuallyVisible(aircraft))
                                {
                                    main.network.SendAircraftFuelMessageToEverybody(aircraft.ID, main.network.node.GetUserId(), ref t);
                                    main.network.node.FlushData();
                                }
                            }
                            catch (Exception e)
                            {
                                main.DebugLine("Failed to write aircraft fuel message: " + e.Message);
                            }
                        }
                        // The relay send here only requires a registered user; userIsLocal is not
                        // tested, unlike in the smoke branch.
                        if (main.relayClient.Connected && aircraft.hasUserRegistered)
                        {
							main.relayClient.Send(aircraft.Callsign, ref t);
                        }
                        // The fuel data is stored and flagged as updated even when nothing was
                        // sent.
                        aircraft.localFuel = t;
                        aircraft.fuelUpdated = true;
                        break;
                    }
                case Request.IncomingPayload:
                    {
                        SimConnectAircraft aircraft = objectList.Find(o => o.ID == receiveID) as SimConnectAircraft;
                        if (aircraft == null) break;

                        AircraftPayload t = (AircraftPayload)requestObject;

                        if (main.network.node.Connected)
                        {
                            try
                            {
                                if (aircraft.owner == SimulatorObject.Owner.me && userAircraft != null)
                                {
                                    // Payload uses the same own-object versus visible-aircraft
                                    // routing as fuel and smoke.
                                    main.network.SendAircraftPayloadMessageToEverybody(UInt32.MaxValue, 0, ref t);
                                    main.network.node.Send(userAircraft.Node);
                                }
                                else if (IsPlaneActuallyVisible(aircraft))
                                {
                                    main.network.SendAircraftPayloadMessageToEverybody(aircraft.ID, main.network.node.GetUserId(), ref t);
                                    main.network.node.FlushData();
                                }
                            }
                            catch (Exception e)
                            {
                                main.DebugLine("Failed to write aircraft payload message: " + e.Message);
                            }
                        }
                        if (main.relayClient.Connected && aircraft.hasUserRegistered)
                        {
							main.relayClient.Send(aircraft.Callsign, ref t);
                        }
                        // The payload is stored and flagged as updated after any sends, whether or
                        // not the network is connected.
                        aircraft.localPayload = t;
                        aircraft.payloadUpdated = true;
                        break;
                    }
                case Request.IncomingProps: 
                {
                    simObject = objectList.Find(o => o.ID == receiveID);
                    // Props are ignored for unlisted objects, and for objects owned by me while
                    // userAircraft is null.
                    if (simObject == null || (simObject.owner == SimulatorObject.Owner.me && userAircraft == null)) break;

                    SPropsMessage propsMessage = (SPropsMessage)requestObject;
                    PropsData t = simObject.propsData;
                    t.comRadioFrequency1 = propsMessage.comRadioFrequency1;
                    t.comRadioFrequency2 = propsMessage.comRadioFrequency2;
                    t.navRadioFrequency1 = propsMessage.navRadioFrequency1;
                    t.navRadioFrequency2 = propsMessage.navRadioFrequency2;
                    t.transponderCode = propsMessage.transponderCode;
                    t.transponderMode = propsMessage.transponderMode;
                    simObject.lastPropsTick = main.currentProcessTime;
                    break;
                }
                default:
                    // Any unrecognised request only produces a debug line.
                    main.DebugLine("Unknown request ID: " + requestID);
                    break;
            }
        }

        public void SimConnect_OnRecvEventFilename(uint requestID, string fileName)
        {
            if ((Request)requestID != Request.FlightSave) return;
            // Everything after the first space becomes the ATC label, so "a b c" gives "b c". A
            // name with no space is ignored.
            int space = fileName.IndexOf(' ');
            if (space != -1 && fileName.Length > 1)
            {
                string label = fileName.Substring(space + 1);
                foreach (SimulatorObject obj in objectList)
                {
                    // The label is shown on each visible aircraft, then broadcast once and flushed
                    // if the node is connected.
                    if (obj is SimConnectAircraft && IsPlaneActuallyVisible(obj))
                    {
                        ((SimConnectAircraft)obj).DisplayATCMessage(label);
                    }
                }
                if (main.network.node.Connected)
                {
                    main.network.SendATCMessageToEverybody(label);
                    main.network.node.FlushData();
                }
            }
        }
		
		/**
		 * @brief Fired when simulator creates an object as we requested.
		 */
		public void SimConnect_OnRecvAssignedObjectId(uint objectID, uint requestID)
		{
			// Only replies to CreateSimObject requests are handled; other request IDs return at
			// once.
			if ((Request)requestID != Request.CreateSimObject) return;
			SimulatorObject simObject;
			if (pendingObject != null)
			{
				// pendingObject is cleared before anything else, and the simulator's new ID is
				// written onto the object it held.
				simObject = pendingObject;
                pendingObject = null;
				simObject.ID = objectID;
				if (simConnect != null)
				{
					// AI control of the new object is released before any flight plan or data
					// request is made.
					simConnect.AIReleaseControl(simObject.ID, Request.ReleaseControl);

					if (simObject is SimConnectAircraft && settings.ReadInt32("Atc", 0) == 1)
					{
						// With the Atc setting at 1, a one-waypoint flight plan is written: speed
						// requested, zero throttle, latitude and longitude zero. AssignFlightPlans
						// runs after it. The struct array is copied into an object array because
						// that is what SetData receives here.
						SIMCONNECT_DATA_WAYPOINT[] dataArray = new SIMCONNECT_DATA_WAYPOINT[1];
						dataArray[0].Flags = (uint)SIMCONNECT_WAYPOINT_FLAGS.SPEED_REQUESTED;
						dataArray[0].percentThrottle = 0;
						dataArray[0].Latitude = 0;
						dataArray[0].Longitude = 0;

						object[] data2 = new object[dataArray.Length];
						dataArray.CopyTo(data2, 0);
						simConnect.SetData(Definition.FLIGHT_PLAN, simObject.ID, data2);
						
						AssignFlightPlans(simObject as SimConnectAircraft);
					}

					// For tracked aircraft, state data is requested only for planes, while ground
					// data is requested for every tracked aircraft.
					if (simObject is SimConnectAircraft && simObject.trackState)
					{
						if (simObject is SimConnectPlane)
						{
							simConnect.RequestDataOnSimObject(Request.IncomingState, Definition.IncomingState, simObject.ID);
						}
                        simConnect.RequestDataOnSimObject(Request.IncomingGround, Definition.IncomingGround, simObject.ID);
					}
				}

				// Preparation and adding to the view run even when simConnect is null, so the
				// object is still listed.
				PrepareInjectedObject(simObject);
				AddObjectToViewAndCleanupPending(simObject);
                if (simObject is SimConnectAircraft)
                {
                    SimConnectAircraft aircraft = simObject as SimConnectAircraft;
                    main.DebugLine("Aircraft injected " + aircraft.title + " : User=" + simObject.Node + ", ID=" + simObject.ID + ", Sub=" + simObject.substitute);
                }
                else
                    main.DebugLine("Object injected : User=" + simObject.Node + ", ID=" + simObject.ID + ", Sub =" + simObject.substitute);
			}
			else
			{
				// An assigned ID that matches no pending object is removed from the simulator
				// again.
				if (simConnect != null)
				{
					simConnect.AIRemoveObject(objectID, Request.RemoveObject);
				}
			}
		}

		public void SimConnect_OnRecvEventObjectAddRemove(uint eventID, uint data)
		{
			if ((SimEvent)eventID == SimEvent.ObjectRemoved)
			{
				// A simulator removal notice removes the matching listed object; unknown IDs are
				// ignored.
				SimulatorObject simObject = objectList.Find(o => o.ID == data);
				if (simObject != null)
				{
					RemoveObject(simObject);
				}
			}
		}

		public void SimConnect_OnRecvEvent(uint eventID)
		{
			// Only event ID 2 is counted, by incrementing tickCount.
			if (eventID == 2)
			{
				tickCount++;
			}
		}

		public void SimConnect_OnRecvSimEvent(uint eventID, uint data)
		{
			// Event IDs at or above FirstForwarded are forwarded for the first listed object owned
			// by me. The as-cast gives null when that object is not an aircraft, and then nothing
			// is sent.
			if ((SimEvent)eventID >= SimEvent.FirstForwarded)
			{
				SimConnectAircraft aircraft = objectList.Find(o => o.owner == SimulatorObject.Owner.me) as SimConnectAircraft;
				if (aircraft != null && main.network.node.Connected)
				{
					try
					{
						if (aircraft.owner == SimulatorObject.Owner.me && userAircraft != null)
						{
							main.network.SendSimEventMessage(aircraft.ID, eventID, data);
							main.network.node.Send(userAircraft.Node);
						}
						else if (IsPlaneActuallyVisible(aircraft))
						{
							main.network.SendSimEventMessage(aircraft.ID, eventID, data);
							main.network.node.FlushData();
						}
					}
					catch (Exception e)
					{
						main.DebugLine("Failed to write sim event message: " + e.Message);
					}
					// The relay send sits outside the try, so it still runs after a failed network
					// write.
					if (main.relayClient.Connected && aircraft.hasUserRegistered)
					{
						main.relayClient.Send(aircraft.Callsign, eventID, data);
					}
				}
			}
		}

		public string GetSimulatorName()
		{
			// Returns the application name recorded by SimConnect_OnRecvOpen.
			return simulatorName;
		}

		public string GetSimulatorVersion()
		{
			// Returns the major.minor version recorded by SimConnect_OnRecvOpen.
			return simulatorVersion;
		}
		
		public void SimConnect_OnRecvOpen(string applicationName, uint simConnectVersionMajor, uint simConnectVersionMinor, uint simConnectBuildMajor, uint simConnectBuildMinor, uint applicationVersionMajor, uint applicationVersionMinor, uint applicationBuildMajor, uint applicationBuildMinor)
		{
			main.DebugLine("Connected to simulator");
			main.DebugLine("SimConnect " + simConnectVersionMajor + "." + simConnectVersionMinor + "." + simConnectBuildMajor + "." + simConnectBuildMinor);
			main.DebugLine(applicationName + " " + applicationVersionMajor + "." + applicationVersionMinor + "." + applicationBuildMajor + "." + applicationBuildMinor);

			simulatorName = applicationName;
			// Only major and minor are kept, so 11 and 0 give "11.0"; the build numbers appear
			// only in the debug line.
			simulatorVersion = applicationVersionMajor + "." + applicationVersionMinor;

			// Timers are reset and the connection tick is refreshed once the simulator details are
			// recorded.
			main.ResetTimers();
			main.DebugUpdated();
			main.UpdateConnectionTick();
		}

        public void SimConnect_OnRecvQuit()
        {
            main.DebugLine("Simulator has exited");
            // simConnect and the interpolator's handle are cleared first. CleanupObjects runs
            // while objectList still holds the objects, and the list is cleared only after it.
            simConnect = null;
            SetInterpolatorSimconnect(null);

            CleanupObjects();

            objectList.Clear();
            myAircraft = null;
            main.models.Clear();
            main.DebugUpdated();
            main.UpdateConnectionTick();
        }
		
		public void HandleException(uint exceptionCode)
		{
			switch ((SIMCONNECT_EXCEPTION)exceptionCode)
			{
				case SIMCONNECT_EXCEPTION.VERSION_MISMATCH:
					main.DebugLine("Simconnect version mismatch");
					break;
				case SIMCONNECT_EXCEPTION.WEATHER_INVALID_METAR:
					main.DebugLine("Invalid METAR");
					break;
				case SIMCONNECT_EXCEPTION.WEATHER_UNABLE_TO_GET_OBSERVATION:
					main.DebugLine("Unable to get weather observation");
					break;
				case SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED:
					// A failed creation is tied to pendingObject when one exists; otherwise only a
					// generic line is logged.
					if (pendingObject != null)
					{
						SimulatorObject temp = pendingObject;
                        // Clearing pendingObject ends the injection handshake, so later unknown
                        // objects can be listed again by ObjectInfo.
                        pendingObject = null;
						if (temp is SimConnectAircraft)
						{
							SimConnectAircraft tempPlane = (SimConnectAircraft)temp;
							main.DebugLine("Failed to inject aircraft " + tempPlane.title + " : User=" + temp.Node + ", ID=" + temp.ID + ", Sub=" + temp.substitute);
						}
						else
							main.DebugLine("Failed to inject object : User=" + temp.Node + ", ID=" + temp.ID + ", Sub =" + temp.substitute);
						// The failure is recorded on the object through addingFailed rather than
						// removing it here.
						temp.addingFailed = true;
					}
					else
						main.DebugLine("Failed to create object");
					break;
								  
				default:
					// Any other exception code is logged as a number.
					main.DebugLine("Simconnect exception: " + exceptionCode);
					break;
			}
		}
    }
}
