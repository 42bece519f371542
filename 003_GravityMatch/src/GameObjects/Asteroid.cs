/*
 * Simulates one asteroid. It stays inactive after construction until SetAsteroid places it, sizes
 * it and derives its mass and collision radius from scale. Each frame, callers add forces through
 * AddExternalForce, and then Update turns them into velocity and position using the frame time,
 * spins the model, fades it in and clears the force. Damage shrinks the asteroid according to
 * bullet type and recomputes mass and radius. Kill marks the asteroid dead and emits particles
 * through the shared graphics engine.
 */
using System;
using Microsoft.Xna.Framework;

namespace GravityMatch.GameObjects
{
    class Asteroid : GameObject3D
    {
        public float mass;
        public float collitionRadii;
        public Vector2 force;

        private Vector3 rotVel; 
        public Vector3 velocity;
        public bool alive;
        private int fadeInTimer;
        private GameWorld world;

        public Asteroid(GameWorld World)
        {
            model = Game1.models.ASTEROID;
            position = Vector3.Zero;
            scale = 0;
            alpha = 1;
            specularColor = new Vector3(0.4f, 0.4f, 0.4f);
            rotation = Vector3.Zero;
            specularPower = 2f;
            world = World;
            alive = false;
            collitionRadii = 0;
            force = Vector2.Zero;
            mass = 0;
            rotVel = Vector3.Zero;
            velocity = Vector3.Zero;
        }

        public void SetAsteroid(Vector3 Position, Vector2 Velocity, Vector3 RotationalVelocity, float Scale)
        {
            position.X = Position.X;
            position.Y = Position.Y;
            position.Z = 0f;
            // Each axis gets a random whole-number start angle from 0 to 5 radians, drawn from the
            // world's shared random generator.
            rotation = new Vector3((float)world.r.Next(0,6), (float)world.r.Next(0,6), (float)world.r.Next(0,6));
            alpha = 0;
            if (!world.setting_megastroids) { scale = Scale; }
            else                    { scale = Scale * Variables.GAMEPLAY_MEGASTROIDMULTIPLIER; }

            velocity.X = Velocity.X; velocity.Y = Velocity.Y; velocity.Z = 0f;
            // Mass grows with the square of scale, so scale 2 gives 400000 and a collision radius
            // of 1.6.
            mass = scale * scale * 100000f;
            collitionRadii = scale * 0.8f;
            rotVel = RotationalVelocity;
            fadeInTimer = Variables.MISC_OBJECTFADEINTIMER;
            alive = true;
        }

        public void Update(ref int Milliseconds)
        {
            float dt = (float)Milliseconds / 1000f;

            // Uses the force summed since the last Update; force is cleared at the end, so forces
            // must be added before each call.
            Vector2 acceleration = force / mass;
            
            velocity.X += acceleration.X * dt;
            velocity.Y += acceleration.Y * dt;

            position.X += velocity.X * dt;
            position.Y += velocity.Y * dt;

            rotation.X += rotVel.X * dt;
            rotation.Y += rotVel.Y * dt;
            rotation.Z += rotVel.Z * dt;

            if (fadeInTimer < 1) { alpha = 1f; }
            else
            {
                // Alpha rises from 0 toward 1 as the timer counts down, e.g. half the timer left
                // gives 0.5; once the timer drops below 1, alpha is held at 1.
                alpha = 1 - (float)fadeInTimer / (float)Variables.MISC_OBJECTFADEINTIMER;
                fadeInTimer -= Milliseconds;
            }
            force = Vector2.Zero;
        }

        public void AddExternalForce(Vector2 ForceVector) { force += ForceVector; }

        public void Kill()
        {
            alive = false;
            Game1.graphicsEngine.Particles_AddParticle("asteroiddie", position, Vector3.Zero, Vector3.One, scale);
            // Spawns about two debris particles per unit of scale; scale 1.5 runs i = 0, 1, 2 for
            // three particles.
            for(int i = 0; i < scale*2; i++)
            {
                float x = world.r.Next(-20, 20);
                float y = world.r.Next(-20, 20); 
                float z = world.r.Next(-5, 5);
                Game1.graphicsEngine.Particles_AddParticle("debree_asteroid", position, new Vector3(x, y, z), Vector3.One, (float)world.r.NextDouble());
            }
        }

        public void Damage(Variables.DamageTypes Type)
        {
            switch (Type)
            {
                // Bullets shrink the asteroid by an amount set by their mark, while a collision
                // destroys it outright.
                case (Variables.DamageTypes.EMBulletMk1): scale-=0.3f; break;
                case (Variables.DamageTypes.EMBulletMk2): scale-=0.6f; break;
                case (Variables.DamageTypes.EMBulletMk3): scale-=0.9f; break;
                case (Variables.DamageTypes.Collition): Kill(); break;
            }
            // Mass and radius follow the new scale; scale 1.0 hit by a Mk1 bullet becomes 0.7,
            // with mass 49000 and radius 0.56.
            collitionRadii = scale * 0.8f; 
            mass = scale * scale * 100000f;

            float x = world.r.Next(-20, 20);
            float y = world.r.Next(-20, 20); 
            float z = world.r.Next(-5, 5);
            Game1.graphicsEngine.Particles_AddParticle("debree_asteroid", position, new Vector3(x, y, z), Vector3.One, (float)world.r.NextDouble());

            // An asteroid shrunk below the kill threshold is destroyed.
            if (scale < Variables.ASTEROID_KILLSCALE) { Kill(); }
        }
    }
}
