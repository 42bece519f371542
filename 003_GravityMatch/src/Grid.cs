/*
 * Builds a green wireframe grid of evenly spaced vertices and bends it toward gravity wells. The
 * grid is stacked in several slightly offset copies so the lines look thicker. The constructor
 * fills the vertex layers and a single line-strip index list, shared by every layer, that traces
 * the border and then snakes through the interior columns and rows. Update must run each frame:
 * each call sinks and recolours a bounded slice of points and resumes where the last call stopped,
 * so a full pass spans several frames. Draw renders every layer, fading with the camera's Z and
 * pulsing in brightness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valvilix.SelveTro.TelriDex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GravityMatch.GameObjects;
using Valvilix.SelveTro.DordaZo;

namespace GravityMatch
{
    class Grid
    {
        private BasicEffect basicEffect;
        private VertexDeclaration vertexDeclaration;

        /// <summary>
        /// One vertex array per layer, lineWidth layers in all. Index i in each layer is the same
        /// grid point in row-major order; layer 0 is simulated and the other layers mirror it.
        /// </summary>
        private VertexPositionColor[][] pointLists;
        /// <summary>
        /// Indices into any layer's vertices, drawn as one continuous line strip. Consecutive
        /// indices form a segment, so a repeated index only adds a zero-length segment.
        /// </summary>
        private int[] lineStrip;

        private int pointsWide;
        private int pointsHigh;
        private int coordWide;
        private int coordHigh;

        private int lineWidth;

        /// <summary>
        /// Index of the next point Update will process; it persists between calls so the work is
        /// spread over frames.
        /// </summary>
        private int currentPoint = 0;

        /// <summary>
        /// Elapsed milliseconds that drive the brightness pulse in Draw; Update wraps it so the
        /// sine argument stays small.
        /// </summary>
        private int msAlive = 0;

        private GraphicsDevice graphics;

        public Grid(GraphicsDevice Graphics, int Width, int Height, int Spacing, int LineWidth)
        {
            // Points per row and column, e.g. Width 100 and Spacing 50 give 3 points across. Point
            // positions come from Variables.GRID_SPACING rather than Spacing, which only sets
            // these counts.
            pointsWide = Width / Spacing + 1;
            pointsHigh = Height / Spacing + 1;
            coordHigh = Height;
            coordWide = Width;
            lineWidth = LineWidth;
            graphics = Graphics;

            basicEffect = new BasicEffect(Graphics);
            basicEffect.VertexColorEnabled = true;
            vertexDeclaration = VertexPositionColor.VertexDeclaration;

            InitializePointList(ref Spacing);
            InitializeLineList();
        }

        private void InitializePointList(ref int Spacing)
        {
            //Add Vertices spaced out by Hx Wx -> Xy 
            pointLists = new VertexPositionColor[lineWidth][];

            for (int layer = 0; layer < lineWidth; layer++)
            {
                // Every layer starts as the same flat green grid at Z 0.
                pointLists[layer] = new VertexPositionColor[pointsWide * pointsHigh];

                for (int i = 0; i < pointLists[layer].Length; i++)
                {
                    Vector2 position = Extrapolate_PointlistIndexToVector(i);
                    pointLists[layer][i] = new VertexPositionColor(new Vector3(position.X, position.Y, 0), Color.Green);
                }
            }
        }

        private void InitializeLineList()
        {
            // For a 3 by 3 grid (indices 0 to 8) the list becomes 0 1 2, 2 5 8, 7 6, 6 3 0 for the
            // border, then 1 4 7 down the middle column, then 8, then 5 4 3 across the middle row.
            List<int> lineStripIndices = new List<int>();
            int yCounter; int xCounter;

            //Draw top
            for (xCounter = 0; xCounter < pointsWide; xCounter++)
            {
                lineStripIndices.Add(xCounter);
            }

            //Draw Right
            for (yCounter = 0; yCounter < pointsHigh; yCounter++)
            {
                // Right edge: the last point of every row, top to bottom, starting at the
                // top-right corner already added.
                lineStripIndices.Add(yCounter * pointsWide + (pointsWide - 1));
            }

            //Draw Bottom
            for (xCounter = 0; xCounter > -pointsWide + 1; xCounter--)
            {
                // Bottom edge, right to left: xCounter runs from 0 down to 2 - pointsWide, giving
                // indices from just left of the bottom-right corner to the bottom-left corner.
                lineStripIndices.Add(pointsHigh * pointsWide - 2 + xCounter);
            }

            //Draw left
            for (yCounter = pointsHigh - 1; yCounter >= 0; yCounter--)
            {
                // Left edge, bottom to top, ending back at index 0.
                lineStripIndices.Add(yCounter * pointsWide);
            }

            //Generate It
            bool downwards = true;
            int i, j, k;

            // Interior columns only, alternating down and up so each column starts next to where
            // the previous one ended.
            for (i = 1; i < pointsWide - 1; i++)
            {
                if (downwards)
                {
                    for (j = 0; j < pointsHigh; j++)
                    {
                        lineStripIndices.Add(pointsWide * j + i);
                    }
                    downwards = false;
                }
                else
                {
                    for (k = pointsHigh - 1; k >= 0; k--)
                    {
                        lineStripIndices.Add(pointsWide * k + i);
                    }
                    downwards = true;
                }
            }

            // Adds the bottom-right corner, where the row pass starts on the right edge.
            lineStripIndices.Add((pointsWide * pointsHigh) - 1);

            bool rightToLeft = true;

            // Interior rows from the bottom up, alternating right-to-left and left-to-right so
            // consecutive rows join at a shared edge.
            for (int m = pointsHigh - 2; m > 0; m--)
            {
                if (rightToLeft)
                {
                    for (int n = pointsWide - 1; n >= 0; n--)
                    {
                        lineStripIndices.Add(pointsWide * m + n);
                    }
                    rightToLeft = false;
                }
                else
                {
                    for (int n = 0; n < pointsWide; n++)
                    {
                        lineStripIndices.Add(pointsWide * m + n);
                    }
                    rightToLeft = true;
                }
            }

            lineStrip = lineStripIndices.ToArray();
        }

        public void Update(ref List<GravityWell> GravityWells, int ms)
        {
            // 6280 ms times the 0.003 factor in Draw is 18.84, about three full sine periods (6π ≈
            // 18.85), so the wrap barely jumps the pulse.
            msAlive += ms;

            if (msAlive > 6280)
                msAlive -= 6280;

            if (currentPoint == pointLists[0].Length) currentPoint = 0;

            int startPoint = currentPoint;
            int endPoint = pointLists[0].Length;

            // Handles at most GRID_POINTUPDATE_MAXINCREMENT points and stops at the list's end.
            // E.g. with 100 points, a cap of 30 and currentPoint 90, only points 90 to 99 are
            // handled, and the next call restarts at 0.
            while (currentPoint < endPoint && currentPoint < startPoint + Variables.GRID_POINTUPDATE_MAXINCREMENT)
            {
                Vector2 gridpoint = Extrapolate_PointlistIndexToVector(currentPoint);

                // Border points are raised to Z 5 and coloured red, in layer 0 only, and are not
                // pulled by wells.
                if (gridpoint.X == coordWide || gridpoint.X == 0 || gridpoint.Y == coordHigh || gridpoint.Y == 0)
                {
                    pointLists[0][currentPoint].Position.Z = 5;
                    pointLists[0][currentPoint].Color = Color.Red;
                }
                else
                {
                    // Interior points are reset first, so the depth is recomputed each pass and
                    // the pulls of several wells add up.
                    pointLists[0][currentPoint].Position.Z = -.2f; //reset to normal Z
                    pointLists[0][currentPoint].Color = Color.Lime;

                    //Calculates how far away the gradiant is from the gravity well's pull radius. If it is within the 
                    //Well's pull radius, the gradient will be pulled closer in.
                    float diffY;
                    float diffX;
                    float distanceSquared;

                    foreach (GravityWell gw in GravityWells)
                    {
                        diffY = gw.position.Y - gridpoint.Y;
                        diffX = gw.position.X - gridpoint.X;

                        // Comparing squared values avoids a square root.
                        distanceSquared = diffX * diffX + diffY * diffY;

                        if (distanceSquared <= (Variables.GRID_POINTUPDATE_DISTANCE * Variables.GRID_POINTUPDATE_DISTANCE))
                        {
                            //Avoid division by zero
                            float f;
                            // The pull falls off with squared distance; a well exactly on the
                            // point divides by 1 instead of 0.
                            float dzero = distanceSquared == 0 ? 1 : distanceSquared;

                            // E.g. mass 50 at distance 10 gives f = 50 / 100 = 0.5, which is
                            // scaled by GRID_POINTFORCE_MULTIPLIER and subtracted from Z.
                            f = gw.mass / dzero;

                            pointLists[0][currentPoint].Position.Z -= f * Variables.GRID_POINTFORCE_MULTIPLIER;

                            // Colour follows the depth after each well's pull. Past GRID_MAXDEPTH
                            // the point is clamped and full red; below GRID_ZCOLOR_YELLOW the
                            // green channel is 1 - Z / GRID_ZCOLOR_RED; otherwise green is full
                            // and red is Z / GRID_ZCOLOR_YELLOW.
                            if (pointLists[0][currentPoint].Position.Z < Variables.GRID_MAXDEPTH)
                            {
                                pointLists[0][currentPoint].Position.Z = Variables.GRID_MAXDEPTH;
                                pointLists[0][currentPoint].Color = new Color(1, 0, 0);
                            }
                            else if (pointLists[0][currentPoint].Position.Z < Variables.GRID_ZCOLOR_YELLOW)
                            {
                                float ratio = pointLists[0][currentPoint].Position.Z / Variables.GRID_ZCOLOR_RED;
                                pointLists[0][currentPoint].Color = new Color(1, 1.0f - ratio, 0);
                            }
                            else
                            {
                                float ratio = pointLists[0][currentPoint].Position.Z / Variables.GRID_ZCOLOR_YELLOW;
                                pointLists[0][currentPoint].Color = new Color(ratio, 1, 0);
                            }
                        }
                    }

                    // Copies layer 0 into the other layers with small per-layer offsets so the
                    // stacked strips read as one thicker line; e.g. layer 3 sits 0.003 across and
                    // 0.3 higher in Z.
                    for (int i = 1; i < lineWidth; i++)
                    {
                        pointLists[i][currentPoint].Color = pointLists[0][currentPoint].Color;

                        pointLists[i][currentPoint].Position.X = pointLists[0][currentPoint].Position.X + (i * .001f);
                        pointLists[i][currentPoint].Position.Y = pointLists[0][currentPoint].Position.Y + (i * .001f);
                        pointLists[i][currentPoint].Position.Z = pointLists[0][currentPoint].Position.Z + (i * .1f);
                    }
                }
                currentPoint++;
            }


        }

        //Draws the grid.
        public void Draw(Matrix ProjectionMatrix, Matrix ViewMatrix)
        {
            //Draw fadeout grid for dramatic effect

            float fadeFactor = (Game1.graphicsEngine.CameraPosition.Z - Variables.GRID_FADEOUT_MIN) / (Variables.GRID_FADEOUT_MAX - Variables.GRID_FADEOUT_MIN);
            // alphaRatio stays 1 while fadeFactor is at most 0. Above that, fadeFactor is capped
            // at 1 and alpha moves linearly toward GRID_FADEOUT_MINALPHA; e.g. fadeFactor 0.5 with
            // a minimum alpha of 0.2 gives 1 - 0.8 * 0.5 = 0.6.
            float alphaRatio = 1;

            if (fadeFactor > 0)
            {
                fadeFactor = fadeFactor > 1 ? 1 : fadeFactor;

                float ratio = (1 - (Variables.GRID_FADEOUT_MINALPHA)) * fadeFactor;
                alphaRatio = 1 - ratio;
            }

            // Non-premultiplied blending lets basicEffect.Alpha fade the plain vertex colours.
            graphics.BlendState = BlendState.NonPremultiplied;

            basicEffect.View = ViewMatrix;
            basicEffect.Projection = ProjectionMatrix;
            basicEffect.Alpha = alphaRatio;

            // Brightness pulses between 0.5 and 1.0 along a sine of msAlive.
            float colorMux = .75f + .25f * (float)Math.Sin(msAlive * 0.003f);
            basicEffect.DiffuseColor = new Vector3(colorMux, colorMux, colorMux);

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {

                pass.Apply();
                for (int i = 0; i < pointLists.Length; i++)
                {
                    // Every layer uses the same index list; a strip of N indices has N - 1
                    // segments, hence the primitive count.
                    graphics.DrawUserIndexedPrimitives(
                        PrimitiveType.LineStrip,
                        pointLists[i],
                        0, pointLists[i].Length,
                        lineStrip,
                        0, lineStrip.Length - 1);
                }
            }
        }

        private Vector2 Extrapolate_PointlistIndexToVector(int Index)
        {
            // Row-major mapping: index 7 with pointsWide 3 gives column 1, row 2, i.e.
            // (GRID_SPACING, 2 * GRID_SPACING).
            return new Vector2(Index % pointsWide * Variables.GRID_SPACING, Index / pointsWide * Variables.GRID_SPACING);
        }
    }
}
