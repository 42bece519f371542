using Microsoft.Xna.Framework;

namespace GravityMatch.Graphics
{
    /// <summary>
    /// Contains vertex input parameters used by ParticleSystem. 
    /// </summary>
    class ParticleQuad
    {
        /// <summary>
        /// Size in bytes of a single quad.
        /// </summary>
        public static int VerticesSizeInBytes
        {
            // Quad corners span -0.5 to 0.5 on X and Y at Z 0, so a unit square centred on the
            // origin scales directly to a particle's size. Texture V runs from 0 at the top to 1
            // at the bottom, which is why the bottom corners carry V = 1.
            get
            {
                // One ParticleVertex per corner, four per quad.
                return 4 * ParticleVertex.SizeInBytes;
            }
        }

        // 0 left vertex bottom
        public static Vector3 BottomLeftVertex = new Vector3(-.5f, -.5f, 0);
        // 1 left vertex top
        public static Vector3 TopLeftVertex = new Vector3(-.5f, .5f, 0);
        // 2 right vertex bottom
        public static Vector3 BottomRightVertex = new Vector3(.5f, -.5f, 0);
        // 3 right vertex top
        public static Vector3 TopRightVertex = new Vector3(.5f, .5f, 0);

        /// <summary>
        /// Bottom left tex coord for (vertex 0)
        /// </summary>
        public static Vector2 BottomLeftTexCoord = new Vector2(0f, 1f);
        /// <summary>
        /// Top left tex coord for (vertex 1)
        /// </summary>
        public static Vector2 TopLeftTexCoord = new Vector2(0f, 0f);
        /// <summary>
        /// Bottom right tex coord for (vertex 2)
        /// </summary>
        public static Vector2 BottomRightTexCoord = new Vector2(1f, 1f);
        /// <summary>
        /// Top right tex coord for (vertex 3)
        /// </summary>
        public static Vector2 TopRightTexCoord = new Vector2(1f, 0f);
    }
}
