/*
 * Stores a quaternion as four packed floats and passes Euler conversion and interpolation to
 * QuaternionMath.
 */
using System.Linq;
using System.Runtime.InteropServices;

namespace JoinFS
{
    /// <summary>
    /// Pack = 1 keeps x, y, z, w in declared order with no padding, 16 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Quaternion
    {
        float x;
        float y;
        float z;
        float w;

        private Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public EulerAngles ToEuler() => QuaternionMath.QTE(this);
       
        public static Quaternion FromEuler(EulerAngles euler)
            => QuaternionMath.ETQ(euler);

        public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
            => QuaternionMath.QS(from, to, t);
    }
}
