using System.Runtime.InteropServices;
namespace JoinFS
{
	/// <summary>
	/// Sequential layout with Pack = 1 keeps x, y, z, w as four adjacent floats in this order, the
	/// layout the native helpers read and write.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct Quaternion
	{
		private Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public Euler ToEuler()
		{
			// Passes a fresh copy built from the four fields rather than this.
			return MathNative.QTE(new Quaternion(this.x, this.y, this.z, this.w));
		}

		public static Quaternion FromEuler(Euler euler)
		{
			return MathNative.ETQ(euler);
		}

		public static Quaternion Slerp(Quaternion start, Quaternion end, float t)
		{
			return MathNative.QS(start, end, t);
		}

		private float x;

		private float y;

		private float z;

		private float w;
	}
}
