/*
 * Represents a spinning pickup that drifts under external forces and fades in after it appears. As
 * with bullets, forces added through AddExternalForce are applied by Update and then cleared.
 * Setting Dispose to true both flags the pickup and emits an orange particle effect at its
 * position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Valvilix.SelveTro.TelriDex;

namespace GravityMatch.GameObjects
{
    class Powerup : GameObject3D
    {
        private Variables.PowerupTypes type;
        private Vector2 force;
        private Vector2 velocity;
        private bool dispose;
        private int fadeInTimer;

        public Powerup(Variables.PowerupTypes Type, Vector3 Position, Model Model)
        {
            position.X = Position.X;
            position.Y = Position.Y;
            // The Z value of the given position is ignored, so the pickup starts on the Z = 0
            // plane and Update never moves it off that plane.
            position.Z = 0;

            rotation = Vector3.Zero;

            this.model = Model;

            this.specularColor = Vector3.One;
            this.specularPower = 15f;

            this.scale = 4f;
            this.alpha = 0;
            this.fadeInTimer = Variables.MISC_OBJECTFADEINTIMER;

            type = Type;

           this.force = Vector2.Zero;
           this.velocity = Vector2.Zero;

           this.dispose = false;
        }

        public void Update(ref int Milliseconds)
        {
            float timeLapse = (float)Milliseconds / 1000;

            this.velocity += force * timeLapse;
            this.position.X += this.velocity.X * timeLapse;
            this.position.Y += this.velocity.Y * timeLapse;

            // Spin grows by a fixed 0.02 per call and is not scaled by Milliseconds, so its speed
            // depends on how often Update runs.
            this.rotation.Z += 0.02f;
            this.rotation.X += 0.02f;

            if (this.fadeInTimer < 1)
            {
                this.alpha = 1;
            }
            else
            {
                // Alpha is worked out before the timer drops. With the timer at half of
                // MISC_OBJECTFADEINTIMER, alpha is 0.5, and once the timer falls below 1, alpha
                // stays at 1.
                this.alpha = 1 - ((float)fadeInTimer / (float)Variables.MISC_OBJECTFADEINTIMER);
                this.fadeInTimer -= Milliseconds;
            }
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

        public bool Dispose
        {
            get { return dispose; }
            set { 
                dispose = value;

                // Every assignment of true emits a particle, so setting it to true twice produces
                // two effects.
                if (dispose)
                {
                    Game1.graphicsEngine.Particles_AddParticle("powerupdie", this.position, Color.Orange.ToVector3());
                }
            }
        }

        public Variables.PowerupTypes Type
        {
            get { return type; }
        }
    }
}
