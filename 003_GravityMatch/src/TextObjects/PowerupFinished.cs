/*
 * Floating text shown for 700 ms, centred, that fades, drifts up and grows as its life passes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valvilix.SelveTro.TalraVex;

namespace GravityMatch.TextObjects
{
    class PowerupFinished : TextObject
    {

        public PowerupFinished(string text, Vector2 position, SpriteFont font, Color color)
            : base(text, position, font, color)
        {
            this.LifeSpan = 700;
            this.Alignment = Alignment.Center;
        }


        /// <summary>
        /// With a life ratio of 0.5, alpha is 0.5, the text sits 30 units higher than where it
        /// started, and its scale has grown by 0.7.
        /// </summary>
        protected override void alphaStrategy()
        {
            this.Alpha = 1 - this.GetRatioAlive();
        }

        protected override void positionStrategy()
        {
            this.Position = this.position0 - new Vector2(0, 60) * this.GetRatioAlive();
        }

        /// <summary>
        /// Rotation is left unchanged.
        /// </summary>
        protected override void rotationStrategy()
        {
            
        }

        protected override void scaleStrategy()
        {
            this.Scale = this.scale0 + 1.4f * this.GetRatioAlive();
        }
    }
}
