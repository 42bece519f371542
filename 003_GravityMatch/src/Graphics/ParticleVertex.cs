/*
 * Describes one particle vertex: its position, velocity, origin, texture coordinate, color,
 * creation time and a random value, together with the vertex element layout and byte stride that
 * let the GPU read an array of these structs. The fields are filled through ReSet, and the layout
 * maps each field to a shader input by byte offset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;






namespace GravityMatch.Graphics
{
    internal struct ParticleVertex
    {
        #region Fields

        /// <summary>
        /// Field order must match the offsets in VertexElements, so reordering or resizing a field
        /// means updating those offsets and SizeInBytes.
        /// </summary>
        private Vector3 position;
        private Vector3 velocity;
        private Vector2 origin;
        private Vector2 textureCoordinate;
        private Vector3 color;
        public float timeCreated;
        public float random;

        /// <summary>
        /// Overwrites every field at once; passing by ref avoids copying the vector arguments on
        /// the call.
        /// </summary>
        public void ReSet(ref Vector3 Position,
                         ref Vector3 Velocity,
                         ref Vector2 Origin,
                         ref Vector2 TextureCoordinate,
                         ref Vector3 Color,
                         ref float TimeCreated,
                         ref float Random)
        {
            position = Position;
            velocity = Velocity;
            origin = Origin;
            textureCoordinate = TextureCoordinate;
            color = Color;
            timeCreated = TimeCreated;
            random = Random;
        }

        #endregion

        #region Vertex declaration


        /// <summary>
        /// Offsets are running sums of the field sizes (Vector3 is 12 bytes, Vector2 is 8, Single
        /// is 4), giving 0, 12, 24, 32, 40, 52 and 56. Velocity is a second Position channel, and
        /// origin, texture coordinate, creation time and random use TextureCoordinate indices 2, 0,
        /// 1 and 3.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, VertexElementFormat.Vector3,
                              VertexElementUsage.Position, 0),

            new VertexElement(12, VertexElementFormat.Vector3,
                              VertexElementUsage.Position, 1),

            new VertexElement(24, VertexElementFormat.Vector2,
                              VertexElementUsage.TextureCoordinate, 2),

            new VertexElement(32, VertexElementFormat.Vector2,
                              VertexElementUsage.TextureCoordinate, 0),

            new VertexElement(40, VertexElementFormat.Vector3,
                              VertexElementUsage.Color, 0),

            new VertexElement(52, VertexElementFormat.Single,
                              VertexElementUsage.TextureCoordinate, 1),

            new VertexElement(56, VertexElementFormat.Single,
                              VertexElementUsage.TextureCoordinate, 3)

        };



        /// <summary>
        /// The last element starts at 56 and is 4 bytes, so one vertex spans 60 bytes.
        /// </summary>
        public static int SizeInBytes = 60;





        #endregion
    }
}
