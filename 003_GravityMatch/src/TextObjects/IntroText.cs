/*
 * Centered floating text that lasts for the given life span, slides right by movement times its
 * life ratio, and fades in and out at the ends of its life.
 */
using Valvilix.SelveTro.TalraVex;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GravityMatch.TextObjects
{
    class IntroText : TextObject
    {
        private float delta;

        public IntroText(string text, Vector2 position, SpriteFont font, Color color, int life, int movement)
            : base(text, position, font, color)
        {
            this.LifeSpan = life;
            this.Alignment = Alignment.Center;
            this.delta = movement;
        }

        protected override void positionStrategy()
        {
            base.Position = Vector2.Add(position0, new Vector2(GetRatioAlive() * delta, 0));
        }

        protected override void alphaStrategy()
        {
            // Alpha fades in over the first fifth of life and out over the last fifth, so ratio
            // 0.1 or 0.9 both give 0.5; between 0.2 and 0.8 Alpha is left unchanged.
            if (GetRatioAlive() >= 0.8f)
            {
                base.Alpha = 5 - 5 * GetRatioAlive();
            }
            else if (GetRatioAlive() <= 0.2f)
            {
                base.Alpha = 5 * GetRatioAlive();
            }
        }

        protected override void rotationStrategy() { }

        protected override void scaleStrategy() { }


    }
}
