/*
 * A packed four-float value (x, y, z, w) whose conversion to and from þàâôåã and whose
 * interpolation are all handed to static methods of D3DLink.
 */
using System.Runtime.InteropServices;
namespace JoinFS
{
	/// <summary>
	/// Sequential layout with Pack = 1 keeps the fields in declaration order without padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct òèëôêùìãùâ
	{
		private òèëôêùìãùâ(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public þàâôåã ToEuler()
		{
			return D3DLink.QTE(new òèëôêùìãùâ(this.x, this.y, this.z, this.w));
		}

		public static òèëôêùìãùâ FromEuler(þàâôåã euler)
		{
			return D3DLink.ETQ(euler);
		}

		public static òèëôêùìãùâ Slerp(òèëôêùìãùâ start, òèëôêùìãùâ end, float t)
		{
			return D3DLink.QS(start, end, t);
		}

		/// <summary>
		/// Reordering x, y, z, w here changes the memory layout that D3DLink receives.
		/// </summary>
		private float x;

		private float y;

		private float z;

		private float w;
	}
}
