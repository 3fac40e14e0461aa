/*
 * Loads the native library External.dll once per construction, looks up a fixed list of exported
 * functions by name, and stores each one as a static delegate so other code can call the native
 * functions through D3DLink's statics. The statics stay null until a constructor run succeeds, so
 * an instance must be built before any delegate or IsNA method is called. A failed load or any
 * missing export throws a plain Exception from the constructor. The Pack = 1 structs give the byte
 * layout that the USAV delegate passes and returns by value.
 */
using System;
using System.Runtime.InteropServices;

namespace JoinFS
{
	public class D3DLink
	{
		#region External.dll Implementation
		[DllImport("kernel32", EntryPoint = "LoadLibrary")]
		private static extern IntPtr LoadLibrary(string fileName);

		[DllImport("kernel32", EntryPoint = "FreeLibrary")]
		private static extern bool FreeLibrary(IntPtr module);

		[DllImport("kernel32", EntryPoint = "GetProcAddress", CharSet=CharSet.Ansi)]
		private static extern IntPtr GetProcAddress(IntPtr module, string procName);

		/// <summary>
		/// Set by the constructor and read by RegisterNA, so the library must be loaded before
		/// RegisterNA is called; it is IntPtr.Zero when LoadLibrary fails and again after the
		/// finalizer has run.
		/// </summary>
		private IntPtr libraryHandle;

		/// <summary>
		/// These delegates are static and shared by every instance, so each successful constructor
		/// run reassigns all of them.
		/// </summary>
		public static D3DLink.GGDFunction GGD;
		public static D3DLink.GGBFunction GGB;
		public static D3DLink.USAVFunction USAV;
		public static D3DLink.QTEFunction QTE;
		public static D3DLink.ETQFunction ETQ;
		public static D3DLink.QSFunction QS;
		public static D3DLink.VAFunction VA;
		public static D3DLink.VRPFunction VRP;
		public static D3DLink.VRBFunction VRB;
		public static D3DLink.VRHFunction VRH;
		public static D3DLink.VRFunction VR;
		public static D3DLink.VIRFunction VIR;
		public static D3DLink.UIDFunction UID;
		public static D3DLink.ESIFunction ESI;
		public static D3DLink.VSKFunction VSK;
		public static D3DLink.EIPFunction EIP;
		public static D3DLink.DIPFunction DIP;
		public static D3DLink.NAFunction NA;

		/// <summary>
		/// All nine share FlagFunction's no-argument signature and are bound one at a time by
		/// RegisterNA after the grouped exports, not inside the all-or-nothing check below.
		/// </summary>
		public static D3DLink.FlagFunction NA1;
		public static D3DLink.FlagFunction NA2;
		public static D3DLink.FlagFunction NA3;
		public static D3DLink.FlagFunction NA4;
		public static D3DLink.FlagFunction NA5;
		public static D3DLink.FlagFunction NA6;
		public static D3DLink.FlagFunction NA7;
		public static D3DLink.FlagFunction NA8;
		public static D3DLink.FlagFunction NA9;

		/// <summary>
		/// Load the External.dll and start it running
		/// </summary>
		public D3DLink()
		{
			//Load dll
			libraryHandle = LoadLibrary("External.dll");
			// LoadLibrary returns IntPtr.Zero when the library cannot be found or loaded, which
			// sends control to the throw in the else branch.
			if(libraryHandle != IntPtr.Zero)
			{
				//Bind methods
				IntPtr ggdPtr = GetProcAddress(libraryHandle, "GGD");
				IntPtr ggbPtr = GetProcAddress(libraryHandle, "GGB");
				IntPtr usavPtr = GetProcAddress(libraryHandle, "USAV");
				IntPtr qtePtr = GetProcAddress(libraryHandle, "QTE");
				IntPtr etqPtr = GetProcAddress(libraryHandle, "ETQ");
				IntPtr qsPtr = GetProcAddress(libraryHandle, "QS");
				IntPtr vaPtr = GetProcAddress(libraryHandle, "VA");
				IntPtr vrpPtr = GetProcAddress(libraryHandle, "VRP");
				IntPtr vrbPtr = GetProcAddress(libraryHandle, "VRB");
				IntPtr vrhPtr = GetProcAddress(libraryHandle, "VRH");
				IntPtr vrPtr = GetProcAddress(libraryHandle, "VR");
				IntPtr virPtr = GetProcAddress(libraryHandle, "VIR");
				IntPtr uidPtr = GetProcAddress(libraryHandle, "UID");
				IntPtr esiPtr = GetProcAddress(libraryHandle, "ESI");
				IntPtr vskPtr = GetProcAddress(libraryHandle, "VSK");
				IntPtr eipPtr = GetProcAddress(libraryHandle, "EIP");
				IntPtr dipPtr = GetProcAddress(libraryHandle, "DIP");
				IntPtr naPtr = GetProcAddress(libraryHandle, "NA");

				// All eighteen pointers are looked up before any delegate is assigned, so if even
				// one export is missing this call assigns none of the eighteen statics and throws
				// instead.
				if(ggdPtr != IntPtr.Zero && ggbPtr != IntPtr.Zero && usavPtr != IntPtr.Zero &&
					qtePtr != IntPtr.Zero && etqPtr != IntPtr.Zero && qsPtr != IntPtr.Zero &&
					vaPtr != IntPtr.Zero && vrpPtr != IntPtr.Zero && vrbPtr != IntPtr.Zero &&
					vrhPtr != IntPtr.Zero && vrPtr != IntPtr.Zero && virPtr != IntPtr.Zero &&
					uidPtr != IntPtr.Zero && esiPtr != IntPtr.Zero && vskPtr != IntPtr.Zero &&
					eipPtr != IntPtr.Zero && dipPtr != IntPtr.Zero && naPtr != IntPtr.Zero)
				{
					// GetDelegateForFunctionPointer wraps the raw pointer using the delegate
					// type's signature and Cdecl attribute; if a declared signature differs from
					// the native export, the call passes or reads the wrong values.
					GGD = (GGDFunction)Marshal.GetDelegateForFunctionPointer(ggdPtr, typeof(GGDFunction));
					GGB = (GGBFunction)Marshal.GetDelegateForFunctionPointer(ggbPtr, typeof(GGBFunction));
					USAV = (USAVFunction)Marshal.GetDelegateForFunctionPointer(usavPtr, typeof(USAVFunction));
					QTE = (QTEFunction)Marshal.GetDelegateForFunctionPointer(qtePtr, typeof(QTEFunction));
					ETQ = (ETQFunction)Marshal.GetDelegateForFunctionPointer(etqPtr, typeof(ETQFunction));
					QS = (QSFunction)Marshal.GetDelegateForFunctionPointer(qsPtr, typeof(QSFunction));
					VA = (VAFunction)Marshal.GetDelegateForFunctionPointer(vaPtr, typeof(VAFunction));
					VRP = (VRPFunction)Marshal.GetDelegateForFunctionPointer(vrpPtr, typeof(VRPFunction));
					VRB = (VRBFunction)Marshal.GetDelegateForFunctionPointer(vrbPtr, typeof(VRBFunction));
					VRH = (VRHFunction)Marshal.GetDelegateForFunctionPointer(vrhPtr, typeof(VRHFunction));
					VR = (VRFunction)Marshal.GetDelegateForFunctionPointer(vrPtr, typeof(VRFunction));
					VIR = (VIRFunction)Marshal.GetDelegateForFunctionPointer(virPtr, typeof(VIRFunction));
					UID = (UIDFunction)Marshal.GetDelegateForFunctionPointer(uidPtr, typeof(UIDFunction));
					ESI = (ESIFunction)Marshal.GetDelegateForFunctionPointer(esiPtr, typeof(ESIFunction));
					VSK = (VSKFunction)Marshal.GetDelegateForFunctionPointer(vskPtr, typeof(VSKFunction));
					EIP = (EIPFunction)Marshal.GetDelegateForFunctionPointer(eipPtr, typeof(EIPFunction));
					DIP = (DIPFunction)Marshal.GetDelegateForFunctionPointer(dipPtr, typeof(DIPFunction));
					NA = (NAFunction)Marshal.GetDelegateForFunctionPointer(naPtr, typeof(NAFunction));
				}
				else  // not all the functions were found in the DLL
				{
					throw new Exception("Failed to start External.dll");
				}
				
				// Each RegisterNA call throws on a missing export, so a failure partway through
				// leaves the eighteen delegates above and any earlier NA statics already assigned.
				// For example, if NA4 is missing, NA1 to NA3 are bound and NA4 to NA9 keep their
				// earlier values.
				NA1 = RegisterNA("NA1");
				NA2 = RegisterNA("NA2");
				NA3 = RegisterNA("NA3");
				NA4 = RegisterNA("NA4");
				NA5 = RegisterNA("NA5");
				NA6 = RegisterNA("NA6");
				NA7 = RegisterNA("NA7");
				NA8 = RegisterNA("NA8");
				NA9 = RegisterNA("NA9");
			}
			else //failed to load
			{
				throw new Exception("Failed to load External.dll");
			}
		}

		/// <summary>
		/// Clean up after ourselves
		/// </summary>
		~D3DLink()
		{
			// Runs on the finalizer thread when the garbage collector reclaims this instance; once
			// the library is freed, the static delegates above point into unloaded code.
			FreeLibrary(libraryHandle);
			libraryHandle = IntPtr.Zero;
		}
		#endregion

		#region D3DLink Implementation
		public static bool IsNA1()
		{
			// Returns true only when the native function returns exactly 1, so 0, 2 and -1 all
			// give false; NA1 is null until a constructor run succeeds, and calling it then throws
			// NullReferenceException.
			return NA1() == 1;
		}
		public static bool IsNA2()
		{
			return NA2() == 1;
		}
		public static bool IsNA3()
		{
			return NA3() == 1;
		}
		public static bool IsNA4()
		{
			return NA4() == 1;
		}
		public static bool IsNA5()
		{
			return NA5() == 1;
		}
		public static bool IsNA6()
		{
			return NA6() == 1;
		}		
		public static bool IsNA7()
		{
			return NA7() == 1;
		}
		public static bool IsNA8()
		{
			return NA8() == 1;
		}
		public static bool IsNA9()
		{
			return NA9() == 1;
		}

		/// <summary>
		/// Try and connect the given pointer with a function with
		/// a name corresponding to the paramter passed in.
		/// </summary>
		private FlagFunction RegisterNA(string name)
		{
			// Uses this instance's libraryHandle, which is why this is an instance method called
			// from the constructor after LoadLibrary has succeeded.
			IntPtr functionPtr = GetProcAddress(libraryHandle, name);
			if (functionPtr != IntPtr.Zero)
			{
				//Found it! :)
				return (FlagFunction)Marshal.GetDelegateForFunctionPointer(functionPtr, typeof(FlagFunction));
			}
			else
			{
				throw new Exception("Failed to start External.dll");
			}
		}
		#endregion

		#region D3DLink Structs

		/// <summary>
		/// Pack = 1 removes padding between fields, so the layout is twelve 4-byte floats followed
		/// by a 4-byte int, 52 bytes in all, in declaration order; reordering or adding fields
		/// changes what the native side reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct AircraftVariables
		{
			public float pitch;
			public float heading;
			public float bank;
			public float extra_degree_of_freedom;
			public float extra_degree_of_freedom2;
			public float extra_degree_of_freedom3;
			public float rudder;
			public float nose_wheel;
			public float aileron;
			public float elevator;
			public float flaps;
			public float brakes;
			public int reverser;
		}

		/// <summary>
		/// With Pack = 1 this is three 8-byte doubles then three 4-byte floats, 24 + 12 = 36 bytes;
		/// without the packing the runtime would add 4 bytes of padding at the end to align to 8,
		/// giving 40.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PositionData
		{
			public double latitude;
			public double longitude;
			public double altitude;
			public float pitch;
			public float bank;
			public float heading;
		}

		/// <summary>
		/// Nine 4-byte floats in three groups of x, y, z, 36 bytes with no padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct VectorData
		{
			public float x;
			public float y;
			public float z;

			public float x2;
			public float y2;
			public float z2;

			public float x3;
			public float y3;
			public float z3;
		}

		//Delegates
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate double GGDFunction(double value1, double value2, double value3, double value4);
		/// <summary>
		/// Every delegate here carries the Cdecl attribute, which tells the marshaller that the
		/// caller clears the arguments from the stack; it has to match the convention the native
		/// exports use.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate double GGBFunction(double value1, double value2, double value3, double value4);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate uint UIDFunction();
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate uint ESIFunction(uint value1, uint value2);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate uint VSKFunction(uint value1, uint value2);
		/// <summary>
		/// USAV takes two PositionData and one VectorData by value and returns AircraftVariables by
		/// value, so the marshalled call depends on the packed layouts declared above.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate AircraftVariables USAVFunction(double value1, double value2, double value3, double value4, double value5, PositionData position1, PositionData position2, VectorData vector, þàâôåã value);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã QTEFunction(òèëôêùìãùâ q);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate òèëôêùìãùâ ETQFunction(þàâôåã q);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate òèëôêùìãùâ QSFunction(òèëôêùìãùâ first, òèëôêùìãùâ second, float t);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã VAFunction(þàâôåã first, þàâôåã second);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã VRPFunction(þàâôåã v, float p);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã VRBFunction(þàâôåã v, float b);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã VRHFunction(þàâôåã v, float h);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã VRFunction(þàâôåã v, float b, float p, float h);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate þàâôåã VIRFunction(þàâôåã v, float b, float p, float h);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate uint EIPFunction(uint value);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate uint DIPFunction(uint value);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int NAFunction(int value);
		/// <summary>
		/// Shared by NA1 to NA9; the int it returns is only turned into a bool by the IsNA methods,
		/// which compare it with 1.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int FlagFunction();
		#endregion
	}
}
