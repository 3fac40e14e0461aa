/*
 * Stores a rotation as four floats and hands Euler conversion and interpolation to NativeMath.
 */
using System.Runtime.InteropServices;

namespace JoinFS
{
	/// <summary>
	/// Sequential layout with Pack = 1 keeps the fields in declared order x, y, z, w in 16 bytes
	/// with no padding.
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

		public EulerAngles ToEuler()
		{
			// Passes a field-by-field copy rather than this.
			return NativeMath.QTE(new Quaternion
			{
				x = this.x,
				y = this.y,
				z = this.z,
				w = this.w
			});
		}

		public static Quaternion FromEuler(EulerAngles euler)
		{
			return NativeMath.ETQ(euler);
		}

		public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
		{
			return NativeMath.QS(from, to, t);
		}

		private float x;

		private float y;

		private float z;

		private float w;
	}
}
