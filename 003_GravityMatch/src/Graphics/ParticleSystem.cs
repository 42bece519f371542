/*
 * Keeps particles in a fixed-size ring of GPU quads and leaves their animation to a shader. The
 * constructor clones the shader, loads the settings into its parameters and builds an index buffer
 * that never changes. AddParticle writes four vertices into the next free slot. Update advances a
 * millisecond clock, retires expired particles from the oldest end and uploads changed vertices.
 * DrawParticles then draws the live range in one or two calls. FirstUsedParticle,
 * LastUsedParticle, FreeParticle and nParticles together describe the live range and must be
 * changed together.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.Graphics
{
    /// <summary>
    /// ParticleSystem: made for missile trails and the powerup glow that circles the object from start to finish, only prelit
    /// </summary>
    class ParticleSystem
    {
        /// <summary>
        /// Half the configured size, with Z = 0, so corner offsets never move a vertex off the
        /// particle's Z.
        /// </summary>
        Vector3 sizeModifier;
        /// <summary>
        /// This system's own millisecond clock. It is used both as each particle's creation stamp
        /// and as the shader's current time.
        /// </summary>
        int timeAlive = 0;
        bool invincible;

        Effect particleEffect;

        VertexDeclaration particleVertDec;
        ParticleVertex[] particleVertices;
        int[] particleVertexIndex;

        /// <summary>
        /// Lifetime in ms: StartTime + MiddleTime + EndTime.
        /// </summary>
        int particleLife;

        DynamicVertexBuffer particleVertexBuffer;
        IndexBuffer particleIndexBuffer;

        int nParticles;
        int nMaxParticles;

        /// <summary>
        /// Set by AddParticle. Update uploads the vertex array only while this is set.
        /// </summary>
        bool hasChanged = false;

        /// <summary>
        /// Ring slots: FreeParticle is the next slot to write, FirstUsedParticle the oldest live
        /// one and LastUsedParticle the newest. LastUsedParticle starts at -1 so the first add
        /// makes it 0, and it stays one behind FreeParticle modulo the capacity.
        /// </summary>
        int FreeParticle;
        int FirstUsedParticle;
        int LastUsedParticle = -1;


        public ParticleSystem(GraphicsDevice graphicsDevice, Effect Shader, ParticleSettings Settings)
        {
            // Cloning keeps this system's parameters from overwriting those of other systems built
            // from the same shader.
            particleEffect = Shader.Clone();

            particleEffect.Parameters["Ptexture"].SetValue(Settings.Texture);

            particleEffect.Parameters["PstartTime"].SetValue(Settings.StartTime);
            particleEffect.Parameters["PmiddleTime"].SetValue(Settings.MiddleTime);
            particleEffect.Parameters["PendTime"].SetValue(Settings.EndTime);

            particleEffect.Parameters["PstartScale"].SetValue(Settings.StartScale);
            particleEffect.Parameters["PmiddleScale"].SetValue(Settings.MiddleScale);
            particleEffect.Parameters["PendScale"].SetValue(Settings.EndScale);

            particleEffect.Parameters["PstartAlpha"].SetValue(Settings.StartAlpha);
            particleEffect.Parameters["PmiddleAlpha"].SetValue(Settings.MiddleAlpha);
            particleEffect.Parameters["PendAlpha"].SetValue(Settings.EndAlpha);

            particleEffect.Parameters["PstartRotation"].SetValue(Settings.StartRotation);
            particleEffect.Parameters["PmiddleRotation"].SetValue(Settings.MiddleRotation);
            particleEffect.Parameters["PendRotation"].SetValue(Settings.EndRotation);

            particleEffect.Parameters["PstartColor"].SetValue(Settings.StartColor);
            particleEffect.Parameters["PmiddleColor"].SetValue(Settings.MiddleColor);
            particleEffect.Parameters["PendColor"].SetValue(Settings.EndColor);

            particleEffect.Parameters["PRandomExtraScale"].SetValue(Settings.RandomExtraScale);
            particleEffect.Parameters["PRandomExtraAlpha"].SetValue(Settings.RandomExtraAlpha);
            particleEffect.Parameters["PRandomExtraRotation"].SetValue(Settings.RandomExtraRotation);

            particleEffect.CurrentTechnique = particleEffect.Techniques["Normal"];

            nMaxParticles = Settings.MaxParticles;
            particleLife = Settings.StartTime + Settings.MiddleTime + Settings.EndTime;
            sizeModifier = new Vector3(Settings.Size, 0) * 0.5f;
            invincible = Settings.Invincible;

            particleVertDec = new VertexDeclaration(ParticleVertex.VertexElements);
            // Buffers are sized to capacity: 4 vertices and 6 32-bit indices per particle.
            particleVertexBuffer = new DynamicVertexBuffer(graphicsDevice, particleVertDec, 4 * nMaxParticles, BufferUsage.WriteOnly);
            particleIndexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.ThirtyTwoBits, 6 * nMaxParticles, BufferUsage.WriteOnly);

            particleVertices = new ParticleVertex[nMaxParticles * 4];
            particleVertexIndex = new int[nMaxParticles * 6];
            // Each slot's six indices form two triangles over its four vertices, (0,1,2) and
            // (1,3,2) in the order AddParticle writes them; for example, slot 2 gets
            // 8,9,10,9,11,10. These never change, so the index buffer is filled only once.
            for (int i = 0; i < nMaxParticles; i++)
            {
                int firstIndex = i * 6;
                int firstVertex = i * 4;

                particleVertexIndex[firstIndex] = firstVertex;
                particleVertexIndex[firstIndex + 1] = firstVertex + 1;
                particleVertexIndex[firstIndex + 2] = firstVertex + 2;
                particleVertexIndex[firstIndex + 3] = firstVertex + 1;
                particleVertexIndex[firstIndex + 4] = firstVertex + 3;
                particleVertexIndex[firstIndex + 5] = firstVertex + 2;
            }
            particleIndexBuffer.SetData(particleVertexIndex);
        }

        /// <summary>
        /// Add an individual particle
        /// </summary>
        /// <param name="Position">Position</param>
        /// <param name="Velocity">Velocity</param>
        /// <param name="Color">Color</param>
        /// <param name="Random">Random seed value, between 0 and 1</param>
        /// <param name="TimeModifier">Injects the time value to offset the particle by a specific number of Milliseconds</param>
        public void AddParticle(Vector3 Position, Vector3 Velocity, Vector3 Color, float Random, int TimeModifier)
        {
            // A full system drops the new particle rather than overwriting the oldest one.
            if (nParticles >= nMaxParticles)
                return;

            // Every vertex gets the same velocity, colour, creation time and random value, plus
            // the centre's X and Y as origin, so the shader can animate the quad as one unit.
            int VertIndex = FreeParticle * 4;
            Vector2 origin = new Vector2(Position.X, Position.Y);
            // TimeModifier shifts the creation stamp; for example, -200 makes the particle start
            // 200 ms into its life.
            float Created = timeAlive + TimeModifier;
            Vector3 PosTemp = new Vector3();

            // Each corner is the unit-quad corner scaled by half the size and moved to Position.
            // For example, a size of (10,4) scales the corner offsets by (5,2).
            PosTemp.X = ParticleQuad.BottomLeftVertex.X * sizeModifier.X + Position.X;
            PosTemp.Y = ParticleQuad.BottomLeftVertex.Y * sizeModifier.Y + Position.Y;
            PosTemp.Z = ParticleQuad.BottomLeftVertex.Z * sizeModifier.Z + Position.Z;
            particleVertices[VertIndex].ReSet(ref PosTemp, ref Velocity, ref origin, ref ParticleQuad.BottomLeftTexCoord, ref Color, ref Created, ref Random);

            PosTemp.X = ParticleQuad.TopLeftVertex.X * sizeModifier.X + Position.X;
            PosTemp.Y = ParticleQuad.TopLeftVertex.Y * sizeModifier.Y + Position.Y;
            PosTemp.Z = ParticleQuad.TopLeftVertex.Z * sizeModifier.Z + Position.Z;
            particleVertices[VertIndex + 1].ReSet(ref PosTemp, ref Velocity, ref origin, ref ParticleQuad.TopLeftTexCoord, ref Color, ref Created, ref Random);

            PosTemp.X = ParticleQuad.BottomRightVertex.X * sizeModifier.X + Position.X;
            PosTemp.Y = ParticleQuad.BottomRightVertex.Y * sizeModifier.Y + Position.Y;
            PosTemp.Z = ParticleQuad.BottomRightVertex.Z * sizeModifier.Z + Position.Z;
            particleVertices[VertIndex + 2].ReSet(ref PosTemp, ref Velocity, ref origin, ref ParticleQuad.BottomRightTexCoord, ref Color, ref Created, ref Random);

            PosTemp.X = ParticleQuad.TopRightVertex.X * sizeModifier.X + Position.X;
            PosTemp.Y = ParticleQuad.TopRightVertex.Y * sizeModifier.Y + Position.Y;
            PosTemp.Z = ParticleQuad.TopRightVertex.Z * sizeModifier.Z + Position.Z;
            particleVertices[VertIndex + 3].ReSet(ref PosTemp, ref Velocity, ref origin, ref ParticleQuad.TopRightTexCoord, ref Color, ref Created, ref Random);

            // Both ends advance with wraparound: at capacity 10, slot 9 is followed by slot 0.
            FreeParticle++;

            if (FreeParticle == nMaxParticles)
                FreeParticle = 0;

            LastUsedParticle++;

            if (LastUsedParticle == nMaxParticles)
                LastUsedParticle = 0;

            nParticles++;

            hasChanged = true;
        }

        /// <summary>
        /// Used to directly remove all particles in the system
        /// </summary>
        public void ClearParticles()
        {
            // A fresh zeroed array replaces all vertex data, and that empty array is uploaded so
            // the GPU buffer matches it.
            particleVertices = new ParticleVertex[nMaxParticles * 4];
            FreeParticle = 0;
            FirstUsedParticle = 0;
            LastUsedParticle = -1;
            nParticles = 0;
            particleVertexBuffer.SetData(particleVertices, 0, nMaxParticles * 4, SetDataOptions.NoOverwrite);
            hasChanged = false;
        }

        /// <summary>
        /// Update particles
        /// </summary>
        /// <param name="Milliseconds">Duration since last update</param>
        public void Update(ref int Milliseconds)
        {
            // With no particles, the clock does not advance at all.
            if (nParticles < 1)
                return;

            // Resets the clock to 0 instead of letting the addition overflow int.
            if (Milliseconds > int.MaxValue - timeAlive)
                timeAlive = 0;

            timeAlive += Milliseconds;

            if (!invincible)
            {
                // buildout marks a live range that wraps past the end of the ring. The loop
                // condition alone could not follow such a range from First up to Last.
                bool buildout = FirstUsedParticle > LastUsedParticle;

                // Retires particles from the oldest end and stops at the first one still inside
                // its lifetime, so later slots are not checked. For example, with capacity 10,
                // First 8 and Last 2, i visits 8, 9, 0, 1, 2, and the wrapped case ends at Last
                // through the buildout check.
                for (int i = FirstUsedParticle; i <= LastUsedParticle || buildout; i++)
                {
                    if (i == nMaxParticles)
                        i = 0;

                    // All four vertices of a slot share timeCreated, so the first vertex stands
                    // for the whole particle.
                    if (timeAlive - particleVertices[i * 4].timeCreated <= particleLife)
                        break;

                    nParticles--;
                    FirstUsedParticle++;

                    if (FirstUsedParticle == nMaxParticles)
                        FirstUsedParticle = 0;

                    if (buildout && i == LastUsedParticle)
                        break;
                }
            }
            if (hasChanged)
            {
                // Uploads the whole vertex array with Discard, whether each slot is live or not.
                particleVertexBuffer.SetData(particleVertices, 0, nMaxParticles * 4, SetDataOptions.Discard);
                hasChanged = false;
            }
        }

        /// <summary>
        /// Draw Particles
        /// </summary>
        /// <param name="graphicsDevice">GraphicsDevice</param>
        /// <param name="ViewMatrix">ViewMatrix</param>
        /// <param name="ProjectionMatrix">ProjectionMatrix</param>
        public void DrawParticles(ref GraphicsDevice graphicsDevice, ref Matrix ViewMatrix, ref Matrix ProjectionMatrix)
        {
            if (nParticles < 1)
                return;

            graphicsDevice.SetVertexBuffer(particleVertexBuffer);
            graphicsDevice.Indices = particleIndexBuffer;

            particleEffect.Parameters["Pview"].SetValue(ViewMatrix);
            particleEffect.Parameters["Pprojection"].SetValue(ProjectionMatrix);
            particleEffect.Parameters["PcurrentTime"].SetValue(timeAlive);

            // This blend state stays set on the device after the method returns.
            graphicsDevice.BlendState = BlendState.Additive;

            foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                // A wrapped range is drawn as two runs: slot First to the end, then slot 0 to
                // Last. For example, capacity 10 with First 8 and Last 2 draws slots 8-9 (4
                // triangles from index 48), then slots 0-2 (6 triangles from index 0).
                if (LastUsedParticle < FirstUsedParticle)
                {
                    graphicsDevice.DrawIndexedPrimitives(
                      PrimitiveType.TriangleList,
                      0,
                      FirstUsedParticle * 4,
                      (nMaxParticles - FirstUsedParticle) * 4,
                      FirstUsedParticle * 6,
                      (nMaxParticles - FirstUsedParticle) * 2
                    );
                    graphicsDevice.DrawIndexedPrimitives(
                      PrimitiveType.TriangleList,
                      0,
                      0,
                      (LastUsedParticle + 1) * 4,
                      0,
                      (LastUsedParticle + 1) * 2
                    );
                }
                else
                {
                    // A contiguous range is drawn as nParticles slots from First, two triangles
                    // each, starting at index First * 6.
                    graphicsDevice.DrawIndexedPrimitives(
                      PrimitiveType.TriangleList,
                      0,
                      FirstUsedParticle * 4,
                      nParticles * 4,
                      FirstUsedParticle * 6,
                      nParticles * 2
                    );
                }
            }
        }

        /// <summary>
        /// Returns: int. Amount of active particles
        /// </summary>
        public int Debug_ActiveParticles
        {
            get { return nParticles; }
        }
        /// <summary>
        /// Returns: int. First used particle in the buffer
        /// </summary>
        public int Debug_FirstUsedParticle
        {
            get { return FirstUsedParticle; }
        }
        /// <summary>
        /// Returns: int. Last used particle in the buffer
        /// </summary>
        public int Debug_LastUsedParticle
        {
            get { return LastUsedParticle; }
        }
        /// <summary>
        /// Returns: int. Next free particle system buffer
        /// </summary>
        public int Debug_FreeParticle
        {
            get { return FreeParticle; }
        }
    }
}
