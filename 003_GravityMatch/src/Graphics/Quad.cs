using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.Graphics
{
    /// <summary>
    /// Defines a quad or square in 3D space
    /// </summary>
    public struct Quad
    {
        public Vector3 _Origin;
        public Vector3 _UpperLeft;
        public Vector3 _LowerLeft;
        public Vector3 _UpperRight;
        public Vector3 _LowerRight;
        public Vector3 _Normal;
        public Vector3 _Left;
        /// <summary>
        /// Quad is a struct but Vertices is an array, so a copied Quad shares its vertex array with
        /// the original.
        /// </summary>
        public VertexPositionNormalTexture[] Vertices;

        /// <summary>
        /// Creates a new Quad with the specified origin, normal, up vector and size
        /// </summary>
        public Quad(Vector3 Origin, Vector3 Normal, Vector3 Up,
            float Width, float Height)
        {
            Vertices = new VertexPositionNormalTexture[4];
            this._Origin = Origin;
            this._Normal = Normal;
            // calculate the left facing vector by finding the cross product between the specified up vector and the normal
            _Left = Vector3.Cross(Normal, Up);
            // calculate the top center point from the up vector and the height
            Vector3 upperCenter = Up * Height / 2 + Origin;
            // calculate the corner vectors based on up, left, width, and height
            _UpperLeft = upperCenter + _Left * Width / 2;
            _UpperRight = upperCenter - _Left * Width / 2;
            _LowerLeft = _UpperLeft - Up * Height;
            _LowerRight = _UpperRight - Up * Height;
            // Called last because a struct constructor must assign every field before it may call
            // an instance method.
            FillVertices();
        }

        /// <summary>
        /// Fills the vertices with points
        /// </summary>
        private void FillVertices()
        {
            // fill in the normals
            for (int i = 0; i < Vertices.Length; i++)
            {
                Vertices[i].Normal = _Normal;
            }

            Vertices[0].Position = _LowerLeft;
            Vertices[0].TextureCoordinate = new Vector2(0, 1);
            Vertices[1].Position = _UpperLeft;
            Vertices[1].TextureCoordinate = new Vector2(0, 0);
            Vertices[2].Position = _LowerRight;
            Vertices[2].TextureCoordinate = new Vector2(1, 1);
            Vertices[3].Position = _UpperRight;
            Vertices[3].TextureCoordinate = new Vector2(1, 0);

        }

        // since quads are planes, an index list is always the same
        public int[] Indexes
        {
            get
            {
                // Triangles lower-left, upper-left, lower-right and lower-right, upper-left,
                // upper-right are both clockwise seen from the side Normal points to. XNA's
                // default counter-clockwise culling keeps that side. A new array is built on every
                // read.
                return new int[] { 0, 1, 2, 2, 1, 3 };
            }
        }

    }
}
