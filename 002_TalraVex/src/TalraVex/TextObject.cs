/*
 * Draws text that animates for a fixed time. Each Update adds the elapsed milliseconds and, while
 * the text is still alive, calls the subclass hooks for alpha, rotation, scale and position in
 * that order. Once the total time passes the lifespan, the object marks itself dead and stops
 * updating and drawing. Rotation and scale pivot on the string's centre, and the alignment decides
 * whether the position marks that centre or the top-left corner.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Valvilix.SelveTro.TalraVex
{
    public enum Alignment
    {
        UpperLeft = 0,
        Center
    };

    public abstract class TextObject
    {
        private float rotation, scale, timeAlive, lifespan;
        private Vector2 position, origin;
        private string text;
        private SpriteFont font;
        private Color color;
        private bool dead;
        private Alignment alignment;
        protected readonly float alpha0, rotation0, scale0;
        protected readonly Vector2 position0, velocity0;

        /// <summary>
        /// Sets the defaults shared by both public constructors: no rotation, a scale of 1, a 1000
        /// ms lifespan and centred alignment.
        /// </summary>
        private TextObject() 
        {
            rotation = rotation0 = 0;
            scale = scale0 = 1;
            timeAlive = 0;
            lifespan = 1000;
            alignment = Alignment.Center;
        }

        public TextObject(string text, Vector2 position, SpriteFont font, Color color)
            :this()
        {
            this.text = text;
            this.color = color;
            this.font = font;
            // Half the measured string size, so rotation and scale pivot on the centre of the
            // text.
            origin = font.MeasureString(text) * 0.5f;
            this.position = position0 = position;
        }
        public TextObject(string text, Vector2 position, SpriteFont font, Color color, float alpha, float rotation, float scale)
            :this(text, position, font, color)
        {
            alpha0 = alpha;
            // The value is cast straight to byte, so 200f gives an alpha channel of 200.
            this.color.A = (byte)alpha0;
            this.rotation = rotation0 = rotation;
            this.scale = scale0 = scale;
        }

        public void Update(int milliseconds)
        {
            if (dead)
                return;

            timeAlive += milliseconds;
            // The test is strictly greater: with a 1000 ms lifespan and 16 ms steps, the step that
            // reaches 1008 kills the object, and no strategy runs on that step.
            if (timeAlive > lifespan)
            {
                dead = true;
                return;
            }

            alphaStrategy();
            rotationStrategy();
            scaleStrategy();
            positionStrategy();
        }
        protected abstract void alphaStrategy();
        protected abstract void rotationStrategy();
        protected abstract void scaleStrategy();
        protected abstract void positionStrategy();

        public void Draw(SpriteBatch sb)
        {
            if (dead)
                return;

            switch (alignment)
            {
                case Alignment.Center:
                    sb.DrawString(font, text, position, color, rotation, origin, scale, SpriteEffects.None, 0);
                    break;
                case Alignment.UpperLeft:
                    // Adding the origin moves the pivot so that the top-left corner of the
                    // unrotated, unscaled text sits at the position.
                    sb.DrawString(font, text, position + origin, color, rotation, origin, scale, SpriteEffects.None, 0);
                    break;
                default:
                    break;
            }
        }
        public float GetRatioAlive()
        {
            // The fraction of the lifespan used so far, for example 250 ms of 1000 ms gives 0.25.
            return timeAlive / lifespan;
        }

        #region Getters and Setters
        public int LifeSpan {  get { return (int)lifespan; } set { lifespan = (float)value; } }
        public bool Dead { get { return dead; } }
        /// <summary>
        /// The setter takes a fraction, so 0.5f stores an alpha channel of 127.
        /// </summary>
        protected float Alpha { get { return color.A; } set { color.A = (byte)(255 * value); } }
        protected float Rotation { get { return rotation; } set { rotation = value; } }
        protected float Scale { get { return scale; } set { scale = value; } }
        protected Vector2 Position { get { return position; } set { position = value; } }
        protected Alignment Alignment { get { return alignment; } set { alignment = value; } }
        #endregion
    }
}
