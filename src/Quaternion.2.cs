/*
 * A packed four-float quaternion whose Euler conversion and interpolation are handed to Transforms
 * helpers.
 */
using Microsoft.FlightSimulator.SimConnect;
using System.Linq;
using System.Runtime.InteropServices;

namespace JoinFS
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps x, y, z, w as sixteen contiguous bytes in declaration
    /// order, with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Quaternion
    {
        float x;
        float y;
        float z;
        float w;
        /// <summary>
        /// The constructor and all four fields are private.
        /// </summary>
        Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public Euler ToEuler() { return Transforms.QTE(new Quaternion { x = x, y = y, z = z, w = w }); }
        public static Quaternion FromEuler(Euler euler) { return Transforms.ETQ(euler); }
        public static Quaternion Slerp(Quaternion from, Quaternion to, float t) { return Transforms.QS(from, to, t); }
    }
}
