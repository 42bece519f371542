/*
 * Draws white lines and coloured three-axis stars through one BasicEffect, created for the given
 * graphics device and shared by both methods. Each draw method sets the effect's view and
 * projection and turns on vertex colours before drawing, so the methods can be called in any
 * order. The effect's World matrix is never set here and keeps whatever value the effect started
 * with.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;

namespace GravityMatch.Graphics
{
    #region Lines

    public class Primitives
    {
        private BasicEffect basicEffect;

        public Primitives(GraphicsDevice graphicsDevice)
        {
            this.basicEffect = new BasicEffect(graphicsDevice);
        }

        public void DrawLine(Vector3 PointA, Vector3 PointB, Matrix ProjectionMatrix, Matrix ViewMatrix, GraphicsDevice graphics)
        {
            this.basicEffect.View = ViewMatrix;
            this.basicEffect.Projection = ProjectionMatrix;
            this.basicEffect.VertexColorEnabled = true;
            
            // A new two-vertex array is built on every call, and both ends are white, so DrawLine
            // takes no colour argument.
            VertexPositionColor[] line = new VertexPositionColor[2];
            line[0] = new VertexPositionColor(PointA, Color.White);
            line[1] = new VertexPositionColor(PointB, Color.White);

            foreach (EffectPass effectPass in this.basicEffect.CurrentTechnique.Passes)
            {
                effectPass.Apply();
                graphics.DrawUserIndexedPrimitives(PrimitiveType.LineList, line, 0, 2, new short[] { 0, 1 }, 0, 1);
            }
        }

        public void DrawStar(Vector3 Position, float radii, Color color, Matrix ProjectionMatrix, Matrix ViewMatrix, GraphicsDevice graphics)
        {
            this.basicEffect.View = ViewMatrix;
            this.basicEffect.Projection = ProjectionMatrix;
            this.basicEffect.VertexColorEnabled = true;

            // Sets up three axis-aligned segments that cross at Position, each 2 × radii long. For
            // example, radii 2 at the origin gives an X segment from (-2, 0, 0) to (2, 0, 0).
            VertexPositionColor[] line = new VertexPositionColor[6];
            line[0] = new VertexPositionColor(Position - new Vector3(radii, 0, 0), color);
            line[1] = new VertexPositionColor(Position  + new Vector3(radii, 0, 0), color);
            line[2] = new VertexPositionColor(Position - new Vector3(0, radii, 0), color);
            line[3] = new VertexPositionColor(Position + new Vector3(0, radii, 0), color);
            line[4] = new VertexPositionColor(Position - new Vector3(0, 0, radii), color);
            line[5] = new VertexPositionColor(Position + new Vector3(0, 0, radii), color);

            foreach (EffectPass effectPass in this.basicEffect.CurrentTechnique.Passes)
            {
                effectPass.Apply();
                // Each call draws one segment by indexing a pair out of the six vertices, so the
                // three draws together cover the X, Y and Z segments.
                graphics.DrawUserIndexedPrimitives(PrimitiveType.LineList, line, 0, 6, new short[] { 0, 1 }, 0, 1);
                graphics.DrawUserIndexedPrimitives(PrimitiveType.LineList, line, 0, 6, new short[] { 2, 3 }, 0, 1);
                graphics.DrawUserIndexedPrimitives(PrimitiveType.LineList, line, 0, 6, new short[] { 4, 5 }, 0, 1);
            }
        }
    }

    #endregion

}
