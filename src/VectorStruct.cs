using System.Runtime.InteropServices;

namespace JoinFS
{
    /// <summary>
    /// Vector3 structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct þàâôåã
    {
        /// <summary>
        /// Sequential layout with Pack = 1 fixes the fields in x, y, z order with no padding, 12
        /// bytes in all. Reordering, adding or retyping fields changes that memory layout for any
        /// code that reads the struct as raw memory.
        /// </summary>
        public float x, y, z;

        /// <summary>
        /// Vector constructor
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public þàâôåã( float x, float y, float z )
        {
            // A struct constructor must assign every field before it returns, so all three are set
            // here, even where a caller means zero.
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Vector from doubles, stored as floats
        /// </summary>
        public þàâôåã( double x, double y, double z ) : this( (float)x, (float)y, (float)z )
        {
        }

        /// <summary>
        /// Add two vec3s
        /// </summary>
        /// <param name="a">One vector</param>
        /// <param name="b">Another vector</param>
        /// <returns>Sum</returns>
        public static þàâôåã operator +(þàâôåã a, þàâôåã b) => D3DLink.VA(a, b);
           

        /// <summary>
        /// Rotate a translation around the pitch axis
        /// </summary>
        /// <param name="pitch">Pitch angle (radians, positive = nose down, as the simulator gives it)</param>
        /// <returns>New, rotated, Vector</returns>
        public þàâôåã RotateP(float pitch) => D3DLink.VRP(this, pitch);

        /// <summary>
        /// Rotate a translation around the bank axis
        /// </summary>
        /// <param name="bank">Bank angle (radians, positive = left wing down)</param>
        /// <returns>New, rotated, Vector</returns>
        public þàâôåã RotateB(float bank) => D3DLink.VRB(this, bank);

        /// <summary>
        /// Rotate a translation around the heading axis
        /// </summary>
        /// <param name="heading">Heading angle (radians, true)</param>
        /// <returns>New, rotated, Vector</returns>
        public þàâôåã RotateH(float heading) => D3DLink.VRH(this, heading);

        /// <summary>
        /// Rotate a translation by bank, pitch and heading (body to world)
        /// </summary>
        /// <param name="bank">bank</param>
        /// <param name="pitch">pitch</param>
        /// <param name="heading">heading</param>
        /// <returns>rotated Vector</returns>
        public þàâôåã Rotate(float bank, float pitch, float heading) => D3DLink.VR(this, bank, pitch, heading);

        /// <summary>
        /// Takes the angles in the same bank, pitch, heading order as Rotate, so the same three
        /// values can be passed to both. Undoes Rotate (world to body).
        /// </summary>
        public þàâôåã øäñäõøôëå(float bank, float pitch, float heading) => D3DLink.VIR(this, bank, pitch, heading);
    }
}
