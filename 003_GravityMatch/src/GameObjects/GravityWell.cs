/*
 * A gravity well is a 3D object whose emission size scales with its mass and which signals on a
 * timer when an effect should be emitted.
 */
using Microsoft.Xna.Framework;

namespace GravityMatch.GameObjects
{
    class GravityWell : GameObject3D
    {
        public float mass;
        int effectTimer;
        public float emissionSize;
        
        public GravityWell(Vector3 Position, float Mass, Vector3 SpecularColor)
        {
            mass = Mass;
            effectTimer = 0;
            position.X = Position.X;
            position.Y = Position.Y;
            position.Z = 0;
            rotation = Vector3.Zero;
            model = Game1.models.GRAVWELL;
            specularColor = SpecularColor;
            specularPower = 10;
            alpha = 1.0f;
            // This is mass as a fraction of the maximum: a well at half the maximum mass gets 0.5.
            emissionSize = mass / Variables.GRAVWELL_MAXMASS;
            scale = Variables.GRAVWELL_STANDARDSCALE;
        }

        public void Update(ref int Milliseconds)
        {
            effectTimer -= Milliseconds;
        }

        public bool EmitEffect
        {
            get 
            {
                // Reading this has a side effect. A true result restarts the timer, so the timer
                // starting at 0 makes the first read true.
                if (effectTimer < 1)
                {
                    effectTimer = Variables.GRAVWELL_EFFECTTIMER;
                    return true;
                }
                return false;
            }
        }
    }
}
