/*
 * Moves a projectile under accumulated forces for a fixed lifetime and then flags it for removal.
 * Callers add forces with AddExternalForce during a frame. Update turns those forces into velocity
 * and position and then clears them. Lifetime running out in Update, or a call to KillBullet, sets
 * dispose for the owning code to act on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;

namespace GravityMatch.GameObjects
{
    class Bullet : GameObject2D
    {
        private Vector2 force;
        public Vector2 velocity;
        /// <summary>
        /// Remaining lifetime in milliseconds, starting at Variables.EMGUN_BULLETLIFE and reduced
        /// by each Update.
        /// </summary>
        private int life;
        public int ownerIndex;
        private GameWorld world;

        public bool phased;
        public bool bouncy;
        public bool dispose;

        public Variables.DamageTypes damageType;

        public Bullet(Vector2 Position, Vector2 Velocity, int OwnerIndex, Variables.DamageTypes DamageType, GameWorld World, bool phased, bool bouncy)
        {
            position.X = Position.X;
            position.Y = Position.Y;
            position.Z = 0;

            world = World;

            ownerIndex = OwnerIndex;

            force = Vector2.Zero;
            velocity = Velocity;
            this.life = Variables.EMGUN_BULLETLIFE;

            this.damageType = DamageType;

            this.phased = phased;
            this.bouncy = bouncy;
        }

        public void Update(ref int Milliseconds)
        {
            // Once life goes negative the bullet is only flagged, and the rest of this update
            // still moves it.
            life -= Milliseconds;
            if (life < 0)
            {
                dispose = true;
            }

            // Converts frame time to seconds, so 16 ms gives 0.016, and a velocity.X of 100 then
            // moves the bullet 1.6 units.
            float timeLapse = (float)Milliseconds / 1000;

            this.velocity.X += force.X * timeLapse;
            this.velocity.Y += force.Y * timeLapse;
            this.position.X += this.velocity.X * timeLapse;
            this.position.Y += this.velocity.Y * timeLapse;
            
            // Forces last for one update only, so anything pulling on the bullet must call
            // AddExternalForce again before every Update.
            force = Vector2.Zero;
        }

        public void AddExternalForce(Vector2 ForceVector)
        {
            this.force += ForceVector;
        }

        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public void KillBullet()
        {
            this.dispose = true;
            Game1.graphicsEngine.Particles_AddParticle("embulletdie",
                new Vector3(this.position.X, this.position.Y, 1),
                Vector3.Zero,
                Variables.PLAYERCOLOR[ownerIndex].ToVector3(),
                (float)world.r.NextDouble());
        }
    }
}
