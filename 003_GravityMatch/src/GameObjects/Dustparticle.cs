/*
 * A dust particle moved by forces that callers add each frame. Update turns the accumulated force
 * into velocity and then position in the X-Y plane, clears the force, and raises emitParticle once
 * every few calls. Because it is a struct, it must be updated in place, not through a copy.
 */
using Microsoft.Xna.Framework;

namespace GravityMatch.GameObjects
{
    internal struct Dustparticle
    {
        public Vector3 position;
        public bool emitParticle;

        public Vector3 force, velocity;
        private int passCounter;

        public Dustparticle(Vector3 Position)
        {
            position = Position;
            force = Vector3.Zero;
            velocity = Vector3.Zero;
            emitParticle = false;
            passCounter = 0;

        }

        public void Update(ref int Milliseconds)
        {
            float time = Milliseconds * 0.001f;

            velocity.X += force.X * time;
            velocity.Y += force.Y * time;

            position.X += velocity.X * time;
            position.Y += velocity.Y * time;

            // passCounter counts 0 to 6 before it triggers and then restarts at 1, so emitParticle
            // is true on the 7th call and then on every 6th call.
            if (passCounter > 5)
            {
                emitParticle = true;
                passCounter = 0;
            }
            else
                emitParticle = false;

            force = Vector3.Zero;
            passCounter++;
        }

        public void ReSet(Vector3 Position)
        {
            velocity = Vector3.Zero;
            force = Vector3.Zero;
            position = Position;
        }

        public void AddExternalForce(Vector2 ForceVector)
        {
            force.X += ForceVector.X;
            force.Y += ForceVector.Y;
        }
    }
}
