/*
 * Stores a quaternion as four packed floats, and passes conversion to and from a LibPBH value, and
 * interpolation between two quaternions, to static helpers on Functions.
 */
using System.Runtime.InteropServices;

namespace JoinFS
{
    /// <summary>
    /// Structure to hold x,y,z,w version of a quaternion
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Quaternion
    {
        /// <summary>
        /// Sequential layout with Pack = 1 keeps these floats in declared order with no padding, 16
        /// bytes in all.
        /// </summary>
        float x, y, z, w;

        /// <summary>
        /// Private, so outside code cannot set components directly; values come from FromPBH, Slerp
        /// or default.
        /// </summary>
        private Quaternion(float x, float y, float z, float w)
        {
            this.x = x; this.y = y; this.z = z; this.w = w;
        }

        public LibPBH ToPBH()
        {
            return Functions.QTE(new Quaternion(x, y, z, w));
        }

        public static Quaternion FromPBH(LibPBH pbh)
        {
            return Functions.ETQ(pbh);
        }

        public static Quaternion Slerp(Quaternion qa, Quaternion qb, float t)
        {
            return Functions.QS(qa, qb, t);
        }
    }
}
