/*
 * Draws floating pickup text that fades, rises and shrinks as GetRatioAlive grows. At a ratio of
 * 0.5, alpha is 0.5, the text sits 30 units above its start and the scale is scale0 + 0.7.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Valvilix.SelveTro.TalraVex;




namespace GravityMatch.TextObjects
{
    internal class PowerupPickup : TextObject
    {
        public PowerupPickup(string text, Vector2 position, SpriteFont font, Color color)
            : base(text, position, font, color)
        {
            LifeSpan = 700;
            Alignment = Alignment.Center;
        }

        protected override void alphaStrategy()
        {
            Alpha = 1 - GetRatioAlive();
        }

        protected override void positionStrategy()
        {
            Position = position0 - new Vector2(0, 60 * GetRatioAlive());
        }

        /// <summary>
        /// Left empty so the text never rotates.
        /// </summary>
        protected override void rotationStrategy()
        {
        }

        protected override void scaleStrategy()
        {
            Scale = scale0 + 1.4f * (1 - GetRatioAlive());
        }
    }
}
