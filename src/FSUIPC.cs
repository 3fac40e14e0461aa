/*
 * Moves per-object data between the simulator and the network for the partial FsuIpc class. The
 * two HandleGetAircraft overloads find an aircraft by node number and object id and push its next
 * position deadline ten ticks ahead. When the caller is the owner, one writes float payload slots
 * to the sim through simconnect and the other sends a sim event. The HandleGet*Msg handlers find
 * an object by familyTag and forward its sim state to the network when the local node is enabled.
 * They also record it while recording is on, and most of them pass individual values through
 * ResetSimobjectData.
 */
using System;
using System.Linq;

namespace JoinFS
{
	public partial class FsuIpc
	{
		/// <summary>
		/// Returns the matching aircraft, or null when there is none, whether or not any payload
		/// was written.
		/// </summary>
		public AircraftInfo HandleGetAircraft(ushort IPxNetNodeNumber, uint objectId, ref FrontendData payload,
			bool isOwner)
		{
			// Matches on both node number and object id, so identical ids from different nodes
			// stay separate; the cast turns no match into null.
			var targetAircraft = netWorkObjects.Find(o => o.IPxNetNodeNumber == IPxNetNodeNumber && o.objectId == objectId && o is AircraftInfo) as AircraftInfo;
			if (targetAircraft != null)
			{
				// Only remote aircraft have their position deadline moved, to ten ticks past the
				// current tick count.
				if (targetAircraft.isRemote)
					targetAircraft.positionMsgTick = (main.ticksElapsed + 10);
				var simobjectInfo = ResetRemote(targetAircraft) as AircraftInfo;
				// There are exactly 20 payload slots, so only a count from 1 to 20 is written; 0
				// or more than 20 writes nothing and leaves the stored payload as it was.
				if (Enabled && simobjectInfo.isPositionAssigned && payload.Count > 0 && payload.Count <= 20 &&
				    isOwner)
				{
					// Writes the first payload, then only payloads that differ from the last
					// stored one, so repeated identical payloads cause no sim writes.
					if (!simobjectInfo.isDataInitialized ||
					    !payload.Equals(simobjectInfo.localPayload))
					{
						if (simconnect != null)
						{
							// One struct is reused for every slot; each iteration overwrites its
							// single field before sending.
							FrontendStruct eventData = default(FrontendStruct);
							for (int j = 0; j < payload.Count; j++)
							{
								// Index j selects field aFloat(j+1); for example, a Count of 3
								// sends aFloat1, aFloat2 and aFloat3.
								switch (j)
								{
									case 0: eventData.frontendData = payload.aFloat1; break;
									case 1: eventData.frontendData = payload.aFloat2; break;
									case 2: eventData.frontendData = payload.aFloat3; break;
									case 3: eventData.frontendData = payload.aFloat4; break;
									case 4: eventData.frontendData = payload.aFloat5; break;
									case 5: eventData.frontendData = payload.aFloat6; break;
									case 6: eventData.frontendData = payload.aFloat7; break;
									case 7: eventData.frontendData = payload.aFloat8; break;
									case 8: eventData.frontendData = payload.aFloat9; break;
									case 9: eventData.frontendData = payload.aFloat10; break;
									case 10: eventData.frontendData = payload.aFloat11; break;
									case 11: eventData.frontendData = payload.aFloat12; break;
									case 12: eventData.frontendData = payload.aFloat13; break;
									case 13: eventData.frontendData = payload.aFloat14; break;
									case 14: eventData.frontendData = payload.aFloat15; break;
									case 15: eventData.frontendData = payload.aFloat16; break;
									case 16: eventData.frontendData = payload.aFloat17; break;
									case 17: eventData.frontendData = payload.aFloat18; break;
									case 18: eventData.frontendData = payload.aFloat19; break;
									case 19: eventData.frontendData = payload.aFloat20; break;
									default: break;
								}

								// The definition id is FRONTEND_FLOAT1 plus j, so this relies on
								// the 20 definitions being numbered consecutively.
								simconnect.SetData(Definitions.FRONTEND_FLOAT1 + j, simobjectInfo.familyTag, eventData);
							}
						}
						// This becomes the reference for the comparison above on the next call.
						simobjectInfo.localPayload = payload;
						simobjectInfo.isDataInitialized = true;
					}
				}
			}
			return targetAircraft;
		}

		/// <summary>
		/// Same lookup and deadline update as the payload overload, but it forwards a single event
		/// instead of float data.
		/// </summary>
		public AircraftInfo HandleGetAircraft(ushort IPxNetNodeNumber, uint objectId, uint _event, uint data,
			bool isOwner)

		{
			var targetAircraft = netWorkObjects.Find(o => o.IPxNetNodeNumber == IPxNetNodeNumber && o.objectId == objectId && o is AircraftInfo) as AircraftInfo;
			if (targetAircraft != null)
			{
				if (targetAircraft.isRemote)
					targetAircraft.positionMsgTick = (main.ticksElapsed + 10);
				var simobjectInfo = ResetRemote(targetAircraft) as AircraftInfo;
				if (Enabled && simobjectInfo.isPositionAssigned &&
				    isOwner)
				{
					// The raw event number is cast to Events. Unlike the payload overload, nothing
					// is compared against earlier calls, so each qualifying call sends the event
					// again.
					SendEvent(simobjectInfo.familyTag, (Events)_event, data);
				}
			}
			return targetAircraft;
		}

		private void HandleGetPosDataMsg(uint familyTag, double time, ref SimObjectPosition simPos)
		{
			// The first object with this familyTag that is an AircraftInfo is used; an unknown tag
			// does nothing.
			var simInfo = netWorkObjects.Find(o => o.familyTag == familyTag && o is AircraftInfo) as AircraftInfo;
			if (simInfo != null)
			{
				SimobjectData lastPerfSimData = simInfo.lastSimData;
				lastPerfSimData.cgYPosition = simPos.cgYPosition;
				lastPerfSimData.latPositionIncrement = simPos.latPositionIncrement;
				lastPerfSimData.lonPositionIncrement = simPos.lonPositionIncrement;
				lastPerfSimData.orientation = simPos.orientation;
				lastPerfSimData.verticalSpeed = simPos.verticalSpeed;
				lastPerfSimData.horizontalSpeed = simPos.horizontalSpeed;
				simInfo.time = time;
				// && binds tighter than ||, so this reads as "sim-owned, or (local node enabled
				// and broadcasting)".
				if (simInfo.owner == NetWorkObject.Owner.Sim || main.network.localNode.Enabled && IsBroadcasting(simInfo))
				{
					// A frozen object keeps its last network position and netTime, while the
					// lastSimData values above are still refreshed.
					if (!simInfo.isFrozen)
					{
						var netPosition = simInfo.netPosition;
						netPosition.x = simPos.latitude;
						netPosition.y = simPos.longitude;
						netPosition.z = simPos.altitude;
						netPosition.pitch = simPos.pitch;
						netPosition.bank = simPos.bank;
						netPosition.heading = simPos.heading;
						netPosition.velocityX = simPos.velocityX;
						netPosition.velocityY = simPos.velocityY;
						netPosition.velocityZ = simPos.velocityZ;
						simInfo.netTime = time;
					}
					if (main.network.localNode.Enabled)
					{
						try
						{
							// A sim-owned object with a user aircraft is sent with tag
							// uint.MaxValue, and only to the user aircraft's node.
							if (simInfo.owner == NetWorkObject.Owner.Sim && userAircraft != null)
							{
								if (!simInfo.isFrozen)
								{
									main.network.SendPositionMessage(uint.MaxValue, simInfo, ref simPos);
									main.network.localNode.Send(userAircraft.IPxNetNodeNumber);
								}
							}
							else if (IsBroadcasting(simInfo))
							{
								main.network.SendPositionMessage(simInfo.familyTag, simInfo, ref simPos);
								// When broadcasting, the message is built once and then sent to
								// each node separately, so each node can be throttled on its own.
								ushort[] nodeIds = main.network.localNode.GetNodeList();
								foreach (ushort nodeId in nodeIds)
								{
									// nodeUser is that node's user aircraft and may be null when
									// the node has none.
									var nodeUser = netWorkObjects.Find(o => o.IPxNetNodeNumber == nodeId && o is AircraftInfo && (o as AircraftInfo).isUser);
									// The counter is masked per node; for example, a mask of 3
									// sends on counts 0, 4, 8 and so on, which is every fourth
									// position update.
									if ((positionCount & SendRateMask(simInfo, nodeUser)) == 0)
									{
										main.network.localNode.Send(nodeId);
									}
								}
							}
							// The counter advances once per handled update, not once per node. An
							// exception thrown before this line skips the increment.
							positionCount++;
						}
						catch (Exception ex)
						{
							// Send failures are reported to the user rather than thrown, so the
							// recording and control updates below still run.
							main.ShowError("Failed to write position/velocity message: " + ex.Message);
						}
					}
				}
				// Only visible, locally simulated objects are recorded, stamped with the current
				// tick count.
				if (main.recorder.recording && simInfo.isVisible && !simInfo.isRemote)
				{
					main.recorder.Record(simInfo.NetworkAddress, main.ticksElapsed, ref simPos);
				}
				// Flight controls and brakes go through ControlValue before being stored, unlike
				// most of the fields set in HandleGetAircraftMsg.
				ResetSimobjectData(simInfo, simInfo.elevator, ControlValue(simPos.elevator));
				ResetSimobjectData(simInfo, simInfo.aileron, ControlValue(simPos.aileron));
				ResetSimobjectData(simInfo, simInfo.rudder, ControlValue(simPos.rudder));
				ResetSimobjectData(simInfo, simInfo.leftBrake, ControlValue(simPos.leftBrake));
				ResetSimobjectData(simInfo, simInfo.rightBrake, ControlValue(simPos.rightBrake));
			}
		}

		/// <summary>
		/// Follows the same send pattern as the position handler, but without per-node throttling.
		/// </summary>
		private void HandleGetHelicopterMsg(uint familyTag, ref HelicopterControls ctrlState)
		{
			var helicopter = netWorkObjects.Find(o => o.familyTag == familyTag && o is HelicopterInfo) as HelicopterInfo;
			if (helicopter != null)
			{
				if (main.network.localNode.Enabled)
				{
					try
					{
						if (helicopter.owner == NetWorkObject.Owner.Sim && userAircraft != null)
						{
							if (!helicopter.isFrozen)
							{
								// The sim-owned path passes userAircraft rather than the
								// helicopter and uses sequence number 0.
								main.network.SendHelicopterMessage(uint.MaxValue, userAircraft, 0, ref ctrlState);
								main.network.localNode.Send(userAircraft.IPxNetNodeNumber);
							}
						}
						else if (IsBroadcasting(helicopter))
						{
							// The broadcast path takes a fresh sequence number for each message
							// and sends it to all nodes at once.
							main.network.SendHelicopterMessage(helicopter.familyTag, helicopter,
								main.network.localNode.AllocSequenceNumber(), ref ctrlState);
							main.network.localNode.SendAll();
						}
					}
					catch (Exception ex)
					{
						main.ShowError("Failed to write plane state message: " + ex.Message);
					}
				}
				if (main.recorder.recording && helicopter.isVisible && !helicopter.isRemote)
				{
					main.recorder.Record(helicopter.NetworkAddress, ref ctrlState);
				}

				// Each rotor control is passed through ControlValue before ResetSimobjectData.
				ResetSimobjectData(helicopter, helicopter.mainRotorRpm, ControlValue(ctrlState.mainRotorRpm));
				ResetSimobjectData(helicopter, helicopter.mainRotorPitchRollCtrl,
					ControlValue(ctrlState.mainRotorPitchRollCtrl));
				ResetSimobjectData(helicopter, helicopter.mainRotorCollectiveCtrl,
					ControlValue(ctrlState.mainRotorCollectiveCtrl));
				ResetSimobjectData(helicopter, helicopter.mainRotorReverseCtrl,
					ControlValue(ctrlState.mainRotorReverseCtrl));
				ResetSimobjectData(helicopter, helicopter.antiTorqueRotorCtrl,
					ControlValue(ctrlState.antiTorqueRotorCtrl));
			}
		}

		/// <summary>
		/// Sends and records plane state the same way the helicopter handler does.
		/// </summary>
		private void HandleGetPlaneMsg(uint familyTag, ref PlaneState ctrlState)
		{
			// Matches only PlaneInfo objects with this familyTag.
			var plane = netWorkObjects.Find(o => o.familyTag == familyTag && o is PlaneInfo) as PlaneInfo;
			if (plane != null)
			{
				if (main.network.localNode.Enabled)
				{
					try
					{
						if (plane.owner == NetWorkObject.Owner.Sim && userAircraft != null)
						{
							if (!plane.isFrozen)
							{
								main.network.SendPlaneMessage(uint.MaxValue, userAircraft, 0, ref ctrlState);
								main.network.localNode.Send(userAircraft.IPxNetNodeNumber);
							}
						}
						else if (IsBroadcasting(plane))
						{
							main.network.SendPlaneMessage(plane.familyTag, plane,
								main.network.localNode.AllocSequenceNumber(), ref ctrlState);
							main.network.localNode.SendAll();
						}
					}
					catch (Exception ex)
					{
						main.ShowError("Failed to write plane state message: " + ex.Message);
					}
				}
				if (main.recorder.recording && plane.isVisible && !plane.isRemote)
				{
					main.recorder.Record(plane.NetworkAddress, ref ctrlState);
				}
			}
		}

		private void HandleGetAircraftMsg(uint familyTag, ref FullAircraftState ctrlState)
		{
			// This lookup has no type filter. If the first object with this tag is not an
			// AircraftInfo, the cast gives null and nothing happens.
			var aircraft = netWorkObjects.Find(o => o.familyTag == familyTag) as AircraftInfo;
			if (aircraft != null)
			{
				if (main.network.localNode.Enabled)
				{
					try
					{
						if (aircraft.owner == NetWorkObject.Owner.Sim && userAircraft != null)
						{
							if (!aircraft.isFrozen)
							{
								main.network.SendAircraftMessage(uint.MaxValue, userAircraft, 0, ref ctrlState);
								main.network.localNode.Send(userAircraft.IPxNetNodeNumber);
							}
						}
						else if (IsBroadcasting(aircraft))
						{
							main.network.SendAircraftMessage(aircraft.familyTag, aircraft,
								main.network.localNode.AllocSequenceNumber(), ref ctrlState);
							main.network.localNode.SendAll();
						}
					}
					catch (Exception ex)
					{
						main.ShowError("Failed to write aircraft state message: " + ex.Message);
					}
				}
				// Unlike the other handlers, this recording check does not exclude remote objects.
				if (main.recorder.recording && aircraft.isVisible)
					main.recorder.Record(aircraft.NetworkAddress, ref ctrlState);

				ResetSimobjectData(aircraft, aircraft.aileronTrim, ctrlState.aileronTrim);
				ResetSimobjectData(aircraft, aircraft.elevatorTrim, ctrlState.elevatorTrim);
				// lights is a bit field: bit 0 nav, 1 beacon, 2 landing, 3 taxi, 4 strobe, 5
				// panel, 6 recognition, 7 wing, 8 logo, 9 cabin. For example, lights = 5 turns nav
				// and landing on and the rest off.
				ResetSimobjectData(aircraft, aircraft.lightNav, (ctrlState.lights & 1) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightBeacon, (ctrlState.lights & 2) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightLanding, (ctrlState.lights & 4) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightTaxi, (ctrlState.lights & 8) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightStrobe, (ctrlState.lights & 16) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightPanel, (ctrlState.lights & 32) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightRecognition, (ctrlState.lights & 64) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightWing, (ctrlState.lights & 128) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightLogo, (ctrlState.lights & 256) == 0 ? 0 : 1);
				ResetSimobjectData(aircraft, aircraft.lightCabin, (ctrlState.lights & 512) == 0 ? 0 : 1);
				// One gear value feeds both the handle and the position.
				ResetSimobjectData(aircraft, aircraft.gearHandle, ctrlState.gear);
				ResetSimobjectData(aircraft, aircraft.gearPosition, ctrlState.gear);
				ResetSimobjectData(aircraft, aircraft.flaps, ctrlState.flaps);
				ResetSimobjectData(aircraft, aircraft.spoilers, ControlValue(ctrlState.spoilers));
				ResetSimobjectData(aircraft, aircraft.parkingBrake, ctrlState.parkingBrake);
				ResetSimobjectData(aircraft, aircraft.smoke, ctrlState.smoke);
				ResetSimobjectData(aircraft, aircraft.transponderMode, ctrlState.transponderMode);
				ResetSimobjectData(aircraft, aircraft.transponderCode, ctrlState.transponderCode);
				ResetSimobjectData(aircraft, aircraft.com1, ctrlState.com1);
				ResetSimobjectData(aircraft, aircraft.com2, ctrlState.com2);
				ResetSimobjectData(aircraft, aircraft.nav1, ctrlState.nav1);
				ResetSimobjectData(aircraft, aircraft.nav2, ctrlState.nav2);
				ResetSimobjectData(aircraft, aircraft.com1Standby, ctrlState.com1Standby);
				ResetSimobjectData(aircraft, aircraft.com2Standby, ctrlState.com2Standby);
				ResetSimobjectData(aircraft, aircraft.nav1Standby, ctrlState.nav1Standby);
				ResetSimobjectData(aircraft, aircraft.nav2Standby, ctrlState.nav2Standby);
				ResetSimobjectData(aircraft, aircraft.adf1, ctrlState.adf1);
				ResetSimobjectData(aircraft, aircraft.adf2, ctrlState.adf2);
				ResetSimobjectData(aircraft, aircraft.obs1, ctrlState.obs1);
				ResetSimobjectData(aircraft, aircraft.obs2, ctrlState.obs2);
				ResetSimobjectData(aircraft, aircraft.headingBug, ctrlState.headingBug);
				ResetSimobjectData(aircraft, aircraft.isApMaster, ctrlState.isApMaster);
				ResetSimobjectData(aircraft, aircraft.isApHeading, ctrlState.isApHeading);
				ResetSimobjectData(aircraft, aircraft.isApNav, ctrlState.isApNav);
				ResetSimobjectData(aircraft, aircraft.isApAlt, ctrlState.isApAlt);
				ResetSimobjectData(aircraft, aircraft.apAltitude, ctrlState.apAltitude);
				ResetSimobjectData(aircraft, aircraft.isApAirspeed, ctrlState.isApAirspeed);
				ResetSimobjectData(aircraft, aircraft.apAirspeed, ctrlState.apAirspeed);
				ResetSimobjectData(aircraft, aircraft.isApVerticalSpeed, ctrlState.isApVerticalSpeed);
				ResetSimobjectData(aircraft, aircraft.apVerticalSpeed, ctrlState.apVerticalSpeed);
				ResetSimobjectData(aircraft, aircraft.isApApproach, ctrlState.isApApproach);
				ResetSimobjectData(aircraft, aircraft.isApBackcourse, ctrlState.isApBackcourse);
				ResetSimobjectData(aircraft, aircraft.isApYawDamper, ctrlState.isApYawDamper);
				ResetSimobjectData(aircraft, aircraft.isApAutoThrottle, ctrlState.isApAutoThrottle);
				ResetSimobjectData(aircraft, aircraft.isApWingLeveler, ctrlState.isApWingLeveler);
				ResetSimobjectData(aircraft, aircraft.apMachHold, ctrlState.apMachHold);
				// Pressure is scaled by 16 and truncated to int; for example, 1013.25 becomes
				// 16212.
				ResetSimobjectData(aircraft, aircraft.apBarometricPressure, (int)(ctrlState.apBarometricPressure * 16f));
				ResetSimobjectData(aircraft, aircraft.flags, (int)ctrlState.flags);

				// The full state is stored and marked initialized before
				// AcknowledgeDataInitialized is called, so that call sees the new state.
				aircraft.localCtrlStatus = ctrlState;
				aircraft.isStateInitialized = true;
				AcknowledgeDataInitialized(aircraft);
			}
		}
	}
}
