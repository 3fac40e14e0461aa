/*
 * Declares the data shapes for a versioned binary message format and the object kinds that carry
 * them, all nested in the partial class ëüö. The fixed-size structs use sequential layout with
 * one-byte packing, so each struct's bytes are its fields in declaration order with no padding.
 * Several structs reuse the same runs of fields, such as the position, attitude and motion fields.
 * Each reader delegate takes a version number and a BinaryReader and fills a struct passed by ref,
 * some also taking an owning object, and only the request reader returns a result code. Four
 * object classes split into two families by base type and pass both of their constructor forms
 * unchanged to that base.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace JoinFS {
    public partial class ëüö {
        /// <summary>
        /// Object kind on the ëõëûîéåç base, the same base as HelicopterObject; it differs from
        /// HelicopterObject only by the Surfaces field.
        /// </summary>
        public class PlaneObject : ëüö.ëõëûîéåç
        {
            /// <summary>
            /// Holds a ëüö.òìôïïìàñùëìöäøì, the same type that PlaneSurfacesReader takes as its
            /// owner argument; neither constructor assigns it, so it starts as null until set
            /// afterwards.
            /// </summary>
            public ëüö.òìôïïìàñùëìöäøì Surfaces;

            /// <summary>
            /// Builds from an object id plus an ObjectInfo record; the record is a struct passed by
            /// value, so later changes to the caller's record do not reach this call.
            /// </summary>
            public PlaneObject(uint objectId, ëüö.ObjectInfo info) : base(objectId, info)
            {
            }

            /// <summary>
            /// Alternative form keyed by a 16-bit node number; the object id comes second here but
            /// first in the other form.
            /// </summary>
            public PlaneObject(ushort node, uint objectId) : base(node, objectId)
            {
            }
        }

        /// <summary>
        /// Same two constructor forms as PlaneObject on the same base, but with no surfaces field.
        /// </summary>
        public class HelicopterObject : ëüö.ëõëûîéåç
        {
            public HelicopterObject(uint objectId, ëüö.ObjectInfo info) : base(objectId, info)
            {
            }

            public HelicopterObject(ushort node, uint objectId) : base(node, objectId)
            {
            }
        }

        /// <summary>
        /// Object kind on the úøþ base, which it shares with GroundVehicleObject and with the type
        /// ObjectPair links; it adds no members of its own.
        /// </summary>
        public class BoatObject : ëüö.úøþ
        {
            public BoatObject(uint objectId, ëüö.ObjectInfo info) : base(objectId, info)
            {
            }

            public BoatObject(ushort node, uint objectId) : base(node, objectId)
            {
            }
        }

        /// <summary>
        /// Declared exactly like BoatObject, so only the type itself tells the two apart.
        /// </summary>
        public class GroundVehicleObject : ëüö.úøþ
        {
            public GroundVehicleObject(uint objectId, ëüö.ObjectInfo info) : base(objectId, info)
            {
            }

            public GroundVehicleObject(ushort node, uint objectId) : base(node, objectId)
            {
            }
        }

        /// <summary>
        /// Links two úøþ objects with an integer counter; it is private, so only code inside ëüö
        /// can create or read it.
        /// </summary>
        private class ObjectPair
        {
            public ëüö.úøþ First;
            public ëüö.úøþ Second;
            /// <summary>
            /// Defaults to zero on creation because it has no initializer.
            /// </summary>
            public int Counter;
        }

        /// <summary>
        /// Exception type that carries only a message; it adds no fields, so catch sites get
        /// nothing beyond Message and the usual Exception members.
        /// </summary>
        public class ProtocolException : Exception
        {
            public ProtocolException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// Pack = 1 removes padding, giving 32 bytes: the int flags, five floats and two ints, each
        /// four bytes, in this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HelicopterControls
        {
            public int StateFlags;
            public float Elevator;
            public float Aileron;
            public float Rudder;
            /// <summary>
            /// Unlike PlaneControls there is no Flaps field, so ElevatorTrim sits at byte offset 16
            /// here but at 20 there; the two structs cannot be read through one another.
            /// </summary>
            public float ElevatorTrim;
            public float RudderTrim;
            public int Gear;
            public int Smoke;
        }

        /// <summary>
        /// Result codes 0 through 39, each name equal to its numeric value; RequestReader returns
        /// this type.
        /// </summary>
        public enum RequestResult : int
        {
            Result00 = 0,
            Result01 = 1,
            Result02 = 2,
            Result03 = 3,
            Result04 = 4,
            Result05 = 5,
            Result06 = 6,
            Result07 = 7,
            Result08 = 8,
            Result09 = 9,
            Result10 = 10,
            Result11 = 11,
            Result12 = 12,
            Result13 = 13,
            Result14 = 14,
            Result15 = 15,
            Result16 = 16,
            Result17 = 17,
            Result18 = 18,
            Result19 = 19,
            Result20 = 20,
            Result21 = 21,
            Result22 = 22,
            Result23 = 23,
            Result24 = 24,
            Result25 = 25,
            Result26 = 26,
            Result27 = 27,
            Result28 = 28,
            Result29 = 29,
            Result30 = 30,
            Result31 = 31,
            Result32 = 32,
            Result33 = 33,
            Result34 = 34,
            Result35 = 35,
            Result36 = 36,
            Result37 = 37,
            Result38 = 38,
            Result39 = 39,
        }

        /// <summary>
        /// Eleven floats packed back to back, 44 bytes; EngineDataReader fills one by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EngineData
        {
            public float Setting01;
            public float Setting02;
            public float Setting03;
            public float Setting04;
            public float Setting05;
            public float Setting06;
            public float Setting07;
            public float Setting08;
            public float Setting09;
            public float Setting10;
            public float Setting11;
        }

        /// <summary>
        /// Reader shape used throughout this class: a version, the BinaryReader to pull bytes from,
        /// and the struct to fill by ref, so the caller's own storage is written in place instead
        /// of a new value being returned.
        /// </summary>
        public delegate void PlaneControlsReader(short version, BinaryReader reader, ref ëüö.PlaneControls data);

        /// <summary>
        /// A single int, four bytes; it has the same layout as IntegerData although the two are
        /// distinct types.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SequenceData
        {
            public int Sequence;
        }

        /// <summary>
        /// Fills an InputData in place from the reader.
        /// </summary>
        public delegate void InputDataReader(short version, BinaryReader reader, ref ëüö.InputData payload);

        public delegate void AircraftSystemsReader(short version, BinaryReader reader, ref ëüö.AircraftSystems systems);

        /// <summary>
        /// Three fixed-width text slots inlined into the struct; under the default ANSI character
        /// set they take 32, 64 and 32 bytes, 128 in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AtcData
        {
            /// <summary>
            /// ByValTStr marshals the string inline at a fixed 32-character width instead of as a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string callsign;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string airline;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string number;
        }

        /// <summary>
        /// Works like the other readers but also receives a ëüö.íéîõøôþàøæêôõùþáüëìûâ object after
        /// the struct; what it does with that object depends on the method bound.
        /// </summary>
        public delegate void AircraftStateReader(short version, BinaryReader reader, ref ëüö.AircraftState state, ëüö.íéîõøôþàøæêôõùþáüëìûâ target);

        /// <summary>
        /// Descriptive record taken by the first constructor form of every object class; its four
        /// text slots total 352 characters, so with the trailing int it marshals to 356 bytes under
        /// ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ObjectInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string category;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string callsign;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string model;
            /// <summary>
            /// The largest slot, 256 characters, eight times the width of each of the others.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string title;
            /// <summary>
            /// Plain int after the text slots, at byte offset 352 under ANSI.
            /// </summary>
            public int flags;
        }

        /// <summary>
        /// Message ids 0 through 91, each name equal to its value, 92 in all.
        /// </summary>
        public enum MessageId : int
        {
            Message00 = 0,
            Message01 = 1,
            Message02 = 2,
            Message03 = 3,
            Message04 = 4,
            Message05 = 5,
            Message06 = 6,
            Message07 = 7,
            Message08 = 8,
            Message09 = 9,
            Message10 = 10,
            Message11 = 11,
            Message12 = 12,
            Message13 = 13,
            Message14 = 14,
            Message15 = 15,
            Message16 = 16,
            Message17 = 17,
            Message18 = 18,
            Message19 = 19,
            Message20 = 20,
            Message21 = 21,
            Message22 = 22,
            Message23 = 23,
            Message24 = 24,
            Message25 = 25,
            Message26 = 26,
            Message27 = 27,
            Message28 = 28,
            Message29 = 29,
            Message30 = 30,
            Message31 = 31,
            Message32 = 32,
            Message33 = 33,
            Message34 = 34,
            Message35 = 35,
            Message36 = 36,
            Message37 = 37,
            Message38 = 38,
            Message39 = 39,
            Message40 = 40,
            Message41 = 41,
            Message42 = 42,
            Message43 = 43,
            Message44 = 44,
            Message45 = 45,
            Message46 = 46,
            Message47 = 47,
            Message48 = 48,
            Message49 = 49,
            Message50 = 50,
            Message51 = 51,
            Message52 = 52,
            Message53 = 53,
            Message54 = 54,
            Message55 = 55,
            Message56 = 56,
            Message57 = 57,
            Message58 = 58,
            Message59 = 59,
            Message60 = 60,
            Message61 = 61,
            Message62 = 62,
            Message63 = 63,
            Message64 = 64,
            Message65 = 65,
            Message66 = 66,
            Message67 = 67,
            Message68 = 68,
            Message69 = 69,
            Message70 = 70,
            Message71 = 71,
            Message72 = 72,
            Message73 = 73,
            Message74 = 74,
            Message75 = 75,
            Message76 = 76,
            Message77 = 77,
            Message78 = 78,
            Message79 = 79,
            Message80 = 80,
            Message81 = 81,
            Message82 = 82,
            Message83 = 83,
            Message84 = 84,
            Message85 = 85,
            Message86 = 86,
            Message87 = 87,
            Message88 = 88,
            Message89 = 89,
            Message90 = 90,
            Message91 = 91,
        }

        /// <summary>
        /// Six floats, 24 bytes; PlaneSurfacesReader fills it together with an owner of the same
        /// type as PlaneObject.Surfaces.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PlaneSurfaces
        {
            public float Flaps;
            public float Spoilers;
            public float BrakeLeft;
            public float BrakeRight;
            public float Slats;
            public float SpeedBrake;
        }

        /// <summary>
        /// Just the attitude triple; the same three floats appear in the same order inside
        /// Position, ObjectState and AircraftState.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Orientation
        {
            public float Pitch;
            public float Bank;
            public float Heading;
        }

        /// <summary>
        /// Fills a ëüö.ñäêäîðõãïôæâëçñ struct by ref.
        /// </summary>
        public delegate void ObjectDataReader(short version, BinaryReader reader, ref ëüö.ñäêäîðõãïôæâëçñ data);

        /// <summary>
        /// Fills AircraftSettings and also receives a ëüö.òæúéøâÿèòàöàõçæããÿ object.
        /// </summary>
        public delegate void AircraftSettingsReader(short version, BinaryReader reader, ref ëüö.AircraftSettings data, ëüö.òæúéøâÿèòàöàõçæããÿ owner);

        /// <summary>
        /// Nine four-byte fields, 36 bytes: three ints, three floats, an int, then two floats.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RequestData
        {
            public int Id;
            public int Kind;
            public int Count;
            public float X;
            public float Y;
            public float Z;
            public int Index;
            public float Range;
            public float Time;
        }

        /// <summary>
        /// Counterpart of PlaneControlsReader for the HelicopterControls layout, which has no Flaps
        /// field.
        /// </summary>
        public delegate void HelicopterControlsReader(short version, BinaryReader reader, ref ëüö.HelicopterControls data);

        /// <summary>
        /// Twenty-one ints, 84 bytes, filled by InputDataReader.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct InputData
        {
            public int Input01;
            public int Input02;
            public int Input03;
            public int Input04;
            public int Input05;
            public int Input06;
            public int Input07;
            public int Input08;
            public int Input09;
            public int Input10;
            public int Input11;
            public int Input12;
            public int Input13;
            public int Input14;
            public int Input15;
            public int Input16;
            public int Input17;
            public int Input18;
            public int Input19;
            public int Input20;
            public int Input21;
        }

        /// <summary>
        /// Three doubles then three floats, 24 plus 12, 36 bytes; these are the first six fields of
        /// ObjectState and AircraftState in the same order, so the start of either struct has
        /// exactly this layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Position
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public float Pitch;
            public float Bank;
            public float Heading;
        }

        /// <summary>
        /// Size = 396 fixes the struct at 396 bytes although only the four-byte Header is declared;
        /// the remaining 392 bytes have no named field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 396)]
        public struct RawBlock
        {
            /// <summary>
            /// Sits at offset zero and is the only named part of the block.
            /// </summary>
            public int Header;
        }

        /// <summary>
        /// Fills an ObjectState by ref.
        /// </summary>
        public delegate void ObjectStateReader(short version, BinaryReader reader, ref ëüö.ObjectState state);

        /// <summary>
        /// Nine four-byte fields, 36 bytes; Flaps at offset 16 is what sets it apart from
        /// HelicopterControls.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PlaneControls
        {
            public int StateFlags;
            public float Elevator;
            public float Aileron;
            public float Rudder;
            public float Flaps;
            public float ElevatorTrim;
            public float RudderTrim;
            public int Gear;
            public int Smoke;
        }

        /// <summary>
        /// The only reader with a return value: it fills the RequestData and reports a
        /// RequestResult code.
        /// </summary>
        public delegate ëüö.RequestResult RequestReader(short version, BinaryReader reader, ref ëüö.RequestData request);

        /// <summary>
        /// Opens with the five control-surface floats found at the end of AircraftState, then runs
        /// the AircraftSettings fields in the same order up to Adf, minus Tailwheel; 86 four-byte
        /// fields plus two eight-character slots make 360 bytes under ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FullAircraftData
        {
            public float Elevator;
            public float Aileron;
            public float Rudder;
            public float ElevatorTrim;
            public float RudderTrim;
            public int StateFlags;
            public int Flag01;
            public int Flag02;
            public int Flag03;
            public int Flag04;
            public int Flag05;
            public int Flag06;
            public int Flag07;
            public int Flag08;
            public int Flag09;
            public int Flag10;
            public int Flag11;
            public int Flag12;
            public int Flag13;
            public int Flag14;
            public int Flag15;
            public int Flag16;
            public float Throttle1;
            public float Throttle2;
            public float Throttle3;
            public float Throttle4;
            public float Mixture1;
            public float Mixture2;
            public float Mixture3;
            public float Mixture4;
            public float Propeller1;
            public float Propeller2;
            public float Propeller3;
            public float Propeller4;
            public float Rpm1;
            public float Rpm2;
            public float Rpm3;
            public float Rpm4;
            public int Combustion1;
            public int Combustion2;
            public int Combustion3;
            public int Combustion4;
            public int Starter1;
            public int Starter2;
            public int Starter3;
            public int Starter4;
            public int Magneto1;
            public int Magneto2;
            public int Magneto3;
            public int Magneto4;
            public int Generator1;
            public int Generator2;
            public int Generator3;
            public int Generator4;
            public int FuelPump1;
            public int FuelPump2;
            public int FuelPump3;
            public int FuelPump4;
            public int Exit1;
            public int Exit2;
            public int Exit3;
            public int Canopy;
            public int Smoke;
            public int TailHook;
            public float WingFold;
            public int WaterRudder;
            public int Gear;
            public int ParkingBrake;
            public int Pushback;
            public int Transponder;
            public int Com1;
            public int Com2;
            public int Nav1;
            public int Nav2;
            public int NavLight;
            public int BeaconLight;
            public int LandingLight;
            public int TaxiLight;
            public int StrobeLight;
            public int PanelLight;
            public int RecognitionLight;
            public int WingLight;
            public int LogoLight;
            public int CabinLight;
            public float Altimeter;
            /// <summary>
            /// Two fixed eight-character text slots marshaled inline, as in AircraftSystems and
            /// AircraftSettings.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Label;
            public int Adf;
        }

        /// <summary>
        /// Takes only the version and the reader, with no target struct, so whatever it reads has
        /// to be stored by the bound method itself.
        /// </summary>
        public delegate void MessageReader(short version, BinaryReader reader);

        /// <summary>
        /// Twenty ints, 80 bytes, in groups of four per switch kind; the same run appears in
        /// FullAircraftData and AircraftSettings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct EngineSwitches
        {
            public int Combustion1;
            public int Combustion2;
            public int Combustion3;
            public int Combustion4;
            public int Starter1;
            public int Starter2;
            public int Starter3;
            public int Starter4;
            public int Magneto1;
            public int Magneto2;
            public int Magneto3;
            public int Magneto4;
            public int Generator1;
            public int Generator2;
            public int Generator3;
            public int Generator4;
            public int FuelPump1;
            public int FuelPump2;
            public int FuelPump3;
            public int FuelPump4;
        }

        /// <summary>
        /// Fills an EngineData by ref.
        /// </summary>
        public delegate void EngineDataReader(short version, BinaryReader reader, ref ëüö.EngineData engines);

        /// <summary>
        /// ObjectState's fifteen fields followed by five control floats: 24 bytes of doubles plus
        /// 17 floats, 92 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AircraftState
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public float Pitch;
            public float Bank;
            public float Heading;
            public float VelocityX;
            public float VelocityY;
            public float VelocityZ;
            public float AccelerationX;
            public float AccelerationY;
            public float AccelerationZ;
            public float RotationVelocityX;
            public float RotationVelocityY;
            public float RotationVelocityZ;
            /// <summary>
            /// From here on the fields match the first five of FullAircraftData, not ObjectState.
            /// </summary>
            public float Elevator;
            public float Aileron;
            public float Rudder;
            public float ElevatorTrim;
            public float RudderTrim;
        }

        /// <summary>
        /// Single int wrapper, four bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IntegerData
        {
            public int Value;
        }

        /// <summary>
        /// Fills PlaneSurfaces and receives an owning object of the same type that
        /// PlaneObject.Surfaces holds.
        /// </summary>
        public delegate void PlaneSurfacesReader(short version, BinaryReader reader, ref ëüö.PlaneSurfaces data, ëüö.òìôïïìàñùëìöäøì owner);

        /// <summary>
        /// Connection outcomes 0 through 14, each name equal to its value.
        /// </summary>
        public enum ConnectionResult : int
        {
            Result00 = 0,
            Result01 = 1,
            Result02 = 2,
            Result03 = 3,
            Result04 = 4,
            Result05 = 5,
            Result06 = 6,
            Result07 = 7,
            Result08 = 8,
            Result09 = 9,
            Result10 = 10,
            Result11 = 11,
            Result12 = 12,
            Result13 = 13,
            Result14 = 14,
        }

        /// <summary>
        /// The nine motion floats alone, 36 bytes, in the same order they follow the attitude in
        /// ObjectState and AircraftState.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Motion
        {
            public float VelocityX;
            public float VelocityY;
            public float VelocityZ;
            public float AccelerationX;
            public float AccelerationY;
            public float AccelerationZ;
            public float RotationVelocityX;
            public float RotationVelocityY;
            public float RotationVelocityZ;
        }

        /// <summary>
        /// Position's six fields followed by Motion's nine: 24 bytes of doubles plus 48 of floats,
        /// 72 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ObjectState
        {
            public double Latitude;
            public double Longitude;
            public double Altitude;
            public float Pitch;
            public float Bank;
            public float Heading;
            public float VelocityX;
            public float VelocityY;
            public float VelocityZ;
            public float AccelerationX;
            public float AccelerationY;
            public float AccelerationZ;
            public float RotationVelocityX;
            public float RotationVelocityY;
            public float RotationVelocityZ;
        }

        /// <summary>
        /// Only the zero member exists, so any nonzero value cast to this type has no name.
        /// </summary>
        public enum ReservedFlags : int
        {
            None = 0,
        }

        /// <summary>
        /// Twenty-one four-byte fields plus two eight-character slots, 100 bytes under ANSI;
        /// Engines is a single int here, whereas the other aircraft structs carry per-engine
        /// fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AircraftSystems
        {
            public float FuelLevel;
            public int Exit1;
            public int Exit2;
            public int Exit3;
            public int ParkingBrake;
            public int Engines;
            public int Transponder;
            public int Com1;
            public int Com2;
            public int NavLight;
            public int BeaconLight;
            public int LandingLight;
            public int TaxiLight;
            public int StrobeLight;
            public int PanelLight;
            public int RecognitionLight;
            public int WingLight;
            public int LogoLight;
            public int CabinLight;
            public int Pushback;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Label;
            public int Adf;
        }

        /// <summary>
        /// The widest settings record: the FullAircraftData run without its leading control floats,
        /// plus Tailwheel and four trailing ints, 360 bytes under ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AircraftSettings
        {
            public int StateFlags;
            public int Flag01;
            public int Flag02;
            public int Flag03;
            public int Flag04;
            public int Flag05;
            public int Flag06;
            public int Flag07;
            public int Flag08;
            public int Flag09;
            public int Flag10;
            public int Flag11;
            public int Flag12;
            public int Flag13;
            public int Flag14;
            public int Flag15;
            public int Flag16;
            public float Throttle1;
            public float Throttle2;
            public float Throttle3;
            public float Throttle4;
            public float Mixture1;
            public float Mixture2;
            public float Mixture3;
            public float Mixture4;
            public float Propeller1;
            public float Propeller2;
            public float Propeller3;
            public float Propeller4;
            public float Rpm1;
            public float Rpm2;
            public float Rpm3;
            public float Rpm4;
            public int Combustion1;
            public int Combustion2;
            public int Combustion3;
            public int Combustion4;
            public int Starter1;
            public int Starter2;
            public int Starter3;
            public int Starter4;
            public int Magneto1;
            public int Magneto2;
            public int Magneto3;
            public int Magneto4;
            public int Generator1;
            public int Generator2;
            public int Generator3;
            public int Generator4;
            public int FuelPump1;
            public int FuelPump2;
            public int FuelPump3;
            public int FuelPump4;
            public int Exit1;
            public int Exit2;
            public int Exit3;
            public int Canopy;
            public int Smoke;
            public int TailHook;
            public float WingFold;
            public int WaterRudder;
            public int Gear;
            public int ParkingBrake;
            public int Pushback;
            /// <summary>
            /// Not present in FullAircraftData; it shifts every later field by four bytes compared
            /// with the matching run there.
            /// </summary>
            public int Tailwheel;
            public int Transponder;
            public int Com1;
            public int Com2;
            public int Nav1;
            public int Nav2;
            public int NavLight;
            public int BeaconLight;
            public int LandingLight;
            public int TaxiLight;
            public int StrobeLight;
            public int PanelLight;
            public int RecognitionLight;
            public int WingLight;
            public int LogoLight;
            public int CabinLight;
            public float Altimeter;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Code;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
            public string Label;
            public int Adf;
            public int Extra1;
            public int Extra2;
            public int Extra3;
            /// <summary>
            /// Last field, occupying bytes 356 through 359 of the 360.
            /// </summary>
            public int Sequence;
        }
    }
}
