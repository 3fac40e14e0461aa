/*
 * Holds a three-float vector whose addition, rotation and offset methods forward to static Library
 * helpers and return the result, leaving this instance unchanged.
 */
namespace JoinFS {
    /// <summary>
    /// Sequential layout with Pack = 1 keeps x, y and z as 12 contiguous bytes in declaration
    /// order, with no padding.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    public struct Vector3D {

        public float x;
        public float y;
        public float z;

        public Vector3D(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b) {
            return Library.VA(a, b);
        }

        public Vector3D Rotate(float angle) {
            return Library.VRP(this, angle);
        }

        public Vector3D Back(float dist) {
            return Library.VRB(this, dist);
        }

        public Vector3D Heading(float angle) {
            return Library.VRH(this, angle);
        }

        public Vector3D Offset(float f, float u, float r) {
            return Library.VR(this, f, u, r);
        }

        /// <summary>
        /// Takes the same three arguments as Offset but calls Library.VIR instead of Library.VR.
        /// </summary>
        public Vector3D AbsoluteOffset(float f, float u, float r) {
            return Library.VIR(this, f, u, r);
        }

    }

}
