/*
 * Holds every value a ParticleSystem needs: texture, quad size, capacity, whether particles
 * expire, and start, middle and end phase values for scale, alpha, rotation and colour.
 * ParticleSystem copies each phase value into a matching shader parameter. It adds the three phase
 * times together to get a particle's lifetime. Because this is a struct, each assignment or pass
 * by value makes a copy.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GravityMatch.Graphics
{
    /// <summary>
    /// Particle holder, including RandomExtraScale, RandomExtraAlpha and RandomExtraRotation
    /// </summary>
    public struct ParticleSettings
    {
        public Texture2D Texture;
        /// <summary>
        /// Full width and height of a particle quad. ParticleSystem halves it to get the corner
        /// offsets from the centre.
        /// </summary>
        public Vector2 Size;
        /// <summary>
        /// Fixed capacity. ParticleSystem allocates 4 vertices and 6 indices per particle and drops
        /// new particles once this many are live.
        /// </summary>
        public int MaxParticles;
        /// <summary>
        /// When true, ParticleSystem.Update never retires particles, so they stay until
        /// ClearParticles.
        /// </summary>
        public bool Invincible;

        /// <summary>
        /// Phase lengths in milliseconds. Their sum is the lifetime; for example, 100 + 300 + 200
        /// gives 600 ms before a particle is retired.
        /// </summary>
        public int StartTime;
        public int MiddleTime;
        public int EndTime;

        public float StartScale;
        public float MiddleScale;
        public float EndScale;

        public float StartAlpha;
        public float MiddleAlpha;
        public float EndAlpha;

        public float StartRotation;
        public float MiddleRotation;
        public float EndRotation;

        public Vector3 StartColor;
        public Vector3 MiddleColor;
        public Vector3 EndColor;

        /// <summary>
        /// Sent to the shader as PRandomExtraScale, PRandomExtraAlpha and PRandomExtraRotation,
        /// alongside each particle's own random value.
        /// </summary>
        public float RandomExtraScale;
        public float RandomExtraAlpha;
        public float RandomExtraRotation;


        public ParticleSettings(Texture2D Texture, Vector2 Size, int MaxParticles, bool Invincible, int StartTime, int MiddleTime, int EndTime, float StartScale, float MiddleScale, float EndScale, float StartAlpha, float MiddleAlpha, float EndAlpha, float StartRotation, float MiddleRotation, float EndRotation, Vector3 StartColor, Vector3 MiddleColor, Vector3 EndColor, float RandomExtraScale, float RandomExtraAlpha, float RandomExtraRotation)
        {
            this.Texture = Texture;
            this.Size = Size;
            this.MaxParticles = MaxParticles;
            this.Invincible = Invincible;

            this.StartTime = StartTime;
            this.MiddleTime = MiddleTime;
            this.EndTime = EndTime;

            this.StartScale = StartScale;
            this.MiddleScale = MiddleScale;
            this.EndScale = EndScale;

            this.StartAlpha = StartAlpha;
            this.MiddleAlpha = MiddleAlpha;
            this.EndAlpha = EndAlpha;

            this.StartRotation = StartRotation;
            this.MiddleRotation = MiddleRotation;
            this.EndRotation = EndRotation;

            this.StartColor = StartColor;
            this.MiddleColor = MiddleColor;
            this.EndColor = EndColor;

            this.RandomExtraAlpha = RandomExtraAlpha;
            this.RandomExtraRotation = RandomExtraRotation;
            this.RandomExtraScale = RandomExtraScale;
        }


        /// <summary>
        /// Same as the first constructor, except that all three colours are set to Vector3.One,
        /// that is (1,1,1).
        /// </summary>
        public ParticleSettings(Texture2D Texture, Vector2 Size, int MaxParticles, bool Invincible, int StartTime, int MiddleTime, int EndTime, float StartScale, float MiddleScale, float EndScale, float StartAlpha, float MiddleAlpha, float EndAlpha, float StartRotation, float MiddleRotation, float EndRotation, float RandomExtraScale, float RandomExtraAlpha, float RandomExtraRotation)
        {
            this.Texture = Texture;
            this.Size = Size;
            this.MaxParticles = MaxParticles;
            this.Invincible = Invincible;

            this.StartTime = StartTime;
            this.MiddleTime = MiddleTime;
            this.EndTime = EndTime;

            this.StartScale = StartScale;
            this.MiddleScale = MiddleScale;
            this.EndScale = EndScale;

            this.StartAlpha = StartAlpha;
            this.MiddleAlpha = MiddleAlpha;
            this.EndAlpha = EndAlpha;

            this.StartRotation = StartRotation;
            this.MiddleRotation = MiddleRotation;
            this.EndRotation = EndRotation;

            this.StartColor = Vector3.One;
            this.MiddleColor = Vector3.One;
            this.EndColor = Vector3.One;

            this.RandomExtraAlpha = RandomExtraAlpha;
            this.RandomExtraRotation = RandomExtraRotation;
            this.RandomExtraScale = RandomExtraScale;
        }
    }
}
