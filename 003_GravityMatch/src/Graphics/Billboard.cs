/*
 * Draws a single textured quad at a given position, rotation, tint and alpha, using a BasicEffect.
 * LoadContent builds the quad and the effect, so it must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.Graphics
{
    public class Billboard
    {
        BasicEffect effect;
        VertexDeclaration vertDec;
        Quad quad;

        public void LoadContent(GraphicsDevice gd, Texture2D texture, Vector2 size)
        {
            effect = new BasicEffect(gd);
            effect.World = Matrix.Identity;
            effect.TextureEnabled = true;
            effect.Texture = texture;
            // The quad is centred on the origin and faces +Z, so only Draw's world matrix places
            // and turns it.
            quad = new Quad(Vector3.Zero, Vector3.Backward, Vector3.Up, size.X, size.Y);
            vertDec = VertexPositionNormalTexture.VertexDeclaration;
        }

        /// <summary>
        /// This overload reuses the caller's effect and changes its World and Texture, so anything
        /// else drawing with that effect sees the new texture.
        /// </summary>
        public void LoadContent(VertexDeclaration vd, BasicEffect Effect, Texture2D texture, Vector2 size)
        {
            effect = Effect;
            effect.World = Matrix.Identity;
            effect.TextureEnabled = true;
            effect.Texture = texture;
            quad = new Quad(Vector3.Zero, Vector3.Backward, Vector3.Up, size.X, size.Y);
            vertDec = vd;
        }

        public void Draw(Vector3 Position, Matrix viewMatrix, Matrix projectionMatrix, GraphicsDevice graphics, Vector3 Color, float Alpha, Vector3 Rotation)
        {
            // With XNA's row-vector matrices, the quad turns about X, then Y, then Z, and is moved
            // to Position last.
            effect.World = Matrix.Identity * Matrix.CreateRotationX(Rotation.X) * Matrix.CreateRotationY(Rotation.Y) * Matrix.CreateRotationZ(Rotation.Z) * Matrix.CreateTranslation(Position);
            effect.View = viewMatrix;
            effect.Projection = projectionMatrix;
            effect.Alpha = Alpha;
            effect.DiffuseColor = Color;
            effect.SpecularPower = 50;

            foreach (EffectPass e in effect.CurrentTechnique.Passes)
            {
                e.Apply();

                graphics.DrawUserIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        quad.Vertices,
                        0,
                        4,
                        quad.Indexes,
                        0,
                        2);
            }
        }
    }
}
