/*
 * Holds a rotation as four packed floats and hands every conversion (to and from Euler angles) and
 * interpolation to RotationMath's QTE, ETQ and QS, so this struct carries no rotation math of its
 * own.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.FlightSimulator.SimConnect;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace JoinFS
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps x, y, z, w contiguous in that order with no padding,
    /// 16 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Quaternion
    {
        private float x;
        private float y;
        private float z;
        private float w;

        /// <summary>
        /// Being private, outside code gets non-default values only through FromEuler or Slerp.
        /// </summary>
        private Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public EulerAngles ToEuler()
        {
            return RotationMath.QTE(new Quaternion() { x = x, y = y, z = z, w = w });
        }

        public static Quaternion FromEuler(EulerAngles euler)
        {
            return RotationMath.ETQ(euler);
        }

        public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
        {
            return RotationMath.QS(from, to, t);
        }
    }
}
