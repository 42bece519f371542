/*
 * Floating score text with a LifeSpan of 800. As GetRatioAlive goes from 0 to 1, the text fades in
 * and out, swings up to 100 units right of position0 and back, and grows to three times its size
 * and back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Valvilix.SelveTro.TalraVex;

namespace GravityMatch.TextObjects
{
    class ScoreEvent : TextObject
    {
        public ScoreEvent(string text, Vector2 position, SpriteFont font, Color color) : base(text, position, font, color)
        {
            LifeSpan = 800;
            Alignment = Alignment.Center;
        }

        protected override void alphaStrategy()
        {
            // sin(r × π) is 0 at r = 0 and r = 1 and is 1 at r = 0.5, so mid-life gives alpha 1,
            // an offset of 100 and a scale of 3.
            Alpha = (float)Math.Sin(GetRatioAlive() * Math.PI);
        }

        protected override void positionStrategy()
        {
            Position = position0 + new Vector2(100f * (float)Math.Sin(GetRatioAlive() * Math.PI), 0);
        }

        protected override void rotationStrategy()
        {
            //Not rotate
        }

        protected override void scaleStrategy()
        {
            Scale = 1f + 2f * (float)Math.Sin(GetRatioAlive() * Math.PI);
        }
    }
}
