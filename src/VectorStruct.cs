using System.Runtime.InteropServices;

namespace JoinFS
{
    /// <summary>
    /// Vector3 structure
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VectorStruct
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
        public VectorStruct( float x, float y, float z )
        {
            // A struct constructor must assign every field before it returns, so all three are set
            // here, even where a caller means zero.
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Add two vec3s
        /// </summary>
        /// <param name="a">One vector</param>
        /// <param name="b">Another vector</param>
        /// <returns>Sum</returns>
        public static VectorStruct operator +(VectorStruct a, VectorStruct b) => VectorMath.VA(a, b);
           

        /// <summary>
        /// Rotate a translation around the pitch axis
        /// </summary>
        /// <param name="pitch">Pitch angle (degrees, positive = nose up)</param>
        /// <returns>New, rotated, Vector</returns>
        public VectorStruct RotateP(float pitch) => VectorMath.VRP(this, pitch);

        /// <summary>
        /// Rotate a translation around the bank axis
        /// </summary>
        /// <param name="bank">Bank angle (degrees)</param>
        /// <returns>New, rotated, Vector</returns>
        public VectorStruct RotateB(float bank) => VectorMath.VRB(this, bank);

        /// <summary>
        /// Rotate a translation around the heading axis
        /// </summary>
        /// <param name="heading">Heading angle (degrees)</param>
        /// <returns>New, rotated, Vector</returns>
        public VectorStruct RotateH(float heading) => VectorMath.VRH(this, heading);

        /// <summary>
        /// Rotate a translation by bank, pitch and heading
        /// </summary>
        /// <param name="bank">bank</param>
        /// <param name="pitch">pitch</param>
        /// <param name="heading">heading</param>
        /// <returns>rotated Vector</returns>
        public VectorStruct Rotate(float bank, float pitch, float heading) => VectorMath.VR(this, bank, pitch, heading);

        /// <summary>
        /// Takes the angles in the same bank, pitch, heading order as Rotate, so the same three
        /// values can be passed to both.
        /// </summary>
        public VectorStruct RotateInverted(float bank, float pitch, float heading) => VectorMath.VIR(this, bank, pitch, heading);
    }
}
