/*
 * Handles the simulator's SimConnect callbacks for a shared object list, `objects`. Data replies
 * are routed by request kind. Unknown simulator objects get listed, positions and motion are
 * copied in and forwarded to network nodes, and smoke, payload, lights and variable blocks are
 * passed on to the network and the recorder. Injected objects are matched to their simulator IDs
 * through the single `pendingObject` slot, which a failed creation also clears. Pause, view and
 * removal events, connection open, quit and exceptions, and a per-type default radio count are
 * handled here too.
 */
using System;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
    public partial class AirTraffic
    {
		/// <summary>
		/// Dispatches one data reply by the request kind in `nRequestID`, using `oRequestID` as the
		/// simulator object ID to look up in `objects`. IDs of 100 and above are also passed to the
		/// matching aircraft's variable set after the switch, so they are not logged as unknown.
		/// </summary>
		public unsafe void OnRecvSimobjectData(uint oRequestID, uint nRequestID, object data)
        {
			// A zero object ID is ignored entirely.
			if (oRequestID > 0)
            {
				Requests requestId = (Requests)nRequestID;
				
				switch (requestId)
                {
					case Requests.AircraftData:
						{
							SimObject _object = objects.Find(o => o.id == oRequestID);

							if (_object == null)
							{
								// New objects are only listed while no injection is waiting for
								// its assigned ID, so reports for unknown objects are ignored
								// until `pendingObject` is cleared.
								if (pendingObject == null)
								{
									ObjectData packet = (ObjectData)data;
									// Trims spaces and tabs from both ends of the title, for
									// example "  Cub\t" becomes "Cub".
									string _title = packet.title.TrimStart(new char[] { ' ', '\t' }).TrimEnd(new char[] { ' ', '\t' });
									string _model = packet.model;
									// Strips the listed prefixes and the ".0.text" suffix so that
									// only the model text remains.
									_model = _model.Replace("TTATCCOM.AC_MODEL ", "");
									_model = _model.Replace("TTATCCOM.AC_MODEL_", "");
									_model = _model.Replace("TT:ATCCOM.AC_MODEL ", "");
									_model = _model.Replace("TT:ATCCOM.AC_MODEL_", "");
									_model = _model.Replace("$$:", "");
									_model = _model.Replace(".0.text", "");
									string _atcType = packet.atc_type;
									// Replaces one character sequence in the ATC type with a
									// single dash character.
									_atcType = _atcType.Replace("â€“", "–");

									// Unrecognised categories become a plain `SimObject` built
									// from the model only.
									switch (packet.category)
									{
										case "Boat":
											_object = new Boat(oRequestID, _title, _model, _atcType, packet.sim_on_ground != 0);
											break;
										case "GroundVehicle":
											_object = new GroundVehicle(oRequestID, _title, _model, _atcType, packet.sim_on_ground != 0);
											break;
										case "Airplane":
											_object = new Airplane(oRequestID, _title, _model, _atcType, packet.sim_on_ground != 0);
											break;
										case "Helicopter":
											_object = new Helicopter(oRequestID, _title, _model, _atcType, packet.sim_on_ground != 0);
											break;
										default:
											_object = new SimObject(oRequestID, _model);
											break;
									}

									_object.radios = main.simConnectManager.GetNumRadios(_object.aircraftType);
									main.simConnectManager.GetAircraftLocals(_object.aircraftType, out _object.aircraftLocals, out _object.subType);
									// The object stays listed until ten units of `elapsedTime`
									// from now. Each later report for a non-injected object pushes
									// this forward again.
									_object.expireTime = main.elapsedTime + 10.0d;
									_object.smokeCount = main.simConnectManager.GetSmokeCount(_object.aircraftType);
									RequestObjectData(_object);

									objects.Add(_object);

									// Only an aircraft owned by the user becomes `userAircraft`,
									// and its flight plan becomes the user flight plan.
									if (_object.owner == SimObject.Owner.User && _object is Aircraft)
									{
										userAircraft = _object as Aircraft;
										userFlightPlan = userAircraft.flightPlan;
									}

									if (_object is Aircraft)
									{
										Aircraft _aircraft = _object as Aircraft;
										_aircraft.flightPlan.title = main.simConnectManager.ResolveSimTitle(_aircraft.aircraftType, _title);
										main.LogMessage("Listing aircraft '" + _aircraft.flightPlan.title + "' User 'Me' - ID '" + _object.id + "' - Model '" + _object.aircraftType + "'");
									}
									else
									{
										main.LogMessage("Listing object 'Me' - ID '" + _object.id + "' - Model '" + _object.aircraftType + "'");
									}
								}
							}
							else if (!_object.injected)
							{
								// Injected objects are not refreshed here, so their expiry depends
								// on other code.
								_object.expireTime = main.elapsedTime + 10.0d;
							}

							break;
						}
					case Requests.AircraftPositionVelocity:
                        {
							SimObject _object = objects.Find(o => o.id == oRequestID);

							if (_object != null)
							{
								// Copies position and attitude into the object's global position
								// and stamps the time of the fix.
								PositionVelocityData _data = (PositionVelocityData)data;
								Position global = _object.globalPosition;
								global.altitude = _data.altitude;
								global.latitude = _data.latitude;
								global.longitude = _data.longitude;
								global.bank = _data.bank;
								global.heading = _data.heading;
								global.pitch = _data.pitch;
								global.ground = _data.groundAltitude;
								global.onGround = _data.onGround;
								_object.simTimeStampPos = main.elapsedTime;

								// Motion is taken and forwarded only for the user's object, or for
								// a remote object while connected to the network.
								if (_object.owner == SimObject.Owner.User || main.network.localNode.Connected && IsRemote(_object))
								{
									// Velocity is copied from the simulator only while
									// `initMotion` is false.
									if (!_object.initMotion)
									{
										Velocity _velocity = _object.velocity;
										_velocity.x = _data.velocityWorldX;
										_velocity.y = _data.velocityWorldY;
										_velocity.z = _data.velocityWorldZ;
										_velocity.bodyX = _data.velocityBodyX;
										_velocity.bodyY = _data.velocityBodyY;
										_velocity.bodyZ = _data.velocityBodyZ;
										_velocity.rotationVelocityBodyX = _data.rotationVelocityBodyX;
										_velocity.rotationVelocityBodyY = _data.rotationVelocityBodyY;
										_velocity.rotationVelocityBodyZ = _data.rotationVelocityBodyZ;
										_object.simTimeStampMotion = main.elapsedTime;
									}

									if (main.network.localNode.Connected)
									{
										try
										{
											if (IsRemote( _object ))
											{
												// Writes the message once, then sends it to each
												// node whose update slot falls due.
												main.network.WritePositionVelocity( _object, ref _data );

												LocalNode.Nuid[] _nodeList = main.network.localNode.GetNodeList();

												for (int i = 0; i < _nodeList.Length; i++)
												{
													LocalNode.Nuid _node = _nodeList[i];
													// Finds the aircraft that this node controls, which
													// may be null, and uses it to pick a send rate mask.
													SimObject _nodeAircraft = objects.Find( o => o.ownerNuid == _node && o is Aircraft && (o as Aircraft).controlled );
													int _bitMask = GetConnectionComplexityMask( _object, _nodeAircraft );

													if (!main.network.HasExternalCapability( _node ))
													{
														// Nodes without the external capability get mask 31,
														// so they receive only every 32nd update. For
														// example, an update count of 64 is sent, but 65 is
														// not.
														_bitMask = 31;
													}

													if ((_object.updateCount & _bitMask) == 0)
													{
														main.network.localNode.Send( _node );
													}
												}
											}

											// Counts every update while connected, including
											// non-remote objects, so the send rate masks above
											// stay in phase.
											_object.updateCount++;
										}
										catch (Exception _e)
										{
											main.LogMessage( "ERROR - Failed to write position/velocity message: " + _e.Message );
										}
									}
								}

								if (main.recorder.recording && _object.record && !_object.injected)
								{
									// Recording skips injected objects, so only aircraft reported
									// by the simulator are recorded.
									main.recorder.Record( _object.recorderId, main.elapsedTime, ref _data );
								}
							}

							break;
                        }
					case Requests.AircraftControlSurfaces:
                        {
							CreateAircraftControlSurfaceData _data = (CreateAircraftControlSurfaceData)data;
							Objects_SetControlSurfaceData( oRequestID, main.elapsedTime, ref _data );
							break;
                        }
					case Requests.Floats1:
						{
							FloatsData _data = (FloatsData)data;
							SetFloatsData( oRequestID, 1, ref _data );
							break;
						}
					case Requests.Floats2:
						{
							FloatsData _data = (FloatsData)data;
							SetFloatsData(oRequestID, 2, ref _data);
							break;
						}
					case Requests.Floats3:
						{
							FloatsData _data = (FloatsData)data;
							SetFloatsData(oRequestID, 3, ref _data);
							break;
						}
					case Requests.Floats4:
						{
							FloatsData _data = (FloatsData)data;
							SetFloatsData(oRequestID, 4, ref _data);
							break;
						}
					case Requests.Integers1:
						{
							IntegersData _data = (IntegersData)data;
							SetIntegersData(oRequestID, 1, ref _data);
							break;
						}
					case Requests.Integers2:
						{
							IntegersData _data = (IntegersData)data;
							SetIntegersData(oRequestID, 2, ref _data);
							break;
						}
					case Requests.Integers3:
						{
							IntegersData _data = (IntegersData)data;
							SetIntegersData(oRequestID, 3, ref _data);
							break;
						}
					case Requests.Integers4:
						{
							IntegersData _data = (IntegersData)data;
							SetIntegersData(oRequestID, 4, ref _data);
							break;
						}
					case Requests.AircraftSmoke:
						{
							// Counts every smoke reply, even ones for unknown objects. This
							// counter drives the periodic resend further down.
							smokeCounter++;

							Aircraft _object;

							if ((_object = objects.Find( o => o.id == oRequestID ) as Aircraft) != null)
							{
								SmokeData _data = (SmokeData)data;
								uint[] _addresses = new uint[4];
								// Treats the smoke fields as a contiguous int array starting at
								// `smoke0`, indexed up to the object's smoke count and capped at
								// 99.
								int* _address = &_data.smoke0;

								for (int i = 0; i < _object.smokeCount && i < 99; i++)
								{
									if (_address[i] != 0)
									{
										// Packs the flags into a 128-bit mask: `i >> 5` picks the
										// word and `i & 31` picks the bit. For example, smoke 37
										// sets bit 5 of word 1.
										_addresses[i >> 5] |= 1u << (i & 31);
									}
								}

								// Sends when the mask changed, and also on every fourth smoke
								// reply, so unchanged state is resent periodically.
								if (!SameMask( _addresses, _object.smokeMask ) || (smokeCounter & 3) == 0)
								{
									if (main.network.localNode.Connected)
                                    {
                                        try
                                        {
											if (_object.owner == SimObject.Owner.User && sharedAircraft != null)
                                            {
												// When the user aircraft is shared, the message uses
												// `uint.MaxValue` and a default node ID and goes
												// only to the shared aircraft's owner. Otherwise it
												// is broadcast under the object's own network ID.
												main.network.WriteSmoke( uint.MaxValue, default( LocalNode.Nuid ), ref _addresses );
												main.network.localNode.Send( sharedAircraft.ownerNuid );
											}
											else if (IsRemote( _object ) && !_object.injected)
                                            {
												main.network.WriteSmoke( _object.networkId, main.network.localNode.GetLocalNuid(), ref _addresses );
												main.network.localNode.Broadcast();
											}
                                        }
                                        catch (Exception _e)
                                        {
											main.LogMessage("ERROR - Failed to write aircraft smoke message: " + _e.Message);
                                        }
                                    }

									if (main.recorder.recording && _object.record && !_object.injected)
									{
										main.recorder.Record( _object.recorderId, ref _addresses );
									}

									// The stored mask is replaced only when sent. It is then
									// flagged as changed for consumers elsewhere.
									_object.smokeMask = _addresses;
									_object.smokeMaskChanged = true;
								}
							}

							break;
						}
					case Requests.AircraftLights:
						{
							LightsData _data = (LightsData)data;
							SetLightsData( oRequestID, ref _data );
							break;
						}
					case Requests.AircraftPayload:
						{
							Aircraft _object;

							if ((_object = objects.Find( o => o.id == oRequestID ) as Aircraft) != null)
							{
								PayloadData _data = (PayloadData)data;

								if (main.network.localNode.Connected)
								{
									try
									{
										if (_object.owner == SimObject.Owner.User && sharedAircraft != null)
										{
											main.network.WritePayload( uint.MaxValue, default( LocalNode.Nuid ), ref _data );
											main.network.localNode.Send( sharedAircraft.ownerNuid );
										}
										else if (IsRemote( _object ) && !_object.injected)
										{
											main.network.WritePayload( _object.networkId, main.network.localNode.GetLocalNuid(), ref _data );
											main.network.localNode.Broadcast();
										}
									}
									catch (Exception _e)
									{
										main.LogMessage("ERROR - Failed to write aircraft payload message: " + _e.Message);
									}
								}

								if (main.recorder.recording && _object.record)
								{
									main.recorder.Record( _object.recorderId, ref _data );
								}

								// Stores the latest payload on the aircraft even when not
								// connected.
								_object.localPayload = _data;
								_object.payloadChanged = true;
							}

							break;
						}
					case Requests.AircraftPosition:
						{
							SimObject _object = objects.Find( o => o.id == oRequestID );

							if (_object != null)
                            {
								// A position-only fix is applied to the user's own object only
								// while an aircraft is shared. Objects the user does not own
								// always take it.
								if (_object.owner != SimObject.Owner.User || sharedAircraft != null)
                                {
									PositionData _data = (PositionData)data;
									Position global = _object.globalPosition;
									global.altitude = _data.altitude;
									global.latitude = _data.latitude;
									global.longitude = _data.longitude;
									global.bank = _data.bank;
									global.heading = _data.heading;
									global.pitch = _data.pitch;
									global.ground = _data.groundAltitude;
									global.onGround = _data.onGround;
									_object.simTimeStampPos = main.elapsedTime;
								}
							}

							break;
						}
					default:
						// IDs of 100 and above are variable-set requests handled below, not
						// unknown ones.
						if (nRequestID < 100)
						{
							main.LogMessage("ERROR - Unknown request ID '" + nRequestID + "'");
						}
						break;
				}
				
				if (nRequestID >= 100)
				{
					Aircraft uvRequest = objects.Find( o => o.id == oRequestID ) as Aircraft;

					if (uvRequest != null)
                    {
						uvRequest.variableSet.ProcessData( (VariableSet.Requests)nRequestID, data );
                    }
				}
            }
		}

		/// <summary>
		/// Returns true only for equal lengths and equal words. A null `previous` returns false, so
		/// the first mask seen always counts as changed.
		/// </summary>
		private static bool SameMask(uint[] mask, uint[] previous)
		{
			if (previous == null || mask.Length != previous.Length)
				return false;

			for (int i = 0; i < mask.Length; i++)
			{
				if (mask[i] != previous[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// Takes the ATC ID as the text after the first space, applies it to every remote aircraft,
		/// and broadcasts it when connected.
		/// </summary>
		public void OnRecvSimobjectDataByType(uint requestId, string data)
        {
			Requests events = (Requests)requestId;

			if (events == Requests.AircraftATC)
            {
				int _index = data.IndexOf(' ');
				
				// Input with no space, or of length 1 or less, is ignored. For example, "ABC 123"
				// yields "123".
				if (_index != -1 && data.Length > 1)
                {
					string _atcId = data.Substring( _index + 1 );

					foreach (SimObject _object in objects)
                    {
						if (_object is Aircraft && IsRemote(_object))
                        {
							(_object as Aircraft).SetAtcId(_atcId);
						}
					}

					if (main.network.localNode.Connected)
                    {
						main.network.WriteAtcId( _atcId );
						main.network.localNode.Broadcast();
					}
				}
			}
		}

		/// <summary>
		/// Completes an injection by giving `pendingObject` the simulator's ID. With no injection
		/// pending, the ID is reported to `requester` as a created object.
		/// </summary>
		public void OnRecvAssignedObjectId(uint dwObjectID, uint dwRequestID)
        {
			Requests events = (Requests)dwRequestID;
			
			if (events == Requests.CreateObject)
            {
				if (pendingObject != null)
                {
					SimObject _object = pendingObject;
					// Clearing the slot first lets the next injection or listing proceed.
					pendingObject = null;
					_object.id = dwObjectID;
					_object.variableSet.id = dwObjectID;

					// Picks the variable list by object class. Other object types load no file.
					if (_object is Airplane)
						_object.variableSet.LoadVariablesFile( "Plane.txt" );
					else if (_object is Helicopter)
						_object.variableSet.LoadVariablesFile( "Rotorcraft.txt" );

					_object.setExtraVariables = true;
					AddNewObject( _object );

					if (_object is Aircraft)
                    {
						Aircraft _aircraft = _object as Aircraft;
						main.LogMessage("Aircraft injected '" + _aircraft.flightPlan.title + "' - User '" + (_object.owner == SimObject.Owner.Network ? _object.ownerNuid.ToString() : "Me") + "' - ID '" + _object.id + "' - Sub '" + _object.subModel + "'");
                    }
					else
						main.LogMessage("Object injected - User '" + (_object.owner == SimObject.Owner.Network ? _object.ownerNuid.ToString() : "Me") + "' - ID '" + _object.id + "' - Sub '" + _object.subModel + "'");
				}
				else if (requester != null)
					requester.Request(dwObjectID, Requests.ObjectCreated);
			}
		}

		public void OnEventObjectAddRemove(uint dwID, uint dwData)
        {
			Events _event = (Events)dwID;

			// Removes the object with the ID carried in `dwData`, if one is listed.
			if (_event != Events.None && _event == Events.ObjectRemoved)
            {
				SimObject _object = objects.Find(o => o.id == dwData);

				if (_object != null)
                {
					RemoveObject( _object );
                }
			}
		}

		public void OnEventFrame(uint dwID)
        {
			Events _event = (Events)dwID;

			if (_event == Events.Frame)
            {
				// Counts simulator frames for use elsewhere.
				frameCount++;
			}
		}

		/// <summary>
		/// Pause events set the paused state on objects not owned by the network. View-range events
		/// from the user's aircraft are forwarded and recorded.
		/// </summary>
		public void OnEvent(uint dwID, uint dwData)
        {
			Events _event = (Events)dwID;

			if (_event == Events.Pause)
            {
				main.MonitorEvent( "Simulator Pause '" + dwData + "'");

				foreach (SimObject _object in objects)
				{
					if (_object.owner != SimObject.Owner.Network)
                    {
						// A value of 1 means paused, and any other value means resumed.
						_object.paused = (dwData == 1);
					}
				}
			}
			else if (_event >= Events.View && _event <= Events.HipMirror)
            {
				Aircraft _object;

				if ((_object = objects.Find(o => o.owner == SimObject.Owner.User) as Aircraft) != null && main.network.localNode.Connected)
                {
					try
					{
						if (_object.owner == SimObject.Owner.User && sharedAircraft != null)
						{
							main.network.WriteSimEvent(_object.networkId, dwID, dwData);
							main.network.localNode.Send(sharedAircraft.ownerNuid);
						}
						else if (IsRemote(_object) && !_object.injected)
						{
							main.network.WriteSimEvent(_object.networkId, dwID, dwData);
							main.network.localNode.Broadcast();
						}
					}
					catch (Exception _e)
					{
						main.LogMessage("ERROR - Failed to write sim event message: " + _e.Message);
					}

					if (main.recorder.recording && _object.record)
					{
						main.recorder.Record(_object.recorderId, dwID, dwData);
					}
                }
			}
        }

		public string GetSimTitle()
        {
			// Shows the not-connected text when disconnected or when no title was received.
			if (Connected && simTitle != "")
				return simTitle;
			else
				return Resources.Strings.NotConnected;
        }

		public string GetSimVersion()
        {
			return simVersion;
		}

		/// <summary>
		/// Runs when the simulator connection opens. It closes the other simulator link, records
		/// the title and version, and resets connection-dependent state.
		/// </summary>
		public void OnOpenSimconnect(string szApplicationName, uint dwSimConnectVersionMajor, uint dwSimConnectVersionMinor, uint dwSimConnectBuildMajor, uint dwSimConnectBuildMinor, uint dwApplicationVersionMajor, uint dwApplicationVersionMinor, uint dwApplicationBuildMajor, uint dwApplicationBuildMinor)
        {
			xplane.Close();

			// Maps this application name to a display name.
			if (szApplicationName == "KittyHawk")
				szApplicationName = "Microsoft Flight Simulator 2020";

			main.LogMessage("Connected to simulator");
			main.LogMessage("SimConnect '" + dwSimConnectVersionMajor + "." + dwSimConnectVersionMinor + "." + dwSimConnectBuildMajor + "." + dwSimConnectBuildMinor + "'");
			main.LogMessage(szApplicationName + " '" + dwApplicationVersionMajor + "." + dwApplicationVersionMinor + "." + dwApplicationBuildMajor + "." + dwApplicationBuildMinor + "'");
			simTitle = szApplicationName;
			// Keeps only the major and minor version, for example "11.0".
			simVersion = dwApplicationVersionMajor + "." + dwApplicationVersionMinor;

			main.WriteConnectionData();
			main.TryTextToSpeechVoiceInit();
			main.catSimulator?.manualSet.SetSamples(3);
			main.catPilot?.manualSet.SetSamples(3);
			main.syncTimer.Reset();
			TryAircraftSimulatorCorruptionWarning();
		}

		public void OnQuitSimconnect()
		{
			Close();
		}

		public void OnExceptionSimconnect(uint dwException)
        {
			switch((SIMCONNECT_EXCEPTION)dwException)
            {
				case SIMCONNECT_EXCEPTION.CREATE_OBJECT_FAILED:
					// A failed injection frees `pendingObject` and flags the object for deletion,
					// which lets listing and further injections continue.
					if (pendingObject != null)
					{
						SimObject _object = pendingObject;
						pendingObject = null;

						if (_object is Aircraft)
                        {
							Aircraft _aircraft = _object as Aircraft;
							main.LogMessage("ERROR - Failed to inject aircraft '" + _aircraft.flightPlan.title + "' - User '" + (_object.owner == SimObject.Owner.Network ? _object.ownerNuid.ToString() : "Me") + "' - ID '" + _object.id + "' - Sub '" + _object.subModel + "'");
                        }
						else
							main.LogMessage("ERROR - Failed to inject object - User '" + (_object.owner == SimObject.Owner.Network ? _object.ownerNuid.ToString() : "Me") + "' - ID '" + _object.id + "' Sub - '" + _object.subModel + "'");

						_object.tryToDelete = true;
					}
					else
						main.LogMessage("ERROR - Failed to create object");
					break;
				case SIMCONNECT_EXCEPTION.VERSION_MISMATCH:
					main.LogMessage("ERROR - Simconnect version mismatch");
					break;
				case SIMCONNECT_EXCEPTION.WEATHER_INVALID_METAR:
					main.LogMessage("ERROR - Invalid METAR");
					break;
				case SIMCONNECT_EXCEPTION.WEATHER_UNABLE_TO_GET_OBSERVATION:
					main.LogMessage("ERROR - Unable to get weather observation");
					break;
				default:
					main.LogMessage("ERROR - Simconnect exception - " + dwException);
					break;
			}
        }

		public int GetRadios(AirplaneInfo.Radio _data)
        {
			// Returns the stored radio count for the ICAO type, or 0 when the info is null or the
			// type has no entry.
			if (_data != null && defaultRadios.ContainsKey(_data.icaoType))
				return defaultRadios[_data.icaoType];

			return 0;
        }

		public void SetRadios(AirplaneInfo.Radio _data, int _radios)
		{
			if (_data != null)
			{
				// A count of zero removes the entry rather than storing it. This matches
				// `GetRadios` returning 0 for a missing type.
				if (_radios != 0)
				{
					defaultRadios[_data.icaoType] = _radios;
				}
				else if (defaultRadios.ContainsKey(_data.icaoType))
				{
					defaultRadios.Remove(_data.icaoType);
				}
			}
		}
	}
}
