/*
 * Applies one network update to an aircraft that is already tracked, picked out of aircraftList by
 * both playerId and simObjectId. Each overload follows the same path: find the entry, push its
 * pause deadline forward if it is paused, resolve the sim-side object, then do nothing more unless
 * the simulator is connected and the object's hideAircraft flag is set. Inside that gate the
 * doFastUpdate, doSlowUpdate and wx flags choose which groups of fields are written. Values go out
 * either one by one through SetVariable or as packed structs through connection.SetData, depending
 * on the owner and on whether a connection exists. Each overload returns the list entry it found,
 * or null when none matched.
 */
using System;
using Microsoft.FlightSimulator.SimConnect;
using System.Windows.Forms;

namespace JoinFS {
    public partial class NetworkManager {
        /// <summary>
        /// Main overload: copies lights, controls and weather from update into the aircraft's
        /// variables or into SimConnect data blocks. Callers can test the result for null to learn
        /// whether the player/object pair was known. When the pair is unknown, no state is touched.
        /// </summary>
        public SimAircraft UpdateAircraft(ushort playerId, uint simObjectId, ref SimUpdateMain update, bool doFastUpdate, bool doSlowUpdate, bool wx) {
            // The match needs the player id and the sim object id together, plus the SimAircraft
            // type test. Because of the type test, the cast that follows cannot turn a matched
            // entry into null. If several entries match, Find returns the first one.
            var current = aircraftList.Find(o => o.playerId == playerId && o.simObjectId == simObjectId && o is SimAircraft) as SimAircraft;
            if (current != null) {
                // While the aircraft is paused, each incoming update moves pausedTime to ten
                // uptime units past now. The deadline keeps sliding forward for as long as paused
                // updates keep arriving.
                if (current.isSimPaused) {
                    current.pausedTime = timer.uptime + 10;
                }

                // Every later write goes to this resolved object rather than to the list entry.
                // The method still returns the list entry in current.
                var sim = GetOrCreateSimObjectFromAircraftList(current) as SimAircraft;

                // When either condition is false, the update is dropped entirely. In that case
                // simExtra and updatedMainData stay unchanged as well.
                if (isSimConnected && sim.hideAircraft) {
                    if (doSlowUpdate) {
                        // update slow data
                        SetVariable(sim, sim.light1, (update.lights & (1 << 0)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light2, (update.lights & (1 << 1)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light3, (update.lights & (1 << 2)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light4, (update.lights & (1 << 3)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light5, (update.lights & (1 << 4)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light6, (update.lights & (1 << 5)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light7, (update.lights & (1 << 6)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light8, (update.lights & (1 << 7)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light9, (update.lights & (1 << 8)) == 0 ? (int)0 : (int)1);
                        SetVariable(sim, sim.light10, (update.lights & (1 << 9)) == 0 ? (int)0 : (int)1);
                    }
                    // This weather group is written whoever owns the aircraft and whether or not a
                    // connection exists. The second wx group further down depends on the owner
                    // branch.
                    if (wx) {
                        SetVariable(sim, sim.avgWindDir, update.avgWindDir);
                        SetVariable(sim, sim.avgWindSpeed, update.avgWindSpeed);
                        SetVariable(sim, sim.preLoadWindDir, update.preLoadWindDir);
                        SetVariable(sim, sim.preLoadWindSpeed, update.preLoadWindSpeed);
                        SetVariable(sim, sim.preLoadBaro, update.preLoadBaro);
                        SetVariable(sim, sim.temperature, update.temperature);
                        SetVariable(sim, sim.tropoAlt, update.tropoAlt);
                        SetVariable(sim, sim.precipRate, update.precipRate);
                        SetVariable(sim, sim.precipState, update.precipState);
                        SetVariable(sim, sim.thermalLift, update.thermalLift);
                        SetVariable(sim, sim.thermalRate, update.thermalRate);
                        SetVariable(sim, sim.thermalVis, update.thermalVis);
                        SetVariable(sim, sim.cloudState, update.cloudState);
                        SetVariable(sim, sim.lastGroundIcao, update.lastGroundIcao);
                        SetVariable(sim, sim.turbState, update.turbState);
                        SetVariable(sim, sim.timeOfDayId, update.timeOfDayId);
                    }
                    // If the simulator owns the object, or there is no connection to send blocks
                    // through, every field is written individually with SetVariable. Otherwise the
                    // else branch packs a smaller set of fields into data structs for SetData.
                    if (sim.owner == Owner.Sim || connection == null) {
                        if (doFastUpdate) {
                            // update fast data
                            SetVariable(sim, sim.elevatorTrim, ToDegrees(update.elevatorTrim));
                            SetVariable(sim, sim.throttle, update.throttle);
                            SetVariable(sim, sim.mixture, update.mixture);
                            SetVariable(sim, sim.propeller, update.propeller);
                        }
                        if (doSlowUpdate) {
                            // update slow data
                            SetVariable(sim, sim.gearHandle, update.gearHandle);
                            SetVariable(sim, sim.leftBrake, update.brake);
                            SetVariable(sim, sim.rightBrake, update.brake);
                            SetVariable(sim, sim.spoilers, update.spoilers);
                        }
                        if (wx) {
                            SetVariable(sim, sim.windDirection, update.windDirection);
                            SetVariable(sim, sim.windVelocity, update.windVelocity);
                            SetVariable(sim, sim.windDirectionAbove, update.windDirectionAbove);
                            SetVariable(sim, sim.windVelocityAbove, update.windVelocityAbove);
                            SetVariable(sim, sim.visibility, update.visibility);
                            SetVariable(sim, sim.cloudCover, update.cloudCover);
                            SetVariable(sim, sim.cloudBase, update.cloudBase);
                            SetVariable(sim, sim.cloudTop, update.cloudTop);
                            SetVariable(sim, sim.precipitation, update.precipitation);
                            SetVariable(sim, sim.humidity, update.humidity);
                            SetVariable(sim, sim.pressure, update.pressure);
                            SetVariable(sim, sim.seaLevelTemp, update.seaLevelTemp);
                            SetVariable(sim, sim.dewPoint, update.dewPoint);
                            SetVariable(sim, sim.turbulence, update.turbulence);
                            // The ratio is scaled by 16 and truncated toward zero. A ratio of 0.5
                            // gives 8, and a ratio of 0.99 gives 15.
                            SetVariable(sim, sim.thermalHeight, (int)(update.thermalHeightRatio * 16.0f));
                            SetVariable(sim, sim.zuluTime, (int)update.zuluTime);
                        }
                    } else {
                        if (doFastUpdate) {
                            // update fast data
                            MainFastData fastData = new MainFastData();
                            fastData.throttle = update.throttle;
                            fastData.elevatorTrim = update.elevatorTrim;
                            // The data block is addressed by sim.objectId, so it reaches the
                            // resolved sim object and not the list entry.
                            connection.SetData(RequestData.MainFast, sim.objectId, fastData);
                        }
                        if (doSlowUpdate) {
                            // update slow data
                            MainSlowData slowData = new MainSlowData();
                            slowData.brake = update.brake;
                            slowData.gearHandle = update.gearHandle;
                            slowData.spoilers = update.spoilers;
                            connection.SetData(RequestData.MainSlow, sim.objectId, slowData);
                        }
                        if (wx) {
                            // Only zuluTime and thermalHeightRatio are filled in here, and both go
                            // unconverted. The local path scales thermalHeightRatio and casts
                            // zuluTime to int.
                            MainWeatherData weatherData = new MainWeatherData();
                            weatherData.zuluTime = update.zuluTime;
                            weatherData.thermalHeightRatio = update.thermalHeightRatio;
                            connection.SetData(RequestData.MainWeather, sim.objectId, weatherData);
                        }
                    }

                    // The whole update is stored and flagged even when no flag selected any group.
                    // This happens only after the connected/hideAircraft gate has passed.
                    sim.simExtra = update;
                    sim.updatedMainData = true;
                }
            } // end current != null check

            return current;
        }

        /// <summary>
        /// Per-engine overload for the B350 update. acftType selects the engine number, and the
        /// switch below handles only the values 1 to 4.
        /// </summary>
        public SimAircraft UpdateAircraft(ushort playerId, uint simObjectId, int acftType, ref SimUpdateMainB350 update, bool doFastUpdate, bool doSlowUpdate, bool wx) {
            var current = aircraftList.Find(o => o.playerId == playerId && o.simObjectId == simObjectId && o is SimAircraft) as SimAircraft;
            if (current != null) {
                if (current.isSimPaused) {
                    current.pausedTime = timer.uptime + 10;
                }

                var sim = GetOrCreateSimObjectFromAircraftList(current) as SimAircraft;

                if (isSimConnected && sim.hideAircraft) {
                    // Lever and starter values are set locally when the simulator owns the object
                    // or no connection exists. If the simulator owns it and a connection also
                    // exists, the local writes happen and the SetData block below is sent as well.
                    if (sim.owner == Owner.Sim || connection == null) {
                        if (doFastUpdate) {
                            // update fast data
                            switch (acftType) {
                                case 1:
                                    SetVariable(sim, sim.engine1Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine1Prop, update.propLever);
                                    SetVariable(sim, sim.engine1Mixture, update.mixtureLever);
                                    SetVariable(sim, sim.engine1Starter, update.starter);
                                    // The four angles are set locally only when there is no
                                    // connection. With a connection they reach the simulator
                                    // inside B350EngineData instead.
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine1PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine1BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine1CowlAngle, ToDegrees(update.cowlAngle));
                                        SetVariable(sim, sim.engine1ReverserAngle, ToDegrees(update.reverserAngle));
                                    }
                                    break;
                                case 2:
                                    SetVariable(sim, sim.engine2Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine2Prop, update.propLever);
                                    SetVariable(sim, sim.engine2Mixture, update.mixtureLever);
                                    SetVariable(sim, sim.engine2Starter, update.starter);
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine2PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine2BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine2CowlAngle, ToDegrees(update.cowlAngle));
                                        SetVariable(sim, sim.engine2ReverserAngle, ToDegrees(update.reverserAngle));
                                    }
                                    break;
                                case 3:
                                    SetVariable(sim, sim.engine3Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine3Prop, update.propLever);
                                    SetVariable(sim, sim.engine3Mixture, update.mixtureLever);
                                    SetVariable(sim, sim.engine3Starter, update.starter);
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine3PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine3BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine3CowlAngle, ToDegrees(update.cowlAngle));
                                        SetVariable(sim, sim.engine3ReverserAngle, ToDegrees(update.reverserAngle));
                                    }
                                    break;
                                case 4:
                                    SetVariable(sim, sim.engine4Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine4Prop, update.propLever);
                                    SetVariable(sim, sim.engine4Mixture, update.mixtureLever);
                                    SetVariable(sim, sim.engine4Starter, update.starter);
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine4PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine4BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine4CowlAngle, ToDegrees(update.cowlAngle));
                                        SetVariable(sim, sim.engine4ReverserAngle, ToDegrees(update.reverserAngle));
                                    }
                                    break;
                            }
                        }
                    }
                    // This block is sent whenever a connection exists, whoever the owner is. It
                    // carries the gauge-type values that the switch above never sets.
                    if (connection != null) {
                        if (doFastUpdate) {
                            // update fast data
                            B350EngineData engineData = new B350EngineData();
                            engineData.rpm = update.rpm;
                            engineData.propAngle = update.propAngle;
                            engineData.bladeAngle = update.bladeAngle;
                            engineData.cowlAngle = update.cowlAngle;
                            engineData.itt = update.itt;
                            engineData.torque = update.torque;
                            engineData.fuelFlow = update.fuelFlow;
                            engineData.reverserAngle = update.reverserAngle;
                            engineData.n1 = update.n1;
                            engineData.n2 = update.n2;
                            engineData.oilTemperature = update.oilTemperature;
                            engineData.fuelPressure = update.fuelPressure;
                            engineData.generatorLoad = update.generatorLoad;
                            engineData.egt = update.egt;
                            engineData.propSynchronizer = update.propSynchronizer;
                            engineData.autoFeather = update.autoFeather;
                            engineData.oilPressure = update.oilPressure;
                            engineData.ignition = update.ignition;
                            engineData.starterSwitch = update.starterSwitch;
                            // The request id is offset from B350Engine1 by acftType - 1. acftType
                            // 1 uses B350Engine1 itself, acftType 2 the next enum value, and so
                            // on. This line is not limited to the switch's range of 1 to 4.
                            connection.SetData(RequestData.B350Engine1 + acftType - 1, sim.objectId, engineData);
                        }
                    }
                }
            } // end current != null check

            return current;
        }

        /// <summary>
        /// C208 counterpart of the B350 overload. It has the same gate, the same engine switch and
        /// the same SetData offset, but its fields differ.
        /// </summary>
        public SimAircraft UpdateAircraft(ushort playerId, uint simObjectId, int acftType, ref SimUpdateMainC208 update, bool doFastUpdate, bool doSlowUpdate, bool wx) {
            var current = aircraftList.Find(o => o.playerId == playerId && o.simObjectId == simObjectId && o is SimAircraft) as SimAircraft;
            if (current != null) {
                if (current.isSimPaused) {
                    current.pausedTime = timer.uptime + 10;
                }

                var sim = GetOrCreateSimObjectFromAircraftList(current) as SimAircraft;

                if (isSimConnected && sim.hideAircraft) {
                    if (sim.owner == Owner.Sim || connection == null) {
                        if (doFastUpdate) {
                            // update fast data
                            switch (acftType) {
                                case 1:
                                    SetVariable(sim, sim.engine1Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine1Prop, update.propLever);
                                    // The C208 conditionLever is written into each engine's
                                    // mixture variable.
                                    SetVariable(sim, sim.engine1Mixture, update.conditionLever);
                                    SetVariable(sim, sim.engine1Starter, update.starter);
                                    // Only three angles are set here. This update carries no
                                    // reverserAngle.
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine1PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine1BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine1CowlAngle, ToDegrees(update.cowlAngle));
                                    }
                                    break;
                                case 2:
                                    SetVariable(sim, sim.engine2Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine2Prop, update.propLever);
                                    SetVariable(sim, sim.engine2Mixture, update.conditionLever);
                                    SetVariable(sim, sim.engine2Starter, update.starter);
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine2PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine2BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine2CowlAngle, ToDegrees(update.cowlAngle));
                                    }
                                    break;
                                case 3:
                                    SetVariable(sim, sim.engine3Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine3Prop, update.propLever);
                                    SetVariable(sim, sim.engine3Mixture, update.conditionLever);
                                    SetVariable(sim, sim.engine3Starter, update.starter);
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine3PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine3BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine3CowlAngle, ToDegrees(update.cowlAngle));
                                    }
                                    break;
                                case 4:
                                    SetVariable(sim, sim.engine4Throttle, update.throttleLever);
                                    SetVariable(sim, sim.engine4Prop, update.propLever);
                                    SetVariable(sim, sim.engine4Mixture, update.conditionLever);
                                    SetVariable(sim, sim.engine4Starter, update.starter);
                                    if (connection == null) {
                                        SetVariable(sim, sim.engine4PropAngle, ToDegrees(update.propAngle));
                                        SetVariable(sim, sim.engine4BladeAngle, ToDegrees(update.bladeAngle));
                                        SetVariable(sim, sim.engine4CowlAngle, ToDegrees(update.cowlAngle));
                                    }
                                    break;
                            }
                        }
                    }
                    // As in the B350 overload, this block goes out whenever a connection exists
                    // and doFastUpdate is set, whatever the owner.
                    if (connection != null) {
                        if (doFastUpdate) {
                            // update fast data
                            C208EngineData engineData = new C208EngineData();
                            engineData.rpm = update.rpm;
                            engineData.propAngle = update.propAngle;
                            engineData.bladeAngle = update.bladeAngle;
                            engineData.cowlAngle = update.cowlAngle;
                            engineData.itt = update.itt;
                            engineData.fuelPressure = update.fuelPressure;
                            engineData.torque = update.torque;
                            engineData.fuelFlow = update.fuelFlow;
                            engineData.ng = update.ng;
                            engineData.np = update.np;
                            engineData.oilTemperature = update.oilTemperature;
                            engineData.generatorLoad = update.generatorLoad;
                            engineData.oilPressure = update.oilPressure;
                            engineData.ignition = update.ignition;
                            engineData.egt = update.egt;
                            // This is the same acftType - 1 offset as the B350 overload, counted
                            // here from C208Engine1.
                            connection.SetData(RequestData.C208Engine1 + acftType - 1, sim.objectId, engineData);
                        }
                    }
                }
            } // end current != null check
            
            return current;
        }

        /// <summary>
        /// Fuel overload: sends the fuel state only when it is first seen or has changed, and does
        /// not test the owner.
        /// </summary>
        public SimAircraft UpdateAircraft(ushort playerId, uint simObjectId, ref SimUpdateFuel fuel, bool doFastUpdate) {
            var current = aircraftList.Find(o => o.playerId == playerId && o.simObjectId == simObjectId && o is SimAircraft) as SimAircraft;
            if (current != null) {
                if (current.isSimPaused) {
                    current.pausedTime = timer.uptime + 10;
                }

                var sim = GetOrCreateSimObjectFromAircraftList(current) as SimAircraft;

                if (isSimConnected && sim.hideAircraft) {
                    if (doFastUpdate) {
                        // update fuel
                        if (!sim.isFuelInitialized || !fuel.Equals(sim.localFuel)) {
                            if (connection != null) {
                                connection.SetData(RequestData.LocalFuel, sim.objectId, fuel);
                            }
                            // localFuel and isFuelInitialized are updated even when there is no
                            // connection. As a result, the same fuel state sent again later is
                            // skipped.
                            sim.localFuel = fuel;
                            sim.isFuelInitialized = true;
                        }
                    }
                }
            } // end current != null check
            // As in the other overloads, this returns the matched list entry, or null if the pair
            // was unknown.
            return current;
        }
    }
}
