/*
 * Opens a SimConnect session to the flight simulator and declares everything the rest of the class
 * uses to exchange aircraft state with it. After the connection is created, numbered data
 * definitions are built by appending simulation variables with units and wire types. Each
 * definition is then bound to a managed struct, and client event IDs are mapped to simulator event
 * names and put into one highest-priority notification group. Message handlers and system-event
 * subscriptions are attached last. Within each definition, the order of AddToDataDefinition calls
 * fixes the byte layout that the registered struct must follow. Failures are reported through main
 * instead of being thrown.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.FlightSimulator.SimConnect;

namespace JoinFS
{
    public partial class ðõä
    {
        /// <summary>
        /// Does its work only while ðéâóîþñîü is false and never changes that flag, so whatever
        /// code sets the flag decides whether a second call would open another session. Nothing is
        /// returned. On success, simconnect holds a live connection with all definitions, structs,
        /// events and handlers in place. On failure, the exception is handed to main and the method
        /// returns normally.
        /// </summary>
        public void óÿûúóèìâèéïîèöñ()
        {
            // When the flag is already true the whole body is skipped, leaving simconnect and
            // every registration untouched; nothing is logged in that case.
            if (!ðéâóîþñîü)
            {
                try
                {
                    // Opening the session comes first because every later call goes through this
                    // instance. The arguments are the client name shown to the simulator, the
                    // window that receives SimConnect's notification message, the message number
                    // 1026 that SimConnect posts to that window when data is waiting, no Win32
                    // event handle, and configuration index 0. In the managed API, replies reach
                    // the handlers attached at the end only when ReceiveMessage is called, so this
                    // message number must be the one the main window reacts to.
                    simconnect = new SimConnect("JoinFS", main.Handle, 1026, null, 0);
                    // Definition íêóôîæõüðâïôóíë is a text-heavy block: three 32-byte strings, one
                    // 256-byte string and one 32-bit integer, 356 bytes in all (32 + 32 + 32 + 256
                    // + 4). Each AddToDataDefinition call appends one field to its definition, so
                    // the call order here is the byte order of the reply. It must match the member
                    // order of the struct registered for this ID further down. String fields take
                    // a null unit because there is nothing to convert.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íêóôîæõüðâïôóíë, "CATEGORY", null,
                                                   SIMCONNECT_DATATYPE.STRING32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íêóôîæõüðâïôóíë, "ATC ID", null,
                                                   SIMCONNECT_DATATYPE.STRING32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íêóôîæõüðâïôóíë, "ATC MODEL", null,
                                                   SIMCONNECT_DATATYPE.STRING32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // TITLE is the only 256-byte string in the method while the other text fields
                    // here are 32 bytes. The struct member that receives it must declare the same
                    // fixed 256-byte size, otherwise the INT32 that follows would be read from the
                    // wrong offset.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íêóôîæõüðâïôóíë, "TITLE", null,
                                                   SIMCONNECT_DATATYPE.STRING256, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // IS USER SIM is read as an INT32 with no unit and gives 1 for true and 0 for
                    // false. It is the last field, occupying bytes 352 to 355 of the 356-byte
                    // record.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íêóôîæõüðâïôóíë, "IS USER SIM", null,
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition éæâðçéêðõúðëüñèâëþòíîìåô is a full motion snapshot: three FLOAT64
                    // position values followed by twelve FLOAT32 values for attitude, world
                    // velocity, body rotation rate and world acceleration, 3 × 8 + 12 × 4 = 72
                    // bytes. A FLOAT32 keeps only about seven significant digits, which for a
                    // latitude in radians means a resolution on the order of metres. That is why
                    // position stays at FLOAT64 while the derived values fit in FLOAT32.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Plane Latitude", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Plane Longitude", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Altitude is requested in meters, so the simulator converts from its internal
                    // unit before filling the field and no feet conversion is needed on the
                    // receiving side.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Plane Altitude", "meters",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Although the simulation variable names say Degrees, the unit argument
                    // requests radians, and SimConnect converts to the requested unit, so all
                    // three attitude fields arrive in radians. Treating them as degrees and
                    // converting again would produce values about 57 times too small.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Plane Pitch Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Plane Bank Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Plane Heading Degrees True",
                                                   "radians", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // These velocities are measured along world axes rather than the aircraft's
                    // own axes. That is the difference from the Velocity Body fields in
                    // íäþùåèîëäïûíáëï, which use the same unit.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Velocity World X", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Velocity World Y", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Velocity World Z", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Rotation rates are taken along the body axes even in this otherwise
                    // world-frame block. A consumer must not apply the same frame handling to them
                    // as to the velocities and accelerations around them.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Rotation Velocity Body X",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Rotation Velocity Body Y",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Rotation Velocity Body Z",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // World-frame accelerations close the block. With them the record holds
                    // position, attitude, velocity, rotation rate and acceleration: 15 fields in
                    // the order they were added.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Acceleration World X",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Acceleration World Y",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.éæâðçéêðõúðëüñèâëþòíîìåô, "Acceleration World Z",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition ìäïÿíÿãùïèåÿãíø carries only position and attitude: three FLOAT64
                    // values then three FLOAT32 values, 36 bytes. Its six fields match the first
                    // six of éæâðçéêðõúðëüñèâëþòíîìåô in name, unit, type and order, so the two
                    // records agree byte for byte over their first 36 bytes.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, "Plane Latitude", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, "Plane Longitude", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, "Plane Altitude", "meters",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, "Plane Pitch Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, "Plane Bank Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìäïÿíÿãùïèåÿãíø, "Plane Heading Degrees True", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Definition íäþùåèîëäïûíáëï holds only motion terms in the aircraft's own
                    // frame: body velocities, body rotation rates and body accelerations, nine
                    // FLOAT32 values or 36 bytes. It has no position or attitude fields, so
                    // reading or setting this ID never touches latitude, longitude, altitude or
                    // orientation.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Velocity Body X", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Velocity Body Y", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Velocity Body Z", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // These rotation fields use the same simulation variables and unit as in the
                    // world-frame block; only their offsets differ, starting at byte 12 here and
                    // at byte 48 there (24 bytes of doubles plus 12 of attitude plus 12 of
                    // velocity).
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Rotation Velocity Body X",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Rotation Velocity Body Y",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Rotation Velocity Body Z",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Body accelerations occupy the last 12 bytes of this record, offsets 24 to
                    // 35.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Acceleration Body X",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Acceleration Body Y",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íäþùåèîëäïûíáëï, "Acceleration Body Z",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Definition ìàðÿàòùêùêôá is attitude alone: three FLOAT32 values in radians,
                    // 12 bytes, with pitch at offset 0, bank at 4 and heading at 8.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìàðÿàòùêùêôá, "Plane Pitch Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìàðÿàòùêùêôá, "Plane Bank Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ìàðÿàòùêùêôá, "Plane Heading Degrees True", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition èòòäïöüóîôüþááþãé starts with the same 15 fields, in the same
                    // order, as éæâðçéêðõúðëüñèâëþòíîìåô. It then appends five control positions
                    // below, so its record is 72 + 20 = 92 bytes. Because the prefix is identical,
                    // the two structs agree on every offset up to byte 72, and reordering either
                    // list on its own would break that.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Plane Latitude", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Plane Longitude", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Plane Altitude", "meters",
                                                   SIMCONNECT_DATATYPE.FLOAT64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Plane Pitch Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Plane Bank Degrees", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Plane Heading Degrees True", "radians",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // World velocities again, at offsets 36, 40 and 44, exactly as in the 72-byte
                    // motion block.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Velocity World X", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Velocity World Y", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Velocity World Z", "m/s",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Rotation Velocity Body X",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Rotation Velocity Body Y",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Rotation Velocity Body Z",
                                                   "radians per second", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Acceleration World X",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Acceleration World Y",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "Acceleration World Z",
                                                   "meters per second squared", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // The blank line does not start a new definition. These five control fields
                    // are still added to èòòäïöüóîôüþááþãé and follow the acceleration fields, at
                    // offsets 72, 76, 80, 84 and 88. Each uses the simulator's position unit as a
                    // FLOAT32.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "RUDDER POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "ELEVATOR POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "AILERON POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // The two brakes are separate fields, left before right. They correspond by
                    // name to the AXIS_LEFT_BRAKE_SET and AXIS_RIGHT_BRAKE_SET events mapped
                    // further down.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "BRAKE LEFT POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.èòòäïöüóîôüþááþãé, "BRAKE RIGHT POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Definition àèîëôèðêçâäõçêþ is identity text only: ATC ID in 32 bytes, ATC
                    // AIRLINE in 64 and ATC FLIGHT NUMBER in 32, 128 bytes with no numeric fields.
                    // The middle field is the only STRING64 in the method, so the struct for this
                    // ID needs a 64-byte member between two 32-byte ones.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.àèîëôèðêçâäõçêþ, "ATC ID", null,
                                                   SIMCONNECT_DATATYPE.STRING32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.àèîëôèðêçâäõçêþ, "ATC AIRLINE", null,
                                                   SIMCONNECT_DATATYPE.STRING64, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.àèîëôèðêçâäõçêþ, "ATC FLIGHT NUMBER", null,
                                                   SIMCONNECT_DATATYPE.STRING32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Definition ãêìôîôàõÿïé holds six FLOAT32 values in the position unit, 24
                    // bytes: elevator, aileron and rudder trim, then spoiler handle, tail hook and
                    // folding wing handle. Each has a like-named event mapped below:
                    // ELEVATOR_TRIM_SET, AILERON_TRIM_SET, RUDDER_TRIM_SET, SPOILERS_SET,
                    // SET_TAIL_HOOK_HANDLE and SET_WING_FOLD.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ãêìôîôàõÿïé, "ELEVATOR TRIM PCT", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ãêìôîôàõÿïé, "AILERON TRIM PCT", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ãêìôîôàõÿïé, "RUDDER TRIM PCT", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ãêìôîôàõÿïé, "SPOILERS HANDLE POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ãêìôîôàõÿïé, "TAILHOOK POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.ãêìôîôàõÿïé, "FOLDING WING HANDLE POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition üìóæüâüçòùãòæì is the large systems block. Counting the calls
                    // through to SELECTED DME gives 96 four-byte fields plus two STRING8 airport
                    // codes, so the record is 96 × 4 + 2 × 8 = 400 bytes. The two 8-byte strings
                    // sit in the middle, after the 80th numeric field, and the registered struct
                    // must place its members to match.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "ENGINE CONTROL SELECT", "mask",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Per-engine values come in groups of four indexed :1 to :4, always in engine
                    // order within a group. This keeps the layout fixed whatever the engine count
                    // of the aircraft.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "FUEL TANK SELECTOR:1", "enum",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "FUEL TANK SELECTOR:2", "enum",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "FUEL TANK SELECTOR:3", "enum",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "FUEL TANK SELECTOR:4", "enum",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Switch states such as starter, alternator and fuel pump use the bool unit
                    // with INT32, giving 1 for on and 0 for off.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG STARTER:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG STARTER:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG STARTER:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG STARTER:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MASTER ALTERNATOR:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MASTER ALTERNATOR:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MASTER ALTERNATOR:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MASTER ALTERNATOR:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG FUEL PUMP SWITCH:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG FUEL PUMP SWITCH:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG FUEL PUMP SWITCH:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG FUEL PUMP SWITCH:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Lever positions are FLOAT32 in the position unit, unlike the integer switch
                    // groups before them. The block alternates between integer and float groups,
                    // so the struct must follow each group's type, not just its count.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG THROTTLE LEVER POSITION:1",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG THROTTLE LEVER POSITION:2",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG THROTTLE LEVER POSITION:3",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG THROTTLE LEVER POSITION:4",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MIXTURE LEVER POSITION:1",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MIXTURE LEVER POSITION:2",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MIXTURE LEVER POSITION:3",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG MIXTURE LEVER POSITION:4",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG PROPELLER LEVER POSITION:1",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG PROPELLER LEVER POSITION:2",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG PROPELLER LEVER POSITION:3",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG PROPELLER LEVER POSITION:4",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG COWL FLAP POSITION:1",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG COWL FLAP POSITION:2",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG COWL FLAP POSITION:3",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG COWL FLAP POSITION:4",
                                                   "position", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Magnetos are split into a left group and a right group of four, left first.
                    // The same eight variables are repeated, in the same order, in
                    // úâüéüââóûéçáúèöì further down.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG LEFT MAGNETO:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG LEFT MAGNETO:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG LEFT MAGNETO:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG LEFT MAGNETO:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG RIGHT MAGNETO:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG RIGHT MAGNETO:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG RIGHT MAGNETO:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "RECIP ENG RIGHT MAGNETO:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG GENERATOR ACTIVE:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG GENERATOR ACTIVE:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG GENERATOR ACTIVE:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG GENERATOR ACTIVE:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG COMBUSTION:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG COMBUSTION:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG COMBUSTION:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GENERAL ENG COMBUSTION:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // PROP RPM is requested as INT32, so the simulator hands over a whole number
                    // and no fractional part of the rpm value reaches this program.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PROP RPM:1", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PROP RPM:2", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PROP RPM:3", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PROP RPM:4", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // The transponder code uses the bco16 unit, so it arrives in that unit's
                    // encoding rather than as an ordinary integer. XPNDR_SET, mapped below, is the
                    // event with the matching name.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "TRANSPONDER CODE:1", "bco16",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // LIGHT STATES holds several lights in one INT32 as separate bits. The light
                    // events mapped later are individual toggles against this one mask.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "LIGHT STATES", "mask",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // FLAPS HANDLE INDEX is a detent number, not an angle. The flap events mapped
                    // below, FLAPS_INCR and FLAPS_DECR, step it rather than set it.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "FLAPS HANDLE INDEX", "number",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "ELECTRICAL MASTER BATTERY", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "SMOKE ENABLE", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "SIM ON GROUND", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "BRAKE PARKING POSITION", "position",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PITOT HEAT", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "GEAR HANDLE POSITION", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // CANOPY OPEN is requested in percent but stored as INT32, so partial openings
                    // come through as whole percentages.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "CANOPY OPEN", "percent",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Unit spellings vary across these lines (bool, boolean, Bool); the simulator
                    // reads them as the same unit, and all of these flags arrive as 1 or 0.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AI TRAFFIC ISIFR", "boolean",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AVIONICS MASTER SWITCH", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Two COM transmit flags come first, then two NAV OBS courses. The OBS values
                    // are whole degrees because of the INT32 type.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "COM TRANSMIT:1", "Bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "COM TRANSMIT:2", "Bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "NAV OBS:1", "Degrees", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "NAV OBS:2", "Degrees",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Radio frequencies arrive in the BCD-style units named here, not in hertz, so
                    // active and standby values must be decoded the same way. The ADF entries use
                    // a 32-bit variant of the encoding, while the COM and NAV entries use the
                    // 16-bit one.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "COM ACTIVE FREQUENCY:1", "Frequency BCD16",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "COM ACTIVE FREQUENCY:2", "Frequency BCD16",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "NAV ACTIVE FREQUENCY:1", "Frequency BCD16",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "NAV ACTIVE FREQUENCY:2", "Frequency BCD16",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "ADF ACTIVE FREQUENCY:1", 
                                                   "Frequency ADF BCD32", SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "ADF ACTIVE FREQUENCY:2", 
                                                   "Frequency ADF BCD32", SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Standby frequencies follow the actives in the same COM then NAV order, each
                    // as a pair for radios 1 and 2. The like-named standby events mapped below set
                    // them.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "COM STANDBY FREQUENCY:1",
                                                   "Frequency BCD16", SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "COM STANDBY FREQUENCY:2",
                                                   "Frequency BCD16", SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "NAV STANDBY FREQUENCY:1",
                                                   "Frequency BCD16", SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "NAV STANDBY FREQUENCY:2",
                                                   "Frequency BCD16", SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Height above ground is a FLOAT32 in meters and is the 80th numeric field;
                    // the two airport strings come right after it.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PLANE ALT ABOVE GROUND", "meter", 
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // AI TRAFFIC FROMAIRPORT and TOAIRPORT are STRING8, eight bytes each, and are
                    // the only text in this block. They move every later field 16 bytes past where
                    // a purely four-byte layout would put it.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AI TRAFFIC FROMAIRPORT", null,
                                                   SIMCONNECT_DATATYPE.STRING8, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AI TRAFFIC TOAIRPORT", null,
                                                   SIMCONNECT_DATATYPE.STRING8, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // AI TRAFFIC ETA is in whole seconds. It is followed by twelve autopilot
                    // fields: on/off flags as bool, and targets for heading in degrees, altitude
                    // in feet, vertical speed in feet per minute and airspeed in knots, all as
                    // INT32.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AI TRAFFIC ETA", "seconds", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // The autopilot flags have related events mapped further down (AP_MASTER,
                    // AP_PANEL_HEADING_HOLD, AP_PANEL_ALTITUDE_HOLD and others). The numeric
                    // targets sit opposite HEADING_BUG_SET, AP_ALT_VAR_SET_ENGLISH,
                    // AP_VS_VAR_SET_ENGLISH and AP_SPD_VAR_SET.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT MASTER", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT HEADING LOCK", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT HEADING LOCK DIR", "degrees",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT ALTITUDE LOCK", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT ALTITUDE LOCK VAR", "feet", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT VERTICAL HOLD VAR", "feet/minute",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT AIRSPEED HOLD", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT AIRSPEED HOLD VAR", "knots",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT ATTITUDE HOLD", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT APPROACH HOLD", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT BACKCOURSE HOLD", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "AUTOPILOT NAV1 LOCK", "bool", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Gyro heading is stored as whole degrees. The same variable also gets a
                    // one-field definition of its own, õâìóðöðåáüðíà, further down.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "PLANE HEADING DEGREES GYRO", "degrees", 
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // KOHLSMAN SETTING MB is the only float among the last three fields and is in
                    // millibars; KOHLSMAN_SET is the like-named event mapped below.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "KOHLSMAN SETTING MB", "millibars", 
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // SELECTED DME is the last field, ending the record at byte 400; TOGGLE_DME is
                    // mapped for it below.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.üìóæüâüçòùãòæì, "SELECTED DME", "number",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition úâüéüââóûéçáúèöì repeats five of the per-engine groups of
                    // üìóæüâüçòùãòæì: left magneto, right magneto, generator active, combustion
                    // and prop rpm, in the same relative order. That makes 20 INT32 fields, or 80
                    // bytes. The simulation variables are the same, but the record is a fifth of
                    // the size of the full systems block.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG LEFT MAGNETO:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG LEFT MAGNETO:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG LEFT MAGNETO:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG LEFT MAGNETO:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG RIGHT MAGNETO:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG RIGHT MAGNETO:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG RIGHT MAGNETO:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "RECIP ENG RIGHT MAGNETO:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Generator flags sit at offsets 32 to 47, combustion flags at 48 to 63 and
                    // prop rpm at 64 to 79.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG GENERATOR ACTIVE:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG GENERATOR ACTIVE:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG GENERATOR ACTIVE:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG GENERATOR ACTIVE:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG COMBUSTION:1", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG COMBUSTION:2", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG COMBUSTION:3", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "GENERAL ENG COMBUSTION:4", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "PROP RPM:1", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "PROP RPM:2", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "PROP RPM:3", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.úâüéüââóûéçáúèöì, "PROP RPM:4", "rpm",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition öúíåûñèáâþâõôûåòóá holds only AI WAYPOINT LIST, typed as
                    // WAYPOINT. That type carries waypoint records in the SIMCONNECT_DATA_WAYPOINT
                    // layout rather than a single fixed-size value.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.öúíåûñèáâþâõôûåòóá, "AI WAYPOINT LIST", "number", 
                                                   SIMCONNECT_DATATYPE.WAYPOINT, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition õâìóðöðåáüðíà is a single four-byte gyro heading, so this one
                    // value can be requested or set without the 400-byte systems block.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.õâìóðöðåáüðíà, "PLANE HEADING DEGREES GYRO", "degrees",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition óñíïïñàãùüåèï lists eleven tank levels as FLOAT32, 44 bytes, in
                    // the order center, center2, center3, left main, aux, tip, right main, aux,
                    // tip, external1, external2. The percent over 100 unit gives a fraction, so a
                    // half-full tank arrives as 0.5 and a full one as 1.0.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK CENTER LEVEL", "percent over 100",
                                                   SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK CENTER2 LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK CENTER3 LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK LEFT MAIN LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK LEFT AUX LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK LEFT TIP LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK RIGHT MAIN LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK RIGHT AUX LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK RIGHT TIP LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // The two external tanks come last, at offsets 36 and 40.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK EXTERNAL1 LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.óñíïïñàãùüåèï, "FUEL TANK EXTERNAL2 LEVEL",
                                                   "percent over 100", SIMCONNECT_DATATYPE.FLOAT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);

                    // Definition áâøùüõú begins with the number of payload stations as INT32. The
                    // loop below then appends the weights of stations 1 to 20, giving 21 INT32
                    // fields or 84 bytes. Because the count comes first, weight n sits at byte
                    // offset 4n; station 3, for example, is at offset 12.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.áâøùüõú, "PAYLOAD STATION COUNT", "Number",
                                                   SIMCONNECT_DATATYPE.INT32, 0, SimConnect.SIMCONNECT_UNUSED);

                    // Each pass adds station x's weight twice: once to the shared block áâøùüõú
                    // and once to a definition of its own. Twenty passes produce twenty one-field
                    // definitions alongside the combined one, so a single station can be read or
                    // written without sending the whole 84-byte record.
                    for (var x = 1; x <= 20; x++)
                    {
                        simconnect.AddToDataDefinition(üâðòáäÿóøðï.áâøùüõú, "PAYLOAD STATION WEIGHT:" + x, 
                                                       "Pounds", SIMCONNECT_DATATYPE.INT32, 0,
                                                       SimConnect.SIMCONNECT_UNUSED);
                        // The per-station definition ID is computed rather than named: the enum
                        // value 20 plus x minus 1. Station 1 therefore uses ID 20, station 7 uses
                        // ID 26 and station 20 uses ID 39. Any named member of üâðòáäÿóøðï with a
                        // value from 20 to 39 would get these fields appended as well, so that
                        // range has to stay clear of other definitions.
                        simconnect.AddToDataDefinition((üâðòáäÿóøðï)20 + x - 1, "PAYLOAD STATION WEIGHT:" + x,
                                                       "Pounds", SIMCONNECT_DATATYPE.INT32, 0,
                                                       SimConnect.SIMCONNECT_UNUSED);
                    }

                    // Definition íîúøóæìåãúóáí holds the plain, unindexed SMOKE ENABLE flag as one
                    // INT32. The three loops that follow build separate definitions of indexed
                    // SMOKE ENABLE:n flags, 4, 50 and 99 entries long.
                    simconnect.AddToDataDefinition(üâðòáäÿóøðï.íîúøóæìåãúóáí, "SMOKE ENABLE", "bool",
                                                   SIMCONNECT_DATATYPE.INT32, 0,
                                                   SimConnect.SIMCONNECT_UNUSED);
                    // Four entries, SMOKE ENABLE:1 to :4, making 16 bytes.
                    for (var x = 1; x <= 4; x++)
                    {
                        simconnect.AddToDataDefinition(üâðòáäÿóøðï.íúîúçõöúûþúâé, "SMOKE ENABLE:" + x, "bool",
                                                       SIMCONNECT_DATATYPE.INT32, 0,
                                                       SimConnect.SIMCONNECT_UNUSED);
                    }
                    // Fifty entries, indexes 1 through 50, making 200 bytes. Entry n lands at
                    // offset 4 × (n − 1), so :50 is at 196.
                    for (var x = 1; x <= 50; x++)
                    {
                        simconnect.AddToDataDefinition(üâðòáäÿóøðï.þøèôãõôùôíïîöó, "SMOKE ENABLE:" + x, "bool",
                                                       SIMCONNECT_DATATYPE.INT32, 0,
                                                       SimConnect.SIMCONNECT_UNUSED);
                    }
                    // Ninety-nine entries, indexes 1 through 99, making 396 bytes. The 4- and
                    // 50-entry definitions are prefixes of this one in variable names and order.
                    for (var x = 1; x <= 99; x++)
                    {
                        simconnect.AddToDataDefinition(üâðòáäÿóøðï.îòóúæìûûâðâäùá, "SMOKE ENABLE:" + x, "bool",
                                                       SIMCONNECT_DATATYPE.INT32, 0,
                                                       SimConnect.SIMCONNECT_UNUSED);
                    }

                    // With the definitions built, each ID is now tied to a managed struct type so
                    // that SimConnect's managed wrapper can marshal replies into that type and
                    // data out of it. For each ID, the struct's size and member order must agree
                    // with the fields added above, or values are read from the wrong offsets.
                    simconnect.RegisterDataDefineStruct<èðåðæóçäëïàûÿ>(üâðòáäÿóøðï.íêóôîæõüðâïôóíë);
                    simconnect.RegisterDataDefineStruct<ùìøäîáôóïîúõíèóáùìøÿàù>(üâðòáäÿóøðï.
                                                                                        éæâðçéêðõúðëüñèâëþòíîìåô);
                    simconnect.RegisterDataDefineStruct<àðøõàùâäàçðìúí>(üâðòáäÿóøðï.
                                                                                  ìäïÿíÿãùïèåÿãíø);
                    simconnect.RegisterDataDefineStruct<çöèóóèöäêÿçüàù>(üâðòáäÿóøðï.
                                                                                  íäþùåèîëäïûíáëï);
                    simconnect.RegisterDataDefineStruct<îçèðîóåûìçû>(üâðòáäÿóøðï.ìàðÿàòùêùêôá);
                    // The struct bound here must cover 92 bytes: the 72-byte motion layout plus
                    // five FLOAT32 control positions.
                    simconnect.RegisterDataDefineStruct<ñêúîèùüçòîêèçûüï>(üâðòáäÿóøðï.
                                                                                     èòòäïöüóîôüþááþãé);
                    simconnect.RegisterDataDefineStruct<òæøóôãääðéþåâ>(üâðòáäÿóøðï.àèîëôèðêçâäõçêþ);
                    simconnect.RegisterDataDefineStruct<çþàùþðÿíþë>(üâðòáäÿóøðï.ãêìôîôàõÿïé);
                    simconnect.RegisterDataDefineStruct<õîóøûçáçùëàêãíâ>(üâðòáäÿóøðï.üÿçôæèñîùêúäçæîâ);
                    // The 400-byte systems block is bound to one struct. Any field added to or
                    // removed from its definition above needs the same change in that struct, at
                    // the same position.
                    simconnect.RegisterDataDefineStruct<éòäëúðÿðïñëðâ>(üâðòáäÿóøðï.üìóæüâüçòùãòæì);
                    // The 80-byte engine subset gets a struct type separate from the one for the
                    // full systems block.
                    simconnect.RegisterDataDefineStruct<ïäêóáõàåìêùáâêå>(üâðòáäÿóøðï.
                                                                                  úâüéüââóûéçáúèöì);
                    simconnect.RegisterDataDefineStruct<õüôãïáíæòñôä>(üâðòáäÿóøðï.õâìóðöðåáüðíà);
                    // The tank-level struct must hold eleven floats, 44 bytes.
                    simconnect.RegisterDataDefineStruct<åüøíçëêùñáîê>(üâðòáäÿóøðï.óñíïïñàãùüåèï);
                    // The 84-byte payload block: the station count followed by twenty weights.
                    simconnect.RegisterDataDefineStruct<ïïèåÿõèäâñôêâíö>(üâðòáäÿóøðï.áâøùüõú);
                    // The twenty computed payload IDs, 20 to 39, all share one struct type,
                    // matching their single INT32 field each. The loop bounds and cast here must
                    // stay identical to those used when the fields were added. Otherwise an ID
                    // would be registered with no fields, or left with fields but no struct.
                    for (var x = 1; x <= 20; x++)
                    {
                        simconnect.RegisterDataDefineStruct<åëúÿÿáüåíþìçüîø>((üâðòáäÿóøðï)20 + x - 1);
                    }
                    // The four smoke definitions, holding 1, 4, 50 and 99 INT32 fields, are all
                    // registered with the same struct type èöòôàþôûüáõíô.
                    simconnect.RegisterDataDefineStruct<èöòôàþôûüáõíô>(üâðòáäÿóøðï.íîúøóæìåãúóáí);
                    simconnect.RegisterDataDefineStruct<èöòôàþôûüáõíô>(üâðòáäÿóøðï.íúîúçõöúûþúâé);
                    simconnect.RegisterDataDefineStruct<èöòôàþôûüáõíô>(üâðòáäÿóøðï.þøèôãõôùôíïîöó);
                    simconnect.RegisterDataDefineStruct<èöòôàþôûüáõíô>(üâðòáäÿóøðï.îòóúæìûûâðâäùá);

                    // Each mapping binds a client event ID from àçïìû to a simulator event name,
                    // so the rest of the code can refer to the event by that ID. SimConnect
                    // reports errors asynchronously, so an unrecognised name surfaces later
                    // through the exception handler attached below rather than being thrown here.
                    simconnect.MapClientEventToSimEvent(àçïìû.ðëëÿäàêøâç, "RUDDER_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ààÿðéöøéúàôõ, "ELEVATOR_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.õëéáõâëñäÿé, "AILERON_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.óøúäéþäþøåúààðú, "RUDDER_TRIM_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.çøïéïòóÿèüêäéèììé, "ELEVATOR_TRIM_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ÿîáóèèåúðéêþøæìí, "AILERON_TRIM_SET");
                    // Left and right brake axis events are mapped separately, matching the two
                    // brake fields in èòòäïöüóîôüþááþãé.
                    simconnect.MapClientEventToSimEvent(àçïìû.öçöøþðüçúãåæíì, "AXIS_LEFT_BRAKE_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.áåòëöãèñÿúáøùúç, "AXIS_RIGHT_BRAKE_SET");
                    // Battery and alternator events are toggles: each send flips the current state
                    // rather than setting a given one, so two sends cancel each other out.
                    simconnect.MapClientEventToSimEvent(àçïìû.ùùöôíùîôâüèäëò, "TOGGLE_MASTER_BATTERY");
                    simconnect.MapClientEventToSimEvent(àçïìû.åóôòùóóòòððûãòàèü, "TOGGLE_MASTER_ALTERNATOR");
                    simconnect.MapClientEventToSimEvent(àçïìû.äåøüèñìáôçãùññíðùå, "TOGGLE_ALTERNATOR1");
                    simconnect.MapClientEventToSimEvent(àçïìû.ôÿüüàïæûúîàëûðòôâé, "TOGGLE_ALTERNATOR2");
                    simconnect.MapClientEventToSimEvent(àçïìû.çòãñèûåâïñíñïðôççæ, "TOGGLE_ALTERNATOR3");
                    simconnect.MapClientEventToSimEvent(àçïìû.îõòúâúíìæíèòêòþûôô, "TOGGLE_ALTERNATOR4");
                    // ENGINE and SELECT_1 to SELECT_4 are mapped side by side, alongside the
                    // ENGINE CONTROL SELECT mask read in the systems block.
                    simconnect.MapClientEventToSimEvent(àçïìû.æïüþùöîâçøóÿí, "ENGINE");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðúèïäâãé, "SELECT_1");
                    simconnect.MapClientEventToSimEvent(àçïìû.íïêâììøñ, "SELECT_2");
                    simconnect.MapClientEventToSimEvent(àçïìû.öäöîáøøø, "SELECT_3");
                    simconnect.MapClientEventToSimEvent(àçïìû.ûþåñéüöè, "SELECT_4");
                    // PARKING_BRAKES is mapped while the systems block reads BRAKE PARKING
                    // POSITION as a float. PITOT_HEAT_SET, GEAR_SET and XPNDR_SET follow for the
                    // pitot, gear and transponder fields.
                    simconnect.MapClientEventToSimEvent(àçïìû.ðôñêÿèêþóîäâûû, "PARKING_BRAKES");
                    simconnect.MapClientEventToSimEvent(àçïìû.éêþêúêìôó, "PITOT_HEAT_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ûþøñþíéà, "GEAR_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ÿþæþìáãúê, "XPNDR_SET");
                    // Ten light events follow, all toggles, one per light, against the single
                    // LIGHT STATES mask read earlier.
                    simconnect.MapClientEventToSimEvent(àçïìû.åêêêíøæôùÿìóåïÿøï, "TOGGLE_NAV_LIGHTS");
                    simconnect.MapClientEventToSimEvent(àçïìû.ëûôêðèøääþäíôíàäèïêþ, "TOGGLE_BEACON_LIGHTS");
                    simconnect.MapClientEventToSimEvent(àçïìû.ôäôèÿâòñêãëøðæôèöåéþö, "LANDING_LIGHTS_TOGGLE");
                    simconnect.MapClientEventToSimEvent(àçïìû.ïæÿðèúùâøôèçåñâäçã, "TOGGLE_TAXI_LIGHTS");
                    simconnect.MapClientEventToSimEvent(àçïìû.êîàñááðõìñàúþð, "STROBES_TOGGLE");
                    simconnect.MapClientEventToSimEvent(àçïìû.çòôôúðöèáâèôíáòëïüë, "PANEL_LIGHTS_TOGGLE");
                    simconnect.MapClientEventToSimEvent(àçïìû.ûëüêæôçüåìëááááøüêëÿôùùéó, "TOGGLE_RECOGNITION_LIGHTS");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðàêñçãâòèæçóêíòòñÿ, "TOGGLE_WING_LIGHTS");
                    simconnect.MapClientEventToSimEvent(àçïìû.óéèïìõðöÿáðñôñäõûû, "TOGGLE_LOGO_LIGHTS");
                    simconnect.MapClientEventToSimEvent(àçïìû.õâìîãìúïàÿèàèåíèàáâ, "TOGGLE_CABIN_LIGHTS");
                    // Flaps move by single steps up or down, so reaching a given FLAPS HANDLE
                    // INDEX takes as many events as the difference. Going from index 1 to index 3
                    // takes two FLAPS_INCR.
                    simconnect.MapClientEventToSimEvent(àçïìû.íæãæìâûíóã, "FLAPS_INCR");
                    simconnect.MapClientEventToSimEvent(àçïìû.íùøðñúæêôå, "FLAPS_DECR");
                    simconnect.MapClientEventToSimEvent(àçïìû.éäÿøîÿüõöúðîâðêáòåâæ, "TOGGLE_AIRCRAFT_EXIT");
                    // One fuel selector event per engine slot: the first has no number, and _2_SET
                    // to _4_SET cover the others. They sit opposite the FUEL TANK SELECTOR:1 to :4
                    // fields.
                    simconnect.MapClientEventToSimEvent(àçïìû.øèäíæâêôãùîïæï, "FUEL_SELECTOR_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðþòïùñòûçóïáóô, "FUEL_SELECTOR_2_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ñáðíààããìøþüãø, "FUEL_SELECTOR_3_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.äìòÿþðãèõþööãö, "FUEL_SELECTOR_4_SET");
                    // Starters and electric fuel pumps are per-engine toggles, like the
                    // alternators above.
                    simconnect.MapClientEventToSimEvent(àçïìû.ûåöîëääèîõôñéûû, "TOGGLE_STARTER1");
                    simconnect.MapClientEventToSimEvent(àçïìû.äôëÿæüêäüöäüîðè, "TOGGLE_STARTER2");
                    simconnect.MapClientEventToSimEvent(àçïìû.çîâãæàúüüûÿìõüá, "TOGGLE_STARTER3");
                    simconnect.MapClientEventToSimEvent(àçïìû.éêøìáïüãìðëòéèù, "TOGGLE_STARTER4");
                    simconnect.MapClientEventToSimEvent(àçïìû.ååîñôïêíüäûë, "TOGGLE_ELECT_FUEL_PUMP1");
                    simconnect.MapClientEventToSimEvent(àçïìû.øöêéëëáéòëùë, "TOGGLE_ELECT_FUEL_PUMP2");
                    simconnect.MapClientEventToSimEvent(àçïìû.ìëõïùíéùôëùñ, "TOGGLE_ELECT_FUEL_PUMP3");
                    simconnect.MapClientEventToSimEvent(àçïìû.èúöäøúèçôùüõ, "TOGGLE_ELECT_FUEL_PUMP4");
                    // Throttle, mixture, prop pitch and cowl flap events come in numbered sets of
                    // four _SET events, matching the four-wide lever groups in the systems block.
                    simconnect.MapClientEventToSimEvent(àçïìû.ëæìíúþóìùæàûè, "THROTTLE1_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.íèåíìææäóëåçÿ, "THROTTLE2_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.áèúâæøøîéèëûó, "THROTTLE3_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.öÿìêîâõûêúíúö, "THROTTLE4_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.õõàøêùïïÿàóí, "MIXTURE1_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ëáòâòúéàóõþå, "MIXTURE2_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.àìíéðïìâéðäø, "MIXTURE3_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.àìúêåþûìçãüâ, "MIXTURE4_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðíçúùêáðôÿðãëî, "PROP_PITCH1_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.üþéøçàäèøçüåàù, "PROP_PITCH2_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.çæñúëüçþãøçõçï, "PROP_PITCH3_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.éîðëêùèÿàéìÿæç, "PROP_PITCH4_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.äõüãçåéãü, "COWLFLAP1_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ôìëáíéûðê, "COWLFLAP2_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ëðçãäþûíå, "COWLFLAP3_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ãèññÿõóúú, "COWLFLAP4_SET");
                    // Avionics, COM transmit selection and VOR course events follow. VOR1_SET and
                    // VOR2_SET correspond to the NAV OBS:1 and :2 fields.
                    simconnect.MapClientEventToSimEvent(àçïìû.ïáäéàéíûêåää, "AVIONICS_MASTER_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ëæò, "COM1_TRANSMIT_SELECT");
                    simconnect.MapClientEventToSimEvent(àçïìû.çûð, "COM2_TRANSMIT_SELECT");
                    simconnect.MapClientEventToSimEvent(àçïìû.ìñåæíùâá, "VOR1_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðèõòùèúð, "VOR2_SET");
                    // COM_RADIO_SET is the first-radio event and has no number, while the second
                    // radio uses COM2_RADIO_SET. NAV pairs carry numbers 1 and 2, and ADF again
                    // leaves the first unnumbered.
                    simconnect.MapClientEventToSimEvent(àçïìû.ùéîþúêîèêþÿ, "COM_RADIO_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.þìéöïéòçûãð, "COM2_RADIO_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.àééæîçèúìôè, "NAV1_RADIO_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.àåéâàëïãæëé, "NAV2_RADIO_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.öäöÿôøÿêðíë, "ADF_COMPLETE_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.âúâôóðøåãáô, "ADF2_COMPLETE_SET");
                    // Standby setters for COM and NAV, one per radio, in the same order as the
                    // standby frequency fields.
                    simconnect.MapClientEventToSimEvent(àçïìû.óçöôÿþôçòòôí, "COM_STBY_RADIO_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðåäþéêôôåöùú, "COM2_STBY_RADIO_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ñøôôòîäçåûûã, "NAV1_STBY_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.ùùúðäõõæòéîé, "NAV2_STBY_SET");
                    // Smoke has toggle, on and off events. The on and off forms set a definite
                    // state, whereas the toggle's effect depends on the current SMOKE ENABLE
                    // value.
                    simconnect.MapClientEventToSimEvent(àçïìû.óîûñúøëÿæöéà, "SMOKE_TOGGLE");
                    simconnect.MapClientEventToSimEvent(àçïìû.ûìäùàùéð, "SMOKE_ON");
                    simconnect.MapClientEventToSimEvent(àçïìû.üçõêäïðíþ, "SMOKE_OFF");
                    // Spoilers, tail hook and wing fold events line up with the handle fields of
                    // ãêìôîôàõÿïé.
                    simconnect.MapClientEventToSimEvent(àçïìû.èíóùõðÿàðøöö, "SPOILERS_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.êôðñãâûû, "SET_TAIL_HOOK_HANDLE");
                    simconnect.MapClientEventToSimEvent(àçïìû.ñüðûáüúø, "SET_WING_FOLD");
                    // Autopilot mode events follow the order of the autopilot fields in the
                    // systems block: master, heading, altitude, vertical speed, airspeed,
                    // attitude, approach, backcourse and NAV1.
                    simconnect.MapClientEventToSimEvent(àçïìû.úòçïïáõûèäëâäüîñ, "AP_MASTER");
                    simconnect.MapClientEventToSimEvent(àçïìû.íäþäçææþîóêóëüüçõ, "AP_PANEL_HEADING_HOLD");
                    simconnect.MapClientEventToSimEvent(àçïìû.ûùòìâäçíîøçòåö, "HEADING_BUG_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.üôåõëüòõõïãáçÿóÿüû, "AP_PANEL_ALTITUDE_HOLD");
                    // The altitude and vertical speed setters are the _ENGLISH forms, matching the
                    // feet and feet per minute units of AUTOPILOT ALTITUDE LOCK VAR and AUTOPILOT
                    // VERTICAL HOLD VAR.
                    simconnect.MapClientEventToSimEvent(àçïìû.åíåæóèðáûéóâÿüï, "AP_ALT_VAR_SET_ENGLISH");
                    simconnect.MapClientEventToSimEvent(àçïìû.ÿèùùâàåëúøèåäâù, "AP_VS_VAR_SET_ENGLISH");
                    simconnect.MapClientEventToSimEvent(àçïìû.óûàîùóìÿøïöøâåâëöë, "AP_PANEL_SPEED_HOLD");
                    simconnect.MapClientEventToSimEvent(àçïìû.ðçøòíþâäëûóæöñï, "AP_SPD_VAR_SET");
                    simconnect.MapClientEventToSimEvent(àçïìû.òæèùûçèéâóïþçãüüïï, "AP_ATT_HOLD");
                    simconnect.MapClientEventToSimEvent(àçïìû.ñüèâùøêþöæóóïåâæçù, "AP_APR_HOLD");
                    simconnect.MapClientEventToSimEvent(àçïìû.áûáçõòøúûçÿñîùþöæëûþ, "AP_BC_HOLD");
                    simconnect.MapClientEventToSimEvent(àçïìû.àðñõùòçúäñùÿø, "AP_NAV1_HOLD");
                    simconnect.MapClientEventToSimEvent(àçïìû.óïñïìþóïîà, "TOGGLE_DME");
                    simconnect.MapClientEventToSimEvent(àçïìû.óûùîêøæþñáìþ, "KOHLSMAN_SET");
                    // From here on the events are given as '#'-prefixed hexadecimal numbers
                    // instead of names, which SimConnect maps to that numeric event ID. The eleven
                    // IDs are consecutive, 0x00011000 through 0x0001100A.
                    simconnect.MapClientEventToSimEvent(àçïìû.îãéöùþâïêøóëúæ, "#0x00011000");
                    simconnect.MapClientEventToSimEvent(àçïìû.òêìòöàòçáõééóé, "#0x00011001");
                    simconnect.MapClientEventToSimEvent(àçïìû.çêûèàíóáèìóúäñ, "#0x00011002");
                    simconnect.MapClientEventToSimEvent(àçïìû.éÿîìãðÿàüèôùþè, "#0x00011003");
                    simconnect.MapClientEventToSimEvent(àçïìû.ïìâïëáàæùèùîïâ, "#0x00011004");
                    simconnect.MapClientEventToSimEvent(àçïìû.éâïêäíîùëíãíøê, "#0x00011005");
                    simconnect.MapClientEventToSimEvent(àçïìû.ìðöëûóìïñæùåüë, "#0x00011006");
                    simconnect.MapClientEventToSimEvent(àçïìû.åíêçìêòææøðìñô, "#0x00011007");
                    simconnect.MapClientEventToSimEvent(àçïìû.øîïùçèçæàöìíîâ, "#0x00011008");
                    simconnect.MapClientEventToSimEvent(àçïìû.ôëåíâëóðñâôæìô, "#0x00011009");
                    simconnect.MapClientEventToSimEvent(àçïìû.èíãâèéøøâéøôüä, "#0x0001100A");

                    // The group lines mirror the 110 mappings above in the same order, all into
                    // group àñùüÿå. The false argument leaves each event unmasked, so the
                    // simulator still processes it normally and this client is only notified
                    // through OnRecvEvent when it fires.
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðëëÿäàêøâç, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ààÿðéöøéúàôõ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.õëéáõâëñäÿé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óøúäéþäþøåúààðú, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çøïéïòóÿèüêäéèììé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ÿîáóèèåúðéêþøæìí, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.öçöøþðüçúãåæíì, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.áåòëöãèñÿúáøùúç, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ùùöôíùîôâüèäëò, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.åóôòùóóòòððûãòàèü, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.äåøüèñìáôçãùññíðùå, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ôÿüüàïæûúîàëûðòôâé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çòãñèûåâïñíñïðôççæ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.îõòúâúíìæíèòêòþûôô, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.æïüþùöîâçøóÿí, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðúèïäâãé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.íïêâììøñ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.öäöîáøøø, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ûþåñéüöè, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðôñêÿèêþóîäâûû, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.éêþêúêìôó, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ûþøñþíéà, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ÿþæþìáãúê, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.åêêêíøæôùÿìóåïÿøï, false);
                    // Because toggles are in the group, a toggle triggered from the simulator's
                    // own controls is reported too, not only toggles this client sends.
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ëûôêðèøääþäíôíàäèïêþ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ôäôèÿâòñêãëøðæôèöåéþö, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ïæÿðèúùâøôèçåñâäçã, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.êîàñááðõìñàúþð, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çòôôúðöèáâèôíáòëïüë, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ûëüêæôçüåìëááááøüêëÿôùùéó, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðàêñçãâòèæçóêíòòñÿ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óéèïìõðöÿáðñôñäõûû, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.õâìîãìúïàÿèàèåíèàáâ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.íæãæìâûíóã, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.íùøðñúæêôå, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.éäÿøîÿüõöúðîâðêáòåâæ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.øèäíæâêôãùîïæï, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðþòïùñòûçóïáóô, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ñáðíààããìøþüãø, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.äìòÿþðãèõþööãö, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ûåöîëääèîõôñéûû, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.äôëÿæüêäüöäüîðè, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çîâãæàúüüûÿìõüá, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.éêøìáïüãìðëòéèù, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ååîñôïêíüäûë, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.øöêéëëáéòëùë, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ìëõïùíéùôëùñ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.èúöäøúèçôùüõ, false);
                    // For the _SET events in the group, the value sent with the event is carried
                    // in the event data that OnRecvEvent receives.
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ëæìíúþóìùæàûè, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.íèåíìææäóëåçÿ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.áèúâæøøîéèëûó, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.öÿìêîâõûêúíúö, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.õõàøêùïïÿàóí, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ëáòâòúéàóõþå, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.àìíéðïìâéðäø, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.àìúêåþûìçãüâ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðíçúùêáðôÿðãëî, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.üþéøçàäèøçüåàù, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çæñúëüçþãøçõçï, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.éîðëêùèÿàéìÿæç, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.äõüãçåéãü, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ôìëáíéûðê, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ëðçãäþûíå, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ãèññÿõóúú, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ïáäéàéíûêåää, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ëæò, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çûð, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ìñåæíùâá, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðèõòùèúð, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ùéîþúêîèêþÿ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.þìéöïéòçûãð, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.àééæîçèúìôè, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.àåéâàëïãæëé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.öäöÿôøÿêðíë, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.âúâôóðøåãáô, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óçöôÿþôçòòôí, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðåäþéêôôåöùú, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ñøôôòîäçåûûã, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ùùúðäõõæòéîé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óîûñúøëÿæöéà, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ûìäùàùéð, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.üçõêäïðíþ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.èíóùõðÿàðøöö, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.êôðñãâûû, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ñüðûáüúø, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.úòçïïáõûèäëâäüîñ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.íäþäçææþîóêóëüüçõ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ûùòìâäçíîøçòåö, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.üôåõëüòõõïãáçÿóÿüû, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.åíåæóèðáûéóâÿüï, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ÿèùùâàåëúøèåäâù, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óûàîùóìÿøïöøâåâëöë, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ðçøòíþâäëûóæöñï, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.òæèùûçèéâóïþçãüüïï, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ñüèâùøêþöæóóïåâæçù, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.áûáçõòøúûçÿñîùþöæëûþ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.àðñõùòçúäñùÿø, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óïñïìþóïîà, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.óûùîêøæþñáìþ, false);
                    // The eleven numbered events join the same group, so they are reported through
                    // the same handler as the named ones.
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.îãéöùþâïêøóëúæ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.òêìòöàòçáõééóé, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.çêûèàíóáèìóúäñ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.éÿîìãðÿàüèôùþè, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ïìâïëáàæùèùîïâ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.éâïêäíîùëíãíøê, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ìðöëûóìïñæùåüë, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.åíêçìêòææøðìñô, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.øîïùçèçæàöìíîâ, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.ôëåíâëóðñâôæìô, false);
                    simconnect.AddClientEventToNotificationGroup(óêíóïæ.àñùüÿå, àçïìû.èíãâèéøøâéøôüä, false);
                    // The group gets the highest priority, so this client is notified ahead of
                    // lower-priority clients. With maskable false, nothing is withheld from those
                    // clients.
                    simconnect.SetNotificationGroupPriority(óêíóïæ.àñùüÿå, SimConnect.SIMCONNECT_GROUP_PRIORITY_HIGHEST);
                    // Both the by-type reply and the per-object reply go to the same handler,
                    // æúìâïáóàôñûöóúþèò. That handler therefore has to tell the definitions apart
                    // by the request or definition ID in each message rather than by which event
                    // fired.
                    simconnect.OnRecvSimobjectDataBytype += æúìâïáóàôñûöóúþèò;
                    simconnect.OnRecvSimobjectData += æúìâïáóàôñûöóúþèò;
                    // Weather observation replies go to OnRecvWeather.
                    simconnect.OnRecvWeatherObservation += OnRecvWeather;
                    // OnRecvAssignedObjectID receives the object IDs that the simulator assigns to
                    // newly created AI objects.
                    simconnect.OnRecvAssignedObjectId += OnRecvAssignedObjectID;
                    // The ObjectAdded and ObjectRemoved system events subscribed below arrive
                    // through this event rather than OnRecvEvent, so OnRecvEventObject is where
                    // they are handled.
                    simconnect.OnRecvEventObjectAddremove += OnRecvEventObject;
                    // OnRecvOpen fires when the simulator confirms the session; OnRecvQuit fires
                    // when the simulator ends it.
                    simconnect.OnRecvOpen += OnRecvOpen;
                    simconnect.OnRecvQuit += OnRecvQuit;
                    // OnRecvException reports failed requests asynchronously, including bad
                    // variable or event names from the calls above, which do not throw at the
                    // point of the call.
                    simconnect.OnRecvException += OnRecvException;
                    // Frame notifications have a handler of their own, OnRecvEventFrame.
                    simconnect.OnRecvEventFrame += OnRecvEventFrame;
                    // Notifications from group àñùüÿå arrive here, carrying the client event ID
                    // and any value sent with it.
                    simconnect.OnRecvEvent += OnRecvEvent;
                    // In the managed API nothing is dispatched until ReceiveMessage runs, so
                    // subscribing after attaching the handlers loses no messages.
                    simconnect.SubscribeToSystemEvent(àçïìû.üèñàöïøóùûøú, "ObjectAdded");
                    simconnect.SubscribeToSystemEvent(àçïìû.üõîïìïççõèíúÿø, "ObjectRemoved");
                    // Frame fires once per simulation frame, so OnRecvEventFrame runs at the
                    // simulator's frame rate for as long as the session lasts.
                    simconnect.SubscribeToSystemEvent(àçïìû.åëøþí, "Frame");
                }
                catch (COMException ex)
                {
                    // A COMException from the SimConnect constructor or any later call is passed
                    // to main.SimComException. simconnect was assigned before the first definition
                    // call, so a failure partway through leaves it holding a connection with only
                    // some definitions, structs and events registered.
                    main.SimComException(ex);
                }
                catch (Exception ex)
                {
                    // Any other exception is only logged by its message. Nothing is rethrown, so
                    // callers see no failure, and the guard flag stays as it was.
                    main.LogLine(ex.Message);
                }
            }
        }
    }
}
